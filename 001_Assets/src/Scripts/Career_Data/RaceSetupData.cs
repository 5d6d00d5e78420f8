/*
 * Describes one race to be run, serialized with Json.NET and keyed by the player id: its type,
 * track, difficulty, laps, penalties, career location and the list of drivers. Opponents come from
 * TrackData. Setting NumberOfOpponents or calling AddRandomOpponents appends random AI drivers,
 * and RandomiseDriversPosition reorders the grid. GetLevelAfterRace picks the menu scene to load
 * once a race of a given type ends.
 */
using System;

using System.Collections.Generic;
using System.Linq;
using ServerlessBackend.Data;
using Newtonsoft.Json;
using UnityEngine;
using Networking;

[System.Serializable]
public class RaceSetupData : DataBase
{
	public override object GetKey()
	{
        return PlayerID;
	}

    [JsonProperty]
    public string PlayerID { get; set; }

    [JsonProperty]
    public RaceType Type { get; set; }

    [JsonProperty]
    public RaceSubtype Subtype { get; set; }

    [JsonProperty]
    public RaceTrack Track { get; set; }

    [JsonProperty]
    public RaceDifficulty Difficulty { get; set; }

    [JsonProperty]
    public int NumberOfLaps { get; set; }

    [JsonProperty]
    public bool Penalties { get; set; }

    [JsonProperty]
    public int Region { get; set; }

    [JsonProperty]
    public int Division { get; set; }

    [JsonProperty]
    public int Race { get; set; }

    [JsonProperty]
    public List<RacerData> Drivers { get; set; }

    /// <summary>
    /// Counts every entry in Drivers, the player included, and is left out of the JSON because it
    /// is derived from Drivers.
    /// </summary>
    [JsonIgnore]
    public int NumberOfOpponents
    {
        get
        {
            return this.Drivers.Count;
        }
        set
        {
            // Multiplayer grids are not changed here. Otherwise all non-player entries are dropped
            // and value - 1 random ones are added; with one player entry and value 6, the grid
            // ends with 6 drivers.
            if (this.Type != RaceSetupData.RaceType.MULTYPLAYER)
            {
                this.Drivers.RemoveAll(t => !t.Player);
                this.AddRandomOpponents(value - 1);
            }

        }
    }

    /// <summary>
    /// Each draw is independent, so the same AI driver can appear more than once.
    /// </summary>
    public void AddRandomOpponents(int count)
    {

        for (int i = 0; i < count; ++i)
        {
            this.Drivers.Add(TrackData.Script.GetRandomAIOpponent());
        }
    }

    public void RandomiseDriversPosition()
    {
        for (int i = 0; i < this.Drivers.Count; ++i)
        {
            // Random.Range with ints excludes the upper bound, so swapIndex is always a valid
            // index.
            int swapIndex = UnityEngine.Random.Range(0, this.Drivers.Count);
            var swapDriver = this.Drivers[i];
            this.Drivers[i] = this.Drivers[swapIndex];
            this.Drivers[swapIndex] = swapDriver;
        }
    }

    public static string GetLevelAfterRace(RaceType type)
    {
        switch (type)
        {
            case RaceType.INTRO: return "CareerMenu";
            case RaceType.CAREER: return "CareerMenu";
            case RaceType.SINGLE: return "BackStageMenu";
            case RaceType.FASTLAP: return "BackStageMenu";
            case RaceType.MULTYPLAYER:
                // Returns to matchmaking while the session still has races left, otherwise to the
                // online menu.
                if (Session.GetRemainingRaces().Count > 0)
                {
                    return "OnlineMatchingMenu";
                }
                else
                {
                    return "OnlineMenu";
                }
            // BENCHMARK and any other value go to HomeMenu.
            default: return "HomeMenu";
        }
    }

    public enum RaceType
    {
        BENCHMARK,
        INTRO,
        CAREER,
        FASTLAP,
        SINGLE,
        MULTYPLAYER
    }

    public enum RaceSubtype
    {
        DEFAULT,
        TIME
    }

    public enum RaceDifficulty
    {
        Easy,
        Medium,
        Hard,
        Expert
    }

    [System.Serializable]
    public class RacerData
    {
        /// <summary>
        /// Position starts at -1 until the race assigns one; Laps and the lap times start at zero.
        /// </summary>
        public RacerData(VehicleSerializableData vehicle, bool player = false, string name = "vehicle", string team = "/", string nationality = "/", string id = null)
        {
            this.Id = id;
            this.Vehicle = vehicle;
            this.Player = player;
            this.Name = name;
            this.Team = team;
            this.Position = -1;
            this.TottalTime = 0.0f;
            this.Nationality = nationality;
            this.Dnf = false;
        }

        [JsonProperty]
        public string Id { get; set; }

        [JsonProperty]
        public bool Player { get; set; }

        /// <summary>
        /// JsonProperty lets Json.NET set this private setter when loading.
        /// </summary>
        [JsonProperty]
        public VehicleSerializableData Vehicle { get; private set; }

        [JsonProperty]
        public string Name { get; private set; }

        [JsonProperty]
        public string Team { get; private set; }

        [JsonProperty]
        public int Laps { get; set; }

        [JsonProperty]
        public float TottalTime { get; set; }

        [JsonProperty]
        public float BestTime { get; set; }

        [JsonProperty]
        public float LastLapTime { get; set; }

        [JsonProperty]
        public float PenaltyTime { get; set; }

        [JsonProperty]
        public int Position { get; set; }

        [JsonProperty]
        public string Nationality { get; private set; }

        [JsonProperty]
        public bool Dnf { get; set; }
    }

    /// <summary>
    /// Defaults are the current user's id, an empty driver list, Easy difficulty, three laps and
    /// penalties on.
    /// </summary>
    public RaceSetupData()
    {
        this.PlayerID = ConnectionManager.UserId;
        this.Drivers = new List<RacerData>();
        this.Subtype = RaceSubtype.DEFAULT;
        this.Difficulty = RaceDifficulty.Easy;
        this.NumberOfLaps = 3;
        this.Penalties = true;
    }
}
