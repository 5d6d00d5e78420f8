/*
 * Tests the game's account flow through UserManager on the backend: registering, checking whether
 * an id is registered, logging in from a guest session, saving player data with a picture, and
 * refusing to save a player without an email. Callback-based calls are turned into return values
 * through Call, Items lists the stored records of a type, and Player provides a second user that
 * stores records directly. Each test starts the game first and loads the player before making
 * account calls.
 */
using System.Linq;
using Networking;
using ServerlessBackend.Data;
using UnityEngine;
using Xunit;

namespace Tests.Online
{
    public class AccountTests : OnlineTest
    {
        /// <summary>
        /// Sends only the id in a PlayerDataSerializable and keeps just the status of the answer.
        /// </summary>
        static UserManagerStatus IsRegistered(string playerId)
        {
            return Call<UserManagerResult>(cb => UserManager.IsRegistered(new PlayerDataSerializable { PlayerId = playerId }, cb)).Status;
        }

        static UserManagerResult Login(string playerId, string password)
        {
            return Call<UserManagerResult>(cb => UserManager.Login(new PlayerDataSerializable { PlayerId = playerId, PlayerPassword = password }, cb));
        }

        [Fact]
        public void RegisteredPlayerIsFoundAndLogsInWithItsPasswordFromAGuestSession()
        {
            StartGame("guest01");
            LoadPlayer();
            var anna = new PlayerDataSerializable { PlayerId = "anna@race.com", PlayerPassword = "secret", FirstName = "Anna" };

            // Registering must store exactly one record with anna's email as PlayerId.
            Call<UserManagerResult>(cb => UserManager.Register(anna, cb));
            Assert.Single(Items<PlayerDataSerializable>(), i => (string)i["PlayerId"] == "anna@race.com");
            Assert.Equal(UserManagerStatus.UserFound, IsRegistered("anna@race.com"));

            // A wrong password gives InvalidCredentials, while the right one gives UserFound.
            Assert.Equal(UserManagerStatus.InvalidCredentials, Login("anna@race.com", "guess").Status);
            Assert.Equal(UserManagerStatus.UserFound, Login("anna@race.com", "secret").Status);
            // The player is reloaded after login, so PlayerData shows anna's stored record rather
            // than the guest's.
            LoadPlayer();
            Assert.Equal("Anna", PlayerData.FirstName);
            Assert.True(ConnectionManager.IsConnected);
            // After login the server lists only anna's user, so the guest session is not kept
            // alongside it.
            lock (Server.World.Lock)
                Assert.Equal(new[] { "anna@race.com" }, Server.World.Users.Values.Select(u => u.UserId));
        }

        [Fact]
        public void AccountsAreLookedUpByTheirEmail()
        {
            StartGame("guest01");
            LoadPlayer();
            using (var bob = Player("bob", "Bob"))
                bob.Store(new PlayerDataSerializable { PlayerId = "anna@race.com", PlayerPassword = "secret" });

            Assert.Equal(UserManagerStatus.UserFound, IsRegistered("anna@race.com"));
            Assert.Equal(UserManagerStatus.UserNotFound, IsRegistered("carl@race.com"));
            Assert.Equal(UserManagerStatus.UserNotFound, IsRegistered("anna"));
            Assert.Equal(UserManagerStatus.UserNotFound, Login("carl@race.com", "secret").Status);
            // Logging in with an id that is not an email gives Error, unlike the UserNotFound that
            // IsRegistered returns for it.
            Assert.Equal(UserManagerStatus.Error, Login("anna", "secret").Status);
            // Changing the stored UserId preference does not change the answer for carl.
            PlayerPrefs.SetString("UserId", "bob@race.com");
            Assert.Equal(UserManagerStatus.UserNotFound, IsRegistered("carl@race.com"));
        }

        [Fact]
        public void SavedPlayerDataComesBackWithItsPicture()
        {
            StartGame("anna@race.com");
            LoadPlayer();
            var texture = new Texture2D(2, 2);
            texture.SetPixels(new[] { Color.red, Color.green, Color.blue, Color.white });
            var png = texture.EncodeToPNG();

            // An empty string from CreateDriver means success; the number "7" comes back below as
            // Number 7.
            Assert.Equal(string.Empty, PlayerData.CreateDriver("Anna", "Berg", "Sweden", "7", Sprite.Create(texture, new Rect(0, 0, 2, 2), Vector2.zero)));
            // Saving happens asynchronously, so the test waits for the record to hold both the
            // last name and a picture id; exactly one BinaryData then holds the image.
            Until(() => Items<PlayerDataSerializable>().Any(i => (string)i["LastName"] == "Berg" && (string)i["PlayerPictureId"] != null));
            Assert.Single(Items<BinaryData>());

            PlayerData.ReloadData();
            var loaded = Call<PlayerDataSerializable>(UserManager.LoadPlayerData);
            Assert.Equal("Anna", loaded.FirstName);
            Assert.Equal(7, loaded.Number);
            // The picture bytes read back must equal the PNG encoded from the same texture.
            Assert.Equal(png, loaded.GetPlayerPucture(false));
        }

        [Fact]
        public void PlayerWithoutEmailIsNotSaved()
        {
            StartGame("guest01");
            LoadPlayer();

            PlayerData.FirstName = "Gus";
            // This gives any save a second to happen, and for a guest without an email none may.
            Wait(1);

            Assert.Empty(Items<PlayerDataSerializable>());
            Assert.Equal("Gus", PlayerData.FirstName);
            Assert.Equal(UserManagerStatus.UserNotFound, IsRegistered(PlayerData.Id));
        }
    }
}
