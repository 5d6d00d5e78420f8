/*
 * Wraps a serverless backend's player records and user accounts in callback-style calls for
 * registering, logging in, loading the local player and looking up other players, their pictures
 * and online counts. Each call builds a query on a Data<T> store, runs it through Coroutiner, and
 * then reads LastOpResult and Result in a completion lambda that reports to the caller. Lookups
 * are keyed on PlayerId, and an id containing "@" is treated as an e-mail account. Login writes
 * the shared PlayerData.playerData, which GetUser later reads when it pushes name and picture
 * properties to the backend user.
 */
using System;
using System.Linq;
using System.Collections;
using ServerlessBackend;
using ServerlessBackend.Data;
using ServerlessBackend.Search;
using ServerlessBackend.Users;
using Networking;
using System.Collections.Generic;
using UnityEngine;

static public class UserManager {
	/// <summary>
	/// Decides registration without a query where it can: first by the backend's own e-mail user
	/// id, then by rejecting ids without "@", then by matching the cached local player that already
	/// has a stored _id; only otherwise does it search the store.
	/// </summary>
	static public void IsRegistered( PlayerDataSerializable playerData, Action<UserManagerResult> callback ) {
		UserManagerResult userData = new UserManagerResult(playerData, UserManagerStatus.None, false);
		
		if (SBInit.GetUserId().Contains("@") && SBInit.GetUserId().Equals(playerData.PlayerId, StringComparison.OrdinalIgnoreCase)) {
			userData.Status = UserManagerStatus.UserFound;
			callback(userData);
			return;
		}
		
		if (!playerData.PlayerId.Contains("@")) {
			userData.Status = UserManagerStatus.UserNotFound;
			callback(userData);
			return;
		}
		
		if (playerData != null && !string.IsNullOrEmpty(playerData.PlayerId) && PlayerData.playerData != null && playerData.PlayerId.Equals(PlayerData.playerData.PlayerId, StringComparison.OrdinalIgnoreCase) && !string.IsNullOrEmpty(PlayerData.playerData._id)) {
			userData.Status = UserManagerStatus.UserFound;
			callback(userData);
			return;
		}
		
		var data = new Data<PlayerDataSerializable>();
		DataQueryBuilder<PlayerDataSerializable> dqb = data.GetQueryBuilder();
		dqb.AddCriterion(t => t.PlayerId, SearchOp.Equals, playerData.PlayerId);
		
		// The query is paged with Pagination(0, 1) because only the first match is read.
		var pagination = new Pagination(0, 1);
		dqb.AddPagination(pagination);

		Action completed = () => {
			if (!data.LastOpResult.Success) {
				userData.Status = UserManagerStatus.Error;
				callback(userData);
				return;
			}

			var item = data.GetResultItems().FirstOrDefault();
			
			if (item != null) {
				userData.Status = UserManagerStatus.UserFound;
				callback(userData);
			}
			else {
				userData.Status = UserManagerStatus.UserNotFound;
				callback(userData);
			}
		};

		Coroutiner.RunCoroutine(new IEnumerator[] { data.Find(dqb) }, completed);
	}
	
	/// <summary>
	/// Looks the id up first, so an existing record is returned as UserFound unchanged rather than
	/// saved again; only UserNotFound leads to a save of the supplied data.
	/// </summary>
	static public void Register( PlayerDataSerializable playerData, Action<UserManagerResult> callback, bool useFacebook = false ) {
		GetPlayerDataSerializable(playerData.PlayerId, (result) => {
			switch (result.Status) {
				case (UserManagerStatus.UserNotFound) :
				var encData = new Data<PlayerDataSerializable>();
				encData.SetItem(playerData);

				Coroutiner.RunCoroutine(
					encData.Save(),
					() => {
						// The result carries the supplied data; a failed save changes only the
						// status to Error.
						result.PlayerData = playerData;
						if (!encData.LastOpResult.Success) {
							result.Status = UserManagerStatus.Error;
						}
						callback(result);
					});
				break;

				case (UserManagerStatus.UserFound) :
					callback(result);
					break;
				
				case (UserManagerStatus.Error) :
					callback(result);
					break;
			}

		}, false);
	}
	
