/*
 * Transfer shape for a room sent to and received from the server, with public and private
 * properties held as flat dictionaries. The constructor starts both dictionaries empty so keys can
 * be added without null checks.
 */
using System.Collections.Generic;

namespace ServerlessBackend.Rooms {

    
    class ServerRoomInfo {
        public string Name { get; set; }
        public int MaxUsers { get; set; }
        public int CurrentUsers { get; set; }
        public bool IsVisible { get; set; }
        public Dictionary<string, object> PublicProperties { get; set; }
        public Dictionary<string, object> PrivateProperties { get; set; }
        public List<string> Users { get; set; }
        public ServerRoomInfo() {
            PublicProperties = new Dictionary<string, object>();
            PrivateProperties = new Dictionary<string, object>();
        }
    }
}
