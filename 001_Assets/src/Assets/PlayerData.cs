/*
 * Keeps the signed-in player's profile as a lazily loaded static record. Its properties mostly
 * read through playerData, and most setters write a field and then call SavePlayerData straight
 * away. While UserManager.LoadPlayerData runs, the playerData getter hands out a blank
 * placeholder; the loaded record is swapped in through the setter once the callback fires. Career
 * results live in CareerProgress, with one points array per race of a region and division, indexed
 * with the player at 0 and AI drivers after. GetCarrerStatus, SaveRace and GetNextCarrerRace all
 * rely on that layout. SavePlayerData runs one upload at a time and merges any calls made during a
 * save into a single follow-up save.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ServerlessBackend;
using ServerlessBackend.Data;
using System.IO;
using UnityEngine;

public static class PlayerData
{
	/// <summary>
	/// Backing store for the player record; null until first access or after ReloadData, which
	/// forces a fresh load.
	/// </summary>
	private static ServerlessBackend.Data.Data<PlayerDataSerializable> storage;

	public static string Id {
		get { return playerData.PlayerId; }
		set { playerData.PlayerId = value; SavePlayerData (); }
	}

	public static string Password {
		get { return playerData.PlayerPassword; }
		set { playerData.PlayerPassword = value; SavePlayerData (); }
	}
	/// <summary>
	/// Cached sprite decoded from the stored picture bytes; cleared when the record is reset or
	/// reloaded.
	/// </summary>
	private static UnityEngine.Sprite driverImage = null;

	/// <summary>
	/// Built once on the first load and reused for every later LoadPlayerData call.
	/// </summary>
	static Action<PlayerDataSerializable> loadedDataCallback;

	/// <summary>
	/// Non-null only while a load is pending; the getter returns this blank record until the
	/// callback clears it.
	/// </summary>
	private static PlayerDataSerializable PlayerDataIsLoading = null;

	/// <summary>
	/// Every other property goes through here, so the first read can start a server load and return
	/// a placeholder.
	/// </summary>
	public static PlayerDataSerializable playerData {
		get {
			if (PlayerDataIsLoading != null) {
				return PlayerDataIsLoading;
			}
			// A reload happens when there is no store or item, or when the cached record belongs
			// to a different user id than the current connection.
			if (storage == null || storage.GetItem () == null || storage.GetItem ().PlayerId != Networking.ConnectionManager.UserId) {
				// The existing store is reused if present; only its item is replaced by an empty
				// record.
				storage = storage ?? new ServerlessBackend.Data.Data<PlayerDataSerializable> ();
				storage.Item = new PlayerDataSerializable ();
				PlayerDataIsLoading = storage.Item;

				if (loadedDataCallback == null) {

					loadedDataCallback = (data) => {
						// The setter runs first, so the loaded record is stored before the loading
						// flag is cleared.
						playerData = data;
						PlayerDataIsLoading = null;
						// On the home menu the splash screen stays blocked until the record
						// arrives, and is released here.
						if (Application.loadedLevelName == "HomeMenu") {
							GameObject.FindObjectOfType<HomeScreenMenu>().UnblockSplashScreen();
						}
					};
				}

				UserManager.LoadPlayerData (loadedDataCallback);
			}
			return storage.Item;

		} 
		set {
			// Records whose PlayerId differs from the current user id are ignored without any
			// effect.
			if (value == null || value.PlayerId == Networking.ConnectionManager.UserId) {
				// Null means reset: the record gets a new random id so it no longer matches the
				// user, loses its picture, and all local data is wiped.
				if (value == null) {
					if (storage.Item != null) {
						storage.Item.PlayerId = Guid.NewGuid ().ToString ();
						storage.Item.PlayerPictureId = string.Empty;
						storage.Item.SetPlayerPicture (new byte[0]);
					}
					driverImage = null;
					DeletePlayerData ();
				} else {
					storage.Item = value;
					// The menus are refreshed one second later, not straight away.
					Coroutiner.RunCoroutine (UpdateGuiAfterTime (1));
				}
			}
		}
	}

	/// <summary>
	/// Waits for the given seconds (no wait when zero or less), then asks every Menu in the scene
	/// to redraw.
	/// </summary>
	static IEnumerator UpdateGuiAfterTime(float time)
	{
		if (time > 0) {
			yield return new UnityEngine.WaitForSeconds (time);
		}

		var menuScripts = GameObject.FindObjectsOfType<Menu> ();
		foreach (var m in menuScripts) {
			m.UpdateGUI ();
		}
	}

	private static ServerlessBackend.Data.Data<RaceSetupData> _raceStorage;

	/// <summary>
	/// Created on first use; ReloadData drops it.
	/// </summary>
	static ServerlessBackend.Data.Data<RaceSetupData> raceStorage
	{
		get{
		if (_raceStorage == null) {
			_raceStorage = new ServerlessBackend.Data.Data<RaceSetupData> ();
		}
		return _raceStorage;
		}
	}

	/// <summary>
	/// The vehicle list inside the record; entries can exist for models that are not bought.
	/// </summary>
	static List<VehicleSerializableData> Vehicles {
		get { return playerData.Vehicles; }
	}

	#region Player

	public static string FirstName {
		get { return playerData.FirstName; }
		set { playerData.FirstName = value; SavePlayerData (); }
	}

	public static string LastName {
		get { return playerData.LastName; }
		set { playerData.LastName = value; SavePlayerData (); }
	}

	public static string Nationality {
		get { return playerData.Nationality; }
		set { playerData.Nationality = value; SavePlayerData (); }
	}

	public static int Number {
		get { return playerData.Number; }
		set { playerData.Number = value; SavePlayerData (); }
	}

	public static ulong Credits {
		get { return playerData.Credits; }
		// Credits and cups have private setters and change only through CreditsTransaction and
		// CupsTransaction.
		private set { playerData.Credits = value; SavePlayerData (); }
	}

	public static ulong CreditsEarned {
		get { return playerData.CreditsEarned; }
		private set { playerData.CreditsEarned = value; SavePlayerData (); }
	}

	public static ulong CreditsSpent {
		get { return playerData.CreditsSpent; }
		private set { playerData.CreditsSpent = value; SavePlayerData (); }
	}

	public static ulong Cups {
		get { return playerData.Cups; }
		private set { playerData.Cups = value; SavePlayerData (); }
	}

	public static ulong CupsEarned {
		get { return playerData.CupsEarned; }
		private set { playerData.CupsEarned = value; SavePlayerData (); }
	}

	public static ulong CupsSpent {
		get { return playerData.CupsSpent; }
		private set { playerData.CupsSpent = value; SavePlayerData (); }
	}

	public static string TeamName {
		get { return playerData.TeamName; }
		set { playerData.TeamName = value; SavePlayerData (); }
	}

	/// <summary>
	/// A driver number of -1 means no driver has been created; CreateDriver only stores numbers
	/// from 1 to 99.
	/// </summary>
	public static bool IsLicenced {
		get {
			return(!string.IsNullOrEmpty (FirstName) &&
			!string.IsNullOrEmpty (LastName) &&
			!string.IsNullOrEmpty (Nationality) &&
			Number != -1);
		}
	}

	public static bool IsCareerStarted {
		// A region of -1 means no career has been chosen yet.
		get { return SelectedRegion != -1; }
	}


	public static int SelectedRegion {
		get { return playerData.SelectedRegion; }
		private set { playerData.SelectedRegion = value; SavePlayerData (); }
	}

	public static int CurrentDivision {
		get { return playerData.CurrentDivision; }
		private set { playerData.CurrentDivision = value; SavePlayerData (); }
	}

	public static int CurrentRace {
		get { return playerData.CurrentRace; }
		private set { playerData.CurrentRace = value; SavePlayerData (); }
	}

	public static Sprite PlayerImage {
		get { 
			// Decodes only when nothing is cached and picture bytes exist. For example, an empty
			// byte array leaves the result null.
			if (driverImage == null && playerData.GetPlayerPucture (true).Length > 0) {
				// The starting 100x100 size is replaced by the decoded image's own size.
				Texture2D texture = new Texture2D (100, 100);

				// A failed decode returns null without caching, so the next read tries again.
				if (!texture.LoadImage (playerData.GetPlayerPucture (true)))
					return null;
				driverImage = Sprite.Create (texture, new Rect (0, 0, texture.width, texture.height), Vector2.zero);

			}
			return driverImage;
		}
		set { 
			// A null sprite is ignored; a real one is cached, stored as PNG bytes and saved.
			if (value != null) {
				driverImage = value;
				playerData.SetPlayerPicture (value.texture.EncodeToPNG ());
				SavePlayerData ();
			}
		}
	}

	public static int NumberOfVehicles {
		get { return Vehicles.Where (t => t.Bought == true).Count (); }
	}

	/// <summary>
	/// One fuel bar regenerates every three hours.
	/// </summary>
	private static readonly TimeSpan REFUEL_TIME = new TimeSpan(3, 0, 0);

	public static int Fuel {
		get {
			DateTime then = DateTime.FromFileTimeUtc (playerData.FuelRefilledTimestamp);
			DateTime now = DateTime.UtcNow;
			// Regeneration is worked out lazily when fuel is read. For example, 7 hours elapsed
			// gives 2 bars; the timestamp moves forward 6 hours, so the remaining hour counts
			// toward the next bar. Exactly 3 hours does not pass the strict check.
			if (now - then > REFUEL_TIME) {
				int bars = (int)((now - then).Ticks / REFUEL_TIME.Ticks);
				playerData.FuelBars += bars;
				// Bars are capped at MaxFuelBars however long the player was away.
				playerData.FuelBars = Mathf.Clamp (playerData.FuelBars, 0, playerData.MaxFuelBars);
				playerData.FuelRefilledTimestamp = then.AddTicks (bars * REFUEL_TIME.Ticks).ToFileTimeUtc ();
				SavePlayerData ();
			}
			return playerData.FuelBars;
		}
		set { playerData.FuelBars = Mathf.Clamp (value, 0, playerData.MaxFuelBars); SavePlayerData (); }
	}

	public static int MaxFuel {
		get { return playerData.MaxFuelBars; }
		set { playerData.MaxFuelBars = value; SavePlayerData (); }
	}

	public static TimeSpan FuleRefillTime {
		get
		{
			// A full tank reports the whole three-hour period.
			if (playerData.FuelBars == playerData.MaxFuelBars) {
				return REFUEL_TIME;
			}

			DateTime then = DateTime.FromFileTimeUtc (playerData.FuelRefilledTimestamp);
			DateTime now = DateTime.UtcNow;
			TimeSpan timeAlreadyShown = now - then;
			// Returns three hours minus one minute less than the elapsed time. For example, 1 hour
			// elapsed gives 2 hours 1 minute.
			return REFUEL_TIME - (timeAlreadyShown - new TimeSpan (0, 1, 0));
		}
	}

	public static ulong Experience {
		get { return playerData.Experience; }
		set { playerData.Experience = value; SavePlayerData (); }
	}

	public static ulong MPPoints {
		get { return playerData.MPPoints; }
		set { playerData.MPPoints = value; SavePlayerData (); }
	}

	public static VehicleSerializableData SelectedVehicle {
		// SingleOrDefault throws if more than one vehicle is selected, so the vehicle methods
		// below keep at most one entry selected.
		get { return Vehicles.SingleOrDefault (t => t.Selected); }
	}

	public static Sprite SelectedVehicleImage {
		get {
			if (SelectedVehicle == null)
				return null;

			return Vehicle.GetVehiclePicture (SelectedVehicle.Model);
		}
	}


	public static List<string> FriendIds {
		get {
			// A missing list is replaced by an empty one in memory without saving, so callers can
			// add to the result directly.
			var list = playerData.FriendIds ?? new List<string> ();
			playerData.FriendIds = list;
			return list;
		}
	}

	public static string FacebookId {
		get { return playerData.FacebookId; }
		set { playerData.FacebookId = value; SavePlayerData (); }
	}

	public static int NumberOfRaces {
		get { return playerData.NumberOfRaces; }
		set { playerData.NumberOfRaces = value; SavePlayerData (); }
	}

	public static int NumberOfBronzeMedals {
		get { return playerData.NumberOfBronzeMedals; }
		set { playerData.NumberOfBronzeMedals = value; SavePlayerData (); }
	}

	public static int NumberOfSilverMedals {
		get { return playerData.NumberOfSilverMedals; }
		set { playerData.NumberOfSilverMedals = value; SavePlayerData (); }
	}

	public static int NumberOfGoldMedals {
		get { return playerData.NumberOfGoldMedals; }
		set { playerData.NumberOfGoldMedals = value; SavePlayerData (); }
	}

	public static int NumberOfChampionships {
		get { return playerData.NumberOfChampionships; }
		set { playerData.NumberOfChampionships = value; SavePlayerData (); }
	}

	public static bool IsAdmin {
		get { return playerData.IsAdmin; }
		set { playerData.IsAdmin = value; SavePlayerData (); }
	}

	#endregion Player

	public static void ReloadData ()
	{

		// Dropping the store makes the next playerData read load the record again; race storage
		// and the picture cache are dropped too.
		storage = null;
		_raceStorage = null;
		driverImage = null;
	}

	/// <summary>
	/// Returns the message for the first failed check, or an empty string when all pass. Each
	/// argument must be non-null, since its Length is read. For example, "07" passes as 7, "100"
	/// gives the range message and "ab" gives the not-a-number message.
	/// </summary>
	public static string Validate (string firstName, string lastName, string nationality, string number)
	{
		int result;

		if (firstName.Length < 1) {
			return("Enter first name.");
		} else if (lastName.Length < 1) {
			return("Enter last name");
		} else if (nationality.Length < 1 || nationality == "Select nationality") {
			return("Select nationality");
		} else if (number.Length < 1) {
			return("Enter number");
		} else if (Int32.TryParse (number, out result)) {
			if (result < 1 || result > 99) {
				return("Invalid number range.");
			}
		} else {
			return("Driver number must be a number.");
		}
		return string.Empty;
	}

	public static string CreateDriver (string firstName, string lastName, string nationality, string number, Sprite image)
	{
		string validationResult = Validate (firstName, lastName, nationality, number);
		if (!string.IsNullOrEmpty (validationResult)) {
			return validationResult;
		}
	
		// Fields are written directly, not through the properties, so the new driver is saved once
		// at the end.
		playerData.FirstName = firstName;
		playerData.LastName = lastName;
		playerData.Nationality = nationality;
		playerData.Number = Int32.Parse (number);
		if (image != null) {
			playerData.SetPlayerPicture (image.texture.EncodeToPNG ());
		}
		SavePlayerData ();
		return string.Empty;
	}

	public static RaceSetupData.RacerData GetRacerStatisticData ()
	{
		// The true flag marks this entry as the player, which GetDefaultPosition uses to put the
		// player at index 0.
		return new RaceSetupData.RacerData (SelectedVehicle, true, FirstName + " " + LastName, TeamName, Nationality, Networking.ConnectionManager.UserId);
	}

	#region Career

	public static void SelectRegionAndDivision (int region, int division)
	{
		// Each setter saves on its own, so this makes three save requests; SavePlayerData merges
		// those made during a running save.
		SelectedRegion = region;
		CurrentDivision = division;
		CurrentRace = 0;
	}

	public static bool IsDivisionUnlocked (int region, int division)
	{
		// A division counts as unlocked once it has any entry in CareerProgress.
		return playerData.CareerProgress.ContainsKey (GetProgressKey (region, division));
	}

	public static void UnlockNextDivision (int region, int division)
	{
		// The division below the given one is unlocked. For example, (0, 2) unlocks "R0D1", and
		// division 0 unlocks nothing.
		division = division - 1;

		if (division < 0) {
			return;
		}

		// An existing entry is left as it is, so results already earned are never overwritten.
		if (!playerData.CareerProgress.ContainsKey (GetProgressKey (region, division))) {

			// Hack, this should use the div reg at hand when selecting div repertoire and not
			// using global variables
			int[][] progress = new int [TrackData.Script.GetDivision(region, division).Races.Length][];
			for (int i = 0; i < progress.Length; i++) {
				progress [i] = new int[0];
			}

			playerData.CareerProgress.Add (GetProgressKey (region, division), progress);
			SavePlayerData ();
		}
	}

	public static void UnlockDivision (int region, int division)
	{
		if (division < 0) {
			return;
		}

		if (!playerData.CareerProgress.ContainsKey (GetProgressKey (region, division))) {

			// Hack, this should use the div reg at hand when selecting div repertoire and not
			// using global variables
			int[][] progress = new int [TrackData.Script.GetDivision(region, division).Races.Length][];
			for (int i = 0; i < progress.Length; i++) {
				progress [i] = new int[0];
			}

			playerData.CareerProgress.Add (GetProgressKey (region, division), progress);
			SavePlayerData ();
		}
	}

	internal static bool IsDivisionFinished (int region, int division)
	{
		int[][] progress;
		if (playerData.CareerProgress.TryGetValue (GetProgressKey (region, division), out progress)) {
			for (int i = 0; i < progress.Length; i++) {
				// A race counts as done only when its points array holds more than one value; a
				// division with no entry is never finished.
				if (progress [i].Length <= 1) {
					return false;
				}
			}
			return true;
		}
		return false;
	}

	internal static void ClearDivisionProgress (int region, int division)
	{
		if (playerData != null && playerData.CareerProgress != null) {
			string key = GetProgressKey (region, division);
			// Unlocking again only after a removal puts back an empty progress entry. The division
			// stays unlocked with its results cleared, and divisions never unlocked stay locked.
			bool removed = playerData.CareerProgress.Remove (key);
			if (removed) {
				UnlockDivision (region, division);
			}
		}
	}

	public static bool IsTrackUnlocked (RaceTrack track)
	{
		return playerData.UnlockedTracks.Contains ((int)track);
	}

	public static List<RaceTrack> GetUnlockedTracks ()
	{
		var resultList = new List<RaceTrack> ();

		foreach(var t in playerData.UnlockedTracks) {
			// Each stored number is used as a 1-based index into TrackData.Script.Races.
			resultList.Add (TrackData.Script.Races [t - 1].Track);
		}

		resultList = resultList.Distinct ().ToList ();

		return resultList;
	}

	public static void UnlockTrack (RaceTrack track)
	{
		// Duplicates are allowed here; GetUnlockedTracks removes them with Distinct.
		playerData.UnlockedTracks.Add ((int)track);
		SavePlayerData ();
	}

	public static bool FinishedIntroRace ()
	{
		return NumberOfRaces > 0;
	}

	public static CareerStatus GetCarrerStatus (int region, int division)
	{
		CareerStatus carrerStatus = new CareerStatus ();
		// The player goes in at index 0 and AI drivers follow in division order, matching the
		// indices used by SaveRace and GetDefaultPosition.
		carrerStatus.Racers.Add (new CareerStatus.RacerData () { Racer = GetRacerStatisticData () });

		foreach (var drv in TrackData.Script.GetDivision (region, division).Drivers) {
			carrerStatus.Racers.Add (new CareerStatus.RacerData () { Racer = drv.GetRacerStatisticData (), Points = 0 });
		}

		int[][] points;
		if (playerData.CareerProgress.TryGetValue (GetProgressKey (region, division), out points)) {
			// Points are summed per index over finished races only. For example, with two AI
			// drivers and races [[25,18,15],[]], the player gets 25 and the AI get 18 and 15; the
			// empty second race is skipped.
			for (int i = 0; i < points.Length; i++) {
				if (points [i].Length <= 1) {
					continue;
				}
			
				for (int j = 0; j < points[i].Length; j++) {
					// Values past the number of racers are ignored.
					if (j >= carrerStatus.Racers.Count) {
						continue;
					}

					carrerStatus.Racers [j].Points += points [i] [j];
				}
			}
		}

		// Sorting happens only after summing, so the returned order is the standings, not the
		// index order.
		carrerStatus.Racers = carrerStatus.Racers.OrderByDescending (t => t.Points).ToList ();
		return carrerStatus;
	}

	public static float GetCareerProgress (int region, int division)
	{
		int[][] progress;
		if (playerData.CareerProgress.TryGetValue (GetProgressKey (region, division), out progress)) {
			int n = 0;
			for (int i = 0; i < progress.Length; i++) {
				if (progress [i].Length > 1) {
					n++;
				}
			}
			// The finished share of the division's races. For example, 2 results out of 5 races
			// gives 0.4.
			return (float)n / (float)progress.Length;
		}
		return 0f;
	}

	private static void UpdateCareerProgress (int region, int division, int track, int[] points)
	{
		int[][] progress;

		// A division without an entry gets a fresh one, so recording a result also unlocks it.
		if (!playerData.CareerProgress.TryGetValue (GetProgressKey (region, division), out progress)) {
			// Hack, this should use the div reg at hand when selecting div repertoire and not
			// using global variables
			progress = new int [TrackData.Script.GetDivision(region, division).Races.Length][];
			for (int i = 0; i < progress.Length; i++) {
				progress [i] = new int[0];
			}
		}
	
		progress [track] = points;
		// The entry is removed and added again under the same key so the dictionary holds the
		// updated array.
		playerData.CareerProgress.Remove (GetProgressKey (region, division));
		playerData.CareerProgress.Add (GetProgressKey (region, division), progress);
	
		SavePlayerData ();
	}

	private static string GetProgressKey (int region, int division)
	{
		// Builds keys like "R1D2" for region 1, division 2.
		return "R" + region + "D" + division;
	}

	public static bool CreditsTransaction (ulong value, bool add = true)
	{
		if (add) {
			// The values are unsigned, so overflow wraps around. A sum smaller than the balance
			// means it wrapped, and the transaction is refused unchanged.
			if (Credits + value < Credits) {
				return false;
			}
			// Balance and running total each save through their setters.
			Credits += value;
			CreditsEarned += value;
		} else {
			// Spending more than the balance wraps to a larger number and is refused. For example,
			// a balance of 50 and a cost of 80 returns false, so the balance never goes below
			// zero.
			if (Credits - value > Credits) {
				return false;
			}
			Credits -= value;
			CreditsSpent += value;
		}
		return true;
	}

	public static bool CupsTransaction (ulong value, bool add = true)
	{
		if (add) {
			// Same wrap-around checks as CreditsTransaction, applied to cups.
			if (Cups + value < Cups) {
				return false;
			}
			Cups += value;
			CupsEarned += value;
		} else {
			if (Cups - value > Cups) {
				return false;
			}
			Cups -= value;
			CupsSpent += value;
		}
		return true;
	}

	public static bool SpendFuel ()
	{
		// Reading Fuel first adds any bars regenerated since the last refill.
		if (Fuel < 1)
			return false;
		Fuel--;
		// Restarts the three-hour countdown from the moment of spending.
		playerData.FuelRefilledTimestamp = DateTime.UtcNow.ToFileTimeUtc ();
		return true;
	}

	public static RaceSetupData GetNextCarrerRace ()
	{
		// No career race exists without a division, or after the last race of the current
		// division.
		if (CurrentDivision == -1) {
			return null;
		}

		if (CurrentRace >= TrackData.Script.GetDivision (SelectedRegion, CurrentDivision).Races.Length) {
			return null;
		}

		// Get the design of the next race
		var carrerStatus = GetCarrerStatus (SelectedRegion, CurrentDivision).Racers.OrderByDescending (t => t.Points);
		RaceSetupData result = new RaceSetupData (){ Race = CurrentRace, Division = CurrentDivision, Region = SelectedRegion, 
										Type = RaceSetupData.RaceType.CAREER,
			Track = TrackData.Script.GetDivision(SelectedRegion, CurrentDivision).Races[CurrentRace]};
		
		// Division 0 is Hard, 1 is Medium, and 2 or any other value is Easy.
		switch (CurrentDivision) {
		case 0:
			result.Difficulty = RaceSetupData.RaceDifficulty.Hard;
			break;
		case 1:
			result.Difficulty = RaceSetupData.RaceDifficulty.Medium;
			break;
		case 2:
			result.Difficulty = RaceSetupData.RaceDifficulty.Easy;
			break;
		default:
			result.Difficulty = RaceSetupData.RaceDifficulty.Easy;
			break;
		}


		// Drivers are added in current standings order, leader first.
		foreach (var c in carrerStatus) {
			result.Drivers.Add (c.Racer);
		}

		return result;
	}

	public static void SaveRace (RaceSetupData race)
	{
		if (race.Type == RaceSetupData.RaceType.CAREER) {
			// Career progress moves to the race after the one just finished.
			CurrentRace = race.Race + 1;
			CurrentDivision = race.Division;
			SelectedRegion = race.Region;
		
			// One slot per driver, indexed by default position (player 0, AI i+1) so it lines up
			// with GetCarrerStatus. Drivers not found keep 0 points.
			int[] points = new int [race.Drivers.Count];
			foreach (var driver in race.Drivers) {
				int defaultPosition = GetDefaultPosition (driver, race.Region, race.Division);
				if (defaultPosition != -1) {
					points [defaultPosition] = HelperFunctions.GetPoints (driver.Position);
				}
			}

			UpdateCareerProgress (race.Region, race.Division, race.Race, points);
		
		}

		// The race setup is stored for every race type, not only career races.
		raceStorage.SetItem (race);

		Coroutiner.RunCoroutine (raceStorage.Save ());
	}

	private static int GetDefaultPosition (RaceSetupData.RacerData driver, int region, int division)
	{
		if (driver.Player) {
			return 0;
		} else {
			TrackData.AIDriver[] drivers = TrackData.Script.GetDivision (region, division).Drivers;
			for (int i = 0; i < drivers.Length; i++) {
				// Matched by name; the first AI driver with that name wins, and -1 means no match.
				if (drivers [i].Name.Equals (driver.Name)) {
					return i + 1;
				}
			}
		}
		return -1;
	}

	#endregion

	public static VehicleSerializableData GetVehicleData (Vehicle.VehicleModel model)
	{
		// A model without an entry gets a new one, added to the list without saving.
		var data = Vehicles.SingleOrDefault (t => t.Model == model);

		if (data == null) {
			data = new VehicleSerializableData (model);
		}

		if (!Vehicles.Contains (data)) {
			Vehicles.Add (data);
		}

		// The caller gets GetCopy's result rather than the list entry; changes are stored through
		// SetVehicleData.
		return data.GetCopy ();

	}

	public static void SelectVehicleModel (Vehicle.VehicleModel model)
	{
		var vehicle = Vehicles.SingleOrDefault (t => t.Selected);

		// Deselecting the old vehicle first keeps at most one selected entry, which
		// SelectedVehicle's SingleOrDefault needs.
		if (vehicle != null) {
			vehicle.Deselect ();
			SetVehicleData (vehicle);
		}

		var newVehicle = GetVehicleData (model);
		newVehicle.Select ();
		SetVehicleData (newVehicle);

	}

	public static void SetVehicleData (VehicleSerializableData newData)
	{
		// If the incoming data is selected, the currently selected entry is deselected before
		// storing.
		if (newData.Selected && SelectedVehicle != null) {
			var vehicle = SelectedVehicle;
			vehicle.Deselect ();
			SetVehicleData (newData);
		}

		// Any entry of the same model is replaced, so the list holds at most one entry per model;
		// the new data goes to the end.
		var oldData = Vehicles.SingleOrDefault (t => t.Model == newData.Model);

		if (oldData != null) {
			Vehicles.Remove (oldData);
		}

		Vehicles.Add (newData);
		SavePlayerData ();
	}

	public static void AddFriend (string friendId)
	{
		var list = FriendIds;
		// Duplicates and the player's own id are skipped, and a save happens only when the list
		// changes.
		if (!list.Contains (friendId) && friendId != playerData.PlayerId) {
			list.Add (friendId);
			SavePlayerData ();
		}
	}

	public static void RemoveAllFriendRequests ()
	{
		// A null list is turned back into an empty one by the FriendIds getter.
		playerData.FriendIds = null;
		SavePlayerData ();
	}


	/// <summary>
	/// These three fields merge saves: while one upload runs, further requests only set the flag
	/// and queue their callbacks.
	/// </summary>
	private static bool savePlayerDataAgain = false;
	private static bool savePlayerDataInProgress = false;
	private static Action savePlayerDataAgainCallback = null;

	public static void SavePlayerData (Action callback = null)
	{
		// However many calls arrive during a save, they lead to one follow-up save that runs all
		// their callbacks.
		if (savePlayerDataInProgress) {
			savePlayerDataAgain = true;
			savePlayerDataAgainCallback += callback;
		} else {
			DoSavePlayerData (callback);
		}
	}
	
	static void DoSavePlayerData (Action callback)
	{
		if (storage == null) {
			storage = new ServerlessBackend.Data.Data<PlayerDataSerializable> ();
			storage.Item = playerData;
		}
	
		// Nothing is uploaded unless the user id contains "@" and the stored record belongs to
		// that user. The callback still runs at once and the in-progress flag is cleared.
		if (!Networking.ConnectionManager.UserId.Contains ("@") || storage.GetItem () == null || Networking.ConnectionManager.UserId != storage.GetItem ().PlayerId) {
			savePlayerDataInProgress = false;
			if (callback != null) {
				callback ();
			}
		
			return;
		}
		savePlayerDataInProgress = true;
		Action innerCallback = () => {
			// Queued callbacks join this one, so they run after the follow-up save finishes.
			if (savePlayerDataAgain) {
				savePlayerDataAgain = false;
				callback += savePlayerDataAgainCallback;
				savePlayerDataAgainCallback = null;
				DoSavePlayerData(callback);
			} else {
				savePlayerDataInProgress = false;
				if (callback != null) {
					callback ();
				}
			}
		};


		Action doSave = delegate() {
		
			// The record is uploaded only once a driver first name exists; otherwise the chain
			// finishes without writing.
			if (storage != null && storage.Item != null && !string.IsNullOrEmpty (storage.Item.FirstName)) {
				storage.Changed = true;
				Coroutiner.RunCoroutine (storage.Save (), () => {
					innerCallback ();
				});
			} else {
				innerCallback();
			}
		};
	
		byte[] data = storage.GetItem ().GetPlayerPucture (true);
	
		// A new or changed picture is uploaded first, reusing the existing picture id, so the
		// record saved next can refer to it.
		if (data != null && data.Length > 0 && storage.GetItem ().IsPictureDatachanged()) {
			var binaryStorage = new ServerlessBackend.Data.Data<BinaryData> ();
			binaryStorage.SetItem (new BinaryData (){ Data = data, _id = storage.GetItem ().PlayerPictureId });
		
			Coroutiner.RunCoroutine (binaryStorage.Save (), () => {
				// On success the returned id becomes PlayerPictureId. On failure the old id is
				// kept, and the record is saved in both cases.
				if (binaryStorage.LastOpResult.Success) {
					var original = storage.GetItem ();
					original.PlayerPictureId = binaryStorage.Id;
					storage.SetItem (original);
				}
				doSave ();
			}
			);
		} else {
			doSave ();
		}

	}

	public static void DeletePlayerData ()
	{
		// Clears every PlayerPrefs key and then the whole persistent data folder, including the
		// folder itself.
		PlayerPrefs.DeleteAll ();

		DirectoryInfo directory = new DirectoryInfo (Application.persistentDataPath);

		if (directory.Exists) {
			DeleteDirectory (Application.persistentDataPath);
			Debug.Log ("All files and folders have been deleted.");
		} else {
			Debug.Log ("Folder doesn't exist.");
		}
	}

	// Deletes a directory, all its files and the directory itself:
	
	private static void DeleteDirectory (string target_dir)
	{
		// Files are deleted first, then subfolders recursively, then the folder itself.
		string[] files = Directory.GetFiles (target_dir);
		string[] dirs = Directory.GetDirectories (target_dir);
	
		foreach (string file in files) {
			if (File.Exists (file)) {
				// Attributes are reset to Normal first so files such as read-only ones can be
				// deleted.
				File.SetAttributes (file, System.IO.FileAttributes.Normal);
				File.Delete (file);
			}
		}
	
		foreach (string dir in dirs) {
			if (Directory.Exists (dir)) {
				DeleteDirectory (dir);
			}
		}
	
		// Delete is called with recursive set to true, so anything left inside the folder is
		// removed too.
		if (Directory.Exists (target_dir)) {
			Directory.Delete (target_dir, true);
		}
	}


}
