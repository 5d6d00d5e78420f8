/*
 * Keeps one SignalR connection to the backend, built on BestHTTP, plus its connection settings,
 * inside a Unity component. Awake keeps only the newest Client as the instance that GetInstance
 * returns. Connect is a coroutine: it queues the caller's callbacks in static lists, and one run
 * builds a Connection for the shared hub, attaches authentication, opens it and polls every frame.
 * The poll ends when the OnConnected handler sets the connected flag, the connection is null, or
 * RequestTimeout seconds pass; then the matching callback list runs and both lists are cleared.
 * The OnConnected, OnClosed and OnError handlers update the connected flag, which IsConnected
 * reports to Connect and to User operations.
 */
using System;
using System.Collections.Generic;
using BestHTTP;
using BestHTTP.SignalR;
using BestHTTP.SignalR.Hubs;
using ServerlessBackend.Common;
using ServerlessBackend.Users;
using UnityEngine;

namespace ServerlessBackend
{
    public sealed class Client : MonoBehaviour
    {
        #region Delegates

        public delegate void OnDisconnected();

        #endregion
        #region Actions

        /// <summary>
        /// While an attempt is running, later Connect calls only add their callbacks to the lists
        /// below; the running attempt invokes them when it finishes.
        /// </summary>
        private static bool isConnecting = false;
        private static System.Object _connectLock = new System.Object();
        /// <summary>
        /// These lists are static, so they are shared by every Client; both are emptied after each
        /// attempt, whichever list was run.
        /// </summary>
        private static List<Action> OnConnectedActionCallbacks = new List<Action>();
        private static List<Action> OnConnectedErrorCallbacks = new List<Action>();
        
        #endregion

        #region Properties

        /// <summary>
        /// The backend's url.
        /// </summary>
        private string FormattedConnectionUrl
        {
            get { return ConnectionUrl.TrimEnd('/'); }
        }

        /// <summary>
        /// URL variable for the connection endpoint.
        /// </summary>
        public string SignalRUrl
        {
            get { return FormattedConnectionUrl + "/signalr"; }
        }

        /// <summary>
        /// URL variable for the binary storage endpoint.
        /// </summary>
        public string BinaryStorageUrl
        {
            get { return FormattedConnectionUrl + "/api/BinaryStorage"; }
        }

        public String ConnectionUrl;
        public String AppKey;
        public uint DataExpirationTime;
        public uint MaxStorageItemsPerClass;
        public uint MaxStorageItems;
        
        internal int ApplicationTimeOffset;
        internal DateTime ApplicationTimeReceivedAt = DateTime.Now;
        public string UserId { get; set; }
        /// <summary>
        /// Server time is the received offset plus whole seconds elapsed since it arrived; e.g. an
        /// offset of 1000 received 90.7 s ago gives 1090, because the cast truncates.
        /// </summary>
        public int ApplicationTime { get { return ApplicationTimeOffset + (int)(DateTime.Now - ApplicationTimeReceivedAt).TotalSeconds; } }
        /// <summary>
        /// Seconds that RequestTimedOut allows, counted from a request's start time.
        /// </summary>
        public Single RequestTimeout = 300;
        /// <summary>
        /// Log clamps this to -1..3, so -1 hides every message.
        /// </summary>
        public int LogLevel; /* 0 -> critical, 1 -> warning, 2 -> info, 3 -> debug */
        public Mode Mode;

        /// <summary>
        /// Only Connection_OnConnected sets this to true; close, error, timeout and Disconnect
        /// clear it.
        /// </summary>
        private bool connected;

        public event OnDisconnected OnDisconnectedFromServer;
        public Action OnError;

        
        /// <summary>
        /// Try if the client is connected to the backend
        /// </summary>
        public bool IsConnected
        {
            // Both checks are needed because Connection is null until the first Connect and while
            // the old connection is torn down.
            get { return Connection != null && connected; }
        }
        private DateTime requestStartTime;

