// Stand-in for the Unibill in-app purchase SDK: ready at once, no store here, so every purchase fails unpaid.
using System;
using Unibill;

public enum UnibillState
{
    SUCCESS,
    SUCCESS_WITH_ERRORS,
    CRITICAL_ERROR,
}

public class PurchasableItem
{
    public string Id { get; private set; }

    public PurchasableItem(string id)
    {
        Id = id;
    }

    public override string ToString()
    {
        return Id;
    }
}

public static class Unibiller
{
    public static event Action<UnibillState> onBillerReady;
    public static event Action<PurchaseEvent> onPurchaseCompleteEvent;
    public static event Action<PurchaseFailedEvent> onPurchaseFailed;

    public static bool Initialised { get; private set; }
    public static string[] Errors = new string[0];

    /// <summary>
    /// Raises onBillerReady synchronously, inside this call and only to handlers already
    /// subscribed; real Unibill reports readiness only after the platform store has answered.
    /// </summary>
    public static void Initialise()
    {
        Initialised = true;
        if (onBillerReady != null)
            onBillerReady(UnibillState.SUCCESS);
    }

    /// <summary>
    /// For any id, the failure is raised synchronously, before this call returns; real Unibill
    /// passes the purchase to the platform store, and the store's answer arrives later.
    /// </summary>
    public static void initiatePurchase(string id)
    {
        if (onPurchaseFailed != null)
            onPurchaseFailed(new PurchaseFailedEvent(new PurchasableItem(id), PurchaseFailureReason.BILLING_UNAVAILABLE, "No store on this device: the item was not paid."));
    }

    /// <summary>Only tests call this: the store reports the item as paid.</summary>
    public static void CompletePurchaseForTest(string id)
    {
        if (onPurchaseCompleteEvent != null)
            onPurchaseCompleteEvent(new PurchaseEvent(new PurchasableItem(id)));
    }
}

namespace Unibill
{
    public enum PurchaseFailureReason
    {
        BILLING_UNAVAILABLE,
    }

    public class PurchaseEvent
    {
        public PurchasableItem PurchasedItem { get; private set; }

        public PurchaseEvent(PurchasableItem item)
        {
            PurchasedItem = item;
        }
    }

    public class PurchaseFailedEvent
    {
        public PurchasableItem PurchasedItem { get; private set; }
        public PurchaseFailureReason Reason { get; private set; }
        public string Message { get; private set; }

        public PurchaseFailedEvent(PurchasableItem item, PurchaseFailureReason reason, string message)
        {
            PurchasedItem = item;
            Reason = reason;
            Message = message;
        }
    }
}
