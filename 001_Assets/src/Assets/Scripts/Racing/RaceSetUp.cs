/*
 * Builds a race scene when it starts. Start reads the static CurrentRace, shows the loading panel
 * and runs either the multiplayer or the local setup coroutine. Both coroutines initialise
 * RaceData for the track and spawn one car per driver at that driver's starting position, one car
 * at a time. They then hand the cars and drivers to LapCounter, hide the loading panel and set
 * IsSetUp. Each load helper waits for a Vehicle loader coroutine, then reads the spawned car from
 * a Vehicle.VehicleLoad slot, so a load must finish before its slot is read. FinishedRace runs
 * later and uses the RaceData found during setup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using System.Collections.Generic;

public class RaceSetUp : MonoBehaviour
{
    /// <summary>
    /// Holds every spawned car except the ghost, in driver index order; it is recreated in Start,
    /// so it only holds the current scene's cars.
    /// </summary>
    public static List<GameObject> Vehicles;
    /// <summary>
    /// Becomes true only after all cars are loaded and the loading panel is hidden; Start resets it
    /// to false.
    /// </summary>
    public static bool IsSetUp;
    /// <summary>
    /// Must be assigned before this component's Start runs, because Start reads its Type with no
    /// null check.
    /// </summary>
    public static RaceSetupData CurrentRace;
    internal static bool AllReady = false;

    [Header("Base")]
    public Vehicle.VehicleModel[] AIVehicles;

    /// <summary>
    /// Static so the static FinishedRace can reach it; it stays null until a setup coroutine has
    /// run, and FinishedRace dereferences it.
    /// </summary>
    private static RaceData raceData;

    private void Awake()
    {

    }


    // Use this for initialization
    private void Start()
    {
        // Static state outlives the scene, so it is reset here before a new setup begins.
        AllReady = false;
        IsSetUp = false;
        Vehicles = new List<GameObject>();

        FindObjectOfType<RaceHUD>().ShowLoadingPanel(true);

        if (CurrentRace.Type == RaceSetupData.RaceType.MULTYPLAYER)
        {
            StartCoroutine(SetUpMultyplayer());
        }
        else
        {
            StartCoroutine(SetUpRace());
        }
    }


    private IEnumerator SetUpMultyplayer()
    {
        GamePlay.NewRace();

        raceData = FindObjectOfType<RaceData>();
        raceData.Initialize(CurrentRace.Track);

        // Drivers whose index is not below StartingPositionsCount get no car; with 4 positions,
        // only drivers 0 to 3 are spawned.
        for (int i = 0; i < CurrentRace.Drivers.Count; i++)
        {
            if (raceData.StartingPositionsCount() > i)
            {
                var racer = CurrentRace.Drivers[i];
                var vehicle = racer.Vehicle;

                if (racer.Player)
                {
                    RaceHUD.Script.PlayerRacerData = racer;
                    // Each load is awaited so cars spawn one after another and the shared
                    // VehicleLoad slot is read before the next load reuses it.
                    yield return StartCoroutine(LoadPlayerVehicle(vehicle, i, true));
                }
                else
                {
                    yield return StartCoroutine(LoadMultyplayerOpponent(racer, i));
                }
            }
        }

        // Runs after the loop so LapCounter receives every spawned car, in load order, together
        // with the full driver array.
        LapCounter.Initalize(Vehicles.ToArray(), CurrentRace.Drivers.ToArray(), raceData.Checkpoints);
        Resources.UnloadUnusedAssets();


        if (raceData.FinishCamera != null)
        {
            GameControls.Script.TurnOffCameras();
            raceData.FinishCamera.GetComponent<FinishCamera>().PlayAnimations();
        }
        
        RaceHUD.Script.DisplayControls(GameProperties.GUIControls);
        FindObjectOfType<RaceHUD>().ShowLoadingPanel(false);

        IsSetUp = true;


        if (raceData.FinishCamera != null)
        {
            GameControls.Script.TurnOffCameras();
            raceData.FinishCamera.GetComponent<FinishCamera>().PlayAnimations();
        }
    }

    private IEnumerator SetUpRace()
    {
        GamePlay.NewRace();

        raceData = FindObjectOfType<RaceData>();
        raceData.Initialize(CurrentRace.Track);

        // Groups the AI cars in the hierarchy; only LoadOpponentVehicle parents cars to it.
        var AIParent = new GameObject("AI Parent");

        for (int i = 0; i < CurrentRace.Drivers.Count; i++)
        {
            if (raceData.StartingPositionsCount() > i)
            {
                var racer = CurrentRace.Drivers[i];
                
                if (racer.Player)
                {
                    RaceHUD.Script.PlayerRacerData = racer;

                    yield return StartCoroutine(LoadPlayerVehicle(racer.Vehicle, i, false));

                    // Fast-lap races also spawn a ghost car at the player's starting position,
                    // after the player car.
                    if (CurrentRace.Type == RaceSetupData.RaceType.FASTLAP)
                    {
                        yield return StartCoroutine(LoadGhostVehicle(racer.Vehicle, i));
                    }
                }
                else
                {
                    yield return StartCoroutine(LoadOpponentVehicle(i, AIParent.transform, racer.Vehicle));
                }
            }
        }

        Resources.UnloadUnusedAssets();

        LapCounter.Initalize(Vehicles.ToArray(), CurrentRace.Drivers.ToArray(), raceData.Checkpoints);

        yield return new WaitForSeconds(0.5f);

        RaceHUD.Script.DisplayControls(GameProperties.GUIControls);
        FindObjectOfType<RaceHUD>().ShowLoadingPanel(false);

        IsSetUp = true;


        if (raceData.FinishCamera != null)
        {
            GameControls.Script.TurnOffCameras();
            raceData.FinishCamera.GetComponent<FinishCamera>().PlayAnimations();
        }
    }


    /// <summary>
    /// Spawns an AI car into slot 1 and tells the loader whether this is a fast-lap race. It then
    /// paints the car in the driver's colours, parents it under the given transform and names it
    /// after the driver.
    /// </summary>
    private IEnumerator LoadOpponentVehicle(int position, Transform parent, VehicleSerializableData vehicle)
    {
        if (AIVehicles.Length == 0)
        {
            throw new UnityException("AI Vehicle models are not set up.");
        }

        yield return StartCoroutine(Vehicle.LoadCarForAI(
                vehicle.Model,
                raceData.GetStartingPosition(position).position,
                raceData.GetStartingPosition(position).eulerAngles,
                1, CurrentRace.Type == RaceSetupData.RaceType.FASTLAP));

        GameObject loadedVehicle = Vehicle.VehicleLoad[1];

        Vehicle.ChangeAllColors(loadedVehicle, vehicle);
        loadedVehicle.transform.SetParent(parent);
        loadedVehicle.name = CurrentRace.Drivers[position].Name;
        Vehicles.Add(loadedVehicle);
    }

    /// <summary>
    /// Spawns a networked opponent into slot 1 and registers its MultyplayerControler in Session
    /// under the racer's Id.
    /// </summary>
    private IEnumerator LoadMultyplayerOpponent(RaceSetupData.RacerData racer, int position)
    {
        yield return StartCoroutine(Vehicle.LoadCarForMPOpponent(
                racer.Vehicle.Model,
                raceData.GetStartingPosition(position).position,
                raceData.GetStartingPosition(position).eulerAngles,
                1));


        GameObject loadedVehicle = Vehicle.VehicleLoad[1];

        Vehicle.ChangeAllColors(loadedVehicle, racer.Vehicle);
        loadedVehicle.name = CurrentRace.Drivers[position].Name;
               
        
        Session.Add(racer.Id, loadedVehicle.GetComponent<MultyplayerControler>());
        Vehicles.Add(loadedVehicle);
    }
    
    /// <summary>
    /// Spawns the player car into slot 0 and points the follow camera and GameControls at it. It
    /// then applies colours, body parts and tuning, and sets the steering rate from the sensitivity
    /// setting.
    /// </summary>
    private IEnumerator LoadPlayerVehicle(VehicleSerializableData vehicle, int position, bool online)
    {
        yield return StartCoroutine(Vehicle.LoadCarForPlayer(
            vehicle.Model,
            raceData.GetStartingPosition(position).position, 
            raceData.GetStartingPosition(position).eulerAngles,
            0));

        GameObject loadedVehicle = Vehicle.VehicleLoad[0];

        loadedVehicle.name = "Player";

        CameraControl cc = FindObjectOfType<CameraControl>();
        cc.target = loadedVehicle.transform;
        cc.Initialize();
        cc.GetComponent<ThirdPersonCamera>().SetUp();

        RaceHUD.Script.PlayerVehicle = loadedVehicle.GetComponent<VehicleParent>();

        // FindChild returns null for a missing child, so the car prefab needs a Cameras child that
        // holds both named cameras, or this line throws.
        GameControls.Script.FirstPerson = loadedVehicle.transform.FindChild("Cameras").FindChild("First Person Camera").GetComponent<Camera>();
        GameControls.Script.Shoulder = loadedVehicle.transform.FindChild("Cameras").FindChild("Shoulder Camera").GetComponent<Camera>();
        GameControls.Script.PlayerVehicle = loadedVehicle;
        GameControls.Script.SetUpCamera();
        
        Vehicle.ChangeAllColors(loadedVehicle, vehicle);
        Vehicle.SetUpBodyParts(loadedVehicle, vehicle);

        // Started without waiting, so the car is added to Vehicles before its tuning is applied
        // one frame or more later.
        StartCoroutine(loadedVehicle.GetComponent<VehiclePerformance>().SetUpPerformance(vehicle));

        // Steering rate rises linearly with sensitivity; for example, Sensitivity 0.5 gives 0.01 +
        // 0.025 = 0.035.
        loadedVehicle.GetComponentInChildren<SteeringControl>().steerRate = 0.01f + 0.05f * GameProperties.Sensitivity;

        if (online)
        {
            // Only the online player's car starts sending; local races pass false.
            loadedVehicle.GetComponent<MultyplayerControler>().StartSending();
        }

        Vehicles.Add(loadedVehicle);
    }

    /// <summary>
    /// The ghost also loads into slot 0, after the player car has been stored; it is not added to
    /// Vehicles, so LapCounter never sees it.
    /// </summary>
    private IEnumerator LoadGhostVehicle(VehicleSerializableData vehicle, int position)
    {
        yield return StartCoroutine(Vehicle.LoadCarForGhost(
            vehicle.Model,
            raceData.GetStartingPosition(position).position,
            raceData.GetStartingPosition(position).eulerAngles, 
            0));

        GameObject loadedVehicle = Vehicle.VehicleLoad[0];

        loadedVehicle.name = "Ghost";

        Vehicle.ChangeAllColors(loadedVehicle, vehicle);
        Vehicle.SetUpBodyParts(loadedVehicle, vehicle);
    }


    /// <summary>
    /// Called when the race ends. It turns off the cameras and controls, then activates the track's
    /// finish camera if one exists.
    /// </summary>
    public static void FinishedRace()
    {
        GameControls.Script.TurnOffCameraAndControls();

        if (raceData.FinishCamera != null)
        {
            raceData.FinishCamera.gameObject.SetActive(true);
        }
    }
}
