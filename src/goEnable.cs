using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class goEnable : MonoBehaviour

{
    public GameObject goToEnable;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
     
    }
    /// <summary>
    /// The linked object is shown and hidden together with this one.
    /// </summary>
    private void OnEnable()
    {
        goToEnable.SetActive(true);
    }
    private void OnDisable()
    {
        goToEnable.SetActive(false);
    }


}
