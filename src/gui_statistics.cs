using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class gui_statistics : MonoBehaviour

{
    public GameObject goDesktop;
    public GameObject goPortrait;
    public GameObject goLandscape;

    // Start is called before the first frame update
    void Start()
    {
        // Statistics open with the desktop layout only.
        goDesktop.SetActive(true);
        goPortrait.SetActive(false);
        goLandscape.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
     
    }
}
