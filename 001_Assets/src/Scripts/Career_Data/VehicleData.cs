/*
 * Holds per-model vehicle definitions, loaded once from Resources through the static Script
 * property, plus minimum and maximum bounds for four performance stats. Each model's
 * DataSerializable carries its names, its price in credits and cups, and a series of
 * PerformanceStage entries. Each stage has stats in the 0 to 1 range and its own price.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class VehicleData : MonoBehaviour
{
    public const int MAX_LEVEL = 5;

    private static VehicleData _script;
    public static VehicleData Script
    {
        get
        {
            if (_script == null)
            {
                _script = Resources.Load<VehicleData>("Data/VehicleData");
            }
            return _script;
        }
    }

    [Serializable]
    public class Values
    {
        [SerializeField]
        public float Min;
        [SerializeField]
        public float Max;
    }

    [Header("Min and Max Performance values")]
    public Values TopSpeed;
    public Values Acceleration;
    public Values Steering;
    public Values Braking;

    [Header("Vehicle data")]
    [SerializeField]
    private DataSerializable[] Data;


    /// <summary>
    /// Single throws when no entry, or more than one, has the model.
    /// </summary>
    public DataSerializable GetData(Vehicle.VehicleModel model)
    {
        return this.Data.Single(t => t.Model == model);
    }

    public List<Vehicle.VehicleModel> GetVehicles(int selectedRegion, int currentDivision)
    {
        List<Vehicle.VehicleModel> result = new List<Vehicle.VehicleModel>();
        // With both indexes set, returns the models allowed in that TrackData division; if either
        // is negative, returns every model in Data in array order.
        if (selectedRegion >= 0 && currentDivision >= 0)
        {
            result = TrackData.Script.Regions[selectedRegion].Divisions[currentDivision].Vehicles.ToList();
        }
        else
        {
            foreach (var vehicle in this.Data.ToList())
            {
                result.Add(vehicle.Model);
            }
        }
        return result;
    }
}

[Serializable]
public class DataSerializable
{
    public string Name;
    public string BrandName;
    public string BrandModel;
    public Vehicle.VehicleModel Model;

    [Header("Performance")]
    public PerformanceStage[] PerformanceData;

    [Header("Price")]
    public ulong Credit;
    public ulong Cup;

}

[Serializable]
public class PerformanceStage
{
    [Range(0.0f, 1.0f)]
    public float TopSpeed;
    [Range(0.0f, 1.0f)]
    public float Acceleration;
    [Range(0.0f, 1.0f)]
    public float Steering;
    [Range(0.0f, 1.0f)]
    public float Brakes;
    public ulong Credits;
    public ulong Cups;
}
