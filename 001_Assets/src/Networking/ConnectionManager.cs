/*
 * Static front for the backend Client. Each property read finds the live client instance or, when
 * none exists, instantiates one from the ServerlessBackend resource, then forwards to it. Connect
 * sets the user id at once and starts the real connection a frame later through the client's
 * coroutines. WaitUntilConnected lets a coroutine wait until the client reports a connection or
 * its request timeout runs out.
 */
namespace Networking
{
	using ServerlessBackend;
	using System;
	using System.Collections;
	using UnityEngine;

	public static class ConnectionManager
	{
		private const string SettingsPath = "ServerlessBackend";

		public static Client Client
		{
			get
			{
				var client = Client.GetInstance(false);
				if (client == null)
				{
					client = UnityEngine.Object.Instantiate(Resources.Load<Client>(SettingsPath));
				}
				return client;
			}
		}

		public static string UserId
		{
			get { return Client.UserId; }
		}

		public static bool IsConnected
		{
			get { return Client.IsConnected; }
		}

		public static int ApplicationTime
		{
			get { return Client.ApplicationTime; }
		}

		public static void Connect(string userId, Action onConnectError, Action onConnected)
		{
			Client.UserId = userId;
			Client.SBStartCoroutine(ConnectNextFrame(Client, userId, onConnectError, onConnected));
		}

		// A connect asked for from a connection callback starts once the client has finished calling its callbacks.
		private static IEnumerator ConnectNextFrame(Client client, string userId, Action onConnectError, Action onConnected)
		{
			yield return null;
			yield return client.StartCoroutine(client.Connect(userId, onConnectError, onConnected));
		}

		public static void Disconnect()
		{
			Client.Disconnect();
		}

		public static IEnumerator WaitUntilConnected()
		{
			var start = DateTime.Now;
			// start is taken once, so the timeout counts from the first call, not from each frame.
			while (!IsConnected && !Client.RequestTimedOut(start))
			{
				yield return null;
			}
		}

		public static IEnumerator WaitForSeconds(float seconds)
		{
			yield return new WaitForSeconds(seconds);
		}
	}
}
