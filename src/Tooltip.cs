using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a translated tooltip for two seconds.
/// </summary>
public class Tooltip : MonoBehaviour
{
    public string txtKey;
    public Text txtTooltip;
    IEnumerator DelayThenHide(float delay)
    {
        yield return new WaitForSeconds(delay);
        gameObject.SetActive(false);
    }

    public void TooltipShow()
    {
        // An empty key keeps the text already set on the label.
        if ("" != txtKey)
        {
            txtTooltip.text = parser.Txt(txtKey);
        }

        gameObject.SetActive(true);
        // Each show stops the earlier timer and starts its own, so a later show lasts its full time.
        StopAllCoroutines();
        StartCoroutine(DelayThenHide(2.0f));
    }
    public void TooltipHide()
    {
        gameObject.SetActive(false);
    }

    // Start is called before the first frame update
    void Start()
    {
        TooltipHide();
    }
    /// <summary>
    /// Being disabled stops the coroutines, so this hides the tooltip again.
    /// </summary>
    private void OnDisable()
    {
        TooltipHide();
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
