/*
 * Tests what happens when a race ends and the player presses Next: credits paid, races counted,
 * tracks and divisions unlocked, medals, the achievement or message shown, and the level loaded
 * next. Each test builds a three-checkpoint track with six grid positions and the HUD, selects a
 * car and fills RaceSetUp.CurrentRace. RaceAndNext then plays the finish, with a chosen number of
 * opponents crossing the line before the player.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Tests.PlayerJobs;
using Xunit;

namespace Tests.Race
{
    public class ResultsTests : RaceTest
    {
        RaceData track;
        RaceHUD hud;

        public ResultsTests()
        {
            track = Track(3, 6);
            hud = Hud();
            // The selected model is not the Dallara, so the later check that the Dallara is
            // selected shows the division win changed the car.
            PlayerData.SelectVehicleModel(Vehicle.VehicleModel.F1_Pro_Mazdra_Car_2015);
        }

        /// <summary>The race in RaceSetUp.CurrentRace run to its end: some opponents cross the line before the player, then "Next".</summary>
        void RaceAndNext(int opponentsAhead)
        {
            var race = RaceSetUp.CurrentRace;
            // One lap on three checkpoints: crossing 0, 1, 2 and then 0 again completes it.
            race.NumberOfLaps = 1;
            // Bare objects named after their drivers; the player's car is named "Player" so the
            // loop below can leave it out.
            var cars = race.Drivers.Select(d => new GameObject(d.Player ? "Player" : d.Name)).ToArray();
            LapCounter.Initalize(cars, race.Drivers.ToArray(), track.Checkpoints);
            hud.PlayerRacerData = race.Drivers.Single(d => d.Player);
            foreach (var car in cars.Where(c => c.name != "Player").Take(opponentsAhead))
                foreach (var cp in new[] { 0, 1, 2, 0 }) LapCounter.CheckpointReached(car, track.Checkpoints[cp]);
            LapCounter.SimulateFinish(opponentsAhead);
            hud.Next_Click();
            // The cars are destroyed so that the next call in a loop starts with new ones.
            foreach (var car in cars) Object.Destroy(car);
        }

        /// <summary>
        /// Text of the achievement panel's "Text" child, which Hud creates.
        /// </summary>
        string Achievement { get { return hud.AchivementsPanel.transform.FindChild("Text").GetComponent<Text>().text; } }

        [Fact]
        public void CareerRacesPayByStandingUnlockTracksAndAWonDivisionGivesMedalAndNextDivision()
        {
            PlayerData.UnlockDivision(0, 2);
            PlayerData.SelectRegionAndDivision(0, 2);

            RaceSetUp.CurrentRace = PlayerData.GetNextCarrerRace();
            RaceAndNext(0);
            // The player wins, with no opponent ahead, and credits go from the starting 150000 to
            // 151500.
            Assert.Equal(151500UL, PlayerData.Credits);
            Assert.True(PlayerData.IsTrackUnlocked(RaceTrack.LONGBEACH_GRAND_PRIX));
            Assert.Equal("Congratulations! You have unlocked Long Beach race track!", Achievement);
            Assert.Equal(1, PlayerData.CurrentRace);
            Assert.True(hud.AchivementsPanel.activeSelf);
            Assert.False(hud.RaceStatsPanel.activeSelf);
            Assert.Equal(25, PlayerData.GetCarrerStatus(0, 2).Racers[0].Points);

            // Races 1 and 2 finish the division; winning all three gives a gold medal, unlocks
            // division 1 and moves the career there at race 0.
            for (int race = 1; race < 3; race++)
            {
                RaceSetUp.CurrentRace = PlayerData.GetNextCarrerRace();
                RaceAndNext(0);
            }
            // 3000 more than after the first win.
            Assert.Equal(154500UL, PlayerData.Credits);
            Assert.Equal(1, PlayerData.NumberOfGoldMedals);
            Assert.True(PlayerData.IsDivisionUnlocked(0, 1));
            Assert.Equal(1, PlayerData.CurrentDivision);
            Assert.Equal(0, PlayerData.CurrentRace);
            Assert.Equal(Vehicle.VehicleModel.F1_Dallara_2015, PlayerData.SelectedVehicle.Model);
            Assert.StartsWith("Congratulations! You have unlocked Indy Lights\nand won ", Achievement);
            Assert.Equal(0, PlayerData.NumberOfRaces);
        }

        [Fact]
        public void ADivisionFinishedBelowItsWinningPlacesIsClearedToRaceAgain()
        {
            PlayerData.UnlockDivision(0, 2);
            PlayerData.SelectRegionAndDivision(0, 2);
            for (int race = 0; race < 3; race++)
            {
                RaceSetUp.CurrentRace = PlayerData.GetNextCarrerRace();
                // Three opponents finish first every time, so the player is fourth, outside the
                // top 3 this division asks for.
                RaceAndNext(3);
            }

            // Each fourth place pays 375: 150000 + 3 × 375 = 151125.
            Assert.Equal(150000UL + 3 * 375UL, PlayerData.Credits);
            Assert.Equal(0, PlayerData.NumberOfGoldMedals + PlayerData.NumberOfSilverMedals + PlayerData.NumberOfBronzeMedals);
            Assert.Equal(0f, PlayerData.GetCareerProgress(0, 2));
            Assert.True(PlayerData.IsDivisionUnlocked(0, 2));
            Assert.False(PlayerData.IsDivisionUnlocked(0, 1));
            Assert.Equal(2, PlayerData.CurrentDivision);
            Assert.Equal(0, PlayerData.CurrentRace);
            // No achievement text is shown; the failure is reported in a dialog message instead.
            Assert.False(hud.AchivementsPanel.transform.FindChild("Text").gameObject.activeSelf);
            Assert.Equal("You failed to win Pro Mazda Championship.\nPlease try again and finish as top 3 driver.", Game.LastMessage());
        }

        [Fact]
        public void ASingleRacePaysAndCountsARaceThenTheMenuFollows()
        {
            RaceSetUp.CurrentRace.Track = RaceTrack.LONGBEACH_GRAND_PRIX;
            // The player's own racer data and one bot.
            RaceSetUp.CurrentRace.Drivers.AddRange(new[] { PlayerData.GetRacerStatisticData(), Racer("Bot") });
            // The bot finishes first and the player second, which pays 15 in a single race
            // (150015).
            RaceAndNext(1);

            Assert.Equal(150015UL, PlayerData.Credits);
            Assert.Equal(1, PlayerData.NumberOfRaces);
            // A single race does not unlock its track.
            Assert.False(PlayerData.IsTrackUnlocked(RaceTrack.LONGBEACH_GRAND_PRIX));
            Assert.False(hud.AchivementsPanel.transform.FindChild("ButtonShare").gameObject.activeSelf);
            Assert.True(hud.AchivementsPanel.activeSelf);

            // Finish loads the level that GetLevelAfterRace gives for SINGLE; the checks after it
            // pin down the levels for the other race types.
            hud.Finish_Click();
            Assert.Equal("BackStageMenu", Application.loadedLevelName);
            Assert.Equal("CareerMenu", RaceSetupData.GetLevelAfterRace(RaceSetupData.RaceType.INTRO));
            Assert.Equal("CareerMenu", RaceSetupData.GetLevelAfterRace(RaceSetupData.RaceType.CAREER));
            Assert.Equal("BackStageMenu", RaceSetupData.GetLevelAfterRace(RaceSetupData.RaceType.FASTLAP));
            Assert.Equal("HomeMenu", RaceSetupData.GetLevelAfterRace(RaceSetupData.RaceType.BENCHMARK));
        }

        [Fact]
        public void TheIntroRaceIsSavedAndTheCareerMenuFollows()
        {
            RaceSetUp.CurrentRace.Type = RaceSetupData.RaceType.INTRO;
            RaceSetUp.CurrentRace.Track = RaceTrack.LONGBEACH_GRAND_PRIX;
            RaceSetUp.CurrentRace.Drivers.AddRange(new[] { PlayerData.GetRacerStatisticData(), Racer("Bot") });
            // The player wins the intro; the extra frame lets the level load go through.
            RaceAndNext(0);
            Engine.Frame();

            Assert.Equal("CareerMenu", Application.loadedLevelName);
            Assert.True(PlayerData.FinishedIntroRace());
        }
    }
}
