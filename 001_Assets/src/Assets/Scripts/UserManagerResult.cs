/// <summary>
/// Carries the outcome of a user-manager call: the player data (null by default), a status (None by
/// default) and whether Facebook is used. ToString reports only the status and the Facebook flag.
/// </summary>
public class UserManagerResult
{

    public UserManagerResult()
    {
        PlayerData = null;
        Status = UserManagerStatus.None;
        UseFacebook = false;
    }

    public UserManagerResult(PlayerDataSerializable playerData, UserManagerStatus status, bool useFacebook)
    {
        PlayerData = playerData;
        Status = status;
        UseFacebook = useFacebook;
    }

    public PlayerDataSerializable PlayerData
    {
        get;
        set;
    }

    public UserManagerStatus Status
    {
        get;
        set;
    }

    public bool UseFacebook
    {
        get;
        set;
    }

	public override string ToString ()
	{
        return string.Format("Status: {0}, Use Facebook: {1}", Status, UseFacebook);
	}
}
