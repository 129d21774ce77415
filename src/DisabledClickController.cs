using UnityEngine;
using UnityEngine.UI;
public class DisabledClickController : MonoBehaviour
{
    public Toggle tglSource; // oikeaoppisesti UI.Toggle
    public GameObject goTarget; // se jonka näkyvyyttä hallitaan


    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // The target is shown only while the toggle is off.
        if (true == tglSource.isOn)
        {
            goTarget.SetActive(false);
        }
        else
        {
            goTarget.SetActive(true);
        }
    }
}
