/*
 * Covers the vehicle side of PlayerData through the dealer, the garage and
 * VehicleSerializableData. The dealer shows the models of the selected region and division,
 * charges credits or cups, and selects what it sells. The garage steps only through bought models
 * and slides its upgrade panels. Each upgrade stage is priced from the model's PerformanceData,
 * and wing levels and paint survive a JSON round trip of the player data.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.Game;
using Model = Vehicle.VehicleModel;

namespace Tests.PlayerJobs
{
    public class VehicleTests : PlayerTest
    {
        /// <summary>
        /// Reads a model's record as PlayerData holds it, so the assertions check what was stored
        /// rather than a local object.
        /// </summary>
        static VehicleSerializableData Stored(Model model) { return PlayerData.GetVehicleData(model); }

        [Fact]
        public void DealerSellsForCreditsOrTrophiesAndRefusesWithoutThem()
        {
            PlayerData.SelectRegionAndDivision(0, 0);
            RaceSetUp.CurrentRace = new RaceSetupData { Type = RaceSetupData.RaceType.CAREER };
            var dealer = Build<VehicleDealerMenu>();
            // Gives both buy buttons the Price child that UpdateUI writes the price into, as read
            // back below.
            At(dealer.BuyWithCredits.gameObject, "Price");
            At(dealer.BuyWithCups.gameObject, "Price");
            // Fills the private model list as the menu would, from region 0 and division 0 chosen
            // above; the first entry is the Honda IndyCar.
            SetField(dealer, "models", VehicleData.Script.GetVehicles(PlayerData.SelectedRegion, PlayerData.CurrentDivision).ToArray());
            Call(dealer, "UpdateUI");
            Assert.Equal(("Honda", "IndyCar DW12"), (dealer.BrandName.text, dealer.ModelName.text));
            Assert.Equal("50000 CR", dealer.BuyWithCredits.transform.Find("Price").GetComponent<Text>().text);

            // Buying with cups first shows a confirmation naming the car; only ButtonBuy goes on
            // to the charge, which fails here for lack of trophies.
            dealer.BuyWithCups.onClick.Invoke();
            Assert.Equal("You are about to buy Honda IndyCar DW12", LastMessage());
            Press("ButtonBuy");
            Assert.Equal("Not enough trophies.", LastMessage());
            Assert.False(Stored(Model.F1_Honda_Indycar_2015).Bought);

            dealer.BuyWithCredits.onClick.Invoke();
            Press("ButtonBuy");
            Assert.Equal("You have successfully purchased your first vehicle.", LastMessage());
            // The first car costs its 50000 CR, so 150000 - 50000 = 100000 remain, and the car
            // becomes the selected vehicle.
            Assert.Equal(100000UL, PlayerData.Credits);
            Assert.Equal(Model.F1_Honda_Indycar_2015, PlayerData.SelectedVehicle.Model);
            Assert.True(PlayerData.SelectedVehicle.Bought);
            // Once the car is owned, the credit buy button is hidden.
            Assert.False(dealer.BuyWithCredits.gameObject.activeSelf);

            dealer.NextVehicle_Click();
            Assert.Equal("Chevrolet", dealer.BrandName.text);
            // Spending 60000 leaves 40000, too little for the Chevrolet, so the credit purchase is
            // refused.
            PlayerData.CreditsTransaction(60000, false);
            dealer.BuyWithCredits.onClick.Invoke();
            Press("ButtonBuy");
            Assert.Equal("Not enough credits.", LastMessage());
            // With 5 cups added, the cup purchase goes through and uses all of them: credits stay
            // at 40000 and the player now owns two cars.
            PlayerData.CupsTransaction(5);
            dealer.BuyWithCups.onClick.Invoke();
            Press("ButtonBuy");
            Assert.Equal("Vehicle purchased successfully.", LastMessage());
            Assert.Equal((40000UL, 0UL, 2), (PlayerData.Credits, PlayerData.Cups, PlayerData.NumberOfVehicles));
            Assert.Equal(Model.F1_Chevrolet_Indycar_2015, PlayerData.SelectedVehicle.Model);
            // Selecting the new car clears the Selected flag on the old one.
            Assert.False(Stored(Model.F1_Honda_Indycar_2015).Selected);
        }

        [Fact]
        public void GarageSelectsBoughtModelsOnly()
        {
            // BuyAndSelect on each car in turn leaves the last one stored, the E_Formula, as the
            // selected vehicle.
            foreach (var model in new[] { Model.F1_Dallara_2015, Model.F1_Ferrari_2015, Model.F1_E_Formula_2015 })
            {
                var car = new VehicleSerializableData(model);
                car.BuyAndSelect();
                PlayerData.SetVehicleData(car);
            }
            Assert.Equal(Model.F1_E_Formula_2015, PlayerData.SelectedVehicle.Model);
            PlayerData.SelectVehicleModel(Model.F1_Ferrari_2015);
            Assert.Equal(Model.F1_Ferrari_2015, PlayerData.SelectedVehicle.Model);
            // SelectVehicleModel switches the selection, and exactly one stored vehicle stays
            // marked as Selected.
            Assert.Equal(1, PlayerData.playerData.Vehicles.Count(v => v.Selected));

            var garage = Build<GarageMenu>();
            // The private next and previous lookups cycle through bought models in the order
            // Dallara, Ferrari, E_Formula, wrapping around at both ends.
            Assert.Equal(Model.F1_Ferrari_2015, Call(garage, "GetNextModel", Model.F1_Dallara_2015));
            Assert.Equal(Model.F1_Dallara_2015, Call(garage, "GetNextModel", Model.F1_E_Formula_2015));
            Assert.Equal(Model.F1_E_Formula_2015, Call(garage, "GetPreviousModel", Model.F1_Dallara_2015));
            Assert.Equal(Model.F1_Dallara_2015, Call(garage, "GetPreviousModel", Model.F1_Ferrari_2015));

            foreach (var panel in new[] { garage.EngineUpgradePanel, garage.AccelerationUpgradePanel, garage.BrakesUpgradePanel, garage.ChassisUpgradePanel, garage.BodyColorPanel, garage.FrontWingsColorPanel, garage.BackWingsColorPanel, garage.TiresColorPanel })
                foreach (var part in new[] { "Details", "Arrow" }.Concat(Enumerable.Range(0, 5).Select(i => "Upgrade/LevelIndicator/" + i))) At(panel, part);
            garage.MoneyUpgradePrice.transform.SetParent(At(garage.gameObject, "Prices").transform);
            garage.CupUpgradePrice.transform.SetParent(garage.MoneyUpgradePrice.transform.parent);
            garage.UpgradeMoveSpeed = 1000;
            // Starts the engine panel far off place and makes panels move fast, so the slide
            // animation is what brings panels home.
            garage.EngineUpgradePanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 5000);
            garage.gameObject.SetActive(true);
            Engine.Frame();
            garage.AccelerationButtonClick();
            // The condition never holds, so this just runs the engine for 0.05 s of the first
            // slide.
            Engine.RunUntil(() => false, 0.05f);
            garage.AccelerationButtonClick();
            var accel = garage.AccelerationUpgradePanel.GetComponent<RectTransform>();
            // A second click during the slide must still let the acceleration panel settle exactly
            // at zero within 5 s.
            Assert.True(Engine.RunUntil(() => accel.anchoredPosition == Vector2.zero, 5));
        }

        [Fact]
        public void GarageUpgradesCostTheirStagePriceUpToTheLastStage()
        {
            var model = Model.F1_Dallara_2015;
            var car = new VehicleSerializableData(model);
            car.BuyAndSelect();
            PlayerData.SetVehicleData(car);
            var stages = VehicleData.Script.GetData(model).PerformanceData;

            // As GarageMenu.ChangeUpgradeLevel prices a stage and its buy button charges it.
            var upgrade = Stored(model).GetCopy();
            // Follows the garage order: raise the stage on a copy, charge that stage's price, mark
            // it Purchased, then store the copy.
            Assert.True(upgrade.IncrementTopSpeed(1));
            Assert.True(PlayerData.CreditsTransaction(stages[upgrade.TopSpeedUpgradeStage].Credits, false));
            upgrade.Purchased();
            PlayerData.SetVehicleData(upgrade);
            // Only the stage 1 credit price is taken from the starting 150000, and the stored top
            // speed becomes stage 1's value.
            Assert.Equal(150000UL - stages[1].Credits, PlayerData.Credits);
            Assert.Equal(1, Stored(model).TopSpeedUpgradeStage);
            Assert.Equal(stages[1].TopSpeed, Stored(model).TopSpeed);
            Assert.True(PlayerData.SelectedVehicle.Bought);

            Assert.True(upgrade.IncrementBraking(3));
            // Three braking steps reach stage 3, priced at 3 cups; paying them leaves 2, and the
            // stored braking takes stage 3's value.
            Assert.Equal(3UL, stages[upgrade.BrakingUpgradeStage].Cups);
            Assert.True(PlayerData.CupsTransaction(stages[upgrade.BrakingUpgradeStage].Cups, false));
            PlayerData.SetVehicleData(upgrade);
            Assert.Equal((2UL, stages[3].Brakes), (PlayerData.Cups, Stored(model).Braking));

            Assert.True(upgrade.IncrementAcceleration(10));
            // A 10-step raise is accepted and ends at MAX_LEVEL, the last index of
            // PerformanceData; any further step is refused.
            Assert.False(upgrade.IncrementAcceleration(1));
            Assert.Equal(VehicleData.MAX_LEVEL, upgrade.AccelerationUpgradeStage);
            Assert.Equal(stages.Length - 1, upgrade.AccelerationUpgradeStage);
            // Going below stage 0 is refused, and the stage stays at 0.
            Assert.False(upgrade.IncrementSteering(-1));
            Assert.Equal(0, upgrade.SteeringUpgradeStage);
        }

        [Fact]
        public void WingsRaiseStatsOnceBoughtAndPaintIsKept()
        {
            var model = Model.F1_Mercedes_AMG_2015;
            var car = new VehicleSerializableData(model);
            var stage = VehicleData.Script.GetData(model).PerformanceData[0];
            car.ChangeFrontWingsLevel(true);
            // The first front-wing level adds 0.025 to the base stage's acceleration.
            Assert.Equal(stage.Acceleration + 0.025f, car.Acceleration, 5);
            car.ChangeFrontWingsLevel(true);
            car.ChangeFrontWingsLevel(true);
            car.ChangeBackWingsLevel(true);
            // Three front-wing raises stop at level 2. With front at 2 and back at 1, steering is
            // the base value plus 0.1 and braking is unchanged.
            Assert.Equal((2, 1), (car.FrontWing, car.BackWing));
            Assert.Equal(stage.Steering + 0.1f, car.Steering, 5);
            Assert.Equal(stage.Brakes, car.Braking);
            Assert.True(car.IncrementTopSpeed(5));
            // Five top-speed stages give a TopSpeed of exactly 1.
            Assert.Equal(1f, car.TopSpeed);

            Assert.Equal((0, 0), (car.FrontWingPurchased, car.BackWingPurchased));
            // Purchased records the current wing levels. Lowering the wings and calling it again
            // keeps the higher purchased levels of 2 and 1.
            car.Purchased();
            car.ChangeFrontWingsLevel(false);
            car.ChangeBackWingsLevel(false);
            car.Purchased();
            Assert.Equal((1, 0), (car.FrontWing, car.BackWing));
            Assert.Equal((2, 1), (car.FrontWingPurchased, car.BackWingPurchased));

            car.MaterialBody = "Custom";
            car.ColorBody = new Color(0.2f, 0.4f, 0.6f);
            car.MaterialRims = "Red";
            PlayerData.SetVehicleData(car);
            // Serializing and reading back the whole player record keeps the paint, the materials,
            // the upgrade stage and both wing fields.
            var json = ServerlessBackend.JSON.Serialize(PlayerData.playerData);
            var kept = ServerlessBackend.JSON.Deserialize<PlayerDataSerializable>(json).Vehicles.Single(v => v.Model == model);
            Assert.Equal(("Custom", "Red", new Color(0.2f, 0.4f, 0.6f)), (kept.MaterialBody, kept.MaterialRims, kept.ColorBody));
            Assert.Equal((5, 1, 2), (kept.TopSpeedUpgradeStage, kept.FrontWing, kept.FrontWingPurchased));
        }
    }
}
