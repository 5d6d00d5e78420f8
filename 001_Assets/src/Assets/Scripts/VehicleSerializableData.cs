/*
 * Holds one vehicle's saved state: its model, upgrade stages for four performance areas, bought
 * and selected flags, current and purchased wing levels, and material names with colors for body,
 * wings and rims. Newtonsoft serializes the [JsonProperty] members. The [JsonIgnore] stats are
 * recomputed from VehicleData.Script on every read. The Increment and wing-level methods clamp
 * their inputs, and GetCopy builds a separate duplicate.
 */
using UnityEngine;
using System;
using Newtonsoft.Json;

[Serializable]
public class VehicleSerializableData
{
    public VehicleSerializableData(Vehicle.VehicleModel model)
    {
        Model = model;

        TopSpeedUpgradeStage = 0;
        AccelerationUpgradeStage = 0;
        BrakingUpgradeStage = 0;
        SteeringUpgradeStage = 0;

        Selected = false;
        Bought = false;

        FrontWing = 0;
        FrontWingPurchased = 0;
        BackWing = 0;
        BackWingPurchased = 0;

        // Vehicle.ChangeAllColors and SetUpBodyParts treat empty material names as "keep the
        // prefab's materials".
        MaterialBody = string.Empty;
        MaterialBackWings = string.Empty;
        MaterialFrontWings = string.Empty;
        MaterialRims = string.Empty;

        // A color only matters when the matching material is "Custom"; white leaves the template
        // untinted.
        ColorBody = Color.white;
        ColorBackWings = Color.white;
        ColorFrontWings = Color.white;
        ColorRims = Color.white;
    }

    private VehicleSerializableData() { }

    /// <summary>
    /// [JsonProperty] lets Newtonsoft assign these private setters when reading saved JSON.
    /// </summary>
    [JsonProperty]
    public Vehicle.VehicleModel Model
    {
        get;
        private set;
    }

    [JsonProperty]
    public int TopSpeedUpgradeStage
    {
        get;
        private set;
    }

    [JsonProperty]
    public int AccelerationUpgradeStage
    {
        get;
        private set;
    }

    [JsonProperty]
    public int SteeringUpgradeStage
    {
        get;
        private set;
    }

    [JsonProperty]
    public int BrakingUpgradeStage
    {
        get;
        private set;
    }

    [JsonProperty]
    public bool Selected
    {
        get;
        private set;
    }

    [JsonProperty]
    public bool Bought
    {
        get;
        private set;
    }

    [JsonProperty]
    public int FrontWing
    {
        get;
        private set;
    }

    [JsonProperty]
    public int FrontWingPurchased
    {
        get;
        private set;
    }

    [JsonProperty]
    public int BackWing
    {
        get;
        private set;
    }

    [JsonProperty]
    public int BackWingPurchased
    {
        get;
        private set;
    }

    [JsonProperty]
    public string MaterialBody
    {
        get;
        set;
    }

    [JsonProperty]
    public Color ColorBody
    {
        get;
        set;
    }

    [JsonProperty]
    public string MaterialFrontWings
    {
        get;
        set;
    }

    [JsonProperty]
    public Color ColorFrontWings
    {
        get;
        set;
    }

    [JsonProperty]
    public string MaterialBackWings
    {
        get;
        set;
    }

    [JsonProperty]
    public Color ColorBackWings
    {
        get;
        set;
    }

    [JsonProperty]
    public string MaterialRims
    {
        get;
        set;
    }

    [JsonProperty]
    public Color ColorRims
    {
        get;
        set;
    }

    [JsonIgnore]
    public float TopSpeed
    {
        get
        {
            // Adds the flat wing bonuses to the stage's base value and caps the sum at 1.0. A base
            // of 0.8 with FrontWing 2 (0.075) and BackWing 1 (0.025) gives 0.9, while a base of
            // 0.95 with the same wings is capped to 1.0. The stage indexes PerformanceData, which
            // therefore needs an entry for every level up to MAX_LEVEL.
            return Math.Min(1.0f, VehicleData.Script.GetData(Model).PerformanceData[TopSpeedUpgradeStage].TopSpeed + FrontWingStats + BackWingStats);
        }
    }

    [JsonIgnore]
    public float Acceleration
    {
        get
        {
            return Math.Min(1.0f, VehicleData.Script.GetData(Model).PerformanceData[AccelerationUpgradeStage].Acceleration + FrontWingStats + BackWingStats);
        }
    }

    [JsonIgnore]
    public float Braking
    {
        get
        {
            // Unlike the other three stats, Braking takes no wing bonus and is not capped.
            return VehicleData.Script.GetData(Model).PerformanceData[BrakingUpgradeStage].Brakes;
        }
    }

    [JsonIgnore]
    public float Steering
    {
        get
        {
            return Mathf.Min(1.0f, VehicleData.Script.GetData(Model).PerformanceData[SteeringUpgradeStage].Steering + FrontWingStats + BackWingStats);
        }
    }

