/*
 * Race start data: the lap count, the track and the list of online racers.
 */
namespace Networking
{
	using System.Collections.Generic;

	public class StartGameModel
	{
		public int NumberOfLaps { get; set; }
		public RaceTrack Track { get; set; }
		public List<OnlineRacer> Racers { get; set; }
	}
}
