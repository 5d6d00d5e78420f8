using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.Game;

namespace Tests.Screens
{
    public class CareerTests : ScreenTest
    {
        static CareerMenu LoadCareer()
        {
            var career = Load<CareerMenu>("CareerMenu");
            var regions = career.RegionsPanel;
            At(regions, "Regions/WorldRegions/Formula Next Championship/FormulaNextPrice", typeof(Text));
            At(regions, "Regions/WorldRegions/Formula World Championship/FormulaWorldPrice", typeof(Text));
            foreach (var region in new[] { "NorthAmerica/America", "Europe/Europe", "Asia/Asia" })
                for (int i = 1; i <= 3; i++)
                    At(regions, string.Format("Regions/CareerRegions/{0}Region/Divisions/ButtonDivision{2}/{1}Division{2}Price", region.Split('/')[0], region.Split('/')[1], i), typeof(Text));
            foreach (var column in new[] { "Id/Text", "Player/Text", "Team/Text", "Score/Text" })
                At(career.DriverItem, column, typeof(Text));
            At(career.DriverItem, "Flag/Image", typeof(Image));
            career.DriverItem.SetActive(false);
            career.FadeSpeed = 1;
            return Show(career);
        }

        [Fact]
        public void LicenceIntroRaceTeamAndRegionChoiceWithPrices()
        {
            StartGame();
            var career = LoadCareer();
            Assert.True(career.LicencePanel1.activeSelf);
            Assert.Equal(RaceTrack.LONGBEACH_GRAND_PRIX, RaceSetUp.CurrentRace.Track);

            career.CreateDriverLicence1_Click();
            Assert.Equal("Enter first name.", LastMessage());
            career.FirstName.text = "ann";
            career.LastName.text = "lee";
            career.Nationality.value = 3;
            career.Number.text = "7";
            Engine.Frame();
            career.CreateDriverLicence1_Click();
            Assert.True(career.LicencePanel2.activeSelf && career.ButtonCreateLicence.activeSelf);
            career.CreateLicence_Click();
            Assert.Equal("Driver license successfully created.", LastMessage());
            Assert.Equal("ANN", PlayerData.FirstName);
            Press();
            Assert.Equal("You are about to start test race.", LastMessage());
            Press();
            Until(() => Application.loadedLevelName == TrackData.Script.GetSceneName(RaceTrack.LONGBEACH_GRAND_PRIX));

            PlayerData.NumberOfRaces = 1;
            career = LoadCareer();
            Assert.True(career.TeamPanel.activeSelf);
            Assert.Equal("CAREER>TEAM NAME", Text(career.Location));
            career.CreateTeam_Click();
            Assert.Equal("Enter team name.", LastMessage());
            career.TeamName.text = "Red";
            career.CreateTeam_Click();
            Assert.Equal("Please select your starting region.", LastMessage());
            Assert.True(career.RegionsPanel.activeSelf);
            var price = TrackData.Script.Regions[0].Divisions[0].UnlockPrice;
            Assert.Equal(price + " credits", Text(career.AmericaDivision1Text));
            Assert.Equal("Free entrance", Text(career.AmericaDivision3Text));

            var credits = PlayerData.Credits;
            career.ChooseRegionDivision_Click("America Division1");
            Assert.Equal("You need to pay " + price + " credits to unlock this division.", LastMessage());
            Press("ButtonYes");
            Assert.Equal("You have unlocked\n" + TrackData.Script.Regions[0].Divisions[0].Name, LastMessage());
            Assert.Equal(credits - (ulong)price, PlayerData.Credits);
            Assert.True(PlayerData.IsDivisionUnlocked(0, 0));

            career.ChooseRegionDivision_Click("Europe Division3");
            Assert.Equal("Please purchase your first vehicle.", LastMessage());
            Assert.Equal(new[] { 1, 2 }, new[] { PlayerData.SelectedRegion, PlayerData.CurrentDivision });
            Press();
            Assert.Equal("VehicleDealerMenu", Application.loadedLevelName);
            Assert.Empty(Exceptions);
        }

        internal static void Buy(Vehicle.VehicleModel model)
        {
            var car = PlayerData.GetVehicleData(model);
            car.BuyAndSelect();
            PlayerData.SetVehicleData(car);
        }

        [Fact]
        public void NextRaceNeedsACarOfTheDivisionAndEndsWithTheChampionship()
        {
            StartGame();
            PlayerData.CreateDriver("ANN", "LEE", "Canada", "7", null);
            PlayerData.NumberOfRaces = 1;
            PlayerData.TeamName = "Red";
            PlayerData.UnlockDivision(1, 2);
            PlayerData.SelectRegionAndDivision(1, 2);
            Buy(Vehicle.VehicleModel.F1_Dallara_2015);
            LoadCareer().NextRace_Click();
            Assert.Equal("Please purchase vehicle from\nFormula Renault Eurocup.", LastMessage());
            Buy(Vehicle.VehicleModel.F1_Renault_2008);
            PlayerData.SelectVehicleModel(Vehicle.VehicleModel.F1_Dallara_2015);
            LoadCareer().NextRace_Click();
            Assert.Equal("Please select vehicle from\nFormula Renault Eurocup.", LastMessage());
            Press();
            Assert.Equal("GarageMenu", Application.loadedLevelName);
            PlayerData.SelectVehicleModel(Vehicle.VehicleModel.F1_Renault_2008);
            Assert.Equal(TrackData.Script.GetDivision(1, 2).Drivers.Length + 1, LoadCareer().DriversList.transform.childCount);
            LoadCareer().NextRace_Click();
            Assert.Equal("BackstageMenu", Application.loadedLevelName);
            Assert.Equal(new object[] { RaceSetupData.RaceType.CAREER, 1, 2, 0 }, new object[] { RaceSetUp.CurrentRace.Type, RaceSetUp.CurrentRace.Region, RaceSetUp.CurrentRace.Division, RaceSetUp.CurrentRace.Race });

            for (int race = 0; race < TrackData.Script.GetDivision(1, 2).Races.Length; race++)
                PlayerData.SaveRace(PlayerData.GetNextCarrerRace());
            var last = LoadCareer();
            last.NextRace_Click();
            Assert.Equal("You have finished Formula Renault Eurocup, plese select next division.", LastMessage());
            Press();
            Assert.True(last.RegionsPanel.activeSelf);
            Assert.Equal(1f, last.EuropeDivision3Progress.GetComponent<Image>().fillAmount);
            Assert.Empty(Exceptions);
        }
    }
}
