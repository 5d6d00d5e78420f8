/*
 * Drives the game's Session through public matchmaking, private games, a cancelled search and a
 * failed one. bob, and briefly carl, are SecondUser connections that create rooms, join them and
 * broadcast game messages the way another game client would. Each test starts anna's game, loads
 * her data and sets up rooms first, then calls Session and waits on server rooms, received
 * broadcasts or callbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Networking;
using Networking.Models;
using Newtonsoft.Json.Linq;
using ServerlessBackend;
using Tests.Library;
using UnityEngine;
using Xunit;

namespace Tests.Online
{
    public class SessionTests : OnlineTest
    {
        /// <summary>
        /// Room event types, matched against the third element of a broadcast by BroadcastTo.
        /// </summary>
        const int Broadcast = 0, UserJoined = 1;
        /// <summary>
        /// The first integer of a broadcast's data, naming the game message; the trailing
        /// underscores keep these apart from the PlayerData and Time types in scope.
        /// </summary>
        const int PlayerData_ = 0, Ready = 2, Time_ = 3;

        /// <summary>
        /// Matchmaking can take longer than Call's default 10 s, so the wait is 15 s.
        /// </summary>
        static bool Join(Action<Action<bool>> search)
        {
            return Call<bool>(search, 15);
        }

        [Fact]
        public void JoinsAnotherPlayersGameAndRacesAgainstIt()
        {
            using (var bob = Player("bob", "Bob"))
            {
                StartGame("anna");
                LoadPlayer();
                PlayerData.SelectVehicleModel(Vehicle.VehicleModel.F1_Ferrari_2015);
                // Region 1, division 2, tracks 3 and 5; the host time lies 50 s in the past.
                CreateRoom(bob, "lobby", 11, SessionType.Public, 1, 2, "3,5", Now - 50);

                // The search's region 1, division 2 and track 3 all match bob's room, so anna
                // joins it.
                Assert.True(Join(cb => Session.JoinPublicGame(1, 2, 3, cb)));
                Session.SetVehicle(PlayerData.SelectedVehicle);
                List<PlayerStatus> players = null;
                var countdown = new List<int>();
                Session.SetCallbacks(p => players = p, countdown.Add);
                // Bob must first see anna join before the players list can show both of them
                // online.
                BroadcastTo(bob, "anna", UserJoined);
                Until(() => players != null && players.Count(p => p.Status) == 2 && players.Any(p => p.Name == "Bob"));

                var annaRacer = BroadcastTo(bob, "anna", Broadcast, PlayerData_);
                // The racer is JSON text at index 1 of the broadcast data and carries the vehicle
                // selected before joining.
                Assert.Equal(Vehicle.VehicleModel.F1_Ferrari_2015, JSON.Deserialize<OnlineRacer>((string)annaRacer[3][1]).Vehicle.Model);
                // carl joins, sends his racer and leaves before bob's racer arrives; the driver
                // list below holds only bob and anna.
                using (var carl = Player("carl", "Carl"))
                {
                    carl.Call("joinRoom", "lobby");
                    carl.Call("BroadcastReliable", "lobby", new JArray(PlayerData_, JSON.Serialize(new OnlineRacer { UserId = "carl", Name = "Carl" })));
                    carl.Call("leaveRoom", "lobby");
                }
                var bobRacer = new OnlineRacer { UserId = "bob", Name = "Bob", Vehicle = new VehicleSerializableData(Vehicle.VehicleModel.F1_Dallara_2015) };
                bob.Call("BroadcastReliable", "lobby", new JArray(PlayerData_, JSON.Serialize(bobRacer)));
                // The race is set up only after bob's racer data reaches anna.
                Assert.True(Engine.RunUntil(() => RaceSetUp.CurrentRace != null, 15));

                var race = RaceSetUp.CurrentRace;
                Assert.Equal(RaceSetupData.RaceType.MULTYPLAYER, race.Type);
                // Track 3 is the first of the room's tracks "3,5".
                Assert.Equal((RaceTrack)3, race.Track);
                // Sorted descending, so "bob" comes before "anna".
                Assert.Equal(new[] { "bob", "anna" }, race.Drivers.Select(d => d.Id).OrderByDescending(i => i));
                Assert.True(race.Drivers.Single(d => d.Id == "anna").Player);
                // The countdown callback reports falling values and ends at 0.
                Assert.True(countdown.Count > 3 && countdown.Last() == 0 && countdown[1] > countdown[2]);

                bool ready = false;
                object results = null;
                Session.UserReady(() => ready = true, r => results = r);
                BroadcastTo(bob, "anna", Broadcast, Ready);
                // anna's own Ready is not enough; the ready callback waits for bob's Ready too.
                Assert.False(ready);
                bob.Call("BroadcastReliable", "lobby", new JArray(Ready, 0));
                Until(() => ready);

                Session.FinishRace(61.5f);
                // bob's finish time, 70.25 s, is sent as a Time_ message.
                bob.Call("BroadcastReliable", "lobby", new JArray(Time_, 70.25));
                // After the results, a new countdown of more than 5 is reported through the same
                // callback.
                Until(() => countdown.Last() > 5);
                Assert.Equal(new[] { "anna", "bob" }, ((List<PlayerResult>)results).Select(r => r.UserId).OrderBy(i => i));
                // Track 3 has been raced, so only track 5 remains.
                Assert.Equal(new[] { (RaceTrack)5 }, Session.GetRemainingRaces());

                Session.ResetState();
                // ResetState makes anna leave the room, leaving only bob in it.
                Until(() => RoomUsers("lobby").SequenceEqual(new[] { "bob" }));
            }
        }

        [Fact]
        public void SearchWidensItsScopeThenCreatesAGame()
        {
            using (var bob = Player("bob", "Bob"))
            {
                StartGame("anna");
                LoadPlayer();
                // Neither division 3 nor track 7 matches the search below.
                CreateRoom(bob, "other", 12, SessionType.Public, 1, 3, "7", Now);

                // No room has division 2 and track 5, so the search widens and joins bob's room,
                // and Session takes its division and tracks from that room.
                Assert.True(Join(cb => Session.JoinPublicGame(1, 2, 5, cb)));
                Assert.Equal(3, Session.Division);
                Assert.Equal(new[] { 7 }, Session.Tracks);
                // The host comes first, anna after him.
                Assert.Equal(new[] { "bob", "anna" }, RoomUsers("other"));

                Session.ResetState();
                bob.Call("leaveRoom", "other");
                // The room must be empty before the next search, so that search cannot join it.
                Until(() => RoomUsers("other").Count == 0);

                // Region 2 has no room at all, so the search creates one from its own region,
                // division and track.
                Assert.True(Join(cb => Session.JoinPublicGame(2, 0, 4, cb)));
                // The new room is found by its name not being "other".
                var created = RoomProperties(n => n != "other");
                Assert.Equal(2, (int)created["CreateGameModelSerializable.Region"]);
                Assert.Equal(0, (int)created["CreateGameModelSerializable.Division"]);
                Assert.Equal("4", (string)created["CreateGameModelSerializable.Tracks"]);
                Assert.Equal((int)SessionType.Public, (int)created["CreateGameModelSerializable.SessionType"]);
            }
        }

        [Fact]
        public void PrivateGameInvitesFriendsWhoJoinItByItsId()
        {
            using (var bob = Player("bob", "Bob"))
            {
                StartGame("anna");
                LoadPlayer();
                List<PlayerStatus> players = null;

                // The settings are given before CreatePrivateGame, which builds the room from
                // them.
                Session.SetCreateGame(1, 2, 3);
                Assert.True(Join(cb => Session.CreatePrivateGame(new List<string> { "bob" }, cb)));
                Session.SetCallbacks(p => players = p, t => { });

                // The invite's data starts with Game, and index 1 carries the game id, which is
                // compared with the room's GameId below.
                var invite = MessageTo(bob, Game);
                var game = RoomProperties(n => true);
                Assert.Equal((int)SessionType.Private, (int)game["CreateGameModelSerializable.SessionType"]);
                Assert.Equal((int)game["CreateGameModelSerializable.GameId"], (int)invite[2][1]);

                lock (Server.World.Lock)
                    Assert.False(Server.World.Rooms.Values.Single().IsVisible);
                Until(() => { lock (Server.World.Lock) return Server.World.Rooms.Values.Single().IsVisible; });
                // bob finds the room by GameId (Op 0) and joins it by name, as an invited friend
                // would.
                var query = new JObject { ["Criteria"] = new JArray(new JObject { ["Key"] = "CreateGameModelSerializable.GameId", ["Op"] = 0, ["Value"] = invite[2][1] }) };
                var found = JArray.Parse((string)bob.Call("GetAllRooms", query.ToString(), null, null)["Result"]);
                Assert.True((bool)bob.Call("joinRoom", (string)found.Single()["Name"])["Success"]);
                Until(() => players != null && players.Any(p => p.Name == "Bob" && p.Status));
            }
        }

        [Fact]
        public void CancelledSearchNeitherJoinsNorCreates()
        {
            StartGame("anna");
            LoadPlayer();
            bool answered = false;

            // The search is cancelled at once and then given 4 s; the callback must never run and
            // no room may be created.
            Session.JoinPublicGame(1, 2, 3, j => answered = true);
            Session.CancelSearch();
            Wait(4);

            Assert.False(answered);
            Assert.Null(RoomProperties(n => true));
        }

        [Fact]
        public void FailedSearchAnswersOnce()
        {
            StartGame("anna");
            LoadPlayer();
            // With the connection dropped before the search, it must fail.
            ConnectionManager.Disconnect();
            var answers = new List<bool>();

            Session.JoinPublicGame(1, 2, 3, answers.Add);
            Wait(4);

            // A list rather than a flag shows the callback ran exactly once, with false.
            Assert.Equal(new[] { false }, answers);
        }
    }
}
