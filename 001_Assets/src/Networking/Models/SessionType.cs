/*
 * Three session kinds in Networking.Models; Public is zero, the default.
 */
namespace Networking.Models
{
	public enum SessionType
	{
		Public,
		Private,
		LiveEvent
	}
}
