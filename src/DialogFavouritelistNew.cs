/*
 * Takes a favourites code, either typed or pasted from the clipboard, and saves it as a new
 * favourite list or writes it over the selected one. btnClickShow opens the dialog, records the
 * current program state and hides the action buttons. The buttons appear only once
 * objFavourites.ParseCode accepts the text. btnClickNew and btnClickAdd both rebuild the code
 * through objFavourites before writing it to db, then raise global flags so settings and lists
 * reload. Update closes the dialog as soon as globals.iProgramState differs from the state
 * recorded at opening.
 */
using UnityEngine;
using System;
using UnityEngine.Networking;
using TMPro;
using static FavouriteList;
using UnityEngine.UI;

public class DialogFavouritelistNew : MonoBehaviour
{
    public dbUser db;

    public favourites objFavourites;

    public GameObject goDialog;

    public TMP_InputField txtCode;

    public FavouriteList favouritelist;
    public Button AddButton;

    public FavouriteListShare shareDialog;    // assign in Inspector
    public GameObject goButtons;
    private int iProgramState = 0;

    private string snameFormat(string sName)
    {
        sName = sName.Trim();
        return sName;
    }
    public void btnClickShow()
    {
        if (shareDialog != null)
            shareDialog.CloseDialog();
        goDialog.SetActive(true);
        txtCode.text = "";
        goButtons.SetActive(false);
        iProgramState = globals.iProgramState;
    }

    public void btnClickClose()
    {
        goDialog.SetActive(false);
    }

    public void CloseDialog()
    {
        goDialog.SetActive(false);
    }
    public void CodeEditEnd()
    {
        string sCode = txtCode.text;              // raw text user typed

        // If ParseCode rejects the text, the buttons stay hidden and the field keeps what was
        // typed.
        if (objFavourites.ParseCode(sCode))
        {
            // Keep the user's exact text; no trimming.
            txtCode.text = sCode;

            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(AddButton.gameObject); // restore focus                    
            goButtons.SetActive(true);
        }
    }

    public void btnCodeAddClick()
    {
        string sClipboard = GUIUtility.systemCopyBuffer;

        // The clipboard text replaces the field only when it parses. Clipboard text that does not
        // parse changes nothing.
        if (objFavourites.ParseCode(sClipboard))
        {
            txtCode.text = sClipboard;
            goButtons.SetActive(true);
        }
    }

    public void btnClickNew()
    {
        string sCode = txtCode.text;
        string sname = parser.Txt("_FAVOURITE_LIST_NEW");
        FavCode favCode;

        // The favourites are cleared first, so only what the code loads ends up in the new list.
        // btnClickAdd skips this clear.
        objFavourites.ClearFavourites();
        // The length passed is one less than the code's length. A 10-character code gives
        // loadFavouritesCode the value 9.
        int iLen = sCode.Length - 1;
        objFavourites.loadFavouritesCode(iLen);
        sCode = objFavourites.GenerateCodeFromFavourites();
        favCode = db.AddFavoriteCode(snameFormat(sname), sCode);
        Debug.Log($"Saved id={favCode.id}, name='{favCode.name}', code='{favCode.code}'");
        // The new row's id becomes the selected favourite, and the random mode switches to
        // favourites.
        globals.iSelectedFavouriteId = favCode.id;
        globals.iRandomSettings = Constants.RANDOM_FAVOURITES;
        globals.bSettingsNeedSave = true;
        globals.bSettingsNeedLoad = true;
        favouritelist.bNeedListReload = true;
        goDialog.SetActive(false);
        // This dialog is hidden before the list's name editing is started for the entry just
        // saved.
        favouritelist.FavouriteNameEditClick();
    }

    public void btnClickAdd()
    {
        string sCode = txtCode.text;              // raw text user typed
        int iLen = sCode.Length - 1;
        objFavourites.loadFavouritesCode(iLen);
        sCode = objFavourites.GenerateCodeFromFavourites();
        // This writes over the code of the selected favourite id instead of adding a row. It
        // raises bReloadFavourites, where btnClickNew uses the list's own reload flag.
        db.UpdateFavoriteCodeById(globals.iSelectedFavouriteId, sCode);
        globals.iRandomSettings = Constants.RANDOM_FAVOURITES;
        globals.bSettingsNeedSave = true;
        globals.bSettingsNeedLoad = true;
        globals.bReloadFavourites = true;
        goDialog.SetActive(false);
    }

    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (globals.iProgramState != iProgramState)
        {
            CloseDialog();      //When state is changed from useropen to back somewhere
        }
    }
}
