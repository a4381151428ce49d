/*
 * Builds the in-game store panel from the catalog lists held by StoreController, starts purchases
 * when its buttons are clicked, and grants rewards when a purchase succeeds. Awake hooks three
 * StoreController events. A built or a failed catalog both lead to the same three button builders,
 * which instantiate prefabs under storeScrollerContent, and a successful purchase leads to
 * ProcessPurchase. Real-money buttons go straight to StartRealPurchase, while gem-priced buttons
 * first open BuyConfirmation and call StartVirtualPurchase from its callback. The fame and gold
 * amounts shown on buttons are kept in fields so the reward matches what was displayed, and
 * treasures won are queued through TreasuresManager once its canvas exists.
 */
using System;
using Global;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using Facebook.MiniJSON;

/// <summary>
/// Belongs on the store panel; Awake reads its RectTransform width, so the object needs one.
/// </summary>
public class StorefrontData : MonoBehaviour {
	
	#region Events
    public delegate void ResetSkills();
	/// <summary>
	/// Raised with no arguments after a rejuvenation potion purchase; ProcessPurchase checks for
	/// subscribers first.
	/// </summary>
	public static event ResetSkills OnResetSkills;

	public delegate void TutorialShop2 (TutorialManager.TUTORIAL_TYPES index);
	/// <summary>
	/// Raised with TUT_SHOP2 each time the store is shown while online.
	/// </summary>
	public static event TutorialShop2 tutorialShop2;
	#endregion

	#region Constants
	/// <summary>
	/// Catalog item ids. ProcessPurchase switches on them, so they must equal the ids that come
	/// back after a purchase. RANDOM_TREASURE is also matched against bundle contents to count
	/// prizes.
	/// </summary>
	public const string STARTER_PACK		= "starter_pack";
	public const string GEMS_PACK_4300		= "4300_gems_pack";
	public const string GEMS_PACK_7200		= "7200_gems_pack";
	public const string GEMS_PACK_14500		= "14500_gems_pack";
	public const string GEMS_PACK_29000		= "29000_gems_pack";
	public const string GEMS_PACK_72500		= "72500_gems_pack";
	public const string GEMS_PACK_145000	= "145000_gems_pack";
	public const string FAME_STORE 			= "fame_store";
	public const string POWER_IDOL 			= "power_idol";
	public const string REJUV_POTION		= "rejuv_potion";
	public const string MOCTEZUMA_CHEST		= "moctezuma_chest";
	public const string RANDOM_TREASURE		= "random_treasure";
	public const string COMMON_TREASURE		= "common_treasure";
	public const string MAGICAL_TREASURE	= "magical_treasure";
	public const string RARE_TREASURE		= "rare_treasure";
	public const string TREASURE_CLASS		= "treasure";
	#endregion

	// Misc
	List<Global.GlobalMethods.TREASURE_TYPE> treasureType = new List<Global.GlobalMethods.TREASURE_TYPE>();

	/// <summary>
	/// Parent for every instantiated store button, in creation order: packs, then gems, then the
	/// gem-priced items.
	/// </summary>
	[Header("Storefront")]
	public GameObject storeScrollerContent;
	public Button openStoreButton;
    /// <summary>
    /// Shown only when catalog construction fails, hidden when it succeeds.
    /// </summary>
    public GameObject offlineLabel;

    /// <summary>
    /// The six gem-tier prefabs are picked by sorted position, so a bundle's gem count decides
    /// which art it gets.
    /// </summary>
    [Header("Store Prefabs")]
    public GameObject storeGreenButton_1;
    public GameObject storeGreenButton_2;
    public GameObject storeGreenButton_3;
    public GameObject storeGreenButton_4;
    public GameObject storeGreenButton_5;
    public GameObject storeGreenButton_6;
    public GameObject storePackButton;
    public GameObject storeIdolButton;
    public GameObject storeFameButton;
    public GameObject storePotionButton;
    public GameObject storeChestButton;

    [Header("Gems Images")]
    public Sprite gem1;
    public Sprite gem2;
    public Sprite gem3;
    public Sprite gem4;
    public Sprite gem5;
    public Sprite gem6;

    /// <summary>
    /// Latest instance of each special button. ProcessPurchase destroys these and SetVisible
    /// refreshes their text; BuildPackButtons overwrites StarterPackGO for each pack it builds.
    /// </summary>
    GameObject PowerIdolGO;
    GameObject FameGO;
    GameObject ChestGO;
    GameObject PotionGO;
    GameObject StarterPackGO;

	/// <summary>
	/// Amounts shown on the fame and chest buttons, stored so ProcessPurchase grants the amount
	/// last displayed; the obscured types keep the values encrypted in memory.
	/// </summary>
	ObscuredLong fameToGive;
	ObscuredInt treasuresToGive;
	ObscuredDouble goldToGive;

