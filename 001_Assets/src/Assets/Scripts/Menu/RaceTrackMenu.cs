/*
 * Lets the player browse regions, then the races of one region, inspect the chosen race's track
 * details and lock state, unlock it with trophies, and confirm it. ShowRegions and ShowRaces
 * rebuild the same ListContent list from template objects, and each button's delegate captures its
 * own region or race. SelectRace_Click stores selectedRace, which ShowSelectedRace,
 * UnlockRaceTrack and ChooseSelectedRaceAndGoBack_Click all read. The static Multiplayer flag
 * decides what confirming does: it either adds the track to Session.Tracks and opens online
 * matching, or writes it into RaceSetUp.CurrentRace and opens the backstage menu.
 */
using UnityEngine.UI;
using Networking;
using UnityEngine;
using System;
using UnityEngine.Events;

public class RaceTrackMenu : Menu
{
    [Header("UI")]
    public Image TrackImage;
    public Sprite DefaultTrackImageSprite;
    public GameObject RightPanel;
    public GameObject LockedPanel;
    public GameObject UnlockedPanel;
    public GameObject LockPanel;
    public GameObject TrackFlag;
    public GameObject TrackLocation;
    public GameObject TrackLenght;
    public GameObject TrackRecord;
    public GameObject TrackTopSpeed;
    
    [Header("Template")]
    public GameObject RegionItem;
    public GameObject DivisionItem;
    public GameObject RaceItem;
    public RectTransform ListContent;

    /// <summary>
    /// Stays null until a race button is clicked. While it is null, ShowSelectedRace shows the
    /// default image and labels with no values.
    /// </summary>
    private TrackData.RaceData selectedRace;
    /// <summary>
    /// Static, so the value survives scene loads. It is reset to false once used, so a later
    /// single-player visit does not take the multiplayer branch.
    /// </summary>
    public static bool Multiplayer;
    /// <summary>
    /// Cost in trophies, charged through CupsTransaction and shown on the unlock button. With 20,
    /// the button reads "20".
    /// </summary>
    private int UnlockPrice=20;


    public void ChooseSelectedRaceAndGoBack_Click()
    {
        if(RaceTrackMenu.Multiplayer==true)
        {
            // The track enum is stored in the session list as its integer value.
            Session.Tracks.Add((int)selectedRace.Track);
            RaceTrackMenu.Multiplayer=false;
            LoadLevel("OnlineMatchingMenu");
        }else{
            // When no race setup exists yet, a single race is created with the player's racer data
            // as its only driver, so that Track can be assigned on the next line.
            if(RaceSetUp.CurrentRace == null)
            {
                RaceSetUp.CurrentRace = new RaceSetupData();
                RaceSetUp.CurrentRace.Type = RaceSetupData.RaceType.SINGLE;
                RaceSetUp.CurrentRace.Drivers.Add(PlayerData.GetRacerStatisticData());
            }
            RaceSetUp.CurrentRace.Track = selectedRace.Track;
            LoadLevel("BackStageMenu");
        }
    }
    
    /// <summary>
    /// Order matters: the base links its objects first, both lock panels start hidden, and the
    /// region list is built. ShowSelectedRace then runs with selectedRace still null, which fills
    /// the placeholder labels before the right panel is shown.
    /// </summary>
    private void Start()
    {
        LinkGameObjects();

        UnlockedPanel.SetActive(false);
        LockedPanel.SetActive(false);

        ShowRegions();
        ShowSelectedRace();
        RightPanel.SetActive(true);
        UpdateGUI();
    }

    /// <summary>
    /// UpdateGUI, inherited from Menu, runs every frame as well as once at the end of Start.
    /// </summary>
    private void Update()
    {
        UpdateGUI();
    }

    public override void BackClicked()
    {
        base.BackClicked();

        LoadPreviousLevel();
    }

    private void ShowRegions()
    {
        HelperFunctions.DestroyAllChildren(ListContent);

        // Only the first three entries of Regions are listed, so the array must hold at least
        // three.
        for(int regionIndex = 0; regionIndex < 3; regionIndex++)
        {
            // A fresh local on each iteration gives each button's delegate its own region.
            // Capturing regionIndex instead would share one variable across all three buttons.
            TrackData.RegionData region = TrackData.Script.Regions[regionIndex];
            GameObject regionGameObject = Instantiate(RegionItem);
            regionGameObject.transform.SetParent(ListContent);
            // SetParent keeps the world transform by default, which can leave an odd local scale
            // under the list. The scale is reset to 1.
            regionGameObject.transform.localScale = Vector3.one;
            regionGameObject.transform.FindChild("Text").GetComponent<Text>().text = region.Name;
            regionGameObject.transform.FindChild("Image").GetComponent<Image>().sprite = region.Flag;
            regionGameObject.GetComponent<Button>().onClick.AddListener(delegate() {
                SelectRegion_Click(region);
            });
            regionGameObject.SetActive(true);
        }

        PlayMenuSound();
    }

