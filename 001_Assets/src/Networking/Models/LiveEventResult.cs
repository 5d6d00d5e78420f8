/*
 * Holds one player's accumulated points for one live event, linked by LiveEventId and PlayerId and
 * keyed by _id.
 */
namespace Networking
{
	using ServerlessBackend.Data;

	public class LiveEventResult : DataBase
	{
		public string Nationality { get; set; }

		public string Name { get; set; }

		public int Points { get; set; }
		public string LiveEventId { get; set; }
		public string PlayerId { get; set; }

		public override object GetKey()
		{
			return _id;
		}
	}
}
