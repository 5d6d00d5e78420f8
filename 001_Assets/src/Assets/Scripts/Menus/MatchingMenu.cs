/*
 * Runs the multiplayer lobby screen. It fills a player list and a race-track list from Session,
 * and chooses between an admin layout, where the local player configures and creates a game, and a
 * join layout, where Session callbacks drive the roster and a countdown. Empty slots are
 * placeholder rows whose ids contain "DummyUser", and the click handlers test for that substring
 * to tell them from real players. Creating a game spends fuel first, gives one back if creation
 * fails, and switches to the join layout if it succeeds. For private parties, privatePartyPlayers
 * holds the roster, and friends are paged in from a backend query so they can be invited.
 */
using UnityEngine;
using UnityEngine.UI;
using ImageAndVideoPicker;
using System.Linq;
using System;
using System.Collections.Generic;
using Networking;
using ServerlessBackend;
using ServerlessBackend.Search;


public class MatchingMenu : Menu
{
    public GameObject AdminPanel;
    public GameObject JoinPanel;
    public GameObject RightPanel;

    public GameObject SettingsPanel;
    public GameObject DifficultyToggleGroup;
    public GameObject NumberOfLapsToggleGroup;
    public GameObject PenaltiesToggleGroup;
    public GameObject NumberOfPlayersToggleGroup;
    public GameObject RaceTrackButton;
    public GameObject PlayerItem;

    public GameObject PlayersList;
    public GameObject RaceTrackList;

    public GameObject DriverInfoPanel;
    public GameObject FriendsPanel;
    public GameObject FriendsTable;
    public GameObject FriendsScroll;
    public GameObject FriendPageText;
    public GameObject StatsPanel;


    public Text PlayersCount;
    public Text CountdownText;

    public Sprite Add;
    public Sprite Remove;



    /// <summary>
    /// Zero-based page index into the friends query; the UI shows it plus one, so page 0 reads
    /// "Page 1".
    /// </summary>
    int friendsPage;
    int itemsPerPage;

    /// <summary>
    /// Id taken from the clicked row's name with the "UserId " prefix removed; it is empty when
    /// nothing is selected, and AddFriendClick sends its request to this id.
    /// </summary>
    string selectedUserID;
    /// <summary>
    /// Private-party roster: the local player is at index 0, invited friends are inserted at index
    /// 1 and the placeholder stays last; it is only created by the private branch of SetUpAdmin.
    /// </summary>
    List<PlayerStatus> privatePartyPlayers;

    /// <summary>
    /// Replaced on every ShowFriendsPanel response and read by DrawFriendsList to colour each
    /// friend's online status.
    /// </summary>
    List<string> OnlineFriendsIDs;


    #region Default unity functions

    void Awake()
    {
        // The admin layout is used only when Session has no remaining races and this player is the
        // admin; every other case gets the read-only join layout.
        if (Session.GetRemainingRaces() == null && Session.Admin)
        {
            SetUpAdmin();
        }
        else
        {
            SetUpJoin();
        } 
    }

    void Start()
    {
        LinkGameObjects();

        // Page size for the friends query, so page 2 (zero-based) covers friends 41 to 60.
        itemsPerPage = 20;
        friendsPage = 0;
        selectedUserID = string.Empty;

        FriendsPanel.SetActive(false);
        StatsPanel.SetActive(false);

        // Besides hiding the driver panel, this clears selectedUserID and resets the panel to its
        // main view.
        CloseDriverInfo();
    }

    #endregion

    #region Setups

