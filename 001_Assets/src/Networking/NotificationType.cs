/*
 * Two notification kinds, Friend (zero, the default) and Game.
 */
namespace Networking
{
    public enum NotificationType
    {
        Friend,
        Game
    }
}
