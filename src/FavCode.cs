/// <summary>
/// Plain holder for an integer id, a name and a code string.
/// </summary>
public class FavCode
{
    public int id;
    public string name;
    public string code;

    void Start()
    {

    }

    void Update()
    {
    }
}
