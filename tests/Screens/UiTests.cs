using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Screens
{
    public class UiTests : ScreenTest
    {
        [Fact]
        public void PickedImageBecomesTheDriversPictureScaledAndCancelOrErrorSayTheyFailed()
        {
            StartGame();
            Application.LoadLevel("CareerMenu");
            new GameObject("PickerEventListener").AddComponent<PickerEventListener>();
            var menu = new GameObject("Game").AddComponent<Menu>();
            menu.PlayerPicture = Child(menu.gameObject, "PlayerImage", typeof(Image));
            menu.PlayerPicture.GetComponent<Image>().sprite = new Sprite { name = "NoImage" };
            var go = new GameObject("ImageBrowser");
            Child(go, "Main");
            Child(go, "ChoosePicture").SetActive(false);
            var browser = go.AddComponent<ImageBrowser>();
            Engine.Frame();
            var file = Path.Combine(Application.persistentDataPath, "photo.png");
            File.WriteAllBytes(file, new Texture2D(600, 300).EncodeToPNG());
            Environment.SetEnvironmentVariable("PICKER_IMAGE_PATH", file);

            browser.ChooseDriverPicture_Click();
            Assert.True(go.transform.Find("ChoosePicture").gameObject.activeSelf);
            browser.ChoosePictureFromDevice_Click();
            Until(() => Message == "Profile picture changed successfully.");

            Assert.Equal(new[] { 200, 150 }, new[] { PlayerData.PlayerImage.texture.width, PlayerData.PlayerImage.texture.height });
            Assert.Same(PlayerData.PlayerImage, menu.PlayerPicture.GetComponent<Image>().sprite);
            var saved = new Texture2D(2, 2);
            Assert.True(saved.LoadImage(PlayerData.playerData.GetPlayerPucture(false)) && saved.width == 200);
            Assert.False(go.activeSelf || go.transform.Find("ChoosePicture").gameObject.activeSelf);

            foreach (var (path, status) in new[] { ((string)null, ImageBrowserStatus.Canceled), (file + ".missing", ImageBrowserStatus.Error) })
            {
                DialogBox.CloseCurrentDialog();
                go.SetActive(true);
                Environment.SetEnvironmentVariable("PICKER_IMAGE_PATH", path);
                browser.ChoosePictureFromDevice_Click();
                Until(() => Message == "Unable to load picture.");
                Assert.Equal(status, browser.Status);
                Assert.False(go.activeSelf);
            }
            Assert.Empty(Exceptions);
        }

        [Fact]
        public void SettingsChangeTheGamePropertiesAndTheMenuMusicVolume()
        {
            var music = new GameObject("MenuMusic");
            music.AddComponent<AudioSource>();
            music.AddComponent<MenuMusic>();
            var go = new GameObject("Settings");
            go.SetActive(false);
            var settings = go.AddComponent<SettingsGUI>();
            settings.Engine = Child(go, "Engine", typeof(Slider)).GetComponent<Slider>();
            settings.Music = Child(go, "Music", typeof(Slider)).GetComponent<Slider>();
            settings.Sensitivity = Child(go, "Sensitivity", typeof(Slider)).GetComponent<Slider>();
            GameProperties.MusicSound = 0.6f;
            go.SetActive(true);
            Engine.Frame();
            Assert.Equal(0.6f, settings.Music.value);
            Assert.Equal(0.6f, music.GetComponent<AudioSource>().volume);

            settings.OnMusicValueChanged(0.25f);
            settings.OnEngineValueChanged(0.5f);
            settings.OnSensitivityValueChanged(0.75f);

            Assert.Equal(new[] { 0.25f, 0.25f, 0.5f, 0.75f }, new[] { GameProperties.MusicSound, music.GetComponent<AudioSource>().volume, GameProperties.EngineSound, GameProperties.Sensitivity });
            settings.StartBenchmarkTest();
            Assert.Equal("Benchmark", Application.loadedLevelName);
        }

        [Fact]
        public void ShareTweetEarnCreditsAndExitGoToThePluginsAndTheApplication()
        {
            var social = new GameObject("SocialNetworks").AddComponent<SocialNetworksUtillity>();
            var menu = new GameObject("Game").AddComponent<Menu>();
            menu.TwitterPanel = new GameObject("Twitter");
            menu.PinPanel = Child(menu.TwitterPanel, "Pin/Input", typeof(InputField)).transform.parent.gameObject;
            menu.TweetPanel = Child(menu.TwitterPanel, "Tweet/Input", typeof(InputField)).transform.parent.gameObject;

            menu.ShareToFacebook();
            Assert.Equal(SocialNetworksUtillity.ShareLink, social.Shared.Single().Link);
            menu.TwitterClick();
            Assert.True(social.TwitterRequestTokenAsked && menu.PinPanel.activeSelf && !menu.TweetPanel.activeSelf);
            menu.PinPanel.GetComponentInChildren<InputField>().text = "1234";
            menu.PinOKClick();
            menu.TweetPanel.GetComponentInChildren<InputField>().text = "Top speed!";
            menu.TweetOKClick();
            Assert.Equal("1234", social.TwitterPin);
            Assert.Equal("Top speed!", social.Tweets.Single());
            Assert.False(menu.TwitterPanel.activeSelf);

            menu.EarnCredits();
            Assert.Equal("Please wait video will be loaded soon.", Message);
            Assert.True(AdmobAdListener.ForCredits);
            Assert.Equal(0, AdmobAd.InterstitialsShown);
            AdmobAdListener.ReadyForTest = true;
            menu.EarnCredits();
            Assert.Equal(1, AdmobAd.InterstitialsShown);

            menu.ExitGame();
            Top.Find("Container/ButtonYes").GetComponent<Button>().onClick.Invoke();
            Assert.True(Engine.QuitRequested);
        }

        [Fact]
        public void UploadRewritesTheImageAsPngAndReportsAFailureFromTheFtpSetting()
        {
            var menu = new GameObject("Game").AddComponent<Menu>();
            var file = Path.Combine(Directory.CreateDirectory(Application.persistentDataPath).FullName, "Screenshot.png");
            File.WriteAllBytes(file, new Texture2D(40, 30).EncodeToPNG());
            bool? success = null;
            string message = null;

            menu.StartCoroutine(menu.UploadFile(file, (ok, text) => { success = ok; message = text; }));
            Assert.Equal("Uploading image...", Message);
            Until(() => success.HasValue);

            Assert.False(success.Value);
            Assert.False(string.IsNullOrEmpty(message));
            var written = new Texture2D(2, 2);
            Assert.True(written.LoadImage(File.ReadAllBytes(file)) && written.width == 40 && written.height == 30);
        }
    }
}
