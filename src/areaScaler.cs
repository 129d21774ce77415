using UnityEngine;

public class areaScaler : MonoBehaviour
{
    public RectTransform exArea;
    public GameObject exGroups;

    // Start is called before the first frame update
    void Start()
    {
        // The flag is refreshed first so shrinkMiddleArea sees the current screen size.
        globals.bGuiSmallScreen = globals.isSmallScreen();
        shrinkMiddleArea();
    }

    public void expandMiddleArea()
    {
    }
    public void shrinkMiddleArea()
    {
    }
}
