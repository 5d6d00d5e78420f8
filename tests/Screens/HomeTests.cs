/*
 * Drives the home menu in a built test scene. LoadHome adds the children the menu looks up by
 * path, and then each test starts the game with or without a stored player and checks what the
 * screen shows and where its buttons lead. The tests cover an unknown player being sent to account
 * creation, a returning player's data loading behind the splash, panel paging with and without
 * wrap-around, and the help mail form's validation and its handling of an unreachable or silent
 * mail server.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.Game;

namespace Tests.Screens
{
    public class HomeTests : ScreenTest
    {
        /// <summary>
        /// Load only creates children for the menu's own fields, so the nested paths the menu finds
        /// by name are added here before the menu is activated.
        /// </summary>
        static HomeScreenMenu LoadHome()
        {
            var home = Load<HomeScreenMenu>("HomeMenu");
            At(home.SplashScreen, "Loading");
            At(home.SplashScreen, "CenterText", typeof(Text));
            At(home.ButtonSettings, "Close");
            At(home.HelpPanel, "Form/HelpTittle/Tittle", typeof(InputField));
            At(home.HelpPanel, "Form/HelpMessage/Message", typeof(InputField));
            // The Career, Online, Shop order is what the rotation test walks. It starts on Online,
            // moves forward to Shop and then wraps round to Career.
            home.Panels = new[] { "Career", "Online", "Shop" }.Select(p => At(home.MainPanel, p)).ToArray();
            // Show activates the menu and runs a frame, so the menu's start-up sees every child
            // created above.
            return Show(home);
        }

        [Fact]
        public void UnknownPlayerIsAskedToCreateAnAccountAndSoloMultiplayerShopRefuse()
        {
            // Nothing is stored and no user id is set, so the menu meets an unknown player.
            StartGame();
            var home = LoadHome();

            Assert.Equal("PRESS TO BEGIN", Text(home.SplashScreen, "CenterText"));
            Assert.False(home.SplashScreen.transform.Find("Loading").gameObject.activeSelf);
            Assert.Equal("Welcome to F1 Career!\nPlease create your user account.", LastMessage());
            // Once the welcome message is answered, both the login panel and its LoginMethod child
            // must be open.
            Press();
            Assert.True(home.LoginPanel.activeSelf && home.LoginPanel.transform.Find("LoginMethod").gameObject.activeSelf);

            // The login panel is hidden before each click, so the assertion shows that this click,
            // and not an earlier one, reopened it.
            foreach (Action click in new Action[] { home.Solo_Click, home.Multiplayer_Click, home.Shop_Click })
            {
                home.LoginPanel.SetActive(false);
                click();
                Assert.Equal("Please create your user account first", LastMessage());
                Press();
                Assert.True(home.LoginPanel.activeSelf);
            }
            // None of the refused buttons may change the scene.
            Assert.Equal("HomeMenu", Application.loadedLevelName);
            Assert.Empty(Exceptions);
        }

        [Fact]
        public void RegisteredPlayerDataLoadsBehindTheSplashAndSoloOpens()
        {
            // The player is stored from another connection, and its id is saved under UserId
            // before the start, so the game begins as a returning user.
            Store(new PlayerDataSerializable { PlayerId = "ann@x.com", PlayerPassword = "pw", FirstName = "Ann", LastName = "Lee", Nationality = "Canada", Number = 7 });
            PlayerPrefs.SetString("UserId", "ann@x.com");
            StartGame();

            var home = LoadHome();
            // The splash reads LOADING at first and is polled until it reads PRESS TO BEGIN. One
            // more frame then runs before the labels are read.
            Assert.Equal("LOADING", Text(home.SplashScreen, "CenterText"));
            Until(() => Text(home.SplashScreen, "CenterText") == "PRESS TO BEGIN");
            Engine.Frame();

            Assert.Equal("Welcome back Ann!", Text(home.Welcome));
            // The name is shown upper-cased, with first and last name joined by a space, for
            // example "ANN LEE".
            Assert.Equal("ANN LEE", Text(home.PlayerName));
            // A null last message means no dialog was raised for a returning player.
            Assert.Null(LastMessage());
            home.Solo_Click();
            Assert.Equal("SoloMenu", Application.loadedLevelName);
            Assert.Empty(Exceptions);
        }

        [Fact]
        public void PanelsTurnRoundAndTheButtonsFollow()
        {
            StartGame();
            var home = LoadHome();
            // Builds a string such as "Online < >": the name of the single active panel, then an
            // arrow for each visible navigation button. Single fails if no panel or several panels
            // are active.
            Func<string> state = () => home.Panels.Single(p => p.activeSelf).name + (home.ButtonPreviousPanel.activeSelf ? " <" : "") + (home.ButtonNextPanel.activeSelf ? " >" : "");

            Assert.Equal("Online < >", state());
            home.NexPanel_Click();
            Assert.Equal("Shop <", state());
            home.NexPanel_Click();
            // On Shop the next arrow is hidden, yet NexPanel_Click still wraps to Career while
            // circular rotation is on.
            Assert.Equal("Career < >", state());
            // With rotation off, going back from the first panel stays on Career and hides the
            // back arrow.
            home.PanelsCircularRotation = false;
            home.PreviousPanel_Click();
            Assert.Equal("Career >", state());
        }

        [Fact]
        public void HelpMailRefusesEmptyFieldsAndReportsAFailedSend()
        {
            StartGame("ann@x.com");
            var home = LoadHome();
            var form = home.HelpPanel.transform.Find("Form");
            // Any dialog left open from the start is closed, so LastMessage reflects only the mail
            // checks.
            DialogBox.CloseCurrentDialog();

            // The title is checked before the message, so each field filled in reveals the next
            // error.
            home.SendMail_Click();
            Assert.Equal("Tittle field is empty!", LastMessage());
            form.Find("HelpTittle/Tittle").GetComponent<InputField>().text = "Fuel";
            home.SendMail_Click();
            Assert.Equal("Message field is empty!", LastMessage());
            form.Find("HelpMessage/Message").GetComponent<InputField>().text = "No refill";
            home.SendMail_Click();

            Until(() => LastMessage() == "Something went wrong. Please check your Internet connection and try again.");
            Assert.Equal(2, Shown().childCount);

            // A mail server that answers nothing: the game runs on until it hangs up.
            using (var smtp = new TcpListener(IPAddress.Loopback, 587))
            {
                // Port 587 on loopback now accepts the connection but never answers, so the send
                // stays open until the client is closed below.
                smtp.Start();
                DialogBox.CloseCurrentDialog();
                home.SendMail_Click();
                // The frame after the connection arrives must come within 5 seconds of the click,
                // which shows the send does not stall the game loop.
                var clock = Stopwatch.StartNew();
                Until(() => smtp.Pending());
                Engine.Frame();
                Assert.True(clock.Elapsed.TotalSeconds < 5, "the game froze for " + clock.Elapsed);
                // Closing the accepted connection must end in the same connection error as having
                // no server at all.
                smtp.AcceptTcpClient().Close();
                Until(() => LastMessage() == "Something went wrong. Please check your Internet connection and try again.");
            }
            Assert.Empty(Exceptions);
        }
    }
}
