/*
 * Each frame, hides the animation object while the slider is below 100; once the value reaches
 * exactly 100 after any other value, plays the goal sound and shows the animation.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ProgressBar : MonoBehaviour
{

    public Slider MySlider;
    public AudioSource GoalSound;
    public Image imgBar;
    public GameObject goAnimation;

    /// <summary>
    /// Starts away from 100, so a slider already full on the first frame still triggers the goal.
    /// </summary>
    int iPrev = 999;

    void Start()
    {
        
    }

    void Update()
    {
        if (100f == MySlider.value)
        {
            imgBar.color = new Color32(0, 186, 216, 255);
        }
        else
        {
            imgBar.color = new Color32(0, 186, 216, 255);
            if(goAnimation)
            {
                goAnimation.SetActive(false);
            }
        }

        if (100f == MySlider.value && 100 != iPrev && goAnimation)
        {
            GoalSound.Play();
            goAnimation.SetActive(true);
        }
        iPrev = (int)MySlider.value;
    }
}
