/*
 * The store's catalog and purchases. BuildCatalog reads the PlayFab catalog and sorts its items by
 * ItemClass into the lists the store screens read (gems and packs are sold for real money, the
 * rest for gems, VC, or event points, EP), and raises OnCatalogConstructed, or
 * OnCatalogConstructionFailed when a real-money item has no price in the catalog.
 * StartVirtualPurchase buys an item with virtual currency on PlayFab and raises
 * OnSuccessfulVirtualPurchase with the item id, or OnFailedVirtualPurchase; StartRealPurchase
 * sends a real-money item to the app store, which must be paid before anything is given.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;
using GameAnalyticsSDK;

public static class StoreController {

	#region Constants
	public const string VC = "GM";	// Gems
	public const string EP = "EP";	// Event points
	public const string RM = "RM";	// Real money, in US cents

	public const string GEMS_CLASS				= "gems";
	public const string PACK_CLASS				= "pack";
	public const string CONSUMABLE_CLASS		= "consumable";
	public const string NON_CONSUMABLE_CLASS	= "non_consumable";
	public const string SKILL_CLASS				= "skill";
	public const string SLOT_CLASS				= "slot";
	public const string SKIN_CLASS				= "skin";
	public const string CHEST_CLASS				= "chest";
	public const string SELL_ARTIFACT_CLASS		= "sell_artifact";
	#endregion

	#region Events
	public delegate void CatalogConstructedEvent();
	public static event CatalogConstructedEvent OnCatalogConstructed;
	public static event CatalogConstructedEvent OnCatalogConstructionFailed;

	public delegate void SuccessfulVirtualPurchaseEvent(string itemID);
	public static event SuccessfulVirtualPurchaseEvent OnSuccessfulVirtualPurchase;

	public delegate void FailedVirtualPurchaseEvent();
	public static event FailedVirtualPurchaseEvent OnFailedVirtualPurchase;
	#endregion

	public static bool isCatalogLoaded = false;

	public static List<StoreItemDetails> gemItems = new List<StoreItemDetails> ();
	public static List<StoreItemDetails> packItems = new List<StoreItemDetails> ();
	public static List<CatalogItem> consumableItems = new List<CatalogItem> ();
	public static List<CatalogItem> nonConsumableItems = new List<CatalogItem> ();
	public static List<CatalogItem> skillsItems = new List<CatalogItem> ();		// AUTOTAP, DPS, CRITICAL_CHANCE, CRITICAL_DAMAGE, TAP_DAMAGE
	public static List<CatalogItem> skinItems = new List<CatalogItem> ();		// In SKINS_ID order
	public static List<CatalogItem> chestItems = new List<CatalogItem> ();		// SMALL, MEDIUM, BIG
	public static Dictionary<string, CatalogItem> slotItems = new Dictionary<string, CatalogItem> ();	// By item id
	public static CatalogItem sellArtifactItem;

	#region Catalog
	public static void BuildCatalog () {
		PlayFabClientAPI.GetCatalogItems (new GetCatalogItemsRequest (), OnCatalogLoaded, OnCatalogError);
	}

	static void OnCatalogLoaded (GetCatalogItemsResult result) {
		gemItems.Clear ();
		packItems.Clear ();
		consumableItems.Clear ();
		nonConsumableItems.Clear ();
		skillsItems.Clear ();
		skinItems.Clear ();
		chestItems.Clear ();
		slotItems.Clear ();

		foreach (CatalogItem item in result.Catalog) {
			switch (item.ItemClass) {
				case GEMS_CLASS:
					gemItems.Add (new StoreItemDetails { catalogItem = item });
					break;
				case PACK_CLASS:
					packItems.Add (new StoreItemDetails { catalogItem = item });
					break;
				case CONSUMABLE_CLASS:
					consumableItems.Add (item);
					break;
				case NON_CONSUMABLE_CLASS:
					nonConsumableItems.Add (item);
					break;
				case SKILL_CLASS:
					skillsItems.Add (item);
					break;
				case SKIN_CLASS:
					skinItems.Add (item);
					break;
				case CHEST_CLASS:
					chestItems.Add (item);
					break;
				case SLOT_CLASS:
					slotItems.Add (item.ItemId, item);
					break;
				case SELL_ARTIFACT_CLASS:
					sellArtifactItem = item;
					break;
			}
		}

		bool hasPrices = SetRealMoneyPrices (gemItems) & SetRealMoneyPrices (packItems);
		isCatalogLoaded = true;
		Debug.Log ("[StoreController] Catalog loaded: " + result.Catalog.Count + " items");

		if (hasPrices) {
			if (OnCatalogConstructed != null)
				OnCatalogConstructed ();
		} else {
			if (OnCatalogConstructionFailed != null)
				OnCatalogConstructionFailed ();
		}
	}

	static void OnCatalogError (PlayFabError error) {
		Debug.Log ("[StoreController] GetCatalogItems error: " + error.ErrorMessage);
	}
	#endregion

	#region Virtual purchases
	public static void StartVirtualPurchase (string itemID, int price, string itemClass, string catalogVersion, string currency = VC) {
		PlayFabClientAPI.PurchaseItem (new PurchaseItemRequest {
			ItemId = itemID,
			Price = price,
			VirtualCurrency = currency,
			CatalogVersion = catalogVersion
		}, delegate (PurchaseItemResult result) {
			Debug.Log ("[StoreController] Bought " + itemID + " for " + price + " " + currency);
			GameAnalytics.NewResourceEvent (GAResourceFlowType.Sink, currency, price, itemClass, itemID);
			BackEndManager.SendEventVirtualCurrencyModified ();
			if (OnSuccessfulVirtualPurchase != null)
				OnSuccessfulVirtualPurchase (itemID);
		}, delegate (PlayFabError error) {
			Debug.Log ("[StoreController] Purchase of " + itemID + " failed: " + error.ErrorMessage);
			if (OnFailedVirtualPurchase != null)
				OnFailedVirtualPurchase ();
		});
	}
	#endregion

	#region Real-money purchases
	/// <summary>
	/// Gives each real-money item its catalog price (RM, in US cents); an item without one is shown
	/// without price, which makes the catalog construction fail.
	/// </summary>
	static bool SetRealMoneyPrices (List<StoreItemDetails> items) {
		bool hasPrices = true;
		foreach (StoreItemDetails item in items) {
			uint cents;
			if (item.catalogItem.VirtualCurrencyPrices != null && item.catalogItem.VirtualCurrencyPrices.TryGetValue (RM, out cents)) {
				item.itemPriceValue = cents / 100f;
				item.itemPriceComplete = "$" + item.itemPriceValue.ToString ("0.00", CultureInfo.InvariantCulture);
			} else {
				item.itemPriceValue = 0f;
				item.itemPriceComplete = string.Empty;
				hasPrices = false;
			}
		}
		return hasPrices;
	}

	/// <summary>
	/// Sends the item to the app store; when it is paid, the gems of its bundle are added to the
	/// player's balance and the purchase is reported like a virtual one.
	/// </summary>
	public static void StartRealPurchase (StoreItemDetails item) {
		string itemID = item.catalogItem.ItemId;
		BuyConfirmation.ShowLoading (true);
		AppStore.Purchase (itemID, delegate (bool paid) {
			if (!paid) {
				Debug.Log ("[StoreController] " + itemID + " was not paid");
				BuyConfirmation.ShowLoading (false);
				return;
			}

			PlayFabClientAPI.AddUserVirtualCurrency (new AddUserVirtualCurrencyRequest {
				VirtualCurrency = VC,
				Amount = (int)item.catalogItem.Bundle.BundledVirtualCurrencies [VC]
			}, delegate (ModifyUserVirtualCurrencyResult result) {
				BuyConfirmation.ShowLoading (false);
				GameAnalytics.NewResourceEvent (GAResourceFlowType.Source, VC, result.BalanceChange, item.catalogItem.ItemClass, itemID);
				BackEndManager.SendEventVirtualCurrencyModified ();
				if (OnSuccessfulVirtualPurchase != null)
					OnSuccessfulVirtualPurchase (itemID);
			}, delegate (PlayFabError error) {
				Debug.Log ("[StoreController] Giving the gems of " + itemID + " failed: " + error.ErrorMessage);
				BuyConfirmation.ShowLoading (false);
			});
		});
	}
	#endregion
}
