/*
 * Runs a live-event online race against a second connected user on the test server. The player
 * creates the live-event game, and the room name is read from the private Session manager by
 * reflection. Once the rival joins, RaceSetUp spawns both cars. The rival's broadcast op code 1
 * moves the opponent's car, and the player's own position goes out the same way. Finishing sends
 * the total time with op code 3 and stores a result with points for the event "cup".
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Tests.Library;
using UnityEngine;
using Xunit;

namespace Tests.Race
{
    public class OnlineRaceTests : RaceTest
    {
        public OnlineRaceTests() { StartServer(); }

        /// <summary>What the player's game broadcast with that op code, null for other broadcasts.</summary>
        static JToken Sent(JArray broadcast, int code)
        {
            // A broadcast holds the sender id at index 1 and a two-item array of op code and
            // payload at index 3.
            var data = (JArray)broadcast[3];
            return (string)broadcast[1] == "driver" && data.Count == 2 && (int)data[0] == code ? data[1] : null;
        }

        static string Floats(params float[] values)
        {
            // Packs the floats four bytes each in the machine's byte order, matching what the game
            // decodes and sends.
            var bytes = new byte[values.Length * 4];
            Buffer.BlockCopy(values, 0, bytes, 0, bytes.Length);
            return Convert.ToBase64String(bytes);
        }

        [Fact]
        public void AnOnlineRaceRegistersTheOpponentsCarSendsTheFinishTimeAndSavesTheLiveEventResult()
        {
            Connect("driver");
            PlayerData.SelectVehicleModel(Vehicle.VehicleModel.F1_Dallara_2015);
            var cup = new Networking.LiveEvent { _id = "cup" };
            cup.SessionModel = new Networking.CreateGameModel { Region = 0, Division = 2, NumberOfLaps = 1, NumberOfPlayers = 2, SessionType = Networking.Models.SessionType.LiveEvent, Tracks = new System.Collections.Generic.List<RaceTrack> { RaceTrack.LONGBEACH_GRAND_PRIX } };
            bool created = false;
            Session.CreateLiveEventGame(cup, ok => created = ok);
            Assert.True(Engine.RunUntil(() => created, 10));
            var manager = Game.StaticField(typeof(Session), "manager");
            var session = manager.GetType().GetField("room", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(manager);
            var room = (string)session.GetType().GetProperty("Name").GetValue(session);

            using (var rival = new SecondUser(Server, "rival"))
            {
                Assert.True((bool)rival.Call("JoinRoom", room)["Success"]);
                var track = Track(3, 2);
                var hud = RaceScene();
                var race = RaceSetUp.CurrentRace;
                race.Type = RaceSetupData.RaceType.MULTYPLAYER;
                race.NumberOfLaps = 1;
                race.Drivers.Add(new RaceSetupData.RacerData(new VehicleSerializableData(Vehicle.VehicleModel.F1_Dallara_2015), true, "You", id: "driver"));
                race.Drivers.Add(new RaceSetupData.RacerData(new VehicleSerializableData(Vehicle.VehicleModel.F1_Dallara_2015), false, "Rival", id: "rival"));
                Put<RaceSetUp>("RaceSetUp");
                // Placing RaceSetUp in the scene builds the race from the two RacerData entries
                // and spawns one car for each.
                Assert.True(Engine.RunUntil(() => RaceSetUp.IsSetUp, 5));

                var player = RaceSetUp.Vehicles[0];
                var opponent = RaceSetUp.Vehicles[1];
                Assert.Equal("Rival", opponent.name);
                Assert.Equal(track.GetStartingPosition(1).position, opponent.transform.position);
                // The first three floats set the position and the next three the rotation:
                // (7,0,42) and a yaw of 90°.
                rival.Call("BroadcastReliable", room, new JArray(1, Floats(7, 0, 42, 0, 90, 0)));
                Assert.True(Engine.RunUntil(() => opponent.transform.position == new Vector3(7, 0, 42), 5));
                Assert.Equal(90f, opponent.transform.eulerAngles.y, 3);

                player.transform.position = new Vector3(1, 2, 3);
                // Three floats make 12 bytes, which is 16 Base64 characters with no padding, so a
                // StartsWith on that prefix matches the position part of the player's op code 1
                // payload.
                Assert.True(Engine.RunUntil(() => rival.Broadcasts.Any(b => ((string)Sent(b, 1))?.StartsWith(Floats(1, 2, 3)) == true), 5));

                foreach (var cp in new[] { 0, 1, 2, 0 }) Pass(player, track, cp);
                Assert.True(GamePlay.FinishedRace);
                hud.Finish_Click();
                // Finishing first and pressing Finish gives 25 multiplayer points and loads the
                // online matching menu.
                Assert.Equal(25UL, PlayerData.MPPoints);
                Assert.Equal("OnlineMatchingMenu", Application.loadedLevelName);
                float time = race.Drivers[0].TottalTime;
                // The rival receives the player's total race time as the op code 3 payload.
                Assert.True(Engine.RunUntil(() => rival.Broadcasts.Any(b => (float?)Sent(b, 3) == time), 5));
                // The server's stored data is read under its World lock until a result for event
                // "cup" with 25 points appears.
                Assert.True(Engine.RunUntil(() => { lock (Server.World.Lock) return Server.World.Data.Values.SelectMany(l => l).Any(i => (string)i.Item["LiveEventId"] == "cup" && (int)i.Item["Points"] == 25); }, 5));
            }
        }
    }
}
