/*
 * Sets globals.bSettingsNeedLoad every time its GameObject becomes enabled; Start and Update
 * perform no work.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleSQL;
using TMPro;


public class LoadOnActivate : MonoBehaviour
{
    private void OnEnable()
    {
        globals.bSettingsNeedLoad = true;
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
