// Stand-in for the game server's "commonHub": every method the ServerlessBackend library calls,
// each answering { Success, Result } with Result the text the client parses.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Backend
{
    public sealed class CommonHub : Hub
    {
        // The library's BroadcastType values.
        const int Broadcast = 0, UserJoinedRoom = 1, UserLeftRoom = 2, RoomPrivatePropertiesSet = 3, ReceiveRoomInfo = 4, ReceiveRoomVisible = 6;

        readonly World world;

        public CommonHub(World world) { this.world = world; }

        static object Answer(bool success, string result = null)
        {
            return new { Success = success, Result = result };
        }

        User Me { get { return world.Users[Context.ConnectionId]; } }

        #region Connection

        public override async Task OnConnectedAsync()
        {
            var headers = Context.GetHttpContext().Request.Headers;
            var user = new User { ConnectionId = Context.ConnectionId, UserId = headers["UserId"], AppKey = headers["AppKey"] };
            User older;
            lock (world.Lock)
            {
                older = world.FindUser(user.UserId);
                if (older != null)
                    world.Users.Remove(older.ConnectionId);
                world.Users[user.ConnectionId] = user;
            }
            if (older != null)
            {
                await LeaveAllRooms(older);
                await Clients.Client(older.ConnectionId).SendAsync("Disconnect");
            }
            await Clients.Caller.SendAsync("ReceiveApplicationTime", DateTimeOffset.UtcNow.ToUnixTimeSeconds());
        }

        public override async Task OnDisconnectedAsync(Exception exception)
        {
            User user;
            lock (world.Lock)
            {
                if (world.Users.TryGetValue(Context.ConnectionId, out user))
                    world.Users.Remove(Context.ConnectionId);
            }
            if (user != null)
                await LeaveAllRooms(user);
        }

        public void Pong(long ping)
        {
            lock (world.Lock)
                Me.LastPong = DateTime.UtcNow;
        }

        #endregion
        #region Users

        static JObject Info(User u)
        {
            return new JObject { ["UserId"] = u.UserId, ["Properties"] = u.Properties, ["Rooms"] = new JArray(u.Rooms) };
        }

        public object GetUsersCount()
        {
            lock (world.Lock)
                return Answer(true, world.Users.Count.ToString());
        }

        public object GetUsersInfo(List<string> ids)
        {
            lock (world.Lock)
                return Answer(true, new JArray(world.Users.Values.Where(u => ids.Contains(u.UserId)).Select(Info)).ToString());
        }

        public object GetAllUsers(string query, int? page, int? perPage)
        {
            lock (world.Lock)
            {
                var users = world.Users.Values.Where(u => World.Matches(query, key => u.Properties[key]));
                return Answer(true, new JArray(World.Page(users, page, perPage).Select(Info)).ToString());
            }
        }

        public object SetUserProperties(string properties)
        {
            lock (world.Lock)
                Me.Properties = World.Parse(properties);
            return Answer(true);
        }

        public object SetUserId(string userId)
        {
            lock (world.Lock)
            {
                var me = Me;
                foreach (var name in me.Rooms)
                {
                    var users = world.Rooms[name].Users;
                    users[users.IndexOf(me.UserId)] = userId;
                }
                me.UserId = userId;
            }
            return Answer(true, userId);
        }

        public async Task<object> SendMessage(List<string> ids, JArray data)
        {
            string sender;
            List<User> targets;
            lock (world.Lock)
            {
                sender = Me.UserId;
                targets = world.Users.Values.Where(u => ids.Contains(u.UserId)).ToList();
            }
            foreach (var target in targets)
                await Clients.Client(target.ConnectionId).SendAsync("SendMessage", sender, target.UserId, data);
            return Answer(true);
        }

        #endregion
        #region Rooms

        static JObject Info(Room r, bool member)
        {
            var info = new JObject { ["Name"] = r.Name, ["MaxUsers"] = r.MaxUsers, ["CurrentUsers"] = r.Users.Count, ["IsVisible"] = r.IsVisible, ["PublicProperties"] = r.PublicProperties };
            if (member)
            {
                info["PrivateProperties"] = r.PrivateProperties;
                info["Users"] = new JArray(r.Users);
            }
            return info;
        }

        /// <summary>Connection ids of the room's members.</summary>
        List<string> Members(Room room)
        {
            return world.Users.Values.Where(u => room.Users.Contains(u.UserId)).Select(u => u.ConnectionId).ToList();
        }

        Task SendToRoom(IEnumerable<string> members, string room, string userId, int type, JArray data)
        {
            return Clients.Clients(members.ToList()).SendAsync("Broadcast", room, userId, type, data);
        }

        /// <summary>Adds the caller to the room (under the lock); null when full or already in.</summary>
        Func<Task> Join(Room room)
        {
            var me = Me;
            if (room.Users.Count >= room.MaxUsers || room.Users.Contains(me.UserId))
                return null;
            room.Users.Add(me.UserId);
            me.Rooms.Add(room.Name);
            var info = Info(room, true).ToString(Formatting.None);
            var members = Members(room);
            return async () =>
            {
                await SendToRoom(new[] { me.ConnectionId }, room.Name, me.UserId, ReceiveRoomInfo, new JArray(info));
                await SendToRoom(members, room.Name, me.UserId, UserJoinedRoom, new JArray());
            };
        }

        async Task LeaveAllRooms(User user)
        {
            foreach (var name in user.Rooms.ToList())
                await Leave(user, name);
        }

        async Task<bool> Leave(User user, string name)
        {
            List<string> members;
            lock (world.Lock)
            {
                Room room;
                if (!world.Rooms.TryGetValue(name, out room) || !room.Users.Remove(user.UserId))
                    return false;
                user.Rooms.Remove(name);
                if (room.Users.Count == 0)
                    world.Rooms.Remove(name);
                members = Members(room);
            }
            await SendToRoom(members, name, user.UserId, UserLeftRoom, new JArray());
            return true;
        }

        /// <summary>The caller's room of that name; null when the caller is not a member.</summary>
        Room MyRoom(string name)
        {
            Room room;
            return name != null && world.Rooms.TryGetValue(name, out room) && room.Users.Contains(Me.UserId) ? room : null;
        }

        public async Task<object> CreateRoom(string roomInfo)
        {
            var info = World.Parse(roomInfo);
            Func<Task> joined;
            lock (world.Lock)
            {
                var room = new Room
                {
                    Name = (string)info["Name"], MaxUsers = (int)info["MaxUsers"], IsVisible = (bool)info["IsVisible"],
                    PublicProperties = info["PublicProperties"] as JObject ?? new JObject(),
                    PrivateProperties = info["PrivateProperties"] as JObject ?? new JObject()
                };
                if (string.IsNullOrEmpty(room.Name) || room.MaxUsers <= 0 || world.Rooms.ContainsKey(room.Name))
                    return Answer(false, "Unable to create room");
                world.Rooms[room.Name] = room;
                joined = Join(room);
            }
            await joined();
            return Answer(true);
        }

        public async Task<object> JoinRoom(string name)
        {
            Func<Task> joined = null;
            lock (world.Lock)
            {
                Room room;
                if (world.Rooms.TryGetValue(name, out room))
                    joined = Join(room);
            }
            if (joined == null)
                return Answer(false, "Unable to join room");
            await joined();
            return Answer(true);
        }

        public async Task<object> JoinRandomRoom(string query)
        {
            Func<Task> joined = null;
            lock (world.Lock)
            {
                foreach (var room in world.Rooms.Values.Where(r => r.IsVisible && World.Matches(query, key => r.PublicProperties[key])).ToList())
                    if ((joined = Join(room)) != null)
                        break;
            }
            if (joined != null)
                await joined();
            return Answer(true, joined != null ? "True" : "False");
        }

        public async Task<object> LeaveRoom(string name)
        {
            User me;
            lock (world.Lock)
                me = Me;
            return await Leave(me, name) ? Answer(true) : Answer(false, "Not in room");
        }

        public object GetAllRooms(string query, int? page, int? perPage)
        {
            lock (world.Lock)
            {
                var rooms = world.Rooms.Values.Where(r => r.IsVisible && World.Matches(query, key => r.PublicProperties[key]));
                return Answer(true, new JArray(World.Page(rooms, page, perPage).Select(r => Info(r, false))).ToString());
            }
        }

        async Task<object> ToRoom(string name, int type, Action<Room> change, JArray data)
        {
            List<string> members;
            string userId;
            lock (world.Lock)
            {
                var room = MyRoom(name);
                if (room == null)
                    return Answer(false, "Not in room");
                change(room);
                members = Members(room);
                userId = Me.UserId;
            }
            await SendToRoom(members, name, userId, type, data);
            return Answer(true);
        }

        public Task<object> SetRoomVisible(string name, bool visible)
        {
            return ToRoom(name, ReceiveRoomVisible, r => r.IsVisible = visible, new JArray(visible ? "1" : "0"));
        }

        public Task<object> SetRoomPrivateProperties(string roomInfo)
        {
            var info = World.Parse(roomInfo);
            var properties = info["PrivateProperties"] as JObject ?? new JObject();
            return ToRoom((string)info["Name"], RoomPrivatePropertiesSet, r => r.PrivateProperties = properties, new JArray(properties));
        }

        public Task<object> BroadcastReliable(string name, JArray args)
        {
            return ToRoom(name, Broadcast, r => { }, args);
        }

        public Task BroadcastUnreliable(string name, JArray args)
        {
            return ToRoom(name, Broadcast, r => { }, args);
        }

        #endregion
        #region Data

        /// <summary>Stores the item, replacing the stored one of the same type and key; Result is the item's _id.</summary>
        public object StoreData(string type, string key, string item, bool keepOnExpire, long expirationSeconds)
        {
            var obj = World.Parse(item);
            lock (world.Lock)
            {
                var items = world.Items(type);
                var stored = string.IsNullOrEmpty(key) ? null : items.FirstOrDefault(i => i.Key == key);
                string id = stored != null ? (string)stored.Item["_id"] : (string)obj["_id"];
                if (string.IsNullOrEmpty(id))
                    id = Guid.NewGuid().ToString("N");
                obj["_id"] = id;
                if (stored == null)
                    items.Add(stored = new StoredItem());
                stored.Key = string.IsNullOrEmpty(key) ? id : key;
                stored.Item = obj;
                stored.ExpiresAt = !keepOnExpire && expirationSeconds > 0 ? DateTime.UtcNow.AddSeconds(expirationSeconds) : (DateTime?)null;
                return Answer(true, id);
            }
        }

        /// <summary>Result is the JSON list of the matching items, sorted (0 ascending, 1 descending) and paginated.</summary>
        public object FindData(string type, string query, string sortField, int sortOrder, int? page, int? perPage)
        {
            lock (world.Lock)
            {
                var items = world.Items(type).Select(i => i.Item).Where(i => World.Matches(query, key => i.SelectToken(key)));
                if (!string.IsNullOrEmpty(sortField))
                {
                    var comparer = Comparer<JToken>.Create(World.Compare);
                    items = sortOrder == 0 ? items.OrderBy(i => i.SelectToken(sortField), comparer) : items.OrderByDescending(i => i.SelectToken(sortField), comparer);
                }
                return Answer(true, new JArray(World.Page(items, page, perPage)).ToString(Formatting.None));
            }
        }

        public object DeleteData(string type, string id)
        {
            lock (world.Lock)
                return world.Items(type).RemoveAll(i => (string)i.Item["_id"] == id) > 0 ? Answer(true) : Answer(false, "Not found");
        }

        #endregion
    }
}
