/*
 * Keeps the race's static clock and flags, and runs two timed sequences as coroutines on the
 * instance that Awake stores in Script, so Awake must run first. StartRace shows the lights from 5
 * down to 0, one second apart. It then sets StartedRace, from which Update adds up RaceTime, and
 * starts the lap counter and each AIVehicle found. RaceTimeOut waits MULTIPLAYER_TIME_OUT seconds
 * and then calls LapCounter.LastVehicleFinish once per entry in RaceSetUp.Vehicles. NewRace clears
 * all of this.
 */
using UnityEngine;
using System.Collections;

public class GamePlay : MonoBehaviour
{
    // Seconds the last cars of an online race have after the first car finished.
    public const float MULTIPLAYER_TIME_OUT = 30f;

    public static GamePlay Script;

    public static float RaceTime { get; private set; }
    public static bool StartedRace { get; private set; }
    public static bool FinishedRace { get; private set; }
    public static float FPS { get; private set; }

    private static bool starting;
    private static bool timingOut;

    private void Awake()
    {
        Script = this;
    }

    public static void NewRace()
    {
        RaceTime = 0f;
        StartedRace = false;
        FinishedRace = false;
        starting = false;
        timingOut = false;
    }

    public static void StartRace()
    {
        // A second call during or after the countdown is ignored until NewRace clears starting.
        if (starting)
        {
            return;
        }
        starting = true;
        Script.StartCoroutine(Script.RunLights());
    }

    private IEnumerator RunLights()
    {
        for (int step = 5; step > 0; step--)
        {
            RaceHUD.Script.SetSemaphore(step);
            yield return new WaitForSeconds(1f);
        }
        RaceHUD.Script.SetSemaphore(0);

        StartedRace = true;
        LapCounter.RaceStarted();
        foreach (AIVehicle ai in FindObjectsOfType<AIVehicle>())
        {
            ai.StartRace();
        }
    }

    public void EndRace()
    {
        FinishedRace = true;
    }

    public static void RaceTimeOut()
    {
        if (timingOut)
        {
            return;
        }
        timingOut = true;
        Script.StartCoroutine(Script.FinishLastVehicles());
    }

    private IEnumerator FinishLastVehicles()
    {
        yield return new WaitForSeconds(MULTIPLAYER_TIME_OUT);

        for (int i = 0; i < RaceSetUp.Vehicles.Count; i++)
        {
            LapCounter.LastVehicleFinish();
        }
    }

    private void Update()
    {
        if (StartedRace)
        {
            RaceTime += Time.deltaTime;
        }
        // A zero delta, as when time is paused, would divide by zero, so FPS keeps its last value.
        if (Time.deltaTime > 0f)
        {
            FPS = 1f / Time.deltaTime;
        }
    }
}
