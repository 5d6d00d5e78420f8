/*
 * Wraps one multiplayer room on a SignalR hub. Public coroutines send hub calls to create, join,
 * leave, find and update rooms, and server-pushed "Broadcast" messages keep the local users,
 * properties and visibility in step with the server. Every waiting operation uses the same small
 * state machine: wait until State is Done, mark it InProgress with a fresh LastOpResult, call the
 * hub, poll each frame until onRoomResult or onRoomOpFailed sets ResponseReceived, then return
 * State to Done. As a result, waiting operations on one instance queue behind each other instead
 * of overlapping. Property objects travel as flat dictionaries built by QueryBuilderBase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BestHTTP.SignalR.Hubs;
using BestHTTP.SignalR.Messages;
using ServerlessBackend.Common;
using ServerlessBackend.Search;
using UnityEngine.Events;

namespace ServerlessBackend.Rooms {
    /// <summary>
    /// Both property types need a parameterless constructor because QueryBuilderBase.FromDictionary
    /// creates fresh instances of them when server data is read back.
    /// </summary>
    public class Room<TPublic, TPrivate> where TPublic : new() where TPrivate : new() {
        /// <summary>
        /// Replaced at the start of every waiting operation and filled in by the hub callbacks, so
        /// read it only after the coroutine has finished.
        /// </summary>
        public OperationResult LastOpResult;

        public TPublic PublicProperties { get; private set; }
        public TPrivate PrivateProperties { get; private set; }

        public string Name { get; private set; }
        public HashSet<string> Users { get; private set; }
        public bool IsVisible { get; private set; }
        public int MaxUsers { get; private set; }

        /// <summary>
        /// Set by onRoomResult for create, join and leave; by FromRoomInfo; and forced to true by a
        /// ReceiveRoomInfo broadcast.
        /// </summary>
        private bool joined { get; set; }

        public bool Joined {
            get { return joined; }
        }

        /// <summary>
        /// Cycles Done, then InProgress, then ResponseReceived, then back to Done. Coroutines wait
        /// on it both before claiming an operation and while waiting for its reply.
        /// </summary>
        public Progress State = Progress.Done;

        private Client client {
            // Looked up on every access instead of being stored in a field.
            get { return Client.GetInstance(true); }
        }

        /// <summary>
        /// Builds a room that is meant to be created. Users starts empty, PrivateProperties keeps
        /// its default value and the room is not joined.
        /// </summary>
        public Room(string roomName, int maxUsers, bool isVisible, TPublic publicProperties) {
            Name = roomName;
            MaxUsers = maxUsers;
            IsVisible = isVisible;
            PublicProperties = publicProperties;
            Users = new HashSet<string>();

            RegisterCallbacks();
        }

        /// <summary>
        /// Builds a room from server or search data. The hub handler is registered before the
        /// fields are loaded.
        /// </summary>
        internal Room(RoomInfo<TPublic, TPrivate> roomInfo) {
            RegisterCallbacks();
            FromRoomInfo(roomInfo);
        }

        private void FromRoomInfo(RoomInfo<TPublic, TPrivate> roomInfo) {
            Name = roomInfo.Name;
            MaxUsers = roomInfo.MaxUsers;
            IsVisible = roomInfo.IsVisible;
            PrivateProperties = roomInfo.PrivateProperties;
            PublicProperties = roomInfo.PublicProperties;
            // A server record that carries a user list counts as joined. A null list leaves the
            // room unjoined with an empty Users set.
            joined = roomInfo.Users != null;

            Users = new HashSet<string>();
            if (roomInfo.Users != null) {
                foreach (var user in roomInfo.Users) {
                    Users.Add(user);
                }
            }
        }

        #region CoroutineHelpers
        /// <summary>
        /// If State is already Done, this claims the operation in the same frame without yielding.
        /// That way a second coroutine started right after it sees InProgress and keeps waiting.
        /// </summary>
        private IEnumerator SetOpInProgressState(Operation lastOp) {
            while (State != Progress.Done) {
                yield return null;
            }
            State = Progress.InProgress;
            LastOpResult = new OperationResult(lastOp);
        }

        private void ResetState() {
            State = Progress.Done;
        }
        #endregion

        #region ConversionHelpers
        private ServerRoomInfo GetRoomInfo(bool includePrivateProperties) {
            ServerRoomInfo srvInfo = new ServerRoomInfo();
            srvInfo.MaxUsers = MaxUsers;
            // -1 is sent when Users is null.
            srvInfo.CurrentUsers = Users == null ? -1 : Users.Count;
            srvInfo.Name = Name;
            if (PublicProperties != null) {
                srvInfo.PublicProperties = QueryBuilderBase<TPublic>.ToDictionary(PublicProperties);
            }
            // These two keys match the first two criteria RoomQueryBuilder adds, so searches only
            // return rooms built with the same property types. FromDictionary strips them again on
            // the way back. When PublicProperties is null, the empty dictionary from
            // ServerRoomInfo's constructor receives them, so only these two keys are sent.
            srvInfo.PublicProperties.Add("Public", typeof(TPublic).FullName);
            srvInfo.PublicProperties.Add("Private", typeof(TPrivate).FullName);
            if (includePrivateProperties) {
                srvInfo.PrivateProperties = QueryBuilderBase<TPrivate>.ToDictionary(PrivateProperties);
            }

            return srvInfo;
        }

        /// <summary>
        /// Sends only the name and the private dictionary. The other ServerRoomInfo fields keep
        /// their constructor defaults.
        /// </summary>
        private ServerRoomInfo GetRoomPrivateInfo(TPrivate privateProperties) {
            ServerRoomInfo srvInfo = new ServerRoomInfo();
            srvInfo.Name = Name;
            srvInfo.PrivateProperties = QueryBuilderBase<TPrivate>.ToDictionary(privateProperties);

            return srvInfo;
        }

        #endregion

        #region public methods

        /// <summary>
        /// The room does not need to be joined; the instance only serves as the channel for the
        /// query. On return, Result holds one of four things: an empty list when not connected,
        /// null when the call or parsing failed, an empty list when the server succeeded with an
        /// empty result string, otherwise the parsed rooms.
        /// </summary>
        public IEnumerator FindRooms(RoomQueryBuilder<TPublic, TPrivate> queryBuilder, int? page = null, int? perPage = null) {
            yield return client.StartCoroutine(SetOpInProgressState(Operation.GetRoomsInfo));

            Result = new List<RoomInfo<TPublic, TPrivate>>();
            // Cleared explicitly so that a call skipped because the client is disconnected reports
            // failure.
            LastOpResult.Success = false;

            if (client.IsConnected) {
                string queryString = queryBuilder.Serialize();
                client.Hub.Call("GetAllRooms",
                    onRoomResult,
                    onRoomOpFailed,
                    new object[] { queryString, page, perPage }
                );

                while (State != Progress.ResponseReceived) {
                    yield return null;
                }
                ParseFindResult();
                // Example: the server answers Success true with Result "". ParseFindResult sets
                // Result to null, and this line turns it into an empty list, so null means failure
                // only.
                if (LastOpResult.Success && Result == null) {
                    Result = new List<RoomInfo<TPublic, TPrivate>>();
                }
            }

            ResetState();
        }

        public IEnumerator CreateRoom() {
            // Because this is an iterator, the exception is raised on the first MoveNext,
            // typically inside StartCoroutine, not at the CreateRoom call itself.
            if (MaxUsers <= 0) {
                throw new Exception("Unable to create room with 0 max users");
            }

            yield return client.StartCoroutine(SetOpInProgressState(Operation.CreateRoom));

            if (client.IsConnected && !Joined) {
                // Private properties are left out when creating. They can be sent afterwards with
                // SetPrivateProperties.
                string roomPropStr = JSON.Serialize(GetRoomInfo(false));

                client.Hub.Call("createRoom",
                    onRoomResult,
                    onRoomOpFailed,
                    new object[] { roomPropStr });

                while (State != Progress.ResponseReceived) {
                    yield return null;
                }

                // onRoomResult has already set joined from the reply. The local user id is added
                // here because no other line adds it after creation.
                if (Joined) {
                    Users.Add(client.UserId);
                }
            }

            ResetState();
        }

        /// <summary>
        /// Unlike CreateRoom, this does not add the local user to Users. Users only changes later
        /// through UserJoinedRoom or ReceiveRoomInfo broadcasts.
        /// </summary>
        public IEnumerator JoinRoom() {
            yield return client.StartCoroutine(SetOpInProgressState(Operation.JoinRoom));

            if (client.IsConnected && !Joined) {

                client.Hub.Call("joinRoom",
                    onRoomResult,
                    onRoomOpFailed,
                    new object[] { Name });

                while (State != Progress.ResponseReceived) {
                    yield return null;
                }
            }

            ResetState();
        }

        public IEnumerator LeaveRoom() {
            yield return client.StartCoroutine(SetOpInProgressState(Operation.LeaveRoom));

            if (client.IsConnected && Joined) {
                client.Hub.Call("leaveRoom",
                    onRoomResult,
                    onRoomOpFailed,
                    new object[] { Name });

                while (State != Progress.ResponseReceived) {
                    yield return null;
                }

                // onRoomResult has already cleared joined on success. Clearing Users here drops
                // the member list of the room just left.
                if (LastOpResult.Success) {
                    joined = false;
                    Users = new HashSet<string>();
                }
            }

            ResetState();
        }

        /// <summary>
        /// Whether a room was actually found is read from the reply's Result text by onRoomResult.
        /// The joined room's name and details arrive afterwards in a ReceiveRoomInfo broadcast,
        /// which OnBroadcast accepts for any room name while the last operation is JoinRandomRoom.
        /// </summary>
        public IEnumerator JoinRandomRoom(RoomQueryBuilder<TPublic, TPrivate> queryBuilder) {
            yield return client.StartCoroutine(SetOpInProgressState(Operation.JoinRandomRoom));

            // Cleared so that a call skipped because the client is disconnected or already joined
            // reports failure.
            LastOpResult.Success = false;

            if (client.IsConnected && !Joined) {
                string queryString = queryBuilder.Serialize();

                client.Hub.Call("JoinRandomRoom",
                    onRoomResult,
                    onRoomOpFailed,
                    new object[] { queryString });

                while (State != Progress.ResponseReceived) {
                    yield return null;
                }

                if (Joined) {
                    Users.Add(client.UserId);
                }
            }

            ResetState();
        }

        /// <summary>
        /// The arguments go to the hub as one array next to the room name, and OnRoomBroadcast
        /// receives them again as its data list.
        /// </summary>
        public IEnumerator BroadcastReliable(params object[] args) {
            yield return client.StartCoroutine(SetOpInProgressState(Operation.Broadcast));

            if (client.IsConnected && Joined) {
                client.Hub.Call("BroadcastReliable",
                    onRoomResult,
                    onRoomOpFailed,
                    new object[] { Name, args }
                );

                while (State != Progress.ResponseReceived) {
                    yield return null;
                }
            }

            ResetState();
        }

        /// <summary>
        /// Fire-and-forget: there are no callbacks and it never touches State or LastOpResult, so
        /// it can run while a waiting operation is in progress. When not connected or not joined it
        /// silently does nothing.
        /// </summary>
        public void BroadcastUnreliable(params object[] args) {

            if (client.IsConnected && Joined) {

                client.Hub.Call("BroadcastUnreliable",
                    new object[] { Name, args }
                );
            }
        }

        /// <summary>
        /// The local PrivateProperties is not changed here. It is updated only when the matching
        /// RoomPrivatePropertiesSet broadcast arrives in OnBroadcast.
        /// </summary>
        public IEnumerator SetPrivateProperties(TPrivate properties) {
            yield return client.StartCoroutine(SetOpInProgressState(Operation.SetPrivateProperties));

            if (client.IsConnected && Joined) {
                string roomPropStr = JSON.Serialize(GetRoomPrivateInfo(properties));

                client.Hub.Call(
                    "SetRoomPrivateProperties",
                    onRoomResult,
                    onRoomOpFailed,
                    new object[] { roomPropStr }
                );

                while (State != Progress.ResponseReceived) {
                    yield return null;
                }
            }

            ResetState();
        }

        /// <summary>
        /// IsVisible is not changed here. It is updated when a ReceiveRoomVisible broadcast
        /// arrives, or by FromRoomInfo.
        /// </summary>
        public IEnumerator SetVisible(bool visible) {
            yield return client.StartCoroutine(SetOpInProgressState(Operation.SetVisible));

            if (client.IsConnected && Joined) {

                client.Hub.Call(
                    "SetRoomVisible",
                    onRoomResult,
                    onRoomOpFailed,
                    new object[] { Name, visible }
                );

                while (State != Progress.ResponseReceived) {
                    yield return null;
                }
            }

            ResetState();
        }
        #endregion

        #region private methods
        /// <summary>
        /// Marks the operation failed and releases the waiting coroutine. joined is left unchanged.
        /// </summary>
        private void onRoomOpFailed(
            Hub hub,
            ClientMessage originalMessage,
            FailureMessage error) {
            LastOpResult.Success = false;
            State = Progress.ResponseReceived;
        }

        /// <summary>
        /// Reads a reply shaped as a dictionary with "Success" and "Result" entries. It records the
        /// outcome in LastOpResult and updates joined for join and leave operations.
        /// </summary>
        private void onRoomResult(
            Hub hub,
            ClientMessage originalMessage,
            ResultMessage rm) {
            client.Log("op executed: " + LastOpResult.LastOp, 2);

            if (rm == null) {
                LastOpResult.Success = false;
                State = Progress.ResponseReceived;
                return;
            }

            var dict = rm.ReturnValue as Dictionary<string, object>;

            // Parsed from the value's string form, so both a boolean and the text "true"/"false"
            // are accepted.
            var success = bool.Parse(dict["Success"].ToString());

            LastOpResult.Success = success;
            LastOpResult.Result = null;
            if (success) {
                // The result is kept only on success and always as text; FindRooms later
                // deserializes it.
                LastOpResult.Result = dict["Result"] == null ? null : dict["Result"].ToString();
            }

            // Example: LeaveRoom succeeds, so joined becomes false; if it fails, joined stays
            // true. Operations not listed here leave joined as it was.
            switch (LastOpResult.LastOp) {
                case Operation.JoinRandomRoom:
                    joined = success && bool.Parse(LastOpResult.Result);
                    break;
                case Operation.CreateRoom:
                case Operation.JoinRoom:
                    joined = success;
                    break;
                case Operation.LeaveRoom:
                    joined = !success;
                    break;
            }
            // Set last so the polling coroutine only resumes once LastOpResult is complete.
            State = Progress.ResponseReceived;
        }

        /// <summary>
        /// Turns the JSON text in LastOpResult.Result into RoomInfo objects. A failed or empty
        /// reply yields a null Result.
        /// </summary>
        private void ParseFindResult() {
            Result = new List<RoomInfo<TPublic, TPrivate>>();
            if (LastOpResult == null || !LastOpResult.Success || string.IsNullOrEmpty(LastOpResult.Result)) {
                Result = null;
                return;
            }

            try {
                List<ServerRoomInfo> deserializedOut = JSON.Deserialize<List<ServerRoomInfo>>(LastOpResult.Result);

                if (deserializedOut != null) {
                    foreach (ServerRoomInfo elem in deserializedOut) {
                        var roomInfo = new RoomInfo<TPublic, TPrivate>();
                        roomInfo.Parse(elem);

                        Result.Add(roomInfo);
                    }
                }
            } catch (Exception ex) {
                // The partly filled list stays in Result, but Success becomes false.
                LastOpResult.Success = false;
                client.Log("Failed to parse data from the find function", 0);
                client.Log(ex, 0);
            }
        }
        #endregion

        #region broadcast
        /// <summary>
        /// Output of FindRooms; it is null only after a failed search.
        /// </summary>
        public List<RoomInfo<TPublic, TPrivate>> Result;

        /// <param name="room">The room where params use be updated.</param>
        /// <param name="userId">userId.</param>
        public delegate void OnRoomUserEvent(Room<TPublic, TPrivate> room, string userId);

        /// <param name="room">The room where event occurred</param>
        /// <param name="newProperties">new private properties</param>
        public delegate void OnRoomPrivatePropertiesSetEvent(Room<TPublic, TPrivate> room, string userId, TPrivate oldProperties, TPrivate newProperties);
        /// <param name="room">The room where event occurred.</param>
        /// <param name="userId">userId.</param>
        public delegate void OnRoomVisibilityChangedEvent(Room<TPublic, TPrivate> room, string userId);
        /// <param name="room">The room where event occurred.</param>
        /// <param name="userId">userId.</param>
        /// <param name="data">list of objects representing broadcast body.</param>
        public delegate void OnRoomBroadcastEvent(Room<TPublic, TPrivate> room, string userId, params object[] data);

        public event OnRoomUserEvent OnUserJoinedRoom;
        public event OnRoomUserEvent OnUserLeftRoom;
        public event OnRoomBroadcastEvent OnRoomBroadcast;
        public event OnRoomPrivatePropertiesSetEvent OnRoomPrivatePropertiesSet;
        public event OnRoomVisibilityChangedEvent OnRoomVisibilityChanged;
        
        /// <summary>
        /// Each instance registers its own OnBroadcast for the hub's "Broadcast" method.
        /// </summary>
        private void RegisterCallbacks() {
            client.Log("Registering room " + Name + " callbacks", 2);
            client.Hub.On("Broadcast", OnBroadcast);
        }

        /// <summary>
        /// Arguments are the room name, the sender's user id, the broadcast type as a number, and
        /// an optional list of data.
        /// </summary>
        private void OnBroadcast(Hub hub, MethodCallMessage message) {
            var roomName = (string)message.Arguments[0];
            var userId = (string)message.Arguments[1];
            var broadcastType = EnumExtensions.GetBroadcastType(Convert.ToInt32(message.Arguments[2]));

            client.Log("Received broadcast for " + roomName, 2);
            // Broadcasts for other rooms are ignored, except while the last operation is
            // JoinRandomRoom. This exception is what lets the ReceiveRoomInfo for the randomly
            // joined room reach an instance whose Name is not yet set.
            if (roomName != Name && (LastOpResult == null || LastOpResult.LastOp != Operation.JoinRandomRoom)) {
                return;
            }
            client.Log("Broadcast received", 2);

            List<object> data = null;
            if (message.Arguments.Length >= 4) {
                data = (List<object>)message.Arguments[3];
            }
            switch (broadcastType) {
                case BroadcastType.UserJoinedRoom:
                    Users.Add(userId);
                    if (OnUserJoinedRoom != null) {
                        OnUserJoinedRoom(this, userId);
                    }
                    break;
                case BroadcastType.UserLeftRoom:
                    Users.Remove(userId);
                    if (OnUserLeftRoom != null) {
                        OnUserLeftRoom(this, userId);
                    }
                    break;
                case BroadcastType.Broadcast:
                    if (OnRoomBroadcast != null) {
                        OnRoomBroadcast(this, userId, data.ToArray());
                    }
                    break;
                case BroadcastType.RoomPrivatePropertiesSet:
                    // data[0] is the flat dictionary form of the new private properties.
                    TPrivate newProp = QueryBuilderBase<TPrivate>.FromDictionary((Dictionary<string, object>)data[0]);
                    // Before the room is joined, the properties are stored without raising an
                    // event.
                    if (!Joined) {
                        client.Log("Room private properties set: user joined and got settings?", 2);
                        PrivateProperties = newProp;
                    } else {
                        TPrivate oldProp = PrivateProperties;
                        PrivateProperties = newProp;
                        if (OnRoomPrivatePropertiesSet != null) {
                            OnRoomPrivatePropertiesSet(this, userId, oldProp, newProp);
                        }
                    }
                    break;
                // data[0] is a JSON string of a ServerRoomInfo. It replaces the name, limits,
                // visibility, properties and the whole Users set.
                case BroadcastType.ReceiveRoomInfo:
                    try {
                        ServerRoomInfo elem = JSON.Deserialize<ServerRoomInfo>((string)data[0]);
                        RoomInfo<TPublic, TPrivate> roomInfoElem = new RoomInfo<TPublic, TPrivate>();
                        roomInfoElem.Parse(elem);

                        FromRoomInfo(roomInfoElem);
                        // Forced true even if the record had no user list, which FromRoomInfo
                        // would otherwise treat as unjoined.
                        joined = true;
                    } catch (Exception ex) {
                        client.Log(ex.Message, 0);
                    }
                    break;
                case BroadcastType.ReceiveRoomVisible:
                    try {
                        // "1" means visible and any other number means hidden. Text that is not a
                        // number is logged, and the visibility and event are left untouched.
                        int visibility = int.Parse((string)data[0]);
                        IsVisible = visibility == 1;
                        if (OnRoomVisibilityChanged != null) {
                            OnRoomVisibilityChanged(this, userId);
                        }
                    } catch (Exception ex) {
                        client.Log(ex.Message, 0);
                    }
                    break;
                case BroadcastType.UserMessage:
                default:
                    break;
            }
        }
        #endregion
    }
}
