/*
 * Names the kinds of broadcast events, covering general, room and user notifications.
 */
namespace ServerlessBackend.Common
{
	internal enum BroadcastType {
		Broadcast,
		UserJoinedRoom,
		UserLeftRoom,
		RoomPrivatePropertiesSet,
		ReceiveRoomInfo,
		UserMessage,
		ReceiveRoomVisible
	}
}
