/// <summary>
/// No named values are declared; values are 0 or cast integers.
/// </summary>
public enum OpponentLevel
{
}
