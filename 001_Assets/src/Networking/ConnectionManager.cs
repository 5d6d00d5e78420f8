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
					var settings = Resources.Load<Client>(SettingsPath);
					client = new GameObject(SettingsPath).AddComponent<Client>();
					client.ConnectionUrl = settings.ConnectionUrl;
					client.AppKey = settings.AppKey;
					client.DataExpirationTime = settings.DataExpirationTime;
					client.MaxStorageItemsPerClass = settings.MaxStorageItemsPerClass;
					client.MaxStorageItems = settings.MaxStorageItems;
					client.RequestTimeout = settings.RequestTimeout;
					client.LogLevel = settings.LogLevel;
					client.Mode = settings.Mode;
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
