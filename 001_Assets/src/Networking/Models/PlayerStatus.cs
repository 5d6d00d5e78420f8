/*
 * Holds a player's id, name, status flag, image bytes and image-loaded flag.
 */
namespace Networking
{
	public class PlayerStatus
	{
		public string UserId { get; set; }
		public string Name { get; set; }
		public bool Status { get; set; }
		public byte[] Image { get; set; }
		public bool ImageLoaded { get; set; }
	}
}
