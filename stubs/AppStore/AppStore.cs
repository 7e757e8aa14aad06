// Stand-in for the app stores (Google Play, App Store) behind in-app purchases: no money moves. It lists the products it is given and
// answers every purchase unpaid, unless a test's own call sets the next purchase paid; a paid purchase comes with a signed receipt.
using System;
using System.Collections.Generic;

namespace AppStores
{
	public class StoreProduct
	{
		public string productId;
		public string price;
		public string currencyCode;
	}

	public static class AppStore
	{
		public static readonly List<StoreProduct> products = new List<StoreProduct>();

		/// Whether the next purchase is paid; only a test sets it, and it goes back to unpaid once answered.
		public static bool payNextPurchase;

		/// Calls onPaid with the signed data and its signature, or onFailed with the store's reason.
		public static void Purchase(string productId, Action<string, string> onPaid, Action<string> onFailed)
		{
			bool paid = payNextPurchase && products.Exists(p => p.productId == productId);
			payNextPurchase = false;
			if (!paid) { onFailed("PaymentDeclined"); return; }
			string signedData = "{\"productId\":\"" + productId + "\",\"orderId\":\"" + Guid.NewGuid().ToString("N") + "\"}";
			onPaid(signedData, Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(signedData)));
		}
	}
}
