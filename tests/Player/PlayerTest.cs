using System;
using System.IO;
using ServerlessBackend;
using UnityEngine;

namespace Tests.PlayerJobs
{
    /// <summary>Fresh engine, own persistent folder, a Client whose user id has no "@" (player data kept on the device only), game statics reset.</summary>
    public abstract class PlayerTest : IDisposable
    {
        readonly string folder = Path.Combine(Path.GetTempPath(), "player-tests-" + Guid.NewGuid().ToString("N"));

        protected PlayerTest()
        {
            Engine.Reset();
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", folder);
            JSON.SetJsonConverter(new Networking.JsonConverter());
            var client = new GameObject("SB").AddComponent<Client>();
            client.AppKey = "test-app";
            client.UserId = "driver";
            Game.Reset();
        }

        public void Dispose()
        {
            Engine.Reset();
            Game.Reset();
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", null);
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }
    }
}
