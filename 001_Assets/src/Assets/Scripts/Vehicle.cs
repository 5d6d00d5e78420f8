/*
 * Loads vehicle prefabs from Resources and applies saved customization to them. Each Load*
 * coroutine picks a folder by VehicleFor, appends the prefab name from GetPrefabName and waits for
 * the asynchronous load. It then instantiates the result into the VehicleLoad slot the caller
 * chose, sets engine volume from GameProperties (except in LoadCarForGhost) and unloads unused
 * assets. SetUpBodyParts and the Change*Color methods read a VehicleSerializableData to switch
 * wing variants and swap renderer materials. Body and wing materials are cloned from
 * Materials/<prefab name>/, rim materials from the shared Materials folder. Names and brands come
 * from VehicleData.Script.
 */
using UnityEngine;
using System.Collections;
using System;

public static class Vehicle
{
    /// <summary>
    /// GetNextModel and GetPreviousModel step through the underlying values, and GetRandomVehicle
    /// casts a random index, so the values must stay contiguous from zero.
    /// </summary>
    public enum VehicleModel { F1_Dallara_2015, F1_Red_Bull_2015, F1_Renault_2008, F1_Ferrari_2015, F1_Honda_Indycar_2015, F1_Dallara_GP2_2015, F1_Dallara_SF14_2015, F1_Mercedes_AMG_2015, F1_Pro_Mazdra_Car_2015, F1_Chevrolet_Indycar_2015, F1_E_Formula_2015 }

    public enum VehicleColor { Black, White, Silver, Yellow, Orange, Red, Green, Blue, Purple }

    public enum VehicleFor { PLAYER, MENU, CPU_OPPONENT, ONLINE_OPPONENT, GHOST, PICTURE };

    /// <summary>
    /// Shared holder for spawned vehicles. Each loader writes its instance into the slot given by
    /// arrayPosition and replaces any earlier reference there, so indices must lie in 0 to 10.
    /// </summary>
    public static GameObject[] VehicleLoad = new GameObject[11];

    public static IEnumerator LoadCarForPlayer(VehicleModel model, Vector3 position, Vector3 rotation, int arrayPosition)
    {
        var request = Resources.LoadAsync<GameObject>(GetModelPath(model, VehicleFor.PLAYER));

        // Yielding the ResourceRequest suspends the coroutine until the asynchronous load
        // finishes, so request.asset is ready on the next line.
        yield return request;

        // rotation is given as Euler angles in degrees. Callers find the stored instance in
        // VehicleLoad once the coroutine completes.
        VehicleLoad[arrayPosition] = UnityEngine.Object.Instantiate(request.asset, position, Quaternion.Euler(rotation)) as GameObject;

        SetUpEngineSound(VehicleLoad[arrayPosition]);

        // Frees Resources assets that nothing references any more. The returned operation is not
        // awaited here.
        Resources.UnloadUnusedAssets();
    }

    private static void SetUpEngineSound(GameObject vehicle)
    {
        // GetComponentsInChildren skips inactive objects, so a sound on an object disabled at this
        // moment keeps its prefab volume.
        var sounds = vehicle.GetComponentsInChildren<AudioSource>();
        foreach (var sound in sounds)
        {
            sound.volume = GameProperties.EngineSound;
        }
    }

    public static IEnumerator LoadCarForMenu(VehicleModel model, Vector3 position, Vector3 rotation, int arrayPosition)
    {
        var request = Resources.LoadAsync<GameObject>(GetModelPath(model, VehicleFor.MENU));

        yield return request;

        VehicleLoad[arrayPosition] = UnityEngine.Object.Instantiate(request.asset, position, Quaternion.Euler(rotation)) as GameObject;

        SetUpEngineSound(VehicleLoad[arrayPosition]);

        Resources.UnloadUnusedAssets();
    }

    public static IEnumerator LoadCarForAI(VehicleModel model, Vector3 position, Vector3 rotation, int arrayPosition, bool ghost = false)
    {
        // ghost changes only the folder to GhostVehicles. Unlike LoadCarForGhost, this path still
        // applies the engine volume.
        var request = Resources.LoadAsync<GameObject>(GetModelPath(model, ghost ? VehicleFor.GHOST : VehicleFor.CPU_OPPONENT));

        yield return request;

        VehicleLoad[arrayPosition] = UnityEngine.Object.Instantiate(request.asset, position, Quaternion.Euler(rotation)) as GameObject;

        SetUpEngineSound(VehicleLoad[arrayPosition]);

        Resources.UnloadUnusedAssets();
    }

