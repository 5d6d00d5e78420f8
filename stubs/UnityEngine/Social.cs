// Stand-in for Unity's SocialPlatforms: the game only names the namespace (a using), so it holds one empty type.
namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile { }
}
