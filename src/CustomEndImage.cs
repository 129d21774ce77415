/*
 * Checks globals.imgEndChanged each frame and, when it is set, loads the image file named by
 * globals.imgEnd into a sprite for img. If a file is found, the custom image object is shown and
 * the program selector is hidden; otherwise the reverse happens. The flag is cleared at the end,
 * so the work runs once per change.
 */
using UnityEngine;
using UnityEngine.UI;

public class CustomEndImage : MonoBehaviour
{
    public Image img;
    public GameObject goImgEnd;
    public GameObject goSelectProgram;

    // Update is called once per frame
    void Update()
    {
        if (!globals.imgEndChanged) return;

        Texture2D texture = null;
        byte[] imageData;
        bool bFound = false;
        string sPath = "";
        
        sPath = Application.persistentDataPath + "/" + globals.imgEnd;
        if (System.IO.File.Exists(sPath)) bFound = true;
        if (!bFound)
        {
            // The fallback path is the app data path with "breakpro_Data" removed, joined directly
            // to the file name.
            sPath = Application.dataPath.Replace("breakpro_Data", "")+globals.imgEnd;
            if (System.IO.File.Exists(sPath)) bFound = true;
        }
        if (bFound)
        {
            imageData = System.IO.File.ReadAllBytes(sPath);
            texture = new Texture2D(2, 2);
            texture.LoadImage(imageData);

            Rect rect = new Rect(0, 0, 692, 180); // Size of your CUSTOM image
            img.sprite = Sprite.Create(texture, rect, new Vector2()); // replace existing image with new one
            if (goImgEnd) goImgEnd.SetActive(true);
            if (goSelectProgram) goSelectProgram.SetActive(false);
        }
        else
        {
            if (goSelectProgram) goSelectProgram.SetActive(true);
            if (goImgEnd) goImgEnd.SetActive(false);
        }

        globals.imgEndChanged = false;
    }
    
}
