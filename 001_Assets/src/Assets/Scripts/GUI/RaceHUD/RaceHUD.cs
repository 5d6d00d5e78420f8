using UnityEngine;
using System.Collections;
using System.Linq;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class RaceHUD : Menu
{
	/// <summary>
	/// Looks up the child named "Text" under Message on every access and returns its Text
	/// component, so the waiting, wrong-way and finish messages all write into that one label and
	/// depend on the child keeping that name.
	/// </summary>
	private Text MessageText {
		get {
		
			return Message.transform.FindChild ("Text").GetComponent<Text> ();
		}
	}

	/// <summary>
	/// Sets up the camera, then starts the race at once for every type except multiplayer. In
	/// multiplayer the race starts only when RaceSetUp.AllReady is true; otherwise the waiting
	/// message is shown and a ready callback is registered with Session.
	/// </summary>
	public void IntroAnimationsFinished ()
	{
		GameControls.Script.SetUpCamera ();

		if (RaceSetUp.CurrentRace.Type == RaceSetupData.RaceType.MULTYPLAYER) {

			if (RaceSetUp.AllReady) {
				
				Message.SetActive (false);
				GamePlay.StartRace ();

			} else {

				Message.SetActive (true);
				MessageText.text = "WAITING FOR OPPONENTS";

				// The ready callback sets AllReady and calls this method again, so the second pass
				// takes the ready branch, hides the waiting message and starts the race. The
				// second callback only logs the value it receives, so the race is not started from
				// here in that case.
				Session.UserReady (() => {

					RaceSetUp.AllReady = true;
					IntroAnimationsFinished ();

				}, (left) => {

					Debug.Log ("USER LEFT: " + left);
				});
			}

		} else {

			GamePlay.StartRace ();
		}
	}

	internal void WrongWayMessage (bool show)
	{
		// Skipped once the race is finished, because Update then uses the same Message object for
		// the finishing place and must not have it hidden or overwritten.
		if (!GamePlay.FinishedRace) {

            Message.SetActive (show);

            if(show) {
				MessageText.text = "WRONG WAY";
			}
		}
	}

	/// <summary>
	/// Set in Awake to the instance that awoke last.
	/// </summary>
	public static RaceHUD Script;

	public GameObject RaceHUDPanel, ResetPositionPanel, GUIControls, BrakePanel, StartTouch;
	public GameObject RaceStatsSharePanel, AchivementsSharePanel, TopBar, Results;

	public Transform Semaphore;
	public Text CurrentSpeed, RaceTime, BestTime, CurrentPosition, CurrentSector, LapText, FPS;
	public Text Position1, Position2, Position3;
	public GameObject Message;
	public Image PositionImage1, PositionImage2, PositionImage3;
	public Color PositionHighLightColor;

	/// <summary>
	/// Assigned at runtime by other code; Update, SetBestTime and Exit_Click read it, and Update
	/// does nothing with the race HUD while it is null.
	/// </summary>
	[NonSerialized]
	public VehicleParent PlayerVehicle;

	/// <summary>
	/// Seconds counted in Update after the race finishes; the finish message stays up while it is
	/// below 3.
	/// </summary>
	float finishTime;
	/// <summary>
	/// Both names are set together in Next_Click when a career track is unlocked, and
	/// ShareToFacebook reads and clears them to pick its text, checking the track name before the
	/// vehicle name.
	/// </summary>
	string UnlockedTrackName;
	string UnlockedVehicleName;
	/// <summary>
	/// Written during the finish message phase in Update as "DNF" or the 1-based place, and used in
	/// the race share text.
	/// </summary>
	string playerPositionOnFinish = string.Empty;
    /// <summary>
    /// Set by DrawRaceResults to the player's points in career races only, and added to Experience
    /// in Next_Click; it stays 0 for other race types.
    /// </summary>
    int playerPoints = 0;
    /// <summary>
    /// Requests a screenshot named Screenshot.png, logs any exception, and sets takePicture even
    /// when the call threw. Because the code before the first yield runs inside StartCoroutine, the
    /// flag is already set when TakePicture returns. ShareToFacebook later looks for the same file
    /// name under Application.persistentDataPath.
    /// </summary>
    IEnumerator TakePictureCoroutine()
    {
        try
        {            
            Application.CaptureScreenshot("Screenshot.png");
       
        }
        catch (Exception ex)
        {
            Debug.Log(ex.Message + "\n" + ex.StackTrace);
        }

        takePicture = true;

        yield return new WaitForSeconds(0.5f);
    }


    public void Next_Click ()
	{
        // Moves from the race statistics to the achievements panel, applying the race rewards on
        // the way.
        LapCounter.SimulateFinish();

        // SingleOrDefault gives null when no driver is marked as the player and throws when more
        // than one is.
        RaceSetupData.RacerData playerRacerData = RaceSetUp.CurrentRace.Drivers.Where(t => t.Player).SingleOrDefault();

		// Non-career races are always saved; a career race is saved only when the player entry
		// exists and did not finish as DNF.
		if (RaceSetUp.CurrentRace.Type != RaceSetupData.RaceType.CAREER || (playerRacerData != null && !playerRacerData.Dnf)) {
		
			PlayerData.SaveRace (RaceSetUp.CurrentRace);
		}

		if (RaceSetUp.CurrentRace.Type == RaceSetupData.RaceType.INTRO) {
	
			// The intro race starts loading the next level, but the rest of this method still runs
			// in the same call.
			LoadingMask.SetActive (true);
			LoadLevel (RaceSetupData.GetLevelAfterRace (RaceSetUp.CurrentRace.Type));
		}

        PlayerData.Experience += (ulong)playerPoints;

        // Re-enables the achievement contents that the failure branch or the non-career branch
        // hides.
        if (RaceSetUp.CurrentRace.Type == RaceSetupData.RaceType.CAREER) {

			AchivementsPanel.transform.FindChild ("Text").gameObject.SetActive (true);
			AchivementsPanel.transform.FindChild ("Frame").gameObject.SetActive (true);
			AchivementsPanel.transform.FindChild ("Image").gameObject.SetActive (true);

			CareerStatus careerStatus = PlayerData.GetCarrerStatus (PlayerData.SelectedRegion, PlayerData.CurrentDivision);
			// The player's 1-based place in the career status list; for example, a player at list
			// index 2 gets racePosition 3.
			int racePosition = careerStatus.Racers.IndexOf (careerStatus.Racers.Find (t => t.Racer.Player)) + 1;
            int credits = TrackData.Script.Regions[RaceSetUp.CurrentRace.Region].Divisions[RaceSetUp.CurrentRace.Division].RacePrize;
            // Integer division of the division prize by the place; a prize of 3000 gives 3000 for
            // first, 1500 for second and 1000 for third.
            credits /= racePosition;
            PlayerData.CreditsTransaction((ulong)credits, true);

            // Uses the PlayerRacerData field, not the local playerRacerData above. A track is
            // unlocked only when the player did not DNF.
            if (!PlayerRacerData.Dnf) {

				PlayerData.UnlockTrack (RaceSetUp.CurrentRace.Track);

				UnlockedTrackName = TrackData.Script.GetRaceTrackData (RaceSetUp.CurrentRace.Track).SingleRaceName;
				UnlockedVehicleName = VehicleData.Script.GetData (PlayerData.SelectedVehicle.Model).BrandName + " " + VehicleData.Script.GetData (PlayerData.SelectedVehicle.Model).BrandModel;

				AchivementsPanel.transform.FindChild ("Text").GetComponent<Text> ().text = "Congratulations! You have unlocked " + UnlockedTrackName + " race track!";

				AchivementsPanel.transform.FindChild ("Image").GetComponent<Image> ().sprite = TrackData.Script.GetRaceTrackData (RaceSetUp.CurrentRace.Track).TrackImage;
			}

			// Medals and division progress are settled only once the whole division is finished.
			if (PlayerData.IsDivisionFinished (RaceSetUp.CurrentRace.Region, RaceSetUp.CurrentRace.Division)) {

				int winPlace = TrackData.Script.Regions [RaceSetUp.CurrentRace.Region].Divisions [RaceSetUp.CurrentRace.Division].LasWinPlace;

				// Places below third give no medal.
				switch (racePosition) {
				case 1:
					PlayerData.NumberOfGoldMedals++;
					break;
				case 2:
					PlayerData.NumberOfSilverMedals++;
					break;
				case 3:
					PlayerData.NumberOfBronzeMedals++;
					break;
				}

				// LasWinPlace is the lowest place that still passes the division; with LasWinPlace
				// 3, place 2 unlocks the next division and place 4 goes to the failure branch.
				if (racePosition <= winPlace) {
					
					PlayerData.UnlockNextDivision (RaceSetUp.CurrentRace.Region, RaceSetUp.CurrentRace.Division);

					// The next division has index Division - 1, so divisions run downward; at
					// Division 0 no further division is selected and no vehicle is awarded.
					if (RaceSetUp.CurrentRace.Division > 0) {

						PlayerData.SelectRegionAndDivision (RaceSetUp.CurrentRace.Region, RaceSetUp.CurrentRace.Division - 1);

						if (!PlayerRacerData.Dnf) {

							// The first vehicle listed for the next division is bought, selected
							// and stored. The message and image below read
							// PlayerData.SelectedVehicle and SelectedVehicleImage after these
							// calls, so they must stay after them.
							VehicleSerializableData vehicle = new VehicleSerializableData (TrackData.Script.Regions [RaceSetUp.CurrentRace.Region].Divisions [RaceSetUp.CurrentRace.Division - 1].Vehicles [0]);
							vehicle.BuyAndSelect ();
							PlayerData.SetVehicleData (vehicle);

							AchivementsPanel.transform.FindChild ("Text").GetComponent<Text> ().text = "Congratulations! You have unlocked " + TrackData.Script.Regions [RaceSetUp.CurrentRace.Region].Divisions [RaceSetUp.CurrentRace.Division - 1].Name +
							"\nand won " + VehicleData.Script.GetData (PlayerData.SelectedVehicle.Model).BrandName + " " + VehicleData.Script.GetData (PlayerData.SelectedVehicle.Model).BrandModel + "!";

							AchivementsPanel.transform.FindChild ("Image").GetComponent<Image> ().sprite = PlayerData.SelectedVehicleImage;
						}
					}				

				} else {
					
					// On failure all achievement contents and both share buttons are hidden. The
					// division's progress is cleared and the same division is selected again so
					// the player repeats it, and a dialog states the place they need.
					AchivementsPanel.transform.FindChild ("Text").gameObject.SetActive (false);
					AchivementsPanel.transform.FindChild ("Frame").gameObject.SetActive (false);
					AchivementsPanel.transform.FindChild ("Image").gameObject.SetActive (false);
					AchivementsPanel.transform.FindChild ("ButtonShare").gameObject.SetActive (false);
                    AchivementsPanel.transform.FindChild("ButtonTakePicture").gameObject.SetActive (false);

					PlayerData.ClearDivisionProgress (RaceSetUp.CurrentRace.Region, RaceSetUp.CurrentRace.Division);
					PlayerData.SelectRegionAndDivision (RaceSetUp.CurrentRace.Region, RaceSetUp.CurrentRace.Division);

					DialogBox.ShowOneButtonDialog ("Notification", "You failed to win " + TrackData.Script.Regions [RaceSetUp.CurrentRace.Region].Divisions [RaceSetUp.CurrentRace.Division].Name +
					".\nPlease try again and finish as top " + TrackData.Script.Regions [RaceSetUp.CurrentRace.Region].Divisions [RaceSetUp.CurrentRace.Division].LasWinPlace.ToString () + " driver.", null, "OK");
				}
			}

        } else {


            // Non-career races show no achievement contents and cannot be shared from this panel.
            AchivementsPanel.transform.FindChild ("Text").gameObject.SetActive (false);
			AchivementsPanel.transform.FindChild ("Frame").gameObject.SetActive (false);
			AchivementsPanel.transform.FindChild ("Image").gameObject.SetActive (false);
			AchivementsPanel.transform.FindChild ("ButtonShare").gameObject.SetActive (false);
			AchivementsPanel.transform.FindChild ("ButtonTakePicture").gameObject.SetActive (false);


            int region_index = 0;
            int division_index = 0;
            string region_name = string.Empty;
            string division_name = string.Empty;

            // Finds the region and division that contain the raced track; the name outputs are not
            // used here.
            TrackData.Script.GetRegionAndDivisionByTrack(RaceSetUp.CurrentRace.Track,
                out region_index, out division_index, out region_name, out division_name);

            int credits = TrackData.Script.Regions[region_index].Divisions[division_index].RacePrize;
            // Non-career races pay one hundredth of that division's prize, rounded down; a prize
            // of 5000 gives 50 credits.
            credits /= 100;
            PlayerData.CreditsTransaction((ulong)credits, true);
            PlayerData.NumberOfRaces++;

        }

		// Runs for every race type; Update also keeps RaceStatsPanel hidden while the achievements
		// panel is active.
		AchivementsPanel.SetActive(true);
		RaceStatsPanel.SetActive (false);

		// The interstitial is shown only when one is loaded, with ForCredits set first, as in
		// Awake.
		if (AdmobAdListener.Ready) {

			AdmobAdListener.ForCredits = true;
			AdmobAd.Instance ().ShowInterstitialAd ();			
		}
		
	}

	/// <summary>
	/// Leaves for the level that follows this race type. In multiplayer it first adds the player's
	/// points, reports the player's total time to Session and saves the points for a live event.
	/// </summary>
	public void Finish_Click ()
	{
		AchivementsPanel.SetActive (false);
		LoadingMask.SetActive (true);

		if (RaceSetUp.CurrentRace.Type == RaceSetupData.RaceType.MULTYPLAYER) {

			RaceSetupData.RacerData player = RaceSetUp.CurrentRace.Drivers.Where (d => d.Player).SingleOrDefault ();
			// Position is passed as stored; Update shows it plus one, so it is zero-based, like
			// the index DrawRaceResults passes to GetPoints.
			int points = HelperFunctions.GetPoints (player.Position);
			PlayerData.MPPoints += (ulong)points;

			Session.FinishRace (RaceSetUp.CurrentRace.Drivers.Where (t => t.Player).Single ().TottalTime);

			//register points
			if (Session.IsLiveEvent ()) {
				
				Networking.LiveEventManager.SaveLiveEventResult (points, (result) => {

					Debug.Log ("Live event result saved:" + result);
				});
			}
		}

		LoadLevel (RaceSetupData.GetLevelAfterRace (RaceSetUp.CurrentRace.Type));
	}

	public void Share_Click ()
	{
		Results.SetActive (false);
		TopBar.SetActive (false);

		if (AchivementsPanel.activeSelf) {
			
			RaceStatsSharePanel.SetActive (false);
			AchivementsSharePanel.SetActive (true);

		} else {

			RaceStatsSharePanel.SetActive (true);
			AchivementsSharePanel.SetActive (false);
		}
	}

    /// <summary>
    /// Set by TakePictureCoroutine and reset by ShareToFacebook; it decides whether sharing uploads
    /// the screenshot or uses the fixed picture link.
    /// </summary>
    bool takePicture = false;

    public void TakePicture()
    {           
        StartCoroutine(TakePictureCoroutine());
    }

    /// <summary>
    /// With a screenshot taken, uploads it and, on success, shares with the returned URL, choosing
    /// the text by which panel is active, or shows a warning on failure. Without one, shares with
    /// the fixed picture link: race statistics first, then an unlocked track, then an unlocked
    /// vehicle. Each branch clears the name it used and hides its share panel.
    /// </summary>
    public override void ShareToFacebook()
    {
        if (takePicture)
        {
            string imagePath = Application.persistentDataPath + "/" + "Screenshot.png";
            StartCoroutine(UploadFile(imagePath, (success, url) => {

                Debug.Log("Image uploaded:" + success + "\nImage URL:" + url);

                DialogBox.CloseCurrentDialog();

                if (success)
                {
					string text = string.Empty;

					// In a benchmark race the statistics text reports the frame rate instead of a
					// place.
					if ( RaceStatsPanel.activeSelf ) {

						if (RaceSetUp.CurrentRace.Type != RaceSetupData.RaceType.BENCHMARK) {
						
							text = "I have just finished on " + playerPositionOnFinish + " position at " + TrackData.Script.Regions[RaceSetUp.CurrentRace.Region].Divisions[RaceSetUp.CurrentRace.Division].Name + "! Could you beat me on this one?";
						} else {
						
							text = GamePlay.FPS.ToString ("00") + " FPS on Formula Career!";
						}

					} else if ( AchivementsPanel.activeSelf ) {

						if (!string.IsNullOrEmpty (UnlockedTrackName)) {
							text = "I have just unlocked " + UnlockedTrackName + "! Go download Formula Career for free now!";
						} else if (!string.IsNullOrEmpty (UnlockedVehicleName)) {
							text = "I have just unlocked " + UnlockedVehicleName + "! Do you think you could beat me now?";
						}
					}

					GameObject.Find("SocialNetworks").GetComponent<SocialNetworksUtillity>().Share(SocialNetworksUtillity.ShareLink, SocialNetworksUtillity.ShareTitle, text, url, string.Empty);
                }
                else
                {
                    DialogBox.ShowOneButtonDialog("Warning", "Upload failed!", null, "OK");
                }
            }));

            // Resets the unlock names and the flag so a later share starts again from the
            // fixed-link path.
            UnlockedTrackName = string.Empty;
            UnlockedVehicleName = string.Empty;

            takePicture = false;

            RaceStatsSharePanel.SetActive(false);
            AchivementsSharePanel.SetActive(false);
        }
        else
        {
            if (RaceStatsSharePanel.activeSelf)
            {
				GameObject.Find("SocialNetworks").GetComponent<SocialNetworksUtillity>().Share(SocialNetworksUtillity.ShareLink, SocialNetworksUtillity.ShareTitle, "I have just finished on " + playerPositionOnFinish + " position at " + TrackData.Script.Regions[RaceSetUp.CurrentRace.Region].Divisions[RaceSetUp.CurrentRace.Division].Name + "! Could you beat me on this one?", SocialNetworksUtillity.SharePictureLink, string.Empty);
			
                RaceStatsSharePanel.SetActive(false);

            }
            else if (!string.IsNullOrEmpty(UnlockedTrackName))
            {
				GameObject.Find("SocialNetworks").GetComponent<SocialNetworksUtillity>().Share(SocialNetworksUtillity.ShareLink, SocialNetworksUtillity.ShareTitle, "I have just unlocked " + UnlockedTrackName + "! Go download Formula Career for free now!", SocialNetworksUtillity.SharePictureLink, string.Empty);

                UnlockedTrackName = string.Empty;

                AchivementsSharePanel.SetActive(false);

            }
            else if (!string.IsNullOrEmpty(UnlockedVehicleName))
            {
				GameObject.Find("SocialNetworks").GetComponent<SocialNetworksUtillity>().Share(SocialNetworksUtillity.ShareLink, SocialNetworksUtillity.ShareTitle, "I have just unlocked the " + UnlockedVehicleName + "! Do you think you could beat me now?", SocialNetworksUtillity.SharePictureLink, string.Empty);

                UnlockedVehicleName = string.Empty;

                AchivementsSharePanel.SetActive(false);

            }
        }
    }

    #region Upgrade
    [HeaderAttribute("Upgrade")]
    public GameObject PausePanel;

    #endregion

    #region RaceStatistic
    [HeaderAttribute("RaceStatistic")]
    public GameObject StatisticPanel;
    public GameObject ResultsList, RaceStatsPanel, AchivementsPanel;
    #endregion

    #region Pause
    /// <summary>
    /// Setting timeScale to 0 freezes time-scaled updates and Time.deltaTime; Resume, Restart and
    /// Exit all set it back to 1.
    /// </summary>
    public void Pause_Click()
    {
        Time.timeScale = 0f;

        PausePanel.SetActive(true);

        GameObject vehicle = PausePanel.transform.FindChild("Vehicle").gameObject;

        // The intro race hides the vehicle preview; other races show the selected vehicle's image
        // and name.
        if (RaceSetUp.CurrentRace.Type == RaceSetupData.RaceType.INTRO) {

			vehicle.transform.FindChild ("Image").GetComponent<Image> ().gameObject.SetActive (false);
			vehicle.transform.FindChild ("Text").GetComponent<Text> ().gameObject.SetActive (false);

		} else {

			vehicle.transform.FindChild ("Image").GetComponent<Image> ().gameObject.SetActive (true);
			vehicle.transform.FindChild ("Text").GetComponent<Text> ().gameObject.SetActive (true);

			vehicle.transform.FindChild("Image").GetComponent<Image>().sprite = PlayerData.SelectedVehicleImage;
			vehicle.transform.FindChild("Text").GetComponent<Text>().text = Vehicle.GetName(PlayerData.SelectedVehicle.Model);
		}
    }

    public void Resume_Click()
    {
        Time.timeScale = 1f;

        PausePanel.SetActive(false);
    }

    /// <summary>
    /// timeScale is global and keeps its value across a scene load, so it is restored before the
    /// scene reloads, and GamePlay.EndRace runs first.
    /// </summary>
    public void Restart_Click()
    {
        Time.timeScale = 1f;

        PausePanel.SetActive(false);

        FindObjectOfType<GamePlay>().EndRace();

        Application.LoadLevel(Application.loadedLevel);
    }

    /// <summary>
    /// Marks the player's vehicle as finished and simulates the finish. timeScale is restored
    /// because the finish sequence in Update advances finishTime by Time.deltaTime, which stays 0
    /// while paused.
    /// </summary>
    public void Exit_Click()
    {
        LapCounter.VehicleFinish(PlayerVehicle.gameObject, true);
        LapCounter.SimulateFinish();

        Time.timeScale = 1f;

        PausePanel.SetActive(false);
    }

    #endregion

    #region Controls

    GameControls controls;
	MobileInput mobile;

	/// <summary>
	/// Publishes the instance through Script, shows the FPS label only in benchmark races and
	/// preloads an interstitial for the end of the race.
	/// </summary>
	void Awake ()
	{
		Script = this;

		ResetPositionPanel.SetActive (false);
		FPS.gameObject.SetActive (RaceSetUp.CurrentRace.Type == RaceSetupData.RaceType.BENCHMARK);

        AdmobAdListener.ForCredits = true;
        AdmobAd.Instance().LoadInterstitialAd(true);
    }

	/// <summary>
	/// The input forwarders below use these cached objects, so a GameControls and a MobileInput
	/// must exist in the scene.
	/// </summary>
	void Start ()
	{
		controls = FindObjectOfType<GameControls> ();
		mobile = FindObjectOfType<MobileInput> ();
	}

	/// <summary>
	/// A tap first skips the finish camera if it is playing; otherwise it starts any
	/// non-multiplayer race, since multiplayer starts through IntroAnimationsFinished.
	/// </summary>
	public void StartRace_Click ()
	{
		if (FindObjectOfType<FinishCamera>() != null && FindObjectOfType<FinishCamera>().IsPlaying) {
			
			FindObjectOfType<FinishCamera>().StopPlaying();

		} else if (RaceSetUp.CurrentRace.Type != RaceSetupData.RaceType.MULTYPLAYER) {
		
			GamePlay.StartRace ();
		}
	}

	public void SetAcceleration (float v)
	{

		mobile.SetAccel (v);
	}

	public void SetBrake (float v)
	{
		mobile.SetBrake (v);
	}

	public void SetSteeer (float v)
	{
		mobile.SetSteer (v);
	}

	public void ChangeCamera ()
	{
		controls.ChangeCamera ();	
	}

	public void ChangeControls ()
	{
		controls.ChangeControls ();
	}

	public void Brake (bool pressed)
	{
		controls.Brake (pressed);
	}

	public void OfferResetPosition (bool show)
	{
	}
	
	internal void ShowLoadingPanel (bool show)
	{
		LoadingMask.SetActive (show);
	}

	/// <summary>
	/// The on-screen controls and the brake panel are shown one at a time.
	/// </summary>
	public void DisplayControls (bool gui)
	{

		GUIControls.SetActive (gui);
		BrakePanel.SetActive (!gui);
	}

	/// <summary>
	/// Only the player's vehicle updates the label; 83.456 seconds shows "BEST LAP: 01:23.456".
	/// </summary>
	public void SetBestTime (GameObject vehicle, float time)
	{
		if (PlayerVehicle.gameObject == vehicle) {

			TimeSpan t = System.TimeSpan.FromSeconds (time);

			BestTime.text = string.Format ("BEST LAP: {0}:{1}.{2}", t.Minutes.ToString ("00"), t.Seconds.ToString ("00"), t.Milliseconds.ToString ("000"));
		}
	}
   
    public void SetSemaphore (int step)
	{
		// The last child of Semaphore is hidden on every call.
		Semaphore.GetChild (Semaphore.childCount - 1).gameObject.SetActive (false);

		// Steps count down: step 5 whitens child 0 and step 1 whitens child 4. Any other step,
		// such as 0, hides the whole semaphore and the start touch prompt.
		switch (step) {
		case 5:
			Semaphore.GetChild (0).GetComponent<Image> ().color = Color.white;
			break;
		case 4:
			Semaphore.GetChild (1).GetComponent<Image> ().color = Color.white;
			break;
		case 3:
			Semaphore.GetChild (2).GetComponent<Image> ().color = Color.white;
			break;
		case 2:
			Semaphore.GetChild (3).GetComponent<Image> ().color = Color.white;
			break;
		case 1:
			Semaphore.GetChild (4).GetComponent<Image> ().color = Color.white;
			break;
		default :
			Semaphore.gameObject.SetActive (false);
			StartTouch.SetActive (false);
			break;
		}
	}

	#endregion
	
	void Update ()
	{
		float speed = 0;

		// Nothing race-related is updated until the race is set up and the player vehicle is
		// assigned.
		if (RaceSetUp.IsSetUp && PlayerVehicle != null) {

			if (!GamePlay.FinishedRace) {				

				int position = LapCounter.GetPosition (PlayerVehicle.gameObject);

                // velMag times 3.6 gives km/h if velMag is in metres per second; 50 gives "180
                // KPH".
                speed = PlayerVehicle.velMag * 3.6f;

				CurrentSpeed.text = speed.ToString ("0") + " KPH";
				CurrentPosition.text = "POS: " + (position).ToString () + "/" + RaceSetUp.Vehicles.Count.ToString ();
				RaceTime.text = "TIME: " + HelperFunctions.GetTimeFromSeconds (LapCounter.GetLapTime (PlayerVehicle.gameObject));
				int lap = PlayerRacerData.Laps;
				// Fast lap races have no lap total, so only the current lap is shown.
				if (RaceSetUp.CurrentRace.Type != RaceSetupData.RaceType.FASTLAP) {
					LapText.text = string.Format ("{0}/{1}", lap, RaceSetUp.CurrentRace.NumberOfLaps);
				} else {
					LapText.text = string.Format ("{0}", lap);
				}
				SetUpPositions (position, RaceSetUp.Vehicles.Count, LapCounter.GetDriverNamesByPositions ());
			} else {
			
				StartTouch.SetActive (false);
				Semaphore.gameObject.SetActive (false);
                RaceHUDPanel.SetActive(false);

                // Shows the finishing place for 3 seconds, and the return skips the rest of
                // Update. After that finishTime no longer grows, so the next branch runs on every
                // later frame while the race stays finished.
                if (finishTime < 3f) {

					finishTime += Time.deltaTime;
					Message.SetActive (true);
					// Position is zero-based, so Position 0 reads "1".
					MessageText.text = "YOU FINISHED ON " + (PlayerRacerData.Dnf ? "DNF" : (PlayerRacerData.Position + 1).ToString ()) + " PLACE";
					playerPositionOnFinish = (PlayerRacerData.Dnf ? "DNF" : (PlayerRacerData.Position + 1).ToString ());
					return;

				} else {

					Message.SetActive (false);
					RaceSetUp.FinishedRace ();
					StatisticPanel.SetActive (true);
					DrawRaceResults ();
				}
			}
		}

		// Keeps the statistics hidden whenever the achievements panel is up.
		if (AchivementsPanel.activeSelf) {
			
			RaceStatsPanel.SetActive (false);
		}

		FPS.text = "FPS:" + GamePlay.FPS.ToString ("00");
	}

	/// <summary>
	/// Assigned at runtime by other code; Update and Next_Click read its Laps, Position and Dnf.
	/// </summary>
	[NonSerialized]
	public RaceSetupData.RacerData PlayerRacerData;

	void DrawRaceResults ()
	{
		// Only racers with a position of 0 or more are listed, ordered by that position.
		RaceSetupData.RacerData[] racers = RaceSetUp.CurrentRace.Drivers.Where (t => t.Position > -1).OrderBy (t => t.Position).ToArray ();
		// Child 0 of ResultsList is left untouched and row i shows racer i-1. With 10 children and
		// 6 racers, rows 1 to 6 are filled and rows 7 to 9 hidden; racers beyond the last row are
		// not shown.
		for (int i = 1; i < ResultsList.transform.childCount; i++) {

			if (i-1 < racers.Length) {

				ResultsList.transform.GetChild (i).gameObject.SetActive (true);
				ResultsList.transform.GetChild (i).gameObject.transform.FindChild ("Position").gameObject.transform.FindChild ("Text").GetComponent<Text> ().text = i.ToString ().ToUpper ();
				ResultsList.transform.GetChild (i).gameObject.transform.FindChild ("Driver").gameObject.transform.FindChild ("Text").GetComponent<Text> ().text = racers [i-1].Name.ToUpper ();
				ResultsList.transform.GetChild (i).gameObject.transform.FindChild ("Best").gameObject.transform.FindChild ("Text").GetComponent<Text> ().text = HelperFunctions.GetTimeFromSeconds (racers [i-1].BestTime).ToUpper ();
				ResultsList.transform.GetChild (i).gameObject.transform.FindChild ("Time").gameObject.transform.FindChild ("Text").GetComponent<Text> ().text = HelperFunctions.GetTimeFromSeconds (racers [i-1].TottalTime).ToUpper ();
				ResultsList.transform.GetChild (i).gameObject.transform.FindChild ("Team").gameObject.transform.FindChild ("Text").GetComponent<Text> ().text = racers [i-1].Team.ToUpper ();
				ResultsList.transform.GetChild (i).gameObject.transform.FindChild ("Flag").transform.GetChild (0).gameObject.GetComponent<Image> ().sprite = CountryData.Script.GetCountryData (racers [i-1].Nationality).Flag;
				ResultsList.transform.GetChild (i).gameObject.transform.FindChild ("Flag").transform.GetChild (0).gameObject.GetComponent<Image> ().color = Color.white;

				string points = "/";

				// Points are shown only in career races, from the zero-based place; other types
				// show "/". The player's row also records playerPoints for Next_Click.
				if (RaceSetUp.CurrentRace.Type == RaceSetupData.RaceType.CAREER) {

					points = HelperFunctions.GetPoints (i-1).ToString ();

					if (racers [i-1].Player) {

						playerPoints = HelperFunctions.GetPoints (i-1);
					}
				}

				ResultsList.transform.GetChild (i).gameObject.transform.FindChild ("Points").gameObject.transform.FindChild ("Text").GetComponent<Text> ().text = points.ToUpper ();


			} else {

				ResultsList.transform.GetChild (i).gameObject.SetActive (false);
			}
		}

	}

	/// <summary>
	/// Shows a three-name window around the 1-based playerPosition, with zero-based indices into
	/// players. Position 1 shows names 0 to 2 with the first highlighted; last of 5 shows 2 to 4
	/// with the third highlighted; position 3 shows 1 to 3 with the middle highlighted.
	/// </summary>
	void SetUpPositions (int playerPosition, int numberOfVehicles, string[] players)
	{
		if (playerPosition == 1) {

			PositionImage1.color = PositionHighLightColor;
			PositionImage2.color = Color.black;
			PositionImage3.color = Color.black;

			SetUpPositions (0, 1, 2, players);
		

		} else if (playerPosition == numberOfVehicles) {

			PositionImage1.color = Color.black;
			PositionImage2.color = Color.black;
			PositionImage3.color = PositionHighLightColor;

			SetUpPositions (playerPosition - 3, playerPosition - 2, playerPosition - 1, players);

		} else {

			PositionImage1.color = Color.black;
			PositionImage2.color = PositionHighLightColor;
			PositionImage3.color = Color.black;

			SetUpPositions (playerPosition - 2, playerPosition - 1, playerPosition, players);

		}

		PositionImage2.gameObject.SetActive (players.Length > 1);
		PositionImage3.gameObject.SetActive (players.Length > 2);
	}

	void SetUpPositions (int first, int second, int third, string[] players)
	{
		// A slot is written only when its index is in range; otherwise it keeps its earlier text.
		if (first > -1 && first < players.Length) {
			Position1.text = players [first];
		}

		if ((second > -1 && second < players.Length) || players.Length == 2) {
			Position2.text = players [second];
		}

		if (third > -1 && third < players.Length) {
			Position3.text = players [third];
		}

		// The second and third slots are hidden when there are fewer than 2 or 3 names.
		Position2.gameObject.SetActive (players.Length > 1);
		Position3.gameObject.SetActive (players.Length > 2);
	}
}
