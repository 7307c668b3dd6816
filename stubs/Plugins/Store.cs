// Stand-in for the in-app purchase plugins (the IAP plugin and the Amazon store plugin): billing cannot be
// reached here, so every purchase is refused and product data comes back empty.
using System;
using System.Collections.Generic;

public class IAPProduct { }

public static class IAP
{
	public static void init(string publicKey) { }

	public static void requestProductData(string[] iosProductIdentifiers, string[] androidSkus, Action<List<IAPProduct>> completionHandler) {
		completionHandler(new List<IAPProduct>());
	}

	public static void purchaseConsumableProduct(string productId, Action<bool> completionHandler) {
		completionHandler(false);
	}
}

public class AmazonItem { }

public class AmazonReceipt
{
	public string sku;
}

public static class AmazonIAPManager
{
	public static event Action itemDataRequestFailedEvent;
	public static event Action<List<string>, List<AmazonItem>> itemDataRequestFinishedEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<AmazonReceipt> purchaseSuccessfulEvent;

	internal static void ItemDataRequestFinished(List<string> unavailableSkus) {
		if (itemDataRequestFinishedEvent != null) itemDataRequestFinishedEvent(unavailableSkus, new List<AmazonItem>());
	}

	internal static void PurchaseFailed(string reason) {
		if (purchaseFailedEvent != null) purchaseFailedEvent(reason);
	}
}

public static class AmazonIAP
{
	public static void initiateItemDataRequest(string[] items) {
		AmazonIAPManager.ItemDataRequestFinished(new List<string>(items));
	}

	public static void initiatePurchaseRequest(string sku) {
		AmazonIAPManager.PurchaseFailed("Failed");
	}
}
