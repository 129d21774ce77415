using UnityEngine;

public class BuyButtonsHider : MonoBehaviour
{
    public GameObject goBtnTerms;
    public GameObject goBtnBuy;
    public GameObject goBtnPrivacy;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Runs every frame, so any other code enabling these buttons is undone next frame.
        goBtnTerms.SetActive(false);
        goBtnBuy.SetActive(false);
        goBtnPrivacy.SetActive(false);
    }
}
