using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Networking;
using Networking.Models;
using Newtonsoft.Json.Linq;
using ServerlessBackend;
using Tests.Library;
using UnityEngine;
using Xunit;

namespace Tests.Online
{
    /// <summary>
    /// The game's online jobs against the server stand-in: the game side is started as its first scene does
    /// (an SBInit object); other players are SecondUser connections.
    /// </summary>
    public abstract class OnlineTest : BackendTest
    {
        /// <summary>Reads the player's data as the menus do and waits until it is loaded.</summary>
        protected static void LoadPlayer()
        {
            // Only the read of playerData matters here: it starts the load the way the menus do,
            // and GetType just gives the expression a use.
            PlayerData.playerData.GetType();
            // The loading flag is private, so it is read by reflection; a null value means no load
            // is in progress.
            var loading = typeof(PlayerData).GetField("PlayerDataIsLoading", BindingFlags.Static | BindingFlags.NonPublic);
            Until(() => loading.GetValue(null) == null);
        }

        /// <summary>Calls a job that answers through a callback and returns its answer.</summary>
        protected static T Call<T>(Action<Action<T>> job, float timeout = 10)
        {
            // The job may answer synchronously inside the call. In that case done is already true
            // and RunUntil returns at once.
            bool done = false;
            T answer = default(T);
            job(a => { answer = a; done = true; });
            // The timeout is in engine seconds. If the job never calls back, the test fails with
            // "no answer" instead of returning default(T).
            Assert.True(Engine.RunUntil(() => done, timeout), "no answer");
            return answer;
        }

        protected static void Wait(float seconds)
        {
            // The condition is never true, so the engine always runs for the whole period and the
            // result is ignored.
            Engine.RunUntil(() => false, seconds);
        }

        /// <summary>Another player online, with the name the game shows for it.</summary>
        protected SecondUser Player(string userId, string name)
        {
            var user = new SecondUser(Server, userId);
            // The keys follow the "Type.Field" form the game reads user properties in, with "Type"
            // naming that form.
            var properties = new JObject { ["Type"] = "UserProperties", ["UserProperties.Name"] = name, ["UserProperties.UserId"] = userId };
            Assert.True((bool)user.Call("SetUserProperties", properties.ToString())["Success"]);
            return user;
        }

        protected List<JObject> Items<T>()
        {
            // The copies are made under the world lock, so the test can inspect them while the
            // server keeps changing the originals.
            lock (Server.World.Lock)
                return Server.World.Items(typeof(T).FullName).Select(i => (JObject)i.Item.DeepClone()).ToList();
        }

        protected List<string> RoomUsers(string room)
        {
            // An unknown room gives an empty list instead of failing, so waits for a room to empty
            // also pass once it is gone.
            lock (Server.World.Lock)
                return Server.World.Rooms.TryGetValue(room, out var r) ? r.Users.ToList() : new List<string>();
        }

        /// <summary>
        /// Unix seconds, the same unit CreateRoom stores as HostTime.
        /// </summary>
        protected static long Now { get { return DateTimeOffset.UtcNow.ToUnixTimeSeconds(); } }

        /// <summary>Creates a room as the game's SessionManager describes its games.</summary>
        protected static void CreateRoom(SecondUser host, string name, int gameId, SessionType type, int region, int division, string tracks, long hostTime, int maxUsers = 8)
        {
            // Every game field is flattened under this prefix. "Public" and "Private" name the
            // nested types the game reads the properties back into.
            const string k = "CreateGameModelSerializable.";
            var game = new JObject
            {
                [k + "GameId"] = gameId, [k + "NumberOfLaps"] = 2, [k + "NumberOfPlayers"] = 8, [k + "Region"] = region, [k + "Division"] = division,
                [k + "Tracks"] = tracks, [k + "HostTime"] = hostTime, [k + "GameType"] = 0, [k + "SessionType"] = (int)type, [k + "Penalties"] = true,
                ["Public"] = "Networking.SessionManager+CreateGameModelSerializable", ["Private"] = "Networking.SessionManager+RoomPrivateProperties"
            };
            var room = new JObject { ["Name"] = name, ["MaxUsers"] = maxUsers, ["IsVisible"] = true, ["PublicProperties"] = game, ["PrivateProperties"] = new JObject() };
            Assert.True((bool)host.Call("createRoom", room.ToString())["Success"]);
        }

        protected JObject RoomProperties(Func<string, bool> which)
        {
            lock (Server.World.Lock)
                return Server.World.Rooms.Values.Where(r => which(r.Name)).Select(r => r.PublicProperties).SingleOrDefault();
        }

        protected const int Friend = (int)Networking.NotificationType.Friend, Game = (int)Networking.NotificationType.Game;
        protected const int Received = (int)FriendNotificationType.FriendRequestReceived, Accepted = (int)FriendNotificationType.FriendRequestAccepted;

        /// <summary>Sends a user message as the game's FriendManager does.</summary>
        protected static void Tell(SecondUser from, string to, params object[] data)
        {
            Assert.True((bool)from.Call("SendMessage", new List<string> { to }, new JArray(data))["Success"]);
        }

        /// <summary>A message (sender, target, data) the player got whose data starts with the given values.</summary>
        protected static JArray MessageTo(SecondUser user, params int[] start)
        {
            JArray found = null;
            // Each poll scans every message received so far, so an older matching message is also
            // accepted.
            Until(() => (found = user.Messages.FirstOrDefault(m => Starts((JArray)m[2], start))) != null);
            return found;
        }

        /// <summary>A room event (room, user, type, data) the player got from that user whose data starts with the given values.</summary>
        protected static JArray BroadcastTo(SecondUser user, string from, int type, params int[] start)
        {
            JArray found = null;
            Until(() => (found = user.Broadcasts.FirstOrDefault(b => (string)b[1] == from && (int)b[2] == type && Starts((JArray)b[3], start))) != null);
            return found;
        }

        static bool Starts(JArray data, int[] start)
        {
            // Data shorter than start, or a non-integer in a compared slot, never matches; an
            // empty start matches any data.
            return data.Count >= start.Length && start.Select((v, i) => data[i].Type == JTokenType.Integer && (int)data[i] == v).All(b => b);
        }
    }
}