        /// <summary>
        /// Gets the current user with the given properties type, creating it on first use.
        /// </summary>
        /// <typeparam name="TProperties"></typeparam>
        /// <returns></returns>
        public User<TProperties> GetOwnUser<TProperties>() where TProperties : new()
        {
            // Only one own user is cached, stored as object because the properties type comes from
            // the caller.
            User<TProperties> result = null;

            // If the cache was first filled with another TProperties, e.g. GetOwnUser<A>() and
            // then GetOwnUser<B>(), the as-cast gives null and this logs and throws.
            if (user != null) 
            {
                result = user as User<TProperties>;
                if (result == null)
                {
                    Log("Unable to get own user with properties " + typeof (TProperties).FullName, 0);
                    throw new UnityException();
                }
            }
            else
            {
                // The first call builds the user from the current UserId with no rooms and default
                // properties.
                result = new User<TProperties>(new UserInfo<TProperties>
                {
                    Rooms = new List<string>(),
                    UserId = UserId,
                    Properties = new TProperties()
                });

                result.RegisterCallbacks();

                user = result;
            }

            return result;
        }

        object user = null;

        #endregion

        internal Connection Connection { get; private set; }
        
        #region Singleton methods

        private static Client Instance { get; set; }

        /// <summary>
        /// With throwIfNull false this can return null before any Client has run Awake.
        /// </summary>
        internal static Client GetInstance(bool throwIfNull)
        {
            if (throwIfNull)
            {
                if (Client.Instance == null)
                {
                    throw new UnityException("SB is not initialized.");
                }
            }

            return Client.Instance;
        }

        #endregion

        #region Connect

        /// <summary>
        /// A single Hub is created per client and passed to every new Connection, so handlers added
        /// with Hub.On stay in place across reconnects.
        /// </summary>
        internal Hub Hub = new Hub("commonHub");

        internal bool RequestTimedOut(DateTime requestStartTime)
        {
            // E.g. with RequestTimeout 300 this turns true once more than 300 s have passed since
            // requestStartTime.
            var result = requestStartTime.AddSeconds(RequestTimeout) < DateTime.Now;
            if (result)
                Log("request timed out ", 1);
            return result;
        }

        /// <summary>
        /// Connects the endpoint to the client.
        /// </summary>
        /// <param name="onConnectError">Callback invoked if there's an error connecting to the server</param>
        /// <param name="onConnected">Callback invoked after succesfully connecting to the server</param>
        public System.Collections.IEnumerator Connect(string userId,
            System.Action onConnectError,
            System.Action onConnected)
        {
            if (string.IsNullOrEmpty(userId))
            {
                throw new ArgumentNullException("UserID can not be null");
            }
            if (string.IsNullOrEmpty(AppKey))
            {
                throw new ArgumentNullException("AppKey is not set!");
            }

            // Offline mode returns before the callbacks are queued, so neither onConnected nor
            // onConnectError is ever invoked.
            if (Mode == Mode.Offline)
            {
                //Dummy connect
                Log("SB is in Offline mode", 0);
                yield break;
            }

            // Callbacks are queued before the isConnecting check, so a second caller's callbacks
            // are run by the attempt already in progress.
            if (onConnectError != null)
                OnConnectedErrorCallbacks.Add(onConnectError);
            if (onConnected != null)
                OnConnectedActionCallbacks.Add(onConnected);

            Log("SB is connecting.", 2);

            if (!isConnecting)
            {
                lock (_connectLock)
                {
                    // The flag is checked again under the lock so that only one caller starts the
                    // connection.
                    if (!isConnecting)
                    {
                        isConnecting = true;
                        if (Connection != null)
                        {
                            // The handlers are detached before Close, so events from the discarded
                            // connection no longer change this client's state.
                            Connection.OnClosed -= Connection_OnClosed;
                            Connection.OnConnected -= Connection_OnConnected;
                            Connection.OnError -= Connection_OnError;
                            Connection.Close();
                            Connection = null;
                            connected = false;
                        }

                        {
                            Connection = new Connection(new Uri(SignalRUrl), Hub);
                            Connection.OnConnected += Connection_OnConnected;
                            Connection.OnClosed += Connection_OnClosed;
                            Connection.OnError += Connection_OnError;

                            // UserId must be set before SetNewAuthProvider, which builds the
                            // provider from it.
                            UserId = userId;
                            SetNewAuthProvider();

                            Connection.Open();

                            Log("Opening connection", 2);

                            requestStartTime = DateTime.Now;

                            bool requestTimedOut = false;
                            // Polls once per frame; the assignment inside the condition records
                            // whether the timeout ended the loop, e.g. when OnConnected has not
                            // fired within RequestTimeout seconds.
                            while (!connected && Connection != null &&
                                   !(requestTimedOut = RequestTimedOut(requestStartTime)))
                                yield return null;

                            if (Connection == null)
                                Log("Connection is null", 0);
                            if (requestTimedOut)
                            {
                                Log("Request timed out", 1);
                                connected = false;
                            }

                            Log("Conn opening done", 2);
                        }

                        // IsConnected decides which list runs, including callbacks that other
                        // callers queued during the wait.
                        if (IsConnected)
                            InvokeCallbackActions(OnConnectedActionCallbacks);
                        else
                            InvokeCallbackActions(OnConnectedErrorCallbacks);

                        OnConnectedActionCallbacks.Clear();
                        OnConnectedErrorCallbacks.Clear();

                        isConnecting = false;
                    }
                }
            }
        }

