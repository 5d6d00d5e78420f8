/*
 * Tests release notes and the notifications panel. Release notes are saved and read back, and a
 * newer version must add exactly one update notification. Accepting a friend notification and a
 * game notification confirms the friend and joins bob's private room, and two testing scripts must
 * finish their round trips, which the game logs. Panel builds a minimal NotificationsGUI, and
 * Click waits for a notification of the given type and presses its button by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Networking;
using Networking.Models;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Tests.Online
{
    public class NotificationTests : OnlineTest
    {
        /// <summary>The notifications panel as the home menu holds it (kept inactive: only its button handlers are used).</summary>
        static NotificationsGUI Panel()
        {
            var root = new GameObject("Notifications");
            root.SetActive(false);
            var gui = root.AddComponent<NotificationsGUI>();
            new GameObject("Close").transform.SetParent(root.transform);
            gui.NotificationsPanel = new GameObject("NotificationsPanel");
            gui.Indicator = new GameObject("Indicator");
            return gui;
        }

        static void Click(NotificationsGUI gui, NotificationType type)
        {
            NotificationData notification = null;
            Until(() => (notification = NotificationsGUI.NotificationsData.FirstOrDefault(n => n.Type == type)) != null);
            // The handler identifies the notification by an object named "Notification " followed
            // by its id, so a fresh object with that name is enough.
            gui.ButtonClick(new GameObject("Notification " + notification.Id));
        }

        [Fact]
        public void ReleaseNotesAreSavedListedAndFound()
        {
            StartGame("anna");
            var note = new ReleaseNote { Title = "2.0", Body = "Night races" };

            // The note's _id, read after CreateNew, is what the lookup below uses.
            Assert.True(Call<bool>(cb => ReleaseNotesManager.CreateNew(note, cb)));
            Assert.Equal("Night races", Call<List<ReleaseNote>>(ReleaseNotesManager.GetAllReleaseNotes).Single().Body);
            Assert.Equal("2.0", Call<ReleaseNote>(cb => ReleaseNotesManager.GetReleaseNote(note._id, cb)).Title);
        }

        [Fact]
        public void NewerVersionAddsOneUpdateNotification()
        {
            using (var bob = Player("bob", "Bob"))
            {
                // A note titled with the running version is not newer, so checking adds no
                // notification.
                bob.Store(new ReleaseNote { Title = Application.version, Body = "this one" });
                StartGame("anna");
                var gui = Panel();

                gui.CheckForUpdates();
                Wait(1);
                Assert.Empty(NotificationsGUI.NotificationsData);

                bob.Store(new ReleaseNote { Title = "9.9", Body = "newer" });
                gui.CheckForUpdates();
                // Checking twice against a newer note must still give only one update
                // notification; the Wait after the first appears gives a duplicate time to show
                // before Single.
                gui.CheckForUpdates();
                Until(() => NotificationsGUI.NotificationsData.Count > 0);
                Wait(1);
                Assert.Equal("Update 9.9 is available.", NotificationsGUI.NotificationsData.Single(n => n.Type == NotificationType.Update).Message);
            }
        }

        [Fact]
        public void AcceptingRequestsConfirmsTheFriendAndJoinsThePrivateGame()
        {
            using (var bob = Player("bob", "Bob"))
            {
                bob.Store(new FriendRequest { FromUserId = "bob", ToUserId = "anna", Status = FriendRequestStatus.Sent });
                StartGame("anna");
                LoadPlayer();
                var gui = Panel();
                CreateRoom(bob, "private", 77, SessionType.Private, 1, 2, "3", Now);
                // The game invitation for room 77, together with the stored friend request, makes
                // the two notifications waited for below.
                Tell(bob, "anna", Game, 77, Now);

                Until(() => NotificationsGUI.NotificationsData.Count == 2);

                Click(gui, NotificationType.FrindRequest);
                MessageTo(bob, Friend, Accepted);
                Assert.Contains("bob", PlayerData.FriendIds);

                Click(gui, NotificationType.GameRequest);
                // Accepting the game notification loads the OnlineMatchingMenu scene and puts anna
                // in bob's private room after him.
                Until(() => Application.loadedLevelName == "OnlineMatchingMenu");
                Assert.Equal(new[] { "bob", "anna" }, RoomUsers("private"));
                // Both handled notifications are removed from the list.
                Assert.Empty(NotificationsGUI.NotificationsData);
            }
        }

        [Fact]
        public void TestingScriptsDoTheirRoundTrips()
        {
            StartGame("anna");

            var scene = new GameObject("Tests");
            scene.AddComponent<Testing.LiveEventTest>();
            scene.AddComponent<Testing.UpdateTest>();

            // The logs are read under their lock because the game's scripts write to them while
            // the test polls.
            Until(() => { lock (Tests.Game.Logs) return Tests.Game.Logs.Contains("NULL ITEM") && Tests.Game.Logs.Contains("Body2"); });
            Assert.Contains("Saved: True", Tests.Game.Logs);
            Assert.Contains("Saving note: True", Tests.Game.Logs);
            // The LiveEventTest script's event is dated five UTC days back.
            Assert.Equal(DateTime.UtcNow.AddDays(-5).ToString("yyyy-MM-dd"), (string)Items<LiveEvent>().Single()["Date"]);
            // A single release note remains, titled "Title2".
            Assert.Equal("Title2", (string)Items<ReleaseNote>().Single()["Title"]);
        }
    }
}
