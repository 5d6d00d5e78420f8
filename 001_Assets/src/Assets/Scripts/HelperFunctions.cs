/*
 * Stateless helpers that other code calls directly: clearing and searching a GameObject hierarchy,
 * building a random VehicleSerializableData, formatting times, money and race points for display,
 * loading flag sprites into UI images, and deleting a directory tree. The methods share no state,
 * so they can be called in any order. Vehicle.ChangeRimsColor uses FindAllChildrenWithTag to find
 * rim parts.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static class HelperFunctions
{

    public static void DestroyAllChildren(Transform parent)
    {
        // Object.Destroy is deferred until after the current Update loop, so childCount and the
        // child indices stay stable while this loop runs and every child is reached.
        for (int i = 0; i < parent.childCount; ++i)
        {

            UnityEngine.Object.Destroy(parent.GetChild(i).gameObject);
        }
    }

    public static GameObject[] FindAllChildrenWithTag(GameObject gObject, string tag)
    {
        var result = new List<GameObject>();
        // GetComponentsInChildren includes gObject's own Transform, so a tagged root is returned
        // too. With no includeInactive argument, inactive descendants are skipped.
        foreach (var trans in gObject.transform.GetComponentsInChildren<Transform>())
        {
            if (trans.CompareTag(tag))
            {
                result.Add(trans.gameObject);
            }
        }
        return result.ToArray();
    }

    public static VehicleSerializableData GetRandomVehicle()
    {
        // Random.Range with int bounds excludes the maximum, so the model index runs from 0 to the
        // enum's member count minus one.
        VehicleSerializableData data = new VehicleSerializableData((Vehicle.VehicleModel)UnityEngine.Random.Range(0, Enum.GetNames(typeof(Vehicle.VehicleModel)).Length));

        // Each stage gains 0 to 3 levels, and the Increment methods clamp the result to
        // VehicleData.MAX_LEVEL.
        data.IncrementAcceleration(UnityEngine.Random.Range(0, 4));
        data.IncrementBraking(UnityEngine.Random.Range(0, 4));
        data.IncrementSteering(UnityEngine.Random.Range(0, 4));
        data.IncrementTopSpeed(UnityEngine.Random.Range(0, 4));

        return data;
    }

    public static string GetAIName(int position)
    {
        switch (position)
        {
            case 0: return "Pierre Gasly";
            case 1: return "Alex Lynn";
            case 2: return "Jordan King";
            case 3: return "Alexander Rossi";
            case 4: return "Mitch Evans";
            case 5: return "Artem Markelov";
            case 6: return "Arthur Pic";
            case 7: return "Rio Haryanto";
            case 8: return "Sergey Sirotkin";
            case 9: return "Robert Visoiu";
            default: return "AI Player";
        }
    }

    public static string GetTimeFromSeconds(float seconds)
    {
        TimeSpan t = TimeSpan.FromSeconds(seconds);
        // Only the Minutes and Seconds components are shown, so hours are dropped: 83.456 s gives
        // "01:23.45" (456 ms / 10 = 45), and 3725.5 s gives "02:05.50".
        return string.Format("{0}:{1}.{2}", t.Minutes.ToString("00"), t.Seconds.ToString("00"), (t.Milliseconds / 10).ToString("00"));
    }

    public static string GetRefilTimeFromSeconds(TimeSpan time)
    {
        return string.Format("{0}:{1}", time.Hours.ToString("00"), time.Minutes.ToString("00"));
    }

    internal static int GetPoints(int position)
    {
        // position is zero-based, so the winner (0) becomes case 1 and scores 25 points. Eighth
        // place and below score nothing.
        switch (position + 1)
        {
            case 1: return 25;
            case 2: return 18;
            case 3: return 15;
            case 4: return 12;
            case 5: return 10;
            case 6: return 6;
            case 7: return 2;
            default: return 0;
        }
    }

    public static void SetNationalityFlag(string nationality, Image image)
    {
        var loadedData = Resources.Load<Sprite>("Images/Flags/" + nationality);
        // When no sprite has that name, the image keeps its current sprite and tint.
        if (loadedData != null)
        {
            image.sprite = loadedData;
            image.color = Color.white;
        }
    }

    public static string FormatMoney(ulong value)
    {
        string moneyString = string.Empty;
        // The en-US currency format of a ulong carries two decimals, so 1234567 becomes
        // "$1,234,567.00". The next steps turn that into "1'234'567": apostrophes replace the
        // commas, the dollar sign is removed, and the decimal point and its two digits are cut.
        moneyString = value.ToString("C", new System.Globalization.CultureInfo("en-US"));
        moneyString = moneyString.Replace(",", "'");
        moneyString = moneyString.Replace("$", string.Empty);
        moneyString = moneyString.Remove(moneyString.IndexOf('.'), 3);
        return moneyString;
    }

    public static void DeleteDirectory(string target_dir)
    {
        string[] files = Directory.GetFiles(target_dir);
        string[] dirs = Directory.GetDirectories(target_dir);

        foreach (string file in files)
        {
            if (File.Exists(file))
            {
                // Resetting the attributes clears flags such as read-only so that File.Delete can
                // remove the file.
                File.SetAttributes(file, FileAttributes.Normal);
                File.Delete(file);
            }
        }

        foreach (string dir in dirs)
        {
            if (Directory.Exists(dir))
                DeleteDirectory(dir);
        }

        if(Directory.Exists(target_dir))
            Directory.Delete(target_dir, true);
    }
}