    public static IEnumerator LoadCarForMPOpponent(VehicleModel model, Vector3 position, Vector3 rotation, int arrayPosition)
    {
        var request = Resources.LoadAsync<GameObject>(GetModelPath(model, VehicleFor.ONLINE_OPPONENT));

        yield return request;

        VehicleLoad[arrayPosition] = UnityEngine.Object.Instantiate(request.asset, position, Quaternion.Euler(rotation)) as GameObject;

        SetUpEngineSound(VehicleLoad[arrayPosition]);

        Resources.UnloadUnusedAssets();
    }

    public static IEnumerator LoadCarForGhost(VehicleModel model, Vector3 position, Vector3 rotation, int arrayPosition)
    {
        // This loader never calls SetUpEngineSound, so AudioSource volumes stay as the prefab sets
        // them.
        var request = Resources.LoadAsync<GameObject>(GetModelPath(model, VehicleFor.GHOST));

        yield return request;

        VehicleLoad[arrayPosition] = UnityEngine.Object.Instantiate(request.asset, position, Quaternion.Euler(rotation)) as GameObject;

        Resources.UnloadUnusedAssets();
    }

    public static VehicleModel GetNextModel(VehicleModel model)
    {
        int modelToInt = (int)model;

        modelToInt++;
        // Wraps past the last member: F1_E_Formula_2015 (10) + 1 = 11, and 11 % 11 = 0 gives
        // F1_Dallara_2015.
        modelToInt %= Enum.GetValues(typeof(VehicleModel)).Length;

        return (VehicleModel)modelToInt;
    }

    public static VehicleModel GetPreviousModel(VehicleModel model)
    {
        int modelToInt = (int)model;

        modelToInt--;
        // Wraps below zero to the last member, so F1_Dallara_2015 (0) steps back to
        // F1_E_Formula_2015 (10).
        if (modelToInt < 0)
            modelToInt = Enum.GetValues(typeof(VehicleModel)).Length - 1;

        return (VehicleModel)modelToInt;
    }

    public static string GetModelPath(VehicleModel model, VehicleFor pathFor)
    {
        string path = string.Empty;
        // Each VehicleFor member has a case. For example, (F1_Ferrari_2015, MENU) yields
        // "MenuVehicles/F1 Ferrari 2015".
        switch (pathFor)
        {
            case VehicleFor.PLAYER:
                path = "Vehicles/";
                break;
            case VehicleFor.MENU:
                path = "MenuVehicles/";
                break;
            case VehicleFor.CPU_OPPONENT:
                path = "AIVehicles/";
                break;
            case VehicleFor.GHOST:
                path = "GhostVehicles/";
                break;
            case VehicleFor.ONLINE_OPPONENT:
                path = "Multyplayer/";
                break;

            case VehicleFor.PICTURE:
                path = "Images/Vehicles/";
                break;
        }

        return path + GetPrefabName(model);
    }

    public static void SetUpBodyParts(GameObject vehicle, VehicleSerializableData data)
    {
        // Unlike the Change*Color methods, this looks for Chasis directly under the root and does
        // not try a Container child. WingsFront and WingsBack must each hold at least three
        // children, one per wing level.
        var wingsFront = vehicle.transform.FindChild("Chasis").FindChild("WingsFront");
        var wingsBack = vehicle.transform.FindChild("Chasis").FindChild("WingsBack");

        for (int i = 0; i < 3; ++i)
        {
            // Only the variant whose index equals the stored level (0 to 2) stays active; the
            // other two are hidden.
            wingsFront.GetChild(i).gameObject.SetActive(data.FrontWing == i);
            wingsBack.GetChild(i).gameObject.SetActive(data.BackWing == i);
        }

        // Only the wings are recolored here, and only when a material name is stored. An empty
        // string keeps the prefab's materials.
        if (!string.IsNullOrEmpty(data.MaterialFrontWings))
        {
            ChangeFrontWingsColor(vehicle, data.MaterialFrontWings, data.ColorFrontWings, data.Model, data.FrontWing);
        }

        if (!string.IsNullOrEmpty(data.MaterialBackWings))
        {
            ChangeBackWingsColor(vehicle, data.MaterialBackWings, data.ColorBackWings, data.Model, data.BackWing);
        }
    }

    public static Sprite GetVehiclePicture(VehicleModel model)
    {
        return Resources.Load<Sprite>(GetModelPath(model, VehicleFor.PICTURE));
    }

