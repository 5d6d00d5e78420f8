// Stand-in for the game server's storage: users online, rooms and stored data, kept in memory,
// and the matching of the library's queries (Criteria of Key, Op, Value with SearchOp's meanings).
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Backend
{
    public sealed class User
    {
        public string ConnectionId, UserId, AppKey;
        public JObject Properties = new JObject();
        public List<string> Rooms = new List<string>();
        public DateTime? LastPong;
    }

    public sealed class Room
    {
        public string Name;
        public int MaxUsers;
        public bool IsVisible;
        public JObject PublicProperties = new JObject(), PrivateProperties = new JObject();
        public List<string> Users = new List<string>();
    }

    public sealed class StoredItem
    {
        public string Key;
        public JObject Item;
        public DateTime? ExpiresAt;
    }

    public sealed class World
    {
        public readonly object Lock = new object();
        /// <summary>Users online, by connection id.</summary>
        public readonly Dictionary<string, User> Users = new Dictionary<string, User>();
        public readonly Dictionary<string, Room> Rooms = new Dictionary<string, Room>();
        /// <summary>Stored items, by the item's type name.</summary>
        public readonly Dictionary<string, List<StoredItem>> Data = new Dictionary<string, List<StoredItem>>();

        public User FindUser(string userId)
        {
            return Users.Values.FirstOrDefault(u => u.UserId == userId);
        }

        public List<StoredItem> Items(string type)
        {
            List<StoredItem> items;
            if (!Data.TryGetValue(type, out items))
                Data[type] = items = new List<StoredItem>();
            items.RemoveAll(i => i.ExpiresAt < DateTime.UtcNow);
            return items;
        }

        /// <summary>Parses JSON text, keeping date-like strings as text.</summary>
        public static JObject Parse(string json)
        {
            return JObject.Load(new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None });
        }

        /// <summary>True when the value found for every criterion of the serialized query builder matches it.</summary>
        public static bool Matches(string query, Func<string, JToken> field)
        {
            var criteria = string.IsNullOrEmpty(query) ? null : Parse(query)["Criteria"];
            return criteria == null || criteria.All(c => Matches(field((string)c["Key"]), (int)c["Op"], c["Value"]));
        }

        static bool Matches(JToken actual, int op, JToken value)
        {
            if (actual == null)
                return false;
            switch (op)
            {
                case 0: return Compare(actual, value) == 0;
                case 1: return Compare(actual, value) != 0;
                case 2: return Compare(actual, value) > 0;
                case 3: return Compare(actual, value) >= 0;
                case 4: return Compare(actual, value) < 0;
                case 5: return Compare(actual, value) <= 0;
                case 6: return value.Any(v => Compare(actual, v) == 0);
                case 7: return !value.Any(v => Compare(actual, v) == 0);
                default: throw new ArgumentException("Unknown search operation " + op);
            }
        }

        /// <summary>Orders JSON values: missing first, numbers by value, the rest by their text.</summary>
        public static int Compare(JToken a, JToken b)
        {
            bool aNull = a == null || a.Type == JTokenType.Null, bNull = b == null || b.Type == JTokenType.Null;
            if (aNull || bNull)
                return aNull.CompareTo(bNull) * -1;
            if (IsNumber(a) && IsNumber(b))
                return a.Value<double>().CompareTo(b.Value<double>());
            return string.CompareOrdinal(a.ToString(), b.ToString());
        }

        static bool IsNumber(JToken t)
        {
            return t.Type == JTokenType.Integer || t.Type == JTokenType.Float;
        }

        public static IEnumerable<T> Page<T>(IEnumerable<T> items, int? page, int? perPage)
        {
            return page == null || perPage == null ? items : items.Skip(page.Value * perPage.Value).Take(perPage.Value);
        }
    }
}
