using UnityEngine;
public class framerate : MonoBehaviour
{

    void Awake() {
        // Set in Awake so the cap applies before the first frame.
        Application.targetFrameRate = 30;
    }


    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
