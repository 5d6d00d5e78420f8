// Stand-in for Unity's legacy Network connection test: connectable while this machine has a network up.
namespace UnityEngine
{
	public enum ConnectionTesterStatus { Error = -2, Undetermined = -1, PublicIPIsConnectable = 2, PublicIPPortBlocked = 3, PublicIPNoServerStarted = 4, LimitedNATPunchthroughPortRestricted = 5, LimitedNATPunchthroughSymmetric = 6, NATpunchthroughFullCone = 7, NATpunchthroughAddressRestrictedCone = 8 }

	public static class Network
	{
		public static ConnectionTesterStatus TestConnection() { return System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable() ? ConnectionTesterStatus.PublicIPIsConnectable : ConnectionTesterStatus.Error; }
	}
}