        /// <summary>
        /// Iterate over given callback list invoking all of them
        /// </summary>
        private void InvokeCallbackActions(List<System.Action> actions)
        {
            foreach (var action in actions)
                action();
        }

        /// <summary>
        /// Creates a new authentication provider, using the current app key and user id, and sets it to the connection.
        /// </summary>
        public void SetNewAuthProvider()
        {
            // Connection must already exist; Connect calls this after creating it, and
            // User.SetUserId calls it after the id changes.
            Connection.AuthenticationProvider = new ServerlessBackend.Common.AuthenticationProvider(this.AppKey, this.UserId);
            
        }

        /// <summary>
        /// Disconnects the client from the backend.
        /// </summary>
        public void Disconnect()
        {
            Log("Client disconnected", 1);
            // Close runs only while connected; if it throws, connected keeps its old value and the
            // logged status shows it.
            if (IsConnected)
            {
                try
                {
                    Connection.Close();
                    connected = false;

                }
                catch
                {
                    Log("Error while disconnecting. New status: " + IsConnected, 1);
                }
            }
        }

        private void Connection_OnClosed(Connection connection)
        {
            Log("Connection closed", 1);
            // The flag is cleared before subscribers are told, so a handler that checks
            // IsConnected sees false.
            connected = false;

            if(OnDisconnectedFromServer != null) OnDisconnectedFromServer();
        }

        private void Connection_OnError(Connection connection, string error)
        {
            Log("SB Connection error: " + error, 0);
            // OnError subscribers run before connected is cleared, so they may still see
            // IsConnected as true.
            if (this.OnError != null) this.OnError();
            connected = false;
        }

        /// <summary>
        /// Callback for the Connection.OnConnected event
        /// </summary>
        /// <param name="connection"></param>
        private void Connection_OnConnected(Connection connection)
        {
            connected = true;

            // On every successful connection, a new CommonHub registers its handlers.
            new ServerlessBackend.Common.CommonHub().RegisterCallbacks();

            Log("SB Connected!", 2);
        }

        #endregion
        #region MonoBehaviour callbacks

        /// <summary>
        /// Unity Callback. Setup the DontDestroyOnLoad and takes care of the single instance.
        /// </summary>
        void Awake()
        {
            // Destroy the previous instance if one already exists
            if (Instance != null && this != Instance)
            {
                // The older instance is disconnected and its GameObject destroyed, so only one
                // Client stays reachable through Instance.
                Instance.Disconnect();
                Destroy(Instance.gameObject);
            }

            DontDestroyOnLoad(this);

            Instance = this;
        }

        void Update()
        {
        }

        void OnApplicationQuit()
        {
            Disconnect();
        }

        #endregion
        #region Log
        
        internal void Log(System.Object message, int level)
        {
            // Levels 0 and 1 both go to Debug.LogWarning and level 2 goes to Debug.Log; a message
            // is shown only if its level is at most LogLevel.
            LogLevel = Mathf.Clamp(LogLevel, -1, 3);
            level    = Mathf.Clamp(level,     0, 3);

            if (level <= LogLevel)
                switch(level)
                {
                    case (0):
                        Debug.LogWarning(message);
                        break;
                    case (1):
                        Debug.LogWarning(message);
                        break;
                    case (2):
                        Debug.Log(message);
                        break;
                }
        }

        #endregion

        /// <summary>
        /// Starts the co-rountine
        /// </summary>
        /// <param name="action">IEnumerator type action </param>
        public void SBStartCoroutine(System.Collections.IEnumerator action)
        {
            // The coroutine runs on this component, so Unity stops it if the Client's GameObject
            // is destroyed.
            this.StartCoroutine(action);
        }
    }
}
