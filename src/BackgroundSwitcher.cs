/*
 * Chooses one of 24 background sprites and assigns it to a UI Image, or to a SpriteRenderer when
 * no Image is assigned. The index comes from globals.iBackGround, or from the current month when
 * that global is 0, and SetBg maps it to the matching imgSourceN field. Update calls SetBg
 * whenever iImg differs from iImgPrev. This class never writes iImgPrev, so the call happens on
 * every frame, and a change to globals.iBackGround shows on the next frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class BackgroundSwitcher : MonoBehaviour
{
    public Image imgBg;
    public SpriteRenderer SpriteBg;
    /// <summary>
    /// Sprites for indices 1 to 24. In month mode only imgSource1 to imgSource12 can be chosen,
    /// because the month runs from 1 to 12.
    /// </summary>
    public Sprite imgSource1;
    public Sprite imgSource2;
    public Sprite imgSource3;
    public Sprite imgSource4;
    public Sprite imgSource5;
    public Sprite imgSource6;
    public Sprite imgSource7;
    public Sprite imgSource8;
    public Sprite imgSource9;
    public Sprite imgSource10;
    public Sprite imgSource11;
    public Sprite imgSource12;
    public Sprite imgSource13;
    public Sprite imgSource14;
    public Sprite imgSource15;
    public Sprite imgSource16;
    public Sprite imgSource17;
    public Sprite imgSource18;
    public Sprite imgSource19;
    public Sprite imgSource20;
    public Sprite imgSource21;
    public Sprite imgSource22;
    public Sprite imgSource23;
    public Sprite imgSource24;
    public Sprite imgDarkmode;

    /// <summary>
    /// The current index. It is 0 until the first SetBg, and 0 matches no case.
    /// </summary>
    private int iImg = 0;
    /// <summary>
    /// Starts at 999 so that the very first Update sees a difference and calls SetBg.
    /// </summary>
    private int iImgPrev = 999;

    void SetBg()
    {
        // The local-time month, from 1 to 12. For example, in March with globals.iBackGround at 0,
        // iImg becomes 3 and imgSource3 is shown.
        int iMonth = System.DateTime.Now.Month; //haetaan kuukausimuuttujan arvo
        if (globals.iBackGround == 0)
        {
            iImg = iMonth;
        }
        else
        {
            // Any nonzero value is used directly as the index; for example, 17 selects
            // imgSource17.
            iImg = globals.iBackGround;
        }

        // Unity converts an Object to false when the reference is unassigned or destroyed, so a
        // scene with only a SpriteRenderer takes the else branch.
        if (imgBg)
        {
            switch (iImg)
            {
                case 1:
                    imgBg.sprite = imgSource1;
                    break;

                case 2:
                    imgBg.sprite = imgSource2;
                    break;

                case 3:
                    imgBg.sprite = imgSource3;
                    break;
                case 4:
                    imgBg.sprite = imgSource4;
                    break;

                case 5:
                    imgBg.sprite = imgSource5;
                    break;

                case 6:
                    imgBg.sprite = imgSource6;
                    break;
                case 7:
                    imgBg.sprite = imgSource7;
                    break;

                case 8:
                    imgBg.sprite = imgSource8;
                    break;

                case 9:
                    imgBg.sprite = imgSource9;
                    break;
                case 10:
                    imgBg.sprite = imgSource10;
                    break;

                case 11:
                    imgBg.sprite = imgSource11;
                    break;

                case 12:
                    imgBg.sprite = imgSource12;
                    break;
                case 13:
                    imgBg.sprite = imgSource13;
                    break;

                case 14:
                    imgBg.sprite = imgSource14;
                    break;
                case 15:
                    imgBg.sprite = imgSource15;
                    break;
                case 16:
                    imgBg.sprite = imgSource16;
                    break;

                case 17:
                    imgBg.sprite = imgSource17;
                    break;

                case 18:
                    imgBg.sprite = imgSource18;
                    break;
                case 19:
                    imgBg.sprite = imgSource19;
                    break;

                case 20:
                    imgBg.sprite = imgSource20;
                    break;

                case 21:
                    imgBg.sprite = imgSource21;
                    break;
                case 22:
                    imgBg.sprite = imgSource22;
                    break;

                case 23:
                    imgBg.sprite = imgSource23;
                    break;
                case 24:
                    imgBg.sprite = imgSource24;
                    break;
                // Indices outside 1 to 24, including negative values and values above 24, leave
                // the current sprite unchanged.
                default:
                    break;
            }
        }
        else
        {
            // Uses the same mapping as above. SpriteBg is dereferenced without a check, so it has
            // to be assigned whenever imgBg is not.
            switch (iImg)
            {
                case 1:
                    SpriteBg.sprite = imgSource1;
                    break;

                case 2:
                    SpriteBg.sprite = imgSource2;
                    break;

                case 3:
                    SpriteBg.sprite = imgSource3;
                    break;
                case 4:
                    SpriteBg.sprite = imgSource4;
                    break;

                case 5:
                    SpriteBg.sprite = imgSource5;
                    break;

                case 6:
                    SpriteBg.sprite = imgSource6;
                    break;
                case 7:
                    SpriteBg.sprite = imgSource7;
                    break;

                case 8:
                    SpriteBg.sprite = imgSource8;
                    break;

                case 9:
                    SpriteBg.sprite = imgSource9;
                    break;
                case 10:
                    SpriteBg.sprite = imgSource10;
                    break;

                case 11:
                    SpriteBg.sprite = imgSource11;
                    break;

                case 12:
                    SpriteBg.sprite = imgSource12;
                    break;
                case 13:
                    SpriteBg.sprite = imgSource13;
                    break;

                case 14:
                    SpriteBg.sprite = imgSource14;
                    break;
                case 15:
                    SpriteBg.sprite = imgSource15;
                    break;
                case 16:
                    SpriteBg.sprite = imgSource16;
                    break;

                case 17:
                    SpriteBg.sprite = imgSource17;
                    break;

                case 18:
                    SpriteBg.sprite = imgSource18;
                    break;
                case 19:
                    SpriteBg.sprite = imgSource19;
                    break;

                case 20:
                    SpriteBg.sprite = imgSource20;
                    break;

                case 21:
                    SpriteBg.sprite = imgSource21;
                    break;
                case 22:
                    SpriteBg.sprite = imgSource22;
                    break;

                case 23:
                    SpriteBg.sprite = imgSource23;
                    break;
                case 24:
                    SpriteBg.sprite = imgSource24;
                    break;


                default:
                    break;
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // SetBg rereads globals.iBackGround and the month each time it runs, so a mode switch back
        // to 0 also takes effect on the next frame.
        if (iImg != iImgPrev)
        {
            SetBg();
        }
    }
}
