/*
 * Shows the current favourites as a list of images with names. Each frame, Update checks whether
 * globals.iFavouritechange or the language differs from the values it last saw. If either does, it
 * destroys the old rows and clones goTemplate once for each of the first globals.iFavCount entries
 * of globals.iFavourites.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class favourites_list : MonoBehaviour
{
    public Transform Parent;
    public GameObject goTemplate;
    public TextMeshProUGUI TemplateExName;
    public Image exImg;

    private GameObject[] goListItems = new GameObject[100];
    private int iItemCount;

    int iFavouritechangePrev;
    int iPrevLanguage;
    GameObject AddListItem(int iEx, GameObject goTemplate_, Transform Parent_)
    {
        // The name and image are written into the TemplateExName and exImg fields before
        // Instantiate. If those fields belong to the template, each clone carries the values set
        // just before it was made. For an entry of 5, the text key is "EX_5" and the sprite path
        // is "ExImages/5".
        TemplateExName.text = parser.Txt("EX_" + iEx);
        exImg.sprite = Resources.Load("ExImages/" + iEx, typeof(Sprite)) as Sprite;

        GameObject go = Instantiate(goTemplate_, Parent_);
        go.SetActive(true);

        return go;

    }

    void Start()
    {

    }

    void ClearOldFavourites()
    {
        for (int i = 0; i < iItemCount; i++)
        {
            Destroy(goListItems[i]);
        }
        iItemCount = 0;
    }

    void favouritesListUpdate()
    {
        int i = 0;
        ClearOldFavourites();
        for (i = 0; i < globals.iFavCount; i++)
        {

            goListItems[i] = AddListItem(globals.iFavourites[i], goTemplate, Parent);
        }
        iItemCount = i;

    }
    void Update()
    {
        // Rebuilding on a language change picks up the newly translated names.
        if ((globals.iFavouritechange != iFavouritechangePrev) || (iPrevLanguage != globals.iSettingsLanguage))
        {
            iPrevLanguage = globals.iSettingsLanguage;
            favouritesListUpdate();
            iFavouritechangePrev = globals.iFavouritechange;
        }
    }
}
