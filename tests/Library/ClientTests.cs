using System;
using ServerlessBackend;
using UnityEngine;
using Xunit;

namespace Tests.Library
{
    public class ClientTests : BackendTest
    {
        [Fact]
        public void ConnectsWithAppKeyAndUserIdAndDisconnects()
        {
            Connect("alice");
            Assert.Equal(1, UsersOnServer(u => u.UserId == "alice" && u.AppKey == "test-app"));

            Client.Disconnect();
            Assert.False(Client.IsConnected);
            // IsConnected is already false right after Disconnect, but the server drops the user
            // only later, so this waits for it.
            Until(() => UsersOnServer(u => true) == 0);

            Run(Client.Connect("bob", null, null));
            Assert.Equal(1, UsersOnServer(u => u.UserId == "bob"));
        }

        [Fact]
        public void ConnectionFailureEndsInErrorCallbacksAfterRequestTimeout()
        {
            // The elapsed-time assert below needs the failure to come no sooner than the 1-second
            // RequestTimeout set next.
            Server.Stop();
            Client.RequestTimeout = 1;
            bool errorCallback = false, connectedCallback = false, onError = false;
            Client.OnError = () => onError = true;
            Client.UserId = "alice";
            var start = DateTime.Now;

            Run(Client.Connect("alice", () => errorCallback = true, () => connectedCallback = true));
            Until(() => onError); // the refused connection may be reported after the timeout on a busy machine

            Assert.True(errorCallback && onError && !connectedCallback && !Client.IsConnected);
            Assert.True((DateTime.Now - start).TotalSeconds >= 1);
        }

        [Fact]
        public void ServerDisconnectSignalClosesTheClient()
        {
            Connect("alice");
            bool disconnected = false;
            Client.OnDisconnectedFromServer += () => disconnected = true;

            // A second connection under the same user id is what makes the server signal the first
            // client to disconnect.
            using (new SecondUser(Server, "alice"))
                Until(() => disconnected);

            Assert.False(Client.IsConnected);
        }

        [Fact]
        public void OfflineModeConnectsNothing()
        {
            Client.Mode = Mode.Offline;
            bool called = false;

            Run(Client.Connect("alice", () => called = true, () => called = true));

            Assert.False(Client.IsConnected || called);
            // Offline mode must not reach the running server at all.
            Assert.Equal(0, UsersOnServer(u => true));
        }

        [Fact]
        public void ApplicationTimeFollowsServerAndPingIsAnsweredWithPong()
        {
            Connect("alice");

            // ApplicationTime is in Unix seconds and follows the server, so it must come within 2
            // seconds of local UTC time.
            Until(() => Math.Abs(Client.ApplicationTime - DateTimeOffset.UtcNow.ToUnixTimeSeconds()) <= 2);
            Until(() => UsersOnServer(u => u.UserId == "alice" && u.LastPong != null) == 1);
        }
    }

    public class CoroutinerTests : BackendTest
    {
        [Fact]
        public void RunsCoroutinesInOrderThenTheCallback()
        {
            var log = new System.Collections.Generic.List<string>();

            // Step a1 waits 0.05 seconds and a frame before adding a2, so this order holds only if
            // b starts after the first routine has finished.
            Coroutiner.RunCoroutine(new[] { Step(log, "a1", "a2"), Step(log, "b", null) }, () => log.Add("done"));
            Until(() => log.Contains("done"));

            Assert.Equal(new[] { "a1", "a2", "b", "done" }, log);
        }

        static System.Collections.IEnumerator Step(System.Collections.Generic.List<string> log, string first, string second)
        {
            log.Add(first);
            yield return new WaitForSeconds(0.05f);
            yield return null;
            if (second != null)
                log.Add(second);
        }
    }
}
