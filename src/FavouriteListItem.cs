/*
 * Handles a click on one favourite-list row. It parses the row's Id label and sets
 * globals.iSelectedFavouriteId, then loads that list's code into the working favourites and shows
 * its translated name. If the id text does not parse, nothing changes; if no row is found, only
 * the id changes.
 */
using TMPro;
using UnityEngine;

public class FavouriteListItem : MonoBehaviour
{
    public TextMeshProUGUI labId;

    public favourites objFavourites;
    public TextMeshProUGUI labFavouriteListName;

    public dbUser db;

    public void FavouriteListItemClick()
    {
        // Parse id from the label
        if (int.TryParse(labId.text, out int parsedId))
        {
            globals.iSelectedFavouriteId = parsedId;
            Debug.Log("globals.iFavCodeSelected:" + globals.iSelectedFavouriteId);

            // Fetch favourite by id from SQL
            if (db.GetFavoriteById(globals.iSelectedFavouriteId, out FavCode fav))
            {
                Debug.Log("GetFavoriteById:" + fav.code);

                // Update the favourites view using the _fav.code_
                objFavourites.Replace(fav.code);

                labFavouriteListName.text = db.GetTranslatedFavouriteName(fav.name);

            }
        }

    }


    void Start()
    {
        
    }


    void Update()
    {
        
    }
}
