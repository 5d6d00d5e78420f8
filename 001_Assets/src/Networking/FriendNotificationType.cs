/*
 * Two friend notification kinds; FriendRequestReceived is the zero default.
 */
namespace Networking
{
    public enum FriendNotificationType
    {
        FriendRequestReceived,
        FriendRequestAccepted
    }
}
