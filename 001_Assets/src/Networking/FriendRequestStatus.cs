/*
 * Three request statuses; Any is zero, the default of an unset value.
 */
namespace Networking
{
    public enum FriendRequestStatus
    {
        Any,
        Sent,
        Accepted
    }
}
