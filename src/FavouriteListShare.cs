/*
 * Opens the share dialog after closing the receive dialog, and records globals.iProgramState at
 * that moment. Update closes the dialog on any frame where the program state differs from that
 * recorded value.
 */
using UnityEngine;
using static UnityEngine.EventSystems.EventTrigger;

public class FavouriteListShare : MonoBehaviour
{
    public GameObject goDialog;  
    public DialogFavouritelistNew receiveDialog; // Garage_FavouritelistNew

    int iProgramState;

    public void ShowDialog()
    {
        if (receiveDialog != null)
        {
            receiveDialog.CloseDialog();
        }

        goDialog.SetActive(true);
        iProgramState = globals.iProgramState;
    }

    public void CloseDialog()
    {
        goDialog.SetActive(false);

    }



    void Start()
    {
        
    }

    void Update()
    {
        if(globals.iProgramState != iProgramState)
        {
            CloseDialog();
        }
    }

}