	/// <summary>
	/// isVisible backs SetVisible; inside and outside are the two panel positions, set once in
	/// Awake.
	/// </summary>
	bool isVisible = false;
	Vector3 inside;
	Vector3 outside;

	void Awake () {
		StoreController.OnCatalogConstructed += ConstructStorefront;
		StoreController.OnCatalogConstructionFailed += CatalogConstructionFailed;
		StoreController.OnSuccessfulVirtualPurchase += ProcessPurchase;

		inside = new Vector3 (-2.55f, 94f, -2.55f);
		// Off-screen x is screen width plus five panel widths, e.g. 1080 + 5 × 300 = 2580 for a
		// 1080-wide screen and a 300-wide panel. Screen size is read only here.
		outside = new Vector3 (Screen.width + GetComponent<RectTransform> ().rect.width * 5f, 94f, 0f);
	}

	/// <summary>
	/// The StoreController events are static and outlive this object; without removing the handlers
	/// they would still be called after it is destroyed.
	/// </summary>
	void OnDestroy () {
		StoreController.OnCatalogConstructed -= ConstructStorefront;
		StoreController.OnCatalogConstructionFailed -= CatalogConstructionFailed;
		StoreController.OnSuccessfulVirtualPurchase -= ProcessPurchase;
	}

    /// <summary>
    /// Runs when the catalog loads. Packs are built first, so they sit at the top of the scroller.
    /// The open button unlocks only once tutorial 18 is done or tutorials are forced off.
    /// </summary>
    void ConstructStorefront () {

		offlineLabel.SetActive (false);

		BuildPackButtons ();
        BuildGemButtons ();

		BuildMiscButtons ();

		if (GlobalVariables.GetTutorialCompleted (18) || GlobalVariables.forceNoTutorialStatic)
			openStoreButton.interactable = true;
    }

    /// <summary>
    /// Same build as ConstructStorefront but with the offline label shown. Buttons are still made
    /// from whatever the StoreController lists hold, and empty gem prices then read as Offline.
    /// </summary>
    void CatalogConstructionFailed () {
        offlineLabel.SetActive (true);

        BuildPackButtons ();
        BuildGemButtons ();

        BuildMiscButtons ();

        if (GlobalVariables.GetTutorialCompleted (18) || GlobalVariables.forceNoTutorialStatic)
			openStoreButton.interactable = true;
    }

