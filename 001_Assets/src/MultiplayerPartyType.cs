/// <summary>
/// Three party kinds; Global is zero, the default of unset fields.
/// </summary>
public enum MultiplayerPartyType
{
    Global,
    Friends,
    Private
}
