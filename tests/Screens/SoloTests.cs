/*
 * Walks the solo flow in one test. It sets up a driver with a bought car and one unlocked track.
 * It checks that fast lap and simple race modes fill RaceSetUp.CurrentRace, and it selects and
 * unlocks a track in the track menu using trophies. In the backstage menu it changes difficulty,
 * laps, penalties and opponents, then starts the race. Each menu is built with Load, given the
 * extra children it finds by path, and then shown.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.Game;

namespace Tests.Screens
{
    public class SoloTests : ScreenTest
    {
        /// <summary>
        /// Creates a child toggle with the given name under the group and returns the Toggle
        /// component.
        /// </summary>
        static Toggle Toggle(GameObject group, string name) { return At(group, name, typeof(Toggle)).GetComponent<Toggle>(); }

        [Fact]
        public void SoloModesTrackChoiceAndBackstageSettingsChangeTheRaceSetUp()
        {
            StartGame();
            PlayerData.CreateDriver("ANN", "LEE", "Canada", "7", null);
            PlayerData.SelectRegionAndDivision(0, 2);
            CareerTests.Buy(Vehicle.VehicleModel.F1_Dallara_2015);
            // This is the only unlocked track, and fast lap mode is expected to race on it.
            PlayerData.UnlockTrack(RaceTrack.LONGBEACH_GRAND_PRIX);

            var solo = Load<SoloModeMenu>("SoloMenu");
            At(solo.ButtonSimpleRace.gameObject, "Lock");
            At(solo.ButtonFastLap.gameObject, "Lock");
            Show(solo).FastLapMode_Click();
            Assert.True(solo.ButtonFastLap.interactable);
            // Fast lap is set to type FASTLAP on LONGBEACH_GRAND_PRIX with 4 laps and 1 opponent.
            Assert.Equal(new object[] { RaceSetupData.RaceType.FASTLAP, RaceTrack.LONGBEACH_GRAND_PRIX, 4, 1 }, new object[] { RaceSetUp.CurrentRace.Type, RaceSetUp.CurrentRace.Track, RaceSetUp.CurrentRace.NumberOfLaps, RaceSetUp.CurrentRace.NumberOfOpponents });
            // Simple race is started from a freshly loaded solo menu. It sets SINGLE with 3 laps
            // and 16 opponents and loads BackStageMenu.
            Load<SoloModeMenu>("SoloMenu").SimpleRaceMode_Click();
            Assert.Equal(new object[] { RaceSetupData.RaceType.SINGLE, 3, 16, "BackStageMenu" }, new object[] { RaceSetUp.CurrentRace.Type, RaceSetUp.CurrentRace.NumberOfLaps, RaceSetUp.CurrentRace.NumberOfOpponents, Application.loadedLevelName });

            var tracks = Load<RaceTrackMenu>("RaceTrackMenu");
            tracks.ListContent = At(tracks.gameObject, "List", typeof(RectTransform)).GetComponent<RectTransform>();
            foreach (var item in new[] { tracks.RegionItem, tracks.RaceItem })
            {
                At(item, "Image", typeof(Image));
                At(item, "Name", typeof(Text));
                At(item, "Text", typeof(Text));
                item.AddComponent<Button>();
                // Both row templates are deactivated after their children and Button are added.
                item.SetActive(false);
            }
            At(tracks.RightPanel, "Text");
            At(tracks.LockedPanel, "ButtonUnlock/UnlockValue", typeof(Text));
            Show(tracks);
            // After the click and one frame, row 1 must name the first race of region 1 when the
            // races are sorted by name ignoring case.
            tracks.ListContent.GetChild(1).GetComponent<Button>().onClick.Invoke();
            Engine.Frame();
            var race = TrackData.Script.Regions[1].GetAllRaces().OrderBy(r => r.Name, System.StringComparer.OrdinalIgnoreCase).First();
            Assert.Equal(race.SingleRaceName, Text(tracks.ListContent.GetChild(1).gameObject, "Name"));
            // Clicking that row again selects the race, which is still locked, so the locked panel
            // opens.
            tracks.ListContent.GetChild(1).GetComponent<Button>().onClick.Invoke();
            Assert.True(tracks.LockedPanel.activeSelf);
            // The first unlock attempt must be refused. After CupsTransaction(20, true), the same
            // call must unlock the track and switch to the unlocked panel.
            tracks.UnlockRaceTrack();
            Assert.Equal("You don`t have enough trophies to unlock this track!", LastMessage());
            PlayerData.CupsTransaction(20, true);
            tracks.UnlockRaceTrack();
            Assert.True(PlayerData.IsTrackUnlocked(race.Track) && tracks.UnlockedPanel.activeSelf);
            tracks.ChooseSelectedRaceAndGoBack_Click();
            Assert.Equal(race.Track, RaceSetUp.CurrentRace.Track);

            // Builds a backstage menu with a named sprite on the player's vehicle image and a
            // PlayerItem row whose template is deactivated.
            BackStageMenu LoadBackstage()
            {
                var menu = Load<BackStageMenu>("BackStageMenu");
                menu.PlayerVehicle.GetComponent<Image>().sprite = new Sprite { name = "none" };
                At(menu.PlayerItem, "PlayerStatus", typeof(Image));
                At(menu.PlayerItem, "PlayerImage", typeof(Image));
                At(menu.PlayerItem, "PlayerName", typeof(Text)).transform.parent.gameObject.SetActive(false);
                return menu;
            }
            var backstage = LoadBackstage();
            var hard = Toggle(backstage.DifficultyToggleGroup, "Hard");
            var easy = Toggle(backstage.DifficultyToggleGroup, "Easy");
            var laps = Toggle(backstage.NumberOfLapsToggleGroup, "3");
            var on = Toggle(backstage.PenaltiesToggleGroup, "On");
            // The Off toggle only needs to exist in the penalties group.
            Toggle(backstage.PenaltiesToggleGroup, "Off");
            var players = new[] { Toggle(backstage.NumberOfPlayersToggleGroup, "4"), Toggle(backstage.NumberOfPlayersToggleGroup, "40") };
            // The settings panel starts hidden, so ShowHideSettings opens it.
            backstage.SettingsPanel.SetActive(false);
            Show(backstage);
            Assert.Contains(backstage.PlayersList.transform.Cast<Transform>(), t => Text(t.gameObject, "PlayerName") == "ANN LEE");
            Assert.Equal(race.SingleRaceName.ToUpper(), Text(backstage.TrackName));

            backstage.ShowHideSettings();
            // The defaults shown are easy difficulty, 3 laps and penalties on. The 40-player
            // toggle is expected to be hidden.
            Assert.True(backstage.SettingsPanel.activeSelf && easy.isOn && !hard.isOn && laps.isOn && on.isOn);
            Assert.False(players[1].gameObject.activeSelf);
            backstage.ChangeDifficulty((int)RaceSetupData.RaceDifficulty.Hard);
            backstage.ChangeNumberOfLaps(5);
            backstage.SetPenaltiesOnOff(false);
            backstage.ChangeNumberOfPlayers(4);
            // Asking for 40 players is refused with the driver count of region 0, division 0. The
            // number of opponents stays at the 4 set just before.
            backstage.ChangeNumberOfPlayers(40);
            Assert.Equal("You can set " + TrackData.Script.Regions[0].Divisions[0].Drivers.Length + " players max for this race.", LastMessage());
            Assert.Equal(new object[] { RaceSetupData.RaceDifficulty.Hard, 5, false, 4 }, new object[] { RaceSetUp.CurrentRace.Difficulty, RaceSetUp.CurrentRace.NumberOfLaps, RaceSetUp.CurrentRace.Penalties, RaceSetUp.CurrentRace.NumberOfOpponents });

            backstage.StartRace_Click();
            // The countdown is shortened after the start click, so the wait for the track scene
            // stays short.
            backstage.CountdownToStart = 0.2f;
            Until(() => Application.loadedLevelName == TrackData.Script.GetSceneName(race.Track));
            Engine.Frame();

            // With the current race cleared, a freshly shown backstage must build a race on
            // LONGBEACH_GRAND_PRIX.
            RaceSetUp.CurrentRace = null;
            Show(LoadBackstage());
            Assert.Equal(RaceTrack.LONGBEACH_GRAND_PRIX, RaceSetUp.CurrentRace.Track);
            Assert.Empty(Exceptions);
        }
    }
}
