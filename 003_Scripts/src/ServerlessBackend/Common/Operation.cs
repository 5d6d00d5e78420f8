/*
 * Lists the backend operations a request can name, from data storage and search to room, broadcast
 * and user management.
 */
using System;

namespace ServerlessBackend.Common
{
	[Serializable]
	public enum Operation {
		NoOp,
		StoreData,
		DeleteData,
		FindData,
		CreateRoom,
		LeaveRoom,
		JoinRoom,
		JoinRandomRoom,
		GetRoomsInfo,
		Broadcast,
		SetPrivateProperties,
		GetAllUsers,
		SetUserProperties,
		GetUsersCount,
		GetUsersInfo,
		SendUserMessage,
		SetVisible,
		GetDataCount,
		SetUserId
	
	}
}
