/*
 * Picks the guide sprite shown in imgTarget for one exercise number. The number comes from the
 * labNumber text when that label is assigned, and from globals.iCurrentVideo otherwise. Work
 * happens only when the number differs from the one last handled. A 0 hides the image, and any
 * other number chooses a sprite from the masked exercise type.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;


public class exinstructions : MonoBehaviour
{




    public Image imgTarget;//Upperleft icon
    public Sprite exGuideImage_Sit;
    public Sprite exGuideImage_Stand;
    public Sprite exGuideImage_Sit_Stand;

    public Sprite exGuideImage_Sit_Rubberband;
    public Sprite exGuideImage_Stand_Rubberband;
    public Sprite exGuideImage_Sit_Stand_Rubberband;

    public Sprite exGuideImage_Stand_Stick;
    public Sprite exGuideImage_Sit_Weight;
    public Sprite exGuideImage_Stand_Weight;
    public Sprite exGuideImage_Sit_Stand_Weight;

    /// <summary>
    /// Starts at 99999 so the first frame always runs the full update.
    /// </summary>
    int iPrev = 99999;
    public TextMeshProUGUI labNumber;




    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        int bitflags = 0;
        int iExNumber = 0;
        if (labNumber)
        {
            // If the text does not parse, TryParse leaves 0, which hides the image.
            int.TryParse(labNumber.text, out iExNumber);
        }
        else
        {
            iExNumber = globals.iCurrentVideo;
        }

        if (iPrev == iExNumber)
        {
            return;
        }
        iPrev = iExNumber;


        if (0 == iExNumber)
        {
            imgTarget.gameObject.SetActive(false);
        }
        else
        {
            imgTarget.gameObject.SetActive(true);
        }

        bitflags = globals.GetExType(iExNumber);
        //not interested in encoding for this image
        bitflags &= 47;
        // A masked value with no case keeps the sprite left from the previous number.
        switch (bitflags)
        {
            case 1://"Sit"
                imgTarget.sprite = exGuideImage_Sit;
                break;
            case 2://"Stand"
                imgTarget.sprite = exGuideImage_Stand;
                break;
            case 3://"Sit" for Stand Exercises
                imgTarget.sprite = exGuideImage_Sit_Stand;
                break;

            case 5:
                imgTarget.sprite = exGuideImage_Sit_Rubberband;
                break;
            case 6:
                imgTarget.sprite = exGuideImage_Stand_Rubberband;
                break;
            case 7:
                imgTarget.sprite = exGuideImage_Sit_Stand_Rubberband;
                break;

            case 10:
                imgTarget.sprite = exGuideImage_Stand_Stick;
                break;


            case 33:
                imgTarget.sprite = exGuideImage_Sit_Weight;
                break;
            case 34:
                imgTarget.sprite = exGuideImage_Stand_Weight;
                break;
            case 35:
                imgTarget.sprite = exGuideImage_Sit_Stand_Weight;
                break;

        }

    }
}