    void SetUpJoin()
    {              

        AdminPanel.SetActive(false);
        JoinPanel.SetActive(true);
        
        // The lock panel over the track list keeps joined players from editing tracks.
        RaceTrackList.transform.parent.FindChild("LockPanel").gameObject.SetActive(true);

        // The first callback receives the current roster on each update; the second receives the
        // countdown in seconds.
        Session.SetCallbacks(players => 
        {
            int id = 0;
            // Placeholders are dropped before counting so the label shows real players only, and
            // then the list is padded back up to NumberOfPlayers. For example, 3 real players with
            // 8 slots shows "Players: 3/8" and adds DummyUser0 to DummyUser4.
            players = players.Where(p => !p.UserId.Contains("DummyUser")).ToList();

            PlayersCount.text = "Players: " + players.Count + "/" + Session.NumberOfPlayers;

            while (players.Count < Session.NumberOfPlayers)
            {
                PlayerStatus player = new PlayerStatus();
                player.UserId = "DummyUser" + id;
                player.Name = "PLAYER NAME";
                player.Status = false;
                player.Image = null;
                players.Add(player);
                id++;
            }

            DrawList(PlayersList, PlayerItem, players);

            // Rows are found by the name "UserId " + UserId, so this depends on DrawList naming
            // rows that way.
            foreach (PlayerStatus player in players)
            {
                GameObject userGO = PlayersList.transform.FindChild("UserId " + player.UserId).gameObject;
                userGO.transform.FindChild("PlayerStatus").GetComponent<Image>().color = (player.Status) ? Color.green : Color.red;
            }

        }, time => 
        {
            // With 1 or less the singular is used, so 0 shows "0 second"; at 0 the loading mask
            // also appears.
            CountdownText.text = "Race starts in " + time + " " + ((time <= 1) ? "second" : "seconds");

            LoadingMask.SetActive(time == 0);
        });

        SetUpRaces();
    }

    void SetUpAdmin()
    {
        AdminPanel.SetActive(true);
        JoinPanel.SetActive(false);       

        // Defaults are written into Session before any list is drawn, because the placeholder
        // count below reads NumberOfPlayers.
        Session.NumberOfPlayers = 16;
        Session.NumberOfLaps = 3;
        Session.Penalties = true;

        PlayerStatus myStatus = new PlayerStatus();
        myStatus.UserId = PlayerData.playerData.PlayerId;
        myStatus.Name = PlayerData.FirstName.ToUpper() + " " + PlayerData.LastName.ToUpper();
        myStatus.Status = true;

        // Without a player image, Image keeps its default value.
        if (PlayerData.PlayerImage != null)
        {
            myStatus.Image = PlayerData.PlayerImage.texture.EncodeToPNG();
        }

        // A private party starts as the local player plus one "Add friend to list" placeholder;
        // UserClick opens the friends picker when that placeholder is clicked.
        if (MultiplayerType == MultiplayerPartyType.Private)
        {
            privatePartyPlayers = new List<PlayerStatus>();

            PlayerStatus emptyStatus = new PlayerStatus();
            emptyStatus.UserId = "DummyUser" + 0;
            emptyStatus.Name = "Add friend to list";
            emptyStatus.Status = false;
            emptyStatus.Image = null;

            privatePartyPlayers.Add(myStatus);
            privatePartyPlayers.Add(emptyStatus);

            DrawList(PlayersList, PlayerItem, privatePartyPlayers);
        }
        else
        {
            // A global party shows the local player plus NumberOfPlayers - 1 placeholders, which
            // is 15 with the default of 16.
            List<PlayerStatus> dummyPlayers = new List<PlayerStatus>();
            dummyPlayers.Add(myStatus);

            for (int i = 0; i < Session.NumberOfPlayers - 1; i++)
            {
                myStatus = new PlayerStatus();
                myStatus.UserId = "DummyUser" + i;
                myStatus.Name = "PLAYER NAME";
                myStatus.Status = false;
                myStatus.Image = null;
                dummyPlayers.Add(myStatus);
            }

            DrawList(PlayersList, PlayerItem, dummyPlayers);
        }

        // Only the local player is real at this point, so the count is shown as 1.
        PlayersCount.text = "Players: " + 1 + "/" + Session.NumberOfPlayers;
        RaceTrackList.transform.parent.FindChild("LockPanel").gameObject.SetActive(false);

        SettingsPanel.SetActive(false);
        RightPanel.SetActive(true);

        SetUpRaces();
    }

    public void CloseFriendsPanel()
    {
        FriendsPanel.SetActive(false);
    }

    void SetUpRaces()
    {
        // Rebuilds the track buttons from Session.Tracks, which stores track ids as ints that are
        // cast to RaceTrack; ids with no track data are skipped.
        ClearList(RaceTrackList);

        foreach (int raceTrack in Session.Tracks)
        {            
            var raceTrackData = TrackData.Script.GetRaceTrackData((RaceTrack)raceTrack);

            if (raceTrackData != null)
            {
                AddRaceTrack(raceTrackData);
            }
        }

        // Only the admin gets a trailing "ADD TRACK" slot.
        if (Session.Admin)
            AddRaceTrack(null);
    }

    #endregion


    #region UI button functions

