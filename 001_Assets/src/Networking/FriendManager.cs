/*
 * Manages friendships for the connected user through friend-request records stored in the backend
 * and through direct user messages. A singleton tied to the current user id loads the user's
 * requests when it is created and subscribes to incoming user messages, which it turns into
 * entries in the notification list. Sending, confirming and deleting requests run as coroutines on
 * the connection client. Each of these queries the existing records in both directions through
 * GetAllFriendRequests, removes stale ones, saves a new record and then notifies the other user.
 * Friend ids come from PlayerData, and the online queries fan out to UserManager and report back
 * through callbacks.
 */
namespace Networking
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using ServerlessBackend;
    using ServerlessBackend.Data;
    using ServerlessBackend.Search;
    using UnityEngine;

    public class FriendManager
    {
        /// <summary>
        /// The user id this instance was built for. Instance compares it with
        /// ConnectionManager.UserId to detect that the connected user has changed.
        /// </summary>
        private readonly string userIdUsedForConnecting;

        private FriendManager(string userId)
        {
            this.userIdUsedForConnecting = userId; 
        }

        private static FriendManager _instance { get; set; }

        public static FriendManager Instance
        {
            get
            {
                // If a different user is now connected, the old instance is dropped, so request
                // state never carries over to another user.
                if (_instance != null && _instance.userIdUsedForConnecting != ConnectionManager.UserId)
                {
                    _instance = null;
                }

                if (_instance == null)
                {
                    // Creation order is construct, attach the message handler, then start loading
                    // requests on the client, so a client must already exist when Instance is
                    // first read.
                    _instance = new FriendManager(ConnectionManager.UserId);
                    _instance.AttachEvents();
                    _instance.client.StartCoroutine(_instance.LoadFriendRequests());
                }

                return _instance;
            }
        }

        /// <summary>
        /// by calling this method, the friend requests to this user will be loaded
        /// </summary>
        public static void InstantiateFriendManager()
        {
            // Reading Instance is enough to create the singleton and start the request load;
            // GetType only gives that access a statement to run in.
            Instance.GetType();
        }

        /// <summary>
        /// Runs two queries one after the other, each awaited: requests addressed to this user and
        /// requests sent by this user. Incoming requests still marked Sent become received
        /// notifications. Outgoing requests marked Accepted mean the other side confirmed, so the
        /// friend is added locally, a notification is shown and that record is deleted.
        /// </summary>
        IEnumerator LoadFriendRequests()
        {
            List<Data<FriendRequest>> requestsToSelf = new List<Data<FriendRequest>>();
            yield return client.StartCoroutine(this.GetAllFriendRequests(null, ConnectionManager.UserId, FriendRequestStatus.Any, requestsToSelf));
            List<Data<FriendRequest>> requestsFromSelf = new List<Data<FriendRequest>>();
            yield return client.StartCoroutine(this.GetAllFriendRequests(ConnectionManager.UserId, null, FriendRequestStatus.Any, requestsFromSelf));

            foreach (Data<FriendRequest> request in requestsToSelf)
            {
                if (request.GetItem().Status == FriendRequestStatus.Sent)
                {
                    this.NotifyUserFriendRequest(request.GetItem().FromUserId, ConnectionManager.UserId, FriendNotificationType.FriendRequestReceived);
                }
            }
            
            foreach (Data<FriendRequest> request in requestsFromSelf)
            {
                if (request.Item.Status == FriendRequestStatus.Accepted)
                {
                    PlayerData.AddFriend(request.GetItem().ToUserId);
                    this.NotifyUserFriendRequest(request.GetItem().ToUserId, ConnectionManager.UserId, FriendNotificationType.FriendRequestAccepted);
                    this.DeleteAllRequests(new List<Data<FriendRequest>> { request });
                }
            }
        }

        private void AttachEvents()
        {
            var user = UserManager.GetUser();
            user.OnUserMessage += this.User_OnUserMessage;
        }

        private void User_OnUserMessage(string userId, params object[] data)
        {
            // data[0] holds a NotificationType. For Friend, data[1] is a FriendNotificationType.
            // For Game, data[1] is the game id and data[2] is the host's application time. These
            // match the arrays built in NotifyUserFriendRequest and InviteFriendsToGame, and any
            // other type throws.
            switch ((NotificationType)Convert.ToInt32(data[0]))
            {
                case NotificationType.Friend:
                    // The sender becomes the notification source and this user the destination, so
                    // NotifyUserFriendRequest shows it locally instead of sending it on.
                    this.NotifyUserFriendRequest(userId, ConnectionManager.UserId, (FriendNotificationType)Convert.ToInt32(data[1]));
                    break;
                case NotificationType.Game:
                    int gameId = Convert.ToInt32(data[1]);
                    int hostTime = Convert.ToInt32(data[2]);
                    this.NotifyUserGameRequest(gameId, hostTime, userId);
                    break;
                default:
                    throw new Exception("Unsupported user message received");
            }
        }

        private Client client { get { return ConnectionManager.Client; } }

        public void GetOnlineFriends(Pagination pagination, Action<List<PlayerStatus>> callback)
        {
            var statuses = new List<PlayerStatus>();
            var friendIds = PlayerData.FriendIds;
            
            int responsesReceived = 0;

            if (pagination != null)
            {
                // Pagination is clamped in place on the caller's object: a negative page becomes 0
                // and a non-positive page size becomes 1. For example, Page 2 with PerPage 5 skips
                // 10 ids and takes up to 5.
                pagination.Page = pagination.Page < 0 ? 0 : pagination.Page;
                pagination.PerPage = pagination.PerPage <= 0 ? 1 : pagination.PerPage;

                friendIds = friendIds.Skip(pagination.Page * pagination.PerPage).Take(pagination.PerPage).ToList();
            }
            
            // With no ids the callback must fire here, because no status reply would ever arrive
            // to complete the counter below.
            if (friendIds.Count == 0)
            {
                callback(statuses);
                return;
            }

            foreach (var friendId in friendIds)
            {
                UserManager.GetOnlinePlayerStatus(friendId, true, (status) =>
                    {
                        if (status != null && status.Status)
                        {
                            statuses.Add(status);
                        }

                        // Every reply counts, including null or offline statuses, so the callback
                        // fires once, when the last queried id has answered. Statuses appear in
                        // reply order, not in friend-list order.
                        responsesReceived++;

                        if (responsesReceived == friendIds.Count)
                        {
                            callback(statuses);
                    }
                    });
            }
        }

        public void GetOnlineFriendIds(Action<List<string>> callback)
        {
            // With no friends, the friend list itself is passed to the callback. Otherwise the
            // callback gets the ids of the users returned by GetUsersInfo, or an empty list if
            // that call fails.
            var friendIds =  PlayerData.FriendIds;

            if (friendIds.Count == 0)
            {
                callback(friendIds);
                return;
            }

            var user = UserManager.GetUser();
            Coroutiner.RunCoroutine(user.GetUsersInfo(friendIds.ToArray()), () => 
            { 
                var ids = new List<string>();
                if (user.LastOpResult.Success)
                {
                    ids = user.Result.Select((t) => { return t.UserId; }).ToList();
                }

                callback(ids);
            });
        }

        public void SendFriendRequest(string userId)
        {
            ConnectionManager.Client.SBStartCoroutine(this.DoSendFriendRequest(userId));
        }

        IEnumerator DoSendFriendRequest(string userId)
        {
            // Requests to yourself or to an existing friend do nothing.
            if (userId != ConnectionManager.UserId && !PlayerData.FriendIds.Contains(userId))
            {
               List<Data<FriendRequest>> requestsToUser = new List<Data<FriendRequest>>();
                yield return ConnectionManager.Client.StartCoroutine(this.GetAllFriendRequests(ConnectionManager.UserId, userId, FriendRequestStatus.Any, requestsToUser));
                List<Data<FriendRequest>> requestsToSelf = new List<Data<FriendRequest>>();
                yield return ConnectionManager.Client.StartCoroutine(this.GetAllFriendRequests(userId, ConnectionManager.UserId, FriendRequestStatus.Any, requestsToSelf));

                // Checked in this order. If this user's request was already accepted, the local
                // notification re-adds the friend and every record between the two users is
                // removed. If the request is still pending, only the notification is resent. If
                // the other user's request to this user was accepted, this user adds them and
                // tells them.
                if (requestsToUser.Any((t) => { return t.GetItem().Status == FriendRequestStatus.Accepted; }))
                {
                    this.NotifyUserFriendRequest(userId, ConnectionManager.UserId, FriendNotificationType.FriendRequestAccepted);
                    this.DeleteAllRequests(requestsToUser);
                    this.DeleteAllRequests(requestsToSelf);
                }
                else if (requestsToUser.Any((t) => { return t.GetItem().Status == FriendRequestStatus.Sent; }))
                {
                    this.NotifyUserFriendRequest(ConnectionManager.UserId, userId, FriendNotificationType.FriendRequestReceived);
                }
                else if (requestsToSelf.Any((t) => { return t.GetItem().Status == FriendRequestStatus.Accepted; }))
                {
                    PlayerData.AddFriend(userId);
                    this.NotifyUserFriendRequest(ConnectionManager.UserId, userId, FriendNotificationType.FriendRequestAccepted);
                    this.DeleteAllRequests(requestsToUser);
                    this.DeleteAllRequests(requestsToSelf);
                }
                else
                {
                    // With no usable record in either direction, old records are cleared and a
                    // fresh Sent record is saved before the other user is messaged.
                    this.DeleteAllRequests(requestsToSelf);
                    this.DeleteAllRequests(requestsToUser);
                    var request = new Data<FriendRequest>();
                    request.SetItem(new FriendRequest()
                    {
                        FromUserId = ConnectionManager.UserId,
                        Status = FriendRequestStatus.Sent,
                        ToUserId = userId
                    });
                    
                    yield return this.client.StartCoroutine(request.Save());
                    this.NotifyUserFriendRequest(ConnectionManager.UserId, userId, FriendNotificationType.FriendRequestReceived);
                }
            }
        }

        internal void InviteFriendsToGame(int gameId, List<string> userIds)
        {
            Debug.Log("Inviting friends to game: " + gameId);
            if (userIds != null)
            Coroutiner.RunCoroutine(UserManager.GetUser().SendMessage(userIds.ToArray(), new object[] { NotificationType.Game, gameId, ConnectionManager.ApplicationTime }));
        }

        private void NotifyUserGameRequest(int gameId, int hostTime, string userId)
        {
            Debug.Log("Game request from " + userId + ", game id: " + gameId);
            
            UserManager.GetPlayerStatus(userId, false, (status) =>
            {
                // For example, hostTime 100, SessionWaitTime 60 and PrivateSessionWaitOffset 10
                // give a start time of 150. At application time 130 that leaves 20, and the
                // notification expires 20 seconds from now. At 0 or less, nothing is shown.
                int startTime = hostTime + SessionManager.SessionWaitTime - SessionManager.PrivateSessionWaitOffset;
                int timeBeforeStart = startTime - ConnectionManager.ApplicationTime;

                Debug.Log("Time before start " + timeBeforeStart);

                if (timeBeforeStart > 0)
                {
                    DateTime expirationDate = DateTime.Now.AddSeconds(timeBeforeStart);
                    NotificationsGUI.NotificationsData.Add(new NotificationData()
                    {
                        Type = global::NotificationType.GameRequest,
                        Message = status.Name + " invited you to a private game",
                        Data = gameId,
                        ExpirationDate = expirationDate,
                    });
                }
            });
        }

        public void NotifyUserFriendRequest(string notifSource, string notifDest, FriendNotificationType type)
        {
            // When this user is the destination, the source's status is fetched and a notification
            // is added locally. Otherwise a Friend message with the type as an int is sent, and
            // the receiver's User_OnUserMessage turns it back into this call with the sender as
            // source.
            if (notifDest == ConnectionManager.UserId)
            {
                UserManager.GetPlayerStatus(notifSource, false, (status) => 
                {
                    var gameNotifType = global::NotificationType.Unspecified;
                    string notifMessage = null;

                    switch (type)
                    {
                        case FriendNotificationType.FriendRequestAccepted:
                            gameNotifType = global::NotificationType.Message;
                            notifMessage = status.Name + " has accepted your friend request";
                            // An acceptance also records the source as a friend, which is how the
                            // sending side learns of the new friendship.
                            PlayerData.AddFriend(notifSource);
                            break;
                        case FriendNotificationType.FriendRequestReceived:
                            gameNotifType = global::NotificationType.FrindRequest;
                            notifMessage = "Friend request from " + status.Name;
                            break;
                        // Other types still add a notification, with type Unspecified and a null
                        // message.
                        default:
                            break;
                    }

                    NotificationsGUI.NotificationsData.Add(new NotificationData()
                    {
                        Type = gameNotifType,
                        Message = notifMessage,
                        Data = notifSource,
                    });
                });
            }
            else
            {
                Coroutiner.RunCoroutine(UserManager.GetUser().SendMessage(new string[] { notifDest }, new object[] { NotificationType.Friend, (int)type }));
            }
        }

        /// <summary>
        /// A null id on either side leaves that side unfiltered. The deletes start only after the
        /// query completes.
        /// </summary>
        private void DeleteAllRequests(string from, string to)
        {
            List<Data<FriendRequest>> data = new List<Data<FriendRequest>>();
            Coroutiner.RunCoroutine(this.GetAllFriendRequests(from, to, FriendRequestStatus.Any, data), 
                () =>
                    {
                        this.DeleteAllRequests(data);
                    });
        }

        /// <summary>
        /// Each delete starts as its own coroutine and is not awaited, so the records may still
        /// exist when this returns. A null list does nothing.
        /// </summary>
        private void DeleteAllRequests(List<Data<FriendRequest>> requests)
        {
            if(requests != null)
            foreach (var removeReq in requests)
            {
                this.client.SBStartCoroutine(removeReq.Delete());
            }
        }
        
        public static void DeleteAllUserRequests()
        {
            // Removes every record this user sent and every record addressed to them.
            Instance.DeleteAllRequests(ConnectionManager.UserId, null);
            Instance.DeleteAllRequests(null, ConnectionManager.UserId);
        }

        public void GetFriendsOnlineCount(Action<int> callback)
        {
            if (PlayerData.FriendIds.Count == 0)
            {
                callback(0);
                return;
            }

            var user = UserManager.GetUser();
            // The count is the number of entries GetUsersInfo returns for the friend ids, and 0 if
            // the call fails.
            Coroutiner.RunCoroutine(user.GetUsersInfo(PlayerData.FriendIds.ToArray()), () =>
            {
                var count = 0;
                if (user.LastOpResult.Success)
                {
                    count = user.Result.Count;
                }

                callback(count);
            });
        }
        
        /// <summary>
        /// Only non-empty ids become filters, and a status filter is added only for values greater
        /// than Any, so Any matches every status. Results are appended to the caller's list and
        /// nothing is added on failure, so passing the same list twice gathers both result sets.
        /// </summary>
        IEnumerator GetAllFriendRequests(string from, string to, FriendRequestStatus status, List<Data<FriendRequest>> data)
        {
            var storage = new Data<FriendRequest>();
            var query = storage.GetQueryBuilder();
            
            if (!string.IsNullOrEmpty(from))
            {
                query.AddCriterion<string, string>((t) => t.FromUserId, SearchOp.Equals, from);
            }

            if (!string.IsNullOrEmpty(to))
            {
                query.AddCriterion<string, string>((t) => t.ToUserId, SearchOp.Equals, to);
            }
            
            if (status > FriendRequestStatus.Any)
                query.AddCriterion((t) => t.Status, SearchOp.Equals, status);

            yield return ConnectionManager.Client.StartCoroutine(storage.Find(query));
            if (storage.LastOpResult.Success)
            {
                data.AddRange(storage.Result);
            }
        }

        public void ConfirmFriendRequest(string userId)
        {
            ConnectionManager.Client.SBStartCoroutine(this.DoConfirmFriendRequest(userId));
        }

        IEnumerator DoConfirmFriendRequest(string userId)
        {
            List<Data<FriendRequest>> requests = new List<Data<FriendRequest>>();
            // Both directions fill the same list, so one delete pass clears every earlier record
            // between the two users.
            yield return this.client.StartCoroutine(this.GetAllFriendRequests(ConnectionManager.UserId, userId, FriendRequestStatus.Any, requests));
            yield return this.client.StartCoroutine(this.GetAllFriendRequests(userId, ConnectionManager.UserId, FriendRequestStatus.Any, requests));
            this.DeleteAllRequests(requests);

            // The saved Accepted record runs from the other user to this one. The other user's
            // LoadFriendRequests or DoSendFriendRequest finds it among their own outgoing
            // requests, adds this user as a friend and deletes the record.
            Data<FriendRequest> data = new Data<FriendRequest>();
                data.SetItem(new FriendRequest()
                {
                    FromUserId = userId,
                    ToUserId = ConnectionManager.UserId,
                    Status = FriendRequestStatus.Accepted
                });

            yield return this.client.StartCoroutine(data.Save());
            PlayerData.AddFriend(userId);

            this.NotifyUserFriendRequest(ConnectionManager.UserId, userId, FriendNotificationType.FriendRequestAccepted);
        }
    }
}