	static public void Login( PlayerDataSerializable playerData, Action<UserManagerResult> callback, bool useFacebook = false ) {
		Debug.Log ("login called - " + playerData.PlayerId);
		
		GetPlayerDataSerializable(playerData.PlayerId, result => {
			switch (result.Status) {
				case (UserManagerStatus.UserNotFound) :
					callback(result);
					break;
				
				case (UserManagerStatus.UserFound) :
					// A stored password matching either the supplied password or the supplied
					// FacebookId passes this check.
					if (result.PlayerData.PlayerPassword != playerData.PlayerPassword && result.PlayerData.PlayerPassword != playerData.FacebookId) {
						result.Status = UserManagerStatus.InvalidCredentials;
						callback(result);
						return;
					}
				
					// The shared PlayerData.playerData is replaced only after the client connects,
					// and GetUser(true) then pushes its name and picture to the backend user.
					SBInit.ConnectClient(playerData.PlayerId, (connected) => {
						if (connected) {
							PlayerData.playerData = result.PlayerData;
							GetUser(true);
				
							callback(result);
						}
						else {
							result.Status = UserManagerStatus.Error;
							callback(result);
						}
					});
					break;
				
				case (UserManagerStatus.Error) :
					callback(result);
					break;
			}
		}, false);
	}
	
	/// <summary>
	/// Ids without "@" are reported as Error with null data, so Register and Login pass Error back
	/// for them without querying.
	/// </summary>
	static void GetPlayerDataSerializable(string email, Action<UserManagerResult> callback, bool useFacebook = false ) {
		if (!email.Contains("@")) {
			callback(new UserManagerResult(null, UserManagerStatus.Error, useFacebook));
			return;
		}
		
		var data = new Data<PlayerDataSerializable>();
		DataQueryBuilder<PlayerDataSerializable> dqb = data.GetQueryBuilder();
		dqb.AddCriterion(t => t.PlayerId, SearchOp.Equals, email);
		
		var pagination = new Pagination(0, 1);
		dqb.AddPagination(pagination);
		
		Action completed = () => {	
			var result = new UserManagerResult();
			result.UseFacebook = useFacebook;
			
			if (data.LastOpResult.Success) {			
				var item = data.Result.FirstOrDefault();
				
				if (item != null) {
					// PlayerData is filled from GetResultItems only after the raw Result shows at
					// least one match.
					result.PlayerData = data.GetResultItems().FirstOrDefault();
					result.Status = UserManagerStatus.UserFound;
				}
				else {
					result.Status = UserManagerStatus.UserNotFound;
				}
				callback(result);
			}
			else {
				result.Status = UserManagerStatus.Error;
				callback(result);
			}
		};
		
		Coroutiner.RunCoroutine( data.Find(dqb), completed);
	}
	
	/// <summary>
	/// Prefers ConnectionManager.UserId over the backend's id when both hold an e-mail; with
	/// neither, it returns an empty PlayerDataSerializable without querying.
	/// </summary>
	static public void LoadPlayerData( Action<PlayerDataSerializable> callback ) {
		var userId = ConnectionManager.UserId;
		var sbUserId = SBInit.GetUserId();
		
		var email = string.Empty;
		
		if (userId.Contains("@")) {
			email = userId;
		}
		else if (sbUserId.Contains("@")) {
			email = sbUserId;
		}
		
		if (!email.Contains("@")) {
			callback(new PlayerDataSerializable());
			return;
		}
		
		var data = new Data<PlayerDataSerializable>();
		var dqb = data.GetQueryBuilder();
		dqb.AddCriterion(t => t.PlayerId, SearchOp.Equals, email);
		
		var pagination = new Pagination(0, 1);
		dqb.AddPagination(pagination);
		
		Action completed = () => {
			Debug.Log ("Load data: " + data.LastOpResult.Success);
			
			if (data.Result != null) {
				foreach(var stored in data.Result) {
					var loadedItem = stored.GetItem();
					Debug.Log ("Data: "+ (loadedItem != null ? loadedItem.PlayerId : "null"));
				}
			}
			
			var callbackResult = data.GetResultItems().FirstOrDefault();
			
			// No match while disconnected waits 8 seconds and calls LoadPlayerData again, so it
			// repeats as long as the connection stays down and no record is found.
			if (callbackResult == null && !ConnectionManager.IsConnected) {
				var waitTime = 8.0f;
				Debug.Log("Waiting "+ waitTime + " to connect");
				Coroutiner.RunCoroutine(ConnectionManager.WaitForSeconds(waitTime), () => {
					if (!ConnectionManager.IsConnected) {
						Debug.Log("Failed to connect after "+waitTime+", calling wait again..");
					}
					LoadPlayerData( callback );
				});
			}
			else {
				var getImage = true;
				
				// No match while connected means a new player: a fresh user id is generated and an
				// empty record is returned with no picture load.
				if (callbackResult == null) {
					SBInit.GenerateUserId();

					callbackResult = new PlayerDataSerializable();
					
					getImage = false;
				}
				
				if (getImage) {
					UserManager.GetPicture(callbackResult.PlayerPictureId, (bytes) => {
						callbackResult.SetPlayerPicture(bytes);
						
						callback(callbackResult);
					});
				}
				else {
					callback(callbackResult);
				}
			}
		};
		
		Coroutiner.RunCoroutine(data.Find(dqb), completed);
	}
	
