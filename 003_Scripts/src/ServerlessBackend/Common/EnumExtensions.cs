namespace ServerlessBackend.Common
{
	internal static class EnumExtensions
	{
		/// <summary>
		/// The broadcast type of the number the server sends.
		/// </summary>
		internal static BroadcastType GetBroadcastType(int value)
		{
			// A plain cast: numbers without a matching BroadcastType member pass through
			// unchecked.
			return (BroadcastType)value;
		}
	}
}
