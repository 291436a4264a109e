// Stand-in for the store's in-app billing plug-in (the Java activity's RequestPurchase / TryRestorePurchase):
// there is no store here, so a purchase answers unpaid and a restore finds nothing, back to the handler object
// by message as the plug-in answers. Only a test's own call (SetPaidForTest) makes the next purchase paid.
using UnityEngine;

public static class StoreBilling
{
	static bool paidForTest;

	/// <summary>The next purchase is paid: its receipt (orderId, packageName, developerPayload, purchaseToken) goes to OnVerifyReceipt.</summary>
	public static void SetPaidForTest(bool paid) { paidForTest = paid; }

	public static void RequestPurchase(GameObject handler, string sku, string gameProductId, string payload)
	{
		if (!paidForTest)
		{
			handler.SendMessage("OnFailedPurchase", "unpaid", SendMessageOptions.DontRequireReceiver);
			return;
		}
		paidForTest = false;
		JSONObject receipt = JSONObject.Create();
		receipt.AddField("orderId", "test-order-" + gameProductId);
		receipt.AddField("packageName", "stand-in.store");
		receipt.AddField("productId", sku);
		receipt.AddField("developerPayload", payload);
		receipt.AddField("purchaseToken", "test-token-" + gameProductId);
		handler.SendMessage("OnVerifyReceipt", receipt.ToString(), SendMessageOptions.DontRequireReceiver);
	}

	public static void TryRestorePurchase(GameObject handler)
	{
		handler.SendMessage("OnRestoreReceipt", string.Empty, SendMessageOptions.DontRequireReceiver);
	}
}
