/*
 * Tests RaceSetUp from loading to results and how RaceSetupData picks opponents. The first test
 * builds a full scene (HUD with a results table, camera, controls, a two-position track and an
 * intro FinishCamera). RaceSetUp then spawns the player's customised car and one AI car, and the
 * test checks grid placement, paint, wings, tyre marks, the intro, the start, a two-lap run and
 * the results table. The second test checks how setting NumberOfOpponents fills, trims or leaves
 * the driver list for single and multiplayer races.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Tests.PlayerJobs;
using Xunit;

namespace Tests.Race
{
    public class SetUpTests : RaceTest
    {
        [Fact]
        public void ARaceIsSetUpOnTheStartingPositionsRunAfterTheIntroAndShowsItsResults()
        {
            var hud = RaceScene();
            var view = Object.FindObjectOfType<CameraControl>();
            var controls = GameControls.Script;
            var results = hud.ResultsList.transform;
            // Child 0 of the results list is the header and children 1 to 3 are rows of seven text
            // cells; GetChild(1..3) reads them later.
            Game.At(hud.ResultsList, "Header");
            for (int row = 1; row <= 3; row++)
                foreach (var cell in new[] { "Position", "Driver", "Best", "Time", "Team", "Points", "Flag" })
                    Game.At(hud.ResultsList, "Row" + row + "/" + cell + "/Text");
            // Only two starting positions; the test then expects two vehicles, the player and the
            // first opponent, although NumberOfOpponents is 3.
            var track = Track(3, 2);
            // The FinishCamera sits under the track with a 60-second "Intro" clip; its Camera is
            // added after the object is active.
            Put<FinishCamera>("FinishCamera", f => f.gameObject.AddComponent<Animation>().clip = new AnimationClip { name = "Intro", length = 60 }, track.transform).gameObject.AddComponent<Camera>();
            var race = RaceSetUp.CurrentRace;
            race.Track = RaceTrack.LONGBEACH_GRAND_PRIX;
            // A custom red body and a raised front-wing level on the player's car, both checked on
            // the spawned car below.
            var car = new VehicleSerializableData(Vehicle.VehicleModel.F1_Red_Bull_2015) { MaterialBody = "Custom", ColorBody = Color.red };
            car.ChangeFrontWingsLevel(true);
            race.Drivers.Add(new RaceSetupData.RacerData(car, true, "You"));
            race.NumberOfOpponents = 3;
            // AI opponents all use the Dallara model.
            Put<RaceSetUp>("RaceSetUp", r => r.AIVehicles = new[] { Vehicle.VehicleModel.F1_Dallara_2015 });

            // One frame starts RaceSetUp, which shows the loading mask; TimePasses then skips its
            // delays, up to 20 times, until IsSetUp is true.
            Engine.Frame();
            Assert.True(hud.LoadingMask.activeSelf);
            for (int i = 0; i < 20 && !RaceSetUp.IsSetUp; i++) TimePasses();

            Assert.True(RaceSetUp.IsSetUp);
            Assert.False(hud.LoadingMask.activeSelf);
            Assert.True(hud.GUIControls.activeSelf && !hud.BrakePanel.activeSelf);
            Assert.Equal(new[] { "Player", race.Drivers[1].Name }, RaceSetUp.Vehicles.Select(v => v.name));
            for (int i = 0; i < 2; i++)
                Assert.Equal(track.GetStartingPosition(i).position, RaceSetUp.Vehicles[i].transform.position);
            var player = RaceSetUp.Vehicles[0];
            Assert.Equal("AI Parent", RaceSetUp.Vehicles[1].transform.parent.name);
            Assert.Same(race.Drivers[0], hud.PlayerRacerData);
            Assert.Same(player.GetComponent<VehicleParent>(), hud.PlayerVehicle);
            Assert.Same(player.transform, view.target);
            Assert.Same(player, controls.PlayerVehicle);
            Assert.Equal(0.06f, player.GetComponentInChildren<SteeringControl>().steerRate, 4);
            Assert.Equal(Color.red, Paint(player, "Chasis/Body/BodyMesh").color);
            // With the raised wing level, only the second of the three front wings is active.
            Assert.Equal(new[] { false, true, false }, Enumerable.Range(1, 3).Select(i => player.transform.Find("Chasis/WingsFront/WingFront" + i).gameObject.activeSelf));
            // The AI car's materials are named from its driver's MaterialBody, with a "0" suffix
            // on the wings; "(Clone)" is removed from instanced names.
            var colour = race.Drivers[1].Vehicle.MaterialBody;
            Assert.Equal(new[] { "Body" + colour, "WingFront" + colour + "0", "WingBack" + colour + "0" },
                new[] { "Chasis/Body/BodyMesh", "Chasis/WingsFront/WingFront1", "Chasis/WingsBack/WingBack1" }.Select(p => Paint(RaceSetUp.Vehicles[1], p).name.Replace("(Clone)", "")));
            Frames(3);
            // Three frames later the four tyre-mark components report slip thresholds of 4, 4, 2
            // and 2.
            Assert.Equal(new[] { 4f, 4f, 2f, 2f }, player.GetComponentsInChildren<TireMarkCreate>().Select(t => t.slipThreshold));

            var intro = Object.FindObjectOfType<FinishCamera>();
            Assert.True(intro.IsPlaying);
            // While the intro plays, neither driving camera is active.
            Assert.False(controls.FirstPerson.gameObject.activeSelf || controls.ThirdPerson.gameObject.activeSelf);
            hud.StartRace_Click();
            Frames(2);
            Assert.False(intro.gameObject.activeSelf);
            Assert.True(controls.FirstPerson.gameObject.activeSelf);
            while (!GamePlay.StartedRace) TimePasses();
            Frames(2);
            Assert.True(RaceSetUp.Vehicles[1].GetComponent<NavMeshAgent>().enabled);
            Assert.Equal("POS: 1/2", hud.CurrentPosition.text);
            Assert.Equal("0/2", hud.LapText.text);

            // Crossing 0 starts the first lap; 1, 2, 0 twice completes both laps.
            foreach (var cp in new[] { 0, 1, 2, 0, 1, 2, 0 }) Pass(player, track, cp);
            Frames(2);
            Assert.Equal("YOU FINISHED ON 1 PLACE", hud.Message.transform.FindChild("Text").GetComponent<Text>().text);
            // Waits, with a limit of 5, for the statistics panel to appear.
            Assert.True(Engine.RunUntil(() => hud.StatisticPanel.activeSelf, 5));
            Assert.True(intro.gameObject.activeSelf);
            Assert.False(controls.mobile.enabled);
            Assert.Equal(1f, controls.mobile.ebrake);
            var rows = Enumerable.Range(1, 3).Select(i => results.GetChild(i)).ToArray();
            Assert.Equal("YOU", rows[0].FindChild("Driver").FindChild("Text").GetComponent<Text>().text);
            // Only the first results row, showing the player as "YOU", is visible.
            Assert.False(rows[1].gameObject.activeSelf || rows[2].gameObject.activeSelf);
        }

        /// <summary>
        /// The shared material, so its name is that of the asset or clone the renderer uses.
        /// </summary>
        static Material Paint(GameObject car, string path)
        {
            return car.transform.Find(path).GetComponent<MeshRenderer>().sharedMaterial;
        }

        [Fact]
        public void SingleRacesGetRandomOpponentsInARandomGridOrder()
        {
            var race = RaceSetUp.CurrentRace;
            race.Drivers.Add(Racer("You", true));
            race.NumberOfOpponents = 8;
            var names = TrackData.Script.Regions.SelectMany(r => r.Divisions).SelectMany(d => d.Drivers).Select(d => d.Name).ToList();
            // Asking for 8 opponents adds 7 non-player drivers, all named from the TrackData
            // divisions; the count includes the player.
            Assert.Equal(7, race.Drivers.Count(d => !d.Player && names.Contains(d.Name)));
            race.NumberOfOpponents = 3;
            // Lowering the count trims the list to three drivers, still with exactly one player.
            Assert.Equal(3, race.Drivers.Count);
            Assert.Single(race.Drivers, d => d.Player);
            // Distinct evaluates the twenty shuffles; the player's grid index must change at least
            // once, and no driver may appear twice.
            var grids = Enumerable.Range(0, 20).Select(_ => { race.RandomiseDriversPosition(); return race.Drivers.FindIndex(d => d.Player); });
            Assert.True(grids.Distinct().Count() > 1);
            Assert.Equal(3, race.Drivers.Distinct().Count());

            // In multiplayer, setting the count leaves the drivers as they are.
            race.Type = RaceSetupData.RaceType.MULTYPLAYER;
            race.NumberOfOpponents = 6;
            Assert.Equal(3, race.Drivers.Count);
        }
    }
}
