/*
 * Holds a racer's user id, name and float time as properties.
 */
namespace Networking
{
	public class PlayerResult
	{
		public string UserId { get; set; }
		public string Name { get; set; }
		public float Time { get; set; }
	}
}
