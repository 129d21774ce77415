using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class gui_register : MonoBehaviour

{
    public GameObject goDesktop;
    public GameObject goPortrait;
    public GameObject goLandscape;
    
    // Start is called before the first frame update
    void Start()
    {
        // Register always opens with the desktop layout.
        goDesktop.SetActive(true);
        goPortrait.SetActive(false);
        goLandscape.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
     
    }
}
