/*
 * Runs an online multiplayer menu screen. It switches between panels, fills the region, division
 * and track dropdowns (plus live-event settings for admins), and passes the chosen values to
 * session or live-event calls that end in the "OnlineMatchingMenu" scene. The public int fields
 * hold the current choice, with -1 meaning nothing is chosen. The dropdown handlers write these
 * fields, and IsDataCorrect fills any that are still unset with random picks before a session is
 * created or searched. previousPanel records where the back handlers go next, so navigation
 * methods set it before calling ShowPanel. Ranking tables are filled from experience-sorted, paged
 * queries whose results are drawn in callbacks once each query coroutine ends.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Networking;
using Networking.Models;
using ServerlessBackend;
using ServerlessBackend.Data;
using ServerlessBackend.Search;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

#endregion

/// <summary>
/// Calls LinkGameObjects, UpdateGUI, LoadLevel, ClearList and DrawList without defining them, so it
/// relies on members inherited from Menu or a base above it.
/// </summary>
public class OnlineMenu : Menu
{

    #region Multiplayer Information

    /// <summary>
    /// Selection state shared by the dropdown handlers, IsDataCorrect and the create and search
    /// handlers. Start sets each int to -1, the "not chosen" value. Region and Division hold
    /// dropdown indexes minus one, so the first real option is 0.
    /// </summary>
    [Header("Session attributes")]
    public int Region;
    public int Division;
    /// <summary>
    /// Holds a RaceTrack enum value cast to int, taken from track data in OnRaceTrackValueChanged
    /// or IsDataCorrect, not a dropdown index.
    /// </summary>
    public int SelectedTrack;
    /// <summary>
    /// Parsed from the selected option's text. The placeholder or any non-numeric text stores -1,
    /// which IsDataCorrect rejects for live events.
    /// </summary>
    public int LiveEventNumberOfLaps;
    public int LiveEventNumberOfPlayers;
    /// <summary>
    /// 1 when the option text contains "ON", 0 when it contains "OFF", -1 otherwise.
    /// ButtonCreateSession_Click maps values above 0 to true.
    /// </summary>
    public int LiveEventPenalties;
    /// <summary>
    /// The year number parsed from option text. Month and Day instead store the raw dropdown index,
    /// so the placeholder at index 0 gives 0 and fails the "&lt; 1" checks.
    /// </summary>
    public int Year;
    public int Month;
    public int Day;
    /// <summary>
    /// Set true only by the admin branch of ButtonLiveEvent_Click and reset to false by the race
    /// buttons. It changes what ButtonJoinRace_Click, ButtonCreateSession_Click and IsDataCorrect
    /// do, and which dropdowns ShowPanel reveals.
    /// </summary>
    public bool IsLiveEvent;

    #endregion

    #region GUI

    /// <summary>
    /// Several of these objects are searched by child name ("List", "ListItem", "LoadingText",
    /// "Text/Details", button names), so renaming children in the hierarchy breaks the lookups
    /// below.
    /// </summary>
    [Header("GUI")]
    public Text OnlinePlayersText;
    public GameObject MainPanel;
    public GameObject RankingPanel;
    public GameObject CreateRacePanel;
    public GameObject ButtonLiveEvent;

    /// <summary>
    /// The populators put a placeholder as option 0 in the region, division, track, year and day
    /// dropdowns, which is why GetDropdownValue subtracts one.
    /// </summary>
    public GameObject DropdownRegion;
    public GameObject DropdownDivision;
    public GameObject DropdownRaceTrack;
    public GameObject DropdownLaps;
    public GameObject DropdownPlayers;
    public GameObject DropdownPenalties;
    public GameObject DropDownYear;
    public GameObject DropDownMonth;
    public GameObject DropDownDay;

    /// <summary>
    /// The *Table objects show fixed top-ten lists. The *FullTable objects show pages of
    /// itemsPerPage rows, with a scrollbar and a page label.
    /// </summary>
    public GameObject WorldRankingTable;
    public GameObject WorldRankingTable2;
    public GameObject WorldRankingFullTable;
    public GameObject WorldRankingTableScroll;
    public GameObject WorldRankingPageText;

    public GameObject CountryRankingTable;
    public GameObject CountryRankingFullTable;
    public GameObject CountryRankingTableScroll;
    public GameObject CountryRankingPageText;

    public GameObject FriendRankingTable;
    public GameObject FriendRankingFullTable;
    public GameObject FriendRankingScroll;
    public GameObject FriendRankingPageText;

    /// <summary>
    /// Shows the ten scores loaded by Start from the last live event.
    /// </summary>
    public GameObject LiveEventTable;
    List<PlayerDataSerializable> Friends;
    /// <summary>
    /// Zero-based page counters for the three detail views. The previous-page handlers clamp them
    /// at 0, and the next-page handlers increment them with no upper limit.
    /// </summary>
    private int worldRankingPage;
    private int countryRankingPage;
    private int friendRankingPage;
    /// <summary>
    /// Rows per page in the detail views. The summary tables always ask for 10.
    /// </summary>
    private int itemsPerPage;

    /// <summary>
    /// Static, so it is shared by all instances. The race buttons read it: Friends opens the
    /// selection panel, and any other value goes straight to the join panel.
    /// </summary>
    public static MultiplayerPartyType mpPartyType;

    /// <summary>
    /// Names the panel the back handlers should show next, not the panel on screen. For example,
    /// after Quick Race it is MainPanel, so Back shows the main panel and sets None, and a second
    /// Back loads "MultiplayerMenu".
    /// </summary>
    OnlineMenuPanel previousPanel;

    #endregion

    private void Start()
    {
        // Runs first, before any GUI field is read below.
        LinkGameObjects();
        // Sets every selection to the -1 "not chosen" value that GetDropdownValue also returns for
        // a placeholder.
        Region = -1;
        Division = -1;
        SelectedTrack = -1;
        LiveEventNumberOfLaps = -1;
        LiveEventNumberOfPlayers = -1;
        LiveEventPenalties = -1;
        IsLiveEvent = false;
        Year = -1;
        Month = -1;
        Day = -1;
        worldRankingPage = 0;
        countryRankingPage = 0;
        friendRankingPage = 0;
        itemsPerPage = 50;

        // Starting at None means a Back press from the main panel leaves the scene.
        previousPanel = OnlineMenuPanel.None;
        ShowPanel(OnlineMenuPanel.MainPanel);

        // UpdateGUI is also called every frame from Update. This call fills the GUI once before
        // the first frame.
        UpdateGUI();
        // The polling coroutine runs as long as this component does. It has no exit condition of
        // its own.
        StartCoroutine(RefreshOnlinePlayers());

        // live event loaded
        ButtonLiveEvent.transform.FindChild("Text").FindChild("Details").GetComponent<Text>().text = string.Empty;
        LiveEventTable.transform.FindChild("LoadingText").gameObject.SetActive(false);
        ClearList(LiveEventTable.transform.FindChild("List").gameObject);
        // Asynchronous. For a found event, the details become two lines: the first track's race
        // name in upper case with the lap count (e.g. "NAME, 5 LAPS"), then "Scheduled on: " with
        // the event date. Only after that are scores requested.
        LiveEventManager.GetNextLiveEvent(liveEvent =>
        {
            // A null result means no upcoming event. Scores are not requested in that case, and
            // the table stays empty.
            if (liveEvent != null)
            {
                var session = string.Empty;
                session += TrackData.Script.GetRaceTrackData(liveEvent.SessionModel.Tracks[0]).SingleRaceName.ToUpper() + ", ";
                session += liveEvent.SessionModel.NumberOfLaps + " LAPS";
                session += "\n";
                session += "Scheduled on: " + liveEvent.Date;
                ButtonLiveEvent.transform.FindChild("Text").FindChild("Details").GetComponent<Text>().text = session;
                LiveEventTable.transform.FindChild("LoadingText").gameObject.SetActive(true);
                // Requests scores with (0, 10) and draws them as page 0 with 10 rows. The loading
                // text is hidden in the callback, whatever the result.
                LiveEventManager.GetLastLiveEventScores(0, 10, result =>
                {
                    LiveEventTable.transform.FindChild("LoadingText").gameObject.SetActive(false);
                    DrawList(LiveEventTable.transform.FindChild("List").gameObject,
                        LiveEventTable.transform.FindChild("ListItem").gameObject, 10, 0, result);
                });
            }
            else
            {
                ButtonLiveEvent.transform.FindChild("Text").FindChild("Details")
                    .GetComponent<Text>()
                    .text = "No upcoming live events";
            }
        });
    }

    /// <summary>
    /// Polls the online count with at most one request in flight. The flag is cleared when a
    /// request is sent and set again only by its callback. After each send the loop waits 3
    /// seconds, then checks once per frame. For example, a reply at 0.5 s leads to the next request
    /// at 3 s, and a reply at 5 s leads to it on the first frame after 5 s. If a callback never
    /// arrives, polling stops.
    /// </summary>
    private IEnumerator RefreshOnlinePlayers()
    {
        var refresh = true;
        while (true)
        {
            if (refresh)
            {
                refresh = false;
                // Global mode counts all online users. Any other mode counts online friends only.
                if (Menu.MultiplayerType == MultiplayerPartyType.Global)
                {
                    UserManager.GetUsersOnlineCount(count =>
                    {
                        // The callback can arrive after the text object is gone or unset, so it is
                        // checked before writing.
                        if (OnlinePlayersText != null)
                            OnlinePlayersText.text = count.ToString();

                        refresh = true;
                    });
                }
                else
                {
                    FriendManager.Instance.GetFriendsOnlineCount(count =>
                    {
                        if (OnlinePlayersText != null)
                            OnlinePlayersText.text = count.ToString();

                        refresh = true;
                    });
                }
                yield return new WaitForSeconds(3);
            }
            // Yields one frame while waiting for the callback, which keeps the loop from spinning
            // inside a single frame.
            yield return null;
        }
    }

    private void Update()
    {
        UpdateGUI();
    }

    /// <summary>
    /// Runs the base back behaviour first, then moves by previousPanel. Join and create panels go
    /// to the selection panel, main and selection go to the main panel, and None leaves for
    /// "MultiplayerMenu". Ranking states have no case here, so only the base behaviour runs for
    /// them.
    /// </summary>
    public override void BackClicked()
    {
        base.BackClicked();

        switch (previousPanel)
        {
            case OnlineMenuPanel.None:
                LoadLevel("MultiplayerMenu");
                break;
            case OnlineMenuPanel.MainPanel:
                ShowPanel(OnlineMenuPanel.MainPanel);
                previousPanel = OnlineMenuPanel.None;
                break;
            case OnlineMenuPanel.JoinRacePanel:
                ShowPanel(OnlineMenuPanel.SelectionPanel);
                previousPanel = OnlineMenuPanel.MainPanel;
                break;
            case OnlineMenuPanel.CreatRacePanel:
                ShowPanel(OnlineMenuPanel.SelectionPanel);
                previousPanel = OnlineMenuPanel.MainPanel;
                break;
            case OnlineMenuPanel.SelectionPanel:
                ShowPanel(OnlineMenuPanel.MainPanel);
                previousPanel = OnlineMenuPanel.None;
                break;
        }
    }

    #region Quick Race

    /// <summary>
    /// Requires fuel not equal to 0. With zero fuel, a YES answer in the dialog loads
    /// "MarketPlaceMenu". Otherwise it clears live-event mode, sets Back to return to main, and
    /// resets the three race dropdowns to their placeholders.
    /// </summary>
    public void ButtonQuickRace_Click()
    {
        //No fuel to join a race.
        if (PlayerData.Fuel != 0)
        {
            IsLiveEvent = false;
            previousPanel = OnlineMenuPanel.MainPanel;
            // Friends mode offers the join or create choice. Other modes open the join panel
            // directly.
            if (mpPartyType == MultiplayerPartyType.Friends)
            {
                ShowPanel(OnlineMenuPanel.SelectionPanel);
            }
            else
            {
                ShowPanel(OnlineMenuPanel.JoinRacePanel);
            }
            // Region -1 and the default "DIVISION" text select the placeholder, and tracks for
            // (-1, -1) are listed as the full set TrackData returns for those arguments.
            PopulateRegions();
            PopulateDivisions(-1);
            PopulateRaceTracks(-1, -1);
        }
        else
        {
            DialogBox.ShowTwoButtonDialog("Notification", "You don`t have enough fuel to start race. Refill now?",
                () => { LoadLevel("MarketPlaceMenu"); }, null,
                "YES", "NO");
        }
    }

    #endregion

    #region Time Attack Race

    /// <summary>
    /// Same steps as ButtonQuickRace_Click. Nothing here records which race type was picked.
    /// </summary>
    public void ButtonTimeAttck_Click()
    {
        //No fuel to join a race.
        if (PlayerData.Fuel != 0)
        {
            IsLiveEvent = false;
            previousPanel = OnlineMenuPanel.MainPanel;
            if (mpPartyType == MultiplayerPartyType.Friends)
            {
                ShowPanel(OnlineMenuPanel.SelectionPanel);
            }
            else
            {
                ShowPanel(OnlineMenuPanel.JoinRacePanel);
            }
            PopulateRegions();
            PopulateDivisions(-1);
            PopulateRaceTracks(-1, -1);
        }
        else
        {
            DialogBox.ShowTwoButtonDialog("Notification", "You don`t have enough fuel to start race. Refill now?",
                () => { LoadLevel("MarketPlaceMenu"); }, null,
                "YES", "NO");
        }
    }

    #endregion

    #region Betting Race

    /// <summary>
    /// Same steps as ButtonQuickRace_Click. Nothing here records which race type was picked.
    /// </summary>
    public void ButtonBetRace_Click()
    {
        //No fuel to join a race.
        if (PlayerData.Fuel != 0)
        {
            IsLiveEvent = false;
            previousPanel = OnlineMenuPanel.MainPanel;
            if (mpPartyType == MultiplayerPartyType.Friends)
            {
                ShowPanel(OnlineMenuPanel.SelectionPanel);
            }
            else
            {
                ShowPanel(OnlineMenuPanel.JoinRacePanel);
            }
            PopulateRegions();
            PopulateDivisions(-1);
            PopulateRaceTracks(-1, -1);
        }
        else
        {
            DialogBox.ShowTwoButtonDialog("Notification", "You don`t have enough fuel to start race. Refill now?",
                () => { LoadLevel("MarketPlaceMenu"); }, null,
                "YES", "NO");
        }
    }

    #endregion

    #region Ranking

    /// <summary>
    /// Opens the ranking main panel with Back pointing to MainPanel, and loads the top ten players
    /// by descending Experience into WorldRankingTable.
    /// </summary>
    public void ButtonNextPanel()
    {
        previousPanel = OnlineMenuPanel.MainPanel;
        ShowPanel(OnlineMenuPanel.RankingPanelMain);

        ClearList(WorldRankingTable.transform.FindChild("List").gameObject);

        // A fresh Data object per request, so the callback reads this request's own LastOpResult
        // and Result.
        var users = new Data<PlayerDataSerializable>();
        var query = users.GetQueryBuilder();
        query.AddSorting<ulong>(t => t.Experience, SortOrder.Descending);
        // Same argument form the detail views use with their page counter and itemsPerPage: page
        // 0, ten rows.
        query.AddPagination(new Pagination(0, 10));
        WorldRankingTable.transform.FindChild("LoadingText").gameObject.SetActive(true);
        // The callback runs after the Find coroutine ends. The loading text is hidden only on
        // success, so after a failure it stays visible.
        Coroutiner.RunCoroutine(users.Find(query), () =>
        {
            if (users.LastOpResult.Success)
            {
                DrawList(WorldRankingTable.transform.FindChild("List").gameObject,
                    WorldRankingTable.transform.FindChild("ListItem").gameObject, 10, 0, users.Result);
                WorldRankingTable.transform.FindChild("LoadingText").gameObject.SetActive(false);
            }
        });
    }

    /// <summary>
    /// previousPanel names the view to show, and each case moves it one step further back. From the
    /// expanded view or a detail view, previousPanel is RankingPanelMain, so the first press shows
    /// the ranking main panel with a fresh top ten and sets MainPanel. The next press shows the
    /// main panel and sets None.
    /// </summary>
    public void ButtonPreviousPanel()
    {
        // Built up front, but only the two reload cases add sorting and paging to it.
        var users = new Data<PlayerDataSerializable>();
        var query = users.GetQueryBuilder();
        switch (previousPanel)
        {
            case OnlineMenuPanel.WorldRankingDetails:
                previousPanel = OnlineMenuPanel.RankingPanelExpanded;
                ShowPanel(OnlineMenuPanel.RankingPanelMain);
                break;
            case OnlineMenuPanel.CountryRankingDetails:
                previousPanel = OnlineMenuPanel.RankingPanelExpanded;
                ShowPanel(OnlineMenuPanel.RankingPanelMain);
                break;
            case OnlineMenuPanel.FriendRankingDetails:
                previousPanel = OnlineMenuPanel.RankingPanelExpanded;
                ShowPanel(OnlineMenuPanel.RankingPanelMain);
                break;
            // Reloads the world top ten into WorldRankingTable2, the table shown on the expanded
            // view.
            case OnlineMenuPanel.RankingPanelExpanded:
                previousPanel = OnlineMenuPanel.RankingPanelMain;
                ShowPanel(OnlineMenuPanel.RankingPanelExpanded);
                ClearList(WorldRankingTable2.transform.FindChild("List").gameObject);
                query.AddSorting<ulong>(t => t.Experience, SortOrder.Descending);
                query.AddPagination(new Pagination(0, 10));
                WorldRankingTable2.transform.FindChild("LoadingText").gameObject.SetActive(true);
                Coroutiner.RunCoroutine(users.Find(query), () =>
                {
                    if (users.LastOpResult.Success)
                    {
                        DrawList(WorldRankingTable2.transform.FindChild("List").gameObject,
                            WorldRankingTable2.transform.FindChild("ListItem").gameObject, 10, 0, users.Result);
                        WorldRankingTable2.transform.FindChild("LoadingText").gameObject.SetActive(false);
                    }
                });
                break;
            case OnlineMenuPanel.RankingPanelMain:
                previousPanel = OnlineMenuPanel.MainPanel;
                ShowPanel(OnlineMenuPanel.RankingPanelMain);
                ClearList(WorldRankingTable.transform.FindChild("List").gameObject);
                query.AddSorting<ulong>(t => t.Experience, SortOrder.Descending);
                query.AddPagination(new Pagination(0, 10));
                WorldRankingTable.transform.FindChild("LoadingText").gameObject.SetActive(true);
                Coroutiner.RunCoroutine(users.Find(query), () =>
                {
                    if (users.LastOpResult.Success)
                    {
                        DrawList(WorldRankingTable.transform.FindChild("List").gameObject,
                            WorldRankingTable.transform.FindChild("ListItem").gameObject, 10, 0, users.Result);
                        WorldRankingTable.transform.FindChild("LoadingText").gameObject.SetActive(false);
                    }
                });
                break;
            case OnlineMenuPanel.MainPanel:
                previousPanel = OnlineMenuPanel.None;
                ShowPanel(OnlineMenuPanel.MainPanel);
                break;
            // Any other value, such as None or a race panel, shows the main panel and leaves
            // previousPanel unchanged.
            default:
                ShowPanel(OnlineMenuPanel.MainPanel);
                break;
        }
    }

    /// <summary>
    /// The text comes from the UI event that calls this handler and is shown as-is in a one-button
    /// dialog.
    /// </summary>
    public void ButtonInfoClick(string text)
    {
        DialogBox.ShowOneButtonDialog("Info", text, null, "OK");
    }

    #endregion

    #region Dropdowns

    /// <summary>
    /// Reads the region index, rebuilds the region list keeping the chosen text, and rebuilds
    /// divisions for that region while trying to keep the current division text. Only then does it
    /// read the division index, so the track filter uses the updated division list.
    /// </summary>
    public void OnRegionValueChanged()
    {
        Region = GetDropdownValue(DropdownRegion);
        PopulateRegions(GetDropdownText(DropdownRegion));
        PopulateDivisions(Region, GetDropdownText(DropdownDivision));
        var div = GetDropdownValue(DropdownDivision);
        PopulateRaceTracks(Region, div);
    }

    /// <summary>
    /// Finds the region that owns the chosen division by name. If one is found, the region dropdown
    /// is moved to it and its index filters the tracks. If none is found (for example the
    /// "DIVISION" placeholder), the region dropdown's current index is used instead.
    /// </summary>
    public void OnDivisionValueChanged()
    {
        var divisionName = GetDropdownText(DropdownDivision);
        int regionIndex;
        // The null-conditional gives a null name when no region matches, which selects the
        // fallback branch.
        var region = TrackData.Script.GetRegionByDivisionName(divisionName, out regionIndex)?.Name;
        if (region != null)
        {
            PopulateRegions(region);
        }
        else
        {
            regionIndex = GetDropdownValue(DropdownRegion);
        }

        // Read after the region sync so the track list is filtered by the final region and
        // division pair.
        Division = GetDropdownValue(DropdownDivision);
        PopulateRaceTracks(regionIndex, Division);
    }

    /// <summary>
    /// Looks the track up by its displayed name. If no data is found, it logs a warning and returns
    /// with SelectedTrack unchanged. Otherwise it stores the enum value and, if the division
    /// dropdown differs from the track's division, rebuilds divisions with that division selected.
    /// </summary>
    public void OnRaceTrackValueChanged()
    {
        if (GetDropdownValue(DropdownRaceTrack) > 0)
        {
            var selectTrackName = GetDropdownText(DropdownRaceTrack);
            var track = TrackData.Script.GetRaceTrackData(selectTrackName);
            if (track == null)
            {
                Debug.LogWarning("Data not found for map: " + selectTrackName);
                return;
            }

            int regIndex;
            int divIndex;
            string regName;
            string divName;
            TrackData.Script.GetRegionAndDivisionByTrack(track.Track, out regIndex, out divIndex, out regName,
                out divName);
            SelectedTrack = (int)track.Track;
            // Compares the dropdown index minus one with the division index reported for the
            // track. The list is rebuilt only on a mismatch.
            if (GetDropdownValue(DropdownDivision) != divIndex)
            {
                PopulateDivisions(regIndex, divName);
            }
        }
    }

    /// <summary>
    /// An option text of "5" stores 5. A placeholder or any non-numeric text stores -1.
    /// </summary>
    public void OnNumberOfLapsChanged()
    {
        var text = GetDropdownText(DropdownLaps);
        var value = 0;
        if (!int.TryParse(text, out value))
        {
            value = -1;
        }

        LiveEventNumberOfLaps = value;
    }

    public void OnNumberOfPlayersChanged()
    {
        var text = GetDropdownText(DropdownPlayers);
        var value = 0;
        if (!int.TryParse(text, out value))
        {
            value = -1;
        }

        LiveEventNumberOfPlayers = value;
    }

    /// <summary>
    /// Matches by substring: any text containing "ON" gives 1. Text containing "OFF" but not "ON"
    /// gives 0, and anything else gives -1.
    /// </summary>
    public void OnPenaltiesValueChanged()
    {
        var text = GetDropdownText(DropdownPenalties);
        int value;

        if (text.Contains("ON"))
        {
            value = 1;
        }
        else if (text.Contains("OFF"))
        {
            value = 0;
        }
        else
        {
            value = -1;
        }

        LiveEventPenalties = value;
    }
    /// <summary>
    /// After storing the year, the day list is rebuilt so its length fits the chosen month, since
    /// February depends on the year.
    /// </summary>
    public void OnYearValueChanged()
    {
        var text = GetDropdownText(DropDownYear);
        int value;
        if (!int.TryParse(text, out value))
        {
            value = -1;
        }

        Year = value;
        PopulateDays();
    }

    public void OnMonthValueChanged()
    {
        // GetDropdownValue subtracts one and this adds it back, so Month equals the raw dropdown
        // index: 0 on the placeholder, 2 on the second entry.
        Month = GetDropdownValue(DropDownMonth) + 1;
        PopulateDays();
    }

    /// <summary>
    /// Same as Month: the raw dropdown index, so the placeholder gives 0 and "1" at index 1 gives
    /// 1.
    /// </summary>
    public void OnDaysValueChanged()
    {
        Day = GetDropdownValue(DropDownDay) + 1;
    }

    #endregion

    #region Populators

    /// <summary>
    /// Builds the placeholder plus data, rebuilds the dropdown only if its options differ (ignoring
    /// case), then selects selectedText. With no selectedText, the placeholder is selected.
    /// Rebuilding stores options in upper case, so later case-insensitive comparisons still match:
    /// a data entry "abc" matches an existing option "ABC".
    /// </summary>
    private void PopulateDropdown(GameObject dropdownGO, string defaultText, IEnumerable<string> data, string selectedText = null)
    {
        if (string.IsNullOrEmpty(selectedText))
            selectedText = defaultText;

        var dropdown = dropdownGO.GetComponent<Dropdown>();

        var options = new List<string>();
        options.Add(defaultText);
        options.AddRange(data);

        // A count mismatch alone forces a rebuild. The text loop runs only when the counts are
        // equal.
        var needsUpdate = dropdown.options.Count != options.Count;
        if (!needsUpdate)
        {
            for (var i = 0; i < dropdown.options.Count; i++)
            {
                if (!dropdown.options[i].text.Equals(options.ElementAt(i), StringComparison.OrdinalIgnoreCase))
                {
                    needsUpdate = true;
                    break;
                }
            }
        }

        if (needsUpdate)
        {
            dropdown.options.Clear();
            // Options are stored upper case. This is why every text comparison here and in
            // PopulateRaceTracks ignores case.
            dropdown.options.AddRange(options.Select(t => new Dropdown.OptionData { text = t.ToUpper() }));
        }

        // The index is assigned only when it differs from the current one, so an unchanged
        // selection causes no assignment.
        var prevValue = dropdown.value;
        var value = dropdown.options.FindIndex(t => t.text.Equals(selectedText, StringComparison.OrdinalIgnoreCase));
        if (prevValue != value)
        {
            dropdown.value = value;
        }
    }

    public void PopulateRegions(string selectedRegion = null)
    {
        // Placeholder "REGIONS" is option 0, so a region's index from GetDropdownValue is its
        // position in the GetRegions(true) sequence.
        var regions = TrackData.Script.GetRegions(true).Select(t => t.Name);
        PopulateDropdown(DropdownRegion, "REGIONS", regions, selectedRegion);
    }

    /// <summary>
    /// The default selected text equals the placeholder, so a caller that passes only a region
    /// resets the division to "DIVISION".
    /// </summary>
    public void PopulateDivisions(int region, string selectedDivision = "DIVISION")
    {
        var divisions = TrackData.Script.GetDivisions(region).Select(t => t.Name);
        PopulateDropdown(DropdownDivision, "DIVISION", divisions, selectedDivision);
    }

    public void PopulateRaceTracks(int region, int division)
    {
        // Null entries are logged, then dropped before the names are taken.
        var raceData = TrackData.Script.GetTracks(region, division);
        raceData.ForEach(t =>
        {
            if (t == null)
            {
                Debug.Log("NULL TRACK!");
            }
        });
        var tracks = raceData.Where(t => t != null)
            .Select(t => t.SingleRaceName);
        // Read before repopulating. The current track stays selected only if it is still in the
        // filtered list, otherwise the selection falls back to the "TRACK" placeholder.
        var selectedTrack = GetDropdownText(DropdownRaceTrack);
        if (!tracks.Any(t => t.Equals(selectedTrack, StringComparison.OrdinalIgnoreCase)))
            selectedTrack = "TRACK";
        
        PopulateDropdown(DropdownRaceTrack, "TRACK", tracks, selectedTrack);
    }

    /// <summary>
    /// Replaces the options with "YEAR" followed by ten years starting at the current UTC year: for
    /// a current year Y, that is Y through Y+9. The selected index is not changed.
    /// </summary>
    public void PopulateYears()
    {
        var year = DateTime.UtcNow.Year;
        var dropdown = DropDownYear.GetComponent<Dropdown>();

        var options = new List<Dropdown.OptionData>();
        options.Add(new Dropdown.OptionData("YEAR"));
        for (int i = 0; i < 10; i++)
        {
            options.Add(new Dropdown.OptionData((year++).ToString()));
        }

        dropdown.options = options;
    }

    /// <summary>
    /// Uses 31 days while the year or month is unset, otherwise DateTime.DaysInMonth: for example
    /// 30 for April and 29 for February of a leap year.
    /// </summary>
    public void PopulateDays()
    {
        var numOfDays = 31;
        if (Year > -1 && Month > 0)
        {
            numOfDays = DateTime.DaysInMonth(Year, Month);
        }

        // Dropdown index minus one, clamped to the new month length. It is used only in the skip
        // test below.
        var prevSelectedDay = GetDropdownValue(DropDownDay);
        if (prevSelectedDay > numOfDays)
        {
            prevSelectedDay = numOfDays;
        }

        var dropdown = DropDownDay.GetComponent<Dropdown>();
        // Skips the rebuild when the list already holds the placeholder plus numOfDays entries and
        // Day still matches the selected index. For example, a 32-entry list with April chosen (30
        // days) does not match 31, so it is rebuilt.
        if (numOfDays + 1 == dropdown.options.Count && Day == prevSelectedDay + 1)
            return;

        var options = new List<Dropdown.OptionData>();
        options.Add(new Dropdown.OptionData("DAY"));
        for (int i = 0; i < numOfDays; i++)
        {
            var d = i + 1;
            options.Add(new Dropdown.OptionData(d.ToString()));
        }

        dropdown.options = options;
        // A rebuild always returns the selection to the "DAY" placeholder.
        dropdown.value = 0;
    }

    public void AnimateButton(GameObject Sender)
    {
    }

    #endregion

    #region Selection

    /// <summary>
    /// In live-event mode it fetches the next event and tries to join it, loading
    /// "OnlineMatchingMenu" on success and showing a message on failure or when no event exists.
    /// Otherwise it opens the join panel with Back pointing to the selection panel.
    /// </summary>
    public void ButtonJoinRace_Click()
    {
        if (IsLiveEvent)
        {
            LiveEventManager.GetNextLiveEvent(liveEvent =>
            {
                DialogBox.ShowOneButtonDialog("Notification", "Please wait...", null, "Cancel");
                if (liveEvent != null)
                {
                    DialogBox.CloseCurrentDialog();
                    DialogBox.ShowDialog("Notification", "Searching for race...");
                    LiveEventManager.JoinLiveEvent(liveEvent, status =>
                    {
                        if (!status)
                        {
                            DialogBox.CloseCurrentDialog();
                            DialogBox.ShowOneButtonDialog("Notification",
                                "You can`t join live event right now.",
                                null, "OK");
                        }
                        else
                        {
                            DialogBox.CloseCurrentDialog();
                            LoadLevel("OnlineMatchingMenu");
                        }
                    });
                }
                else
                {
                    DialogBox.CloseCurrentDialog();
                    DialogBox.ShowOneButtonDialog("Notification",
                        "Live event not found.",
                        null, "OK");
                }
            });
        }
        else
        {
            previousPanel = OnlineMenuPanel.SelectionPanel;
            ShowPanel(OnlineMenuPanel.JoinRacePanel);
        }
    }

    /// <summary>
    /// Opens the create panel. Back from there returns to the selection panel.
    /// </summary>
    public void ButtonCreateRace_Click()
    {
        previousPanel = OnlineMenuPanel.SelectionPanel;
        ShowPanel(OnlineMenuPanel.CreatRacePanel);
    }

    #endregion

    #region Create/Find Session

    /// <summary>
    /// IsDataCorrect runs first. It may fill unset track fields with random picks, or stop here
    /// with a dialog. A live event is built from the stored fields and sent to LiveEventManager. A
    /// normal race records the create parameters in Session and loads the matching scene.
    /// </summary>
    public void ButtonCreateSession_Click()
    {
        if (IsDataCorrect())
        {
            if (IsLiveEvent)
            {
                var liveEvent = new LiveEvent();
                liveEvent.SessionModel.Region = Region;
                liveEvent.SessionModel.Division = Division;
                liveEvent.SessionModel.Tracks.Add((RaceTrack)SelectedTrack);
                liveEvent.SessionModel.NumberOfLaps = LiveEventNumberOfLaps;
                liveEvent.SessionModel.NumberOfPlayers = LiveEventNumberOfPlayers;
                // 1 gives true and 0 gives false. -1 never reaches this line in live-event mode
                // because IsDataCorrect rejects it.
                liveEvent.SessionModel.Penalties = LiveEventPenalties > 0 ? true : false;
                liveEvent.SessionModel.GameType = GameType.RegularRace;
                liveEvent.SessionModel.SessionType = SessionType.Public;
                // Year, Month and Day are the values IsDataCorrect required to be at least 1.
                liveEvent.SetDate(new DateTime(Year, Month, Day));

                DialogBox.ShowOneButtonDialog("Notification", "Please wait...", null, "Cancel");

                // The callback closes the wait dialog before showing the success or failure
                // message, so only one dialog remains open.
                LiveEventManager.CreateLiveEvent(liveEvent, status =>
                {
                    DialogBox.CloseCurrentDialog();
                    if (status)
                    {
                        DialogBox.ShowOneButtonDialog("Notification",
                            "Live event created successfully.",
                            null, "OK");
                    }
                    else
                    {
                        DialogBox.ShowOneButtonDialog("Warning",
                            "Live event creation failed.",
                            null, "OK");
                    }
                });
            }
            else
            {
                Session.SetCreateGame(Region, Division, SelectedTrack);
                LoadLevel("OnlineMatchingMenu");
            }
        }
    }

    /// <summary>
    /// Shows a dialog whose Cancel button calls Session.CancelSearch, then searches for a public
    /// game with the (possibly randomized) region, division and track. The callback closes the
    /// dialog first, then loads the matching scene with the selected vehicle, or reports that no
    /// game was found.
    /// </summary>
    public void ButtonSearchSession_Click()
    {
        if (IsDataCorrect())
        {
            DialogBox.ShowOneButtonDialog("Notification", "Searching for race...", () => { Session.CancelSearch(); }, "Cancel");

            Session.JoinPublicGame(Region, Division, SelectedTrack, joined =>
            {
                DialogBox.CloseCurrentDialog();
                if (joined)
                {
                    LoadLevel("OnlineMatchingMenu");
                    Session.SetVehicle(PlayerData.SelectedVehicle);
                }
                else
                {
                    DialogBox.ShowOneButtonDialog("Notification", "Unable to find game!", null, "OK");
                }
            });
        }
    }

    /// <summary>
    /// Admins enter live-event setup. IsLiveEvent is set before ShowPanel because ShowPanel reads
    /// it to decide whether the live-event dropdowns appear. All dropdowns are then reset,
    /// including years and days. Other players join the next live event directly.
    /// </summary>
    public void ButtonLiveEvent_Click()
    {
        if (PlayerData.IsAdmin)
        {
            IsLiveEvent = true;
            previousPanel = OnlineMenuPanel.MainPanel;
            ShowPanel(OnlineMenuPanel.SelectionPanel);
            PopulateRegions();
            PopulateDivisions(-1);
            PopulateRaceTracks(-1, -1);
            PopulateYears();
            PopulateDays();
        }
        else
        {
            LiveEventManager.GetNextLiveEvent(liveEvent =>
            {
                if (liveEvent != null)
                {
                    DialogBox.ShowOneButtonDialog("Notification", "Please wait...", null, "Cancel");
                    // The wait dialog is replaced by a "Searching for race..." dialog when the
                    // join reply arrives, and that dialog is closed again if the join failed.
                    LiveEventManager.JoinLiveEvent(liveEvent, status =>
                    {
                        DialogBox.CloseCurrentDialog();
                        DialogBox.ShowDialog("Notification", "Searching for race...");

                        if (!status)
                        {
                            DialogBox.CloseCurrentDialog();
                            DialogBox.ShowOneButtonDialog("Notification",
                                "You can`t join live event right now.",
                                null, "OK");
                        }
                        else
                        {
                            LoadLevel("OnlineMatchingMenu");
                        }
                    });
                }
                else
                {
                    DialogBox.ShowOneButtonDialog("Notification",
                        "No live event found.",
                        null, "OK");
                }
            });
        }
    }

    /// <summary>
    /// Validates the selection and fills in missing track choices. Region, then division, then
    /// track are picked at random when unset, in that order, because each later pick reads the
    /// earlier ones. The picks are stored in the fields and remain after this call. In live-event
    /// mode, the first missing setting shows a dialog and returns false.
    /// </summary>
    private bool IsDataCorrect()
    {
        if (Region < 0)
        {
            // Random.Range with int arguments excludes the maximum. For example, with five regions
            // this picks 0, 1 or 2.
            Region = Random.Range(0, TrackData.Script.Regions.Length - 2);
        }

        if (Division < 0)
        {
            // Picks from 0 up to the chosen region's division count minus one.
            Division = Random.Range(0, TrackData.Script.Regions[Region].Divisions.Length);
        }

        if (SelectedTrack < 0)
        {
            var tracks = TrackData.Script.GetTracks(Region, Division);
            // Picks a random entry from the tracks for the chosen region and division and stores
            // its enum value.
            SelectedTrack = (int)tracks[Random.Range(0, tracks.Count)].Track;
        }

        if (IsLiveEvent)
        {
            if (LiveEventNumberOfLaps < 1)
            {
                DialogBox.ShowOneButtonDialog("Notification",
                "Please select number of laps.",
                null, "OK");
                return false;
            }

            if (LiveEventNumberOfPlayers < 1)
            {
                DialogBox.ShowOneButtonDialog("Notification",
                "Please select number of players.",
                null, "OK");
                return false;
            }

            if (LiveEventPenalties < 0)
            {
                DialogBox.ShowOneButtonDialog("Notification",
                "Please select penalties.",
                null, "OK");
                return false;
            }

            if (Year < 1)
            {
                DialogBox.ShowOneButtonDialog("Notification",
                "Please select year.",
                null, "OK");
                return false;
            }

            if (Month < 1)
            {
                DialogBox.ShowOneButtonDialog("Notification",
                "Please select month.",
                null, "OK");
                return false;
            }

            if (Day < 1)
            {
                DialogBox.ShowOneButtonDialog("Notification",
                "Please select day.",
                null, "OK");
                return false;
            }
        }

        return true;
    }

    #endregion

    #region RankingPanel

    /// <summary>
    /// Opens the expanded ranking view and starts three concurrent top-ten queries, each sorted by
    /// Experience: world, players whose Nationality equals the local player's, and players whose
    /// PlayerId is in the friend list. Each query has its own Data object, so each callback fills
    /// its own table independently.
    /// </summary>
    public void WorldRankingClick()
    {
        previousPanel = OnlineMenuPanel.RankingPanelMain;
        ShowPanel(OnlineMenuPanel.RankingPanelExpanded);

        ClearList(WorldRankingTable2.transform.FindChild("List").gameObject);

        var users = new Data<PlayerDataSerializable>();
        var query = users.GetQueryBuilder();
        query.AddSorting<ulong>(t => t.Experience, SortOrder.Descending);
        query.AddPagination(new Pagination(0, 10));
        WorldRankingTable2.transform.FindChild("LoadingText").gameObject.SetActive(true);
        Coroutiner.RunCoroutine(users.Find(query), () =>
        {
            if (users.LastOpResult.Success)
            {
                DrawList(WorldRankingTable2.transform.FindChild("List").gameObject,
                    WorldRankingTable2.transform.FindChild("ListItem").gameObject, 10, 0, users.Result);

                WorldRankingTable2.transform.FindChild("LoadingText").gameObject.SetActive(false);
            }
        });

        ClearList(CountryRankingTable.transform.FindChild("List").gameObject);

        var users2 = new Data<PlayerDataSerializable>();
        var query2 = users2.GetQueryBuilder();
        query2.AddSorting<ulong>(t => t.Experience, SortOrder.Descending);

        query2.AddCriterion<string, string>(t => t.Nationality, SearchOp.Equals, PlayerData.Nationality);
        query2.AddPagination(new Pagination(0, 10));
        CountryRankingTable.transform.FindChild("LoadingText").gameObject.SetActive(true);
        Coroutiner.RunCoroutine(users2.Find(query2), () =>
        {
            if (users2.LastOpResult.Success)
            {
                DrawList(CountryRankingTable.transform.FindChild("List").gameObject,
                    CountryRankingTable.transform.FindChild("ListItem").gameObject, 10, 0, users2.Result);

                CountryRankingTable.transform.FindChild("LoadingText").gameObject.SetActive(false);
            }
        });

        ClearList(FriendRankingTable.transform.FindChild("List").gameObject);

        var users3 = new Data<PlayerDataSerializable>();
        var query3 = users3.GetQueryBuilder();
        query3.AddSorting<ulong>(t => t.Experience, SortOrder.Descending);

        // Membership filter: only rows whose PlayerId appears in PlayerData.FriendIds match.
        query3.AddCriterionIn<string, string>(t => t.PlayerId, PlayerData.FriendIds);
        query3.AddPagination(new Pagination(0, 10));
        FriendRankingTable.transform.FindChild("LoadingText").gameObject.SetActive(true);
        Coroutiner.RunCoroutine(users3.Find(query3), () =>
        {
            if (users3.LastOpResult.Success)
            {
                DrawList(FriendRankingTable.transform.FindChild("List").gameObject,
                    FriendRankingTable.transform.FindChild("ListItem").gameObject, 10, 0, users3.Result);

                FriendRankingTable.transform.FindChild("LoadingText").gameObject.SetActive(false);
            }
        });
    }

    /// <summary>
    /// Moves forward one page and reloads the world detail view. There is no upper limit on the
    /// counter.
    /// </summary>
    public void WorldRankingNextPageClick()
    {
        worldRankingPage++;
        WorldRankingDetailsClick();
    }

    /// <summary>
    /// Moves back one page, never below page 0, then reloads. Pressing it on page 0 just reloads
    /// page 0.
    /// </summary>
    public void WorldRankingPreviousPageClick()
    {
        worldRankingPage--;
        if (worldRankingPage < 0)
        {
            worldRankingPage = 0;
        }
        WorldRankingDetailsClick();
    }

    /// <summary>
    /// Shows the world detail view for worldRankingPage, with itemsPerPage rows sorted by
    /// Experience. The page label shows the page number plus one, so page 0 displays "Page 1". It
    /// is set before the request and again on success.
    /// </summary>
    public void WorldRankingDetailsClick()
    {
        previousPanel = OnlineMenuPanel.RankingPanelMain;
        ShowPanel(OnlineMenuPanel.WorldRankingDetails);

        ClearList(WorldRankingFullTable.transform.FindChild("List").gameObject);

        var users = new Data<PlayerDataSerializable>();
        var query = users.GetQueryBuilder();
        query.AddSorting<ulong>(t => t.Experience, SortOrder.Descending);
        query.AddPagination(new Pagination(worldRankingPage, itemsPerPage));
        WorldRankingFullTable.transform.FindChild("LoadingText").gameObject.SetActive(true);
        WorldRankingPageText.GetComponent<Text>().text = "Page " + (worldRankingPage + 1);
        Coroutiner.RunCoroutine(users.Find(query), () =>
        {
            if (users.LastOpResult.Success)
            {
                DrawList(WorldRankingFullTable.transform.FindChild("List").gameObject,
                    WorldRankingFullTable.transform.FindChild("ListItem").gameObject, itemsPerPage, worldRankingPage, users.Result);
                // Resets the scrollbar value to 1 each time a new page is drawn.
                WorldRankingTableScroll.GetComponent<Scrollbar>().value = 1.0f;
                WorldRankingFullTable.transform.FindChild("LoadingText").gameObject.SetActive(false);
                WorldRankingPageText.GetComponent<Text>().text = "Page " + (worldRankingPage + 1);
            }
        });
    }

    public void CountryRankingNextPageClick()
    {
        countryRankingPage++;
        CountryRankingDetailsClick();
    }

    public void CountryRankingPreviousPageClick()
    {
        countryRankingPage--;
        if (countryRankingPage < 0)
        {
            countryRankingPage = 0;
        }
        CountryRankingDetailsClick();
    }

    /// <summary>
    /// Same as the world detail view, but only players with the local player's nationality are
    /// listed, using countryRankingPage.
    /// </summary>
    public void CountryRankingDetailsClick()
    {
        previousPanel = OnlineMenuPanel.RankingPanelMain;
        ShowPanel(OnlineMenuPanel.CountryRankingDetails);

        ClearList(CountryRankingFullTable.transform.FindChild("List").gameObject);

        var users = new Data<PlayerDataSerializable>();
        var query = users.GetQueryBuilder();
        query.AddSorting<ulong>(t => t.Experience, SortOrder.Descending);

        query.AddCriterion<string, string>(t => t.Nationality, SearchOp.Equals, PlayerData.Nationality);
        query.AddPagination(new Pagination(countryRankingPage, itemsPerPage));
        CountryRankingFullTable.transform.FindChild("LoadingText").gameObject.SetActive(true);
        CountryRankingPageText.GetComponent<Text>().text = "Page " + (countryRankingPage + 1);
        Coroutiner.RunCoroutine(users.Find(query), () =>
        {
            if (users.LastOpResult.Success)
            {
                DrawList(CountryRankingFullTable.transform.FindChild("List").gameObject,
                    CountryRankingFullTable.transform.FindChild("ListItem").gameObject, itemsPerPage, countryRankingPage, users.Result);
                CountryRankingTableScroll.GetComponent<Scrollbar>().value = 1.0f;
                CountryRankingFullTable.transform.FindChild("LoadingText").gameObject.SetActive(false);
                CountryRankingPageText.GetComponent<Text>().text = "Page " + (countryRankingPage + 1);
            }
        });
    }

    public void FriendRankingNextPageClick()
    {
        friendRankingPage++;
        FriendRankingDetailsClick();
    }

    public void FriendRankingPreviousPageClick()
    {
        friendRankingPage--;
        if (friendRankingPage < 0)
        {
            friendRankingPage = 0;
        }
        FriendRankingDetailsClick();
    }

    /// <summary>
    /// Same as the world detail view, but only friends are listed, using friendRankingPage.
    /// </summary>
    public void FriendRankingDetailsClick()
    {
        previousPanel = OnlineMenuPanel.RankingPanelMain;
        ShowPanel(OnlineMenuPanel.FriendRankingDetails);

        ClearList(FriendRankingFullTable.transform.FindChild("List").gameObject);

        var users = new Data<PlayerDataSerializable>();
        var query = users.GetQueryBuilder();
        query.AddSorting<ulong>(t => t.Experience, SortOrder.Descending);

        query.AddCriterionIn<string, string>(t => t.PlayerId, PlayerData.FriendIds);
        query.AddPagination(new Pagination(friendRankingPage, itemsPerPage));
        FriendRankingFullTable.transform.FindChild("LoadingText").gameObject.SetActive(true);
        FriendRankingPageText.GetComponent<Text>().text = "Page " + (friendRankingPage + 1);
        Coroutiner.RunCoroutine(users.Find(query), () =>
        {
            if (users.LastOpResult.Success)
            {
                DrawList(FriendRankingFullTable.transform.FindChild("List").gameObject,
                    FriendRankingFullTable.transform.FindChild("ListItem").gameObject, itemsPerPage, friendRankingPage, users.Result);
                FriendRankingScroll.GetComponent<Scrollbar>().value = 1.0f;
                FriendRankingFullTable.transform.FindChild("LoadingText").gameObject.SetActive(false);
                FriendRankingPageText.GetComponent<Text>().text = "Page " + (friendRankingPage + 1);
            }
        });
    }

    #endregion

    #region Helpers

    /// <summary>
    /// Subtracts the placeholder's slot, so the placeholder gives -1, the "not chosen" value, and
    /// the first real option gives 0.
    /// </summary>
    private int GetDropdownValue(GameObject dropdown)
    {
        return dropdown.GetComponent<Dropdown>().value - 1;
    }

    /// <summary>
    /// Returns the selected option's text. For lists built by PopulateDropdown this is upper case.
    /// </summary>
    private string GetDropdownText(GameObject dropdown)
    {
        return dropdown.GetComponent<Dropdown>().options[dropdown.GetComponent<Dropdown>().value].text;
    }

    /// <summary>
    /// Sets the active state of every managed object from the one argument, so each call hides
    /// everything except the requested view. None hides all of them. Selection, join and create all
    /// share CreateRacePanel: selection shows only the Join and Create buttons, while join and
    /// create show the race dropdowns plus their own session button.
    /// </summary>
    private void ShowPanel(OnlineMenuPanel panel)
    {
        MainPanel.SetActive(panel == OnlineMenuPanel.MainPanel);

        RankingPanel.SetActive(panel == OnlineMenuPanel.RankingPanelMain
            || panel == OnlineMenuPanel.RankingPanelExpanded
            || panel == OnlineMenuPanel.WorldRankingDetails
            || panel == OnlineMenuPanel.CountryRankingDetails
            || panel == OnlineMenuPanel.FriendRankingDetails);

        RankingPanel.transform.FindChild("RankingPanelMain").gameObject.SetActive(panel == OnlineMenuPanel.RankingPanelMain);
        RankingPanel.transform.FindChild("RankingPanelExpanded").gameObject.SetActive(panel == OnlineMenuPanel.RankingPanelExpanded);
        RankingPanel.transform.FindChild("WorldRankingDetails").gameObject.SetActive(panel == OnlineMenuPanel.WorldRankingDetails);
        RankingPanel.transform.FindChild("CountryRankingDetails").gameObject.SetActive(panel == OnlineMenuPanel.CountryRankingDetails);
        RankingPanel.transform.FindChild("FriendRankingDetails").gameObject.SetActive(panel == OnlineMenuPanel.FriendRankingDetails);

        CreateRacePanel.SetActive(panel == OnlineMenuPanel.SelectionPanel || panel == OnlineMenuPanel.JoinRacePanel ||
                                  panel == OnlineMenuPanel.CreatRacePanel);
        CreateRacePanel.transform.FindChild("ButtonJoin").gameObject.SetActive(panel == OnlineMenuPanel.SelectionPanel);
        CreateRacePanel.transform.FindChild("ButtonCreate").gameObject.SetActive(panel == OnlineMenuPanel.SelectionPanel);
        DropdownRegion.SetActive(panel == OnlineMenuPanel.JoinRacePanel || panel == OnlineMenuPanel.CreatRacePanel);
        DropdownDivision.SetActive(panel == OnlineMenuPanel.JoinRacePanel || panel == OnlineMenuPanel.CreatRacePanel);
        DropdownRaceTrack.SetActive(panel == OnlineMenuPanel.JoinRacePanel || panel == OnlineMenuPanel.CreatRacePanel);

        // The live-event dropdowns appear only on the join or create panel, and only when
        // IsLiveEvent is true and the player is an admin. IsLiveEvent must therefore be set before
        // this method is called.
        DropdownLaps.SetActive(IsLiveEvent && PlayerData.IsAdmin && (panel == OnlineMenuPanel.JoinRacePanel || panel == OnlineMenuPanel.CreatRacePanel));
        DropdownPlayers.SetActive(IsLiveEvent && PlayerData.IsAdmin && (panel == OnlineMenuPanel.JoinRacePanel || panel == OnlineMenuPanel.CreatRacePanel));
        DropdownPenalties.SetActive(IsLiveEvent && PlayerData.IsAdmin && (panel == OnlineMenuPanel.JoinRacePanel || panel == OnlineMenuPanel.CreatRacePanel));
        DropDownYear.SetActive(IsLiveEvent && PlayerData.IsAdmin && (panel == OnlineMenuPanel.JoinRacePanel || panel == OnlineMenuPanel.CreatRacePanel));
        DropDownMonth.SetActive(IsLiveEvent && PlayerData.IsAdmin && (panel == OnlineMenuPanel.JoinRacePanel || panel == OnlineMenuPanel.CreatRacePanel));
        DropDownDay.SetActive(IsLiveEvent && PlayerData.IsAdmin && (panel == OnlineMenuPanel.JoinRacePanel || panel == OnlineMenuPanel.CreatRacePanel));

        CreateRacePanel.transform.FindChild("ButtonSearchSession").gameObject.SetActive(panel == OnlineMenuPanel.JoinRacePanel);
        CreateRacePanel.transform.FindChild("ButtonCreateSession").gameObject.SetActive(panel == OnlineMenuPanel.CreatRacePanel);
    }

    #endregion
}
