using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class gui_body : MonoBehaviour

{
    public GameObject go;

    // Start is called before the first frame update
    void Start()
    {
        // Fixed start position for the body object.
        go.transform.position = new Vector3(-1477.031f, 99.96f, 99.5f);
    }

    // Update is called once per frame
    void Update()
    {
     
    }
}
