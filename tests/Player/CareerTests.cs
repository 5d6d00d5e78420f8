/*
 * Exercises the career side of PlayerData and the CareerMenu: the intro race and driver licence,
 * the order of licence checks, team naming and division purchase, points and progress across a
 * division's races, difficulty by division and track unlocking. Menu tests build the menu, answer
 * dialogs with Press and read LastMessage. Data tests call PlayerData directly and reach
 * non-public statics through CallStatic.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.Game;

namespace Tests.PlayerJobs
{
    public class CareerTests : PlayerTest
    {
        /// <summary>The career menu as its scene holds it, its Start run by a frame.</summary>
        static CareerMenu StartCareerMenu()
        {
            // The menu's Start looks up a price text for each division: three per region, where
            // the "NorthAmerica" region's texts use "America", plus two world championship prices.
            // These are created before the first frame runs Start.
            var menu = Build<CareerMenu>();
            foreach (var region in new[] { "NorthAmerica", "Europe", "Asia" })
                for (int i = 1; i <= 3; i++)
                    At(menu.RegionsPanel, string.Format("Regions/CareerRegions/{0}Region/Divisions/ButtonDivision{1}/{2}Division{1}Price", region, i, region.Replace("North", "")));
            foreach (var name in new[] { "Next", "World" })
                At(menu.RegionsPanel, "Regions/WorldRegions/Formula " + name + " Championship/Formula" + name + "Price");
            menu.gameObject.SetActive(true);
            Engine.Frame();
            return menu;
        }

        [Fact]
        public void CareerMenuSetsUpTheIntroRaceAndCreatesTheDriverLicence()
        {
            var menu = StartCareerMenu();

            var intro = RaceSetUp.CurrentRace;
            // The intro is the easy, 2-lap Long Beach race with exactly one player driver.
            Assert.Equal((RaceSetupData.RaceType.INTRO, RaceTrack.LONGBEACH_GRAND_PRIX, 2, RaceSetupData.RaceDifficulty.Easy, 1),
                (intro.Type, intro.Track, intro.NumberOfLaps, intro.Difficulty, intro.Drivers.Count(d => d.Player)));
            // Region 0, division index 2 holds Long Beach, and the intro's other drivers are
            // exactly that division's drivers.
            var longBeach = TrackData.Script.Regions[0].Divisions[2];
            Assert.Contains(RaceTrack.LONGBEACH_GRAND_PRIX, longBeach.Races);
            Assert.Equal(longBeach.Drivers.Select(d => d.Name).OrderBy(n => n), intro.Drivers.Where(d => !d.Player).Select(d => d.Name).OrderBy(n => n));
            Assert.True(PlayerData.IsTrackUnlocked(RaceTrack.LONGBEACH_GRAND_PRIX));

            Assert.True(menu.LicencePanel1.activeSelf);
            Assert.Equal(CountryData.Script.Countries.Length, menu.Nationality.options.Count);
            menu.FirstName.text = "ana";
            menu.LastName.text = "LOPEZ";
            // Option 1 is the country the licence later records as CANADA.
            menu.Nationality.value = 1;
            // 100 is out of range, so the first click must fail and leave the player unlicensed.
            menu.Number.text = "100";
            Engine.Frame();
            menu.CreateDriverLicence1_Click();
            Assert.Equal("Invalid number range.", LastMessage());
            Press("ButtonOk");
            Assert.False(PlayerData.IsLicenced);

            menu.Number.text = "7";
            menu.CreateDriverLicence1_Click();
            Assert.True(menu.LicencePanel2.activeSelf && menu.ButtonCreateLicence.activeSelf);
            menu.CreateLicence_Click();
            Assert.Equal("Driver license successfully created.", LastMessage());
            Assert.True(PlayerData.IsLicenced);
            // The licence stores upper-cased names, so "ana" becomes "ANA".
            Assert.Equal(("ANA", "LOPEZ", "CANADA", 7), (PlayerData.FirstName, PlayerData.LastName, PlayerData.Nationality, PlayerData.Number));

            Press("ButtonOk");
            Assert.Equal("You are about to start test race.", LastMessage());
            // Set before the last OK, which leads into the Long Beach scene.
            menu.FadeSpeed = 1;
            Press("ButtonOk");
            Until(() => Application.loadedLevelName == TrackData.Script.GetSceneName(RaceTrack.LONGBEACH_GRAND_PRIX));
            // Nothing may have thrown on the way.
            Assert.Empty(Exceptions);
        }

        [Fact]
        public void LicenceFieldsAreCheckedInOrder()
        {
            // Validate returns the message for the first failing field and "" when all pass. The
            // placeholder "Select nationality" counts as empty, and only numbers from 1 to 99 are
            // accepted.
            string V(string first = "ANA", string last = "LOPEZ", string nation = "CANADA", string number = "7") { return PlayerData.Validate(first, last, nation, number); }
            Assert.Equal(("Enter first name.", "Enter last name", "Select nationality", "Select nationality"), (V(first: ""), V(last: ""), V(nation: ""), V(nation: "Select nationality")));
            Assert.Equal(("Enter number", "Driver number must be a number.", "Invalid number range.", "Invalid number range."), (V(number: ""), V(number: "7a"), V(number: "0"), V(number: "100")));
            Assert.Equal(("", ""), (V(number: "1"), V(number: "99")));

            // A failed CreateDriver stores nothing: the player stays unlicensed and has no last
            // name.
            Assert.Equal("Enter first name.", PlayerData.CreateDriver("", "LOPEZ", "CANADA", "7", null));
            Assert.False(PlayerData.IsLicenced);
            Assert.Equal("", PlayerData.LastName);
        }

        [Fact]
        public void CareerMenuNamesTheTeamUnlocksStartingDivisionsAndSellsLockedOnes()
        {
            PlayerData.CreateDriver("ANA", "LOPEZ", "CANADA", "7", null);
            // With a licence and one race done, the menu opens on the team panel, not on the
            // intro.
            PlayerData.NumberOfRaces = 1;
            var menu = StartCareerMenu();
            Assert.True(menu.TeamPanel.activeSelf);
            Assert.Equal("CAREER>TEAM NAME", menu.Location.GetComponent<Text>().text);
            // Back from the team panel leads to the SoloMenu scene.
            menu.BackClicked();
            Assert.Equal("SoloMenu", Application.loadedLevelName);

            menu.TeamName.text = "";
            menu.CreateTeam_Click();
            Assert.Equal("Enter team name.", LastMessage());
            menu.TeamName.text = "LOPEZ RACING";
            menu.CreateTeam_Click();
            Assert.Equal("LOPEZ RACING", PlayerData.TeamName);
            Assert.Equal("Please select your starting region.", LastMessage());
            Assert.True(menu.RegionsPanel.activeSelf);
            // In each of the three regions only division index 2 starts unlocked; region 3, the
            // world championships, stays locked.
            for (int region = 0; region < 3; region++)
                Assert.Equal(new[] { false, false, true }, Enumerable.Range(0, 3).Select(d => PlayerData.IsDivisionUnlocked(region, d)));
            Assert.False(PlayerData.IsDivisionUnlocked(3, 0));
            Assert.Equal(("Free entrance", "15000 credits"), (menu.AmericaDivision3Text.GetComponent<Text>().text, menu.AmericaDivision2Text.GetComponent<Text>().text));

            // Credits go from 150000 to 135000 after the 15000-credit purchase.
            menu.ChooseRegionDivision_Click("America Division2");
            Assert.Equal("You need to pay 15000 credits to unlock this division.", LastMessage());
            Press("ButtonYes");
            Assert.Equal("You have unlocked\nIndy Lights", LastMessage());
            Assert.True(PlayerData.IsDivisionUnlocked(0, 1));
            Assert.Equal(135000UL, PlayerData.Credits);

            // Spending 100000 leaves 35000, too little for the world championship; the refused
            // purchase leaves the credits unchanged.
            PlayerData.CreditsTransaction(100000, false);
            menu.ChooseRegionDivision_Click("FormulaWorldChampionship Division1");
            Press("ButtonYes");
            Assert.Equal("You don`t have enough credits.", LastMessage());
            Assert.False(PlayerData.IsDivisionUnlocked(3, 0));
            Assert.Equal(35000UL, PlayerData.Credits);

            // The unlocked, free division sets region 0, division 2 and race 0, and starts the
            // career.
            menu.ChooseRegionDivision_Click("America Division3");
            Assert.Equal((0, 2, 0), (PlayerData.SelectedRegion, PlayerData.CurrentDivision, PlayerData.CurrentRace));
            Assert.True(PlayerData.IsCareerStarted);
            Assert.Equal("Please purchase your first vehicle.", LastMessage());
            Press("ButtonOk");
            Assert.Equal("VehicleDealerMenu", Application.loadedLevelName);
            Assert.Empty(Exceptions);
        }

        /// <summary>
        /// IsDivisionFinished is not public, so it is called by reflection.
        /// </summary>
        static bool Finished(int region, int division) { return CallStatic<bool>(typeof(PlayerData), "IsDivisionFinished", region, division); }

        /// <summary>Finishes the next career race with the player at playerPosition (0 = first), the others in standing order.</summary>
        static RaceSetupData RunRace(int playerPosition)
        {
            var race = PlayerData.GetNextCarrerRace();
            int next = 0;
            foreach (var driver in race.Drivers)
            {
                // Once next reaches the player's slot, it is skipped so no two drivers share a
                // position.
                if (next == playerPosition)
                    next++;
                driver.Position = driver.Player ? playerPosition : next++;
            }
            PlayerData.SaveRace(race);
            return race;
        }

        [Fact]
        public void CareerRacesGivePointsStandingsAndProgress()
        {
            PlayerData.CreateDriver("ANA", "LOPEZ", "CANADA", "7", null);
            // Unlocks and selects region 0, division 2 so that its career races are available.
            PlayerData.UnlockNextDivision(0, 3);
            PlayerData.SelectRegionAndDivision(0, 2);
            var division = TrackData.Script.GetDivision(0, 2);

            var first = PlayerData.GetNextCarrerRace();
            Assert.Equal((RaceSetupData.RaceType.CAREER, 0, 2, 0), (first.Type, first.Region, first.Division, first.Race));
            Assert.Equal(division.Races[0], first.Track);
            Assert.Equal(RaceSetupData.RaceDifficulty.Easy, first.Difficulty);
            // The player's name comes first, followed by the division's drivers in their listed
            // order.
            Assert.Equal(new[] { "ANA LOPEZ" }.Concat(division.Drivers.Select(d => d.Name)), first.Drivers.Select(d => d.Name));

            // Second place in the first of three races gives 1/3 progress; points run 25, 18, 15,
            // 12, 10, 6, with the division's first driver, who won, at the top.
            RunRace(1);
            Assert.Equal(1, PlayerData.CurrentRace);
            Assert.Equal(1f / 3, PlayerData.GetCareerProgress(0, 2), 4);
            var standings = PlayerData.GetCarrerStatus(0, 2).Racers;
            Assert.Equal(new[] { 25, 18, 15, 12, 10, 6 }, standings.Select(r => r.Points));
            Assert.Equal(division.Drivers[0].Name, standings[0].Racer.Name);
            Assert.True(standings[1].Racer.Player);

            var second = PlayerData.GetNextCarrerRace();
            Assert.Equal(division.Races[1], second.Track);
            // The next race lists drivers by standing, so the leader comes first.
            Assert.Equal(division.Drivers[0].Name, second.Drivers[0].Name);
            RunRace(0);
            Assert.False(Finished(0, 2));
            RunRace(0);
            Assert.True(Finished(0, 2));
            Assert.Null(PlayerData.GetNextCarrerRace());
            var final = PlayerData.GetCarrerStatus(0, 2).Racers;
            Assert.True(final[0].Racer.Player);
            // 18 + 25 + 25 = 68 points after finishing second, first and first.
            Assert.Equal(68, final[0].Points);

            // As the race results do: a division won unlocks the one above, a failed one starts over.
            PlayerData.UnlockNextDivision(0, 2);
            // Winning division 2 unlocks division 1; clearing division 2 resets its progress and
            // finished state but keeps it unlocked.
            Assert.True(PlayerData.IsDivisionUnlocked(0, 1));
            CallStatic<object>(typeof(PlayerData), "ClearDivisionProgress", 0, 2);
            Assert.True(PlayerData.IsDivisionUnlocked(0, 2));
            Assert.Equal(0f, PlayerData.GetCareerProgress(0, 2));
            Assert.False(Finished(0, 2));
        }

        [Fact]
        public void DivisionsSetDifficultyAndTracksUnlockOnce()
        {
            // With no division selected there is no next career race.
            Assert.Null(PlayerData.GetNextCarrerRace());
            PlayerData.SelectRegionAndDivision(1, 0);
            // Difficulty follows the division: index 0 is Hard, 1 is Medium, and, as the earlier
            // test showed, 2 is Easy.
            Assert.Equal(RaceSetupData.RaceDifficulty.Hard, PlayerData.GetNextCarrerRace().Difficulty);
            PlayerData.SelectRegionAndDivision(1, 1);
            Assert.Equal(RaceSetupData.RaceDifficulty.Medium, PlayerData.GetNextCarrerRace().Difficulty);
            Assert.Equal(TrackData.Script.GetDivision(1, 1).Races[0], PlayerData.GetNextCarrerRace().Track);

            Assert.False(PlayerData.IsTrackUnlocked(RaceTrack.MONACO_GRAND_PRIX));
            PlayerData.UnlockTrack(RaceTrack.MONACO_GRAND_PRIX);
            // A second unlock of the same track adds no duplicate; the list keeps unlock order.
            PlayerData.UnlockTrack(RaceTrack.MONACO_GRAND_PRIX);
            PlayerData.UnlockTrack(RaceTrack.SUZUKA_GRAND_PRIX);
            Assert.True(PlayerData.IsTrackUnlocked(RaceTrack.MONACO_GRAND_PRIX));
            Assert.Equal(new[] { RaceTrack.MONACO_GRAND_PRIX, RaceTrack.SUZUKA_GRAND_PRIX }, PlayerData.GetUnlockedTracks());
        }
    }
}
