using System.Collections.Generic;
using ServerlessBackend.Search;

namespace ServerlessBackend.Users
{
    /// <summary>
    /// UserInfo class to be used on the client side.
    /// </summary>
    /// <typeparam name="TProperties"></typeparam>
    public class UserInfo<TProperties> where TProperties : new()
    {
        public string UserId { get; set; }
        public List<string> Rooms { get; set; }
        public TProperties Properties { get; set; }

        internal void Parse(ServerUserInfo info)
        {
            UserId = info.UserId;
            // Shares the same list instance as info rather than copying it.
            Rooms = info.Rooms;
            Properties = QueryBuilderBase<TProperties>.FromDictionary(info.Properties);
        }
    }

    /// <summary>
    /// Class used to parse the server response into object
    /// The properties is a dictionary
    /// </summary>
    internal class ServerUserInfo
    {
        public string UserId { get; set; }
        public Dictionary<string, object> Properties { get; set; }
        public List<string> Rooms { get; set; }

        public ServerUserInfo()
        {
            // Starts empty so Properties is non-null unless it is later set to null.
            Properties = new Dictionary<string, object>();
        }
    }
}
