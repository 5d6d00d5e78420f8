/*
 * Runs the career menu as a set of five panels: a two-step driving licence form, a team-name form,
 * the region and division picker, and the main standings view. Start fills the nationality list,
 * builds the intro race if it is still pending, and calls CheckNextStep, which reads PlayerData
 * progress to choose the panel. Each click handler stores its input in PlayerData and then, where
 * progress moved, calls CheckNextStep again. ShowPanel is the only place that switches panels and
 * records currentPanel, which BackClicked and ShowRegionsPanel_Click read. FixedUpdate keeps the
 * form text upper case and rewrites the credit price labels.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class CareerMenu : Menu
{
	[Header("DriverLicence")]
	public GameObject LicencePanel1;
	public GameObject LicencePanel2;
	public InputField FirstName;
	public InputField LastName;
	public Dropdown Nationality;
	public InputField Number;

	[Header("MainPanel")]
	public GameObject MainPanel;
	public GameObject DriversList;
	public GameObject DriverItem;

	[Header("Regions")]
	public GameObject RegionsPanel;
    public GameObject AmericaDivision1Text;
    public GameObject AmericaDivision2Text;
    public GameObject AmericaDivision3Text;
    public GameObject EuropeDivision1Text;
    public GameObject EuropeDivision2Text;
    public GameObject EuropeDivision3Text;
    public GameObject AsiaDivision1Text;
    public GameObject AsiaDivision2Text;
    public GameObject AsiaDivision3Text;
    public GameObject FormulaWorldChampionshipText;
    public GameObject FormulaNextChampionshipText;
    public GameObject AmericaDivision1Progress;
    public GameObject AmericaDivision2Progress;
    public GameObject AmericaDivision3Progress;
    public GameObject EuropeDivision1Progress;
    public GameObject EuropeDivision2Progress;
    public GameObject EuropeDivision3Progress;
    public GameObject AsiaDivision1Progress;
    public GameObject AsiaDivision2Progress;
    public GameObject AsiaDivision3Progress;
    public GameObject FormulaWorldChampionshipProgress;
    public GameObject FormulaNextChampionshipProgress;

	[Header("Team")]
	public GameObject TeamPanel;
	public InputField TeamName;

	[Header("Other")]
	public GameObject Location;
	public GameObject ButtonShowRegions;
	public GameObject ButtonCreateLicence;
	public GameObject FadePanel;
	public float FadeSpeed;
    public GameObject ChampionshipName;
    public GameObject RaceTrackName;

	/// <summary>
	/// Written only by ShowPanel and read by BackClicked and ShowRegionsPanel_Click; until
	/// ShowPanel first runs it holds MAIN, the enum's zero value.
	/// </summary>
	private Panel currentPanel;
	/// <summary>
	/// Filled by CheckNextStep just before SetUpDriverStanding reads it; it stays null until the
	/// MAIN branch with a selected vehicle has run.
	/// </summary>
	private CareerStatus careerStatus;

	/// <summary>
	/// ShowPanel activates exactly one panel object for each value.
	/// </summary>
	private enum Panel
	{
		MAIN,
		LICENCE_1,
		LICENCE_2,
		CREATE_TEAM,
		CHOOSE_REGION
	}

	private void Start ()
	{
        // Setup Interface Object References
        this.LinkGameObjects();

		// The intro race is built before CheckNextStep so that RaceSetUp.CurrentRace already holds
		// it; StartIntroRace rebuilds it before loading.
		if (!PlayerData.FinishedIntroRace ())
		{
            // Setup Intro Race
			SetupIntroRace ();
		}
		
		// Options are rebuilt from CountryData in upper case, so the nationality text later passed
		// to Validate and CreateDriver is the upper-case country name.
		Nationality.options.Clear ();
		foreach (var country in CountryData.Script.Countries)
		{
			Dropdown.OptionData dropdownOption = new Dropdown.OptionData (country.Name.ToUpper());
			Nationality.options.Add (dropdownOption);
		}

		// The final licence button stays hidden until CreateDriverLicence1_Click has validated the
		// first form step.
		ButtonCreateLicence.SetActive (false);
		FadePanel.SetActive (false);
		ButtonShowRegions.SetActive (PlayerData.IsLicenced);
		
		CheckNextStep ();

        // Setup Credits Format
        this.FormatCareerCredits();

        // Setup Interface Animation
        this.UpdateGUI();
	}

     /// <summary>
     /// Rewriting the text on every physics tick turns characters upper case shortly after they are
     /// typed; only the panel that is currently active is touched.
     /// </summary>
     private void FixedUpdate()
    {
        // Update Switching To Uppercase
        if (this.LicencePanel1.activeSelf == true)
        {
            this.FirstName.text = this.FirstName.text.ToUpper();
            this.LastName.text = this.LastName.text.ToUpper();
            this.Number.text = this.Number.text.ToUpper();
        }

        if (this.TeamPanel.activeSelf == true)
        {
            this.TeamName.text = this.TeamName.text.ToUpper();
        }

        // Update Credits Format
        this.FormatCareerCredits();
    }

    #region #Custom

    /// <summary>
    /// Each price label is found by its path in the hierarchy. If the text contains " credits", the
    /// part before it is parsed as a ulong and the label is rewritten as
    /// HelperFunctions.FormatMoney of that number followed by " credits". For example, "25000
    /// credits" gives the prefix "25000", which parses to 25000. Labels without " credits", such as
    /// "Free entrance", are left alone, and so is any prefix that ulong.TryParse rejects, for
    /// example one with a thousands separator. Every path must exist, because a missing child gives
    /// a null Transform and the next Find throws.
    /// </summary>
    public void FormatCareerCredits()
    {
        // Declare World Options
        GameObject CareerWorldOptions = this.RegionsPanel.transform.Find("Regions").Find("WorldRegions").gameObject;

        // Declare Formula Next Amount
        ulong FormulaNextAmount;

        // Setup Formula Next Championship Buy Price
        if (CareerWorldOptions.transform.Find("Formula Next Championship").Find("FormulaNextPrice").GetComponent<Text>().text.IndexOf(" credits") != -1)
        {
            // IndexOf gives the length of the numeric prefix, because the prefix starts at index
            // 0.
            int StartLength = CareerWorldOptions.transform.Find("Formula Next Championship").Find("FormulaNextPrice").GetComponent<Text>().text.IndexOf(" credits");


            if (ulong.TryParse(CareerWorldOptions.transform.Find("Formula Next Championship").Find("FormulaNextPrice").GetComponent<Text>().text.Substring(0, StartLength), out FormulaNextAmount))
            {
                // Setup Formula Next Championship Buy Price
                CareerWorldOptions.transform.Find("Formula Next Championship").Find("FormulaNextPrice").GetComponent<Text>().text = HelperFunctions.FormatMoney(FormulaNextAmount) + " credits";
            }
        }
        
        // Declare Formula World Championship
        ulong FormulaWorldAmount;

        // Setup Formula World Championship Buy Price
        if (CareerWorldOptions.transform.Find("Formula World Championship").Find("FormulaWorldPrice").GetComponent<Text>().text.IndexOf(" credits") != -1)
        {
            int StartLength = CareerWorldOptions.transform.Find("Formula World Championship").Find("FormulaWorldPrice").GetComponent<Text>().text.IndexOf(" credits");


            if (ulong.TryParse(CareerWorldOptions.transform.Find("Formula World Championship").Find("FormulaWorldPrice").GetComponent<Text>().text.Substring(0, StartLength), out FormulaWorldAmount))
            {
                // Setup Formula World Championship Buy Price
                CareerWorldOptions.transform.Find("Formula World Championship").Find("FormulaWorldPrice").GetComponent<Text>().text = HelperFunctions.FormatMoney(FormulaWorldAmount) + " credits";
            }
        }

        // Declare Career Regions
        GameObject CareerRegions = this.RegionsPanel.transform.Find("Regions").Find("CareerRegions").gameObject;

        // Setup Continent Divisions
        GameObject CareerRegionAmerica = CareerRegions.transform.Find("NorthAmericaRegion").Find("Divisions").gameObject;        
        GameObject CareerRegionEurope = CareerRegions.transform.Find("EuropeRegion").Find("Divisions").gameObject;
        GameObject CareerRegionAsia = CareerRegions.transform.Find("AsiaRegion").Find("Divisions").gameObject;

        // Declare Career Amount
        ulong CareerAmount;

        for (int I = 1; I <= 3; I++)
        {

            #region #America Continent

            // Setup Career Division Buy Price
            if (CareerRegionAmerica.transform.Find("ButtonDivision" + I).Find("AmericaDivision" + I + "Price").GetComponent<Text>().text.IndexOf(" credits") != -1)
            {
                int StartLength = CareerRegionAmerica.transform.Find("ButtonDivision" + I).Find("AmericaDivision" + I + "Price").GetComponent<Text>().text.IndexOf(" credits");


                if (ulong.TryParse(CareerRegionAmerica.transform.Find("ButtonDivision" + I).Find("AmericaDivision" + I + "Price").GetComponent<Text>().text.Substring(0, StartLength), out CareerAmount))
                {
                    // Setup Career Division Buy Price
                    CareerRegionAmerica.transform.Find("ButtonDivision" + I).Find("AmericaDivision" + I + "Price").GetComponent<Text>().text = HelperFunctions.FormatMoney(CareerAmount) + " credits";
                }
            }

            #endregion

            #region #Europe Continent

            // Setup Career Division Buy Price
            if (CareerRegionEurope.transform.Find("ButtonDivision" + I).Find("EuropeDivision" + I + "Price").GetComponent<Text>().text.IndexOf(" credits") != -1)
            {
                int StartLength = CareerRegionEurope.transform.Find("ButtonDivision" + I).Find("EuropeDivision" + I + "Price").GetComponent<Text>().text.IndexOf(" credits");


                if (ulong.TryParse(CareerRegionEurope.transform.Find("ButtonDivision" + I).Find("EuropeDivision" + I + "Price").GetComponent<Text>().text.Substring(0, StartLength), out CareerAmount))
                {
                    // Setup Career Division Buy Price
                    CareerRegionEurope.transform.Find("ButtonDivision" + I).Find("EuropeDivision" + I + "Price").GetComponent<Text>().text = HelperFunctions.FormatMoney(CareerAmount) + " credits";
                }
            }

            #endregion

            #region #Asia Continent

            // Setup Career Division Buy Price
            if (CareerRegionAsia.transform.Find("ButtonDivision" + I).Find("AsiaDivision" + I + "Price").GetComponent<Text>().text.IndexOf(" credits") != -1)
            {
                int StartLength = CareerRegionAsia.transform.Find("ButtonDivision" + I).Find("AsiaDivision" + I + "Price").GetComponent<Text>().text.IndexOf(" credits");


                if (ulong.TryParse(CareerRegionAsia.transform.Find("ButtonDivision" + I).Find("AsiaDivision" + I + "Price").GetComponent<Text>().text.Substring(0, StartLength), out CareerAmount))
                {
                    // Setup Career Division Buy Price
                    CareerRegionAsia.transform.Find("ButtonDivision" + I).Find("AsiaDivision" + I + "Price").GetComponent<Text>().text = HelperFunctions.FormatMoney(CareerAmount) + " credits";
                }
            }

            #endregion
        }
        
    }

	/// <summary>
	/// The base handler runs first; the panel recorded by ShowPanel then decides where Back goes.
	/// </summary>
	public override void BackClicked ()
	{
		base.BackClicked ();

		switch (currentPanel)
		{
            // From the main view or the first licence step, Back leaves the career menu.
            case Panel.MAIN:
                LoadLevel("SoloMenu");
                ButtonCreateLicence.SetActive(false);
                break;
            case Panel.LICENCE_1:
                LoadLevel("SoloMenu");
                ButtonCreateLicence.SetActive(false);
                break;
            // Going back from the second licence step keeps the typed fields, because ShowPanel
            // only toggles objects.
            case Panel.LICENCE_2:
                ShowPanel(Panel.LICENCE_1);
                Location.GetComponent<Text>().text = "CAREER>DRIVING LICENCE CARD";
                ButtonCreateLicence.SetActive(false);
                break;
            // A negative SelectedRegion or CurrentDivision means no starting choice has been made
            // yet, and the player may not leave the picker. Otherwise ShowRegionsPanel_Click sees
            // CHOOSE_REGION as current and switches to MAIN.
            case Panel.CHOOSE_REGION:
                if (PlayerData.SelectedRegion < 0 ||PlayerData.CurrentDivision <0)
                {
                    DialogBox.ShowOneButtonDialog("Notification", "Please select your starting region.", null, "OK");
                }
                else
                {
                    ShowRegionsPanel_Click();
                }
                ButtonCreateLicence.SetActive(false);
                break;
            // Reached from CREATE_TEAM: with no region chosen yet the menu is left, otherwise the
            // main view is shown.
            default:
                if (PlayerData.SelectedRegion < 0)
                    LoadLevel("SoloMenu");
                else
                    ShowPanel(Panel.MAIN);
                ButtonCreateLicence.SetActive(false);
                break;
		}
	}

	/// <summary>
	/// Only validates the first-step fields and stores nothing; CreateLicence_Click sends the same
	/// four values to PlayerData.CreateDriver later.
	/// </summary>
	public void CreateDriverLicence1_Click ()
	{
		// Nationality.value is the index of the selected option, so the validated text is the
		// upper-case country name added in Start.
		string error = PlayerData.Validate(FirstName.text, LastName.text, Nationality.options[Nationality.value].text, Number.text);
		if (string.IsNullOrEmpty(error))
		{
			ShowPanel (Panel.LICENCE_2);
			Location.GetComponent<Text> ().text = "CAREER>DRIVING LICENCE CARD";
			ButtonCreateLicence.SetActive (true);
		}
		else
		{
			DialogBox.ShowOneButtonDialog ("Notification", error, null, "OK");
		}
	}

	/// <summary>
	/// Builds a new RaceSetupData for a two-lap easy intro race at Long Beach. The player entry is
	/// added first, then the track's AI drivers, and the grid is then shuffled, so the player's
	/// list position does not decide where they start. The player's name and nationality are read
	/// from PlayerData at call time.
	/// </summary>
	private static void SetupIntroRace ()
	{
		TrackData.AIDriver[] drivers = TrackData.Script.GetDrivers (RaceTrack.LONGBEACH_GRAND_PRIX);
		RaceSetUp.CurrentRace = new RaceSetupData();
		RaceSetUp.CurrentRace.NumberOfLaps = 2;
		RaceSetUp.CurrentRace.Track = RaceTrack.LONGBEACH_GRAND_PRIX;
		RaceSetUp.CurrentRace.Type = RaceSetupData.RaceType.INTRO;
		RaceSetUp.CurrentRace.Difficulty = RaceSetupData.RaceDifficulty.Easy;
		RaceSetUp.CurrentRace.Drivers.Add(new RaceSetupData.RacerData(new VehicleSerializableData(Vehicle.VehicleModel.F1_Dallara_2015), true, PlayerData.FirstName + " " + PlayerData.LastName, "/", PlayerData.Nationality, null));
		foreach (var driver in drivers)
		{
			RaceSetUp.CurrentRace.Drivers.Add(driver.GetRacerStatisticData());
		}

		// Randomise Drivers Position To Grid
		RaceSetUp.CurrentRace.RandomiseDriversPosition ();

		// Marks the intro track as unlocked for the player as soon as the race is prepared.
		PlayerData.UnlockTrack (RaceSetUp.CurrentRace.Track);
	}

	/// <summary>
	/// A coroutine that raises the fade image's alpha by Time.deltaTime * FadeSpeed each frame and
	/// loads the race scene once alpha reaches 1. For example, FadeSpeed 2 at 60 fps adds about
	/// 0.033 per frame, so the fade takes about 30 frames. FadeSpeed must be positive, or the loop
	/// never ends.
	/// </summary>
	private IEnumerator StartIntroRace ()
	{
		// The licence may have been created since Start set up the race: the player's entry takes its name and nationality
		SetupIntroRace ();
		FadePanel.SetActive (true);
		while (FadePanel.GetComponent<Image>().color.a < 1)
		{
			// Color is a struct, so a new Color has to be assigned back; the last step may push
			// alpha a little above 1.
			FadePanel.GetComponent<Image>().color = new Color(
					FadePanel.GetComponent<Image>().color.r,
				    FadePanel.GetComponent<Image>().color.g,
				    FadePanel.GetComponent<Image>().color.b,
					FadePanel.GetComponent<Image>().color.a + (Time.deltaTime * FadeSpeed));
			yield return null;
		}
		LoadLevel(TrackData.Script.GetSceneName(RaceTrack.LONGBEACH_GRAND_PRIX));
	}

	/// <summary>
	/// On success, the dialog runs CheckNextStep when OK is pressed. With a licence, no team and
	/// the intro race not yet driven, that next step offers the test race.
	/// </summary>
	public void CreateLicence_Click ()
	{
		string error = PlayerData.CreateDriver (FirstName.text, LastName.text, Nationality.options[Nationality.value].text, Number.text, PlayerData.PlayerImage);
		if (string.IsNullOrEmpty (error))
		{
			ButtonCreateLicence.SetActive (false);
			DialogBox.ShowOneButtonDialog ("Notification", "Driver license successfully created." , () => CheckNextStep (), "OK");
		}
		else
		{
			DialogBox.ShowOneButtonDialog ("Notification", error , null, "OK");
		}
	}

	/// <summary>
	/// Any non-empty text is accepted, including spaces only; CheckNextStep then moves on to region
	/// choice or the main view.
	/// </summary>
	public void CreateTeam_Click ()
	{
		if (TeamName.text.Length > 0)
		{
			PlayerData.TeamName = TeamName.text;
			CheckNextStep ();
		}
		else
		{
			DialogBox.ShowOneButtonDialog ("Notification", "Enter team name." , null, "OK");
		}
	}

	/// <summary>
	/// The button argument must be "&lt;Region&gt; &lt;DivisionN&gt;", for example "Europe
	/// Division2", which gives region 1 and division 1. A token that matches no case leaves 0, so
	/// it falls back to the America region or the first division. An argument without a space makes
	/// tokens[1] throw.
	/// </summary>
	public void ChooseRegionDivision_Click (string RegionDivision)
	{
		int region = 0;
		int division = 0;
		var tokens = RegionDivision.Split (' ');
		switch (tokens [0])
		{
		case "America":
			region = 0;
			break;
		case "Europe":
			region = 1;
			break;
		case "Asia":
			region = 2;
			break;
        case "FormulaWorldChampionship":
            region = 3;
            break;
        // The case labels must match, letter for letter, the strings the buttons pass in, or the
        // default keeps region 0.
        case "FormulaNextChapmionship":
            region = 4;
            break;
        default:       
            break;
		}
		switch (tokens [1])
		{
		case "Division1":
			division = 0;
			break;
		case "Division2":
			division = 1;
			break;
		case "Division3":
			division = 2;
			break;
		default:
			break;
		}

		// CheckIf Division is Unlocked
		if (PlayerData.IsDivisionUnlocked (region, division))
		{
			PlayerData.SelectRegionAndDivision (region, division);

			DialogBox.ShowOneButtonDialog ("Notification", "To win " + TrackData.Script.Regions[region].Divisions [division].Name + " you have to finish division as top " + TrackData.Script.Regions [region].Divisions [division].LasWinPlace + " driver.", null, "OK");

			CheckNextStep ();

			return;
		}
		else
		{
			int price = TrackData.Script.Regions [region].Divisions [division].UnlockPrice;
			DialogBox.ShowTwoButtonDialog ("Notification", "You need to pay " + price + " credits to unlock this division.", () =>
			{
				// CreditsTransaction reports whether the payment went through; only then is the
				// division unlocked and the confirm dialog closed before the result dialog opens.
				if (PlayerData.CreditsTransaction (((ulong) price), false))
				{
					PlayerData.UnlockDivision (region, division);
					DialogBox.CloseCurrentDialog ();

					DialogBox.ShowOneButtonDialog ("Notification", "You have unlocked" + "\n" + TrackData.Script.Regions [region].Divisions [division].Name, null, "OK");
					return;
				}
				else
				{
					DialogBox.ShowOneButtonDialog ("Notification", "You don`t have enough credits.", null, "OK");
				}
			}, null, "YES", "NO");
			return;
		}

	}

	/// <summary>
	/// The next race is fetched first, but the vehicle check runs before it is used. When the
	/// selected model is not allowed in the current division, the player is sent to the garage if
	/// they own an allowed model, or to the dealer otherwise.
	/// </summary>
	public void NextRace_Click ()
	{
		var vehicles = TrackData.Script.Regions [PlayerData.SelectedRegion].Divisions [PlayerData.CurrentDivision].Vehicles;
		// SelectedVehicle is dereferenced below; CheckNextStep only shows the main view, where
		// this button lives, when a vehicle is selected.
		var raceSetupData = PlayerData.GetNextCarrerRace ();

		// Check Vehicle For Race
		if (vehicles.Contains (PlayerData.SelectedVehicle.Model) == false)
		{
			var any = false;
			foreach (Vehicle.VehicleModel vehicle in vehicles)
			{
				if (PlayerData.GetVehicleData (vehicle).Bought)
				{
					any = true;
					break;
				}
			}
			if (any)
			{
				DialogBox.ShowOneButtonDialog ("Notification", "Please select vehicle from" + "\n" + TrackData.Script.Regions [PlayerData.SelectedRegion].Divisions [PlayerData.CurrentDivision].Name + ".", () =>
				{
					LoadLevel ("GarageMenu");
					return;
				}, "OK");
			}
			else
			{
				DialogBox.ShowOneButtonDialog ("Notification", "Please purchase vehicle from" + "\n" + TrackData.Script.Regions [PlayerData.SelectedRegion].Divisions [PlayerData.CurrentDivision].Name + ".", () =>
				{
					LoadLevel ("VehicleDealerMenu");
					return;
				}, "OK");
			}

			return;
		}
		
		// A null race setup means the current championship has no races left.
		if (raceSetupData == null)
		{
			// Player has finished Championship. Select "Next" Division or Region.
			var message = string.Empty;
			// This reads the division of RaceSetUp.CurrentRace, the last race that was set up, not
			// PlayerData: above zero, the player is pointed to another division, otherwise to
			// another region.
			if (RaceSetUp.CurrentRace.Division > 0)
			{
				message = "You have finished " + TrackData.Script.Regions[PlayerData.SelectedRegion].Divisions [PlayerData.CurrentDivision].Name + ", plese select next division.";
			}
			else
			{
				message = "You have finished " + TrackData.Script.Regions [PlayerData.SelectedRegion].Name + " region, please select next region.";
			}
			DialogBox.ShowOneButtonDialog ("Notification", message, () => { ShowRegionsPanel_Click(); return; }, "OK");

			return;
		}

		// Start Race
		RaceSetUp.CurrentRace = raceSetupData;
		LoadLevel ("BackstageMenu");
		
	}

	/// <summary>
	/// Goes through the career steps in order: licence, intro race, team name, region choice, then
	/// the main view. Without a licence, the first licence form is shown with the saved first and
	/// last name. With a licence, team set, career not started and a region already chosen, no
	/// branch runs and the current panel stays.
	/// </summary>
	private void CheckNextStep ()
	{
		if (PlayerData.IsLicenced)
		{
			if (string.IsNullOrEmpty (PlayerData.TeamName))
			{
				MainPanel.SetActive (false);
				ButtonShowRegions.SetActive (false);

				// The team form appears only after the intro race is finished; before that, the
				// player is sent to the test race through a fade coroutine.
				if (PlayerData.FinishedIntroRace ())
				{
					ShowPanel (Panel.CREATE_TEAM);
					Location.GetComponent<Text> ().text = "CAREER>TEAM NAME";
					ButtonShowRegions.SetActive (false);
				}
				else
				{
					DialogBox.ShowOneButtonDialog ("Notification", "You are about to start test race.", () =>
					{
						StartCoroutine (StartIntroRace ());
					}, "OK");
				}
			}
			else if (PlayerData.IsCareerStarted)
			{
				// The main view needs a selected vehicle, because NextRace_Click reads its model.
				if (PlayerData.SelectedVehicle != null)
				{
					ShowPanel (Panel.MAIN);
					Location.GetComponent<Text> ().text = "CAREER";
					careerStatus = PlayerData.GetCarrerStatus (PlayerData.SelectedRegion, PlayerData.CurrentDivision);
					SetUpDriverStanding ();
					ButtonShowRegions.SetActive (true);
				}
				else
				{
					RegionsPanel.SetActive(false);
					DialogBox.ShowOneButtonDialog ("Notification", "Please purchase your first vehicle.", () => 
                    {
						LoadLevel ("VehicleDealerMenu");
                    }, "OK");

					ButtonShowRegions.SetActive (false);
				}
			}
			else if (PlayerData.SelectedRegion < 0)
			{
                // Runs for regions 0 to 2 just before the starting-region picker opens.
                PlayerData.UnlockNextDivision(0, 3);
                PlayerData.UnlockNextDivision(1, 3);
                PlayerData.UnlockNextDivision(2, 3);

				// Select Region
				DialogBox.ShowOneButtonDialog ("Notification", "Please select your starting region.", null, "OK");
				Location.GetComponent<Text> ().text = "CAREER>SELECT REGION";
				ButtonShowRegions.SetActive (false);
				ShowPanel (Panel.CHOOSE_REGION);
			}
		}
		else
		{
			Location.GetComponent<Text> ().text = "CAREER>DRIVING LICENCE CARD";
			ShowPanel (Panel.LICENCE_1);
			FirstName.GetComponent<InputField> ().text = PlayerData.FirstName;
			LastName.GetComponent<InputField> ().text = PlayerData.LastName;
			ButtonShowRegions.SetActive (false);
		}
	}

	/// <summary>
	/// Switches between the region picker and the main view. The arrow is rotated after ShowPanel,
	/// because ShowPanel sets -90 degrees for both panels and the 90 degrees here has to override
	/// it.
	/// </summary>
	public void ShowRegionsPanel_Click ()
	{
		if (currentPanel == Panel.CHOOSE_REGION)
		{
			ShowPanel (Panel.MAIN);
			Location.GetComponent<Text> ().text = "CAREER";
            ButtonShowRegions.GetComponent<RectTransform>().rotation = Quaternion.Euler(0, 0, -90f);
        }
		else
		{
			ShowPanel (Panel.CHOOSE_REGION);
			Location.GetComponent<Text>().text = "CAREER>REGIONS";
            ButtonShowRegions.GetComponent<RectTransform>().rotation = Quaternion.Euler(0, 0, 90f);
        }
	}

	/// <summary>
	/// Exactly one of the five panels is active afterwards. The world championship options are
	/// shown only once the career has started, and the music player is off while the picker is
	/// open.
	/// </summary>
	private void ShowPanel (Panel panel)
	{
		MainPanel.SetActive (panel == Panel.MAIN);
		LicencePanel1.SetActive (panel == Panel.LICENCE_1);
		LicencePanel2.SetActive (panel == Panel.LICENCE_2);
		TeamPanel.SetActive (panel == Panel.CREATE_TEAM);
		RegionsPanel.SetActive (panel == Panel.CHOOSE_REGION);
		RegionsPanel.transform.Find ("Regions").transform.Find ("WorldRegions").gameObject.SetActive (PlayerData.IsCareerStarted);
		MusicPlayer.SetActive (panel != Panel.CHOOSE_REGION);
		currentPanel = panel;

		// Regions[SelectedRegion] is indexed directly, so MAIN needs SelectedRegion to be 0 or
		// more, or the lookup throws.
		if (panel == Panel.MAIN)
		{
            // Update Championship Name
            ChampionshipName.GetComponent<Text>().text = TrackData.Script.Regions[PlayerData.SelectedRegion].Name;

            // Update RaceTrack Name
            RaceTrackName.GetComponent<Text>().text = TrackData.Script.GetRaceTrackName(PlayerData.SelectedRegion, PlayerData.CurrentDivision, PlayerData.CurrentRace);

            ButtonShowRegions.GetComponent<RectTransform>().rotation = Quaternion.Euler(0, 0, -90f);
		}

		// currentPanel was just set to panel, so this is the picker case. Each division label
		// shows its unlock price or "Free entrance", and FixedUpdate then reformats the price
		// text.
		if (currentPanel == Panel.CHOOSE_REGION)
		{
			Location.GetComponent<Text>().text = "CAREER>REGIONS";
            ButtonShowRegions.GetComponent<RectTransform>().rotation = Quaternion.Euler (0, 0, -90f);

			if (!PlayerData.IsDivisionUnlocked (0, 0))
				AmericaDivision1Text.GetComponent<Text> ().text = TrackData.Script.Regions[0].Divisions [0].UnlockPrice.ToString () + " credits";
			else
				AmericaDivision1Text.GetComponent<Text> ().text = "Free entrance";

			if (!PlayerData.IsDivisionUnlocked (0, 1))
				AmericaDivision2Text.GetComponent<Text> ().text = TrackData.Script.Regions[0].Divisions [1].UnlockPrice.ToString () + " credits";
			else
				AmericaDivision2Text.GetComponent<Text> ().text = "Free entrance";

			if (!PlayerData.IsDivisionUnlocked (0, 2))
				AmericaDivision3Text.GetComponent<Text> ().text = TrackData.Script.Regions [0].Divisions [2].UnlockPrice.ToString () + " credits";
			else
				AmericaDivision3Text.GetComponent<Text> ().text = "Free entrance";
			
			if (!PlayerData.IsDivisionUnlocked (1, 0))
				EuropeDivision1Text.GetComponent<Text> ().text = TrackData.Script.Regions [1].Divisions [0].UnlockPrice.ToString () + " credits";
			else
				EuropeDivision1Text.GetComponent<Text> ().text = "Free entrance";
			
			if (!PlayerData.IsDivisionUnlocked (1, 1))
				EuropeDivision2Text.GetComponent<Text> ().text = TrackData.Script.Regions [1].Divisions [1].UnlockPrice.ToString () + " credits";
			else
				EuropeDivision2Text.GetComponent<Text> ().text = "Free entrance";
			
			if (!PlayerData.IsDivisionUnlocked (1, 2))
				EuropeDivision3Text.GetComponent<Text> ().text = TrackData.Script.Regions [1].Divisions [2].UnlockPrice.ToString () + " credits";
			else
				EuropeDivision3Text.GetComponent<Text> ().text = "Free entrance";
			
			if (!PlayerData.IsDivisionUnlocked (2, 0))
				AsiaDivision1Text.GetComponent<Text> ().text = TrackData.Script.Regions [2].Divisions [0].UnlockPrice.ToString () + " credits";
			else
				AsiaDivision1Text.GetComponent<Text> ().text = "Free entrance";
			
			if (!PlayerData.IsDivisionUnlocked (2, 1))
				AsiaDivision2Text.GetComponent<Text> ().text = TrackData.Script.Regions [2].Divisions [1].UnlockPrice.ToString () + " credits";
			else
				AsiaDivision2Text.GetComponent<Text> ().text = "Free entrance";
			
			if (!PlayerData.IsDivisionUnlocked (2, 2))
				AsiaDivision3Text.GetComponent<Text> ().text = TrackData.Script.Regions [2].Divisions [2].UnlockPrice.ToString () + " credits";
			else
				AsiaDivision3Text.GetComponent<Text> ().text = "Free entrance";
			
			if (!PlayerData.IsDivisionUnlocked (3, 0))
				FormulaWorldChampionshipText.GetComponent<Text> ().text = TrackData.Script.Regions [3].Divisions [0].UnlockPrice.ToString () + " credits";
			else
				FormulaWorldChampionshipText.GetComponent<Text> ().text = "Free entrance";



            if (!PlayerData.IsDivisionUnlocked(4, 0))
                FormulaNextChampionshipText.GetComponent<Text>().text = TrackData.Script.Regions[4].Divisions[0].UnlockPrice.ToString() + " credits";
            else
                FormulaNextChampionshipText.GetComponent<Text>().text = "Free entrance";



            // Each progress bar's fillAmount comes from GetCareerProgress for the same region and
            // division as its label.
            AmericaDivision1Progress.GetComponent<Image> ().fillAmount = PlayerData.GetCareerProgress (0, 0);
			AmericaDivision2Progress.GetComponent<Image> ().fillAmount = PlayerData.GetCareerProgress (0, 1);
			AmericaDivision3Progress.GetComponent<Image> ().fillAmount = PlayerData.GetCareerProgress (0, 2);
			EuropeDivision1Progress.GetComponent<Image> ().fillAmount = PlayerData.GetCareerProgress (1, 0);
			EuropeDivision2Progress.GetComponent<Image> ().fillAmount = PlayerData.GetCareerProgress (1, 1);
			EuropeDivision3Progress.GetComponent<Image> ().fillAmount = PlayerData.GetCareerProgress (1, 2);
			AsiaDivision1Progress.GetComponent<Image> ().fillAmount = PlayerData.GetCareerProgress (2, 0);
			AsiaDivision2Progress.GetComponent<Image> ().fillAmount = PlayerData.GetCareerProgress (2, 1);
			AsiaDivision3Progress.GetComponent<Image> ().fillAmount = PlayerData.GetCareerProgress (2, 2);
			FormulaWorldChampionshipProgress.GetComponent<Image> ().fillAmount = PlayerData.GetCareerProgress (3, 0);
            FormulaNextChampionshipProgress.GetComponent<Image>().fillAmount = PlayerData.GetCareerProgress(4, 0);
        }
	}

	/// <summary>
	/// Rebuilds the standings list from careerStatus.Racers, whose order sets the displayed rank i
	/// + 1. The list height is the item height times the number of racers; for example, 40 px times
	/// 12 racers gives 480.
	/// </summary>
	private void SetUpDriverStanding ()
	{
		ClearList(DriversList);

		float width = DriversList.GetComponent<RectTransform>().sizeDelta.x;
		float height = DriverItem.GetComponent<RectTransform>().sizeDelta.y * careerStatus.Racers.Count;
		DriversList.GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);

		for (int i = 0; i < careerStatus.Racers.Count; i++)
		{
			// DriverItem is used as a template and is cloned once for each racer; each clone is
			// activated only after its fields are set.
			GameObject driver = (GameObject)Instantiate (DriverItem);
			driver.transform.SetParent (DriversList.transform);
			// SetParent keeps world scale by default, so the clone's local scale is reset to match
			// the list.
			driver.transform.localScale = Vector3.one;
			driver.transform.Find ("Id").Find ("Text").GetComponent<Text> ().text = (i + 1).ToString();
			driver.transform.Find ("Player").Find ("Text").GetComponent<Text> ().text = careerStatus.Racers [i].Racer.Name.ToUpper();
			driver.transform.Find ("Team").Find ("Text").GetComponent<Text> ().text = careerStatus.Racers [i].Racer.Team;
			driver.transform.Find ("Score").Find ("Text").GetComponent<Text> ().text = careerStatus.Racers [i].Points.ToString();
			// The flag sprite is looked up in CountryData by the racer's nationality.
			driver.transform.Find ("Flag").transform.GetChild(0).GetComponent<Image>().sprite = CountryData.Script.GetCountryData(careerStatus.Racers[i].Racer.Nationality).Flag;
            driver.SetActive (true);
		}

        #endregion
    }
}
