/*
 * Tests the career menu's Next Race button for a division that requires a specific car. LoadCareer
 * loads the CareerMenu scene, adds the price texts and the driver-row template the menu fills in,
 * and shows it. Buy buys and selects a model and saves it back. The test goes from owning the
 * wrong car, through selecting the right one, to starting a race and finally finishing the
 * division.
 */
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

        internal static void Buy(Vehicle.VehicleModel model)
        {
            var car = PlayerData.GetVehicleData(model);
            car.BuyAndSelect();
            // The changed vehicle data is saved back with SetVehicleData.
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
            // Region 1, division 2 asks for a Formula Renault Eurocup car; owning only the Dallara
            // gives a purchase message.
            LoadCareer().NextRace_Click();
            Assert.Equal("Please purchase vehicle from\nFormula Renault Eurocup.", LastMessage());
            Buy(Vehicle.VehicleModel.F1_Renault_2008);
            PlayerData.SelectVehicleModel(Vehicle.VehicleModel.F1_Dallara_2015);
            // Owning the right car while another is selected gives a select message, whose button
            // leads to the garage.
            LoadCareer().NextRace_Click();
            Assert.Equal("Please select vehicle from\nFormula Renault Eurocup.", LastMessage());
            Press();
            Assert.Equal("GarageMenu", Application.loadedLevelName);
            PlayerData.SelectVehicleModel(Vehicle.VehicleModel.F1_Renault_2008);
            // The drivers list has one child per division driver, plus one.
            Assert.Equal(TrackData.Script.GetDivision(1, 2).Drivers.Length + 1, LoadCareer().DriversList.transform.childCount);
            LoadCareer().NextRace_Click();
            Assert.Equal("BackstageMenu", Application.loadedLevelName);
            // Next Race now starts the division's first career race.
            Assert.Equal(new object[] { RaceSetupData.RaceType.CAREER, 1, 2, 0 }, new object[] { RaceSetUp.CurrentRace.Type, RaceSetUp.CurrentRace.Region, RaceSetUp.CurrentRace.Division, RaceSetUp.CurrentRace.Race });

            // Saving every race of the division makes Next Race report it finished; pressing the
            // button shows the region panel with that division's progress full.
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