    public override void BackClicked()
    {
        base.BackClicked();
        // Session state is reset before the menu is left.
        Session.ResetState();
        LoadLevel("OnlineMenu");
    }

    public void CreateGame_Click()
    {
        // Fuel is spent before the request is made; each failure branch below refunds it with
        // Fuel++.
        if (!PlayerData.SpendFuel())
        {
            DialogBox.ShowTwoButtonDialog("Notification", "You don`t have enough fuel to start race. Refill now?", () =>
            {
                LoadLevel("MarketPlaceMenu");
            }, null, "YES", "NO");

            return;
        }

        if (MultiplayerType == MultiplayerPartyType.Global)
        {
            Session.CreatePublicGame(success =>
            {
                if (success)
                {
                    // On success the screen switches to the join layout, the vehicle is
                    // registered, and the add slot and every remove icon are taken away so the
                    // track list can no longer be edited.
                    SetUpJoin();
                    Session.SetVehicle(PlayerData.SelectedVehicle);
                    DestroyImmediate(RaceTrackList.transform.FindChild("EmptyTrackSlot").gameObject);

                    for (int i = 0; i < RaceTrackList.transform.childCount; i++)
                        RaceTrackList.transform.GetChild(i).transform.FindChild("ActionIcon").gameObject.SetActive(false);
                }
                else
                {
                    PlayerData.Fuel++;
                    DialogBox.ShowOneButtonDialog("Notification", "Unable to create game!", null, "OK");
                }            
            });
        }
        else
        {
            // The invite list leaves out placeholders and the local player's own id.
            List<string> players = new List<string>();
            foreach (PlayerStatus status in privatePartyPlayers)
            {
                if (!status.UserId.Contains("DummyUser") && status.UserId != PlayerData.playerData.PlayerId)
                {
                    players.Add(status.UserId);
                }
            }
           
            Session.CreatePrivateGame(players, status => 
            {
                if (status)
                {
                    SetUpJoin();
                    Session.SetVehicle(PlayerData.SelectedVehicle);
                    DestroyImmediate(RaceTrackList.transform.FindChild("EmptyTrackSlot").gameObject);

                    for (int i = 0; i < RaceTrackList.transform.childCount; i++)
                        RaceTrackList.transform.GetChild(i).transform.FindChild("ActionIcon").gameObject.SetActive(false);
                }
                else
                {
                    PlayerData.Fuel++;
                    DialogBox.ShowOneButtonDialog("Notification", "Unable to create game!", null, "OK");
                }                
            });

            // This runs as soon as the request is issued, before the callback arrives, so the
            // placeholder row disappears whatever the outcome.
            Destroy(PlayersList.transform.FindChild("UserId DummyUser" + 0).gameObject);
        }
    }

    public void AddRemoveRaceTrack_Click(GameObject sender)
    {
        // The add slot opens the track menu in multiplayer mode. Any other button is named after
        // its track, and that name is used to look the track up and remove its id from
        // Session.Tracks.
        if (sender.name == "EmptyTrackSlot")
        {
            RaceTrackMenu.Multiplayer = true;
            LoadLevel("RaceTrackMenu");
        }
        else
        {
            Session.Tracks.Remove((int)TrackData.Script.GetRaceTrackData(sender.name).Track);
            // DestroyImmediate removes the button from the hierarchy at once rather than at the
            // end of the frame.
            DestroyImmediate(sender);
        }
    }

    public void AddRaceTrack(TrackData.RaceData raceTrackData)
    {
        GameObject raceButton = Instantiate(RaceTrackButton);
        raceButton.transform.SetParent(RaceTrackList.transform);
        // The scale is reset after reparenting so the button keeps unit size under the list's
        // scale.
        raceButton.transform.localScale = Vector3.one;

        raceButton.SetActive(true);
        
        // Null data builds the "ADD TRACK" slot, whose name "EmptyTrackSlot" is what
        // AddRemoveRaceTrack_Click and CreateGame_Click look for.
        if (raceTrackData == null)
        {
            raceButton.name = "EmptyTrackSlot";
            raceButton.GetComponent<Button>().interactable = true;

            if (Session.Admin)
                raceButton.transform.FindChild("ActionIcon").GetComponent<Image>().sprite = Add;
            else
                raceButton.transform.FindChild("ActionIcon").gameObject.SetActive(false);

            raceButton.transform.FindChild("TrackName").GetComponent<Text>().text = "ADD TRACK";
        }
        else
        {
            // The button is named after the track so AddRemoveRaceTrack_Click can resolve it back
            // to its data.
            raceButton.name = raceTrackData.SingleRaceName;
            raceButton.GetComponent<Image>().sprite = raceTrackData.Flag;

            if (Session.Admin)
                raceButton.transform.FindChild("ActionIcon").GetComponent<Image>().sprite = Remove;
            else
                raceButton.transform.FindChild("ActionIcon").gameObject.SetActive(false);

            raceButton.transform.FindChild("TrackName").GetComponent<Text>().text = raceTrackData.SingleRaceName.ToUpper();
        }        
    }

