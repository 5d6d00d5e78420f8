/*
 * Tests rules applied while driving: penalty time for leaving the track, the wrong-way message,
 * and the fast-lap ghost replay. Scene builds a one-position track with the HUD and the player's
 * bare car, registered through SetUp. OffTrack fakes a collision with a tagged surface and returns
 * the car's running penalty total. The ghost test instead lets RaceSetUp build a full fast-lap
 * scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Race
{
    public class TrackRulesTests : RaceTest
    {
        GameObject player;
        RaceData track;
        RaceHUD hud;

        void Scene(RaceSetupData.RaceType type)
        {
            RaceSetUp.CurrentRace.Type = type;
            // The one starting position is at (0,0,-10), behind the start line at z = 0.
            track = Track(3, 1);
            hud = Hud();
            RaceSetUp.CurrentRace.Drivers.Add(Racer("You", true));
            player = Car("Player", track.GetStartingPosition(0).position);
            SetUp(track, hud, player);
        }

        float OffTrack(string surface)
        {
            var ground = new GameObject(surface, typeof(BoxCollider));
            ground.tag = surface;
            // A new object for each call, tagged with the surface name, is sent as a collision
            // through SendMessage.
            player.SendMessage("OnCollisionEnter", new Collision { collider = ground.GetComponent<Collider>() });
            // PenaltyTime accumulates, so each call returns the total so far.
            return player.GetComponent<CheckpointTrigger>().PenaltyTime;
        }

        [Fact]
        public void LeavingTheTrackAddsPenaltyTimeWhenTheRaceHasPenalties()
        {
            Scene(RaceSetupData.RaceType.CAREER);
            // In a career race, Grass, Sand and Concrete each add 0.1, while Wall adds nothing
            // (0.3 stays 0.3).
            Assert.Equal(0.1f, OffTrack("Grass"), 4);
            Assert.Equal(0.2f, OffTrack("Sand"), 4);
            Assert.Equal(0.3f, OffTrack("Concrete"), 4);
            Assert.Equal(0.3f, OffTrack("Wall"), 4);

            // With the race's own Penalties off, no time is added.
            RaceSetUp.CurrentRace.Penalties = false;
            Assert.Equal(0.3f, OffTrack("Grass"), 4);

            // In multiplayer no time is added until Session.Penalties is set; after that Grass
            // adds 0.1 again.
            RaceSetUp.CurrentRace.Type = RaceSetupData.RaceType.MULTYPLAYER;
            Assert.Equal(0.3f, OffTrack("Grass"), 4);
            Session.Penalties = true;
            Assert.Equal(0.4f, OffTrack("Grass"), 4);

            RaceSetUp.CurrentRace.Type = RaceSetupData.RaceType.INTRO;
            // The intro race adds no penalty time here.
            Assert.Equal(0.4f, OffTrack("Grass"), 4);
        }

        [Fact]
        public void DrivingAwayFromTheNextCheckpointShowsWrongWay()
        {
            Scene(RaceSetupData.RaceType.SINGLE);
            var message = hud.Message.transform.FindChild("Text").GetComponent<Text>();
            // From z = -10, facing +z toward checkpoint 0 at z = 0 is the right way, so no message
            // shows.
            TimePasses();
            Assert.False(hud.Message.activeSelf);

            // Turned 170°, the car faces away from the next checkpoint.
            player.transform.eulerAngles = new Vector3(0, 170, 0);
            TimePasses();
            Assert.True(hud.Message.activeSelf);
            Assert.Equal("WRONG WAY", message.text);

            // After crossing 0 the next checkpoint is 1, at z = 100; from z = 250 a heading of 20°
            // points away from it (WRONG WAY), and 180° points back toward it (message cleared).
            Pass(player, track, 0);
            player.transform.position = new Vector3(0, 0, 250);
            player.transform.eulerAngles = new Vector3(0, 20, 0);
            TimePasses();
            Assert.True(hud.Message.activeSelf);
            player.transform.eulerAngles = new Vector3(0, 180, 0);
            TimePasses();
            Assert.False(hud.Message.activeSelf);

            // After EndRace the message shows the finish text and no wrong-way check replaces it.
            GamePlay.Script.EndRace();
            player.transform.eulerAngles = Vector3.zero;
            TimePasses();
            Assert.StartsWith("YOU FINISHED", message.text);
        }

        [Fact]
        public void AFastLapReplaysTheRecordedLapOnTheGhostInOrder()
        {
            RaceSetUp.CurrentRace.Type = RaceSetupData.RaceType.FASTLAP;
            track = Track(3, 1);
            RaceScene();
            RaceSetUp.CurrentRace.Drivers.Add(new RaceSetupData.RacerData(new VehicleSerializableData(Vehicle.VehicleModel.F1_Ferrari_2015), true, "You"));
            Put<RaceSetUp>("RaceSetUp");
            Assert.True(Engine.RunUntil(() => RaceSetUp.IsSetUp, 5));
            Frames(2);
            player = RaceSetUp.Vehicles[0];
            var ghost = GameObject.Find("Ghost");
            var start = track.GetStartingPosition(0).position;
            // Before the lap the ghost waits at the start position.
            Assert.Equal(start, ghost.transform.position);
            GamePlay.StartRace();
            while (!GamePlay.StartedRace) TimePasses();

            var recorded = new List<float>();
            // The player moves 1 m per frame from z = 1 to 40 and crosses checkpoint 0 at step 10;
            // crossing 1, 2, 0 afterwards completes the lap, during which the ghost stays at the
            // start.
            for (int step = 1; step <= 40; step++)
            {
                player.transform.position = new Vector3(0, 0, step);
                Engine.Frame();
                recorded.Add(step);
                if (step == 10) Pass(player, track, 0);
            }
            foreach (var cp in new[] { 1, 2, 0 }) Pass(player, track, cp);
            Assert.Equal(start, ghost.transform.position);

            var replayed = new List<float>();
            // With the player moved away, twenty frames replay the lap, and each new ghost z is
            // recorded when it changes.
            player.transform.position = new Vector3(0, 0, 500);
            for (int i = 0; i < 20; i++)
            {
                Engine.Frame();
                if (ghost.transform.position.z != (replayed.Count == 0 ? start.z : replayed[replayed.Count - 1]))
                    replayed.Add(ghost.transform.position.z);
            }
            // The replay needs at least five distinct positions, none repeated; FindAll keeps the
            // recorded values in order, so equality means the ghost replayed them in the order
            // they were driven, starting within the first two steps.
            Assert.True(replayed.Count >= 5);
            Assert.Equal(replayed.Count, new HashSet<float>(replayed).Count);
            Assert.Equal(replayed, recorded.FindAll(replayed.Contains));
            Assert.True(replayed[0] <= 2);
        }
    }
}
