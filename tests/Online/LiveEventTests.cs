/*
 * Tests LiveEventManager: creating dated events, finding today's event as the next one, joining it
 * through a live-event room, adding up a player's saved results and ranking the latest scores,
 * including across time zones. Event builds a LiveEvent with a fixed session model and the given
 * date. InZone swaps the TZ environment variable around the steps so that DateTime.Now follows
 * that zone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Networking;
using Networking.Models;
using Xunit;

namespace Tests.Online
{
    public class LiveEventTests : OnlineTest
    {
        static LiveEvent Event(DateTime date)
        {
            var model = new LiveEvent { SessionModel = new CreateGameModel { Region = 1, Division = 2, Tracks = new List<RaceTrack> { (RaceTrack)3 }, NumberOfLaps = 2, NumberOfPlayers = 4 } };
            model.SetDate(date);
            return model;
        }

        /// <summary>Runs the steps with the player's clock in the given time zone.</summary>
        static void InZone(string zone, Action steps)
        {
            var tz = Environment.GetEnvironmentVariable("TZ");
            Environment.SetEnvironmentVariable("TZ", zone);
            // Clearing the cache makes TimeZoneInfo.Local read TZ again; without it DateTime.Now
            // would stay in the previous zone.
            TimeZoneInfo.ClearCachedData();
            try { steps(); }
            finally
            {
                // TZ is restored in the finally block even when an assertion throws, so later
                // tests see the original zone.
                Environment.SetEnvironmentVariable("TZ", tz);
                TimeZoneInfo.ClearCachedData();
            }
        }

        [Fact]
        public void TodaysEventIsJoinedAndItsScoresAddUp()
        {
            using (var bob = Player("bob", "Bob"))
            {
                StartGame("anna");
                LoadPlayer();

                // One event lies three days back and one is today, and the next event must be
                // today's.
                Assert.True(Call<bool>(cb => LiveEventManager.CreateLiveEvent(Event(DateTime.Now.AddDays(-3)), cb)));
                Assert.True(Call<bool>(cb => LiveEventManager.CreateLiveEvent(Event(DateTime.Now), cb)));
                var next = Call<LiveEvent>(LiveEventManager.GetNextLiveEvent);
                Assert.Equal(DateTime.Now.ToString("yyyy-MM-dd"), next.Date);

                // Joining an event dated tomorrow fails.
                Assert.False(Call<bool>(cb => LiveEventManager.JoinLiveEvent(Event(DateTime.Now.AddDays(1)), cb)));
                Assert.True(Call<bool>(cb => LiveEventManager.JoinLiveEvent(next, cb), 15));
                Assert.Equal(next._id, Session.GetLiveEventId());
                // The joined room's public properties mark the session as a LiveEvent.
                Assert.Equal((int)SessionType.LiveEvent, (int)RoomProperties(n => true)["CreateGameModelSerializable.SessionType"]);

                Assert.True(Call<bool>(cb => LiveEventManager.SaveLiveEventResult(10, cb)));
                Assert.True(Call<bool>(cb => LiveEventManager.SaveLiveEventResult(5, cb)));
                // Two saves by the same player add up in one record: 10 + 5 = 15.
                Assert.Equal(15, (int)Items<LiveEventResult>().Single()["Points"]);

                bob.Store(new LiveEventResult { LiveEventId = next._id, PlayerId = "bob", Name = "Bob", Points = 20 });
                // carl's result belongs to another event id, so it is left out of the latest
                // event's scores.
                bob.Store(new LiveEventResult { LiveEventId = "older", PlayerId = "carl", Name = "Carl", Points = 50 });
                var scores = Call<List<LiveEventResult>>(cb => LiveEventManager.GetLastLiveEventScores(0, 10, cb));
                // Scores come back with the highest first: bob 20, then anna 15.
                Assert.Equal(new[] { "bob", "anna" }, scores.Select(s => s.PlayerId));
                Assert.Equal(new[] { 20, 15 }, scores.Select(s => s.Points));

                // Disconnecting right after the save is issued makes its callback report false.
                Assert.False(Call<bool>(cb => { LiveEventManager.SaveLiveEventResult(5, cb); ConnectionManager.Disconnect(); }));
            }
        }

        [Fact]
        public void TodaysEventIsNextWhereverThePlayerIs()
        {
            StartGame("anna");
            // Picks a zone whose local date differs from the UTC date. Before noon UTC, Etc/GMT+12
            // is twelve hours behind, so at 08:00 UTC it is 20:00 the previous day; after noon,
            // Etc/GMT-12 is already on the next day. Today's local event must still come out as
            // next.
            InZone(DateTime.UtcNow.Hour < 12 ? "Etc/GMT+12" : "Etc/GMT-12", () =>
            {
                Assert.True(Call<bool>(cb => LiveEventManager.CreateLiveEvent(Event(DateTime.Now.AddDays(-1)), cb)));
                Assert.True(Call<bool>(cb => LiveEventManager.CreateLiveEvent(Event(DateTime.Now), cb)));
                Assert.Equal(DateTime.Now.ToString("yyyy-MM-dd"), Call<LiveEvent>(LiveEventManager.GetNextLiveEvent)?.Date);
            });
        }

        [Fact]
        public void ALiveEventSessionOfAnotherPlayerIsJoined()
        {
            using (var bob = Player("bob", "Bob"))
            {
                StartGame("anna");
                LoadPlayer();
                // bob creates two live-event rooms, "full" with an extra trailing 1 and "event";
                // anna must end up in "event".
                CreateRoom(bob, "full", 12, SessionType.LiveEvent, 1, 2, "3", Now, 1);
                CreateRoom(bob, "event", 13, SessionType.LiveEvent, 1, 2, "3", Now);

                // The event is dated in New York local time, and the join must still find bob's
                // session.
                InZone("America/New_York", () => Assert.True(Call<bool>(cb => LiveEventManager.JoinLiveEvent(Event(DateTime.Now), cb))));
                Assert.Equal(new[] { "bob", "anna" }, RoomUsers("event"));
            }
        }
    }
}