    public void UserInfoClick(GameObject sender)
    {
        selectedUserID = sender.name.Replace("UserId ", string.Empty);        
        // Placeholder rows do not open the stats panel.
        if (!selectedUserID.Contains("DummyUser"))
        {
            StatsPanel.SetActive(true);
        }
	}

    public void CloseDriverInfo()
    {
        selectedUserID = string.Empty;
        // Resetting to the main view means the next opening does not start on the yes/no box.
        DriverInfoPanel.transform.FindChild("MainPanel").gameObject.SetActive(true);
        DriverInfoPanel.transform.FindChild("YesNoBox").gameObject.SetActive(false);
        StatsPanel.SetActive(false);
        DriverInfoPanel.SetActive(false);
    }

	public void UserClick (GameObject sender) 
	{
        selectedUserID = sender.name.Replace("UserId ", string.Empty); 
        // In a global party a real player opens the driver panel, where a friend request can be
        // sent. In a private party a placeholder opens the friends picker and a real player opens
        // their stats.
        if (MultiplayerType == MultiplayerPartyType.Global)
        {            
            if (!selectedUserID.Contains("DummyUser"))
            {
                DriverInfoPanel.SetActive(true);
            }
        }
        else
        {
            if (selectedUserID.Contains("DummyUser"))
            {                
                ShowFriendsPanel();
            }
            else
            {
                UserInfoClick(sender);
            }

        }
	}

    void ShowFriendsPanel()
    {
        // The list is cleared and the loading text shown before the two asynchronous calls below.
        ClearList(FriendsTable.transform.FindChild("List").gameObject);
        FriendsTable.transform.FindChild("LoadingText").gameObject.SetActive(true);
        FriendPageText.GetComponent<Text>().text = "Page " + (friendsPage + 1);
        // Online ids are fetched first, then the player data of PlayerData.FriendIds is queried,
        // sorted by first name and limited to page friendsPage of itemsPerPage entries.
        FriendManager.Instance.GetOnlineFriendIds(friends => 
        {
            OnlineFriendsIDs = new List<string>();
            OnlineFriendsIDs.AddRange(friends);
            FriendsPanel.SetActive(true);

            ServerlessBackend.Data.Data<PlayerDataSerializable> users = new ServerlessBackend.Data.Data<PlayerDataSerializable>();

            DataQueryBuilder<PlayerDataSerializable> builder = users.GetQueryBuilder();            
            builder.AddSorting<string>(t => t.FirstName, SortOrder.Ascending);                       

            builder.AddCriterionIn<string, string>(t => t.PlayerId, PlayerData.FriendIds);
            builder.AddPagination(new Pagination(friendsPage, itemsPerPage));

            // The callback runs after the coroutine finishes; LastOpResult tells whether the query
            // succeeded.
            Coroutiner.RunCoroutine(UserManager.GetPlayersWithImageByQuery(users, builder), () => 
            {
                if (users.LastOpResult.Success)
                {
                    DrawFriendsList(FriendsTable.transform.FindChild("List").gameObject, FriendsTable.transform.FindChild("ListItem").gameObject, itemsPerPage, friendsPage, users.Result);
                    // A scrollbar value of 1 scrolls the list back to the top for the new page.
                    FriendsScroll.GetComponent<Scrollbar>().value = 1;
                    FriendsTable.transform.FindChild("LoadingText").gameObject.SetActive(false);
                    FriendPageText.GetComponent<Text>().text = "Page " + (friendsPage + 1);
                }
                else
                {
                    FriendsTable.transform.FindChild("LoadingText").gameObject.SetActive(false);
                    DialogBox.ShowOneButtonDialog("Notification", "Unable to load friends!", null, "OK");
                }
            });            
        });
    }  

