/*
 * Connects store purchases made through Unibill to player data. Initialize hooks the completion,
 * failure and ready handlers before starting Unibill. PurchaseItem starts a purchase only once
 * Unibill reports it is initialised, and otherwise shows an offline warning. A completed purchase
 * is matched by item id to a fuel, credits or trophies grant, after which player data is saved and
 * a success dialog is shown.
 */
using Unibill;
using UnityEngine;

public static class Purchasing
{
	public static void PurchaseItem(string id)
	{
		if (Unibiller.Initialised)
		{
			Unibiller.initiatePurchase(id);
		}
		else
		{
			DialogBox.ShowOneButtonDialog("Warning", @"Billing system is offline at the moment. Please try again later.");
		}
	}

	public static void Initialize()
	{
		// Handlers are subscribed only while Unibill is not yet initialised, so calling Initialize
		// after setup adds no duplicate handlers.
		if (Unibiller.Initialised == false)
		{
			Unibiller.onPurchaseCompleteEvent += Unibiller_onPurchaseCompleteEvent;
			Unibiller.onPurchaseFailed += Unibiller_onPurchaseFailed;
			Unibiller.onBillerReady += Unibiller_onBillerReady;

			Unibiller.Initialise();
			Debug.Log("Unibiller is initializing");
		}
	}

	private static void Unibiller_onPurchaseFailed(PurchaseFailedEvent obj)
	{
		DialogBox.ShowOneButtonDialog("Notification", "Purchase failed!\nPlease try again later.");
		Debug.Log(obj.Message + " " + obj.PurchasedItem + " " + obj.Reason);
	}

	private static void Unibiller_onPurchaseCompleteEvent(PurchaseEvent obj)
	{
		string id = obj.PurchasedItem.Id;
		// Fuel packs raise MaxFuel and refill to it, so 5fuel sets both MaxFuel and Fuel to 5. An
		// id with no matching case grants nothing but still saves and shows success.
		switch (id)
		{
			case "refill":
				PlayerData.Fuel = PlayerData.MaxFuel;
				break;
			case "4fuel":
				PlayerData.MaxFuel = 4;
				PlayerData.Fuel = PlayerData.MaxFuel;
				break;
			case "5fuel":
				PlayerData.MaxFuel = 5;
				PlayerData.Fuel = PlayerData.MaxFuel;
				break;
			case "7fuel":
				PlayerData.MaxFuel = 7;
				PlayerData.Fuel = PlayerData.MaxFuel;
				break;
			case "1000credits":
				PlayerData.CreditsTransaction(1000);
				break;
			case "2500credits":
				PlayerData.CreditsTransaction(2500);
				break;
			case "5000credits":
				PlayerData.CreditsTransaction(5000);
				break;
			case "10000credits":
				PlayerData.CreditsTransaction(10000);
				break;
			case "5trophies":
				PlayerData.CupsTransaction(5);
				break;
			case "10trophies":
				PlayerData.CupsTransaction(10);
				break;
			case "20trophies":
				PlayerData.CupsTransaction(20);
				break;
			case "50trophies":
				PlayerData.CupsTransaction(50);
				break;
		}
		PlayerData.SavePlayerData();
		DialogBox.ShowOneButtonDialog("Notification", "Purchase successful!");
	}

	private static void Unibiller_onBillerReady(UnibillState obj)
	{
		Debug.Log("Unibiller initialization finished.");
		if (obj != UnibillState.SUCCESS)
		{
			string errors = string.Empty;
			if (obj == UnibillState.CRITICAL_ERROR)
			{
				errors += "Paymant system encoured critical error. Number of errors" + Unibiller.Errors.Length + ". Errors:";
			}
			else
			{
				errors += "Paymant system encoured non critical error. Number of errors" + Unibiller.Errors.Length + ". Errors:";
			}
			// Each error is appended with a slash before it, so two errors a and b give "/a/b"
			// after the header text.
			for (var i = 0; i < Unibiller.Errors.Length; i++)
			{
				errors += "/" + Unibiller.Errors[i];
			}
			Debug.Log("Unibiller initialization failed. Errors:" + errors);
		}
		else
		{
			Debug.Log("Unibiller initialization successful.");
		}
	}
}
