/*
 * Unity component that connects the game to the backend at startup and keeps one connected
 * instance alive across scene loads. Awake sets the JSON converter and connects with the user id
 * kept in PlayerPrefs. Connect records the instance, and other instances then destroy themselves.
 * A small state machine driven by focus and pause events disconnects on pause and reconnects on
 * the next focus, while the disconnect callback retries through Reconnect. Update also offers
 * keyboard shortcuts for clearing friend requests, creating dummy accounts and simulating focus or
 * pause.
 */
namespace Networking
{
	using ServerlessBackend;
	using System;
	using System.Collections;
	using UnityEngine;

	public class SBInit : MonoBehaviour
	{
		private enum ApplicationState { Focused, Paused, ShuttingDown, StartingUp}

		#region Static Fields
		private static SBInit Instance;
		private static bool displayedNoConnectionError;
		#endregion

		#region InstanceFields
		/// <summary>
		/// Starts as StartingUp so that the first focus only moves to Focused, and a disconnect
		/// before that first focus does not trigger a reconnect.
		/// </summary>
		private ApplicationState state = ApplicationState.StartingUp;
		#endregion

		#region MonoBehaviour
		private void Awake()
		{
			// Instance is set only inside Connect, so this check catches a copy created after the
			// first one has connected; DestroyImmediate removes just this component.
			if (SBInit.Instance != null)
			{
				DestroyImmediate(this);
				return;
			}

			JSON.SetJsonConverter(new JsonConverter());
			this.Connect(GetUserId(), null);
		}

		private void Update()
		{
			if(Input.GetKey(KeyCode.D))
			{
				if(Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
				{
					Debug.Log("Ctrl + D pressed, removing all friend requests");
					PlayerData.RemoveAllFriendRequests();
					FriendManager.DeleteAllUserRequests();
				}
			}
			if (Input.GetKeyDown(KeyCode.U))
			{
				if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
				{
					Debug.Log("Ctrl + U pressed, Creating dummy users");
					this.StartCoroutine(this.SaveAccounts(0, 100));
				}
			}

			if (Input.GetKey(KeyCode.F) && Input.GetKey(KeyCode.LeftControl))
			{
				Debug.Log("Calling application focus");
				this.OnApplicationFocus(true);
			}
			if (Input.GetKey(KeyCode.F) && Input.GetKey(KeyCode.LeftAlt))
			{
				Debug.Log("Calling application pause");
				this.OnApplicationPause(true);
			}
		}

		private void OnApplicationFocus(bool focus)
		{
			// Only a resume after a pause reconnects. The first focus at startup merely marks the
			// app as focused, since Awake has already connected.
			if (focus && this.state == ApplicationState.Paused)
			{
				this.state = ApplicationState.Focused;
				this.Connect(GetUserId());
			}
			if (focus && this.state == ApplicationState.StartingUp)
			{
				this.state = ApplicationState.Focused;
			}
		}

		private void OnApplicationPause(bool pause)
		{
			// Pausing disconnects only from Focused, so a repeated pause, or one before the first
			// focus, is ignored.
			if (pause && this.state == ApplicationState.Focused)
			{
				this.state = ApplicationState.Paused;
				ConnectionManager.Disconnect();
			}
		}

		private void OnApplicationQuit()
		{
			this.state = ApplicationState.ShuttingDown;
		}

		private void OnDestroy()
		{
		}
		#endregion

		#region Static methods
		public static string GenerateUserId()
		{
			var userId = PlayerPrefs.GetString("UserId", string.Empty);
			// The new id is the first dash-separated group of a GUID, eight hex characters. It
			// replaces any stored id, and both old and new ids are logged.
			string newUserId = Guid.NewGuid().ToString().Split('-')[0];
			PlayerPrefs.SetString("UserId", newUserId);
			Debug.Log(string.Format("Changed user id from {0} to {1}", userId, newUserId));
			return newUserId;
		}

		public static string GetUserId()
		{
			// Returns the stored id when present, so a player keeps the same id across runs until
			// GenerateUserId is called.
			if (PlayerPrefs.HasKey("UserId"))
			{
				return PlayerPrefs.GetString("UserId");
			}
			var newUserId = GenerateUserId();
			return newUserId;
		}
		#endregion

		private void Connect(string email, Action<bool> callback = null)
		{
			email = email ?? GenerateUserId();
			// Connecting again as the user who is already connected reports success without
			// opening a new connection.
			if (ConnectionManager.IsConnected && ConnectionManager.UserId == email)
			{
				if (callback != null)
				{
					callback(true);
				}
				return;
			}

			if (SBInit.Instance != null && SBInit.Instance != this)
			{

				Destroy(this.gameObject);
				return;
			}
			SBInit.Instance = this;
			DontDestroyOnLoad(this.gameObject);

			ConnectionManager.Connect(
				email,
				() =>
				{
					Debug.Log("SB DisConnected");
					if (callback != null)
					{
						callback(false);
					}

					this.Reconnect();
					// NextUserId is read and then removed. The offline error dialog is skipped
					// when that value names the connected user, and otherwise it is shown at most
					// once per run.
					var userId = PlayerPrefs.GetString("NextUserId", null);
					PlayerPrefs.DeleteKey("NextUserId");
					if(userId == null || userId != ConnectionManager.UserId)
					{
						if (SBInit.displayedNoConnectionError == false)
						{
							SBInit.displayedNoConnectionError = this.transform;
							DialogBox.ShowOneButtonDialog("Error", "Failed to connect to the internet, you will be playing offline.");
						}
					}
				},
				() =>
				{
					Debug.Log("SB Connected, user: " + ConnectionManager.UserId);
					FriendManager.InstantiateFriendManager();
					if (callback != null)
					{
						callback(true);
					}
				});
		}

		public static void ConnectClient(string email, Action<bool> callback)
		{
			if (SBInit.Instance == null)
			{
				// Callers depend on an instance having connected first, since Instance is set only
				// in Connect.
				throw new NullReferenceException("SBInit instance is null");
			}
			SBInit.Instance.Connect(
				email,
				connected =>
				{
					if (callback != null)
					{
						callback(connected);
					}
				});
		}

		private void Reconnect()
		{
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				// While the device reports no network, this retries itself every two seconds
				// through a coroutine. Once the network is reachable, it reconnects unless the app
				// is starting up or shutting down.
				Coroutiner.RunCoroutine(ConnectionManager.WaitForSeconds(2), this.Reconnect);
			}
			else
			{
				bool shoudlReconnect = this.state != ApplicationState.ShuttingDown && this.state != ApplicationState.StartingUp;
				Debug.Log("Disconnected " + ConnectionManager.UserId + ", state: " + this.state + ", attempting reconnect: " + shoudlReconnect);
				if (shoudlReconnect)
				{
					this.Connect(GetUserId());
				}
			}
		}

		private IEnumerator SaveAccounts(int created, int toCreate)
		{
			// Batch size starts at 100 and grows to cover all remaining accounts when more than
			// 100 remain; SaveAccounts(0, 100) makes one batch of 100.
			int step = 100;
			if(step < toCreate - created)
			{
				step = toCreate - created;
			}
			bool wait;
			while (created < toCreate)
			{
				wait = true;
				UserManager.CreateDummyAccounts(step, () =>
				{
					wait = false;
					created += step;
				});

				// The callback clears wait and advances created, so each batch is awaited by
				// polling once a second, followed by a three-second pause.
				while (wait)
				{
					yield return new WaitForSeconds(1);
				}
				yield return new WaitForSeconds(3);
			}
		}
	}
}
