/*
 * Wires three server-invoked hub methods to handlers that act on the shared client instance. A
 * ping is answered by a coroutine that calls Pong with the ping's own arguments, application time
 * is stored as an offset plus the local moment it arrived, and a disconnect signal is passed on to
 * the client. Both properties resolve the client and its hub again on every access, so the
 * handlers use whatever hub the client holds at that moment.
 */
using System.Collections;
using BestHTTP.SignalR.Hubs;
using BestHTTP.SignalR.Messages;
using UnityEngine;

namespace ServerlessBackend.Common {
	class CommonHub {

		private Client client
		{
			get { return Client.GetInstance(true); }
		}

		private Hub hub {
			get { return client.Hub; }
		}
		
		public CommonHub() {

		}
		
		public void RegisterCallbacks()
		{
			client.Log("Registering common hub callbacks", 2);

			hub.On("Ping", OnPing);
			hub.On("ReceiveApplicationTime", OnReceiveApplicationTime);
			hub.On("Disconnect", OnDisconnect);
		}

		void OnReceiveApplicationTime(Hub hub, MethodCallMessage message)
		{
			client.Log("Received server time: " + message.Arguments[0], 2);

			// The receive time is stored beside the offset so the server time can later be
			// projected forward from this moment.
			client.ApplicationTimeReceivedAt = System.DateTime.Now;
			client.ApplicationTimeOffset = System.Convert.ToInt32(message.Arguments[0]);
		}

		void OnPing(Hub hub, MethodCallMessage message)
		{
			client.Log("Ping received - " + System.DateTime.Now, 1);



			// With retries 1 and pause 0.08, the coroutine calls Pong once, waits 0.08 seconds and
			// then ends.
			Coroutiner.RunCoroutine(PongTheServer(1, 0.08f, message.Arguments), null);
		}

		IEnumerator PongTheServer(int retries, float pause, object[] args)
		{
			while(retries > 0)
			{
				hub.Call("Pong", args);
				yield return new WaitForSeconds(pause);
				retries--;
			}
		
		}

		void OnDisconnect(Hub hub, MethodCallMessage message)
		{
			client.Log("Disconnect signal received - " + System.DateTime.Now, 1);

			client.Disconnect();
		}
		
	}
}
