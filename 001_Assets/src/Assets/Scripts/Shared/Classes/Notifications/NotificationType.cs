/// <summary>
/// Kinds of notification; Unspecified is the default value, 0.
/// </summary>
public enum NotificationType
{
    Unspecified,
    Message,
    GameRequest,
    FrindRequest,
    Update
}
