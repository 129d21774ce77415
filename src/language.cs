/*
 * Holds inspector references to a welcome GameObject and its Text; Start and Update perform no
 * work.
 */
using UnityEngine.UI;
using UnityEngine;
using TMPro;


public class language : MonoBehaviour
{
    public GameObject goWelcome;
    public Text txtWelcome;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
    }


}
