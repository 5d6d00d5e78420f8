using System;
using System.Linq;
using Networking;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Screens
{
    public class HomeTests : ScreenTest
    {
        GameObject canvas;

        HomeScreenMenu LoadHome()
        {
            Application.LoadLevel("HomeMenu");
            canvas = MenuCanvas();
            var go = Child(canvas, "Home");
            go.SetActive(false);
            var home = go.AddComponent<HomeScreenMenu>();
            home.SplashScreen = Child(canvas, "Splash");
            Child(home.SplashScreen, "Loading");
            Child(home.SplashScreen, "CenterText", typeof(Text));
            home.ButtonNextPanel = Child(canvas, "Next");
            home.ButtonPreviousPanel = Child(canvas, "Previous");
            home.ButtonSettings = Child(canvas, "Settings/Close").transform.parent.gameObject;
            home.SettingsPanel = Child(canvas, "SettingsPanel");
            home.MainPanel = Child(canvas, "Main");
            home.HelpPanel = Child(canvas, "Help");
            Child(home.HelpPanel, "Form/HelpTittle/Tittle", typeof(InputField));
            Child(home.HelpPanel, "Form/HelpMessage/Message", typeof(InputField));
            home.Welcome = Child(canvas, "Welcome", typeof(Text));
            home.Panels = new[] { Child(home.MainPanel, "Career"), Child(home.MainPanel, "Online"), Child(home.MainPanel, "Shop") };
            go.SetActive(true);
            Engine.Frame();
            return home;
        }

        string Splash { get { return canvas.transform.Find("Splash/CenterText").GetComponent<Text>().text; } }

        void ClickOk() { Top.Find("Container/ButtonOk").GetComponent<Button>().onClick.Invoke(); }

        [Fact]
        public void UnknownPlayerIsAskedToCreateAnAccountAndSoloMultiplayerShopRefuse()
        {
            StartGame();
            var home = LoadHome();

            Assert.Equal("PRESS TO BEGIN", Splash);
            Assert.False(canvas.transform.Find("Splash/Loading").gameObject.activeSelf);
            Assert.Equal("Welcome to F1 Career!\nPlease create your user account.", Message);
            ClickOk();
            Assert.True(home.LoginPanel.activeSelf && home.LoginPanel.transform.Find("LoginMethod").gameObject.activeSelf);

            foreach (Action click in new Action[] { home.Solo_Click, home.Multiplayer_Click, home.Shop_Click })
            {
                home.LoginPanel.SetActive(false);
                click();
                Assert.Equal("Please create your user account first", Message);
                ClickOk();
                Assert.True(home.LoginPanel.activeSelf);
            }
            Assert.Equal("HomeMenu", Application.loadedLevelName);
            Assert.Empty(Exceptions);
        }

        [Fact]
        public void RegisteredPlayerDataLoadsBehindTheSplashAndSoloOpens()
        {
            Store(new PlayerDataSerializable { PlayerId = "ann@x.com", PlayerPassword = "pw", FirstName = "Ann", LastName = "Lee", Nationality = "Canada", Number = 7 });
            PlayerPrefs.SetString("UserId", "ann@x.com");
            StartGame();

            var home = LoadHome();
            Assert.Equal("LOADING", Splash);
            Until(() => Splash == "PRESS TO BEGIN");
            Engine.Frame();

            Assert.Equal("Welcome back Ann!", home.Welcome.GetComponent<Text>().text);
            Assert.Equal("ANN LEE", home.PlayerName.GetComponent<Text>().text);
            Assert.Null(Message);
            home.Solo_Click();
            Assert.Equal("SoloMenu", Application.loadedLevelName);
            Assert.Empty(Exceptions);
        }

        [Fact]
        public void PanelsTurnRoundAndTheButtonsFollow()
        {
            StartGame();
            var home = LoadHome();
            Func<string> state = () => home.Panels.Single(p => p.activeSelf).name + (home.ButtonPreviousPanel.activeSelf ? " <" : "") + (home.ButtonNextPanel.activeSelf ? " >" : "");

            Assert.Equal("Online < >", state());
            home.NexPanel_Click();
            Assert.Equal("Shop <", state());
            home.NexPanel_Click();
            Assert.Equal("Career < >", state());
            home.PreviousPanel_Click();
            Assert.Equal("Shop < >", state());
            home.PreviousPanel_Click();
            home.PreviousPanel_Click();
            Assert.Equal("Career >", state());

            home.PanelsCircularRotation = false;
            home.PreviousPanel_Click();
            Assert.Equal("Career >", state());
        }

        [Fact]
        public void HelpMailRefusesEmptyFieldsAndReportsAFailedSend()
        {
            StartGame();
            var home = LoadHome();
            var form = home.HelpPanel.transform.Find("Form");
            DialogBox.CloseCurrentDialog();

            home.SendMail_Click();
            Assert.Equal("Tittle field is empty!", Message);
            form.Find("HelpTittle/Tittle").GetComponent<InputField>().text = "Fuel";
            home.SendMail_Click();
            Assert.Equal("Message field is empty!", Message);
            form.Find("HelpMessage/Message").GetComponent<InputField>().text = "No refill";
            home.SendMail_Click();

            Until(() => Message == "Something went wrong. Please check your Internet connection and try again.");
            Assert.Equal(2, Shown.childCount);
            Assert.Empty(Exceptions);
        }
    }
}
