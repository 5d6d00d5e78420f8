/*
 * Holds the options chosen for a race and a flat copy of them for the server, plus a record
 * describing one racer in an online race. GetRaceSettingsServerInfo builds the server copy through
 * FromRaceSettings, turning the enum fields into ints and keeping the counts and user id.
 */
using System.Collections.Generic;

/// <summary>
/// Race settings which playre will user
/// </summary>
public class RaceSettings
{
	public int Laps { get; set; }
	public RaceTrack Track { get; set; }
	public Goal Goal { get; set; }
	public int LimitPerPlayer { get; set; }
	public OpponentLevel OpponentLevel { get; set; }
	public int OpponentCount { get; set; }
	public RaceSetupData.RacerData Vehicle { get; set; }
	public List<RaceTrack> AvailableTracks { get; set; }
	public string UserId { get; set; }

	public RaceSettingsServerInfo GetRaceSettingsServerInfo()
	{
		RaceSettingsServerInfo raceSettingsServerInfo = new RaceSettingsServerInfo();
		raceSettingsServerInfo.FromRaceSettings(this);
		return raceSettingsServerInfo;
	}
}

public class RaceSettingsServerInfo
{
	public bool Random { get; set; }
	public int Track { get; set; }
	public int Goal { get; set; }
	public int OpponentLevel { get; set; }
	public string UserId { get; set; }
	public int OpponentCount { get; set; }
	public int Laps { get; set; }
	public int LimitPerPlayer { get; set; }
	public void FromRaceSettings(RaceSettings settings)
	{
		// Random is true whenever a non-empty track list exists, regardless of Track. Vehicle and
		// AvailableTracks themselves are not copied.
		Random = settings.AvailableTracks != null && settings.AvailableTracks.Count > 0;
		Track = (int)settings.Track;
		Goal = (int)settings.Goal;
		OpponentCount = settings.OpponentCount;
		OpponentLevel = (int)settings.OpponentLevel;
		UserId = settings.UserId;
		Laps = settings.Laps;
		LimitPerPlayer = settings.LimitPerPlayer;
	}
}

public class OnlineRacer
{
	public string UserId { get; set; }
	public VehicleSerializableData Vehicle { get; set; }
	public string Name { get; set; }
	public string Nationality { get; set; }
	public string Team { get; set; }
	public bool IsPlayer { get; set; }
}
