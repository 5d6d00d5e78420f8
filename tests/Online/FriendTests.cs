/*
 * Tests FriendManager and the friend notifications for player anna against a second player, bob.
 * Requests are stored as FriendRequest records holding from, to and status, and are exchanged
 * through Tell and MessageTo using the Friend messages. The tests cover receiving and confirming a
 * request, sending one that gets accepted, requests that must do nothing, requests pending while
 * anna was away, listing and counting online friends with pagination, and deleting only anna's
 * requests.
 */
using System.Collections.Generic;
using System.Linq;
using Networking;
using Newtonsoft.Json.Linq;
using ServerlessBackend;
using Tests.Library;
using Xunit;

namespace Tests.Online
{
    public class FriendTests : OnlineTest
    {
        static FriendRequest Request(string from, string to, FriendRequestStatus status)
        {
            return new FriendRequest { FromUserId = from, ToUserId = to, Status = status };
        }

        static NotificationData Notification(NotificationType type)
        {
            NotificationData found = null;
            // Polls the notification list until one of the given type appears; the lambda assigns
            // it as it checks, so it is available to return.
            Until(() => (found = NotificationsGUI.NotificationsData.FirstOrDefault(n => n.Type == type)) != null);
            return found;
        }

        [Fact]
        public void ReceivedFriendRequestIsConfirmed()
        {
            using (var bob = Player("bob", "Bob"))
            {
                StartGame("anna");
                LoadPlayer();

                bob.Store(Request("bob", "anna", FriendRequestStatus.Sent));
                // The Received message that follows the stored request is what raises the
                // notification checked below.
                Tell(bob, "anna", Friend, Received);
                var request = Notification(NotificationType.FrindRequest);
                Assert.Equal("Friend request from Bob", request.Message);
                // The notification's Data holds the requester's id, which is the id used to
                // confirm.
                Assert.Equal("bob", request.Data);

                FriendManager.Instance.ConfirmFriendRequest("bob");
                MessageTo(bob, Friend, Accepted);
                Assert.Contains("bob", PlayerData.FriendIds);
                // After confirming, the one request remains with its status set to Accepted rather
                // than being deleted.
                Until(() => Items<FriendRequest>().Count == 1);
                Assert.Equal((int)FriendRequestStatus.Accepted, (int)Items<FriendRequest>()[0]["Status"]);
            }
        }

        [Fact]
        public void SentFriendRequestIsAccepted()
        {
            using (var bob = Player("bob", "Bob"))
            {
                StartGame("anna");
                LoadPlayer();

                FriendManager.Instance.SendFriendRequest("bob");
                MessageTo(bob, Friend, Received);
                // Sending creates exactly one record, from anna to bob.
                var sent = Items<FriendRequest>().Single();
                Assert.Equal("anna", (string)sent["FromUserId"]);
                Assert.Equal("bob", (string)sent["ToUserId"]);

                Tell(bob, "anna", Friend, Accepted);
                Assert.Equal("Bob has accepted your friend request", Notification(NotificationType.Message).Message);
                // Once bob accepts, he is anna's only friend and she gets a message notification
                // naming him.
                Assert.Equal(new[] { "bob" }, PlayerData.FriendIds);
            }
        }

        [Fact]
        public void RequestsToOneselfOrToAFriendDoNothing()
        {
            using (var bob = Player("bob", "Bob"))
            {
                StartGame("anna");
                LoadPlayer();
                PlayerData.AddFriend("bob");

                // Requests to oneself and to an existing friend must store nothing and send
                // nothing; the Wait gives any stray action a second to show.
                FriendManager.Instance.SendFriendRequest("anna");
                FriendManager.Instance.SendFriendRequest("bob");
                Wait(1);

                Assert.Empty(Items<FriendRequest>());
                Assert.Empty(bob.Messages);
            }
        }

        [Fact]
        public void RequestsWaitingWhileAwayArriveOnConnecting()
        {
            using (var bob = Player("bob", "Bob"))
            {
                bob.Store(Request("bob", "anna", FriendRequestStatus.Sent));
                // While anna was away, two of her requests were accepted. Only carl has a stored
                // player record, which is where "Carl Doe" in the notification comes from.
                bob.Store(Request("anna", "carl", FriendRequestStatus.Accepted));
                bob.Store(Request("anna", "dave", FriendRequestStatus.Accepted));
                bob.Store(new PlayerDataSerializable { PlayerId = "carl", FirstName = "Carl", LastName = "Doe" });

                StartGame("anna");

                Assert.Equal("Friend request from Bob", Notification(NotificationType.FrindRequest).Message);
                Assert.Equal("Carl Doe has accepted your friend request", Notification(NotificationType.Message).Message);
                // Both accepted requests turn into friends, in the order carl then dave.
                Assert.Equal(new[] { "carl", "dave" }, PlayerData.FriendIds);
                // Of the three requests, eventually only one remains; which one is not checked
                // here.
                Until(() => Items<FriendRequest>().Count == 1);
            }
        }

        [Fact]
        public void OnlineFriendsAreListedAndCounted()
        {
            using (var bob = Player("bob", "Bob"))
            {
                StartGame("anna");
                LoadPlayer();
                PlayerData.AddFriend("bob");
                PlayerData.AddFriend("carl");

                // Only bob is connected, so carl counts as a friend but not as online.
                var online = Call<List<PlayerStatus>>(cb => FriendManager.Instance.GetOnlineFriends(null, cb));
                Assert.Equal("Bob", online.Single().Name);
                // Pages (1, 1) and (2, 1) lie beyond the single online friend, so both return
                // empty lists.
                Assert.Empty(Call<List<PlayerStatus>>(cb => FriendManager.Instance.GetOnlineFriends(new ServerlessBackend.Search.Pagination(1, 1), cb)));
                Assert.Empty(Call<List<PlayerStatus>>(cb => FriendManager.Instance.GetOnlineFriends(new ServerlessBackend.Search.Pagination(2, 1), cb)));
                Assert.Equal(new[] { "bob" }, Call<List<string>>(FriendManager.Instance.GetOnlineFriendIds));
                Assert.Equal(1, Call<int>(FriendManager.Instance.GetFriendsOnlineCount));
            }
        }

        [Fact]
        public void DeleteAllUserRequestsRemovesOnlyThePlayersRequests()
        {
            using (var bob = Player("bob", "Bob"))
            {
                bob.Store(Request("bob", "anna", FriendRequestStatus.Sent));
                bob.Store(Request("anna", "carl", FriendRequestStatus.Sent));
                bob.Store(Request("bob", "carl", FriendRequestStatus.Sent));
                StartGame("anna");

                FriendManager.DeleteAllUserRequests();

                // The two requests involving anna are removed, leaving only bob's request to carl.
                Until(() => Items<FriendRequest>().Count == 1);
                Assert.Equal("carl", (string)Items<FriendRequest>()[0]["ToUserId"]);
                Assert.Equal("bob", (string)Items<FriendRequest>()[0]["FromUserId"]);
            }
        }
    }
}
