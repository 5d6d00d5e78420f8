/// <summary>
/// Names the login panels LoginPanelMenu can show; LoginMethod is the only one.
/// </summary>
public enum LoginPanel
{
    LoginMethod
}
