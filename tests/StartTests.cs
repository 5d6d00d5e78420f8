/*
 * Runs the game twice against one server, checking that the first run stores and registers an
 * eight-character user id and the second run, after an engine reset, reuses that id.
 */
using Networking;
using ServerlessBackend;
using Tests.Library;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class StartTests : BackendTest
	{
		[Fact]
		public void FirstSceneConnectsAndKeepsTheUserIdAcrossRuns()
		{
			StartGame();
			var userId = ConnectionManager.UserId;
			Assert.Equal(8, userId.Length);
			Assert.Equal(userId, PlayerPrefs.GetString("UserId"));
			Assert.Equal(1, UsersOnServer(u => u.UserId == userId));

			Engine.Frame(); // the connect coroutine ends
			Application.Quit();
			Engine.Reset();
			// Before the second start, a new client object is pointed at the same test server URL
			// and app key.
			var client = new GameObject("SB").AddComponent<Client>();
			client.ConnectionUrl = Server.Url;
			client.AppKey = "test-app";
			StartGame();
			Assert.Equal(userId, ConnectionManager.UserId);
		}
	}
}
