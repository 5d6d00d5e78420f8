using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Screens
{
    public class SoloTests : ScreenTest
    {
        GameObject canvas;

        T Load<T>(string level) where T : Menu
        {
            Application.LoadLevel(level);
            canvas = MenuCanvas();
            return Screen<T>(canvas, level);
        }

        static void Show(Menu screen) { screen.gameObject.SetActive(true); Engine.Frame(); }

        static void Click(Transform item) { item.GetComponent<Button>().onClick.Invoke(); }

        BackStageMenu LoadBackstage()
        {
            var backstage = Load<BackStageMenu>("BackStageMenu");
            backstage.PlayerVehicle.GetComponent<Image>().sprite = new Sprite { name = "none" };
            foreach (var part in new[] { "PlayerImage", "PlayerStatus" })
                Child(backstage.PlayerItem, part, typeof(Image));
            Child(backstage.PlayerItem, "PlayerName", typeof(Text));
            backstage.PlayerItem.SetActive(false);
            foreach (var name in new[] { "Easy", "Medium", "Hard" })
                Child(backstage.DifficultyToggleGroup, name, typeof(Toggle));
            foreach (var name in new[] { "3", "5" })
                Child(backstage.NumberOfLapsToggleGroup, name, typeof(Toggle));
            foreach (var name in new[] { "On", "Off" })
                Child(backstage.PenaltiesToggleGroup, name, typeof(Toggle));
            foreach (var name in new[] { "4", "40" })
                Child(backstage.NumberOfPlayersToggleGroup, name, typeof(Toggle));
            backstage.SettingsPanel.SetActive(false);
            return backstage;
        }

        [Fact]
        public void SoloModesTrackChoiceAndBackstageSettingsChangeTheRaceSetUp()
        {
            StartGame();
            PlayerData.CreateDriver("ANN", "LEE", "Canada", "7", null);
            PlayerData.SelectRegionAndDivision(0, 2);
            var car = PlayerData.GetVehicleData(Vehicle.VehicleModel.F1_Dallara_2015);
            car.BuyAndSelect();
            PlayerData.SetVehicleData(car);
            PlayerData.UnlockTrack(RaceTrack.LONGBEACH_GRAND_PRIX);

            var solo = Load<SoloModeMenu>("SoloMenu");
            foreach (var button in new[] { solo.ButtonSimpleRace, solo.ButtonFastLap })
                Child(button.gameObject, "Lock");
            Show(solo);
            Assert.Equal(RaceTrack.HOUSTON_TEST_TRACK, RaceSetUp.CurrentRace.Track);
            Assert.True(solo.ButtonFastLap.interactable && !solo.ButtonFastLap.transform.Find("Lock").gameObject.activeSelf);
            solo.FastLapMode_Click();
            Assert.Equal(new object[] { RaceSetupData.RaceType.FASTLAP, RaceTrack.LONGBEACH_GRAND_PRIX, 4, 1 }, new object[] { RaceSetUp.CurrentRace.Type, RaceSetUp.CurrentRace.Track, RaceSetUp.CurrentRace.NumberOfLaps, RaceSetUp.CurrentRace.NumberOfOpponents });
            solo = Load<SoloModeMenu>("SoloMenu");
            solo.SimpleRaceMode_Click();
            Assert.Equal(new object[] { RaceSetupData.RaceType.SINGLE, 3, 16, "BackStageMenu" }, new object[] { RaceSetUp.CurrentRace.Type, RaceSetUp.CurrentRace.NumberOfLaps, RaceSetUp.CurrentRace.NumberOfOpponents, Application.loadedLevelName });

            var tracks = Load<RaceTrackMenu>("RaceTrackMenu");
            tracks.ListContent = Child(tracks.gameObject, "List", typeof(RectTransform)).GetComponent<RectTransform>();
            foreach (var item in new[] { tracks.RegionItem, tracks.RaceItem })
            {
                item.AddComponent<Button>();
                Child(item, "Image", typeof(Image));
                Child(item, "Name", typeof(Text));
                item.SetActive(false);
            }
            Child(tracks.RegionItem, "Text", typeof(Text));
            Child(tracks.RightPanel, "Text");
            Child(tracks.LockedPanel, "ButtonUnlock/UnlockValue", typeof(Text));
            Show(tracks);
            Assert.Equal(3, tracks.ListContent.childCount);
            Click(tracks.ListContent.GetChild(1));
            Engine.Frame();
            var race = TrackData.Script.Regions[1].GetAllRaces().OrderBy(r => r.Name, System.StringComparer.OrdinalIgnoreCase).First();
            Assert.Equal(race.SingleRaceName, tracks.ListContent.GetChild(1).Find("Name").GetComponent<Text>().text);
            Click(tracks.ListContent.GetChild(1));
            Assert.True(tracks.LockedPanel.activeSelf);
            var cups = PlayerData.Cups;
            tracks.UnlockRaceTrack();
            Assert.Equal(new[] { cups, cups }, new[] { 5ul, cups });
            Assert.Equal("You don`t have enough trophies to unlock this track!", Message);
            PlayerData.CupsTransaction(20, true);
            tracks.UnlockRaceTrack();
            Assert.True(PlayerData.IsTrackUnlocked(race.Track) && tracks.UnlockedPanel.activeSelf);
            tracks.ChooseSelectedRaceAndGoBack_Click();
            Assert.Equal(race.Track, RaceSetUp.CurrentRace.Track);

            var backstage = LoadBackstage();
            Show(backstage);
            Assert.Equal(16, backstage.PlayersList.transform.childCount);
            Assert.Contains(backstage.PlayersList.transform.Cast<Transform>(), t => t.Find("PlayerName").GetComponent<Text>().text == "ANN LEE");
            Assert.Equal(race.SingleRaceName.ToUpper(), backstage.TrackName.GetComponent<Text>().text);

            backstage.ShowHideSettings();
            Assert.True(backstage.SettingsPanel.activeSelf && backstage.DifficultyToggleGroup.transform.Find("Easy").GetComponent<Toggle>().isOn);
            Assert.True(backstage.NumberOfLapsToggleGroup.transform.Find("3").GetComponent<Toggle>().isOn && backstage.PenaltiesToggleGroup.transform.Find("On").GetComponent<Toggle>().isOn);
            Assert.False(backstage.NumberOfPlayersToggleGroup.transform.Find("40").gameObject.activeSelf);
            backstage.ChangeDifficulty((int)RaceSetupData.RaceDifficulty.Hard);
            backstage.ChangeNumberOfLaps(5);
            backstage.SetPenaltiesOnOff(false);
            backstage.ChangeNumberOfPlayers(4);
            backstage.ChangeNumberOfPlayers(40);
            var max = TrackData.Script.Regions[0].Divisions[0].Drivers.Length;
            Assert.Equal("You can set " + max + " players max for this race.", Message);
            Assert.Equal(new object[] { RaceSetupData.RaceDifficulty.Hard, 5, false, 4 }, new object[] { RaceSetUp.CurrentRace.Difficulty, RaceSetUp.CurrentRace.NumberOfLaps, RaceSetUp.CurrentRace.Penalties, RaceSetUp.CurrentRace.NumberOfOpponents });

            Assert.Empty(Exceptions);
            backstage.StartRace_Click();
            backstage.CountdownToStart = 0.2f;
            Until(() => Application.loadedLevelName == TrackData.Script.GetSceneName(race.Track));
        }

        [Fact]
        public void CareerRaceNeedsFuelAndKeepsItsCarAndTrack()
        {
            StartGame();
            PlayerData.CreateDriver("ANN", "LEE", "Canada", "7", null);
            var car = PlayerData.GetVehicleData(Vehicle.VehicleModel.F1_Dallara_2015);
            car.BuyAndSelect();
            PlayerData.SetVehicleData(car);
            PlayerData.Fuel = 0;
            PlayerData.playerData.FuelRefilledTimestamp = System.DateTime.UtcNow.ToFileTimeUtc();
            RaceSetUp.CurrentRace = new RaceSetupData { Type = RaceSetupData.RaceType.CAREER, Track = RaceTrack.LONGBEACH_GRAND_PRIX };
            RaceSetUp.CurrentRace.Drivers.Add(PlayerData.GetRacerStatisticData());
            var backstage = LoadBackstage();
            Show(backstage);

            backstage.ChangeVehicle_Click();
            Assert.Equal("You can`t change vehicle in career mode.", Message);
            backstage.ChangeRaceTrack_Clik();
            Assert.Equal("You can`t change race track in career mode.", Message);
            backstage.ShowHideSettings();
            Assert.Equal("You can`t change settings for career mode", Message);
            backstage.StartRace_Click();
            Assert.Equal("You don`t have enough fuel to start race. Refill now?", Message);
            Top.Find("Container/ButtonYes").GetComponent<Button>().onClick.Invoke();
            Assert.Equal("MarketPlaceMenu", Application.loadedLevelName);
            Assert.Empty(Exceptions);
        }
    }
}
