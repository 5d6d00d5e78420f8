/*
 * Shows the login-method panel when asked for LoginMethod and hides it for any other value.
 */
using UnityEngine;

public class LoginPanelMenu : Menu
{
    public GameObject LoginMethodPanel;

    public void ShowPanel(global::LoginPanel panel)
    {
        LoginMethodPanel.SetActive(panel == global::LoginPanel.LoginMethod);
    }
}
