/*
 * Sets up a fresh race before each test and, on disposal, fails the test if game code logged any
 * exception. The constructor clears the session and starts a single two-lap race with no vehicles.
 * The builder helpers then make a scene in the order the game expects: Track for checkpoints and
 * grid, Hud or RaceScene for the canvas, GamePlay, camera and controls, Car and Racer for the
 * participants, and SetUp to register them as RaceSetUp would. Pass and TimePasses stand in for
 * the engine's trigger events and for the delays coroutines wait on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Tests.PlayerJobs;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Race
{
    /// <summary>PlayerTest plus the race statics; a test fails if game code logged an exception. Helpers build a race scene.</summary>
    public abstract class RaceTest : PlayerTest, IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test starts with penalties off, a new
        /// race, an empty vehicle list and IsSetUp false; tests that need penalties turn them on
        /// themselves.
        /// </summary>
        protected RaceTest()
        {
            Session.ResetState();
            Session.Penalties = false;
            GamePlay.NewRace();
            RaceSetUp.CurrentRace = new RaceSetupData { Type = RaceSetupData.RaceType.SINGLE, NumberOfLaps = 2 };
            RaceSetUp.Vehicles = new List<GameObject>();
            RaceSetUp.IsSetUp = false;
        }

        /// <summary>
        /// Hides the base Dispose; because RaceTest lists IDisposable again, the interface call
        /// made by xUnit lands here.
        /// </summary>
        public new void Dispose()
        {
            // The exceptions are read first and asserted last, so the session reset and the base
            // cleanup still run when the test fails; the failure message lists them one per line.
            var exceptions = Game.Exceptions.ToArray();
            Session.ResetState();
            base.Dispose();
            Assert.True(exceptions.Length == 0, string.Join("\n", exceptions));
        }

        /// <summary>A component on a new object, its fields filled before Awake.</summary>
        protected static T Put<T>(string name, Action<T> fill = null, Transform parent = null) where T : Component
        {
            var go = new GameObject(name);
            // The object stays inactive while the component is added and filled, so Awake sees the
            // filled fields only when SetActive(true) runs.
            go.SetActive(false);
            // With worldPositionStays false the new object keeps its local transform under the
            // parent.
            if (parent != null) go.transform.SetParent(parent, false);
            var c = go.AddComponent<T>();
            fill?.Invoke(c);
            go.SetActive(true);
            return c;
        }

        /// <summary>Checkpoints 100 m apart along z (the first is the start line), starting positions behind it.</summary>
        protected static RaceData Track(int checkpoints, int positions)
        {
            var track = Put<RaceData>("Track");
            var cps = Game.At(track.gameObject, "Checkpoints");
            // With checkpoints = 3 the checkpoints sit at z = 0, 100 and 200 and are tagged
            // "Checkpoint a", "Checkpoint b" and "Checkpoint c".
            for (int i = 0; i < checkpoints; i++)
            {
                var cp = Game.At(cps, "Checkpoint" + i, typeof(BoxCollider));
                cp.tag = "Checkpoint " + (char)('a' + i);
                cp.transform.position = new Vector3(0, 0, 100 * i);
            }
            var pos = Game.At(track.gameObject, "Positions");
            for (int i = 0; i < positions; i++)
                Game.At(pos, "Position" + i).transform.position = new Vector3(i % 2 * 5, 0, -10 - 5 * i);
            // Called last, once both the Checkpoints and Positions children exist.
            track.Initialize(RaceTrack.LONGBEACH_GRAND_PRIX);
            return track;
        }

        /// <summary>The "RaceCanvas" with its HUD (panels hidden, lights off), and GamePlay.</summary>
        protected static RaceHUD Hud()
        {
            var hud = Game.Build<RaceHUD>();
            hud.name = "RaceCanvas";
            hud.PlayerVehicle = null;
            // All six semaphore lights start black, meaning off.
            for (int i = 0; i < 6; i++) Game.At(hud.Semaphore.gameObject, "Light" + i).GetComponent<Image>().color = Color.black;
            // Makes sure the message and achievement children that the HUD looks up by path exist
            // under the canvas.
            foreach (var path in new[] { "Message/Text", "AchivementsPanel/Text", "AchivementsPanel/Image", "AchivementsPanel/Frame", "AchivementsPanel/ButtonShare", "AchivementsPanel/ButtonTakePicture" })
                Game.At(hud.gameObject, path);
            Game.At(hud.gameObject, "FadePanel");
            hud.AchivementsPanel.SetActive(false);
            hud.StatisticPanel.SetActive(false);
            hud.gameObject.SetActive(true);
            Put<GamePlay>("GamePlay");
            return hud;
        }

        /// <summary>HUD, camera rig and controls, as RaceSetUp finds them.</summary>
        protected static RaceHUD RaceScene()
        {
            var hud = Hud();
            // The Camera is added in the fill, so it is already there when CameraControl's Awake
            // runs.
            var view = Put<CameraControl>("Main Camera", c => c.gameObject.AddComponent<Camera>());
            view.gameObject.AddComponent<ThirdPersonCamera>();
            // The controls get a mobile input and the main camera as their third-person camera
            // before they wake.
            Put<GameControls>("GameControls", g => { g.mobile = new GameObject("Input").AddComponent<MobileInput>(); g.ThirdPerson = view.GetComponent<Camera>(); });
            return hud;
        }

        /// <summary>What RaceSetUp leaves once the cars are on the grid.</summary>
        protected static void SetUp(RaceData track, RaceHUD hud, params GameObject[] cars)
        {
            // Drivers come from RaceSetUp.CurrentRace, so callers add racers there first; cars are
            // matched to drivers by index.
            var drivers = RaceSetUp.CurrentRace.Drivers;
            RaceSetUp.Vehicles.AddRange(cars);
            LapCounter.Initalize(cars, drivers.ToArray(), track.Checkpoints);
            // The HUD is tied to a car only when a hud is given and some driver has Player set;
            // otherwise FindIndex returns -1 and the HUD is left alone.
            int player = drivers.FindIndex(d => d.Player);
            if (hud != null && player >= 0)
            {
                hud.PlayerVehicle = cars[player].GetComponent<VehicleParent>();
                hud.PlayerRacerData = drivers[player];
            }
            RaceSetUp.IsSetUp = true;
            // Two frames run with IsSetUp true before the test goes on.
            Frames(2);
        }


        protected static GameObject Car(string name, Vector3 position)
        {
            // A bare car with only the components that lap counting and penalties use; it has no
            // model and no rigidbody.
            var car = new GameObject(name, typeof(VehicleParent), typeof(CheckpointTrigger));
            car.transform.position = position;
            return car;
        }

        protected static RaceSetupData.RacerData Racer(string name, bool player = false)
        {
            return new RaceSetupData.RacerData(new VehicleSerializableData(Vehicle.VehicleModel.F1_Dallara_2015), player, name);
        }

        /// <summary>What the engine does when a car drives into a checkpoint's trigger.</summary>
        protected static void Pass(GameObject car, RaceData track, int checkpoint)
        {
            // SendMessage calls OnTriggerEnter, with the checkpoint's collider, on every component
            // of the car that has one.
            car.SendMessage("OnTriggerEnter", track.Checkpoints[checkpoint].GetComponent<Collider>());
        }

        /// <summary>The time every coroutine waits for passes; one frame.</summary>
        protected static void TimePasses()
        {
            // Reads the private static list of running coroutines by reflection and sets each
            // one's resumeAt to 0, so any coroutine waiting on a delay resumes in the frame that
            // follows.
            var running = (IList)Type.GetType("UnityEngine.Coroutines, UnityEngine").GetField("running", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            foreach (var c in running)
                c.GetType().GetField("resumeAt", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(c, 0d);
            Engine.Frame();
        }

        protected static void Frames(int n)
        {
            // A 1 ms sleep after each frame lets wall-clock time move on between frames.
            for (int i = 0; i < n; i++) { Engine.Frame(); System.Threading.Thread.Sleep(1); }
        }
    }
}
