using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class gui_language : MonoBehaviour

{
    public GameObject goHorisontal;
    public GameObject goVertical;
    public GameObject goDesktop;
    public GameObject goMobile;

    // Start is called before the first frame update
    void Start()
    {
        // Only the desktop variant is shown at start.
        goDesktop.SetActive(true);
        goMobile.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
     
    }
}