    /// <summary>
    /// Sorts the shared gemItems list by bundled gem count and builds one button for each item that
    /// has a bundle. Position after sorting picks the prefab, the reward labels and the bonus band,
    /// and gemItems[0] becomes the baseline used by CalculatePercentage.
    /// </summary>
    void BuildGemButtons () {
        int howManyGemItems = StoreController.gemItems.Count;

        // ORDENAR LA GEMAS POR NÚMERO DE DIAMANTES MENOR A MAYOR O BIEN EN EL PLAYFAB
        StoreItemDetails sid;

        if(StoreController.gemItems[0].catalogItem.Bundle != null)
            sid = StoreController.gemItems[0];

        // Exchange sort in place on StoreController.gemItems: for each y, any later entry with
        // fewer gems is swapped into y, so counts 7200, 4300, 14500 end up as 4300, 7200, 14500.
        // The indexes captured by the click handlers refer to this sorted order.
        for (int y = 0; y < howManyGemItems; y++) {
            if (StoreController.gemItems [y].catalogItem.Bundle != null) {
                for (int x = (y + 1); x < howManyGemItems; x++) {
                    if (StoreController.gemItems [y].catalogItem.Bundle.BundledVirtualCurrencies [StoreController.VC] > StoreController.gemItems [x].catalogItem.Bundle.BundledVirtualCurrencies [StoreController.VC]) {
                        sid = StoreController.gemItems[y];
                        StoreController.gemItems[y] = StoreController.gemItems[x];
                        StoreController.gemItems[x] = sid;
                    }
                }
            }
        }

        for (int i = 0; i < howManyGemItems; i++) {
			if (StoreController.gemItems[i].catalogItem.Bundle != null) {
				ObscuredUInt gemsQuantity = StoreController.gemItems[i].catalogItem.Bundle.BundledVirtualCurrencies[StoreController.VC];

                GameObject button;

                // Prefab chosen by sorted position; a seventh or later item reuses the first
                // tier's prefab.
                switch(i) {
                    case 0:
                        button = Instantiate(storeGreenButton_1);
                    break;
                    case 1:
                        button = Instantiate(storeGreenButton_2);
                    break;
                    case 2:
                        button = Instantiate(storeGreenButton_3);
                    break;
                    case 3:
                        button = Instantiate(storeGreenButton_4);
                    break;
                    case 4:
                        button = Instantiate(storeGreenButton_5);
                    break;
                    case 5:
                        button = Instantiate(storeGreenButton_6);
                    break;
                    default:
                        button = Instantiate(storeGreenButton_1);
                    break;
                }

                // Fill the Gems Texts
				button.transform.FindChild("GemsTexts").FindChild("GemsQuantityText").GetComponent<Text>().text = gemsQuantity.ToString();

                // Choose the Prices
                string itemPriceComplete = StoreController.gemItems [i].itemPriceComplete;
                // Spaces are stripped from the formatted price, e.g. "$ 4.99" becomes "$4.99".
                itemPriceComplete = itemPriceComplete.Replace (" ", string.Empty);
				button.transform.FindChild("PriceTexts").FindChild("NormalPrice").GetComponent<Text>().text = itemPriceComplete;
				// An empty price string shows Offline instead of a price.
				if (StoreController.gemItems [i].itemPriceComplete == string.Empty)
					button.transform.FindChild ("PriceTexts").FindChild ("NormalPrice").GetComponent<Text> ().text = "Offline";

                // Update Prizes
				int prizesQuantity = 0;
				// The reward block runs only for bundles with items; prizesQuantity counts just
				// the RANDOM_TREASURE entries among them.
				if (StoreController.gemItems [i].catalogItem.Bundle.BundledItems.Count > 0) {
					for (int o = 0; o < StoreController.gemItems [i].catalogItem.Bundle.BundledItems.Count; o++) {
						if (StoreController.gemItems [i].catalogItem.Bundle.BundledItems [o] == RANDOM_TREASURE)
							prizesQuantity++;
					}

					button.transform.FindChild ("Rewards").FindChild ("PrizeText").GetComponent<Text> ().text = "<color=\"#084949FF\">" + prizesQuantity.ToString () + "</color> " + LM.GetText (Global.GlobalConstants.T_STORE, 0);
				
					// Icon chosen by count: 1 shows 1treasure, 2 shows 2treasure, 4 shows
					// 3treasure and 5 shows 4treasure. Any other count, 3 included, shows
					// 3treasure.
					switch (prizesQuantity) {
						case 1:
						button.transform.FindChild ("Rewards").FindChild ("1treasure").gameObject.SetActive (true);
						button.transform.FindChild ("Rewards").FindChild ("2treasure").gameObject.SetActive (false);
						button.transform.FindChild ("Rewards").FindChild ("3treasure").gameObject.SetActive (false);
						button.transform.FindChild ("Rewards").FindChild ("4treasure").gameObject.SetActive (false);
						break;
						case 2:
						button.transform.FindChild ("Rewards").FindChild ("1treasure").gameObject.SetActive (false);
						button.transform.FindChild ("Rewards").FindChild ("2treasure").gameObject.SetActive (true);
						button.transform.FindChild ("Rewards").FindChild ("3treasure").gameObject.SetActive (false);
						button.transform.FindChild ("Rewards").FindChild ("4treasure").gameObject.SetActive (false);
						break;
						case 4:
						button.transform.FindChild ("Rewards").FindChild ("1treasure").gameObject.SetActive (false);
						button.transform.FindChild ("Rewards").FindChild ("2treasure").gameObject.SetActive (false);
						button.transform.FindChild ("Rewards").FindChild ("3treasure").gameObject.SetActive (true);
						button.transform.FindChild ("Rewards").FindChild ("4treasure").gameObject.SetActive (false);
						break;
						case 5:
						button.transform.FindChild ("Rewards").FindChild ("1treasure").gameObject.SetActive (false);
						button.transform.FindChild ("Rewards").FindChild ("2treasure").gameObject.SetActive (false);
						button.transform.FindChild ("Rewards").FindChild ("3treasure").gameObject.SetActive (false);
						button.transform.FindChild ("Rewards").FindChild ("4treasure").gameObject.SetActive (true);
						break;
						default:
						button.transform.FindChild ("Rewards").FindChild ("1treasure").gameObject.SetActive (false);
						button.transform.FindChild ("Rewards").FindChild ("2treasure").gameObject.SetActive (false);
						button.transform.FindChild ("Rewards").FindChild ("3treasure").gameObject.SetActive (true);
						button.transform.FindChild ("Rewards").FindChild ("4treasure").gameObject.SetActive (false);
						break;
					}

					// Tier 0 hides its plus sign and whole reward block. Tiers 1 to 5 write a
					// fixed artifact description for their position and show the bonus band only
					// when a price is known, since CalculatePercentage needs prices.
					switch (i) {
					case 0:
							button.transform.FindChild ("PlusSign").gameObject.SetActive (false);
							button.transform.FindChild("Rewards").gameObject.SetActive(false);
						break;
					case 1:
							button.transform.FindChild("Rewards").FindChild("ArtifactType").GetComponent<Text>().text = "(<color=\"#6666FFFF\">1 " + LM.GetText(Global.GlobalConstants.T_OBJECTCLASSES, 1) + "</color>)";
							if (StoreController.gemItems [i].itemPriceComplete != string.Empty) {
							button.transform.FindChild ("BandaPorcentaje").gameObject.SetActive (true);
							button.transform.FindChild ("BandaPorcentaje").FindChild ("Text").GetComponent<Text> ().text = "+" + CalculatePercentage (i, gemsQuantity) + "%";
							} else
								button.transform.FindChild ("BandaPorcentaje").gameObject.SetActive (false);
						break;
					case 2:
						button.transform.FindChild("Rewards").FindChild("ArtifactType").GetComponent<Text>().text = "(<color=\"#6666FFFF\">2 " + LM.GetText(Global.GlobalConstants.T_OBJECTCLASSES, 1) + "</color>)";
						if (StoreController.gemItems [i].itemPriceComplete != string.Empty) {
						button.transform.FindChild ("BandaPorcentaje").gameObject.SetActive (true);
						button.transform.FindChild ("BandaPorcentaje").FindChild ("Text").GetComponent<Text> ().text = "+" + CalculatePercentage (i, gemsQuantity) + "%";
						} else
							button.transform.FindChild ("BandaPorcentaje").gameObject.SetActive (false);
						break;
					case 3:
						button.transform.FindChild("Rewards").FindChild("ArtifactType").GetComponent<Text>().text = "(<color=\"#6666FFFF\">1 " + LM.GetText(Global.GlobalConstants.T_OBJECTCLASSES, 1) + "</color> " + LM.GetText(Global.GlobalConstants.T_STORE, 2) + " <color=\"#FFF200FF\">1 " + LM.GetText(Global.GlobalConstants.T_OBJECTCLASSES, 2) + "</color>)";
						if (StoreController.gemItems [i].itemPriceComplete != string.Empty) {
						button.transform.FindChild ("BandaPorcentaje").gameObject.SetActive (true);
						button.transform.FindChild ("BandaPorcentaje").FindChild ("Text").GetComponent<Text> ().text = "+" + CalculatePercentage (i, gemsQuantity) + "%";
						} else
							button.transform.FindChild ("BandaPorcentaje").gameObject.SetActive (false);
						break;
					case 4:
						button.transform.FindChild("Rewards").FindChild("ArtifactType").GetComponent<Text>().text = "(<color=\"#6666FFFF\">2 " + LM.GetText(Global.GlobalConstants.T_OBJECTCLASSES, 1) + "</color> " + LM.GetText(Global.GlobalConstants.T_STORE, 2) + " <color=\"#FFF200FF\">2 " + LM.GetText(Global.GlobalConstants.T_OBJECTCLASSES, 2) + "</color>)";
						if (StoreController.gemItems [i].itemPriceComplete != string.Empty) {
						button.transform.FindChild ("BandaPorcentaje").gameObject.SetActive (true);
						button.transform.FindChild ("BandaPorcentaje").FindChild ("Text").GetComponent<Text> ().text = "+" + CalculatePercentage (i, gemsQuantity) + "%";
						} else
							button.transform.FindChild ("BandaPorcentaje").gameObject.SetActive (false);
						break;
					case 5:
						button.transform.FindChild("Rewards").FindChild("ArtifactType").GetComponent<Text>().text = "(<color=\"#FFF200FF\">5 " + LM.GetText(Global.GlobalConstants.T_OBJECTCLASSES, 2) + "</color>)";
						if (StoreController.gemItems [i].itemPriceComplete != string.Empty) {
						button.transform.FindChild ("BandaPorcentaje").gameObject.SetActive (true);
						button.transform.FindChild ("BandaPorcentaje").FindChild ("Text").GetComponent<Text> ().text = "+" + CalculatePercentage (i, gemsQuantity) + "%";
						} else
							button.transform.FindChild ("BandaPorcentaje").gameObject.SetActive (false);
						break;
					}
				}					

                // Reparent Packs Buttons
                button.transform.SetParent (storeScrollerContent.transform);

                // Asignar método al botón
                int id = i;
				// Copies i into id because the lambda would otherwise capture the single loop
				// variable and see its final value when clicked.
				button.GetComponent<Button>().onClick.AddListener(() => {
                    OnBuyWithRealMoney(id);
                });
			}
        }
    }

