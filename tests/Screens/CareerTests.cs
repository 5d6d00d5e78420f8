using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Screens
{
    public class CareerTests : ScreenTest
    {
        static readonly string[] Regions = { "NorthAmericaRegion/Divisions/ButtonDivision{0}/AmericaDivision{0}Price", "EuropeRegion/Divisions/ButtonDivision{0}/EuropeDivision{0}Price", "AsiaRegion/Divisions/ButtonDivision{0}/AsiaDivision{0}Price" };

        CareerMenu LoadCareer()
        {
            Application.LoadLevel("CareerMenu");
            var canvas = MenuCanvas();
            var career = Screen<CareerMenu>(canvas, "Career");
            var regions = career.RegionsPanel;
            Child(regions, "Regions/WorldRegions/Formula Next Championship/FormulaNextPrice", typeof(Text)).GetComponent<Text>().text = "50000 credits";
            Child(regions, "Regions/WorldRegions/Formula World Championship/FormulaWorldPrice", typeof(Text));
            foreach (var path in Regions)
                for (int i = 1; i <= 3; i++)
                    Child(regions, "Regions/CareerRegions/" + string.Format(path, i), typeof(Text));
            foreach (var column in new[] { "Id/Text", "Player/Text", "Team/Text", "Score/Text" })
                Child(career.DriverItem, column, typeof(Text));
            Child(career.DriverItem, "Flag/Image", typeof(Image));
            career.DriverItem.SetActive(false);
            career.FadeSpeed = 1;
            career.gameObject.SetActive(true);
            Engine.Frame();
            return career;
        }

        static void Ok() { Top.Find("Container/ButtonOk").GetComponent<Button>().onClick.Invoke(); }

        static string Location(CareerMenu career) { return career.Location.GetComponent<Text>().text; }

        [Fact]
        public void LicenceIntroRaceTeamAndRegionChoiceWithPrices()
        {
            StartGame();
            var career = LoadCareer();
            Assert.True(career.LicencePanel1.activeSelf);
            Assert.Equal(RaceTrack.LONGBEACH_GRAND_PRIX, RaceSetUp.CurrentRace.Track);
            Assert.Equal("50'000 credits", career.RegionsPanel.transform.Find("Regions/WorldRegions/Formula Next Championship/FormulaNextPrice").GetComponent<Text>().text);

            career.CreateDriverLicence1_Click();
            Assert.Equal("Enter first name.", Message);
            career.FirstName.text = "ann";
            career.LastName.text = "lee";
            career.Nationality.value = 3;
            career.Number.text = "7";
            Engine.Frame();
            career.CreateDriverLicence1_Click();
            Assert.True(career.LicencePanel2.activeSelf && career.ButtonCreateLicence.activeSelf);
            career.CreateLicence_Click();
            Assert.Equal("Driver license successfully created.", Message);
            Assert.Equal("ANN", PlayerData.FirstName);
            Ok();
            Assert.Equal("You are about to start test race.", Message);
            Ok();
            Until(() => Application.loadedLevelName != "CareerMenu");
            Assert.Equal(TrackData.Script.GetSceneName(RaceTrack.LONGBEACH_GRAND_PRIX), Application.loadedLevelName);

            PlayerData.NumberOfRaces = 1;
            career = LoadCareer();
            Assert.True(career.TeamPanel.activeSelf);
            Assert.Equal("CAREER>TEAM NAME", Location(career));
            career.CreateTeam_Click();
            Assert.Equal("Enter team name.", Message);
            career.TeamName.text = "Red";
            career.CreateTeam_Click();
            Assert.Equal("Please select your starting region.", Message);
            Assert.True(career.RegionsPanel.activeSelf);
            var price = TrackData.Script.Regions[0].Divisions[0].UnlockPrice;
            Assert.Equal(price + " credits", career.AmericaDivision1Text.GetComponent<Text>().text);
            Assert.Equal("Free entrance", career.AmericaDivision3Text.GetComponent<Text>().text);
            Assert.Equal(0f, career.AmericaDivision3Progress.GetComponent<Image>().fillAmount);

            var credits = PlayerData.Credits;
            career.ChooseRegionDivision_Click("America Division1");
            Assert.Equal("You need to pay " + price + " credits to unlock this division.", Message);
            Top.Find("Container/ButtonYes").GetComponent<Button>().onClick.Invoke();
            Assert.Equal("You have unlocked\n" + TrackData.Script.Regions[0].Divisions[0].Name, Message);
            Assert.Equal(credits - (ulong)price, PlayerData.Credits);
            Assert.True(PlayerData.IsDivisionUnlocked(0, 0));

            career.ChooseRegionDivision_Click("Europe Division3");
            Assert.Equal("Please purchase your first vehicle.", Message);
            Assert.Equal(new[] { 1, 2 }, new[] { PlayerData.SelectedRegion, PlayerData.CurrentDivision });
            Ok();
            Assert.Equal("VehicleDealerMenu", Application.loadedLevelName);
            Assert.Empty(Exceptions);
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
            var dallara = PlayerData.GetVehicleData(Vehicle.VehicleModel.F1_Dallara_2015);
            dallara.BuyAndSelect();
            PlayerData.SetVehicleData(dallara);
            var career = LoadCareer();
            Assert.True(career.MainPanel.activeSelf);
            Assert.Equal(TrackData.Script.GetDivision(1, 2).Drivers.Length + 1, career.DriversList.transform.childCount);

            career.NextRace_Click();
            Assert.Equal("Please purchase vehicle from\nFormula Renault Eurocup.", Message);
            var renault = PlayerData.GetVehicleData(Vehicle.VehicleModel.F1_Renault_2008);
            renault.BuyAndSelect();
            PlayerData.SetVehicleData(renault);
            PlayerData.SelectVehicleModel(Vehicle.VehicleModel.F1_Dallara_2015);
            career.NextRace_Click();
            Assert.Equal("Please select vehicle from\nFormula Renault Eurocup.", Message);
            Ok();
            Assert.Equal("GarageMenu", Application.loadedLevelName);

            PlayerData.SelectVehicleModel(Vehicle.VehicleModel.F1_Renault_2008);
            career = LoadCareer();
            career.NextRace_Click();
            Assert.Equal("BackstageMenu", Application.loadedLevelName);
            Assert.Equal(new object[] { RaceSetupData.RaceType.CAREER, 1, 2, 0 }, new object[] { RaceSetUp.CurrentRace.Type, RaceSetUp.CurrentRace.Region, RaceSetUp.CurrentRace.Division, RaceSetUp.CurrentRace.Race });

            for (int race = 0; race < TrackData.Script.GetDivision(1, 2).Races.Length; race++)
                PlayerData.SaveRace(PlayerData.GetNextCarrerRace());
            career = LoadCareer();
            career.NextRace_Click();
            Assert.Equal("You have finished Formula Renault Eurocup, plese select next division.", Message);
            Ok();
            Assert.True(career.RegionsPanel.activeSelf);
            Assert.Equal(1f, career.EuropeDivision3Progress.GetComponent<Image>().fillAmount);
            Assert.Empty(Exceptions);
        }
    }
}
