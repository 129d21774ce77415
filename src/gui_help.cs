using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class gui_help : MonoBehaviour

{
    public GameObject goDesktop;
    public GameObject goPortrait;
    public GameObject goLandscape;

    // Start is called before the first frame update
    void Start()
    {
        // The desktop layout is always used here; the other layouts start hidden.
        goDesktop.SetActive(true);
        goPortrait.SetActive(false);
        goLandscape.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
     
    }
}
