using System;
using System.Collections.Generic;
using AppStores;

// The game's purchase flow: the store's products and their prices, a purchase through the store, then its receipt
// validated by the backend, which credits the player and answers with their data.
public static class InAppPurchaseManager
{
	public static IEnumerable<StoreProduct> AvailableProductList { get { return AppStore.products; } }

	public static void PurchaseProduct(string productId, Action onSuccess, Action<string> onFailedLocalizedError)
	{
		AppStore.Purchase(productId, (signedData, signature) =>
		{
			GameSparksManager.ProcessPurchaseAndroid(signedData, signature, productId, (validatedProductId, playerDataJson, validatedSignature) =>
			{
				PlayerData.Instance.LoadFromJson(playerDataJson);
				onSuccess();
			}, (failedSignature, errorJson) => onFailedLocalizedError(Language.Get("PurchaseFailed", LocalizationSheet.MenuUnity)));
		}, storeError => onFailedLocalizedError(Language.Get("PurchaseFailed", LocalizationSheet.MenuUnity)));
	}
}
