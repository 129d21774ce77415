using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class gui_programs : MonoBehaviour

{
    public GameObject goDesktop;
    public GameObject goLandscape;
    public GameObject goPortrait;
    bool bAdjusted = false;

    // Start is called before the first frame update
    void Start()
    {
        // All layouts start hidden; Update then turns on the desktop one every frame.
        goDesktop.SetActive(false);
        goLandscape.SetActive(false);
        goPortrait.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        goDesktop.SetActive(true);
    }
}