    public void NextPageClick()
    {
        // No upper limit is checked here; the page number simply goes to the query.
        friendsPage++;
        ShowFriendsPanel();
    }

    public void PreviousPageClick()
    {
        friendsPage--;
        // The page is clamped at 0, so pressing Previous on the first page reloads page 0.
        if (friendsPage < 0)
            friendsPage = 0;
        ShowFriendsPanel();
    }

    public void ShowFriendYesNoBox()
    {
        DriverInfoPanel.transform.FindChild("YesNoBox").gameObject.SetActive(true);       
        DriverInfoPanel.SetActive(true);
    }

    public void AddFriendClick()
    {
        // Uses the id stored by UserClick; the confirmation appears right after the request is
        // sent, and no reply is awaited.
        FriendManager.Instance.SendFriendRequest(selectedUserID);
        CloseDriverInfo();
        DialogBox.ShowOneButtonDialog("Notification", "Friend request sent.", null, "OK");
    }

    public void InviteFriendClick(GameObject sender)
    {
        string userID = sender.name.Replace("UserId ", string.Empty);
        // A friend already on the roster, matched by id, is refused with a notice.
        if (privatePartyPlayers.Find(t => t.UserId == userID) == null)
        {
            // The count includes the local player and the placeholder; for example, with 2 slots a
            // roster of [me, placeholder] has count 2 and still accepts an invite.
            if (privatePartyPlayers.Count <= Session.NumberOfPlayers)
            {
                PlayerStatus friend = new PlayerStatus();
                UserManager.GetPlayerStatus(userID, true, friendData =>
                {
                    friend.UserId = friendData.UserId;
                    friend.Name = friendData.Name.ToUpper();
                    friend.Status = friendData.Status;
                    friend.Image = friendData.Image;
                    // Inserting at index 1 keeps the local player first and the placeholder last;
                    // this happens in the callback, while the friend's row is destroyed right
                    // away.
                    privatePartyPlayers.Insert(1, friend);
                    DrawList(PlayersList, PlayerItem, privatePartyPlayers);
                });
                Destroy(sender);
            }
            else
            {
                DialogBox.ShowOneButtonDialog("Notification", "No more empty slots, you can change number of players in game settings.", null, "OK");
            }
        }
        else
        {
            DialogBox.ShowOneButtonDialog("Notification", "You have invited this user already.", null, "OK");
        }
    }

    public void ShowHideSettings()
    {        
        // The right panel is shown whenever settings are hidden, and hidden while they are open.
        SettingsPanel.SetActive(!SettingsPanel.activeSelf);
        RightPanel.SetActive(!SettingsPanel.activeSelf);        
        if (SettingsPanel.activeSelf)
        {
            DifficultyToggleGroup.gameObject.SetActive(false);
            foreach (Toggle toggle in NumberOfLapsToggleGroup.GetComponentsInChildren<Toggle>())
            {
                // Toggles are matched by game object name against the Session value, so with 3
                // laps only the toggle named "3" is switched on.
                if (toggle.gameObject.name == Session.NumberOfLaps.ToString())
                {
                    toggle.isOn = true;
                }
                else
                {
                    toggle.isOn = false;
                }
            }
        }
        // Penalty and player-count toggles are synced on every call, whether the panel is opening
        // or closing.
        PenaltiesToggleGroup.transform.FindChild("On").GetComponent<Toggle>().isOn = Session.Penalties;
        PenaltiesToggleGroup.transform.FindChild("Off").GetComponent<Toggle>().isOn = !Session.Penalties;

        foreach (Toggle toggle in NumberOfPlayersToggleGroup.GetComponentsInChildren<Toggle>())
        {
            if (toggle.gameObject.name == Session.NumberOfPlayers.ToString())
            {
                toggle.isOn = true;
            }
            else
            {
                toggle.isOn = false;
            }
        }
    }

    public void ChangeDifficulty(int difficulty)
    {
        // Difficulty cannot be changed in this mode; the handler only shows a notice.
        DialogBox.ShowOneButtonDialog("Notification", "Difficulty can`t be set in multiplayer mode.", null, "OK");
    }

    public void ChangeNumberOfLaps(int numberOfLaps)
    {
        Session.NumberOfLaps = numberOfLaps;
    }

    public void SetPenaltiesOnOff(bool state)
    {
        Session.Penalties = state;
    }