	/// <summary>
	/// Returns the user at once; the property update runs as a coroutine, so the returned user may
	/// not yet carry the new properties.
	/// </summary>
	static public User<UserProperties> GetUser(bool force = false) {
		var user = ConnectionManager.Client.GetOwnUser<UserProperties>();

		// Properties are pushed when forced or when the backend user's id differs from the
		// connection's user id.
		if (force || ConnectionManager.UserId != user.UserId) {
			UserProperties prop = new UserProperties();
			prop.PictureDataId = PlayerData.playerData.PlayerPictureId;
			prop.Name = PlayerData.playerData.FirstName;
			prop.UserId = ConnectionManager.UserId;
			
			Coroutiner.RunCoroutine(user.SetProperties(prop), () => {
				Debug.Log("User set props result: " + user.LastOpResult.Success + ", message: " + user.LastOpResult.Result + ", connected: " + ConnectionManager.IsConnected);
			});
		}
		
		return user;
	}
	
	/// <summary>
	/// Starts without waiting for the connection; LoadPlayerPicture retries once with waiting if
	/// that first lookup fails.
	/// </summary>
	static public void GetPicture(string pictureId, Action<byte[]> callback) {
		LoadPlayerPicture (false,pictureId, callback);
	}
	
	static void GetPictureWrapper(PlayerStatus status, bool loadImage, string pictureId, Action<PlayerStatus> callback) {
		// A picture is fetched only when requested, not already present and the client is
		// connected; otherwise the status is returned as is.
		if (loadImage && status.Image == null && ConnectionManager.IsConnected ) {
			GetPicture(pictureId, (bytes) => {
				status.Image = bytes;
				
				callback(status);
			});
		}
		else {
			callback(status);
		}
	}
	
	static public void GetOnlinePlayerStatus(string userId, bool loadImage, Action<PlayerStatus> callback) {
		var user = GetUser();
		
		var playerStatus = new PlayerStatus();
		playerStatus.UserId = userId;
		
		// The local user counts as online without a query, and its picture id comes from the
		// shared player data.
		if (user.UserId == userId) {
			playerStatus.Name = user.Properties.Name;
			playerStatus.Status = true;
			
			GetPictureWrapper(playerStatus, loadImage, PlayerData.playerData.PlayerPictureId, callback);
		}
		else {
			Coroutiner.RunCoroutine(new IEnumerator[] { ConnectionManager.WaitUntilConnected(), user.GetUsersInfo(new string[] {userId}) }, () => {
				var pictureId = string.Empty;
				
				if (user.LastOpResult.Success) {
					var userInfo = user.Result.FirstOrDefault();
				
					// Another user is online only when the backend returns info with properties;
					// otherwise Status stays false and the picture id stays empty, so no picture
					// is loaded.
					playerStatus.Status = false;
				
					if (userInfo != null && userInfo.Properties != null) {
						playerStatus.Status = true;
						playerStatus.Name = userInfo.Properties.Name;
						pictureId = userInfo.Properties.PictureDataId;
					}
				}

				UserManager.GetPictureWrapper(playerStatus, loadImage, pictureId, callback);
			});
		}
	}
	