    /// <summary>
    /// Builds starter-pack buttons unless the starter-pack key exists in both PlayerPrefs and
    /// ObscuredPrefs. The title index and treasure class come from each item's CustomData JSON, so
    /// every pack needs both keys there.
    /// </summary>
    void BuildPackButtons () {
        int howManyPackItems = StoreController.packItems.Count;

		if (!PlayerPrefs.HasKey (GlobalConstants.STARTER_PACK) || !ObscuredPrefs.HasKey (GlobalConstants.STARTER_PACK)) {
	        for (int i = 0; i < howManyPackItems; i++) {
				if (StoreController.packItems[i].catalogItem.Bundle != null) {
					ObscuredUInt gemsQuantity = StoreController.packItems[i].catalogItem.Bundle.BundledVirtualCurrencies[StoreController.VC];

					var CustomData = Json.Deserialize (StoreController.packItems[i].catalogItem.CustomData) as Dictionary<string, object>;

					// Here prizesQuantity is every bundled item; treasuresQuantity below counts
					// only the RANDOM_TREASURE entries.
					int prizesQuantity = StoreController.packItems [i].catalogItem.Bundle.BundledItems.Count;

					StarterPackGO = Instantiate(storePackButton);

					// Fill the Gems Texts
					StarterPackGO.transform.FindChild ("GemsTexts").FindChild ("GemsQuantityText").GetComponent<Text> ().text = gemsQuantity.ToString ();
					StarterPackGO.transform.FindChild ("TitleText").GetComponent<Text> ().text = LM.GetText (GlobalConstants.T_STORE, Convert.ToInt32 (CustomData [GlobalConstants.T_STORE].ToString ()));

					// Update Prizes
					int treasuresQuantity = 0;
					if (prizesQuantity > 0) {
						for (int o = 0; o < prizesQuantity; o++) {
							if (StoreController.packItems [i].catalogItem.Bundle.BundledItems [o] == RANDOM_TREASURE)
								treasuresQuantity++;
						}
					
						StarterPackGO.transform.FindChild ("RewardTexts").FindChild ("PrizeText").GetComponent<Text> ().text = treasuresQuantity + " " + LM.GetText (GlobalConstants.T_STORE, 0);

						// Class 0 and unknown classes are white; classes 1 and 2 use the same
						// colours as the gem buttons' artifact texts.
						int treasureClass = Convert.ToInt32 (CustomData [GlobalConstants.T_OBJECTCLASSES].ToString ());
						string cColor = string.Empty;
						switch (treasureClass)
						{
							case 0: 
								cColor = "white";
								break;
							case 1:
								cColor = "#6666FFFF";
								break;
							case 2:
								cColor = "#FFF200FF";
								break;
							default:
								cColor = "white";
								break;
						}
						StarterPackGO.transform.FindChild ("RewardTexts").FindChild ("ArtifactType").GetComponent<Text> ().text = "(<color=\"" + cColor + "\">" + LM.GetText (GlobalConstants.T_OBJECTCLASSES, treasureClass) + "</color>)";
					}

					// Update Price
					string itemPriceComplete = StoreController.packItems [i].itemPriceComplete;
					itemPriceComplete = itemPriceComplete.Replace (" ", string.Empty);
					string itemPriceValue = StoreController.packItems [i].itemPriceValue.ToString ();
					// Fills the price labels with localized texts 7 and 8, the second followed by
					// the space-stripped price.
					if (itemPriceValue != string.Empty) {
						double iPriceValue = Convert.ToDouble (itemPriceValue);
						StarterPackGO.transform.FindChild ("PriceTexts").FindChild ("RealValueText").GetComponent<Text> ().text = LM.GetText (GlobalConstants.T_STORE, 7);
						StarterPackGO.transform.FindChild ("PriceTexts").FindChild ("DiscountText").GetComponent<Text> ().text = LM.GetText (GlobalConstants.T_STORE, 8) + " " + itemPriceComplete;
					}

					// Reparent Packs Buttons
					StarterPackGO.transform.SetParent (storeScrollerContent.transform);

					// Asignar método al botón
					int id = i;
					// Uses the same per-iteration copy as BuildGemButtons; the handler starts a
					// real-money purchase of packItems[id].
					StarterPackGO.GetComponent<Button>().onClick.AddListener(() => {
		        		BuyStarterPackAction(id);
		        	});
				}
			}
		}
    }

