/*
 * Settable properties naming a game to join: region, division, track, session type, id.
 */
namespace Networking
{
	using Models;

	public class JoinGameModel
	{
		public int Region { get; set; }
		public int Division { get; set; }
		public RaceTrack Track { get; set; }
		public SessionType SessionType { get; set; }
		public int GameId { get; set; }
	}
}
