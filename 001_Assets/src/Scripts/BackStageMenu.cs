/*
 * Drives the pre-race lobby screen shared by the race types in RaceSetupData. On Start it builds a
 * default single race if none exists, draws the driver list and resets the countdown. Pressing
 * start toggles a countdown that Update decrements each frame and that loads the track scene on
 * reaching zero. Career and multiplayer starts cost fuel, and cancelling refunds it. Every frame
 * UpdateGUI redraws the labels from RaceSetUp.CurrentRace and PlayerData. The settings handlers
 * write straight into RaceSetUp.CurrentRace, so later screens see the changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class BackStageMenu : Menu
{
    [Header("Parameters")]
    public float CountdownToStart;

    [Header("GUI")]
    public GameObject PlayersCount;
    public GameObject CountdownDisplay;
    public GameObject TrackName;
    public GameObject VehicleName;
    public GameObject StartText;
    public GameObject PlayerVehicle;
    public GameObject PlayerItem;
    public GameObject PlayersList;
    public GameObject RightPanel;
    public GameObject SettingsPanel;
    public GameObject DifficultyToggleGroup;
    public GameObject NumberOfLapsToggleGroup;
    public GameObject PenaltiesToggleGroup;
    public GameObject NumberOfPlayersToggleGroup;
 
    /// <summary>
    /// True while a start has been requested and the countdown is running; each StartRace_Click
    /// flips it.
    /// </summary>
    private bool startClicked;
    // Use this for initialization
    void Start()
    {
        LinkGameObjects();

        // Forced to 5 here so re-entering the lobby always starts from a full countdown.
        CountdownToStart = 5f;

        if (RaceSetUp.CurrentRace == null)
        {
            // Default race when arriving with none set up: first unlocked track, 3 laps, penalties
            // on, the player as the only listed driver, and as many opponents as the drivers in
            // the race's region and division.
            RaceSetUp.CurrentRace = new RaceSetupData();
            var firstTrack = PlayerData.GetUnlockedTracks().FirstOrDefault();
            RaceSetUp.CurrentRace.Track = firstTrack;
            RaceSetUp.CurrentRace.NumberOfLaps = 3;
            RaceSetUp.CurrentRace.NumberOfOpponents = TrackData.Script.Regions[RaceSetUp.CurrentRace.Region].Divisions[RaceSetUp.CurrentRace.Division].Drivers.Length;
            RaceSetUp.CurrentRace.Penalties = true;
            RaceSetUp.CurrentRace.Subtype = RaceSetupData.RaceSubtype.DEFAULT;
            RaceSetUp.CurrentRace.Drivers.Add(PlayerData.GetRacerStatisticData());
            RaceSetUp.CurrentRace.Type = RaceSetupData.RaceType.SINGLE;
        }
        if (RaceSetUp.CurrentRace.Type == RaceSetupData.RaceType.SINGLE)
        {
            // Single races reshuffle the grid each time the lobby opens.
            RaceSetUp.CurrentRace.RandomiseDriversPosition();
        }

        DrawList(PlayersList, PlayerItem, RaceSetUp.CurrentRace.Drivers);

        startClicked = false;

        base.UpdateGUI();
    }

    // Update is called once per frame
    void Update()
    {

        if (startClicked)
        {
            // Counts down by frame time; for example, at 60 fps about 300 frames pass before the
            // value drops to zero or below.
            if (CountdownToStart > 0f)
            {
                CountdownToStart -= Time.deltaTime;
            }
            else
            {
                // Once the countdown has run out, the scene for the chosen track is loaded by the
                // name TrackData gives.
                LoadLevel(TrackData.Script.GetSceneName(RaceSetUp.CurrentRace.Track));
            }
        }
        UpdateGUI();
    }

    public override void UpdateGUI()
    {
        base.UpdateGUI();
        // The button reads CANCEL only while the countdown is actually running; after it runs out
        // it shows START again.
        if (startClicked && CountdownToStart > 0f)
        {
            StartText.GetComponent<Text>().text = "CANCEL";
        }
        else
        {
            StartText.GetComponent<Text>().text = "START";
        }
        // The cast truncates: 4.7 seconds shows "IN 4...", and the last second shows "IN 0...".
        CountdownDisplay.GetComponent<Text>().text = "IN " + ((int)CountdownToStart).ToString() + "...";

        // Career races use the track's career name; every other type uses its single-race name.
        switch (RaceSetUp.CurrentRace.Type)
        {
            case RaceSetupData.RaceType.CAREER:
                TrackName.GetComponent<Text>().text = TrackData.Script.GetRaceTrackData(RaceSetUp.CurrentRace.Track).CareerRaceName.ToUpper();
                break;
            case RaceSetupData.RaceType.SINGLE:
                TrackName.GetComponent<Text>().text = TrackData.Script.GetRaceTrackData(RaceSetUp.CurrentRace.Track).SingleRaceName.ToUpper();
                break;
            case RaceSetupData.RaceType.FASTLAP:
                TrackName.GetComponent<Text>().text = TrackData.Script.GetRaceTrackData(RaceSetUp.CurrentRace.Track).SingleRaceName.ToUpper();
                break;
            default:
                TrackName.GetComponent<Text>().text = TrackData.Script.GetRaceTrackData(RaceSetUp.CurrentRace.Track).SingleRaceName.ToUpper();
                break;
        }
        VehicleName.GetComponent<Text>().text = Vehicle.GetBrandName(PlayerData.SelectedVehicle.Model) + " " + Vehicle.GetModelName(PlayerData.SelectedVehicle.Model);
        // The sprite is only reassigned when the names differ, which avoids setting it again every
        // frame.
        if (PlayerVehicle.GetComponent<Image>().sprite.name != PlayerData.SelectedVehicleImage.name)
        {
            PlayerVehicle.GetComponent<Image>().sprite = PlayerData.SelectedVehicleImage;
        }

        // Both numbers in the text are the current driver count.
        PlayersCount.GetComponent<Text>().text = string.Format("Players: {0}/{0}", RaceSetUp.CurrentRace.Drivers.Count);
    }

    /// <summary>
    /// Removing from the list inside foreach invalidates the enumerator, so after one removal it
    /// breaks and restarts the scan through recursion until no non-player driver is left.
    /// </summary>
    private void RemoveAllOponents()
    {
        foreach (RaceSetupData.RacerData racer in RaceSetUp.CurrentRace.Drivers)
        {
            if (!racer.Player)
            {
                RaceSetUp.CurrentRace.Drivers.Remove(racer);
                RemoveAllOponents();
                break;
            }
        }
    }
    public override void BackClicked()
    {
        base.BackClicked();

        // Coming back from the garage or track picker returns to SoloMenu instead of reopening the
        // picker.
        switch (PreviousLevelName)
        {
            case "GarageMenu":
                LoadLevel("SoloMenu");
                break;
            case "RaceTrackMenu":
                LoadLevel("SoloMenu");
                break;
            default:
                if (PreviousLevelName != null)
                {
                    // A previous level without "Menu" in its name, such as a race scene, also
                    // leads to SoloMenu; menus go back normally.
                    if (!PreviousLevelName.Contains("Menu"))
                    {
                        LoadLevel("SoloMenu");
                    }
                    else
                    {
                        LoadPreviousLevel();
                    }
                }
                else
                {
                    LoadPreviousLevel();
                }
                break;

        }
    }

    public void StartRace_Click()
    {
        var proceed = true;
        // Career and multiplayer charge fuel on the first click; the other types start for free.
        switch (RaceSetUp.CurrentRace.Type)
        {
            case RaceSetupData.RaceType.CAREER:
            case RaceSetupData.RaceType.MULTYPLAYER:
                if (startClicked)
                    PlayerData.Fuel++; // the cancel gives back the fuel its start took
                else
                    proceed = PlayerData.SpendFuel();
                break;
            case RaceSetupData.RaceType.INTRO:
            case RaceSetupData.RaceType.FASTLAP:
            case RaceSetupData.RaceType.SINGLE:
                break;
        }
        // If SpendFuel returns false, the countdown is not toggled and the player is offered the
        // marketplace instead.
        if (proceed)
        {
            startClicked = !startClicked;
            if (!startClicked)
            {
                // Cancelling restores the full 5 seconds, so a second start counts down from the
                // beginning.
                if (CountdownToStart < 5f)
                {
                    CountdownToStart = 5f;
                }
            }
        }
        else
        {
            DialogBox.ShowTwoButtonDialog("Notification", "You don`t have enough fuel to start race. Refill now?", () =>
            {
                LoadLevel("MarketPlaceMenu");
            }, null, "YES", "NO");
        }
    }

    public void ChangeVehicle_Click()
    {
        // Career mode fixes the vehicle; all other types open the garage.
        switch (RaceSetUp.CurrentRace.Type)
        {
            case RaceSetupData.RaceType.INTRO:
            case RaceSetupData.RaceType.FASTLAP:
            case RaceSetupData.RaceType.SINGLE:
            case RaceSetupData.RaceType.MULTYPLAYER:
                LoadLevel("GarageMenu");
                break;
            case RaceSetupData.RaceType.CAREER:
                DialogBox.ShowOneButtonDialog("Notification", "You can`t change vehicle in career mode.", null, "OK");
                break;
        }
    }

    public void ChangeRaceTrack_Clik()
    {
        // Career mode fixes the track; the other types open the track picker.
        switch (RaceSetUp.CurrentRace.Type)
        {
            case RaceSetupData.RaceType.INTRO:
            case RaceSetupData.RaceType.FASTLAP:
            case RaceSetupData.RaceType.SINGLE:
            case RaceSetupData.RaceType.MULTYPLAYER:
                LoadLevel("RaceTrackMenu");
                break;
            case RaceSetupData.RaceType.CAREER:
                DialogBox.ShowOneButtonDialog("Notification", "You can`t change race track in career mode.", null, "OK");
                break;
        }
    }

    public void ShowHideSettings()
    {
        // Only single races open the panel; intro, career and fast-lap show a notice, and
        // multiplayer does nothing here.
        switch (RaceSetUp.CurrentRace.Type)
        {
            case RaceSetupData.RaceType.INTRO:
            case RaceSetupData.RaceType.CAREER:
            case RaceSetupData.RaceType.FASTLAP:
                DialogBox.ShowOneButtonDialog("Notification", "You can`t change settings for " + RaceSetUp.CurrentRace.Type.ToString().ToLower() + " mode", null, "OK");
                break;
            case RaceSetupData.RaceType.SINGLE:
                SettingsPanel.SetActive(!SettingsPanel.activeSelf);
                // The right panel is shown whenever settings are hidden, and hidden whenever they
                // are shown.
                RightPanel.SetActive(!SettingsPanel.activeSelf);
                if (SettingsPanel.activeSelf == true)
                {
                    foreach (Toggle levelToggle in DifficultyToggleGroup.GetComponentsInChildren<Toggle>())
                    {
                        // Toggles are matched by object name; a difficulty toggle must be named
                        // exactly as the enum value.
                        if (levelToggle.gameObject.name == RaceSetUp.CurrentRace.Difficulty.ToString())
                        {
                            levelToggle.isOn = true;
                        }
                        else
                        {
                            levelToggle.isOn = false;
                        }
                    }
                    foreach (Toggle numberOfLapsToggle in NumberOfLapsToggleGroup.GetComponentsInChildren<Toggle>())
                    {
                        // For example, a toggle named "3" is switched on when NumberOfLaps is 3.
                        if (numberOfLapsToggle.gameObject.name == RaceSetUp.CurrentRace.NumberOfLaps.ToString())
                        {
                            numberOfLapsToggle.isOn = true;
                        }
                        else
                        {
                            numberOfLapsToggle.isOn = false;
                        }
                    }
                    // The penalties group must contain children named "On" and "Off"; their states
                    // are kept opposite.
                    PenaltiesToggleGroup.transform.FindChild("On").GetComponent<Toggle>().isOn = RaceSetUp.CurrentRace.Penalties;
                    PenaltiesToggleGroup.transform.FindChild("Off").GetComponent<Toggle>().isOn = !RaceSetUp.CurrentRace.Penalties;
                    var maxPlayersNumber = TrackData.Script.Regions[RaceSetUp.CurrentRace.Region].Divisions[RaceSetUp.CurrentRace.Division].Drivers.Length;
                    foreach (Toggle numberOfPlayersToggle in NumberOfPlayersToggleGroup.GetComponentsInChildren<Toggle>())
                    {
                        // Player-count toggle names must parse as integers or int.Parse throws. A
                        // toggle above the division's driver count is hidden, and nothing here
                        // shows it again.
                        if (int.Parse(numberOfPlayersToggle.gameObject.name) <= maxPlayersNumber)
                        {
                            if (numberOfPlayersToggle.gameObject.name == RaceSetUp.CurrentRace.NumberOfOpponents.ToString())
                            {
                                numberOfPlayersToggle.isOn = true;
                            }
                            else
                            {
                                numberOfPlayersToggle.isOn = false;
                            }
                        }
                        else
                        {
                            numberOfPlayersToggle.gameObject.SetActive(false);
                        }

                    }
                }
                if (RightPanel.activeSelf == true)
                {
                    // Redrawn on return because the opponent count, and with it the shuffled grid,
                    // may have changed in settings.
                    DrawList(PlayersList, PlayerItem, RaceSetUp.CurrentRace.Drivers);
                }
                break;
        }
    }

    public void ChangeDifficulty(int difficulty)
    {
        // The int is cast to the enum without a range check, so the value comes from the toggle's
        // configured argument.
        RaceSetUp.CurrentRace.Difficulty = (RaceSetupData.RaceDifficulty)difficulty;
    }

    public void ChangeNumberOfLaps(int numberOfLaps)
    {
        RaceSetUp.CurrentRace.NumberOfLaps = numberOfLaps;
    }

    public void SetPenaltiesOnOff(bool state)
    {
        RaceSetUp.CurrentRace.Penalties = state;
    }

    public void ChangeNumberOfPlayers(int numberOfPlayers)
    {
        // Same limit as the toggles: the number of drivers in the current region and division.
        var maxPlayersNumber = TrackData.Script.Regions[RaceSetUp.CurrentRace.Region].Divisions[RaceSetUp.CurrentRace.Division].Drivers.Length;
        // For example, with a limit of 6, a request for 8 keeps the old value and shows "You can
        // set 6 players max for this race."
        if (numberOfPlayers <= maxPlayersNumber)
        {
            RaceSetUp.CurrentRace.NumberOfOpponents = numberOfPlayers;
            if (RaceSetUp.CurrentRace.Type == RaceSetupData.RaceType.SINGLE)
            {
                RaceSetUp.CurrentRace.RandomiseDriversPosition();
            }
        }
        else
        {
            DialogBox.ShowOneButtonDialog("Notification", "You can set " + maxPlayersNumber.ToString() + " players max for this race.", null, "OK");
        }
    }
}