    private void SelectRegion_Click(TrackData.RegionData region)
    {
        PlayMenuSound();

        ShowRaces(region.GetAllRaces());
    }

    private void ShowRaces(TrackData.RaceData[] races)
    {
        HelperFunctions.DestroyAllChildren(ListContent);

        // A "Back" entry is always placed first and returns to the region list. It reuses the race
        // template, so its Image child keeps the template's sprite.
        GameObject back = Instantiate(RaceItem);
        back.transform.SetParent(ListContent);
        back.transform.localScale = Vector3.one;
        back.transform.FindChild("Name").GetComponent<Text>().text = "Back";
        back.GetComponent<Button>().onClick.AddListener(delegate() {
            ShowRegions();
        });
        back.SetActive(true);

        // Sorts the given array in place by Name using an ordinal, case-insensitive comparison, so
        // "alpha" comes before "Beta". The buttons, however, show SingleRaceName.
        Array.Sort(races, delegate(TrackData.RaceData r1, TrackData.RaceData r2)
        {
            return StringComparer.OrdinalIgnoreCase.Compare(r1.Name, r2.Name);
        });

        for(int i = 0; i < races.Length; i++)
        {
            // A per-iteration local, so each button selects its own race.
            TrackData.RaceData race = races[i];
            GameObject raceGameObject = Instantiate(RaceItem);
            raceGameObject.transform.SetParent(ListContent);           
            raceGameObject.transform.localScale = Vector3.one;
            raceGameObject.transform.FindChild("Image").GetComponent<Image>().sprite = race.Flag;
            raceGameObject.transform.FindChild("Name").GetComponent<Text>().text = race.SingleRaceName;
            raceGameObject.GetComponent<Button>().onClick.AddListener(delegate() {
                SelectRace_Click(race);
            });
            raceGameObject.SetActive(true);
        }
    }   

    public void UnlockRaceTrack()
    {
        // On a successful trophy charge, the track is unlocked and the right panel is redrawn,
        // which swaps the locked panel for the unlocked one. Otherwise a notice is shown and
        // nothing changes.
        if(PlayerData.CupsTransaction((ulong)UnlockPrice,false))
        {
            PlayerData.UnlockTrack(selectedRace.Track);
            ShowSelectedRace();
        }else{
            DialogBox.ShowOneButtonDialog("Notification", "You don`t have enough trophies to unlock this track!", null, "OK");
        }
    }

    private void SelectRace_Click(TrackData.RaceData race)
    {
        PlayMenuSound();

        this.selectedRace = race;
        ShowSelectedRace();
    }

    private void ShowSelectedRace()
    {
        RightPanel.transform.FindChild("Text").gameObject.SetActive(false);

        if(selectedRace == null)
        {
            TrackImage.sprite = DefaultTrackImageSprite;
            TrackLocation.GetComponent<Text>().text = "Location: ";
            TrackLenght.GetComponent<Text>().text = "Length: ";
            TrackRecord.GetComponent<Text>().text = "Lap record: ";
            TrackTopSpeed.GetComponent<Text>().text = "Top speed: ";
            LockedPanel.SetActive(false);
            LockedPanel.SetActive(false);
            UnlockedPanel.SetActive(false);
        }else{

            // Location, length, lap record and top speed come from the track lookup. The image and
            // flag come from the race entry itself.
            var selectedTrackData = TrackData.Script.GetRaceTrackData(selectedRace.Track);
            TrackImage.sprite = selectedRace.TrackImage;
            TrackFlag.GetComponent<Image>().sprite = selectedRace.Flag;
            TrackLocation.GetComponent<Text>().text = "Location: " + selectedTrackData.TrackLocation;
            TrackLenght.GetComponent<Text>().text = "Length: " + selectedTrackData.TrackLenght;
            TrackRecord.GetComponent<Text>().text = "Lap record: " + selectedTrackData.TrackLapRecord;
            TrackTopSpeed.GetComponent<Text>().text = "Top speed: " + selectedTrackData.TrackTopSpeed;
            // One unlock check drives three panels: UnlockedPanel shows for unlocked tracks, while
            // LockedPanel and LockPanel show for locked ones.
            UnlockedPanel.SetActive(PlayerData.IsTrackUnlocked(selectedTrackData.Track));
            LockedPanel.SetActive(!PlayerData.IsTrackUnlocked(selectedTrackData.Track));

            LockPanel.SetActive(!PlayerData.IsTrackUnlocked(selectedTrackData.Track));
            LockedPanel.transform.FindChild("ButtonUnlock").transform.FindChild("UnlockValue").GetComponent<Text>().text = (UnlockPrice).ToString();
        }


    }
}