    [JsonIgnore]
    public ulong PriceCredit
    {
        get
        {
            return VehicleData.Script.GetData(Model).Credit;
        }
    }

    [JsonIgnore]
    public ulong PriceCup
    {
        get
        {
            return VehicleData.Script.GetData(Model).Cup;
        }
    }

    private float FrontWingStats
    {
        get
        {
            // Wing levels add 0, 0.025 or 0.075, and any level other than 1 or 2 counts as 0.
            return FrontWing == 1 ? 0.025f : FrontWing == 2 ? 0.075f : 0.0f;
        }
    }

    private float BackWingStats
    {
        get
        {
            return BackWing == 1 ? 0.025f : BackWing == 2 ? 0.075f : 0.0f;
        }
    }

    public void ChangeFrontWingsLevel(bool up)
    {
        if (up)
        {
            // The level is clamped to 0–2, matching the three wing children that SetUpBodyParts
            // toggles. Ownership is not checked here; Purchased records the level afterwards.
            FrontWing = Mathf.Min(2, FrontWing + 1);
        }
        else
        {
            FrontWing = Mathf.Max(0, FrontWing - 1);
        }
    }

    public void Purchased()
    {
        // Keeps the highest level ever bought, so lowering a wing later does not reduce what is
        // owned: purchased 2 with current 1 stays 2.
        FrontWingPurchased = Mathf.Max(FrontWingPurchased, FrontWing);
        BackWingPurchased = Mathf.Max(BackWingPurchased, BackWing);
    }

    public void ChangeBackWingsLevel(bool up)
    {
        if (up)
        {
            BackWing = Mathf.Min(2, BackWing + 1);
        }
        else
        {
            BackWing = Mathf.Max(0, BackWing - 1);
        }
    }

    public bool IncrementTopSpeed(int value)
    {
        // value may be negative. The stage is clamped to 0..MAX_LEVEL, and true is returned only
        // when the stage actually changed, so +1 at MAX_LEVEL returns false.
        int newValue = Mathf.Clamp(TopSpeedUpgradeStage + value, 0, VehicleData.MAX_LEVEL);
        if (newValue != TopSpeedUpgradeStage)
        {
            TopSpeedUpgradeStage = newValue;
            return true;
        }

        return false;
    }

    public bool IncrementAcceleration(int value)
    {
        int newValue = Mathf.Clamp(AccelerationUpgradeStage + value, 0, VehicleData.MAX_LEVEL);
        if (newValue != AccelerationUpgradeStage)
        {
            AccelerationUpgradeStage = newValue;
            return true;
        }

        return false;
    }

    public bool IncrementSteering(int value)
    {
        int newValue = Mathf.Clamp(SteeringUpgradeStage + value, 0, VehicleData.MAX_LEVEL);
        if (newValue != SteeringUpgradeStage)
        {
            SteeringUpgradeStage = newValue;
            return true;
        }

        return false;
    }

    public bool IncrementBraking(int value)
    {
        int newValue = Mathf.Clamp(BrakingUpgradeStage + value, 0, VehicleData.MAX_LEVEL);
        if (newValue != BrakingUpgradeStage)
        {
            BrakingUpgradeStage = newValue;
            return true;
        }

        return false;
    }

    public void BuyAndSelect()
    {
        // Sets the flags on this record only; other records keep their own Selected values.
        Bought = true;
        Selected = true;
    }

    public void Select()
    {
        Selected = true;
    }

    internal void Deselect()
    {
        Selected = false;
    }

    public VehicleSerializableData GetCopy()
    {
        // Every persisted property is copied. Color is a struct and strings are immutable, so the
        // copy shares nothing mutable with the original.
        VehicleSerializableData copy = new VehicleSerializableData(Model);
        copy.SteeringUpgradeStage = SteeringUpgradeStage;
        copy.TopSpeedUpgradeStage = TopSpeedUpgradeStage;
        copy.AccelerationUpgradeStage = AccelerationUpgradeStage;
        copy.BrakingUpgradeStage = BrakingUpgradeStage;
        copy.BackWing = BackWing;
        copy.Bought = Bought;
        copy.ColorBackWings = ColorBackWings;
        copy.ColorBody = ColorBody;
        copy.ColorFrontWings = ColorFrontWings;
        copy.ColorRims = ColorRims;
        copy.FrontWing = FrontWing;
        copy.FrontWingPurchased = FrontWingPurchased;
        copy.BackWingPurchased = BackWingPurchased;
        copy.MaterialBackWings = MaterialBackWings;
        copy.MaterialBody = MaterialBody;
        copy.MaterialFrontWings = MaterialFrontWings;
        copy.MaterialRims = MaterialRims;
        copy.Model = Model;
        copy.Selected = Selected;

        return copy;
    }

}
