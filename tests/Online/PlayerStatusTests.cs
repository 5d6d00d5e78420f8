/*
 * Checks the game's player lookups against the test server: bob is online through a SecondUser
 * connection, carl exists only as stored records, and anna is the game's own player. Records are
 * stored before StartGame so they are on the server when anna's data loads. The second test checks
 * that dummy accounts land both in the store and in anna's friend list.
 */
using System.Collections.Generic;
using System.Linq;
using Networking;
using ServerlessBackend.Data;
using Xunit;

namespace Tests.Online
{
    public class PlayerStatusTests : OnlineTest
    {
        [Fact]
        public void StatusesCountsAndCompleteData()
        {
            var picture = new byte[] { 1, 2, 3 };
            using (var bob = Player("bob", "Bob"))
            {
                // The picture is its own BinaryData record, linked through PlayerPictureId on the
                // next line; every picture assert below depends on that link.
                bob.Store(new BinaryData { _id = "carl-picture", Data = picture });
                bob.Store(new PlayerDataSerializable { PlayerId = "carl@race.com", FirstName = "Carl", LastName = "Doe", PlayerPictureId = "carl-picture" });
                StartGame("anna");
                LoadPlayer();

                var online = Call<PlayerStatus>(cb => UserManager.GetOnlinePlayerStatus("bob", false, cb));
                Assert.True(online.Status);
                Assert.Equal("Bob", online.Name);
                // carl has stored data but no connection, so the online lookup reports him as
                // offline.
                Assert.False(Call<PlayerStatus>(cb => UserManager.GetOnlinePlayerStatus("carl@race.com", false, cb)).Status);
                // The answer is built from carl's stored record: the name joins FirstName and
                // LastName ("Carl Doe"), and the image comes from the linked picture record.
                var offline = Call<PlayerStatus>(cb => UserManager.GetPlayerStatus("carl@race.com", true, cb));
                Assert.False(offline.Status);
                Assert.Equal("Carl Doe", offline.Name);
                Assert.Equal(picture, offline.Image);
                Assert.Equal("Bob", Call<PlayerStatus>(cb => UserManager.GetPlayerStatus("bob", false, cb)).Name);

                // Two users are connected: bob's SecondUser and anna's game.
                Assert.Equal(2, Call<int>(UserManager.GetUsersOnlineCount));

                var complete = Call<List<PlayerDataSerializable>>(cb => UserManager.GetCompletePlayerData(new[] { "carl@race.com", "nobody@race.com" }, cb));
                Assert.Equal(picture, complete.Single().GetPlayerPucture(false));

                var data = new Data<PlayerDataSerializable>();
                var query = data.GetQueryBuilder();
                query.AddCriterion<string, string>(t => t.LastName, ServerlessBackend.Search.SearchOp.Equals, "Doe");
                // Run drives the returned job to its end before data.Result is read.
                Run(UserManager.GetPlayersWithImageByQuery(data, query));
                Assert.Equal(picture, data.Result.Single().Item.GetPlayerPucture(false));
            }
        }

        [Fact]
        public void DummyAccountsAreSavedAsFriends()
        {
            StartGame("anna");
            LoadPlayer();
            PlayerData.playerData.FirstName = "Anna";

            // CreateDummyAccounts calls back with no argument, so the callback is wrapped to let
            // Call wait for it.
            Call<bool>(cb => UserManager.CreateDummyAccounts(3, () => cb(true)));

            var dummies = Items<PlayerDataSerializable>();
            Assert.Equal(3, dummies.Count);
            // FirstName was set before the call, and each dummy's name begins with it.
            Assert.All(dummies, d => Assert.StartsWith("Anna ", (string)d["FirstName"]));
            // Both id lists are sorted, so the order in which dummies are saved does not matter.
            Assert.Equal(dummies.Select(d => (string)d["PlayerId"]).OrderBy(i => i), PlayerData.FriendIds.OrderBy(i => i));
        }
    }
}
