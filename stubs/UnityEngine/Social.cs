// Stand-in for Unity's SocialPlatforms: the user profile shape, no platform behind it.
namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
		string userName { get; }
		string id { get; }
	}
}