	static public void GetPlayerStatus(string userId, bool loadImage, Action<PlayerStatus> callback) {
		var user = GetUser();
		var status = new PlayerStatus();
		status.UserId = userId;
		
		// For the local user, Status reflects the current connection state.
		if (user.UserId == userId) {
			status.Name = user.Properties.Name;
			status.Status = ConnectionManager.IsConnected;
			GetPictureWrapper(status, loadImage, user.Properties.PictureDataId, callback);
		}
		else {
			//we use  data <PlayerDataSerializable> because offline player names are stored there:
			
			var data = new Data<PlayerDataSerializable>();
			DataQueryBuilder<PlayerDataSerializable> dqb = data.GetQueryBuilder();
			dqb.AddCriterion(t => t.PlayerId, SearchOp.Equals, userId);
			

			// The stored record is fetched first, and the online status is asked afterwards, so an
			// online result wins and the stored names are only a fallback.
			Coroutiner.RunCoroutine(new IEnumerator[] { ConnectionManager.WaitUntilConnected(), data.Find(dqb) }, () => {
				GetOnlinePlayerStatus(userId, loadImage, (playerStatus) => {
					if (playerStatus.Status) {
						callback(playerStatus);
					}
					else {
						var pictureId = string.Empty;
						
						if (data.LastOpResult.Success) {
							var userInfo = data.Result.FirstOrDefault();
							
							if (userInfo != null ) {
								playerStatus.Status = false;
								// The offline name joins the stored first and last names with a
								// space.
								playerStatus.Name = userInfo.GetItem().FirstName + " " + userInfo.GetItem().LastName;
								pictureId = userInfo.GetItem().PlayerPictureId;
							}
						}						
						GetPictureWrapper(playerStatus, loadImage, pictureId, callback);
					}
				});
			});
		}
	}
	
	/// <summary>
	/// Loads pictures for all found players one at a time, in result order; with three results,
	/// responses goes 0, 1, 2 and the loop ends when it reaches 3.
	/// </summary>
	static public IEnumerator GetPlayersWithImageByQuery ( Data<PlayerDataSerializable> data, DataQueryBuilder<PlayerDataSerializable> query) {
		yield return ConnectionManager.Client.StartCoroutine(data.Find(query, true));
		
		if (data.LastOpResult.Success) {
			var responses = 0;
			
			while(responses != data.Result.Count) {
				var gotResponse = false;
				var loadInProgress = false;
				
				// Starts one picture load and yields a frame; loadInProgress stops a second load
				// from starting for the same index.
				while (!gotResponse && data.Result.Count > 0 && !loadInProgress) {
					
					var item = data.Result[responses].Item;
					
					loadInProgress = true;
					LoadPlayerPicture (false, item.PlayerPictureId, (bytes) => {
						item.SetPlayerPicture(bytes);
						gotResponse = true;
						responses++;
						
						loadInProgress = false;
					});
					
					yield return null;
				}
				
				while (!gotResponse) yield return null;
			}
		}
	}
	
	/// <summary>
	/// Queries every id at once and calls back a single time, when the number of replies equals the
	/// number of ids, so the list follows reply order, not input order.
	/// </summary>
	static public void GetCompletePlayerData( string[] userIds, Action<List<PlayerDataSerializable>> callback ) {
		var responses = 0;
		var list = new List<PlayerDataSerializable>();
		
		userIds = userIds ?? new string[0];
		
		if (userIds.Length == 0) {
			callback(list);
			return;
		}
		
		// Missing records arrive as null and are counted but not added, so the list can be shorter
		// than userIds.
		Action<PlayerDataSerializable> addToList = (serializedData) => {
			if (serializedData != null) {
				list.Add(serializedData);
			}
			
			responses++;
			
			if (responses == userIds.Length) {
				callback(list);
			}
		};
		
		var dataList = new List<Data<PlayerDataSerializable>>();
		
		foreach(var userId in userIds) {
			var data = new Data<PlayerDataSerializable>();
			dataList.Add(data);
			DataQueryBuilder<PlayerDataSerializable> dqb = data.GetQueryBuilder();
			dqb.AddCriterion(t => t.PlayerId, SearchOp.Equals, userId);
						
			Coroutiner.RunCoroutine(new IEnumerator[] { ConnectionManager.WaitUntilConnected(), data.Find(dqb) }, () =>	{
				if (data.LastOpResult.Success && data.Result.Count > 0) {
					var serializedData = data.Result.First().GetItem();
					// The picture load waits for the connection here, because the record query has
					// already waited for it.
					LoadPlayerPicture(true, serializedData.PlayerPictureId, (bytes) => {
						serializedData.SetPlayerPicture(bytes);
						
						addToList(serializedData);
					});
				}
				else {
					addToList(null);
				}
			});
		}
	}
	
