/// <summary>
/// Five named outcomes; None is zero, the default of an unset field.
/// </summary>
public enum UserManagerStatus
{
    None,
    UserFound,
    UserNotFound,
    InvalidCredentials,
    Error
}
