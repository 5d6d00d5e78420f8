/// <summary>
/// Declares no named values, so a value is 0 or cast.
/// </summary>
public enum Goal
{
}
