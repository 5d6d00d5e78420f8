/*
 * Three buttons pick a solo mode. Each fills the shared RaceSetUp.CurrentRace and then loads the
 * next scene. Start makes sure CurrentRace exists, with defaults of the Houston test track, three
 * laps, easy difficulty, penalties, the player as the only driver and the single type. It also
 * locks simple race and fast lap until a career has started. The mode handlers change CurrentRace
 * only when it is not null.
 */
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Networking;
using UnityEngine;
using System;
using System.Linq;
using UnityEngine.Events;

public class SoloModeMenu : Menu
{

    public Button ButtonCareer;
    public Button ButtonSimpleRace;
    public Button ButtonFastLap;
    public void CareerMode_Click()
    {
        if (RaceSetUp.CurrentRace != null)
        {
            // Only the type changes here; track, laps and the other fields keep their previous
            // values.
            RaceSetUp.CurrentRace.Type = RaceSetupData.RaceType.CAREER;
        }

        LoadLevel("CareerMenu");

    }

    public void SimpleRaceMode_Click()
    {
        if (RaceSetUp.CurrentRace != null)
        {

            System.Random r = new System.Random ( );
            int All = PlayerData.GetUnlockedTracks().Count;
            // Next(0, All) returns an index from 0 to All-1; with 4 unlocked tracks it is 0 to 3.
            // At least one unlocked track is needed for the lookup below.
            int Selected = r.Next( 0, All);
            RaceSetUp.CurrentRace.Type = RaceSetupData.RaceType.SINGLE;
            RaceSetUp.CurrentRace.Difficulty = RaceSetupData.RaceDifficulty.Easy;
            RaceSetUp.CurrentRace.Track = PlayerData.GetUnlockedTracks()[Selected];
            RaceSetUp.CurrentRace.NumberOfLaps = 3;
            // Simple race: three laps against sixteen opponents, on easy, with penalties.
            RaceSetUp.CurrentRace.NumberOfOpponents = 16;
            RaceSetUp.CurrentRace.Penalties = true;
            RaceSetUp.CurrentRace.Subtype = RaceSetupData.RaceSubtype.DEFAULT;
        }

        LoadLevel("BackStageMenu");

    }

    public void FastLapMode_Click()
    {
        if (RaceSetUp.CurrentRace != null)
        {
            RaceSetUp.CurrentRace.Type = RaceSetupData.RaceType.FASTLAP;
            RaceSetUp.CurrentRace.Difficulty = RaceSetupData.RaceDifficulty.Easy;
            // Uses the first unlocked track, or the enum's default value when the list is empty.
            RaceSetUp.CurrentRace.Track = PlayerData.GetUnlockedTracks().FirstOrDefault();
            RaceSetUp.CurrentRace.NumberOfLaps = 4;
            // Fast lap runs alone, with four laps and no opponents.
            RaceSetUp.CurrentRace.NumberOfOpponents = 0;
            RaceSetUp.CurrentRace.Penalties = true;
            RaceSetUp.CurrentRace.Subtype = RaceSetupData.RaceSubtype.DEFAULT;

        }

        LoadLevel("BackStageMenu");

    }
    


    // Use this for initialization
    void Start()
    {
        LinkGameObjects();

        MusicPlayer.SetActive(true);

        if (RaceSetUp.CurrentRace == null)
        {
            RaceSetUp.CurrentRace = new RaceSetupData();
            RaceSetUp.CurrentRace.Track = RaceTrack.HOUSTON_TEST_TRACK;
            RaceSetUp.CurrentRace.NumberOfLaps = 3;
            RaceSetUp.CurrentRace.Difficulty = RaceSetupData.RaceDifficulty.Easy;
            RaceSetUp.CurrentRace.Penalties = true;
            RaceSetUp.CurrentRace.Drivers.Add(PlayerData.GetRacerStatisticData());
            RaceSetUp.CurrentRace.Type = RaceSetupData.RaceType.SINGLE;
        }
              
        
        // Each button's interactable state follows IsCareerStarted, and its Lock child shows the
        // opposite.
        ButtonSimpleRace.interactable = PlayerData.IsCareerStarted;
        ButtonSimpleRace.transform.FindChild("Lock").gameObject.SetActive(!PlayerData.IsCareerStarted);

        ButtonFastLap.interactable = PlayerData.IsCareerStarted;
        ButtonFastLap.transform.FindChild("Lock").gameObject.SetActive(!PlayerData.IsCareerStarted);

        UpdateGUI();

    }

    // Update is called once per frame
    void Update()
    {
        UpdateGUI();
    }

    public override void BackClicked()
    {
        base.BackClicked();

        LoadLevel("HomeMenu");
    }
}
