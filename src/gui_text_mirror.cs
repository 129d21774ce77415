using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class gui_text_mirror : MonoBehaviour

{
    public Text txtSource;
    public Text txtTarget;
    string sPrev = "";
    // Start is called before the first frame update
    void Start()
    {
     
    }

    // Update is called once per frame
    void Update()
    {
       // Copies the source text only when it changes, to avoid writing the target every frame.
       if (sPrev != txtSource.text)
       {
            txtTarget.text = txtSource.text;
            sPrev = txtSource.text;
       }
    }
}
