/*
 * Multiplayer mode selection menu that links the shared top bar at start and refreshes it every
 * frame. It gates both party types on a live server connection and a driver licence before loading
 * the online lobby. Its own Start replaces the base one, so it does not reset the party type.
 */
using UnityEngine;

using Networking;

public class MultiplayerMenu : Menu
{
    #region Unity methods
    // Use this for initialization
    void Start()
    {
        LinkGameObjects();
        // Linking runs first, so the first refresh has its fields to write into.
        base.UpdateGUI();
    }

    // Update is called once per frame
    void Update()
    {
        base.UpdateGUI();
    }
    #endregion

    #region Generic methods
    /// <summary>
    /// Handles onclick event of Back button
    /// </summary>
    public override void BackClicked()
    {
        base.BackClicked();
        // The base call only fixes an empty previous name; the explicit load always returns to
        // HomeMenu.
        base.LoadLevel("HomeMenu");
    }
    #endregion

    #region Multiplayer methods
    public void PrivateClick()
    {
        if (ConnectionManager.IsConnected)
        {
            if (PlayerData.IsLicenced == true)
            {
                // Both the shared Menu value and OnlineMenu's static are set before the scene
                // switch, so the loaded scene sees the chosen type.
                MultiplayerType = MultiplayerPartyType.Private;
                OnlineMenu.mpPartyType = MultiplayerPartyType.Private;
                LoadLevel("OnlineMenu");
            }
            else
                DialogBox.ShowOneButtonDialog("Notification", "Please go to career mode first and create your driver's license.", null, "OK");
        }
        else
        {
            DialogBox.ShowOneButtonDialog("Warning", "Failed to connect to game server, please check your Internet connection!", null, "OK");
        }
    }

    public void GlobalClick()
    {
        if (ConnectionManager.IsConnected)
        {
            if (PlayerData.IsLicenced == true)
            {
                // A connection is checked before the licence; either failing shows its own dialog
                // and stays on this scene.
                MultiplayerType = MultiplayerPartyType.Global;
                OnlineMenu.mpPartyType = MultiplayerPartyType.Global;
                LoadLevel("OnlineMenu");
            }
            else
                DialogBox.ShowOneButtonDialog("Notification", "Please go to career mode first and create your driver's license.", null, "OK");
        }
        else
        {
            DialogBox.ShowOneButtonDialog("Warning", "Failed to connect to game server, please check your Internet connection!", null, "OK");
        }
    }
    #endregion
}
