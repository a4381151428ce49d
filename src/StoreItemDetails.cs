/*
 * One real-money item of the store: its PlayFab catalog item and the app store's price for it, as
 * shown (itemPriceComplete, empty when the app store gave none) and as a number (itemPriceValue).
 */
using PlayFab.ClientModels;

public class StoreItemDetails {

	public CatalogItem catalogItem;
	public string itemPriceComplete = string.Empty;
	public float itemPriceValue;
}
