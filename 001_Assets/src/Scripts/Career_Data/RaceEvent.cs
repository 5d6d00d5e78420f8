/// <summary>
/// Has no named values; any value is 0 or a cast integer.
/// </summary>
public enum RaceEvent
{
}