    public void ChangeNumberOfPlayers(int numberOfPlayers)
    {
        Session.NumberOfPlayers = numberOfPlayers;
        // A global party rebuilds the whole placeholder list for the new size.
        if (MultiplayerType == MultiplayerPartyType.Global)
        {
            PlayerStatus myStatus = new PlayerStatus();
            myStatus.UserId = PlayerData.playerData.PlayerId;
            myStatus.Name = PlayerData.FirstName.ToUpper() + " " + PlayerData.LastName.ToUpper();
            myStatus.Status = true;
            if (PlayerData.PlayerImage != null)
                myStatus.Image = PlayerData.PlayerImage.texture.EncodeToPNG();

            List<PlayerStatus> dummyPlayers = new List<PlayerStatus>();
            dummyPlayers.Add(myStatus);

            for (int i = 0; i < Session.NumberOfPlayers - 1; i++)
            {
                myStatus = new PlayerStatus();
                myStatus.UserId = "DummyUser" + i;
                myStatus.Name = "PLAYER NAME";
                myStatus.Status = false;
                myStatus.Image = null;
                dummyPlayers.Add(myStatus);
            }

            DrawList(PlayersList, PlayerItem, dummyPlayers);   
        }
        else
        {
            // Keeps the first N entries, then appends those from index max(N, Count - 1). With
            // [me, A, B, placeholder] and N = 2 this gives [me, A, placeholder]; with N = 8 it
            // gives the roster unchanged.
            privatePartyPlayers = privatePartyPlayers.Take(Session.NumberOfPlayers).Concat(privatePartyPlayers.Skip(Math.Max(Session.NumberOfPlayers, privatePartyPlayers.Count - 1))).ToList();
            DrawList(PlayersList, PlayerItem, privatePartyPlayers);    
        }
        // The count label shows 1 real player, as in SetUpAdmin.
        PlayersCount.text = "Players: " + 1 + "/" + Session.NumberOfPlayers;
    }

    public void DrawFriendsList(GameObject list, GameObject item, int itemsPerPage, int currentPage, List<ServerlessBackend.Data.Data<PlayerDataSerializable>> players)
    {
        ClearList(list);

        // Get width and height of "content" - area that is scrolled, and resize it for the number of items in player data list
        Vector2 contentSizeDelta = list.GetComponent<RectTransform>().sizeDelta;
        float contentWidth = contentSizeDelta.x;
        float contentHeight = item.GetComponent<RectTransform>().sizeDelta.y;
        // The content height is the row count times the item height; for example, 20 friends with
        // 60-unit rows give 1200.
        contentHeight = players.Count * contentHeight;
        list.GetComponent<RectTransform>().sizeDelta = new Vector2(contentWidth, contentHeight);

        // Current friend number by displaying order
        int counter = 1 + itemsPerPage * currentPage;
        
        // Iterate all player data - items, and add one UI object for each
        foreach (var player in players)
        {
            GameObject list_item = Instantiate(item);
            list_item.transform.SetParent(list.transform);
            list_item.transform.localScale = Vector3.one;

            // Rows are named "UserId " + id, the form that UserClick and InviteFriendClick strip
            // to recover the id.
            list_item.name = "UserId " + player.Item.PlayerId;

            // Fill prefab item text fields with player data
            Texture2D mugshot = new Texture2D(100, 100);
            list_item.transform.FindChild("PlayerName").GetComponent<Text>().text = player.Item.FirstName.ToUpper() + " " + player.Item.LastName.ToUpper();
            byte[] picture = player.Item.GetPlayerPucture(false);
            // If there is no picture or it fails to decode, the prefab's default image is left in
            // place; the sprite uses a bottom-left pivot.
            if (picture != null && picture.Length > 0 && mugshot.LoadImage(picture))
                list_item.transform.FindChild("PlayerImage").GetComponent<Image>().sprite = Sprite.Create(mugshot, new Rect(0, 0, mugshot.width, mugshot.height), Vector2.zero);

            // Green means the friend's id was in the online list from the latest fetch; red means
            // it was not.
            if (OnlineFriendsIDs.Contains(player.Item.PlayerId))
                list_item.transform.FindChild("PlayerStatus").GetComponent<Image>().color = Color.green;
            else
                list_item.transform.FindChild("PlayerStatus").GetComponent<Image>().color = Color.red;

            list_item.SetActive(true);

            counter++;
        }      
    }
    #endregion
}