    public static void ChangeAllColors(GameObject vehicle, VehicleSerializableData data)
    {
        // Each part is recolored independently. A part whose material string is still empty, as
        // the VehicleSerializableData constructor leaves it, keeps its prefab materials.
        if (!string.IsNullOrEmpty(data.MaterialBody))
        {
            ChangeBodyColor(vehicle, data.MaterialBody, data.ColorBody, data.Model);
        }
        if (!string.IsNullOrEmpty(data.MaterialFrontWings))
        {
            ChangeFrontWingsColor(vehicle, data.MaterialFrontWings, data.ColorFrontWings, data.Model, data.FrontWing);
        }
        if (!string.IsNullOrEmpty(data.MaterialBackWings))
        {
            ChangeBackWingsColor(vehicle, data.MaterialBackWings, data.ColorBackWings, data.Model, data.BackWing);
        }
        if (!string.IsNullOrEmpty(data.MaterialRims))
        {
            ChangeRimsColor(vehicle, data.MaterialRims, data.ColorRims);
        }
    }

    public static void ChangeBodyColor(GameObject vehicle, string material, Color color, VehicleModel model)
    {
        Transform body;
   
        // Prefabs come in two layouts: Chasis sits either under a Container child or directly
        // under the root. The Container path is tried first.
        if (vehicle.transform.FindChild("Container") != null)
        {
            body = vehicle.transform.FindChild("Container").FindChild("Chasis").FindChild("Body");
        }
        else
        {
            body = vehicle.transform.FindChild("Chasis").FindChild("Body");
        }


        for (int i = 0; i < body.childCount; ++i)
        {
            // GetBodyMaterial runs once per child, so each body child gets its own cloned
            // material.
            SetMaterialsToPart(body.GetChild(i), GetBodyMaterial(material, color, model), "Body");
        }
    }

    public static void ChangeFrontWingsColor(GameObject vehicle, string material, Color color, VehicleModel model, int partNo)
    {
        if (vehicle.transform.FindChild("Container") != null)
        {
            // partNo is zero-based while child objects are numbered from one. partNo 1 targets
            // WingFront2 but loads a material ending in 1, such as "Materials/F1 Ferrari
            // 2015/WingFrontBlue1".
            SetMaterialsToPart(vehicle.transform.FindChild("Container").FindChild("Chasis").FindChild("WingsFront").FindChild("WingFront" + (partNo + 1).ToString()), GetFrontWingsMaterial(material, color, model, partNo), "WingFront");
        }
        else
        {
            SetMaterialsToPart(vehicle.transform.FindChild("Chasis").FindChild("WingsFront").FindChild("WingFront" + (partNo + 1).ToString()), GetFrontWingsMaterial(material, color, model, partNo), "WingFront");
        }
    }

    public static void ChangeBackWingsColor(GameObject vehicle, string material, Color color, VehicleModel model, int partNo)
    {
        if (vehicle.transform.FindChild("Container") != null)
        {
            // Back wings use the same numbering: partNo 0 selects WingBack1 and a material whose
            // name ends in 0.
            SetMaterialsToPart(vehicle.transform.FindChild("Container").FindChild("Chasis").FindChild("WingsBack").FindChild("WingBack" + (partNo + 1).ToString()), GetBackWingsMaterial(material, color, model, partNo), "WingBack");
        }
        else
        {
            SetMaterialsToPart(vehicle.transform.FindChild("Chasis").FindChild("WingsBack").FindChild("WingBack" + (partNo + 1).ToString()), GetBackWingsMaterial(material, color, model, partNo), "WingBack");
        }
    }

    public static void ChangeRimsColor(GameObject vehicle, string material, Color color)
    {
        // One material instance is created and shared by all rim parts, whereas each body child
        // gets its own clone.
        Material mat = GetRimsMaterial(material, color);

        // Rims are found by the "Rims" tag rather than by path, so both prefab layouts work. Each
        // tagged object must carry a MeshRenderer.
        var rims = HelperFunctions.FindAllChildrenWithTag(vehicle, "Rims");

        foreach (var rimPart in rims)
        {
            var materials = rimPart.GetComponent<MeshRenderer>().materials;

            for (int i = 0; i < materials.Length; ++i)
            {
                // The name is lowercased before matching, so "Rim" and "RIMS" both match.
                // SetMaterialsToPart matches case-sensitively.
                if (materials[i].name.ToLower().Contains("rim"))
                    materials[i] = mat;
            }

            rimPart.GetComponent<MeshRenderer>().materials = materials;
        }
    }

    private static void SetMaterialsToPart(Transform part, Material mat, string name)
    {
        // Renderer.materials returns a copy of the array, so the edited array must be assigned
        // back below for the swap to take effect.
        var materials = part.GetComponent<MeshRenderer>().materials;

        for (int i = 0; i < materials.Length; ++i)
        {
            // Only slots whose material name contains the given text are replaced. Other slots on
            // the same mesh keep their materials.
            if (materials[i].name.Contains(name))
                materials[i] = mat;
        }

        part.GetComponent<MeshRenderer>().materials = materials;
    }

    public static string GetModelName(VehicleModel model)
    {
        return VehicleData.Script.GetData(model).BrandModel;
    }

