/*
 * Runs an event-shop panel where the player picks one of three chest sizes, sees a preview of its
 * reward ranges, buys it with virtual currency through StoreController, and then taps through an
 * animated reveal of the contents. On a successful purchase, GenerateContent rolls gold, fame, a
 * skin and a count of its pieces, and a treasure rarity into chestContent, and GiveRewardsSilently
 * grants them at once. The later taps only show what was already granted. The treasure itself
 * comes back asynchronously from TreasuresManager events into SetUpTreasure, which fills the
 * treasure panel before the fourth tap shows it. The chestType field, set when a chest button is
 * pressed, selects the branch in every later step and indexes StoreController.chestItems.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using GameAnalyticsSDK;
using Global;
using PlayFab;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class EventStoreController : MonoBehaviour 
{
	[Header("Buttons")]
	public Button closePopUpButton;
	public Button showPrizeButton;

	[Header("Buy Chest Buttons")]
	public Button smallChestButton;
	public Button mediumChestButton;
	public Button bigChestButton;
	public Button buyChestButton;

	[Header("Popup objects")]
	public GameObject smallChestForPopUpGO;
	public GameObject mediumChestForPopUpGO;
	public GameObject bigChestForPopUpGO;
	public GameObject chestPopUpGO;
	public GameObject popUpInfoText;

	[Header("Opened Chest Screen")]
	public GameObject openChestScreen;
	public GameObject itemToGive;
	public GameObject skinProgressBar;
	public GameObject skinIcon;
	public Image lightsBeam;
	public Text itemNameText;
	public Text numItemsToGiveText;
	public Text itemNumberText;

	public GameObject treasureObjects;
	public GameObject upgradeAvailableGO;

	private SkeletonAnimation chestPlaceholder;
	private Transform smallChestCachedTransform;
	private Transform mediumChestCachedTransform;
	private Transform bigChestCachedTransform;

	/// <summary>
	/// Holds the rolled rewards of the current purchase under the s-prefixed keys below; every
	/// value, including enum-like ids and counts, is stored as a double and cast back when read.
	/// </summary>
	private readonly Dictionary<string, double> chestContent = new Dictionary<string, double>();

	private const string sMoney = "Money";
	private const string sFame = "Fame";

	private const string sSkinType = "SkinType";
	private const string sNumSkins = "NumSkins";

	private const string sTreasureType = "TreasureType";
	private const string sNumTreasures = "NumTreasures";

	private const string cGold = "#FFCB24FF";
	private const string cFame = "#FF1F55FF";
	private const string cSkin = "#FF0000FF";
	/// <summary>
	/// Rich-text colour for the treasure effects line, chosen by rarity in SetUpTreasure.
	/// </summary>
	private string cTreasure;

	/// <summary>
	/// Set only when a generated treasure has an effect animation; the fourth reveal step applies
	/// it when it is not empty.
	/// </summary>
	private string fxAnimName = String.Empty;
	
	/// <summary>
	/// Cast to int to index StoreController.chestItems, so the order SMALL, MEDIUM, BIG must match
	/// catalog entries 0, 1 and 2 used in SetUpChestsPrice.
	/// </summary>
	private enum CHESTTYPE
	{
		SMALL, MEDIUM, BIG
	}

	private SkinsManager skinsManager;
	private Dictionary<SkinsManager.SKINS_ID, string> pieceNameDictionary;

	/// <summary>
	/// Counts reveal taps from 0 to 4: 0 to 3 show gold, fame, skin pieces and treasure, and the
	/// tap after that closes the screen.
	/// </summary>
	private int numPrizesShown;

	private double enemyGoldValue;
	/// <summary>
	/// Fame base for this purchase, never below 1, so the fame ranges never collapse to zero.
	/// </summary>
	private long calculatedFame;
	
	private CHESTTYPE chestType;

	/// <summary>
	/// Static, so the sprite lookup by name is shared by all instances and is cleared in OnDestroy.
	/// </summary>
	private static Dictionary<string, Sprite> contentSpriteDictionary;
	private Sprite[] contentSprites;
	private Sprite[] previewSprites;

	public delegate void HiddenChestScreen(SkinsManager.SKINS_ID skinID);
	/// <summary>
	/// Raised with DEFAULT_ID when the reveal screen closes.
	/// </summary>
	public static event HiddenChestScreen OnHiddenChestScreen;
	
	private List<GameObject> skinsItemList;

    private void Start()
    {
		// Prices are written only when the store raises this event, so the chest buttons keep
		// their scene text until the catalog is built.
		StoreController.OnCatalogConstructed += SetUpChestsPrice;

		contentSprites = Resources.LoadAll<Sprite>("Atlas/TiendaEvento/tiendaevento");
		contentSpriteDictionary = new Dictionary<string, Sprite>();
		// Dictionary.Add throws if two sprites in the atlas share a name; the keys are the names
		// SetItemToGive and ShowNextPrize look up, such as "gold" and "fame_big".
		for (var i = 0; i < contentSprites.Length; i++)
		{
			contentSpriteDictionary.Add(contentSprites[i].name, contentSprites[i]);
		}

		skinsManager = GameObject.Find("Game").GetComponent<ShipSkinController>().skinsManager;
		
		// Maps each skin id to the atlas sprite name of its piece icon, used in the third reveal
		// step; a skin id missing here would throw there.
		pieceNameDictionary = new Dictionary<SkinsManager.SKINS_ID, string>();
		pieceNameDictionary.Add(SkinsManager.SKINS_ID.SUNNY_ID, "skin_piece_sunny");
		pieceNameDictionary.Add(SkinsManager.SKINS_ID.BLACKOYSTER_ID, "skin_piece_black oyster");
		pieceNameDictionary.Add(SkinsManager.SKINS_ID.DRAKKAR_ID, "skin_piece_drakkar");
		pieceNameDictionary.Add(SkinsManager.SKINS_ID.DUTCHMAN_ID, "skin_piece_dutchman");
		pieceNameDictionary.Add(SkinsManager.SKINS_ID.RAMEN_ID, "skin_piece_ramen");
		pieceNameDictionary.Add(SkinsManager.SKINS_ID.HALLOWEEN_ID, "skin_piece_halloween");
		pieceNameDictionary.Add(SkinsManager.SKINS_ID.GOBLIN_ID, "skin_piece_goblin");
		
		closePopUpButton.onClick.AddListener(HideChestPopUp);
        smallChestButton.onClick.AddListener(() =>
        {
	        ShowChestPopUp(CHESTTYPE.SMALL);
        });
		mediumChestButton.onClick.AddListener(() =>
		{
			ShowChestPopUp(CHESTTYPE.MEDIUM);
		});
		bigChestButton.onClick.AddListener(() =>
		{
			ShowChestPopUp(CHESTTYPE.BIG);
		});
		buyChestButton.onClick.AddListener(ShowOpenChestScreen);

		smallChestCachedTransform = smallChestForPopUpGO.transform;
		mediumChestCachedTransform = mediumChestForPopUpGO.transform;
		bigChestCachedTransform = bigChestForPopUpGO.transform;
    }

	/// <summary>
	/// Writes each chest's price, in the StoreController.EP currency, into child 3 of its button,
	/// using catalog entries 0, 1 and 2 for small, medium and big.
	/// </summary>
	private void SetUpChestsPrice()
	{
		smallChestButton.transform.GetChild(3).GetComponent<Text>().text = StoreController.chestItems[0].VirtualCurrencyPrices[StoreController.EP].ToString();
		mediumChestButton.transform.GetChild(3).GetComponent<Text>().text = StoreController.chestItems[1].VirtualCurrencyPrices[StoreController.EP].ToString();
		bigChestButton.transform.GetChild(3).GetComponent<Text>().text = StoreController.chestItems[2].VirtualCurrencyPrices[StoreController.EP].ToString();
	}

	/// <summary>
	/// Stores the choice before the connectivity check, so chestType changes even when the pop-up
	/// is not shown.
	/// </summary>
	private void ShowChestPopUp(CHESTTYPE type)
	{
		chestType = type;
		if(InternetChecker.IsConnected(true) && PlayFabClientAPI.IsClientLoggedIn())
		{
			SetUpChestPopUp();
		}
	}

	/// <summary>
	/// Opens the preview pop-up for the chest in chestType: it plays that chest's Spawn animation
	/// and queues Idle 0.7 s later. It also computes the gold and fame bases that both this preview
	/// and GenerateContent use.
	/// </summary>
	private void SetUpChestPopUp()
	{
		chestPopUpGO.SetActive(true);
		chestPopUpGO.transform.GetChild(1).transform.DOShakeScale(0.2f, 0.05f, 10, 90, true);
					
		enemyGoldValue = GlobalMethods.GetHighestEnemyCoinValue();
		// Example: if CalculateStoreFame returns 0 or less, calculatedFame becomes 1; otherwise it
		// is used as is.
		calculatedFame = LevelController.CalculateStoreFame() > 0 ? LevelController.CalculateStoreFame() : 1;
						
		if(chestType == CHESTTYPE.SMALL)
		{
			// If the catalog is not loaded yet, the buy button keeps whatever price text it last
			// showed.
			if(StoreController.isCatalogLoaded)
				buyChestButton.transform.GetChild(0).GetComponent<Text>().text = StoreController.chestItems[0].VirtualCurrencyPrices[StoreController.EP].ToString();
			
			var smallChestAnim = smallChestForPopUpGO.GetComponent<SkeletonAnimation>();
			smallChestForPopUpGO.SetActive(true);
			smallChestAnim.state.SetAnimation(0, "Spawn", false);
			smallChestAnim.state.AddAnimation(0, "Idle", true, 0.7f);
			
			// Small chest: text id 19, fame 15–20% of calculatedFame, gold 25–50 times
			// enemyGoldValue, one treasure class, one skin piece.
			SetUpPopUpInfoText(19, 0.15f, 0.2f, 25f, 50f, "1 " + LM.GetText(GlobalConstants.T_UI, 16) + ": <color=#FFF008>" + LM.GetText(GlobalConstants.T_OBJECTCLASSES, 2) + "</color>", "1");
		}
		else if(chestType == CHESTTYPE.MEDIUM)
		{
			if(StoreController.isCatalogLoaded)
				buyChestButton.transform.GetChild(0).GetComponent<Text>().text = StoreController.chestItems[1].VirtualCurrencyPrices[StoreController.EP].ToString();
		
			var mediumChestAnim = mediumChestForPopUpGO.GetComponent<SkeletonAnimation>();
			mediumChestForPopUpGO.SetActive(true);
			mediumChestAnim.state.SetAnimation(0, "Spawn", false);
			mediumChestAnim.state.AddAnimation(0, "Idle", true, 0.7f);

			// Medium chest: fame 25–50%, gold 55–75 times, 2 to 5 skin pieces, matching
			// Random.Range(2, 6) in GenerateContent.
			SetUpPopUpInfoText(20, 0.25f, 0.5f, 55f, 75f, "1 " + LM.GetText(GlobalConstants.T_UI, 16) + ": <color=#FFF008>" + LM.GetText(GlobalConstants.T_OBJECTCLASSES, 2) + "</color> - <color=#7C00FF>" + LM.GetText(GlobalConstants.T_OBJECTCLASSES, 3) + "</color>", "2 - 5");		
		}
		else if(chestType == CHESTTYPE.BIG)
		{
			if(StoreController.isCatalogLoaded)
				buyChestButton.transform.GetChild(0).GetComponent<Text>().text = StoreController.chestItems[2].VirtualCurrencyPrices[StoreController.EP].ToString();
		
			var bigChestAnim = bigChestForPopUpGO.GetComponent<SkeletonAnimation>();
			bigChestForPopUpGO.SetActive(true);
			bigChestAnim.state.SetAnimation(0, "Spawn", false);
			bigChestAnim.state.AddAnimation(0, "Idle", true, 0.7f);
			
			// Big chest: fame 50–75%, gold 80–100 times, 6 to 10 skin pieces, matching
			// Random.Range(6, 11).
			SetUpPopUpInfoText(21, 0.5f, 0.75f, 80f, 100f, "1 " + LM.GetText(GlobalConstants.T_UI, 16) + ": <color=#FFF008>" + LM.GetText(GlobalConstants.T_OBJECTCLASSES, 2) + "</color> - <color=#7C00FF>" + LM.GetText(GlobalConstants.T_OBJECTCLASSES, 3) + "</color>", "6 - 10");
		}
	}

	/// <summary>
	/// The chestType parameter here is a text id in GlobalConstants.T_STORE and hides the field of
	/// the same name. The bounds are rounded up. For example, calculatedFame 1000 with 0.15 and 0.2
	/// shows "150 - 200", and enemyGoldValue 10 with 25 and 50 shows "250 - 500".
	/// </summary>
	private void SetUpPopUpInfoText(int chestType, float minFame, float maxFame, float minMoney, float maxMoney, string treasureString, string skinsString)
	{
		popUpInfoText.transform.GetChild(0).GetComponent<Text>().text = LM.GetText(GlobalConstants.T_STORE, chestType);
		popUpInfoText.transform.GetChild(1).GetComponent<Text>().text = Utils.ParseNumber(Math.Ceiling(calculatedFame * minFame)) + " - " + Utils.ParseNumber(Math.Ceiling(calculatedFame * maxFame)) + " <color=red>" + LM.GetText(GlobalConstants.T_STORE, 14) + "</color>";
		popUpInfoText.transform.GetChild(2).GetComponent<Text>().text = treasureString;
		popUpInfoText.transform.GetChild(3).GetComponent<Text>().text = "<color=red>" + skinsString + "</color> " + LM.GetText(GlobalConstants.T_STORE, 17);
		popUpInfoText.transform.GetChild(4).GetComponent<Text>().text = "<color=yellow>" + Utils.ParseNumber(Math.Ceiling(enemyGoldValue * minMoney)) + " - " + Utils.ParseNumber(Math.Ceiling(enemyGoldValue * maxMoney)) + "</color> " + LM.GetText(GlobalConstants.T_STORE, 16);
	}
	
	/// <summary>
	/// Resets the Spine animation of the chest shown in the pop-up so its next Spawn starts from
	/// the setup pose.
	/// </summary>
	private void HideChestPopUp()
	{
		chestPopUpGO.SetActive(false);
		if(chestType == CHESTTYPE.SMALL)
		{
			smallChestForPopUpGO.GetComponent<SkeletonAnimation>().Reset();
			smallChestForPopUpGO.SetActive(false);
		}
		else if(chestType == CHESTTYPE.MEDIUM)
		{
			mediumChestForPopUpGO.GetComponent<SkeletonAnimation>().Reset();
			mediumChestForPopUpGO.SetActive(false);
		}
		else if(chestType == CHESTTYPE.BIG)
		{
			bigChestForPopUpGO.GetComponent<SkeletonAnimation>().Reset();
			bigChestForPopUpGO.SetActive(false);
		}
	}

	/// <summary>
	/// Subscribes to both purchase results before starting the purchase, so whichever result
	/// arrives reaches this controller. Each handler removes both subscriptions again, so later
	/// purchases made elsewhere do not trigger them.
	/// </summary>
	private void ShowOpenChestScreen()
	{
		if(InternetChecker.IsConnected(true) && PlayFabClientAPI.IsClientLoggedIn())
		{
			BuyConfirmation.ShowLoading(true);
			StoreController.OnSuccessfulVirtualPurchase += OnBuyChestSucceded;
			StoreController.OnFailedVirtualPurchase += OnBuyChestFailed;
			// The price is truncated to int when passed on; all arguments come from the same
			// catalog entry chosen by chestType.
			StoreController.StartVirtualPurchase(StoreController.chestItems[(int) chestType].ItemId, 
				(int) StoreController.chestItems[(int) chestType].VirtualCurrencyPrices[StoreController.EP],
				StoreController.chestItems[(int) chestType].ItemClass,
				StoreController.chestItems[(int) chestType].CatalogVersion,
				StoreController.EP);
		}
	}

	/// <summary>
	/// Runs after the server accepts the purchase: it rolls and grants the rewards, then opens the
	/// reveal screen with the chest shrunk and moved down to y −500. The first tap on
	/// showPrizeButton then starts ShowNextPrize.
	/// </summary>
	private void OnBuyChestSucceded(string itemID)
	{
		StoreController.OnSuccessfulVirtualPurchase -= OnBuyChestSucceded;
		StoreController.OnFailedVirtualPurchase -= OnBuyChestFailed;
		BuyConfirmation.ShowLoading(false);
		
		// Clears any ShowNextPrize listener left from an earlier reveal before adding a fresh one
		// at the end.
		showPrizeButton.onClick.RemoveAllListeners();
		GenerateContent();
				
		lightsBeam.transform.DOLocalMoveY(294, 0, false);
		lightsBeam.DOFade(0, 0.1f);

		var backgroundImage = openChestScreen.transform.GetChild(1).GetComponent<Image>();
		// Snaps the effect background to transparent before the screen is activated, so it visibly
		// fades in over 0.2 s.
		backgroundImage.DOFade(0, 0);
		openChestScreen.SetActive(true);
		backgroundImage.DOFade(1, 0.2f);
			
		
		if(chestType == CHESTTYPE.SMALL)
		{
			smallChestForPopUpGO.transform.DOScale(0.9f, 0.5f);
			smallChestForPopUpGO.transform.DOLocalMoveY(-500, 0.2f, false);
			GameAnalyticsSDK.GameAnalytics.NewDesignEvent("EventsShop:Chest:Small");
		}
		else if(chestType == CHESTTYPE.MEDIUM)
		{
			mediumChestForPopUpGO.transform.DOScale(0.8f, 0.5f);
			mediumChestForPopUpGO.transform.DOLocalMoveY(-500, 0.2f, false);
			GameAnalyticsSDK.GameAnalytics.NewDesignEvent("EventsShop:Chest:Medium");
		}
		else if(chestType == CHESTTYPE.BIG)
		{
			bigChestForPopUpGO.transform.DOScale(0.6f, 0.5f);
			bigChestForPopUpGO.transform.DOLocalMoveY(-500, 0.2f, false);
			GameAnalyticsSDK.GameAnalytics.NewDesignEvent("EventsShop:Chest:Big");
		}
		
		// Counter of prizes still to reveal; SetTexts lowers it to 3, 2 and 1, and the treasure
		// step sets it to 0.
		numItemsToGiveText.text = "4";
		numItemsToGiveText.transform.parent.gameObject.SetActive(true);

		showPrizeButton.onClick.AddListener(ShowNextPrize);
	}

	/// <summary>
	/// Shakes the buy button as the only visible failure feedback and removes the loading overlay.
	/// </summary>
	private void OnBuyChestFailed()
	{
		StoreController.OnSuccessfulVirtualPurchase -= OnBuyChestSucceded;
		StoreController.OnFailedVirtualPurchase -= OnBuyChestFailed;
		
		buyChestButton.transform.DOShakeScale(0.4f, 0.8f, 7);
		BuyConfirmation.ShowLoading(false);
	}

	/// <summary>
	/// Closes the reveal screen. It hides child 2 at once, fades the effect background and then the
	/// main background, and only after deactivation restores both to full alpha and shows child 2
	/// again for the next opening.
	/// </summary>
	private void HideOpenChestScreen()
	{
		openChestScreen.transform.GetChild(2).gameObject.SetActive(false);

		var openChestBackground = openChestScreen.transform.GetChild(0).GetComponent<Image>();
		var chestFXBackground = openChestScreen.transform.GetChild(1).GetComponent<Image>();
		
		chestFXBackground.DOFade(0, 0.1f).OnComplete(() =>
		{
			openChestBackground.DOFade(0, 0.2f).OnComplete(() =>
			{
				openChestScreen.SetActive(false);
				openChestScreen.transform.GetChild(2).gameObject.SetActive(true);
				openChestBackground.DOFade(1, 0);
				chestFXBackground.DOFade(1, 0);
			});
		});

		//Make the chests scale come back to their normal state.
		//If we don't do it, the POP UP chest will load them in the wrong state (because they will come from the UI chests, which have been animated previously)
		smallChestForPopUpGO.transform.DOScale(0.711279f, 0);
		// Zero-duration tweens snap each pop-up chest to its resting scale and height, undoing the
		// move to −500 done on purchase.
		smallChestForPopUpGO.transform.DOLocalMoveY(255, 0, false);
		mediumChestForPopUpGO.transform.DOScale(0.6440056f, 0);
		mediumChestForPopUpGO.transform.DOLocalMoveY(255, 0, false);
		bigChestForPopUpGO.transform.DOScale(0.4572622f, 0);
		bigChestForPopUpGO.transform.DOLocalMoveY(262, 0, false);
		
		treasureObjects.SetActive(false);
		skinProgressBar.SetActive(false);
		itemToGive.SetActive(false);
		itemNameText.gameObject.SetActive(false);
		itemNumberText.transform.parent.gameObject.SetActive(false);
		
		// chestPlaceholder was set by GenerateContent for the bought chest.
		chestPlaceholder.Reset();

		if(OnHiddenChestScreen != null)
			OnHiddenChestScreen(SkinsManager.SKINS_ID.DEFAULT_ID);
		
		// Also hides the preview pop-up and the chest it shows, so closing the reveal returns
		// straight to the shop.
		HideChestPopUp();
	}

	/// <summary>
	/// Rolls the contents of the bought chest into chestContent and grants them. Gold bounds are
	/// ceil(enemyGoldValue × factor); with enemyGoldValue 10, a small chest asks GetRandomDouble
	/// for 250 to 510. Fame is rounded up from a float range; with calculatedFame 1000, a small
	/// chest gives 150 to 200.
	/// </summary>
	private void GenerateContent()
	{
		// Removing before adding keeps exactly one SetUpTreasure subscription even if an earlier
		// one was never consumed.
		TreasuresManager.OnGeneratedTreasure -= SetUpTreasure;
		TreasuresManager.OnGeneratedTreasure += SetUpTreasure;
		
		numPrizesShown = 0;
		// Cleared because Dictionary.Add below throws on keys left from the previous purchase.
		chestContent.Clear();

		var randomGold = 0d;
		var randomFame = 0d;
		var skinTypeId = 0;
		var numSkinPieces = 0;
		// Each chest gives exactly one treasure.
		var numTreasures = 1;
		var treasureType = 0;
		
		if(chestType == CHESTTYPE.SMALL)
		{
			chestPlaceholder = smallChestForPopUpGO.GetComponent<SkeletonAnimation>();

			randomGold = GlobalMethods.GetRandomDouble(Math.Ceiling(enemyGoldValue * 25), Math.Ceiling(enemyGoldValue * 51));
			randomFame = Math.Ceiling(UnityEngine.Random.Range(calculatedFame * 0.15f, calculatedFame * 0.2f));
			
			numSkinPieces = 1;
			treasureType = (int)GlobalMethods.TREASURE_TYPE.RARE;
		}
		else if(chestType == CHESTTYPE.MEDIUM)
		{
			chestPlaceholder = mediumChestForPopUpGO.GetComponent<SkeletonAnimation>();

			randomGold = GlobalMethods.GetRandomDouble(Math.Ceiling(enemyGoldValue * 55), Math.Ceiling(enemyGoldValue * 76));
			randomFame = Math.Ceiling(UnityEngine.Random.Range(calculatedFame * 0.25f, calculatedFame * 0.5f));

			numSkinPieces = UnityEngine.Random.Range(2, 6);
			var randomValue = UnityEngine.Random.Range(0, 100);
			// Random.Range with ints excludes the upper bound, so randomValue is 0–99: a medium
			// chest gives RARE 95% of the time and EPIC 5%.
			if(randomValue < 95)
				treasureType = (int)GlobalMethods.TREASURE_TYPE.RARE;
			else
				treasureType = (int)GlobalMethods.TREASURE_TYPE.EPIC;
		}
		else if(chestType == CHESTTYPE.BIG)
		{
			chestPlaceholder = bigChestForPopUpGO.GetComponent<SkeletonAnimation>();

			randomGold = GlobalMethods.GetRandomDouble(Math.Ceiling(enemyGoldValue * 80), Math.Ceiling(enemyGoldValue * 101));
			randomFame = Math.Ceiling(UnityEngine.Random.Range(calculatedFame * 0.5f, calculatedFame * 0.75f));
			
			numSkinPieces = UnityEngine.Random.Range(6, 11);
			var randomValue = UnityEngine.Random.Range(0, 100);
			// For a big chest, the split is 80% RARE and 20% EPIC.
			if(randomValue < 80)
				treasureType = (int)GlobalMethods.TREASURE_TYPE.RARE;
			else
				treasureType = (int)GlobalMethods.TREASURE_TYPE.EPIC;
		}
		
		var index = 0;
		// Skin ids are random indexes cast straight to SKINS_ID. While some skin can still take
		// pieces, the roll repeats until CanTakePieces accepts one; once all skins are at max
		// level, any id is taken.
		if (!skinsManager.AreAllSkinsAtMaxLvl())
		{
			do
			{
				index = UnityEngine.Random.Range(0, GlobalVariables.skinsDictionary.Count);
			} while (!skinsManager.CanTakePieces((SkinsManager.SKINS_ID) index));
		}
		else
			index = UnityEngine.Random.Range(0, GlobalVariables.skinsDictionary.Count);

		skinTypeId = index;
		
		chestContent.Add(sMoney, randomGold);
		chestContent.Add(sFame, randomFame);
		
		chestContent.Add(sSkinType, skinTypeId);
		chestContent.Add(sNumSkins, numSkinPieces);
		
		chestContent.Add(sTreasureType, treasureType);
		chestContent.Add(sNumTreasures, numTreasures);
		
		GiveRewardsSilently();
	}

	/// <summary>
	/// Grants money, queued fame and skin pieces immediately, before any reveal tap, and then asks
	/// TreasuresManager to generate the treasure.
	/// </summary>
	private void GiveRewardsSilently()
	{
		GameController.AddMoney(chestContent[sMoney], false, false);
		GameController.AddQueuedFame(Convert.ToInt64(chestContent[sFame]));

		skinsManager.SetNumPieces((SkinsManager.SKINS_ID)(int)chestContent[sSkinType], Convert.ToInt32(chestContent[sNumSkins]));
		ObscuredInt numPieces = skinsManager.GetCurrentNumPieces((SkinsManager.SKINS_ID)(int)chestContent[sSkinType]);
		// The piece count before this chest is the new total minus the pieces just given. For
		// example, 12 now after 4 given means the bar starts at 8.
		ObscuredFloat currentSliderValue = (float) numPieces - Convert.ToSingle(chestContent[sNumSkins]);

		// Compares against the slider's current maxValue, which is only set for this skin in the
		// third reveal step; the upgrade marker is hidden again straight after.
		ChangeProgressBarColor(currentSliderValue);
		upgradeAvailableGO.SetActive(false);
		
		TreasuresManager.OnFinishLoadingEvent -= ProcessTreasure;
		TreasuresManager.OnFinishLoadingEvent += ProcessTreasure;
		// The treasure canvas is kept once made, so its Start does not run again to raise the event.
		if (GlobalVariables.treasureCanvasGO != null)
		{
			ProcessTreasure();
		}
		GlobalVariables.InstantiateTreasureCanvas();
	}

	/// <summary>
	/// Forces the rolled rarity onto the TreasuresManager and generates one treasure; the result
	/// arrives through OnGeneratedTreasure in SetUpTreasure.
	/// </summary>
	private void ProcessTreasure()
	{
		TreasuresManager.OnFinishLoadingEvent -= ProcessTreasure;

		GlobalMethods.TREASURE_TYPE type = GlobalMethods.TREASURE_TYPE.COMMON;
		// Maps the stored numbers 0–3 to COMMON, MAGICAL, RARE and EPIC; any other value stays
		// COMMON.
		if(chestContent[sTreasureType] == 0)
			type = GlobalMethods.TREASURE_TYPE.COMMON;
		else if(chestContent[sTreasureType] == 1)
			type = GlobalMethods.TREASURE_TYPE.MAGICAL;
		else if(chestContent[sTreasureType] == 2)
			type = GlobalMethods.TREASURE_TYPE.RARE;
		else if(chestContent[sTreasureType] == 3)
			type = GlobalMethods.TREASURE_TYPE.EPIC;
		
		var treasuresManager = GlobalVariables.treasureCanvasGO.GetComponent<TreasuresManager>();
		treasuresManager.forceTreasureType = true;
		treasuresManager.treasureType = type;
		treasuresManager.GenerateRandomTreasure();
	}

	/// <summary>
	/// Receives the generated treasure once, then unsubscribes. It fills the hidden treasure panel
	/// (frame and image under child 1, name in child 0, coloured effects in child 3, type in child
	/// 4) so the fourth reveal step only has to show it.
	/// </summary>
	private void SetUpTreasure(Sprite frameImage, Sprite treasureImage, string treasureName, string treasureType, string treasureEffects, bool hasFX, string treasureFXAnimationName, GlobalMethods.TREASURE_TYPE type)
	{
		TreasuresManager.OnGeneratedTreasure -= SetUpTreasure;
		
		switch(type)
		{
			case GlobalMethods.TREASURE_TYPE.MAGICAL:
				cTreasure = "#5B5BF0";
				break;
			
			case GlobalMethods.TREASURE_TYPE.RARE:
				cTreasure = "#FFF008";
				break;
			
			case GlobalMethods.TREASURE_TYPE.EPIC:
				cTreasure = "#7C00FF";
				break;
			
			default:
				cTreasure = "white";
				break;
		}
		
		treasureObjects.transform.GetChild(1).GetChild(1).GetChild(0).GetComponent<Image>().sprite = frameImage;
		treasureObjects.transform.GetChild(1).GetChild(2).GetChild(0).GetComponent<Image>().sprite = treasureImage;
		
		treasureObjects.transform.GetChild(0).GetComponent<Text>().text = treasureName;
		treasureObjects.transform.GetChild(3).GetComponent<Text>().text = "<color=" + cTreasure + ">" + treasureEffects + "</color>";
		treasureObjects.transform.GetChild(4).GetComponent<Text>().text = treasureType;
		
		if(hasFX)
		{
			treasureObjects.transform.GetChild(1).GetChild(0).gameObject.SetActive(true);
			fxAnimName = treasureFXAnimationName;
		}
		else
			treasureObjects.transform.GetChild(1).GetChild(0).gameObject.SetActive(false);
	}

	/// <summary>
	/// Handles one tap of the reveal. It removes its own listener and re-adds it 0.5 s later on
	/// unscaled time, so rapid taps cannot skip steps. Steps 0 to 3 show gold, fame, skin pieces
	/// and treasure. The tap after the treasure plays a final chest Tap and closes the screen.
	/// </summary>
	private void ShowNextPrize()
	{
		if(numPrizesShown == 0)
		{
			// On the first tap, queues Open, Open_idle, Tap and then a looping Open_idle, so the
			// chest opens and settles. Later taps replay Tap and return to Open_idle after 0.3 s.
			chestPlaceholder.state.SetAnimation(0, "Open", false);
			chestPlaceholder.state.AddAnimation(0, "Open_idle", true, 0);
			chestPlaceholder.state.AddAnimation(0, "Tap", false, 0);
			chestPlaceholder.state.AddAnimation(0, "Open_idle", true, 0);
		}
		else
		{
			chestPlaceholder.state.SetAnimation(0, "Tap", false);
			chestPlaceholder.state.AddAnimation(0, "Open_idle", true, 0.3f);
		}

		showPrizeButton.onClick.RemoveListener(ShowNextPrize);

		if(numPrizesShown == 0)
		{
			// Alpha is set to 0 before the texts are activated so they fade in instead of
			// flashing.
			itemNameText.DOFade(0, 0);
			itemNumberText.DOFade(0, 0);
			
			itemNameText.gameObject.SetActive(true);
			itemNumberText.transform.parent.gameObject.SetActive(true);

			lightsBeam.transform.DOLocalMoveY(155, 0, false);
			
			var itemGiven = itemToGive.GetComponent<Image>();
			itemGiven.sprite = contentSpriteDictionary["gold"];
			itemGiven.DOFade(0, 0);
			
			itemToGive.transform.DOLocalMoveY(-280, 0, false);
			itemToGive.SetActive(true);
			
			// The gold icon fades in while rising from y −280 to 178 and shaking; the light beam
			// appears at the end, all after a 0.4 s delay.
			var sequence = DOTween.Sequence();
			sequence.Append(itemGiven.DOFade(1, 0.8f))
				.Join(itemToGive.transform.DOLocalMoveY(178, 0.7f, false))
				.Join(itemToGive.transform.DOShakeScale(0.4f, 0.8f, 7))
				.Append(lightsBeam.DOFade(1, 0))
				.SetDelay(0.4f);
			
			SetTexts(7, sMoney, "3", cGold);

			itemNameText.DOFade(1, 0.8f);
			itemNumberText.DOFade(1, 0.8f);
		}
		
		else if(numPrizesShown == 1)
		{
			SetItemToGive("fame_big");
			SetTexts(8, sFame, "2", cFame);
		}
		
		else if (numPrizesShown == 2)
		{
			skinProgressBar.SetActive(true);
			skinProgressBar.GetComponent<Slider>().minValue = 0;

			var id = (SkinsManager.SKINS_ID)(int)chestContent[sSkinType];
			ObscuredInt requiredPiecesToLvlUp = skinsManager.GetRequiredPiecesToLvlUp(id);
			ObscuredInt numPieces = skinsManager.GetCurrentNumPieces(id);
			ObscuredString skinType = pieceNameDictionary[id];
			
			// The bar animates from the count before this chest to the current count over 1 s,
			// over the pieces needed to level up. It turns green and shows the upgrade marker if
			// the new count reaches the requirement.
			ObscuredFloat currentSliderValue = (float) numPieces - Convert.ToSingle(chestContent[sNumSkins]);
			ChangeProgressBarColor(currentSliderValue);

			var progressBar = skinProgressBar.GetComponent<Slider>();
			progressBar.maxValue = requiredPiecesToLvlUp;
			progressBar.value = currentSliderValue;
			progressBar.DOValue(numPieces, 1).OnComplete(() =>
			{
				ChangeProgressBarColor(numPieces);
			});

			var progressText = skinProgressBar.transform.GetChild(3).GetComponent<Text>();
			progressText.text = currentSliderValue + " / " + requiredPiecesToLvlUp;
			progressText.DOText(numPieces + " / " + requiredPiecesToLvlUp, 1f);

			SetItemToGive(skinType);

			// The skin id doubles as the text id; SetTexts adds 1 for skin names.
			SetTexts((int)id, sNumSkins, "1", cSkin, true);
		}
		
		else if (numPrizesShown == 3)
		{
			upgradeAvailableGO.SetActive(false);
			skinProgressBar.SetActive(false);
			
			itemNameText.gameObject.SetActive(false);
			itemNumberText.transform.parent.gameObject.SetActive(false);
			itemToGive.SetActive(false);
			
			lightsBeam.DOFade(0, 0.1f);
			lightsBeam.transform.DOLocalMoveY(180, 0, false);

			var t = treasureObjects.transform.GetChild(1);
			t.DOLocalMoveY(-200, 0, false);
			treasureObjects.SetActive(true);
			// The treasure panel slides up from y −200 to 520, and the light beam fades in once it
			// arrives.
			t.DOLocalMoveY(520, 0.4f, false).OnComplete(() =>
			{
				lightsBeam.DOFade(1, 0.2f);
			});

			if (!string.IsNullOrEmpty(fxAnimName))
				t.GetChild(0).GetComponent<SkeletonAnimation>().AnimationName = fxAnimName;

			numItemsToGiveText.transform.parent.transform.DOScaleX(0, 0.1f).OnComplete(() =>
			{
				numItemsToGiveText.transform.parent.transform.DOScaleX(1, 0.1f);
			});

			numItemsToGiveText.text = "0";

			// Obtaining the treasure is deferred to this step, while money, fame and pieces were
			// granted at purchase time.
			if (GlobalVariables.treasureCanvasGO != null)
				GlobalVariables.treasureCanvasGO.GetComponent<TreasuresManager>().ObtainTreasure();
		}

		// Counts up to 4; the tap that finds 4 closes the screen instead.
		if (numPrizesShown < 4)
		{
			numPrizesShown += 1;
			DOVirtual.DelayedCall(0.5f, () => { showPrizeButton.onClick.AddListener(ShowNextPrize); }, true);
		}
		else
			HideOpenChestScreen();
	}

	/// <summary>
	/// Green, with the upgrade marker shown, when num reaches the slider's maxValue; otherwise it
	/// turns blue instantly and hides the marker.
	/// </summary>
	private void ChangeProgressBarColor(float num)
	{
		if (num >= skinProgressBar.GetComponent<Slider>().maxValue)
		{
			var newColor = new Color(0.35f, 0.91f, 0.24f, 1f);
			skinProgressBar.transform.GetChild(1).GetChild(0).GetComponent<Image>().DOColor(newColor, 0.4f);
			upgradeAvailableGO.SetActive(true);
		}
		else
		{
			var newColor = new Color(0.24f, 0.51f, 0.91f, 1f);
			skinProgressBar.transform.GetChild(1).GetChild(0).GetComponent<Image>().DOColor(newColor, 0);
			upgradeAvailableGO.SetActive(false);
		}
	}

	/// <summary>
	/// Non-skin titles use T_SKINS_UI ids (7 for gold, 8 for fame); skin titles use T_SKINS_NAME at
	/// id + 1. The amount scrambles in with numerals from the chestContent value under itemKey.
	/// </summary>
	private void SetTexts(int itemID, string itemKey, string numItemsToGive, string titleColor, bool isSkin = false)
	{
		if (!isSkin)
			itemNameText.text = "<color=" + titleColor + ">" + LM.GetText(GlobalConstants.T_SKINS_UI, itemID) + "</color>";
		else
			itemNameText.text = "<color=" + titleColor + ">" + LM.GetText(GlobalConstants.T_SKINS_NAME, itemID + 1) + "</color>";

		itemNumberText.DOText("<color=" + titleColor + ">x" + Utils.ParseNumber(chestContent[itemKey]) + "</color>", 0.2f, true, ScrambleMode.Numerals);

		// Squeezes the counter badge to zero width and back over 0.2 s; the text below changes
		// right away, while the badge is collapsing.
		numItemsToGiveText.transform.parent.transform.DOScaleX(0, 0.1f).OnComplete(() =>
		{
			numItemsToGiveText.transform.parent.transform.DOScaleX(1, 0.1f);
		});
		
		numItemsToGiveText.text = numItemsToGive;
	}

	/// <summary>
	/// Swaps the shown item: it fades the current icon out over 0.1 s, then loads the sprite named
	/// content and raises it from y −250 to 178, bringing the beam back on arrival. The dictionary
	/// indexer throws if the name is not in the atlas.
	/// </summary>
	private void SetItemToGive(string content)
	{
		lightsBeam.DOFade(0, 0);
		
		itemToGive.GetComponent<Image>().DOFade(0, 0.1f).OnComplete(() =>
		{
			itemToGive.GetComponent<Image>().sprite = contentSpriteDictionary[content];
			itemToGive.transform.DOLocalMoveY(-250, 0, false);
			itemToGive.GetComponent<Image>().DOFade(1, 0.3f);
			
			itemToGive.transform.DOLocalMoveY(178, 0.4f, false).OnComplete(() =>
			{
				lightsBeam.DOFade(1, 0.2f);
			});
			
			itemToGive.transform.DOShakeScale(0.4f, 0.8f, 7);
		});
	}
	
	/// <summary>
	/// Removes every static event subscription, since the events outlive this object and would
	/// otherwise call into a destroyed component.
	/// </summary>
	public void OnDestroy()
	{
		StoreController.OnCatalogConstructed -= SetUpChestsPrice;
		StoreController.OnSuccessfulVirtualPurchase -= OnBuyChestSucceded;
		StoreController.OnFailedVirtualPurchase -= OnBuyChestFailed;
		TreasuresManager.OnGeneratedTreasure -= SetUpTreasure;
		TreasuresManager.OnFinishLoadingEvent -= ProcessTreasure;
		
		// Clears the shared sprite map so the atlas sprites lose this reference before unused
		// assets are unloaded.
		contentSpriteDictionary.Clear();
		Resources.UnloadUnusedAssets();
	}
}
