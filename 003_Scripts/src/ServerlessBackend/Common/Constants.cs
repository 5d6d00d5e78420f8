/*
 * Holds shared string constants whose values equal their own names.
 */
namespace ServerlessBackend.Common
{
	internal class Constants
	{
		internal const string Private = "Private";
		internal const string Public = "Public";
		internal const string Type = "Type";
			
	}
}
