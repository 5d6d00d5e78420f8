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

        [Fact]
        public void TodaysEventIsJoinedAndItsScoresAddUp()
        {
            using (var bob = Player("bob", "Bob"))
            {
                StartGame("anna");
                LoadPlayer();

                Assert.True(Call<bool>(cb => LiveEventManager.CreateLiveEvent(Event(DateTime.Now), cb)));
                var next = Call<LiveEvent>(LiveEventManager.GetNextLiveEvent);
                Assert.Equal(DateTime.Now.ToString("yyyy-MM-dd"), next.Date);

                Assert.False(Call<bool>(cb => LiveEventManager.JoinLiveEvent(Event(DateTime.Now.AddDays(1)), cb)));
                Assert.True(Call<bool>(cb => LiveEventManager.JoinLiveEvent(next, cb), 15));
                Assert.Equal(next._id, Session.GetLiveEventId());
                Assert.Equal((int)SessionType.LiveEvent, (int)RoomProperties(n => true)["CreateGameModelSerializable.SessionType"]);

                Assert.True(Call<bool>(cb => LiveEventManager.SaveLiveEventResult(10, cb)));
                Assert.True(Call<bool>(cb => LiveEventManager.SaveLiveEventResult(5, cb)));
                Assert.Equal(15, (int)Items<LiveEventResult>().Single()["Points"]);

                bob.Store(new LiveEventResult { LiveEventId = next._id, PlayerId = "bob", Name = "Bob", Points = 20 });
                bob.Store(new LiveEventResult { LiveEventId = "older", PlayerId = "carl", Name = "Carl", Points = 50 });
                var scores = Call<List<LiveEventResult>>(cb => LiveEventManager.GetLastLiveEventScores(0, 10, cb));
                Assert.Equal(new[] { "bob", "anna" }, scores.Select(s => s.PlayerId));
                Assert.Equal(new[] { 20, 15 }, scores.Select(s => s.Points));
            }
        }

        [Fact]
        public void ALiveEventSessionOfAnotherPlayerIsJoined()
        {
            using (var bob = Player("bob", "Bob"))
            {
                StartGame("anna");
                LoadPlayer();
                CreateRoom(bob, "event", 13, SessionType.LiveEvent, 1, 2, "3", Now);

                Assert.True(Call<bool>(cb => LiveEventManager.JoinLiveEvent(Event(DateTime.Now), cb)));
                Assert.Equal(new[] { "bob", "anna" }, RoomUsers("event"));
            }
        }
    }
}