	/// <summary>
	/// Builds the gem-priced buttons: the power idol from the first non-consumable entry, and the
	/// potion, fame and chest buttons from consumables matched by ItemId. Entries without
	/// VirtualCurrencyPrices are skipped, because the price is read from that dictionary under
	/// StoreController.VC.
	/// </summary>
	void BuildMiscButtons () {
		int nonConsumableQuantity = StoreController.nonConsumableItems.Count;
		int consumableQuantity = StoreController.consumableItems.Count;

		if (nonConsumableQuantity > 0 && StoreController.nonConsumableItems[0].VirtualCurrencyPrices != null) {
			for (int i = 0; i < nonConsumableQuantity; i++) {
				// Power Idol
	            if (GameController.GetPowerIdol () == 1) {
	                if (StoreController.nonConsumableItems [0].ItemId == POWER_IDOL) {
	                    PowerIdolGO = Instantiate(storeIdolButton);
	                    Text PowerIdolPriceTag = PowerIdolGO.transform.FindChild("PriceTexts").FindChild("NormalPrice").GetComponent<Text>();
	                    ObscuredUInt PowerIdolPrice = StoreController.nonConsumableItems [0].VirtualCurrencyPrices [StoreController.VC];
						PowerIdolPriceTag.text = PowerIdolPrice.ToString ();
	                    PowerIdolGO.transform.SetParent(storeScrollerContent.transform);

						PowerIdolGO.GetComponent<Button>().onClick.AddListener(() => {
							OnConfirmBuyNonConsumable(0);});
	                }
	            }
	        }
		}

		if (consumableQuantity > 0) {
			for (int i = 0; i < consumableQuantity; i++) {
				if (StoreController.consumableItems [i].VirtualCurrencyPrices != null) {

				// Rejuv Potion
				if (StoreController.consumableItems [i].ItemId == REJUV_POTION) {
					PotionGO = Instantiate(storePotionButton);
					Text PotionPriceTag = PotionGO.transform.FindChild("PriceTexts").FindChild("NormalPrice").GetComponent<Text>();
					ObscuredUInt PotionPrice = StoreController.consumableItems [i].VirtualCurrencyPrices [StoreController.VC];
					PotionPriceTag.text = PotionPrice.ToString ();
					PotionGO.transform.SetParent(storeScrollerContent.transform);
				
					int id = i;
					PotionGO.GetComponent<Button>().onClick.AddListener(() => {
						OnConfirmBuyConsumable(id);});
				}
					// Fame
				else if (StoreController.consumableItems [i].ItemId == FAME_STORE) {
					FameGO = Instantiate(storeFameButton);
					// Fame is computed now and kept in fameToGive, so a purchase grants the number
					// shown.
					fameToGive = (ObscuredLong) LevelController.CalculateStoreFame ();
					FameGO.transform.FindChild ("DescriptionTexts").FindChild ("2xText").GetComponent<Text> ().text = (fameToGive).ToString ();
					Text FamePriceTag = FameGO.transform.FindChild("PriceTexts").FindChild("NormalPrice").GetComponent<Text>();
					ObscuredUInt FamePrice = StoreController.consumableItems [i].VirtualCurrencyPrices [StoreController.VC];
					FamePriceTag.text = FamePrice.ToString ();
					FameGO.transform.SetParent(storeScrollerContent.transform);
				
					int id = i;
					FameGO.GetComponent<Button>().onClick.AddListener(() => {
						OnConfirmBuyConsumable(id);
					});
				}
				// Moctezuma Chest
				else if (StoreController.consumableItems [i].ItemId == MOCTEZUMA_CHEST) {
					ChestGO = Instantiate(storeChestButton);
					// The chest value here is GetMoneyMadePerSecond(86400), with 86400 being the
					// seconds in a day. SetVisible later replaces it using a different formula.
					goldToGive = (ObscuredDouble) GlobalMethods.GetMoneyMadePerSecond(86400);
					ChestGO.transform.FindChild ("DescriptionTexts").FindChild ("2xText").GetComponent<Text> ().text = "+" + Utils.ParseNumber ((double)goldToGive);
					ChestGO.transform.FindChild("PriceTexts").FindChild("NormalPrice").GetComponent<Text>().text = StoreController.consumableItems [i].VirtualCurrencyPrices [StoreController.VC].ToString ();
					ChestGO.transform.SetParent(storeScrollerContent.transform);
				
					int id = i;
					ChestGO.GetComponent<Button>().onClick.AddListener(() => {
						OnConfirmBuyConsumable(id);
					});
				}
				}
			}
		}
	}

