/*
 * Each frame, shows at most one of the add-favourite and remove-favourite buttons, and only while
 * the play button is active. Which one it shows depends on whether globals.iSelectedVideo is a
 * favourite.
 */
using UnityEngine;
using UnityEngine.UI;

public class exiconhandler : MonoBehaviour
{
    public Button btnPlay;
    public Button btnAddFav;
    public Button btnRmFav;

    public bool isFav(int iVideo)
    {
        // Only the first globals.iFavCount entries of iFavourites are searched.
        for (int i = 0; i < globals.iFavCount; i++)
        {
            if (globals.iFavourites[i] == iVideo)
            {
                return true;
            }
        }
        return false;
    }



    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

        if (btnPlay.IsActive())
        {
            if (isFav(globals.iSelectedVideo))
            {
                btnAddFav.gameObject.SetActive(false);
                btnRmFav.gameObject.SetActive(true);
            }
            else
            {
                // The add button is only switched on while fewer than 50 favourites are stored.
                if (globals.iFavCount < 50)
                {
                    btnAddFav.gameObject.SetActive(true);
                }
                btnRmFav.gameObject.SetActive(false);
            }

        }
        else
        {
            btnAddFav.gameObject.SetActive(false);
            btnRmFav.gameObject.SetActive(false);
        }
    }
}
