/// <summary>
/// Six image browser states; None is zero, the default of an unset field.
/// </summary>
public enum ImageBrowserStatus
{
    None,
    Loading,
    Processing,
    Finished,
    Canceled,
    Error
}
