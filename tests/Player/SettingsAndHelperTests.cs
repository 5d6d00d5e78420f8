/*
 * Checks the settings panel, the shared formatting helpers, ObjectCopier and OuterIntersect.
 * SettingsGUI clamps each slider value to 0..1, stores it in PlayerPrefs and GameProperties, and
 * passes the music level to the MenuMusic AudioSource. When the panel is activated, its sliders
 * load the stored values. The helper test reaches the private GetPoints by reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Tests.Game;

namespace Tests.PlayerJobs
{
    public class SettingsAndHelperTests : PlayerTest
    {
        [Fact]
        public void SettingsAreClampedAndKeptInPlayerPrefs()
        {
            var music = new GameObject("MenuMusic", typeof(AudioSource)).AddComponent<MenuMusic>();
            var settings = Build<SettingsGUI>();
            Assert.Equal((1f, 1f, 1f), (GameProperties.EngineSound, GameProperties.MusicSound, GameProperties.Sensitivity));

            // Out-of-range values are clamped: 1.5 becomes 1 and -2 becomes 0, while 0.25 is kept
            // as given.
            settings.OnEngineValueChanged(1.5f);
            settings.OnMusicValueChanged(0.25f);
            settings.OnSensitivityValueChanged(-2f);
            Assert.Equal((1f, 0.25f, 0f), (PlayerPrefs.GetFloat("EngineSound"), PlayerPrefs.GetFloat("MusicSound"), PlayerPrefs.GetFloat("Sensitivity")));
            // The music setting reaches the volume of the MenuMusic AudioSource created above.
            Assert.Equal(0.25f, music.GetComponent<AudioSource>().volume);
            settings.OnMusicValueChanged(3f);
            Assert.Equal((1f, 1f), (GameProperties.MusicSound, music.GetComponent<AudioSource>().volume));
            settings.OnEngineValueChanged(0.5f);

            // Activating the panel reloads each slider from the stored values, so the engine
            // slider shows the later 0.5.
            settings.gameObject.SetActive(true);
            Assert.Equal((0.5f, 1f, 0f), (settings.Engine.value, settings.Music.value, settings.Sensitivity.value));
        }

        [Fact]
        public void HelpersFormatMoneyTimesAndPoints()
        {
            // Thousands are split with apostrophes, and zero stays "0".
            Assert.Equal("1'234'567", HelperFunctions.FormatMoney(1234567));
            Assert.Equal("0", HelperFunctions.FormatMoney(0));
            // 83.456 s is 1 min 23.456 s; the hundredths are cut to 45, not rounded to 46.
            Assert.Equal("01:23.45", HelperFunctions.GetTimeFromSeconds(83.456f));
            // 2 h 5 min 59 s gives hours and minutes only, with the 59 seconds dropped rather than
            // rounded up.
            Assert.Equal("02:05", HelperFunctions.GetRefilTimeFromSeconds(new TimeSpan(2, 5, 59)));
            // Places 0 to 6 earn 25, 18, 15, 12, 10, 6 and 2 points; place 7 and -1 earn nothing.
            Assert.Equal(new[] { 25, 18, 15, 12, 10, 6, 2, 0, 0 }, new[] { 0, 1, 2, 3, 4, 5, 6, 7, -1 }.Select(p => CallStatic<int>(typeof(HelperFunctions), "GetPoints", p)));
        }

        [Fact]
        public void ObjectCopierDeepCopiesAndListsOuterIntersect()
        {
            var car = new VehicleSerializableData(Vehicle.VehicleModel.F1_Ferrari_2015);
            car.IncrementTopSpeed(2);
            car.ColorBody = Color.red;
            // Clone gives a separate instance that still carries the upgrade stage, colour and
            // model.
            var copy = ObjectCopier.Clone(car);
            Assert.NotSame(car, copy);
            Assert.Equal((2, Color.red, Vehicle.VehicleModel.F1_Ferrari_2015), (copy.TopSpeedUpgradeStage, copy.ColorBody, copy.Model));
            Assert.Null(ObjectCopier.Clone<VehicleSerializableData>(null));
            // Cloning a CareerStatus throws ArgumentException, unlike the vehicle data.
            Assert.Throws<ArgumentException>(() => ObjectCopier.Clone(new CareerStatus()));

            // OuterIntersect keeps the items found in only one list: {1,2,3} and {2,3,4} give
            // {1,4}.
            Assert.Equal(new[] { 1, 4 }, new List<int> { 1, 2, 3 }.OuterIntersect(new List<int> { 2, 3, 4 }));
            // A null list counts as empty, so the other list comes back whole, and two nulls give
            // an empty result.
            Assert.Equal(new[] { 5 }, ((List<int>)null).OuterIntersect(new List<int> { 5 }));
            Assert.Equal(new[] { 5 }, new List<int> { 5 }.OuterIntersect(null));
            Assert.Empty(((List<int>)null).OuterIntersect(null));
        }
    }
}
