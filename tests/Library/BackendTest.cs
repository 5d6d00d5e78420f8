using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using ServerlessBackend;
using UnityEngine;
using Xunit;

namespace Tests.Library
{
    /// <summary>
    /// Each test: a fresh engine, its own persistent data folder, the game's statics reset, a Client on a GameObject
    /// as a scene would have it and, unless the test starts without, the server stand-in on a free loopback port with the Client pointed at it.
    /// </summary>
    public abstract class BackendTest : IDisposable
    {
        protected global::Backend.Server Server;
        protected readonly Client Client;
        /// <summary>
        /// xUnit makes a new instance per test, so each test gets its own folder.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), "sb-tests-" + Guid.NewGuid().ToString("N"));

        protected BackendTest(bool server = true)
        {
            // Runs first, so objects left by an earlier test are gone before the Client is made.
            Engine.Reset();
            var statics = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static;
            // These Client statics outlive any instance; cleared so an earlier test's connecting
            // state and queued callbacks do not reach this one.
            typeof(Client).GetField("isConnecting", statics).SetValue(null, false);
            ((IList)typeof(Client).GetField("OnConnectedActionCallbacks", statics).GetValue(null)).Clear();
            ((IList)typeof(Client).GetField("OnConnectedErrorCallbacks", statics).GetValue(null)).Clear();
            // Set before the Client is made and the game reset.
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", folder);
            JSON.SetJsonConverter(new Networking.JsonConverter());
            Client = new GameObject("SB").AddComponent<Client>();
            Client.AppKey = "test-app";
            Client.RequestTimeout = 5;
            if (server)
                StartServer();
            // Runs last, so the test starts with empty Logs and Exceptions, and game statics are
            // cleared after the setup above.
            Game.Reset();
        }

        /// <summary>Starts the server stand-in and points the Client at it.</summary>
        protected void StartServer()
        {
            // Port 0 lets the system pick a free port; Server.Url then holds the one actually
            // bound.
            Server = global::Backend.Server.Start("http://127.0.0.1:0", 0.5);
            Client.ConnectionUrl = Server.Url;
        }

        public void Dispose()
        {
            // Server is null when the test started without one and never called StartServer.
            Server?.Dispose();
            Engine.Reset();
            Game.Reset();
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", null);
            // The folder exists only if something wrote to it.
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }

        /// <summary>Runs the routine through the Coroutiner until it ends.</summary>
        protected static void Run(IEnumerator routine)
        {
            bool done = false;
            Coroutiner.RunCoroutine(routine, () => done = true);
            // Fails the test instead of hanging when the routine never calls back.
            Assert.True(Engine.RunUntil(() => done, 15), "routine did not end");
        }

        protected static void Until(Func<bool> condition)
        {
            Assert.True(Engine.RunUntil(condition, 10), "condition not reached");
        }

        protected void Connect(string userId)
        {
            Client.UserId = userId;
            Run(Client.Connect(userId, null, null));
            Assert.True(Client.IsConnected);
        }

        /// <summary>Starts the game's first scene with the stored user id (none: a new one), until connected and given the server time.</summary>
        protected GameObject StartGame(string userId = null)
        {
            if (userId != null)
                PlayerPrefs.SetString("UserId", userId);
            var scene = Player.Program.LoadFirstScene();
            // Requires exactly one server user with the game's id, so a second connection under
            // the same id keeps this from being met.
            Until(() => Networking.ConnectionManager.IsConnected && UsersOnServer(u => u.UserId == Networking.ConnectionManager.UserId) == 1);
            Until(() => Networking.ConnectionManager.ApplicationTime > 1000000);
            return scene;
        }

        protected int UsersOnServer(Func<global::Backend.User, bool> which)
        {
            // Taken under the world's lock, since server threads change Users while the test reads
            // it.
            lock (Server.World.Lock)
                return Server.World.Users.Values.Count(which);
        }
    }

    /// <summary>Another player: a plain SignalR connection to the same server calling the hub as the library does.</summary>
    public sealed class SecondUser : IDisposable
    {
        readonly HubConnection connection;
        public readonly System.Collections.Concurrent.ConcurrentQueue<JArray> Broadcasts = new System.Collections.Concurrent.ConcurrentQueue<JArray>();
        public readonly System.Collections.Concurrent.ConcurrentQueue<JArray> Messages = new System.Collections.Concurrent.ConcurrentQueue<JArray>();

        public SecondUser(global::Backend.Server server, string userId)
        {
            var builder = new HubConnectionBuilder()
                .WithUrl(server.Url + "/signalr/commonHub", o => o.Headers["UserId"] = userId)
                .AddNewtonsoftJsonProtocol(o => o.PayloadSerializerSettings.ContractResolver = new DefaultContractResolver());
            connection = builder.Build();
            // Each callback's arguments are kept in arrival order as one JArray.
            connection.On<string, string, int, JArray>("Broadcast", (room, user, type, data) => Broadcasts.Enqueue(new JArray(room, user, type, data)));
            connection.On<string, string, JArray>("SendMessage", (sender, target, data) => Messages.Enqueue(new JArray(sender, target, data)));
            connection.StartAsync().Wait();
        }

        /// <summary>Calls the hub method and returns its { Success, Result }.</summary>
        public JObject Call(string method, params object[] args)
        {
            // Runs on the thread pool and blocks for the result; a failing call surfaces as an
            // AggregateException.
            return Task.Run(() => connection.InvokeCoreAsync<JObject>(method, args)).Result;
        }

        /// <summary>Stores an item as the library does (typed by the class's full name, keyed by its GetKey).</summary>
        public void Store(ServerlessBackend.Data.DataBase item)
        {
            var key = item.GetKey();
            // A null key is sent as null rather than as a string.
            Assert.True((bool)Call("StoreData", item.GetType().FullName, key == null ? null : key.ToString(), JSON.Serialize(item), true, 0L)["Success"]);
        }

        public void Dispose()
        {
            connection.DisposeAsync().AsTask().Wait();
        }
    }
}
