/*
 * Holds the game's track catalogue. Regions contain divisions, and each division lists its races,
 * events, allowed vehicle models and AI drivers. Per-track RaceData holds names, the scene and
 * display details. The instance is loaded once from Resources through the static Script property,
 * and the lookups here turn indexes, track enum values or names into that data. Several lookups
 * treat -1 or an out-of-range index as all regions or divisions. The AI helpers build
 * RaceSetupData.RacerData entries from AIDriver definitions.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class TrackData : MonoBehaviour
{
    private static TrackData _script;
    /// <summary>
    /// Loads Data/TrackData from Resources on first use and caches it in _script for later calls.
    /// </summary>
    public static TrackData Script
    {
        get
        {
            if (_script == null)
            {
                _script = Resources.Load<TrackData>("Data/TrackData");
            }
            return _script;
        }
    }

    public RegionData[] Regions;
    public RaceData[] Races;

	public string GetSceneName(RaceTrack track)
    {
        // SingleOrDefault throws if two entries share the track; with none, HomeMenu is returned.
        var race = this.Races.SingleOrDefault(t => t.Track == track);
        if (race == null)
        {
            return "HomeMenu";
        }
        return race.SceneName;
    }

    /// <summary>
    /// A track index of -1, or one at least the division's race count, gives No Track; a track with
    /// no RaceData entry gives an empty string.
    /// </summary>
    public string GetRaceTrackName(int region, int division, int track)
    {
        if (track < Regions[region].Divisions[division].Races.Length && track != -1)
        {
            var raceTrack = Regions[region].Divisions[division].Races[track];
            string result = string.Empty;
			foreach (var racedata in Races)
			{
				if (racedata.Track == raceTrack)
				{
					result = racedata.CareerRaceName;
					break;
				}
			}
            return result;
        }
        return "No Track";
    }

    /// <summary>
    /// Searches regions, then the divisions within each, in array order, and stops at the first
    /// division whose race list contains the track. When none does, region and division are -1 and
    /// both names stay empty.
    /// </summary>
    public void GetRegionAndDivisionByTrack(RaceTrack track, out int region, out int division, out string regionName, out string divisionName)
    {
        region = 0;
        division = 0;
        regionName = divisionName = string.Empty;
        region = 0;
        while (region < this.Regions.Length)
        {
            division = 0;
            while (division < this.Regions[region].Divisions.Length)
            {
                if (this.Regions[region].Divisions[division].Races.Contains(track))
                {
                    regionName = this.Regions[region].Name;
                    divisionName = this.Regions[region].Divisions[division].Name;
                    return;
                }
                division++;
            }
            region++;
        }

        region = division = -1;
    }

    public RaceData GetRaceTrackData(RaceTrack raceTrack)
    {
        // Null when no entry has that track.
        return this.Races.FirstOrDefault(t => t.Track == raceTrack);
    }

    public RaceData GetRaceTrackData(string raceTrackName)
    {
        RaceData result = null;
        foreach(var race in this.Races)
        {
            // Matches either the single-race or the career name, ignoring case through ToUpper;
            // the first match in Races wins, and null means no match.
            if (race.SingleRaceName.ToUpper() == raceTrackName.ToUpper() || race.CareerRaceName.ToUpper() == raceTrackName.ToUpper())
            {
                result = race;
                break;
            }
        }
        return result;
    }

    public int GetRegion(string regionName)
    {
        int index = -1;
        int i = 0;
        foreach (RegionData region in this.Regions)
        {
            // Tests whether the given text contains the region name, so a longer label still
            // matches; the first region in order wins, and -1 means none did.
            if(regionName.ToUpper().Contains(region.Name.ToUpper()))
            {
                index = i;
                break;
            }
            i++;
        }
        return index;
    }

    public List<RegionData> GetRegions(bool forCareer = true)
    {
        List<RegionData> result = new List<RegionData>();
        foreach (RegionData region in this.Regions)
        {
            // Outside career, the two Formula championships are left out.
            if(forCareer==false && (region.Name=="Formula World Championship" || region.Name == "Formula Next Championship"))
            { continue;  }
            result.Add(region);
        }
        // RegionData does not override equality, so Distinct drops only repeated references.
        result = result.Distinct().ToList();
        return result;
    }

    public RegionData GetRegionByDivisionName(string divisionName, out int index)
    {
        // Finds the first region with a division of that name, compared ordinally and ignoring
        // case; index is that region's position, or -1 when none matches.
        RegionData result = this.Regions.ToList().FirstOrDefault(t => t.Divisions.Any(q => q.Name.Equals(divisionName, StringComparison.OrdinalIgnoreCase)));
        index = -1;
        if (result!=null)
        {
            index = this.Regions.ToList().IndexOf(result);
        }
        return result;
    }

    /// <summary>
    /// A valid region index returns its divisions whatever forCareer is. Any other index, such as
    /// -1, gathers the divisions of all regions, leaving out the two Formula championships when
    /// forCareer is false.
    /// </summary>
    public List<DivisionData> GetDivisions(int region, bool forCareer = true)
{
        List<DivisionData> result = new List<DivisionData>();
        if (region >= 0 && region < Regions.Length)
        {
            foreach (DivisionData division in this.Regions[region].Divisions)
            {
                result.Add(division);
            }
        }
        else
        {
            foreach (RegionData reg in this.Regions)
            {
                if (forCareer == false && (reg.Name == "Formula World Championship" || reg.Name == "Formula Next Championship"))
                { continue; }
                foreach (DivisionData division in reg.Divisions)
                {
                    result.Add(division);
                }
            }
        }
        result = result.Distinct().ToList();
        return result;
    }

    /// <summary>
    /// Each RaceTrack is mapped through GetRaceTrackData, so a track with no entry becomes null. A
    /// valid region with an invalid division takes the tracks of all its divisions, and an invalid
    /// region takes every entry in Races. Distinct then drops repeats, such as a track listed in
    /// two divisions.
    /// </summary>
    public List<RaceData> GetTracks(int region, int division)
    {
        List<RaceData> result = new List<RaceData>();
        if (region >= 0 && region < Regions.Length)
        {
            if (division >= 0 && division < this.Regions[region].Divisions.Length)
            {
                result = this.Regions[region].Divisions[division].Races.Select(t => this.GetRaceTrackData(t)).ToList();
            }
            else
            {
                result = this.Regions[region].Divisions.SelectMany<DivisionData, RaceTrack>(t => t.Races).Select(t => this.GetRaceTrackData(t)).ToList();
            }
        }
        else
        {
            result = this.Races.Select(t => this.GetRaceTrackData(t.Track)).ToList();
        }
        result = result.Distinct().ToList();
        return result;
    }

    /// <summary>
    /// Fills exactly count entries from the first division that allows the model, wrapping round
    /// its drivers: with 3 drivers and count 5, the indexes used are 0, 1, 2, 0, 1. Returns an
    /// empty list when no division allows the model.
    /// </summary>
    internal List<RaceSetupData.RacerData> GetAIOponents(Vehicle.VehicleModel model, int count)
    {
        var division = this.GetDivisionForModel(model);

        var result = new List<RaceSetupData.RacerData>(count);
        if (division == null)
        {
            return result;
        }

        int index = 0;
        while (result.Count < count)
        {
            result.Add(division.Drivers[index].GetRacerStatisticData());
            index = (index + 1) % division.Drivers.Length;
        }

        return result;
    }

    /// <summary>
    /// Returns the first division, in region then division order, whose Vehicles list contains the
    /// model.
    /// </summary>
    private DivisionData GetDivisionForModel(Vehicle.VehicleModel model)
    {
        foreach(var region in this.Regions)
        {
            foreach(var division in region.Divisions)
            {
                foreach(var vehicleModel in division.Vehicles)
                {
                    if (vehicleModel == model)
                    {
                        return division;
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Picks a region, then a division in it, then a driver, each uniformly by index. Drivers in a
    /// small division are therefore drawn more often than drivers in a larger division of the same
    /// region.
    /// </summary>
    public RaceSetupData.RacerData GetRandomAIOpponent()
    {
        var region = this.Regions[UnityEngine.Random.Range(0, this.Regions.Length)];
        var division = region.Divisions[UnityEngine.Random.Range(0, region.Divisions.Length)];
        return division.Drivers[UnityEngine.Random.Range(0, division.Drivers.Length)].GetRacerStatisticData();
    }

    [System.Serializable]
    public class RegionData
    {
        public string Name;
        public Sprite Flag;
        public DivisionData[] Divisions;

        /// <summary>
        /// Collects each distinct track once, in division order, skipping tracks without RaceData;
        /// lookups go through the shared Script instance.
        /// </summary>
        public TrackData.RaceData[] GetAllRaces()
        {
            var races = new List<TrackData.RaceData>();
            foreach(var division in this.Divisions)
            {
                foreach(var track in division.Races)
                {
                    if (races.Count(t => t.Track == track) == 0)
                    {
                        TrackData.RaceData race = TrackData.Script.GetRaceTrackData(track);
                        if (race != null)
                        {
                            races.Add(race);
                        }
                    }
                }
            }
            return races.ToArray();
        }
    }

    [System.Serializable]
    public class DivisionData
    {
        public string Name;
        public Sprite Flag;
        public RaceTrack[] Races;
        public RaceEvent[] Events;
        public Vehicle.VehicleModel[] Vehicles;
        public AIDriver[] Drivers;
        public int RacePrize;
        public int UnlockPrice;
        public int LasWinPlace;
    }

    [System.Serializable]
    public class RaceData
    {
        public string Name;
        public string CareerRaceName;
        public string SingleRaceName;
        public RaceTrack Track;
        public string SceneName;
        public Sprite Flag;
        public Sprite TrackImage;
        public string TrackLocation;
        public string TrackLenght;
        public string Turns;
        public string TrackLapRecord;
        public string TrackTopSpeed;
    }

    [System.Serializable]
    public class RaceEventData
    {
        public string Name;
        public RaceEvent Event;
    }

    /// <summary>
    /// Finds the first region with a division listing LONGBEACH_GRAND_PRIX and returns the drivers
    /// of the last such division in that region. Throws UnityException when there is none.
    /// </summary>
    internal AIDriver[] GetDrivers(RaceTrack track)
    {
        var regions = Script.Regions.Where(t => t.Divisions.Count(k => k.Races.Count(l => l == RaceTrack.LONGBEACH_GRAND_PRIX) > 0) > 0).ToArray();

        if (regions.Length == 0)
        {
            throw new UnityException("No longbeach race data.");
        }

        var divisions = regions[0].Divisions.Where(t => t.Races.Where(k => k == RaceTrack.LONGBEACH_GRAND_PRIX).Count() > 0).ToArray();

        if (divisions.Length == 0)
        {
            throw new UnityException("No longbeach race data.");
        }

        return divisions[divisions.Length - 1].Drivers;
    }

    [System.Serializable]
    public class AIDriver
    {
        public string Name;
        public string Trigram;
        public string Team;
        public string Number;
        public CountryID Nationality;
        public Vehicle.VehicleModel Model;
        public Vehicle.VehicleColor Color;

        /// <summary>
        /// Builds a non-player RacerData with a vehicle of the driver's model. All four material
        /// slots are set to the color's enum name, and the nationality is the country name taken
        /// from CountryData.
        /// </summary>
        public RaceSetupData.RacerData GetRacerStatisticData()
        {
            var vehicle = new VehicleSerializableData(this.Model);
            vehicle.MaterialFrontWings = vehicle.MaterialBackWings = vehicle.MaterialBody = vehicle.MaterialRims = this.Color.ToString();
            return new RaceSetupData.RacerData(vehicle, false, this.Name, this.Team, CountryData.Script.GetCountryData(this.Nationality).Name);
        }
    }

    /// <summary>
    /// Returns one entry per input track in the same order, with null where a track has no
    /// RaceData.
    /// </summary>
    public RaceData[] GetRaces(RaceTrack[] races)
    {
        var result = new List<RaceData>(races.Length);
        foreach(var race in races)
        {
            result.Add(this.GetRaceTrackData(race));
        }
        return result.ToArray();
    }

    /// <summary>
    /// -1 for either index falls back to 0, so a player with nothing selected gets the first
    /// division of the first region.
    /// </summary>
    public DivisionData GetDivision(int selectedRegion, int currentDivision)
    {
        if (selectedRegion == -1)
        {
            selectedRegion = 0;
        }
        if (currentDivision == -1)
        {
            currentDivision = 0;
        }
        var region = this.Regions[selectedRegion];
        return region.Divisions[currentDivision];
    }
}
