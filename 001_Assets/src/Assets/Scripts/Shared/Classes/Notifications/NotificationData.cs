/*
 * Stores a notification with a new GUID string as its Id, an optional payload and an optional
 * expiry. IsExpired returns false when no date is set and otherwise compares the date with local
 * time.
 */
using System;

public class NotificationData
{
    public NotificationData()
    {
        Id = Guid.NewGuid().ToString();
        Message = string.Empty;
        Type = NotificationType.Message;
        ExpirationDate = null;
    }

    public string Id { get; protected set; }
    public string Message { get; set; }
    public object Data { get; set; }
    public DateTime? ExpirationDate { get; set; }
    public NotificationType Type { get; set; }

    public bool IsExpired()
    {
        if (!ExpirationDate.HasValue) { return false; }

        return ExpirationDate < DateTime.Now;
    }
}
