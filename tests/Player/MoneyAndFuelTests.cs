/*
 * Checks PlayerData's money and fuel rules: credit and trophy transactions that refuse to overdraw
 * or to wrap around, fuel spent when a career race starts, fuel refilled one bar per three hours
 * since the stored timestamp up to a tank of 3, and FuelDisplay's refill for two trophies. The
 * player starts with 150000 credits, 5 trophies and 3 bars of fuel.
 */
using System;
using Xunit;
using static Tests.Game;

namespace Tests.PlayerJobs
{
    public class MoneyAndFuelTests : PlayerTest
    {
        [Fact]
        public void CreditsAndTrophiesAddAndSpendWithoutWrappingAround()
        {
            Assert.Equal((150000UL, 5UL), (PlayerData.Credits, PlayerData.Cups));
            // Earning 1000 and spending 51000 leave 100000. Spending 100001 would overdraw and
            // earning ulong.MaxValue would wrap, so both are refused, and the earned and spent
            // totals count only accepted transactions.
            Assert.True(PlayerData.CreditsTransaction(1000));
            Assert.True(PlayerData.CreditsTransaction(51000, false));
            Assert.False(PlayerData.CreditsTransaction(100001, false));
            Assert.False(PlayerData.CreditsTransaction(ulong.MaxValue));
            Assert.Equal((100000UL, 1000UL, 51000UL), (PlayerData.Credits, PlayerData.CreditsEarned, PlayerData.CreditsSpent));
            Assert.True(PlayerData.CreditsTransaction(100000, false));
            Assert.Equal(0UL, PlayerData.Credits);

            Assert.False(PlayerData.CupsTransaction(6, false));
            Assert.True(PlayerData.CupsTransaction(5, false));
            // From 0, adding ulong.MaxValue fits; adding 1 more would wrap and is refused.
            Assert.True(PlayerData.CupsTransaction(ulong.MaxValue));
            Assert.False(PlayerData.CupsTransaction(1));
            Assert.Equal((ulong.MaxValue, ulong.MaxValue, 5UL), (PlayerData.Cups, PlayerData.CupsEarned, PlayerData.CupsSpent));
        }

        [Fact]
        public void CareerRaceStartSpendsFuelAndIsRefusedWithoutIt()
        {
            RaceSetUp.CurrentRace = new RaceSetupData { Type = RaceSetupData.RaceType.CAREER };
            var backstage = Build<BackStageMenu>();
            Assert.Equal(3, PlayerData.Fuel);
            Assert.Equal("03:00", HelperFunctions.GetRefilTimeFromSeconds(PlayerData.FuleRefillTime));
            backstage.StartRace_Click();
            // Two clicks on this menu leave the tank at 3, while each of the three newly built
            // menus below spends one bar.
            backstage.StartRace_Click();
            Assert.Equal(3, PlayerData.Fuel);
            for (int i = 0; i < 3; i++)
                Build<BackStageMenu>().StartRace_Click();
            Assert.Equal(0, PlayerData.Fuel);
            // No message appears while fuel lasts.
            Assert.Null(LastMessage());
            backstage.StartRace_Click();
            Assert.Equal("You don`t have enough fuel to start race. Refill now?", LastMessage());
            Press("ButtonNo");
            // Creating an online game is refused with the same fuel message.
            Build<MatchingMenu>().CreateGame_Click();
            Assert.Equal("You don`t have enough fuel to start race. Refill now?", LastMessage());
            Assert.Equal(0, PlayerData.Fuel);
            Assert.Equal("03:00", HelperFunctions.GetRefilTimeFromSeconds(PlayerData.FuleRefillTime));

            // A timestamp 90 minutes ago leaves 01:30 of the three-hour wait.
            PlayerData.playerData.FuelRefilledTimestamp = DateTime.UtcNow.AddMinutes(-90).ToFileTimeUtc();
            Assert.Equal("01:30", HelperFunctions.GetRefilTimeFromSeconds(PlayerData.FuleRefillTime));
            // Just over three hours brings back one bar, and the wait restarts at 03:00.
            Assert.Equal(1, FuelAfter(3.001));
            Assert.Equal("03:00", HelperFunctions.GetRefilTimeFromSeconds(PlayerData.FuleRefillTime));

            // A single race costs no fuel.
            RaceSetUp.CurrentRace.Type = RaceSetupData.RaceType.SINGLE;
            backstage.StartRace_Click();
            Assert.Equal(1, PlayerData.Fuel);
        }

        /// <summary>
        /// Moves the refill timestamp hours into the past, then reads Fuel, which adds the bars
        /// earned since then.
        /// </summary>
        static int FuelAfter(double hours)
        {
            PlayerData.playerData.FuelRefilledTimestamp = DateTime.UtcNow.AddHours(-hours).ToFileTimeUtc();
            return PlayerData.Fuel;
        }

        [Fact]
        public void FuelRefillsOneBarAfterThreeHoursUpToTheTank()
        {
            PlayerData.Fuel = 1;
            // 2.99 hours is short of three, so no bar is added.
            Assert.Equal(1, FuelAfter(2.99));
            Assert.Equal(2, FuelAfter(4));
            // Reading Fuel again adds nothing, because the earlier read already counted the
            // elapsed time.
            Assert.Equal(2, PlayerData.Fuel);
            PlayerData.Fuel = 0;
            // 7 hours gives two bars, and the hour left over leaves 02:00 on the wait.
            Assert.Equal(2, FuelAfter(7));
            Assert.Equal("02:00", HelperFunctions.GetRefilTimeFromSeconds(PlayerData.FuleRefillTime));
            Assert.Equal(3, FuelAfter(4));
            // The tank is full at 3, so more time adds nothing, and setting 9 is capped to 3 as
            // well.
            Assert.Equal(3, FuelAfter(4));
            PlayerData.Fuel = 9;
            Assert.Equal(3, PlayerData.Fuel);
        }

        [Fact]
        public void FuelDisplayRefillsWithTwoTrophies()
        {
            var display = Build<FuelDisplay>();
            // A full tank refuses the refill and keeps all 5 trophies.
            display.RefilByTrophies();
            Assert.Equal("Unable to buy a refill, your tank is already full.", LastMessage());
            Assert.Equal(5UL, PlayerData.Cups);

            PlayerData.SpendFuel();
            PlayerData.SpendFuel();
            display.AdsPanel.SetActive(true);
            // With two bars spent, the refill costs 2 trophies (5 to 3), fills the tank and closes
            // the ads panel.
            display.RefilByTrophies();
            Assert.Equal("Fuel tank refiled.", LastMessage());
            Assert.Equal((3, 3UL), (PlayerData.Fuel, PlayerData.Cups));
            Assert.False(display.AdsPanel.activeSelf);

            PlayerData.SpendFuel();
            PlayerData.CupsTransaction(2, false);
            // Only 1 trophy is left, so the refill is refused and fuel and trophies stay as they
            // are.
            display.RefilByTrophies();
            Assert.Equal("Unable to buy a refill ,you don`t have enogh trophies.", LastMessage());
            Assert.Equal((2, 1UL), (PlayerData.Fuel, PlayerData.Cups));
        }
    }
}
