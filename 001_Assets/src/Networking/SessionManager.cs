/*
 * Runs one multiplayer race session on a serverless room backend: it creates a room or searches
 * for one, keeps a lobby list of the room's users, counts down to a shared start time and chains
 * races until the room's track list is used up. Create and join paths both go through SetUpRoom,
 * which subscribes the join, leave and broadcast handlers. When the local user's join event
 * arrives, UpdateTime starts the countdown from the room's HostTime and, at five seconds, sends
 * racer data and launches CallStartWhenReady, which raises OnRaceStarted. During a race, ready
 * signals, positions and finish times travel as broadcasts whose first element is an OpCode.
 * CheckUsersFinished reports results, resets per-race state and restarts the countdown for the
 * next track.
 */
using ServerlessBackend;
using ServerlessBackend.Rooms;
using ServerlessBackend.Search;
using Networking.Models;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Networking
{
	public class SessionManager : IDisposable
	{
		/// <summary>
		/// Attempt count shared by reliable broadcasts and by the room search in JoinPublicGame.
		/// </summary>
		private const int SendTries = 5;
		/// <summary>
		/// Races start on a grid spaced this far apart, counted from the host's HostTime;
		/// TimeBeforeRaceStart steps forward along it.
		/// </summary>
		public const int SessionWaitTime = 60;
		public const int PrivateSessionWaitOffset = 10;

		private class RoomPrivateProperties
		{
			public int Time { get; set; }
		}

		/// <summary>
		/// Public room properties that the room query filters on; tracks are kept as a
		/// comma-separated string of enum integers.
		/// </summary>
		private class CreateGameModelSerializable
		{
			public CreateGameModelSerializable()
			{
				// Gives each room a random int id; private joins search by this id, and
				// CreatePrivateGame sends it in friend invites.
				GameId = Guid.NewGuid().GetHashCode();
			}

			public CreateGameModelSerializable(CreateGameModel model) : this()
			{
				NumberOfLaps = model.NumberOfLaps;
				NumberOfPlayers = model.NumberOfPlayers;

				Region = model.Region;
				Division = model.Division;
				SetTracks(model.Tracks);
				// The creator's clock value is the anchor every member's countdown is computed
				// from.
				HostTime = ConnectionManager.ApplicationTime;
				GameType = model.GameType;
				SessionType = model.SessionType;
				Penalties = model.Penalties;
				SessionId = model.SessionId;
			}

			public int GameId { get; set; }
			public int NumberOfLaps { get; set; }
			public int NumberOfPlayers { get; set; }
			public int Region { get; set; }
			public int Division { get; set; }
			public string Tracks { get; set; }
			public int HostTime { get; set; }
			public GameType GameType { get; set; }
			public SessionType SessionType { get; set; }
			public bool Penalties { get; set; }
			public string SessionId { get; set; }

			private List<RaceTrack> tracks;

			/// <summary>
			/// Parses once and caches, so "3,0,7" becomes tracks 3, 0 and 7; later edits to the
			/// Tracks string are not reflected.
			/// </summary>
			public List<RaceTrack> GetTracks()
			{
				if (tracks == null)
				{
					var parsed = Tracks.Split(',').Select(t => int.Parse(t));
					tracks = new List<RaceTrack>();

					foreach (var track in parsed)
					{
						tracks.Add((RaceTrack) track);
					}
				}

				return tracks;
			}

			public void SetTracks (List<RaceTrack> tracks)
			{
				this.tracks = tracks;
				// Keeps the cache and the string in step, e.g. tracks 2 and 5 become "2,5".
				Tracks = string.Join(",", tracks.Select(t => ((int)t).ToString()).ToArray());
			}
		}

		private List<PlayerStatus> playerStatuses = new List<PlayerStatus>();
		/// <summary>
		/// Racer data received through SendPlayerData broadcasts; it is kept across races, unlike
		/// the other per-race lists.
		/// </summary>
		private List<OnlineRacer> racers = new List<OnlineRacer>();
		private List<PlayerResult> playerResults = new List<PlayerResult>();
		/// <summary>
		/// Racers who left before a data receiver was registered for them; AddDataReceiver reports
		/// the departure later.
		/// </summary>
		private List<OnlineRacer> playersLeft = new List<OnlineRacer>();

		private Dictionary<string, IDataReceiver> dataReceivers = new Dictionary<string, IDataReceiver>();

		private Action<List<PlayerStatus>> OnPlayersChanged;
		private Action<int> OnTimeRemainingChanged;
		private Action<StartGameModel> OnRaceStarted;

		private Room<CreateGameModelSerializable, RoomPrivateProperties> room;
		private GamePhase phase;
		/// <summary>
		/// Index of the next track to race; it is incremented when a race starts and never reset.
		/// </summary>
		private int NextRace = 0;
		private List<string> readyUsers = new List<string>();
		private VehicleSerializableData vehicle;

		private Action AllPlayersReady;
		private Action<List<PlayerResult>, bool> OnAllPlayersFinished;

		private enum GamePhase
		{
			None,
			PreparingSession,
			SearchingSession,
			InSession,
			InGame
		}

		/// <summary>
		/// Stops the next join step that sees it and is cleared there, so it stays set until some
		/// join attempt consumes it.
		/// </summary>
		private bool cancelJoining;

		/// <summary>
		/// Once set, incoming positions are ignored until ResetData clears it.
		/// </summary>
		private bool playerFinishedRace = false;

		private ServerlessBackend.Client client { get { return ConnectionManager.Client; } }

		/// <summary>
		/// Sent as an int in the first broadcast element, so the member order is part of the wire
		/// format.
		/// </summary>
		private enum OpCode
		{
			SendPlayerData,
			SendPlayerLocation,
			SendPlayerReady,
			SendPlayerTime
		}

		public SessionManager(Action<StartGameModel> onRaceStarted)
		{
			this.OnRaceStarted = onRaceStarted;
		}

		/// <summary>
		/// Also used by CreatePrivateGame; the room gets a random Guid name and a user limit of
		/// NumberOfPlayers.
		/// </summary>
		public void CreatePublicGame(CreateGameModel model, Action<bool> onGameCreated)
		{
			var serializableModel = new CreateGameModelSerializable(model);
			Debug.Log(JSON.Serialize(serializableModel));
			room = new Room<CreateGameModelSerializable, RoomPrivateProperties>(Guid.NewGuid().ToString(), model.NumberOfPlayers, true, serializableModel);
			SetUpRoom(room.CreateRoom(), onGameCreated);
		}

		public void JoinPublicGame(JoinGameModel model, Action<bool> onGameFound)
		{
			JoinGame(model, onGameFound, SendTries, SearchScope.Track);
		}

		/// <summary>
		/// Ordered from widest to narrowest; each retry steps one value down toward Any.
		/// </summary>
		private enum SearchScope
		{
			Any,
			Region,
			Division,
			Track
		}
		/// <summary>
		/// Public searches widen Track, Division, Region, Any, then stay at Any; other session
		/// types keep their scope.
		/// </summary>
		private SearchScope GetNextSearchScope(JoinGameModel model, SearchScope currentScope)
		{
			if (model.SessionType != SessionType.Public)
				return currentScope;

			if (currentScope == SearchScope.Any)
				return SearchScope.Any;

			return currentScope - 1;
		}

		/// <summary>
		/// One search per try; after the last failed try, onGameFound(false) is called.
		/// </summary>
		private void JoinGame(JoinGameModel model, Action<bool> onGameFound, int tries, SearchScope publicGameScope)
		{
			if(cancelJoining)
			{
				cancelJoining = false;
				return;
			}

			if(tries == 0)
			{
				onGameFound(false);
				return;
			}

			// A nameless placeholder room used only to run the query.
			var findRoom = new Room<CreateGameModelSerializable, RoomPrivateProperties>(string.Empty, -1, false, null);

			var builder = new RoomQueryBuilder<CreateGameModelSerializable, RoomPrivateProperties>();

			builder.AddCriterion<SessionType, SessionType>(t => t.SessionType, SearchOp.Equals, model.SessionType);
			switch (model.SessionType)
			{
				case SessionType.Private:
					builder.AddCriterion<int, int>(t => t.GameId, SearchOp.Equals, model.GameId);
					break;
				case SessionType.LiveEvent:
					builder.AddCriterion<int, int>(t => t.Division, SearchOp.Equals, model.Division);
					builder.AddCriterion<int, int>(t => t.Region, SearchOp.Equals, model.Region);
					break;
				case SessionType.Public:
					// Track and Division scopes filter on both region and division, Region scope
					// only on region, and Any on neither.
					if (publicGameScope >= SearchScope.Region)
						builder.AddCriterion<int, int>(t => t.Region, SearchOp.Equals, model.Region);

					if(publicGameScope >= SearchScope.Division)
						builder.AddCriterion<int, int>(t => t.Division, SearchOp.Equals, model.Division);
					break;
			}

			// Retries after half a second with one fewer try and a wider scope; with 5 tries the
			// scopes are Track, Division, Region, Any, Any.
			var waitBeforeRetryAction = new Action(() => Coroutiner.RunCoroutine(ConnectionManager.WaitForSeconds(0.5f), () => JoinGame(model, onGameFound, tries - 1, GetNextSearchScope(model, publicGameScope))));

			Coroutiner.RunCoroutine(findRoom.FindRooms(builder, 0, 30), () =>
			{
				if(cancelJoining)
				{
					cancelJoining = false;
					return;
				}

				bool didNotJoinAnyRooms = true;
				
				if (findRoom.LastOpResult.Success)
				{
					foreach (var result in findRoom.Result)
					{
						var tracks = result.PublicProperties.GetTracks();

						// A room must have free places; it then qualifies when it is a live event,
						// when it lists the wanted track, or when the scope allows it, which for
						// public searches wider than Track accepts any track.
						if (result.MaxUsers != result.CurrentUsers &&
							(model.SessionType == SessionType.LiveEvent ||
								((model.SessionType != SessionType.LiveEvent && tracks.Contains(model.Track)) ||
								 SearchScopeAllowsJoin(model, publicGameScope, result))))
						{
							didNotJoinAnyRooms = false;
							// Only the first matching room is tried; a failed join falls back into
							// the same retry countdown.
							room = 
								new Room<CreateGameModelSerializable, RoomPrivateProperties> 
								(result.Name, -1, true, null);

							SetUpRoom(room.JoinRoom(), (joinedRoom) =>
							{
								if (room.Joined)
								{
									phase = GamePhase.InSession;
									NotifyAllUsersJoinedOrLeft();
									onGameFound(true);
								}
								else
									waitBeforeRetryAction();
							});

							break;
						}
					}
				}
				else
				{
					// A failed query ends the whole join without further retries.
					Debug.LogError("Did not get room result");
					onGameFound(false);
					return;
				}

				if (didNotJoinAnyRooms)
				{
					waitBeforeRetryAction();
				}
			});
		}

		private bool SearchScopeAllowsJoin(JoinGameModel model, SearchScope publicGameScope, RoomInfo<CreateGameModelSerializable, RoomPrivateProperties> roomInfo)
		{
			// Private rooms were already matched by GameId, so they pass; live events pass because
			// of the check in the caller.
			if (model.SessionType != SessionType.Public)
				return model.SessionType == SessionType.Private;

			switch (publicGameScope)
			{
				case SearchScope.Track:
					var tracks = roomInfo.PublicProperties.GetTracks();
					return tracks.Contains(model.Track);
			}

			return true;
		}

		/// <summary>
		/// Invites go out only after the room exists, using the GameId that private searches filter
		/// on.
		/// </summary>
		internal void CreatePrivateGame(CreateGameModel model, List<string> userIds, Action<bool> onCreate)
		{
			CreatePublicGame(model, created =>
			{
				if (created)
					FriendManager.Instance.InviteFriendsToGame(room.PublicProperties.GameId, userIds);

				onCreate(created);
			});
		}

		public void CancelJoining()
		{
			cancelJoining = true;
		}

		/// <summary>
		/// Rebuilds settings from the room; SessionId and HostTime are not copied.
		/// </summary>
		public CreateGameModel GetCreateGameModel()
		{
			if (room == null || room.PublicProperties == null)
				return null;
			
			var createGameModel = new CreateGameModel()
			{
				Division = room.PublicProperties.Division,
				GameType = room.PublicProperties.GameType,
				SessionType = room.PublicProperties.SessionType,
				NumberOfLaps = room.PublicProperties.NumberOfLaps,
				NumberOfPlayers = room.PublicProperties.NumberOfPlayers,
				Penalties = room.PublicProperties.Penalties,
				Region = room.PublicProperties.Region,
				Tracks = room.PublicProperties.GetTracks()
			};

			return createGameModel;
		}

		/// <summary>
		/// Handlers are attached before the coroutine runs so join events raised during create or
		/// join are caught; the local join event later moves the phase to InSession.
		/// </summary>
		private void SetUpRoom(IEnumerator coroutine, Action<bool> callback)
		{
			room.OnUserJoinedRoom += Room_OnUserJoinedRoom;
			room.OnUserLeftRoom += Room_OnUserLeftRoom;
			room.OnRoomBroadcast += OnRoomBroadcast;
			phase = GamePhase.PreparingSession;
			Coroutiner.RunCoroutine(coroutine, () => callback(room.Joined));
		}

		/// <summary>
		/// A user counts as joined when the room's user list contains them, and one status entry is
		/// kept per user.
		/// </summary>
		private void NotifyUserJoinedOrLeft(string userId)
		{
			if (room == null)
				return;

			bool joined = room.Users.Contains(userId);

			var playerStatus = playerStatuses.SingleOrDefault(t => t.UserId == userId);
			if(playerStatus == null)
			{
				playerStatus = new PlayerStatus();
				playerStatus.UserId = userId;
				playerStatus.ImageLoaded = false;
				playerStatuses.Add(playerStatus);
			}
			playerStatus.Status = joined;

			if (joined)
			{
				if(playerStatus.Image == null && !playerStatus.ImageLoaded)
				{
					// Flagged before the request so repeated calls fetch the profile only once;
					// the reply calls back here to push the filled-in status.
					playerStatus.ImageLoaded = true;
					UserManager.GetOnlinePlayerStatus(userId, true, status =>
					{
						if(status != null)
						{
							playerStatus.Image = status.Image;
							playerStatus.Name = status.Name;
							playerStatus.Status = status.Status;
							NotifyUserJoinedOrLeft(userId);
						}
					});
				}
			}
			else if (NextRace == 0)
			{
				playerStatuses.Remove(playerStatus);
			}

			if (OnPlayersChanged != null)
				OnPlayersChanged(playerStatuses);
		}

		/// <summary>
		/// Returns 0 to 59: hostTime 100 at time 230 steps 160, 220, 280, giving 50; equal times
		/// give 0.
		/// </summary>
		private int TimeBeforeRaceStart(int hostTime)
		{
			var applicationTime = ConnectionManager.ApplicationTime;

			while (hostTime < applicationTime)
			{
				hostTime += SessionWaitTime;
			}

			var waitTime = hostTime - applicationTime;

			return waitTime;
		}

		/// <summary>
		/// Returns once ApplicationTime changes, so the one-second loop in UpdateTime ticks just
		/// after each change.
		/// </summary>
		private IEnumerator WaitUntilRoundSecond()
		{
			var currentTime = ConnectionManager.ApplicationTime;

			while (currentTime == ConnectionManager.ApplicationTime)
			{
				yield return null;
			}
		}

		/// <summary>
		/// Reports the remaining time each second while in session; it ends when the phase changes
		/// or the room is cleared.
		/// </summary>
		private IEnumerator UpdateTime(int hostTime)
		{
			bool callWhenReadyCalled = false;

			if (OnTimeRemainingChanged != null)
			{
				OnTimeRemainingChanged(TimeBeforeRaceStart(hostTime));
			}

			yield return client.StartCoroutine(WaitUntilRoundSecond());

			while (room != null && phase == GamePhase.InSession)
			{
				var time = TimeBeforeRaceStart(hostTime);

				if (OnTimeRemainingChanged != null)
				{
					OnTimeRemainingChanged(time);
				}

				// The first listed user shows the room while more than five remain and hides it at
				// five, when everyone also sends racer data.
				if (time > 5 && !room.IsVisible && room.Users.First() == ConnectionManager.UserId)
				{
					Coroutiner.RunCoroutine(room.SetVisible(true), null);
				}

				if (time == 5)
				{
					if(room.Users.FirstOrDefault() == ConnectionManager.UserId)
						Coroutiner.RunCoroutine(room.SetVisible(false), null);

					SendPlayerData();
				}

				// Starts the start watcher once per cycle; reaching 0 re-arms it in case no race
				// began.
				if(!callWhenReadyCalled && time <= 5)
				{
					callWhenReadyCalled = true;
					Coroutiner.RunCoroutine(CallStartWhenReady(hostTime), null);
				}

				if (time == 0)
				{
					callWhenReadyCalled = false;
				}

				yield return new WaitForSeconds(1);
			}
		}

		/// <summary>
		/// Waits for the countdown to reach 0 with at least two users; with one user the countdown
		/// wraps and the wait goes on.
		/// </summary>
		private IEnumerator CallStartWhenReady(int hostTime)
		{
			while (room != null && (TimeBeforeRaceStart(hostTime) > 0 || room.Users.Count == 1))
				yield return new WaitForSeconds(0.1f);

			if (room != null && room.Users.Count > 1)
			{
				// Waits until racer data exists for every current room user.
				while (room != null && room.Users.Count != racers.Count(t => room.Users.Contains(t.UserId)))
					yield return null;

				// Guards against a second start if two watchers reach this point.
				if(phase != GamePhase.InGame)
				{
					StartGameModel model = new StartGameModel()
					{
						NumberOfLaps = room.PublicProperties.NumberOfLaps,
						Track = room.PublicProperties.GetTracks()[NextRace++],
						Racers = new List<OnlineRacer>()
					};

					foreach(var user in room.Users)
					{
						var racer = racers.FirstOrDefault(t => t.UserId == user);
						if(racer != null)
						{
							racer.IsPlayer = ConnectionManager.UserId == user;
							model.Racers.Add(racer);
						}
					}

					OnTimeRemainingChanged(0);
					phase = GamePhase.InGame;
					OnRaceStarted(model);
				}
			}
		}

		/// <summary>
		/// Falls back to the selected vehicle when none was set through SetPlayerVehicle.
		/// </summary>
		private void SendPlayerData()
		{
			if (vehicle == null)
			{
				Debug.Log("Vehicle is null: sending PlayerData.SelectedVehicle");
				vehicle = PlayerData.SelectedVehicle;
			}

			if(vehicle == null)
			{
				throw new Exception("Player vehicle is null!!!");
			}

			OnlineRacer model = new OnlineRacer()
			{
				Name = PlayerData.FirstName,
				Nationality = PlayerData.Nationality,
				Team = PlayerData.TeamName,
				Vehicle = vehicle,
				UserId = ConnectionManager.UserId
			};

			var json = JSON.Serialize(model);
			BroadcastReliable(OpCode.SendPlayerData, SendTries, json);
		}

		/// <summary>
		/// Resends after each failed result, up to tries attempts in total, then only logs a
		/// warning.
		/// </summary>
		private void BroadcastReliable(OpCode code, int tries, object data)
		{
			if (tries > 0)
			{
				Coroutiner.RunCoroutine(room.BroadcastReliable((int) code, data), () =>
				{
					if (!room.LastOpResult.Success)
					{
						BroadcastReliable(code, tries - 1, data);
					}
				});
			}
			else
				Debug.LogWarning("Failed to send data! Code: " + code);
		}

		/// <summary>
		/// data[0] carries the op code and data[1] the payload.
		/// </summary>
		private void OnRoomBroadcast(Room<CreateGameModelSerializable, RoomPrivateProperties> room, string userId, params object[] data)
		{
			OpCode code = (OpCode) Convert.ToInt32(data[0]);

			switch(code)
			{
				case OpCode.SendPlayerData:
					var player = JSON.Deserialize<OnlineRacer>((string)data[1]);
					// Replaces any earlier entry, so data sent again does not duplicate a racer.
					racers.RemoveAll(t => t.UserId == player.UserId);
					racers.Add(player);
					break;
				case OpCode.SendPlayerLocation:
					if(!playerFinishedRace && dataReceivers.ContainsKey(userId))
					{
						// Reverses SendData: four bytes per float, so 12 decoded bytes give three
						// floats.
						var bytearray = Convert.FromBase64String((string)data[1]);
						var floatarray = new float[bytearray.Length / 4];
						Buffer.BlockCopy(bytearray, 0, floatarray, 0, bytearray.Length);

						IDataReceiver toReceive = dataReceivers[userId];
						toReceive.ReceiveData(floatarray);
					}
					break;
				case OpCode.SendPlayerReady:
					CheckUsersReady(userId);
					break;
				case OpCode.SendPlayerTime:
					var result = new PlayerResult()
					{
						Time = Convert.ToSingle(data[1]),
						UserId = userId
					};

					for (int i = 0; i < racers.Count; i++)
					{
						if (racers[i].UserId == userId)
						{
							result.Name = racers[i].Name;
							break;
						}
					}

					playerResults.Add(result);
					CheckUsersFinished();
					break;
				default:
					Debug.LogWarning("Not handled received broadcast");
					break;
			}
		}

		private void Room_OnUserLeftRoom(Room<CreateGameModelSerializable, RoomPrivateProperties> room, string userId)
		{
			Debug.Log("User left room");
			// After the local user leaves, the phase becomes None and the rest of this handler
			// does nothing.
			if (userId == ConnectionManager.UserId)
			{
				phase = GamePhase.None;
			}
			
			if(phase == GamePhase.InSession)
			{
				NotifyUserJoinedOrLeft(userId);
			}
			else if(phase == GamePhase.InGame)
			{
				var player = racers.FirstOrDefault(t => t.UserId == userId);
				if(player != null)
				{
					if(dataReceivers.ContainsKey(userId))
					{
						dataReceivers[userId].PlayerDisconnected();
					}
					else
					{
						// Queued until AddDataReceiver is called for this user.
						playersLeft.Add(player);
					}
				}
				// Rechecked because the departed user no longer counts toward readiness or
				// finishing.
				CheckUsersReady(null);
				CheckUsersFinished();
			}
		}

		private void Room_OnUserJoinedRoom(Room<CreateGameModelSerializable, RoomPrivateProperties> room, string userId)
		{
			// The local join starts the countdown from the host's HostTime.
			if (userId == ConnectionManager.UserId)
			{
				phase = GamePhase.InSession;
				Coroutiner.RunCoroutine(UpdateTime(room.PublicProperties.HostTime), null);
			}

			Debug.Log("User " + userId + " joined room");
			NotifyAllUsersJoinedOrLeft();
		}

		private void NotifyAllUsersJoinedOrLeft()
		{
			if(room != null)
			{
				foreach (var userId in room.Users)
				{
					NotifyUserJoinedOrLeft(userId);
				}
			}
		}

		public void SetPlayerVehicle(VehicleSerializableData vehicle)
		{
			this.vehicle = vehicle;

			if(room != null)
			{
				var hostTime = room.PublicProperties.HostTime;
				var wait = TimeBeforeRaceStart(hostTime);

				// Under five seconds the scheduled send in UpdateTime has already passed, so the
				// data is sent now.
				if (wait < 5)
				{
					SendPlayerData();
				}
			}
		}

		/// <summary>
		/// Tracks from NextRace on, e.g. three tracks with NextRace 1 give the last two; null
		/// outside a session.
		/// </summary>
		public List<RaceTrack> GetRemainingRaceTracks()
		{
			if(phase == GamePhase.InGame || phase == GamePhase.InSession)
			{
				var tracks = new List<RaceTrack>();

				var allTracks = room == null ? new List<RaceTrack>() : room.PublicProperties.GetTracks();

				for (int i = NextRace; i < allTracks.Count; i++)
				{
					tracks.Add(allTracks[i]);
				}

				return tracks;
			}

			return null;
		}

		/// <summary>
		/// Pushes the current player list at once, so a new screen starts filled.
		/// </summary>
		public void SetCallbacks(Action<List<PlayerStatus>> OnPlayersChanged, Action<int> OnTimeRemainingChanged)
		{
			this.OnPlayersChanged = OnPlayersChanged;
			this.OnTimeRemainingChanged = OnTimeRemainingChanged;
			NotifyAllUsersJoinedOrLeft();
		}

		public bool IsLiveEvent()
		{
			bool isLiveEvent = room != null && room.PublicProperties != null && room.PublicProperties.SessionType == SessionType.LiveEvent;
			return isLiveEvent;
		}

		/// <summary>
		/// Throws unless the room is a live event.
		/// </summary>
		public string GetLiveEventId()
		{
			if(!IsLiveEvent())
				throw new Exception("GetLiveEventId - current session is not of type live event");

			return room.PublicProperties.SessionId;
		}

		/// <summary>
		/// Packs each float into four bytes as base64 and sends it unreliably, without the retries
		/// BroadcastReliable adds.
		/// </summary>
		public void SendData(params float[] data)
		{
			var byteData = new byte[data.Length * 4];
			Buffer.BlockCopy(data, 0, byteData, 0, byteData.Length);

			var floatString = Convert.ToBase64String(byteData);
			
			room.BroadcastUnreliable((int)OpCode.SendPlayerLocation, floatString);
		}

		/// <summary>
		/// Replays a departure that arrived before this receiver was registered.
		/// </summary>
		public void AddDataReceiver(string userId, IDataReceiver receiver)
		{
			dataReceivers[userId] = receiver;

			var player = playersLeft.SingleOrDefault(t => t.UserId == userId);

			if(player != null)
			{
				receiver.PlayerDisconnected();
				playersLeft.Remove(player);
			}
		}

		/// <summary>
		/// Stores the callbacks that the ready and finish checks call, broadcasts this player's
		/// ready signal, then checks in case everyone else was already ready.
		/// </summary>
		public void UserReady(Action allPlayersReady, Action<List<PlayerResult>, bool> onAllPlayersFinished)
		{
			this.AllPlayersReady = allPlayersReady;
			this.OnAllPlayersFinished = onAllPlayersFinished;
			BroadcastReliable(OpCode.SendPlayerReady, SendTries, 0);
			CheckUsersReady(null);
		}

		/// <summary>
		/// Everyone is ready when each current room user is in readyUsers; entries for departed
		/// users are ignored by Except.
		/// </summary>
		private void CheckUsersReady(string readyUser)
		{
			if(readyUser != null)
			{
				readyUsers.Add(readyUser);
				readyUsers = readyUsers.Distinct().ToList();
			}

			if(room.Users.Except(readyUsers).Count() == 0)
			{
				AllPlayersReady();
			}
		}

		/// <summary>
		/// Fires when every current room user has a result; results from departed users are
		/// filtered out.
		/// </summary>
		private void CheckUsersFinished()
		{
			var ids = playerResults.Select(t => t.UserId);

			if (room.Users.Except(ids).Count() == 0)
			{
				var results = playerResults.Where(t => room.Users.Contains(t.UserId)).ToList();
				// True once NextRace has passed the last track.
				bool finishedAll = room.PublicProperties.GetTracks().Count <= NextRace;

				OnAllPlayersFinished(results, finishedAll);

				ResetData();

				if (!finishedAll)
				{
					// Anchored at the current time, so the first report is 0 and after the next
					// tick the wait becomes 59, the full grid interval.
					Coroutiner.RunCoroutine(UpdateTime(ConnectionManager.ApplicationTime), null);
				}
			}
		}

		/// <summary>
		/// Also stops incoming positions from being applied.
		/// </summary>
		public void FinishedRace(float time)
		{
			Debug.Log("finished race with time " + time);
			playerFinishedRace = true;
			BroadcastReliable(OpCode.SendPlayerTime, SendTries, time);
		}

		/// <summary>
		/// Clears per-race state and returns to InSession; racers, NextRace and the lobby list
		/// carry over to the next race.
		/// </summary>
		private void ResetData()
		{
			playerResults = new List<PlayerResult>();
			phase = GamePhase.InSession;

			playersLeft = new List<OnlineRacer>();
			readyUsers = new List<string>();
			dataReceivers = new Dictionary<string, IDataReceiver>();
			playerFinishedRace = false;
		}

		#region IDisposable Support

		private bool disposedValue = false;
		/// <summary>
		/// Leaving is asynchronous; room is cleared only when the leave coroutine completes, and
		/// later calls do nothing.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			Debug.LogWarning("Session manager dispose called");
			if (!disposedValue)
			{
				if (disposing)
				{
					if (room != null && room.Joined)
					{
						Coroutiner.RunCoroutine(room.LeaveRoom(), () =>
						{
							Debug.LogWarning("Session manager disposed");
							room = null;
						});
					}
				}

				disposedValue = true;
			}
		}

		public void Dispose()
		{
			Dispose(true);
		}
		#endregion
	}
}
