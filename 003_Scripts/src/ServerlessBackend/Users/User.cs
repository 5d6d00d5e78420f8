/*
 * Represents one backend user with typed properties and runs user operations against the backend
 * as coroutines. Every operation first waits until State is Done, claims it, calls a named hub
 * method with onUserOpResult and onUserOpFailed as callbacks, and polls each frame until one of
 * them sets ResponseReceived. ResetState then frees the user for the next operation, so one User
 * object runs one operation at a time. The outcome is left in LastOpResult; the lookups also fill
 * Result by deserializing the JSON reply into ServerUserInfo and then into UserInfo.
 * RegisterCallbacks hooks the hub's "SendMessage" invocation so that incoming messages raise
 * OnUserMessage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BestHTTP.SignalR.Hubs;
using ServerlessBackend.Common;
using ServerlessBackend.Search;

namespace ServerlessBackend.Users
{
    /// <summary>
    ///     Instances of this class represent the backend users.
    /// </summary>
    public class User<TProperties> where TProperties : new()
    {
        public delegate void OnUserMessageEvent(string userId, params object[] data);

        /// <summary>
        /// Each operation replaces this, so read it after the operation's coroutine has finished
        /// and before starting another.
        /// </summary>
        public OperationResult LastOpResult;

        /// <summary>
        /// After a lookup this is null when the call or the parsing failed, and an empty list when
        /// the call succeeded but returned no users.
        /// </summary>
        public List<UserInfo<TProperties>> Result;

        /// <summary>
        /// Goes from Done to InProgress (claimed), then ResponseReceived (a callback fired), then
        /// back to Done through ResetState.
        /// </summary>
        public Progress State = Progress.Done;

        internal User(UserInfo<TProperties> userInfo)
        {
            // RegisterCallbacks runs before FromUserInfo, so its log line shows no user id yet.
            RegisterCallbacks();
            FromUserInfo(userInfo);
        }

        /// <summary>
        ///     The user's properties
        /// </summary>
        public TProperties Properties { get; private set; }

        /// <summary>
        /// The user's unique id
        /// </summary>
        public string UserId { get; private set; }

        private Client client
        {
            // Each access goes through GetInstance(true), which throws when no Client is
            // initialized.
            get { return Client.GetInstance(true); }
        }

        /// <summary>
        ///     The user's rooms.
        /// </summary>
        public List<string> Rooms { get; private set; }

        private void FromUserInfo(UserInfo<TProperties> userInfo)            
        {
            UserId = userInfo.UserId;
            Rooms = userInfo.Rooms;
            Properties = userInfo.Properties;
        }

        private System.Collections.IEnumerator SetOpInProgressState(Operation lastOp)
        {
            // Coroutines resume one at a time, so whichever waiting operation resumes first claims
            // InProgress and the others keep waiting.
            while (State != Progress.Done)
            {
                yield return null;   //wait for other operation to end
            }

            State = Progress.InProgress;
            LastOpResult = new OperationResult(lastOp);
        }

        private void ResetState()
        {
            State = Progress.Done;
        }

        #region API methods

        /// <summary>
        ///     Starts a new GetAllUsers operation, returning a list containing all users matching the query. Use only one GetAllUsers operation at a time.
        /// </summary>
        /// <param name="queryBuilder">Determines which users will be returned.</param>
        /// <param name="page">Used to paginate the results, only returning those relevant to the currently requested page number.</param>
        /// <param name="perPage">Used to paginate the results, limiting the maximum amount of results per page.</param>
        /// <returns></returns>
        public System.Collections.IEnumerator GetAllUsers(UserQueryBuilder<TProperties> queryBuilder, int? page = null, int? perPage = null)
        {
            // Waiting on the nested coroutine makes the code below start only after this operation
            // owns the state.
            yield return client.StartCoroutine(SetOpInProgressState(Operation.GetAllUsers));

            Result = new List<UserInfo<TProperties>>();

            // Preset to false so that when the client is not connected, the operation ends as a
            // failure without calling the hub.
            LastOpResult.Success = false;
            if (client.IsConnected)
            {
                var queryStr = queryBuilder.Serialize();

                client.Hub.Call("GetAllUsers", onUserOpResult, onUserOpFailed, queryStr, page, perPage);

                while (State != Progress.ResponseReceived)
                    yield return null;

                // A reply that succeeds with an empty result makes ParseFindResult set Result to
                // null, and the check below turns it back into an empty list.
                ParseFindResult();

                if (LastOpResult.Success && Result == null)
                    Result = new List<UserInfo<TProperties>>();
            }

            ResetState();
        }

        /// <summary>
        ///     Retrieves the user info of the users with the specified user ids.
        /// </summary>
        /// <param name="userIds">A list of user IDs representing the users to be retrieved.</param>
        /// <returns></returns>
        public System.Collections.IEnumerator GetUsersInfo(string[] userIds)
        {
            yield return client.StartCoroutine(SetOpInProgressState(Operation.GetUsersInfo));
            Result = new List<UserInfo<TProperties>>();

            LastOpResult.Success = false;
            if (client.IsConnected)
            {
                client.Hub.Call("GetUsersInfo", onUserOpResult, onUserOpFailed, userIds.ToList());

                while (State != Progress.ResponseReceived)
                    yield return null;

                ParseFindResult();

                if (LastOpResult.Success && Result == null)
                    Result = new List<UserInfo<TProperties>>();

            }

            ResetState();
        }

        /// <summary>
        ///     Returns the number of users in the backend
        /// </summary>
        public System.Collections.IEnumerator GetUsersCount()
        {
            yield return client.StartCoroutine(SetOpInProgressState(Operation.GetUsersCount));
            Result = new List<UserInfo<TProperties>>();

            LastOpResult.Success = false;
            if (client.IsConnected)
            {
                // The count is not parsed: it stays as text in LastOpResult.Result, while Result
                // stays an empty list.
                client.Hub.Call("GetUsersCount", onUserOpResult, onUserOpFailed);

                while (State != Progress.ResponseReceived)
                    yield return null;

                if (LastOpResult.Success && Result == null)
                    Result = new List<UserInfo<TProperties>>();
            }

            ResetState();
        }

        /// <summary>
        ///     Sets the user's properties. Only works if called on the current user.
        /// </summary>
        /// <param name="properties">The user's properties</param>
        public System.Collections.IEnumerator SetProperties(TProperties properties)
        {
            // The local properties change at once, before waiting and whether or not the server
            // call is made or succeeds.
            Properties = properties;

            yield return client.StartCoroutine(SetOpInProgressState(Operation.SetUserProperties));
            // Reference comparison with the client's cached own user; if no own user exists yet,
            // GetOwnUser creates one, so another User object never passes this check.
            if (client.IsConnected && this == client.GetOwnUser<TProperties>())
            {

                // The properties are turned into a dictionary first, then serialized to JSON.
                var propertiesStr = JSON.Serialize(QueryBuilderBase<TProperties>.ToDictionary(properties));
                client.Hub.Call("SetUserProperties", onUserOpResult, onUserOpFailed, propertiesStr);

                while (State != Progress.ResponseReceived)
                    yield return null;
            }

            ResetState();
        }


        /// <summary>
        ///     Sends a message to the given users. Only works if called on the current user.
        /// </summary>
        /// <param name="userIds"></param>
        /// <param name="data"></param>
        public System.Collections.IEnumerator SendMessage(string[] userIds, params object[] data)
        {
            yield return client.StartCoroutine(SetOpInProgressState(Operation.SendUserMessage));
            if (client.IsConnected && this == client.GetOwnUser<TProperties>())
            {

                client.Hub.Call("SendMessage", onUserOpResult, onUserOpFailed, userIds.ToList(), data.ToList());

                while (State != Progress.ResponseReceived)
                    yield return null;
            }
            ResetState();
        }
        
        /// <summary>
        ///     Sets the userId of the user. Only works if called on the current user.
        /// </summary>
        /// <param name="userId">The new user id</param>
        public System.Collections.IEnumerator SetUserId(string userId)
        {
            yield return client.StartCoroutine(SetOpInProgressState(Operation.SetUserId));

            if(client.IsConnected && this == client.GetOwnUser<TProperties>())
            {
                client.Hub.Call("SetUserId", onUserOpResult, onUserOpFailed, userId);

                while (State != Progress.ResponseReceived)
                    yield return null;

                // On success the new id goes to this user, to the client and to a new auth
                // provider, so later requests carry it.
                if (LastOpResult.Success)
                {
                    UserId = userId;
                    client.UserId = userId;
                    client.SetNewAuthProvider();
                }
            }

            ResetState();
        }

        #endregion

        #region Callbacks

        public event OnUserMessageEvent OnUserMessage;

        private void onUserOpFailed(
            Hub hub, BestHTTP.SignalR.Messages.ClientMessage originalMessage, BestHTTP.SignalR.Messages.FailureMessage error)
        {
            State = Progress.ResponseReceived;
            // The serialized failure message is kept in Result, even though Success is false.
            LastOpResult.Success = false;
            LastOpResult.Result = JSON.Serialize(error);
        }

        private void onUserOpResult(
            Hub hub, BestHTTP.SignalR.Messages.ClientMessage originalMessage, BestHTTP.SignalR.Messages.ResultMessage rm)
        {
            client.Log("op executed: " + LastOpResult.LastOp, 2);

            if (rm == null)
            {
                LastOpResult.Success = false;
                State = Progress.ResponseReceived;
                return;
            }

            // The return value is read as a dictionary with "Success" and "Result" keys; e.g. a
            // boolean true becomes "True", which bool.Parse accepts.
            var result = rm.ReturnValue as Dictionary<string, object>;

            var success = bool.Parse(result["Success"].ToString());
            LastOpResult.Success = success;
            LastOpResult.Result = null;

            // The result text is kept only on success; a failed reply leaves Result null.
            if (success)
                LastOpResult.Result = result["Result"] == null ? null: result["Result"].ToString();

            // State is set last so the polling loop sees Success and Result already filled.
            State = Progress.ResponseReceived;
        }

        private void ParseFindResult()
        {
            Result = new List<UserInfo<TProperties>>();

            // A missing, failed or empty reply leaves Result null instead of an empty list.
            if (LastOpResult == null || !LastOpResult.Success || String.IsNullOrEmpty(LastOpResult.Result))
            {
                Result = null;
                return;
            }

            try
            {
                List<ServerUserInfo> dbUsers = JSON.Deserialize<List<ServerUserInfo>>(LastOpResult.Result);

                if (dbUsers != null)
                {
                    foreach (var user in dbUsers)
                    {
                        var userInfo = new UserInfo<TProperties>();
                        userInfo.Parse(user);
                        Result.Add(userInfo);
                    }
                }
            }
            catch (Exception e)
            {
                // If parsing fails partway, Success becomes false but Result keeps the users added
                // before the exception.
                LastOpResult.Success = false;
                client.Log("Failed to parse data from the find function", 0);
                client.Log(e, 0);
            }
        }

        internal void RegisterCallbacks()
        {
            client.Log("Registering user " + UserId + " callbacks", 2);
            // Messages are delivered through the client's shared hub.
            client.Hub.On("SendMessage", OnMessage);
        }
        
        private void OnMessage(Hub hub, BestHTTP.SignalR.Messages.MethodCallMessage message)
        {
            // The sender is Arguments[0] and the payload is Arguments[2]; Arguments[1] is not
            // read.
            var sender = (string) message.Arguments[0];

            client.Log("Received message from " + sender, 2);

            // With fewer than three arguments there is no payload, and subscribers get an empty
            // array instead of null.
            var data = message.Arguments.Length < 3 
                ? null : 
                (List<object>) message.Arguments[2];

            if (OnUserMessage != null)
            {
                OnUserMessage(sender, data != null ? data.ToArray() : new object[0]);
            }

        }
        #endregion
    }
}
