/*
 * Checks in-app purchases through Purchasing and Unibiller on a device-only player and on one
 * saved online. Before Purchasing.Initialize, a purchase only shows the offline message; after it,
 * a purchase that is never completed fails. CompletePurchaseForTest applies each product id to
 * PlayerData. The test then waits on the private savePlayerDataInProgress flag before reading the
 * record back through UserManager.
 */
using System.Collections.Generic;
using Tests.Online;
using Xunit;
using static Tests.Game;

namespace Tests.PlayerJobs
{
    public class PurchaseTests : PlayerTest
    {
        [Fact]
        public void UnpaidPurchaseFailsAndBillingNotReadyWarns()
        {
            Purchasing.PurchaseItem("1000credits");
            Assert.Equal("Billing system is offline at the moment. Please try again later.", LastMessage());
            // Closes the offline dialog so that LastMessage below reports the next message.
            Press("ButtonOk");

            Purchasing.Initialize();
            Assert.True(Unibiller.Initialised);
            Purchasing.PurchaseItem("1000credits");
            Assert.Equal("Purchase failed!\nPlease try again later.", LastMessage());
            // The failed purchase leaves the starting 150000 credits untouched.
            Assert.Equal(150000UL, PlayerData.Credits);
        }
    }

    /// <summary>Purchases with the player's data saved on the server stand-in.</summary>
    public class PurchaseSaveTests : OnlineTest
    {
        [Fact]
        public void CompletedPurchaseAddsWhatItsIdSaysAndSaves()
        {
            Connect("ana@racing.test");
            LoadPlayer();
            Assert.Equal("", PlayerData.CreateDriver("ANA", "LOPEZ", "CANADA", "7", null));
            PlayerData.SpendFuel();
            PlayerData.SpendFuel();

            Purchasing.Initialize();
            Unibiller.CompletePurchaseForTest("refill");
            Assert.Equal("Purchase successful!", LastMessage());
            // Two SpendFuel calls lowered the fuel, and refill brings Fuel back up to 3.
            Assert.Equal(3, PlayerData.Fuel);
            Unibiller.CompletePurchaseForTest("5fuel");
            Unibiller.CompletePurchaseForTest("2500credits");
            Unibiller.CompletePurchaseForTest("10trophies");
            // 5fuel raises MaxFuel to 5 and fills it. 2500credits gives 150000 + 2500 = 152500,
            // and 10trophies brings the cups to 15.
            Assert.Equal((5, 5, 152500UL, 15UL), (PlayerData.MaxFuel, PlayerData.Fuel, PlayerData.Credits, PlayerData.Cups));

            // Waiting for the save flag to clear means the stored record read below already holds
            // the purchases.
            Until(() => !(bool)StaticField(typeof(PlayerData), "savePlayerDataInProgress"));
            List<PlayerDataSerializable> stored = null;
            UserManager.GetCompletePlayerData(new[] { "ana@racing.test" }, list => stored = list);
            Until(() => stored != null);
            var saved = Assert.Single(stored);
            Assert.Equal(("ANA", 5, 152500UL, 15UL), (saved.FirstName, saved.MaxFuelBars, saved.Credits, saved.Cups));

            bool told = false;
            PlayerData.SavePlayerData();
            // A second save is asked for straight away, this time with a callback. The user id
            // then changes to one without "@" before the callback fires, and the test still needs
            // that callback to run.
            PlayerData.SavePlayerData(() => told = true);
            Client.UserId = "guest";
            Until(() => told);
            Client.UserId = "ana@racing.test";
            // Restores the id and waits out the running save so it does not carry on past the
            // test.
            Until(() => !(bool)StaticField(typeof(PlayerData), "savePlayerDataInProgress"));
        }
    }
}
