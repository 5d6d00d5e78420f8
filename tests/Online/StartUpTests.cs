/*
 * Checks how the SBInit start-up object connects: with the user id stored in PlayerPrefs, again
 * after the application pauses and regains focus, and with no server, where the offline dialog
 * must show once. OfflineDialogs counts the Text objects showing the offline message.
 */
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Networking;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Online
{
    public class StartUpTests : OnlineTest
    {
        const string OfflineMessage = "Failed to connect to the internet, you will be playing offline.";

        static void Send(SBInit init, string message, bool value)
        {
            // The pause and focus handlers are non-public instance methods, so they are invoked by
            // reflection the way the engine would send them.
            typeof(SBInit).GetMethod(message, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(init, new object[] { value });
        }

        static int OfflineDialogs()
        {
            return Object.FindObjectsOfType<Text>().Count(t => t.text == OfflineMessage);
        }

        [Fact]
        public void ConnectsWithTheStoredUserId()
        {
            StartGame("anna@race.com");

            Assert.Equal("anna@race.com", ConnectionManager.UserId);
            Assert.Equal(0, OfflineDialogs());
        }

        [Fact]
        public void ReconnectsWhenTheApplicationComesBack()
        {
            var init = StartGame("anna@race.com").GetComponent<SBInit>();
            // One frame lets SBInit finish starting before it is paused.
            Engine.Frame();

            Send(init, "OnApplicationPause", true);
            Until(() => UsersOnServer(u => u.UserId == "anna@race.com") == 0);
            Assert.False(ConnectionManager.IsConnected);

            Send(init, "OnApplicationFocus", true);
            Until(() => ConnectionManager.IsConnected && UsersOnServer(u => u.UserId == "anna@race.com") == 1);
            Assert.Equal(0, OfflineDialogs());
        }

        [Fact]
        public void WithoutServerTheOfflineDialogShowsOnce()
        {
            // Port 0 gets a free loopback port; the listener is stopped again, so the URL points
            // at a port nothing listens on.
            var port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            Client.ConnectionUrl = "http://127.0.0.1:" + ((IPEndPoint)port.LocalEndpoint).Port;
            port.Stop();
            // A one-second timeout makes the connection fail quickly.
            Client.RequestTimeout = 1;
            PlayerPrefs.SetString("UserId", "anna@race.com");

            new GameObject("SBInit").AddComponent<SBInit>();
            Until(() => OfflineDialogs() > 0);
            // The extra 3 s show that later failures add no second dialog.
            Wait(3);

            Assert.Equal(1, OfflineDialogs());
            Assert.False(ConnectionManager.IsConnected);
        }
    }
}
