/*
 * Settings for a game to be created; Tracks starts as an empty list, not null, so tracks can be
 * added at once.
 */
namespace Networking
{
	using Models;
	using System.Collections.Generic;

	public class CreateGameModel
	{
		public int Region { get; set; }
		public int Division { get; set; }
		public List<RaceTrack> Tracks { get; set; } = new List<RaceTrack>();
		public int NumberOfLaps { get; set; }
		public int NumberOfPlayers { get; set; }
		public bool Penalties { get; set; }
		public GameType GameType { get; set; }
		public SessionType SessionType { get; set; }
		public string SessionId { get; set; }
	}
}
