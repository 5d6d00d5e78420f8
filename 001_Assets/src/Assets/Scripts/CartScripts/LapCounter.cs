/*
 * Tracks race progress for every vehicle through static state, so Initalize must run before any
 * other call. Initalize pairs each vehicle with its setup record by index and stores the ordered
 * checkpoint list. CheckpointReached advances a vehicle's VCData only when the crossed checkpoint
 * is the one it is due at next, and checkpoint 0 counts as the lap line. GetPosition derives a
 * live rank from checkpoints passed and distance. VehicleFinish, LastVehicleFinish and the
 * SimulateFinish overloads write final places, treating Position -1 as not yet placed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LapCounter : MonoBehaviour
{
	private static List<VCData> stats;
	private static GameObject[] checkpoints;
	/// <summary>
	/// Next place to hand out; GetFinishPosition returns it and then increments it, so after
	/// Initalize the first finisher gets 0.
	/// </summary>
	private static int finishingPosition;

	public static void Initalize(GameObject[] vehicles, RaceSetupData.RacerData[] data, GameObject[] checkpoints)
	{
		finishingPosition = 0;
		stats = new List<VCData>(vehicles.Length);
		for (int i = 0; i < vehicles.Length; i++)
		{
			stats.Add(new VCData(vehicles[i], data[i]));
		}
		LapCounter.checkpoints = checkpoints;
	}

	internal static Vector3 GetStartingCheckpoint()
	{
		return checkpoints[1].transform.position;
	}

	public static Vector3 GetNextCheckpoint(GameObject checkpoint)
	{
		int position = 0;
		while(checkpoint != checkpoints[position])
			position++;

		// Returns the checkpoint two ahead of the given one, wrapping; with 5 checkpoints, index 4
		// gives (4+2)%5 = 1.
		position = (position + 2) % checkpoints.Length;

		return checkpoints[position].transform.position;
	}

	public static void RaceStarted()
	{
		foreach(VCData data in stats)
		{
			data.RaceStarted();
		}
	}

	public static void CheckpointReached(GameObject vehicle, GameObject checkpoint)
	{
		VCData data = stats.Find(t => t.Vehicle == vehicle);
		if (data != null)
		{
			// Crossings out of order are ignored; only the checkpoint at CheckpointsPassed modulo
			// the count advances the vehicle, and reaching index 0 completes a lap.
			if (checkpoints[data.CheckpointsPassed % checkpoints.Length] == checkpoint)
			{
				data.CheckpointReached(data.CheckpointsPassed % checkpoints.Length == 0);
			}
		}
	}

	public static void SimulateFinish()
	{
		// Numbering resumes after the highest place already held, with DNF vehicles counted as -1.
		finishingPosition = stats.Max(t => t.Data.Dnf ? -1 : t.Data.Position) + 1;
		float prevTime = stats.Max(t => t.TottalTime);
		// Unplaced vehicles are placed in live rank order, each given a total time 0.1 to 10
		// seconds after the previous one, starting from the largest recorded time.
		List<VCData> tieBreakers = stats.Where(t => t.Data.Position == -1).OrderBy(t => LapCounter.GetPosition(t.Vehicle)).ToList();
		for(int i = 0; i < tieBreakers.Count; i++)
		{
			tieBreakers[i].Data.Position = LapCounter.GetFinishPosition();
			prevTime += UnityEngine.Random.Range(0.1f, 10f);
			tieBreakers[i].Data.TottalTime = prevTime;
		}
    }

	public static void SimulateFinish(int position)
	{
		// Frees this place for the player by unplacing its current holders, then places everyone
		// still unplaced.
		List<VCData> tieBreakers = stats.Where(t => t.Data.Position == position).ToList();
		foreach(VCData data in tieBreakers)
		{
			data.Data.Position = -1;
		}
		VCData playerData = stats.Where(t => t.Data.Player).SingleOrDefault();
		if(playerData != null)
		{
			playerData.Data.Position = position;
		}
		LapCounter.SimulateFinish();
	}

	internal static void LastVehicleFinish()
	{
		List<VCData> laggers = stats.FindAll(t => t.Data.Position == -1).ToList();
		int max = 0;
		VCData big = null;
		foreach (VCData data in laggers)
		{
			// Live rank grows toward the back, so the unplaced vehicle furthest behind is
			// finished, and not as DNF.
			int position = LapCounter.GetPosition(data.Vehicle);
			if (position > max)
			{
				max = position;
				big = data;
			}
		}
		if(big != null)
		{
			VehicleFinish(big.Vehicle, false);
		}
	}

	public static int GetPosition(GameObject vehicle)
	{
		VCData data = stats.Find(t => t.Vehicle == vehicle);
		// Rank is 1, plus the non-DNF vehicles with more checkpoints passed, plus this vehicle's
		// index among same-count vehicles sorted by distance to their next checkpoint. For
		// example, with two vehicles ahead and one closer same-count vehicle, the rank is 1+2+1 =
		// 4.
		List<VCData> sameLapAhead = stats.FindAll(t => t.CheckpointsPassed > data.CheckpointsPassed && !t.Data.Dnf);
		List<VCData> sameLap = stats.FindAll(t => t.CheckpointsPassed == data.CheckpointsPassed && !t.Data.Dnf);

		VehicleDistance thisVehicle = new VehicleDistance(data.Vehicle, GetDistance(data));
		List<VehicleDistance> sortList = new List<VehicleDistance>();
		sortList.Add(thisVehicle);

		
		foreach (VCData t in sameLap)
		{
			if(t.Vehicle != data.Vehicle)
				sortList.Add(new VehicleDistance(t.Vehicle, GetDistance(t)));
		}
		sortList = sortList.OrderBy(t => t.Distance).ToList();

		return 1 + sameLapAhead.Count + sortList.IndexOf(thisVehicle);

	}

	public static void VehicleFinish(GameObject vehicle, bool dnf)
	{
		// Gives the vehicle the last open place: with finishingPosition 3 and four unplaced
		// vehicles, this one included, it gets 3+4-1 = 6.
		int finalCount = finishingPosition + stats.Where(t => t.Data.Position == -1).Count() - 1;
		VCData finishedCar = stats.Single(t => t.Vehicle == vehicle);
		finishedCar.Data.Position = finalCount;
		finishedCar.Data.TottalTime = GamePlay.RaceTime;
		finishedCar.Data.Dnf = dnf;

		// A player finish ends the race; any other vehicle is hidden.
		if (finishedCar.Data.Player)
		{
			GamePlay.Script.EndRace();
		}
		else
		{
			vehicle.SetActive(false);
		}
	}

	public static int GetCurrentLap(GameObject gameObject)
	{
		if (stats != null)
        {
			VCData data = stats.Find(t => t.Vehicle == gameObject);
			if (data != null)
				return data.Laps;
		}
			// Returns 0 before Initalize or for an unknown vehicle.
			return 0;
	}

	public static float GetLapTime(GameObject gameObject)
	{
		return stats.Find(t => t.Vehicle == gameObject).GetLapTime();
	}

	public static string[] GetDriverNamesByPositions()
	{
		string[] outString = new string[stats.Count];
		foreach(VCData data in stats)
		{
			outString[LapCounter.GetPosition(data.Vehicle) - 1] = data.Data.Name.ToUpper();
		}
		return outString;
	}

	private static float GetDistance(VCData data)
	{
		// Distance to the next expected checkpoint, the one CheckpointReached would accept.
		return Vector3.Distance(data.Vehicle.transform.position, checkpoints[data.CheckpointsPassed % checkpoints.Length].transform.position);
	}

	public static int GetFinishPosition()
	{
		return finishingPosition++;
	}
}

public class VCData
{
	/// <summary>
	/// Race time when the current lap began; set by RaceStarted and at each later lap line
	/// crossing.
	/// </summary>
	float timeThatLapStarted;
	public VCData(GameObject vehicle, RaceSetupData.RacerData data)
	{
		this.Vehicle = vehicle;
		Data = data;

		this.CheckpointsPassed = 0;
		this.Laps = 0;
		this.BestTime = 0f;
		this.LastLapTime = 0f;
		this.TottalTime = 0f;
	}
	public RaceSetupData.RacerData Data { get; private set; }
	public GameObject Vehicle { get; private set; }
	public int CheckpointsPassed { get; private set; }
	/// <summary>
	/// These properties read and write through Data, so laps and times stay on the racer's setup
	/// record.
	/// </summary>
	public int Laps
	{
		get { return Data.Laps; }
		private set
		{
			Data.Laps = value;
		}
	}
	public float BestTime
	{
		get { return Data.BestTime; }
		private set
		{
			Data.BestTime = value;
		}
	}
	public float LastLapTime
	{
		get { return Data.LastLapTime; }
		private set
		{
			Data.LastLapTime = value;
		}
	}
	public float TottalTime
	{
		get { return Data.TottalTime; }
		private set
		{
			Data.TottalTime = value;
		}
	}

	public void CheckpointReached(bool lapFinished)
	{
		//if finished just skip to update just so the positions wont be messed up. Very slim chance.
		if (this.Laps > RaceSetUp.CurrentRace.NumberOfLaps)
			return;
		this.CheckpointsPassed++;

		if (lapFinished)
		{
			// The first lap line crossing only starts the count and records no lap time; a
			// BestTime of 0 means no best lap yet.
			if (this.Laps != 0)
			{
				LastLapTime = GamePlay.RaceTime - timeThatLapStarted;
				timeThatLapStarted = GamePlay.RaceTime;
				if (LastLapTime < BestTime || BestTime == 0)
				{
					BestTime = LastLapTime;
					if (Data.Player)
					{
						RaceHUD.Script.SetBestTime(Vehicle, BestTime);
					}
				}
			}
			this.Laps++;

			// The race finishes on the crossing after the last lap: in a three-lap race, the
			// fourth lap line crossing takes Laps from 3 to 4.
			if (Laps > RaceSetUp.CurrentRace.NumberOfLaps)
			{
				Data.Position = LapCounter.GetFinishPosition();
				TottalTime = GamePlay.RaceTime;
				if (Data.Player)
				{
					UnityEngine.Object.FindObjectOfType<GamePlay>().EndRace();
				}
				if (RaceSetUp.CurrentRace.Type == RaceSetupData.RaceType.MULTYPLAYER)
				{
					GamePlay.RaceTimeOut();
				}
			}
		}
    }

	internal void RaceStarted()
	{
		timeThatLapStarted = GamePlay.RaceTime;
	}

	internal float GetLapTime()
	{
		return GamePlay.RaceTime - timeThatLapStarted;
	}
}

public class VehicleDistance
{
	public GameObject Vehicle;
	public float Distance;

	public VehicleDistance(GameObject vehicle, float distance)
	{
		this.Vehicle = vehicle;
		this.Distance = distance;
	}
}
