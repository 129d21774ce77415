/*
 * Manages the panel of saved favourite lists. It builds one toggle row for each entry of
 * globals.allFavs, lets the user create, rename and delete lists, and keeps a name field and label
 * in step with globals.iSelectedFavouriteId. Button handlers change the database through db and
 * then raise globals flags. Update polls those globals every frame (database load counter,
 * language, view flag, selected id, change counter) and refreshes only what changed. Deletion
 * takes two steps: DeleteClick fills in and opens dialogconfirm, and Update deletes the list once
 * the dialog reports status 3.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FavouriteList : MonoBehaviour
{
    public DialogConfirm dialogconfirm;
    public Transform Parent;
    public GameObject goTemplate;
    public GameObject goFavouritelistName;
    public GameObject goFavouritelistNameEdit;

    public Button goDeleteButton;

    public favourites objFavourites;

    public dbUser db;

    public TMP_InputField txtFavouriteName;
    public TextMeshProUGUI labFavouriteName;

    public TMP_InputField txtFavouriteCode;

    public TextMeshProUGUI labFavouriteListName;

    public GameObject goIconEdit;
    public GameObject goIconEditing;

    int iItems = 0;
    /// <summary>
    /// Live row objects; only the first iItems slots are filled, and FillFavouriteList destroys
    /// them before building new rows.
    /// </summary>
    private GameObject[] goListItems = new GameObject[1000];
    /// <summary>
    /// Last globals.bDbLoad value seen; a requested reload waits until the global value differs
    /// from this.
    /// </summary>
    int bDbLoad;
    /// <summary>
    /// Last selected id seen by Update; it starts at 0, so a non-zero selection refreshes the name
    /// on the first frame.
    /// </summary>
    int iFavCodeSelected;
    int iFavouritechange;
    int iPrevLanguage;

    /// <summary>
    /// Current name-edit state (0, 1 or 2), kept so a language change can apply it again.
    /// </summary>
    int iNameEditState;

    bool bFavouritesViewPrev = false;
    public bool bNeedListReload;

    public ToggleGroup toggleGroup;

    /// <summary>
    /// State 0 hides the whole name area, 1 shows the read-only label with the edit icon, and 2
    /// shows the input field with the editing icon and gives it keyboard focus; any other value is
    /// stored but changes nothing.
    /// </summary>
    public void FavouriteListNameUpdate(int iStateNew)
    {
        iNameEditState = iStateNew;

        switch (iNameEditState)
        {
            default:
                break;
            case 0:
                goFavouritelistName.SetActive(false);
                txtFavouriteName.gameObject.SetActive(false);
                labFavouriteName.gameObject.SetActive(false);

                goIconEdit.gameObject.SetActive(false);
                goIconEditing.gameObject.SetActive(false);
                break;
            case 1:
                goFavouritelistName.SetActive(true);
                txtFavouriteName.gameObject.SetActive(false);
                labFavouriteName.gameObject.SetActive(true);

                goIconEdit.gameObject.SetActive(true);
                goIconEditing.gameObject.SetActive(false);
                break;
            case 2:

                goFavouritelistName.SetActive(true);
                txtFavouriteName.gameObject.SetActive(true);
                labFavouriteName.gameObject.SetActive(false);

                goIconEdit.gameObject.SetActive(false);
                goIconEditing.gameObject.SetActive(true);

                txtFavouriteName.Select();
                txtFavouriteName.ActivateInputField();

                UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(txtFavouriteName.gameObject);

                break;

        }
    }

    public void FavouriteNameEditClick()
    {
        txtFavouriteName.text = labFavouriteName.text;
        FavouriteListNameUpdate(2);
    }


    /// <summary>
    /// Commits the typed name; an empty field becomes the localized default name first.
    /// </summary>
    public void FavouriteNameEditingClick()
    {
        if ("" == txtFavouriteName.text)
        {
            txtFavouriteName.text = parser.Txt("_FAVOURITE_LIST_NEW");
        }

        // Id 0 means the list has not been saved yet, so it takes the create path below instead of
        // a rename.
        if (globals.iSelectedFavouriteId != 0)
        {
            string newName = db.UpdateFavoriteNameByIdUnique(globals.iSelectedFavouriteId, txtFavouriteName.text);
            txtFavouriteName.text = newName; // visa ev. "(FAVORITES 2)" eller "(FAVORITES 3)" osv i UI
            labFavouriteName.text = newName;
            globals.bSettingsNeedLoad = true;
            bNeedListReload = true;
        }
        else
        {
            // Ny sql lista. Spara som ny favorit och sätt som vald 
            //(kommer fel att spara som favorit först, för val av favorit 
            // hämtar från db och ska då redan finnas där)
            labFavouriteName.text = txtFavouriteName.text;
            // The working favourites are emptied and the new row is stored with a fixed starting
            // code instead of the current contents.
            objFavourites.ClearFavourites();
            FavCode saved = db.AddFavoriteCode(txtFavouriteName.text, "0000000000000000000000000000003");
            Debug.Log($"Saved id={saved.id}, name='{saved.name}', code='{saved.code}'");
            globals.iSelectedFavouriteId = saved.id;
            txtFavouriteName.text = saved.name; // visa ev. "(FAVORITES 2)" eller "(FAVORITES 3)" osv i UI


            // ListFavoriteCodes returns the newest list first, so this selects the list just saved.
            SelectHighestFavouriteList();
            globals.bSettingsNeedSave = true;
            globals.bSettingsNeedLoad = true;
            bNeedListReload = true;
        }
        // Both paths end in state 1, with the label showing the committed name.
        FavouriteListNameUpdate(1);
    }


    /// <summary>
    /// Sets id 0 to mark an unsaved list and opens the name field for typing; bumping
    /// iFavouritechange makes the code field and favourites_list rebuild from the cleared
    /// favourites.
    /// </summary>
    public void NewFavouriteList()
    {
        globals.iSelectedFavouriteId = 0;
        txtFavouriteName.text = "";
        FavouriteListNameUpdate(2);

        objFavourites.ClearFavourites();
        globals.iFavouritechange++;

    }

    /// <summary>
    /// Only prepares and opens the confirm dialog; the delete itself runs in Update.
    /// </summary>
    public void DeleteClick()
    {
        // Guard against deleting the last list

        if (globals.allFavs == null || globals.allFavs.Count <= 1)
        {
            Debug.Log("Cannot delete - only one favourite list remains");
            return;
        }

        string sName = GetFavouriteName();

        dialogconfirm.strDialogText = parser.Txt("_FAVOURITE_LIST_DELETE_CONFIRM") + " '" + sName + "' " + parser.Txt("_FAVOURITE_LIST_DELETE_CONFIRM_2")
                                      + "\n\n" + parser.Txt("_CONFIRM_CONTINUE");
        
        dialogconfirm.strButoonConfirmText = parser.Txt("_FAVOURITE_LIST_REMOVE");
        dialogconfirm.strButoonCancellText = parser.Txt("_CONFIRM_CANCEL");

        // Operation 1 tags this dialog as a list delete, so Update only reacts to statuses that
        // belong to this operation.
        dialogconfirm.iOperation = 1;
        dialogconfirm.iStatus = 1;
    }

    /// <summary>
    /// Saves nothing while the name field is empty.
    /// </summary>
    public void SaveFavourite()
    {

        string strCode = "";
        string strName = "";
        strCode = objFavourites.GenerateCodeFromFavourites();

        // With id 0 both blocks run in one call: this one inserts the list and sets the id, then
        // the next one passes the saved name through UpdateFavoriteNameByIdUnique.
        if ("" != txtFavouriteName.text && globals.iSelectedFavouriteId == 0)
        {
            FavCode saved = db.AddFavoriteCode(txtFavouriteName.text, strCode);
            Debug.Log($"Saved id={saved.id}, name='{saved.name}', code='{saved.code}'");
            globals.iSelectedFavouriteId = saved.id;
            txtFavouriteName.text = saved.name; // visa ev. "(FAVORITES 2)" eller "(FAVORITES 3)" osv i UI

            globals.bSettingsNeedLoad = true;
        }

        if ("" != txtFavouriteName.text && globals.iSelectedFavouriteId != 0)
        {
            strName = db.UpdateFavoriteNameByIdUnique(globals.iSelectedFavouriteId, txtFavouriteName.text);
            txtFavouriteName.text = strName; // visa ev. "(FAVORITES 2)" eller "(FAVORITES 3)" osv i UI
            globals.bSettingsNeedLoad = true;

        }

    }


    /// <summary>
    /// Returns "" when no row matches the selected id, for example while it is 0.
    /// </summary>
    public string GetFavouriteName()
    {
        Debug.Log("GetFavouriteName:" + globals.iSelectedFavouriteId.ToString());
        if (db.GetFavoriteById(globals.iSelectedFavouriteId, out FavCode fav))
        {
            Debug.Log("GetFavoriteById:" + fav.name);
            return db.GetTranslatedFavouriteName(fav.name);
        }
        Debug.Log("GetFavoriteById: Not found");
        return "";
    }

    /// <summary>
    /// The template must have children named Label, Id and Code; FavouriteListItem reads the Id
    /// text back when its row is clicked.
    /// </summary>
    private GameObject AddListItem(string sValue, int iId, string sCode)
    {
        GameObject go = Instantiate(goTemplate, Parent);
        go.SetActive(true);
        go.transform.Find("Label").GetComponent<TextMeshProUGUI>().text = db.GetTranslatedFavouriteName(sValue);
        go.transform.Find("Id").GetComponent<TextMeshProUGUI>().text = iId.ToString();
        go.transform.Find("Code").GetComponent<TextMeshProUGUI>().text = sCode;
        Debug.Log("Id selected:" + iId.ToString() + "  iSelectedFavouriteId:" + globals.iSelectedFavouriteId);
        // The row whose id matches the selection starts switched on and also sets the panel
        // heading.
        if (iId == globals.iSelectedFavouriteId)
        {
            go.GetComponent<Toggle>().isOn = true;
            labFavouriteListName.text = db.GetTranslatedFavouriteName(sValue);
            Debug.Log("Id selected:" + iId.ToString());

        }

        return go;

    }

    /// <summary>
    /// Rebuilds every row from globals.allFavs and refreshes the delete button.
    /// </summary>
    public void FillFavouriteList()
    {
        int i = 0;

        // Switch-off is allowed while rows are destroyed and recreated, so the group may briefly
        // have no toggle on; it is disallowed again afterwards so that one row stays selected.
        toggleGroup.allowSwitchOff = true;

        for (i = 0; i < iItems; i++)
        {
            Destroy(goListItems[i]);
            goListItems[i] = null;
        }
        iItems = 0;

        if (globals.allFavs != null)
        {
            foreach (FavCode fav in globals.allFavs)
            {
                Debug.Log($"{fav.id}: {fav.name} = {fav.code}");
                goListItems[iItems++] = AddListItem(fav.name, fav.id, fav.code);
            }
        }

        UpdateDeleteButtonState();

        toggleGroup.allowSwitchOff = false;
    }
    public void OnEnable()
    {
        FavouriteListNameUpdate(1);
    }
    /// <summary>
    /// Runs every frame from Update; it disables the button when there are no lists, only one list,
    /// or an unsaved list (id 0).
    /// </summary>
    public void UpdateDeleteButtonState()
    {
        if (goDeleteButton != null)
        {
            bool shouldDisable = globals.allFavs == null
                              || globals.allFavs.Count <= 1
                              || globals.iSelectedFavouriteId == 0;

            goDeleteButton.interactable = !shouldDisable;
        }
    }

    public void OnDisable()
    {
        FavouriteListNameUpdate(0);
    }

    /// <summary>
    /// Reloads globals.allFavs from the database and selects favs[0]. If the database returns
    /// nothing, the id becomes 0 and the favourites and label are left as they are.
    /// </summary>
    private void SelectHighestFavouriteList()
    {
        var favs = db.ListFavoriteCodes(sortByNameAsc: true);
        globals.allFavs = favs;

        if (favs == null || favs.Count == 0)
        {
            globals.iSelectedFavouriteId = 0;
            return;
        }

        // favs[0] is the newest list, the one with the highest id.
        var top = favs[0];
        globals.iSelectedFavouriteId = top.id;

        // Loads the selected list's code into the working favourites.
        if (objFavourites != null)
        {
            objFavourites.Replace(top.code);
        }

        if (labFavouriteListName != null)
        {
            labFavouriteListName.text = db.GetTranslatedFavouriteName(top.name);
        }
    }

    /// <summary>
    /// Hides the template so it is never shown as a row. Recording the language now stops the first
    /// frame from rebuilding the list for a language change.
    /// </summary>
    void Start()
    {
        goTemplate.SetActive(false);
        iPrevLanguage = globals.iSettingsLanguage;

        FavouriteListNameUpdate(1);
    }

    void Update()
    {
        // A reload request waits until globals.bDbLoad changes, so the rows are built only after
        // the next database load.
        if ((bNeedListReload) && (bDbLoad != globals.bDbLoad))
        {
            Debug.Log("bNeedListReload");
            bDbLoad = globals.bDbLoad;
            bNeedListReload = false;
            FillFavouriteList();
        }

        // Labels are translated while rows are built, so a language change rebuilds them and
        // applies the current name-edit state again.
        if (iPrevLanguage != globals.iSettingsLanguage)
        {
            iPrevLanguage = globals.iSettingsLanguage;
            FillFavouriteList();
            FavouriteListNameUpdate(iNameEditState);
        }

        // bFavouritesViewPrev starts false, so the list is also built on the first frame if the
        // view flag is already true.
        if (globals.bFavouritesView != bFavouritesViewPrev)
        {
            bFavouritesViewPrev = globals.bFavouritesView;
            FillFavouriteList();

        }

        // Status 2 only resets the dialog, and nothing is deleted.
        if ((1 == dialogconfirm.iOperation) && (2 == dialogconfirm.iStatus))
        {
            dialogconfirm.iStatus = 0;
        }

        // Status 3 deletes the selected list; the status is reset first so the delete runs only
        // once.
        if ((1 == dialogconfirm.iOperation) && (3 == dialogconfirm.iStatus))
        {
            dialogconfirm.iStatus = 0;
            int iId = globals.iSelectedFavouriteId;

            if (db.DeleteFavoriteById(iId))
            {
                Debug.Log("Favourite deleted");
                // After a successful delete, another list is selected and the reload and settings
                // flags are raised.
                SelectHighestFavouriteList();
                globals.bSettingsNeedSave = true;
                globals.bSettingsNeedLoad = true;
                bNeedListReload = true;
            }
            else
            {
                Debug.Log("Favourite not deleted");
            }
        }

        UpdateDeleteButtonState();

        // This follows selection changes made elsewhere, such as clicking a list item, and
        // refreshes the name field and label once per change.
        if (iFavCodeSelected != globals.iSelectedFavouriteId)
        {
            Debug.Log("iFavCodeSelected changed old:" + iFavCodeSelected + " new:" + globals.iSelectedFavouriteId);
            iFavCodeSelected = globals.iSelectedFavouriteId;
            txtFavouriteName.text = GetFavouriteName();
            labFavouriteName.text = txtFavouriteName.text;
        }

        // The share dialog shows the current favourites as a code, for copying.
        if (iFavouritechange != globals.iFavouritechange)
        {
            iFavouritechange = globals.iFavouritechange;
            txtFavouriteCode.text = objFavourites.GenerateCodeFromFavourites();
        }


    }
}
