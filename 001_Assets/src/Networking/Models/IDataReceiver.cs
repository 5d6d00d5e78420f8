/*
 * What receives a remote player's float data and that player's disconnect.
 */
namespace Networking
{
	public interface IDataReceiver
	{
		void ReceiveData(float[] data);

		void PlayerDisconnected();
	}
}
