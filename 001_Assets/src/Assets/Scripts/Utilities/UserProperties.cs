/// <summary>
/// Plain holder for a user's id, name and picture data id, all settable freely.
/// </summary>
public class UserProperties
{
    public UserProperties()
    {
    }

    public string PictureDataId
    {
        get;
        set;
    }

    public string Name
    {
        get;
        set;
    }

    public string UserId
    {
        get;
        set;
    }
}