    /// <summary>
    /// Gem-tier button handler; id indexes the sorted gemItems list.
    /// </summary>
    void OnBuyWithRealMoney (int id) {
		StoreController.StartRealPurchase (StoreController.gemItems [id]);
	}

	void BuyStarterPackAction (int id) {
		StoreController.StartRealPurchase (StoreController.packItems [id]);
	}

    /// <summary>
    /// Adds OnBuyNonConsumableItemWithGems to BuyConfirmation.confirmBuy, then shows the
    /// confirmation screen with id. The callback receives that id back to start the gem purchase.
    /// </summary>
    void OnConfirmBuyNonConsumable (int id) {
        BuyConfirmation.confirmBuy += OnBuyNonConsumableItemWithGems;
        BuyConfirmation.ShowScreen(true, id);
    }

    /// <summary>
    /// Starts the gem purchase with the item's id, its gem price cast to int, its class and its
    /// catalog version.
    /// </summary>
    void OnBuyNonConsumableItemWithGems (int id) {
	StoreController.StartVirtualPurchase (StoreController.nonConsumableItems[id].ItemId, (int) StoreController.nonConsumableItems[id].VirtualCurrencyPrices[StoreController.VC], StoreController.nonConsumableItems[id].ItemClass, StoreController.nonConsumableItems[id].CatalogVersion);
    }

