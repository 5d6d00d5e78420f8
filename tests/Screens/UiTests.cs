/*
 * Three tests of screen helpers. The first has the image browser read a picture from the path in
 * PICKER_IMAGE_PATH, scale it to fit and save it as the driver's picture, then report cancel and
 * missing-file cases. The second covers the social sharing, the reward video ad, the race
 * screenshot upload over FTP and the exit confirmation. The third has an admin see a stored
 * release note on the release-notes screen, be refused with empty fields, and then create a new
 * note.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.Game;

namespace Tests.Screens
{
    public class UiTests : ScreenTest
    {
        [Fact]
        public void PickedImageBecomesTheDriversPictureScaledAndCancelOrErrorSayTheyFailed()
        {
            StartGame();
            Application.LoadLevel("CareerMenu");
            Engine.Frame();
            var menu = new GameObject("Game").AddComponent<Menu>();
            menu.PlayerPicture = At(menu.gameObject, "PlayerImage", typeof(Image));
            menu.PlayerPicture.GetComponent<Image>().sprite = new Sprite { name = "NoImage" };
            new GameObject("PickerEventListener").AddComponent<PickerEventListener>();
            var go = new GameObject("ImageBrowser");
            At(go, "Main");
            At(go, "ChoosePicture").SetActive(false);
            var browser = go.AddComponent<ImageBrowser>();
            Engine.Frame();
            var file = Path.Combine(Application.persistentDataPath, "photo.png");
            File.WriteAllBytes(file, new Texture2D(600, 300).EncodeToPNG());
            // The image browser reads the picture path from this variable. A 600 by 300 picture is
            // expected to become 200 by 100, keeping its 2:1 ratio.
            Environment.SetEnvironmentVariable("PICKER_IMAGE_PATH", file);

            browser.ChooseDriverPicture_Click();
            Assert.True(go.transform.Find("ChoosePicture").gameObject.activeSelf);
            browser.ChoosePictureFromDevice_Click();
            Until(() => LastMessage() == "Profile picture changed successfully.");

            Assert.Equal(new[] { 200, 100 }, new[] { PlayerData.PlayerImage.texture.width, PlayerData.PlayerImage.texture.height });
            // The same sprite instance must appear both in the player data and on the menu's
            // picture.
            Assert.Same(PlayerData.PlayerImage, menu.PlayerPicture.GetComponent<Image>().sprite);
            var saved = new Texture2D(2, 2);
            // The saved bytes must decode back to the 200-pixel-wide picture.
            Assert.True(saved.LoadImage(PlayerData.playerData.GetPlayerPucture(false)) && saved.width == 200);
            Assert.False(go.activeSelf || go.transform.Find("ChoosePicture").gameObject.activeSelf);

            // A null path must end as Canceled and a missing file as Error. Both show the same
            // message and hide the browser.
            foreach (var (path, status) in new[] { ((string)null, ImageBrowserStatus.Canceled), (file + ".missing", ImageBrowserStatus.Error) })
            {
                // The previous dialog is closed first so the next message can be observed.
                DialogBox.CloseCurrentDialog();
                go.SetActive(true);
                Environment.SetEnvironmentVariable("PICKER_IMAGE_PATH", path);
                browser.ChoosePictureFromDevice_Click();
                Until(() => LastMessage() == "Unable to load picture.");
                Assert.Equal(status, browser.Status);
                Assert.False(go.activeSelf);
            }
            Assert.Empty(Exceptions);
        }

        [Fact]
        public void ShareTweetEarnCreditsUploadAndExitGoToThePluginsTheFtpSettingAndTheApplication()
        {
            // The social component records shares, the Twitter token request, the pin and the
            // tweets, and the assertions read these records.
            var social = new GameObject("SocialNetworks").AddComponent<SocialNetworksUtillity>();
            var menu = new GameObject("Game").AddComponent<Menu>();
            menu.TwitterPanel = new GameObject("Twitter");
            menu.PinPanel = At(menu.TwitterPanel, "Pin/Input", typeof(InputField)).transform.parent.gameObject;
            menu.TweetPanel = At(menu.TwitterPanel, "Tweet/Input", typeof(InputField)).transform.parent.gameObject;

            menu.ShareToFacebook();
            Assert.Equal(SocialNetworksUtillity.ShareLink, social.Shared.Single().Link);
            menu.TwitterClick();
            // The Twitter button asks for a request token and shows only the pin panel.
            Assert.True(social.TwitterRequestTokenAsked && menu.PinPanel.activeSelf && !menu.TweetPanel.activeSelf);
            menu.PinPanel.GetComponentInChildren<InputField>().text = "1234";
            menu.PinOKClick();
            menu.TweetPanel.GetComponentInChildren<InputField>().text = "Top speed!";
            menu.TweetOKClick();
            // The entered pin and tweet text must reach the social component unchanged, and the
            // Twitter panel must then close.
            Assert.Equal("1234 Top speed!", social.TwitterPin + " " + social.Tweets.Single());
            Assert.False(menu.TwitterPanel.activeSelf);

            // Before the ad is ready, EarnCredits only shows the wait message and marks the
            // request as being for credits.
            menu.EarnCredits();
            Assert.Equal("Please wait video will be loaded soon.", LastMessage());
            Assert.True(AdmobAdListener.ForCredits && AdmobAd.InterstitialsShown == 0);
            // Once the ad is marked ready, the same call shows exactly one interstitial.
            AdmobAdListener.ReadyForTest = true;
            menu.EarnCredits();
            Assert.Equal(1, AdmobAd.InterstitialsShown);

            var hud = Build<RaceHUD>();
            hud.gameObject.SetActive(true);
            hud.RaceStatsPanel.SetActive(false);
            // After one frame, the screenshot file must exist at the full screen size.
            hud.TakePicture();
            Engine.Frame();
            var shot = new Texture2D(2, 2);
            Assert.True(shot.LoadImage(File.ReadAllBytes(Path.Combine(Application.persistentDataPath, "Screenshot.png"))) && shot.width == Screen.width && shot.height == Screen.height);
            hud.ShareToFacebook();
            // With no FTP server running, the upload is announced and then reported as failed.
            Assert.Equal("Uploading image...", LastMessage());
            Until(() => LastMessage() == "Upload failed!");
            // With an FTP server up, the upload succeeds and the share's picture link is the
            // server host, /SharedImages and the uploaded file's key.
            using (var ftp = new FtpServer())
            {
                hud.TakePicture();
                hud.ShareToFacebook();
                Until(() => social.Shared.Count == 2);
                var upload = ftp.Files.Single();
                Assert.Equal("http://" + ftp.Host + "/SharedImages" + upload.Key, social.Shared[1].PictureLink);
                Assert.True(shot.LoadImage(upload.Value) && shot.width == Screen.width);
            }

            menu.ExitGame();
            // Answering yes to the exit confirmation must request the application to quit.
            Press("ButtonYes");
            Assert.True(Engine.QuitRequested);
        }

        [Fact]
        public void AdminCreatesAReleaseNoteAndEmptyFieldsAreRefused()
        {
            StartGame();
            PlayerData.IsAdmin = true;
            // One note with title 0.9 exists on the server before the screen opens.
            Store(new Networking.ReleaseNote { ID = "n1", Title = "0.9", Body = "First" });
            var notes = Load<ReleaseNotesGUI>("HomeMenu");
            At(notes.DetailsPanel, "Text", typeof(Text));
            At(notes.VersionsItem, "Text", typeof(Text));
            // The versions row template is deactivated after its children are added.
            At(notes.VersionsItem, "Details", typeof(Text)).transform.parent.gameObject.SetActive(false);
            notes.ReleaseNoteTittle.AddComponent<InputField>();
            At(notes.RelaeseNoteDetails, "Text", typeof(Text));
            notes.RelaeseNoteDetails.AddComponent<InputField>();
            Show(notes);

            Until(() => notes.VersionsList.transform.childCount == 1);
            Assert.Equal("First", Text(notes.DetailsPanel, "Text"));
            Assert.True(notes.ButtonNewReleaseNote.activeSelf);
            notes.NewReleaseNote_Click();
            // A new note starts with the application version as its title, so only the details are
            // empty when it is first submitted.
            Assert.Equal(Application.version, notes.ReleaseNoteTittle.GetComponent<InputField>().text);
            notes.CreateReleaseNote_Click();
            Assert.Equal("Please insert all required  fields.", LastMessage());
            DialogBox.CloseCurrentDialog();
            notes.ReleaseNoteTittle.GetComponent<InputField>().text = "2.0";
            notes.RelaeseNoteDetails.GetComponent<InputField>().text = "Faster cars";
            notes.CreateReleaseNote_Click();
            // The test waits until a second row appears and only one dialog is open.
            Until(() => notes.VersionsList.transform.childCount == 2 && Shown().childCount == 1);
            Assert.Equal("Release note successfully created.", LastMessage());
            // The new note is listed first, with its title prefixed by "Update: ".
            Assert.Equal("Update: 2.0", Text(notes.VersionsList.transform.GetChild(0).gameObject, "Text"));
            lock (Server.World.Lock)
                Assert.Equal(new[] { "0.9", "2.0" }, Server.World.Items("Networking.ReleaseNote").Select(i => (string)i.Item["Title"]));

            Assert.Empty(Exceptions);
        }
    }
}
