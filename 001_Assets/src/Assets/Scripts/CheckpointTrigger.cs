/*
 * Tracks race progress for a vehicle once the race setup has finished. Start waits for
 * RaceSetUp.IsSetUp before reading the race type. For the object named "Player", it checks every
 * second for wrong-way driving, records ghost snapshots in fast-lap races, updates the sector
 * label and adds penalty time for surface collisions. For every vehicle, checkpoint triggers are
 * reported to LapCounter, and an attached AIVehicle is given its next checkpoint. The checkpoint
 * target and the cached lap number are shared between the trigger handler, the direction check and
 * the ghost replay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CheckpointTrigger : MonoBehaviour
{
    private int currentLap;
    private float interval;
    private float previousAngle;

    public static float PENALTY_TIME = 0.1f;
    public float RotationTreshold;
    public float PenaltyTime;
    public AIVehicle ai;
    private VehicleGhostData GhostData;
    private GameObject RaceCanvas;
    public GameObject GhostVehicle;
    public bool IsGhostMode;
    private Vector3 target;

    private IEnumerator Start()
    {
        while (!RaceSetUp.IsSetUp)
            yield return null;

        previousAngle = 0;
        // Resetting here clears penalties collected before the race is set up.
        PenaltyTime = 0;

        ai = GetComponent<AIVehicle>();

        if (gameObject.name == "Player")
        {
            currentLap = LapCounter.GetCurrentLap(gameObject);
            target = LapCounter.GetStartingCheckpoint();
            StartCoroutine(CheckDrivingDirection());
        }

        if (RaceSetUp.CurrentRace.Type == RaceSetupData.RaceType.FASTLAP)
        {
            GhostData = new VehicleGhostData();
            interval = GhostData.UpdateRate;
        }
    }

    private IEnumerator CheckDrivingDirection()
    {
        // Atan2 of the x and z offsets gives the bearing from the car to the target in degrees.
        // Adding 180 turns it to point from the target back toward the car. For a target straight
        // ahead on +z, this gives 180.
        float angle = (float)((180.0 / Math.PI) * Math.Atan2(target.x - transform.position.x, target.z - transform.position.z) + 180.0);
        // The flag is true when the car's yaw is within 45 degrees of that reversed bearing. For
        // example, a yaw of 170 against 180 gives true, and a yaw of 0 gives false.
        RaceHUD.Script.WrongWayMessage(Math.Abs(Mathf.DeltaAngle(angle, transform.eulerAngles.y)) < 45f);

        yield return new WaitForSeconds(1f);

        StartCoroutine(CheckDrivingDirection());
    }

    private void Update()
    {
    }

    private void FixedUpdate()
    {
        if (gameObject.name == "Player")
        {
            if (RaceSetUp.CurrentRace.Type == RaceSetupData.RaceType.FASTLAP)
            {
                if (GhostVehicle == null)
                {
                    GhostVehicle = GameObject.Find("Ghost");
                }

                if (GamePlay.StartedRace)
                {
                    // Because UpdateRate equals fixedDeltaTime, the countdown reaches 0 in one
                    // step and a snapshot is taken on the next step. Sampling therefore happens
                    // every second fixed step.
                    if (interval > 0)
                    {
                        interval -= Time.fixedDeltaTime;
                    }
                    else
                    {
                        GhostData.SaveTransform(gameObject);
                        // Replay starts from lap 2, dequeuing one snapshot for each one saved. The
                        // queue length then stays fixed, so the ghost lags by the number of
                        // samples recorded during lap 1.
                        if (currentLap > 1)
                        {
                            GhostData.LoadTransform(GhostVehicle);
                        }
                        interval = GhostData.UpdateRate;
                    }
                }
            }

            // The canvas is looked up here because OnTriggerEnter dereferences it for the player.
            if (RaceCanvas == null)
            {
                RaceCanvas = GameObject.Find("RaceCanvas");
            }

            // The cached lap is refreshed so the ghost replay sees lap changes reported by
            // LapCounter.
            if (currentLap != LapCounter.GetCurrentLap(gameObject))
            {
                currentLap = LapCounter.GetCurrentLap(gameObject);
            }
        }
    }

    // check if checkpoint reached
    private void OnTriggerEnter(Collider other)
    {
        if (other.tag.Contains("Checkpoint"))
        {
            LapCounter.CheckpointReached(gameObject, other.gameObject);
            if (gameObject.name == "Player")
            {
                target = LapCounter.GetNextCheckpoint(other.gameObject);
                // The sector label is the tag with "Checkpoint " removed and uppercased. For
                // example, a tag of "Checkpoint b" displays "B".
                RaceCanvas.GetComponent<RaceHUD>().CurrentSector.text = other.tag.Replace("Checkpoint ", string.Empty).ToUpper();
            }
            if (ai != null)
            {
                ai.SetTarget(LapCounter.GetNextCheckpoint(other.gameObject));
            }
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (gameObject.name == "Player")
        {
            // Each new contact with these surfaces adds PENALTY_TIME (0.1 s). Intro races never
            // add it. Multiplayer races read the setting from Session instead of from the race
            // setup.
            if (collision.gameObject.tag == "Concrete" || collision.gameObject.tag == "Grass" || collision.gameObject.tag == "Sand")
            {
                switch (RaceSetUp.CurrentRace.Type)
                {
                    case RaceSetupData.RaceType.INTRO:
                        break;
                    case RaceSetupData.RaceType.CAREER:
                    case RaceSetupData.RaceType.FASTLAP:
                    case RaceSetupData.RaceType.SINGLE:
                        if (RaceSetUp.CurrentRace.Penalties)
                        {
                            PenaltyTime += PENALTY_TIME;
                        }
                        break;
                    case RaceSetupData.RaceType.MULTYPLAYER:
                        if (Session.Penalties)
                        {
                            PenaltyTime += PENALTY_TIME;
                        }
                        break;
                }
            }
        }
    }
}