    /// <summary>
    /// Same confirmation flow as OnConfirmBuyNonConsumable, indexing consumableItems instead.
    /// </summary>
    void OnConfirmBuyConsumable (int id) {
        BuyConfirmation.confirmBuy += OnBuyConsumableWithGems;
        BuyConfirmation.ShowScreen(true, id);
    }

    void OnBuyConsumableWithGems (int id) {
        StoreController.StartVirtualPurchase (StoreController.consumableItems[id].ItemId, (int) StoreController.consumableItems[id].VirtualCurrencyPrices[StoreController.VC], StoreController.consumableItems[id].ItemClass, StoreController.consumableItems[id].CatalogVersion);
    }

	/// <summary>
	/// Handles a successful purchase by item id. It removes buttons for one-time items, grants
	/// fame, gold, the power idol or a skill reset, plays reward effects, and fills treasureType
	/// with the treasures the item awards. Unknown ids change nothing, and the list is cleared
	/// first so earlier purchases add nothing.
	/// </summary>
	void ProcessPurchase (string itemID) {
		Debug.Log ("[Store] Item bought, giving reward: " + itemID);

		treasureType.Clear ();

		switch (itemID) {
			// Starter pack: sets the PlayerPrefs key that BuildPackButtons checks, activates the
			// power idol and removes its button, and queues two rare treasures.
			case STARTER_PACK:
		if (StarterPackGO != null)
			Destroy (StarterPackGO);

		PlayerPrefs.SetInt (GlobalConstants.STARTER_PACK, 1);
		if (PowerIdolGO != null)
			Destroy (PowerIdolGO);
		GameController.ActivatePowerIdol ();
		treasureType.Add (GlobalMethods.TREASURE_TYPE.RARE);
		treasureType.Add (GlobalMethods.TREASURE_TYPE.RARE);

		RewardVisualEffect.StartEffect (RewardVisualEffect.TYPE.GEMS, 20);

				break;
			// Gem packs only play the gem effect and queue treasures. Larger packs queue more and
			// better treasures, up to five rare for 145000.
			case GEMS_PACK_4300:
		RewardVisualEffect.StartEffect (RewardVisualEffect.TYPE.GEMS, 20);

				break;
			case GEMS_PACK_7200:
		treasureType.Add (GlobalMethods.TREASURE_TYPE.MAGICAL);

		RewardVisualEffect.StartEffect (RewardVisualEffect.TYPE.GEMS, 20);

				break;
			case GEMS_PACK_14500:
		treasureType.Add (GlobalMethods.TREASURE_TYPE.MAGICAL);
		treasureType.Add (GlobalMethods.TREASURE_TYPE.MAGICAL);

		RewardVisualEffect.StartEffect (RewardVisualEffect.TYPE.GEMS, 20);

				break;
			case GEMS_PACK_29000:
		treasureType.Add (GlobalMethods.TREASURE_TYPE.MAGICAL);
		treasureType.Add (GlobalMethods.TREASURE_TYPE.RARE);

		RewardVisualEffect.StartEffect (RewardVisualEffect.TYPE.GEMS, 20);

				break;
			case GEMS_PACK_72500:
		treasureType.Add (GlobalMethods.TREASURE_TYPE.MAGICAL);
		treasureType.Add (GlobalMethods.TREASURE_TYPE.MAGICAL);
		treasureType.Add (GlobalMethods.TREASURE_TYPE.RARE);
		treasureType.Add (GlobalMethods.TREASURE_TYPE.RARE);

		RewardVisualEffect.StartEffect (RewardVisualEffect.TYPE.GEMS, 20);

				break;
			case GEMS_PACK_145000:
		treasureType.Add (GlobalMethods.TREASURE_TYPE.RARE);
		treasureType.Add (GlobalMethods.TREASURE_TYPE.RARE);
		treasureType.Add (GlobalMethods.TREASURE_TYPE.RARE);
		treasureType.Add (GlobalMethods.TREASURE_TYPE.RARE);
		treasureType.Add (GlobalMethods.TREASURE_TYPE.RARE);

		RewardVisualEffect.StartEffect (RewardVisualEffect.TYPE.GEMS, 20);

				break;
			case FAME_STORE:
				// Grants the amount last shown on the fame button; it is recomputed only when the
				// stored value is zero or less.
				if ((long)fameToGive > 0) {
				} else
					fameToGive = (ObscuredLong) LevelController.CalculateStoreFame ();

				GameController.AddObtainedFame ((long) fameToGive);

				break;
			case POWER_IDOL:
		if (PowerIdolGO != null)
			Destroy (PowerIdolGO);

		GameController.ActivatePowerIdol ();

				break;
			case REJUV_POTION:
		if (OnResetSkills != null)
		OnResetSkills ();

				break;
			case MOCTEZUMA_CHEST:
				// Grants the gold last shown on the chest button, recomputing a day's income only
				// when the stored value is zero or less, then plays the coin effect.
				if ((double)goldToGive > 0) {
				} else
					goldToGive = (ObscuredDouble) GlobalMethods.GetMoneyMadePerSecond(86400);

				Debug.Log ("[Storefront] GoldToGive: " + goldToGive);
				GameController.AddMoney((double)goldToGive, false, false);
				RewardVisualEffect.StartEffect (RewardVisualEffect.TYPE.COINS, 10);

				break;
		}

		// Treasures can be queued only once the treasure canvas exists. If the canvas is missing,
		// ProcessTreasures is hooked to its load event and the canvas is created; removing the
		// handler first leaves a single subscription after repeated purchases. If the canvas is
		// present, the treasures are queued at once.
		if (treasureType.Count > 0 && GlobalVariables.treasureCanvasGO == null) {
			TreasuresManager.OnFinishLoadingEvent -= ProcessTreasures;
			TreasuresManager.OnFinishLoadingEvent += ProcessTreasures;
			GlobalVariables.InstantiateTreasureCanvas();
		}
		else if (treasureType.Count > 0 && GlobalVariables.treasureCanvasGO != null)
			ProcessTreasures ();
	}

