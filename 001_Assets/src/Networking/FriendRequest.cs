/*
 * Backend record of one friend request between two user ids, with its status, keyed by its stored
 * _id.
 */
namespace Networking
{
    using ServerlessBackend.Data;

    public class FriendRequest : DataBase
    {
        public string FromUserId { get; set; }

        public string ToUserId { get; set; }

        public FriendRequestStatus Status { get; set; }

        public override object GetKey()
        {
            return this._id;
        }
    }
}
