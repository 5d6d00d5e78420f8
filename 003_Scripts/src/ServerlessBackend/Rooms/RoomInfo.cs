/*
 * Client-side view of a room: Parse copies the name, sizes, visibility and user list from a
 * ServerRoomInfo and turns its public and private property dictionaries into TPublic and TPrivate
 * objects through QueryBuilderBase.FromDictionary, which is why both types carry the new()
 * constraint.
 */
using System.Collections.Generic;
using ServerlessBackend.Search;

namespace ServerlessBackend.Rooms {
    /// <summary>
    /// A room as the client sees it, its properties parsed from the server's dictionaries.
    /// </summary>
    public class RoomInfo<TPublic, TPrivate> where TPublic : new() where TPrivate : new() {
        public string Name { get; set; }
        public int MaxUsers { get; set; }
        public int CurrentUsers { get; set; }
        public bool IsVisible { get; set; }
        public TPublic PublicProperties { get; set; }
        public TPrivate PrivateProperties { get; set; }
        public List<string> Users { get; set; }

        /// <summary>
        /// Overwrites every property, so one RoomInfo can be refilled from newer server data.
        /// </summary>
        internal void Parse(ServerRoomInfo info) {
            Name = info.Name;
            MaxUsers = info.MaxUsers;
            CurrentUsers = info.CurrentUsers;
            IsVisible = info.IsVisible;
            Users = info.Users;
            PublicProperties = QueryBuilderBase<TPublic>.FromDictionary(info.PublicProperties);
            PrivateProperties = QueryBuilderBase<TPrivate>.FromDictionary(info.PrivateProperties);
        }
    }
}
