/*
 * A single game kind, RegularRace, which is value zero and the default.
 */
namespace Networking
{
	public enum GameType
	{
		RegularRace
	}
}