	/// <summary>
	/// An empty or null id returns null at once. Otherwise the first try without waiting that fails
	/// or finds nothing calls this again with waitForConnect true, and that second try returns null
	/// on failure, so at most two lookups run.
	/// </summary>
	static public void LoadPlayerPicture(bool waitForConnect, string pictureId, Action<byte[]> callback ) {
		if (string.IsNullOrEmpty(pictureId)) {
			callback(null);
			return;
		}
		
		var coroutines = new List<IEnumerator>();
		
		if (waitForConnect) {
			coroutines.Add(ConnectionManager.WaitUntilConnected());
		}
		
		var imageStorage = new Data<BinaryData>();
		var dqb = imageStorage.GetQueryBuilder();
		dqb.AddCriterion(t => t._id, SearchOp.Equals, pictureId);
		
		Action completed = () => {
			byte[] bytes = null;
			
			if (imageStorage.LastOpResult.Success && imageStorage.Result.Count > 0) {
				bytes = imageStorage.Result.First().Item.Data;
			}
			else if (!waitForConnect) {
				UserManager.LoadPlayerPicture(true, pictureId, callback);
				return;
			}
			callback(bytes);
			
		};
		
		coroutines.Add(imageStorage.Find(dqb));
		
		Coroutiner.RunCoroutine(coroutines.ToArray(), completed);
	}
	
	static public void GetUsersOnlineCount( Action<int> callback ) {
		var user = GetUser();
		
		Coroutiner.RunCoroutine(user.GetUsersCount(), () => {
			int count = 0;
			
			// The count stays 0 when the call fails; on success the result string is parsed as an
			// integer.
			if (user.LastOpResult.Success) {
				count = int.Parse(user.LastOpResult.Result);
			}
						
			callback(count);
		});
	}
	
	/// <summary>
	/// Clones the current player count times through a JSON round trip, saves each clone as a new
	/// record, and adds every clone's id to the player's friends.
	/// </summary>
	static public void CreateDummyAccounts( int count, Action callback ) {
		Debug.Log ("Starting saving dummy accounts");
		var start = DateTime.Now;
		
		// When FriendIds already exists, this is the same list, so the ids are added to it
		// directly.
		var friends = PlayerData.playerData.FriendIds ?? new List<string> ();
		
		var json = JSON.Serialize(PlayerData.playerData);
		var testId = Guid.NewGuid().ToString ().Substring(0, 8);
		
		var responses = 0;
		
		for(var i = 0; i < count; i++) {	
			var newPlayerData = JSON.Deserialize<PlayerDataSerializable>(json);
			
			// Clearing _id makes each save create a new record instead of overwriting the current
			// player's.
			newPlayerData._id = null;
			
			// Ids are an 8-character random prefix plus the index, so with count 3 they end in 0,
			// 1 and 2.
			newPlayerData.PlayerId = testId + i;
			newPlayerData.FriendIds = null;
			
			friends.Add(newPlayerData.PlayerId);
			
			newPlayerData.FirstName = PlayerData.FirstName + " " + testId + " " + i;
			
			var usersData = new Data<PlayerDataSerializable>();
			usersData.KeepOnExpire = false;
			
			usersData.SetItem(newPlayerData);
			
			Coroutiner.RunCoroutine(usersData.Save(), () => {
				responses++;
				
				// The final step runs once all saves have replied; with count zero no save starts
				// and callback is never called.
				if (responses == count) {
					
					PlayerData.playerData.FriendIds = friends;
					PlayerData.Fuel = PlayerData.Fuel;
					
					var time = DateTime.Now - start;
					
					Debug.Log ("Saving dummy accounts done, time taken: " + time.TotalMilliseconds + "ms for " + count + " accounts");
					callback();
				}
			});
			
		}
	}
}
