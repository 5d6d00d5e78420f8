/*
 * Runs the online screens against the test server. The first test covers the multiplayer menu's
 * licence check. It then fills the server with three players and two friends and checks the world,
 * country and friend rankings and the empty second page. After that it sets up a quick race and an
 * admin live event, whose stored record is read back from the server. Finally it stops the server
 * to see the connection error. The second test assembles a private matching lobby, invites a
 * friend, and checks that the reserved extra seat is never contacted when the game is created.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.Game;

namespace Tests.Screens
{
    public class OnlineTests : ScreenTest
    {
        [Fact]
        public void MultiplayerNeedsTheServerAndALicenceThenRankingsAreSortedByExperienceAndPaged()
        {
            StartGame();
            var multiplayer = Show(Load<MultiplayerMenu>("MultiplayerMenu"));
            // With no driver created yet, the global button must send the player to career mode.
            multiplayer.GlobalClick();
            Assert.Equal("Please go to career mode first and create your driver's license.", LastMessage());
            PlayerData.CreateDriver("ANN", "LEE", "Canada", "7", null);
            multiplayer.PrivateClick();
            // PrivateClick keeps the party type in the static OnlineMenu.mpPartyType and loads the
            // OnlineMenu level.
            Assert.Equal(MultiplayerPartyType.Private, OnlineMenu.mpPartyType);
            Assert.Equal("OnlineMenu", Application.loadedLevelName);

            // The three players have experience 10, 30 and 20, and two of them share the driver's
            // own nationality, Canada. With a and c as friends, the expected orders are world B,
            // C, A; country B, C; and friends C, A.
            foreach (var (id, experience, country) in new[] { ("a@x.com", 10ul, "Italy"), ("b@x.com", 30ul, "Canada"), ("c@x.com", 20ul, "Canada") })
                Store(new PlayerDataSerializable { PlayerId = id, FirstName = id.Substring(0, 1), LastName = "X", Experience = experience, Nationality = country });
            PlayerData.FriendIds.AddRange(new[] { "a@x.com", "c@x.com" });
            var online = Load<OnlineMenu>("OnlineMenu");
            foreach (var panel in new[] { "RankingPanelMain", "RankingPanelExpanded", "WorldRankingDetails", "CountryRankingDetails", "FriendRankingDetails" })
                At(online.RankingPanel, panel);
            foreach (var button in new[] { "ButtonJoin", "ButtonCreate", "ButtonSearchSession", "ButtonCreateSession" })
                At(online.CreateRacePanel, button);
            At(online.ButtonLiveEvent, "Text/Details", typeof(Text));
            foreach (var table in new[] { online.LiveEventTable, online.WorldRankingTable, online.WorldRankingFullTable, online.CountryRankingFullTable, online.FriendRankingFullTable })
            {
                At(table, "LoadingText");
                At(table, "List", typeof(RectTransform));
                At(table, "ListItem", typeof(RectTransform));
                foreach (var column in new[] { "Id/IdValue", "Name/NameValue", "Points/PointsValue" })
                    At(table, "ListItem/" + column, typeof(Text));
                // The ListItem row template is deactivated once its columns and flag exist.
                At(table, "ListItem/Flag/FlagValue", typeof(Image)).transform.parent.parent.gameObject.SetActive(false);
            }
            // Each ranking scroll gets a Scrollbar, and each dropdown gets one option named after
            // its object, so the menu finds these components when it starts.
            foreach (var scroll in new[] { online.WorldRankingTableScroll, online.CountryRankingTableScroll, online.FriendRankingScroll })
                scroll.AddComponent<Scrollbar>();
            foreach (var dropdown in new[] { online.DropdownRegion, online.DropdownDivision, online.DropdownRaceTrack })
                dropdown.AddComponent<Dropdown>().options.Add(new Dropdown.OptionData(dropdown.name));
            Show(online);

            // Concatenates the Id and Name texts of every row under List. For example, rank 1 for
            // a player with first name B and last name X reads "1B X".
            Func<GameObject, string> names = table => string.Join(" ", table.transform.Find("List").Cast<Transform>().Select(i => Text(i.gameObject, "Id/IdValue") + Text(i.gameObject, "Name/NameValue")));
            online.WorldRankingDetailsClick();
            // Rankings fill in over several frames, so they are polled with Until rather than
            // asserted at once.
            Until(() => names(online.WorldRankingFullTable) == "1B X 2C X 3A X");
            online.CountryRankingDetailsClick();
            Until(() => names(online.CountryRankingFullTable) == "1B X 2C X");
            online.FriendRankingDetailsClick();
            Until(() => names(online.FriendRankingFullTable) == "1C X 2A X");
            // Going back to the main panel shows the short world table in the same experience
            // order.
            online.ButtonPreviousPanel();
            Until(() => names(online.WorldRankingTable) == "1B X 2C X 3A X");
            // Page 2 is empty once its loading text hides, because all three players fit on page
            // 1.
            online.WorldRankingNextPageClick();
            Assert.Equal("Page 2", Text(online.WorldRankingPageText));
            Until(() => !online.WorldRankingFullTable.transform.Find("LoadingText").gameObject.activeSelf);
            Assert.Equal("", names(online.WorldRankingFullTable));

            online.ButtonQuickRace_Click();
            Assert.True(online.DropdownRaceTrack.activeSelf);
            // Dropdown value 2 becomes Region 1, consistent with option 0 being a header, as in
            // the division list checked next.
            online.DropdownRegion.GetComponent<Dropdown>().value = 2;
            online.OnRegionValueChanged();
            Assert.Equal(new[] { "DIVISION" }.Concat(TrackData.Script.GetDivisions(1).Select(d => d.Name.ToUpper())), online.DropdownDivision.GetComponent<Dropdown>().options.Select(o => o.text));
            Assert.Equal(1, online.Region);
            // Call invokes IsDataCorrect by name. Afterwards SelectedTrack must be one of the
            // tracks of the chosen region and division.
            Call(online, "IsDataCorrect");
            Assert.Contains(TrackData.Script.GetTracks(1, online.Division), t => (int)t.Track == online.SelectedTrack);

            PlayerData.IsAdmin = true;
            // Reuses a dropdown component if the object already has one, otherwise adds one.
            Func<GameObject, Dropdown> pick = go => go.GetComponent<Dropdown>() ?? go.AddComponent<Dropdown>();
            // Option 0 of each list is a header, so value 1 picks 3 laps, 4 players and penalties
            // ON, and month value 2 picks FEBRUARY.
            foreach (var (dropdown, options) in new[] { (online.DropdownLaps, "LAPS 3"), (online.DropdownPlayers, "PLAYERS 4"), (online.DropdownPenalties, "PENALTIES ON"), (online.DropDownMonth, "MONTH JANUARY FEBRUARY") })
                pick(dropdown).options = options.Split(' ').Select(o => new Dropdown.OptionData(o)).ToList();
            pick(online.DropDownYear);
            pick(online.DropDownDay);
            online.ButtonLiveEvent_Click();
            pick(online.DropdownRaceTrack).value = 1;
            online.OnRaceTrackValueChanged();
            foreach (var dropdown in new[] { online.DropdownLaps, online.DropdownPlayers, online.DropdownPenalties, online.DropDownYear })
                pick(dropdown).value = 1;
            pick(online.DropDownMonth).value = 2;
            online.OnNumberOfLapsChanged();
            online.OnNumberOfPlayersChanged();
            online.OnPenaltiesValueChanged();
            online.OnYearValueChanged();
            online.OnMonthValueChanged();
            // Day value 14 is stored as day 14, giving a date of the current year plus "-02-14".
            pick(online.DropDownDay).value = 14;
            online.OnDaysValueChanged();
            online.ButtonCreateSession_Click();
            Until(() => LastMessage() == "Live event created successfully.");
            // The server's item store is read under its lock. Single requires exactly one live
            // event to have been created.
            lock (Server.World.Lock)
            {
                var liveEvent = Server.World.Items(typeof(Networking.LiveEvent).FullName).Single().Item;
                Assert.Equal(DateTime.UtcNow.Year + "-02-14", (string)liveEvent["Date"]);
                Assert.Equal(new[] { online.SelectedTrack }, liveEvent["SessionModel"]["Tracks"].Select(t => (int)t));
                Assert.Equal("3 4 True", liveEvent["SessionModel"]["NumberOfLaps"] + " " + liveEvent["SessionModel"]["NumberOfPlayers"] + " " + liveEvent["SessionModel"]["Penalties"]);
            }
            Assert.Empty(Exceptions);

            // Once the server is stopped and the connection has dropped, the multiplayer menu must
            // report the failed connection.
            Server.Stop();
            Until(() => !Networking.ConnectionManager.IsConnected);
            Show(Load<MultiplayerMenu>("MultiplayerMenu")).GlobalClick();
            Assert.Equal("Failed to connect to game server, please check your Internet connection!", LastMessage());
        }

        [Fact]
        public void PrivateGameKeepsTheAdminAndInvitesOnlyFriends()
        {
            StartGame();
            PlayerData.CreateDriver("ANN", "LEE", "Canada", "7", null);
            PlayerData.SelectVehicleModel(Vehicle.VehicleModel.F1_Dallara_2015);
            Store(new PlayerDataSerializable { PlayerId = "bob", FirstName = "BOB", LastName = "X" });
            // The party type is set to Private before the lobby loads.
            Menu.MultiplayerType = MultiplayerPartyType.Private;
            Session.SetCreateGame(1, 2, 13);
            var matching = Load<MatchingMenu>("OnlineMatchingMenu");
            foreach (var child in new[] { "PlayerName", "PlayerImage", "PlayerStatus", "ButtonInfo" })
                At(matching.PlayerItem, child);
            matching.RaceTrackButton.AddComponent<Button>();
            At(matching.RaceTrackButton, "ActionIcon");
            At(matching.RaceTrackButton, "TrackName");
            At(matching.gameObject, "LockPanel");
            At(matching.DriverInfoPanel, "MainPanel");
            At(matching.DriverInfoPanel, "YesNoBox");
            At(matching.transform.parent.gameObject, "TopBar/LoginPanel").SetActive(false); // a closed popup: its Menu.Start would reset the party type
            Show(matching);

            // Lists the lobby rows by name, with the "UserId " prefix removed.
            Func<string> rows = () => string.Join(" ", matching.PlayersList.transform.Cast<Transform>().Select(r => r.name.Replace("UserId ", "")));
            // The expected rows are the driver's own id, the invited bob, then DummyUser0 in the
            // remaining seat.
            string party = PlayerData.playerData.PlayerId + " bob DummyUser0";
            matching.InviteFriendClick(new GameObject("UserId bob"));
            Until(() => rows() == party);
            // Changing the number of players to 2 must leave the same three rows in place.
            matching.ChangeNumberOfPlayers(2);
            Assert.Equal(party, rows());
            // A second connection logged in as DummyUser0 watches for traffic. After the game is
            // created, RunUntil must reach its limit of 1 without any message arriving.
            using (var placeholder = new Tests.Library.SecondUser(Server, "DummyUser0"))
            {
                matching.CreateGame_Click();
                Until(() => matching.JoinPanel.activeSelf);
                Assert.False(Engine.RunUntil(() => placeholder.Messages.Any(), 1));
            }
            Assert.Empty(Exceptions);
        }
    }
}
