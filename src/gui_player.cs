using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class gui_player : MonoBehaviour

{
    public GameObject goFadeExitButton;
    // Start is called before the first frame update
    void Start()
    {
        // The exit button is made active on start.
        goFadeExitButton.SetActive(true);  
    }

    // Update is called once per frame
    void Update()
    {
     
    }
}