	/// <summary>
	/// Unhooks itself so it runs once per canvas load, queues each collected treasure type in
	/// order, then asks TreasuresManager to check its queue.
	/// </summary>
	void ProcessTreasures () {
		Debug.Log ("[StorefrontData] Processing treasures ");

		TreasuresManager.OnFinishLoadingEvent -= ProcessTreasures;
		for (int i = 0; i < treasureType.Count; i++)
			TreasuresManager.AddBuyTreasureToQueue (treasureType [i]);		
		TreasuresManager.CheckTreasuresInQueue (false);
    }

	/// <summary>
	/// Bonus of item i over the rate of gemItems[0], which has the fewest gems after sorting.
	/// Example: a baseline of 100 gems for 1.00 and item i with 500 gems for 4.00 gives 500 × 1.00
	/// / 100 = 5.00 worth, then 5.00 / 4.00 × 100 − 100 = 25, shown as +25%.
	/// </summary>
	float CalculatePercentage (int i, uint gemsQuantity) {

		float masCaro = StoreController.gemItems[0].catalogItem.Bundle.BundledVirtualCurrencies[StoreController.VC];
		float masCaroDollars = StoreController.gemItems [0].itemPriceValue;

		float comparacion1x = ( gemsQuantity * masCaroDollars / masCaro );
		float porcentaje = ( comparacion1x / StoreController.gemItems [i].itemPriceValue * 100 ) - 100;

		return Mathf.Round (porcentaje);
	}

	/// <summary>
	/// Setting true shows the panel only when online: it logs in if needed, raises tutorialShop2,
	/// moves the panel to inside and refreshes the fame and chest amounts. Offline, isVisible falls
	/// back to false and the position is left unchanged. Setting false moves the panel to outside.
	/// </summary>
	public bool SetVisible {

		get { return isVisible; }

		set {

			isVisible = value;

			if (isVisible) {

				if (InternetChecker.IsConnected (true)) {

				if (!PlayFab.PlayFabClientAPI.IsClientLoggedIn ())
					BackEndManager.TryInGameLogin ();

				if (tutorialShop2 != null)
					tutorialShop2 (TutorialManager.TUTORIAL_TYPES.TUT_SHOP2);

				transform.position = inside;

				if (FameGO != null) {
					fameToGive = (ObscuredLong) LevelController.CalculateStoreFame ();
					FameGO.transform.FindChild ("DescriptionTexts").FindChild ("2xText").GetComponent<Text> ().text = (fameToGive).ToString ();
				}

				if (ChestGO != null) {
					// On showing, the chest amount becomes the highest enemy coin value times 50.
					// This replaces the daily-income figure from BuildMiscButtons and is what
					// ProcessPurchase then grants.
					goldToGive = (ObscuredDouble)GlobalMethods.GetHighestEnemyCoinValue () * 50;
					ChestGO.transform.FindChild("DescriptionTexts").FindChild("2xText").GetComponent<Text>().text = Utils.ParseNumber ((double)goldToGive);
				}

				} else
					isVisible = false;

			} else
				transform.position = outside;
		}
	}

}