    public static string GetBrandName(VehicleModel model)
    {
        return VehicleData.Script.GetData(model).BrandName;
    }

    public static string GetName(VehicleModel model)
    {
        // Joins brand and model with a space and looks the entry up twice.
        return VehicleData.Script.GetData(model).BrandName + " " + VehicleData.Script.GetData(model).BrandModel;
    }

    private static Material GetBodyMaterial(string material, Color color, VehicleModel model)
    {
        try
        {
            string prefLocation = GetMaterialLocation(model);

            // "Custom" clones the model's white body material and tints it with color. Any other
            // value names a preset material, loaded as "Body" + material from the model's folder.
            if (material == "Custom")
            {
                var customMat = UnityEngine.Object.Instantiate(Resources.Load<Material>(prefLocation + "BodyWhite"));
                customMat.color = color;

                return customMat;
            }

            return UnityEngine.Object.Instantiate(Resources.Load<Material>(prefLocation + "Body" + material));

        }
        catch (Exception ex)
        {
            // Any exception, including GetPrefabName's UnityException for an unlisted model, is
            // logged instead of thrown, and the method then returns null.
            Debug.LogException(ex);
        }

        return null;
    }

    private static Material GetFrontWingsMaterial(string material, Color color, VehicleModel model, int partNo)
    {
        try
        {
            string prefLocation = GetMaterialLocation(model);

            // Both the white template and the preset names end with the zero-based partNo, so each
            // wing level has its own set of materials.
            if (material == "Custom")
            {
                var customMat = UnityEngine.Object.Instantiate<Material>(Resources.Load<Material>(prefLocation + "WingFrontWhite" + partNo));
                customMat.color = color;
                return customMat;
            }

            return UnityEngine.Object.Instantiate(Resources.Load<Material>(prefLocation + "WingFront" + material + partNo));

        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }

        return null;
    }

    private static Material GetBackWingsMaterial(string material, Color color, VehicleModel model, int partNo)
    {
        try
        {
            string prefLocation = GetMaterialLocation(model);

            if (material == "Custom")
            {
                var customMat = UnityEngine.Object.Instantiate<Material>(Resources.Load<Material>(prefLocation + "WingBackWhite" + partNo));
                customMat.color = color;
                return customMat;
            }

            return UnityEngine.Object.Instantiate(Resources.Load<Material>(prefLocation + "WingBack" + material + partNo));

        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }

        return null;
    }

    private static Material GetRimsMaterial(string material, Color color)
    {
        try
        {
            // Rim materials are not per model; they come from the top-level Materials folder.
            if (material == "Custom")
            {
                var customMat = UnityEngine.Object.Instantiate<Material>(Resources.Load<Material>("Materials/RimsWhite"));
                customMat.color = color;
                return customMat;
            }

            return UnityEngine.Object.Instantiate(Resources.Load<Material>("Materials/Rims" + material));

        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }

        return null;
    }

    private static string GetMaterialLocation(VehicleModel model)
    {
        // For example, F1_Dallara_GP2_2015 gives "Materials/F1 Dallara GP2/".
        return "Materials/" + GetPrefabName(model) + "/";
    }

    private static string GetPrefabName(VehicleModel model)
    {
        // These strings must match asset names in the Resources folders. Some differ from the enum
        // names: F1_Pro_Mazdra_Car_2015 maps to "F1 Pro Mazda 2015", and the GP2 and SF14 entries
        // drop the year.
        switch (model)
        {
            case VehicleModel.F1_Dallara_2015: return "F1 Dallara 2015";
            case VehicleModel.F1_Red_Bull_2015: return "F1 Red Bull 2015";
            case VehicleModel.F1_Renault_2008: return "F1 Renault 2008";
            case VehicleModel.F1_Ferrari_2015: return "F1 Ferrari 2015";
            case VehicleModel.F1_Honda_Indycar_2015: return "F1 Honda Indycar 2015";
            case VehicleModel.F1_Dallara_GP2_2015: return "F1 Dallara GP2";
            case VehicleModel.F1_Dallara_SF14_2015: return "F1 Dallara SF14";
            case VehicleModel.F1_Mercedes_AMG_2015: return "F1 Mercedes AMG 2015";
            case VehicleModel.F1_Pro_Mazdra_Car_2015: return "F1 Pro Mazda 2015";
            case VehicleModel.F1_Chevrolet_Indycar_2015: return "F1 Chevrolet Indycar 2015";
            case VehicleModel.F1_E_Formula_2015: return "F1 E-Formula 2015";

            // A model added to the enum without a case here makes every path and material lookup
            // for it throw.
            default: throw new UnityException("Not added location for " + model.ToString() + " model.");
        }
    }
}
