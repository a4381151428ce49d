/*
 * Shows a preview of a ship skin, with a purchase path for premium skins. Start lifts the
 * background and wave renderers onto the UI sorting layer and wires the back button. Init fills
 * the name and effect texts, prepares the buy button, and loads the skin's sprites from its atlas
 * folder. A purchase runs from OnBuyButtonClicked through the confirmation screen to
 * BuyPremiumSkin and then the StoreController events, whose handlers unsubscribe both store
 * events. SelfDestroy restores sorting, clears listeners and cached sprites, destroys the object
 * and releases unused assets.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using PlayFab;
using System;
using UnityEngine;
using UnityEngine.UI;
using GameAnalyticsSDK;
using Global;
using DG.Tweening;
using System.Collections.Generic;

public class TrySkin : MonoBehaviour
{
    [Header("Buttons")]
    public Button buyButton;
    public Button backButton;

    [Header("Images")]
    public SpriteRenderer bottomImage;
    public SpriteRenderer deckImage;
    public SpriteRenderer middleImage;

    [Header("Texts")]
    public Text skinNameText;
    public Text skinEffectText;

    private Sprite[] skinSprites;
    /// <summary>
    /// Keys are sprite names from the atlas folder. Dictionary.Add throws if two sprites share a
    /// name.
    /// </summary>
    private Dictionary<ObscuredString, Sprite> skinSpritesDictionary;
    private ObscuredString atlasName;
    private ObscuredInt skinPrice;
    private SkinsManager.SKINS_ID skinID;
    private MeshRenderer wave0, wave1, wave2, wave3, wave4;
    private SpriteRenderer background;

    public delegate void PremiumSkinBought(SkinsManager.SKINS_ID skinID);
    /// <summary>
    /// This static event fires with the skin ID only after a successful purchase.
    /// </summary>
    public static event PremiumSkinBought OnPremiumSkinBought;

    /// <summary>
    /// These suffixes are appended to the atlas name. For example, atlas "skinA" looks up
    /// "skinA_deck", "skinA_warehouse" and "skinA_warehouse2".
    /// </summary>
    private const string TOP_PART_NAME = "_deck";
    private const string MIDDLE_PART_NAME = "_warehouse2";
    private const string BOTTOM_PART_NAME = "_warehouse";

    private void Start()
    {
        #region GetRefs
        background = GameObject.Find("Game/background").GetComponent<SpriteRenderer>();
        wave0 = GameObject.Find("Game/Sea/wave 0").GetComponent<MeshRenderer>();
        wave1 = GameObject.Find("Game/Sea/wave 1").GetComponent<MeshRenderer>();
        wave2 = GameObject.Find("Game/Sea/wave 2").GetComponent<MeshRenderer>();
        wave3 = GameObject.Find("Game/Sea/wave 3").GetComponent<MeshRenderer>();
        wave4 = GameObject.Find("Game/Sea/wave 4").GetComponent<MeshRenderer>();
        #endregion

        #region Camera
        // SelfDestroy puts every renderer changed here back to the "Default" layer with order 0.
        background.sortingLayerName = "UI";
        wave0.sortingLayerName = "UI";
        wave1.sortingLayerName = "UI";
        wave2.sortingLayerName = "UI";
        wave3.sortingLayerName = "UI";
        wave4.sortingLayerName = "UI";

        background.sortingOrder = 111;
        wave0.sortingOrder = 111;
        wave1.sortingOrder = 111;
        wave2.sortingOrder = 111;
        wave3.sortingOrder = 111;
        wave4.sortingOrder = 111;
        #endregion

        backButton.onClick.AddListener(SelfDestroy);
    }

    public void Init(string skinName, SkinsManager.SKINS_ID skinID, SkinsManager skinManager)
    {
        this.skinID = skinID;

        // The text index is the skin ID plus one, so skin 0 reads entry 1.
        skinNameText.text = LM.GetText(GlobalConstants.T_SKINS_NAME, (int)skinID + 1);

        skinEffectText.text = string.Empty;

        GlobalVariables.skinsDictionary[skinID].SetTempEffectsInfo(1);
        // The effect lists are read in parallel, with the count taken from trySkinEffectType. Each
        // line is quantity, symbol, a space, the description, then a newline.
        for (int i = 0; i < GlobalVariables.skinsDictionary[skinID].trySkinEffectType.Count; i++)
        {
            skinEffectText.text += GlobalVariables.skinsDictionary[skinID].trySkinEffectQuantity[i] + GlobalVariables.skinsDictionary[skinID].trySkinEffectExpressionSymbol[i] + " " + GlobalVariables.skinsDictionary[skinID].trySkinEffectDescription[i] + '\n';
        }

        atlasName = skinName;
        if (GlobalVariables.skinsDictionary[skinID].premiumSkin)
        {
            buyButton.gameObject.SetActive(true);

            // Without a loaded catalog the button shows a localized label and gets no click
            // listener, so it is visible but does nothing.
            if (StoreController.isCatalogLoaded)
            {
                // The price comes from the catalog item at the skin ID's index, in the VC
                // currency.
                skinPrice = (int)StoreController.skinItems[(int)skinID].VirtualCurrencyPrices[StoreController.VC];

                buyButton.transform.GetChild(0).GetComponent<Text>().text = skinPrice.ToString();

                buyButton.onClick.AddListener(OnBuyButtonClicked);
            }
            else
            {
                buyButton.transform.GetChild(0).GetComponent<Text>().text = LM.GetText(GlobalConstants.T_SKINS_UI, 6);
            }
        }

        skinSprites = Resources.LoadAll<Sprite>("Atlas/SkinsCompletas/" + atlasName);
        skinSpritesDictionary = new Dictionary<ObscuredString, Sprite>();
        for (int i = 0; i < skinSprites.Length; i++)
        {
            skinSpritesDictionary.Add(skinSprites[i].name, skinSprites[i]);
        }

        // The bottom and deck sprites come from the loaded folder, while the middle sprite is
        // loaded by its own path. A missing bottom or deck name throws KeyNotFoundException.
        bottomImage.sprite = skinSpritesDictionary[atlasName + BOTTOM_PART_NAME];
        deckImage.sprite = skinSpritesDictionary[atlasName + TOP_PART_NAME];
        middleImage.sprite = Resources.Load<Sprite>("Atlas/SkinsCompletas/" + atlasName + MIDDLE_PART_NAME);
    }

    private void OnBuyButtonClicked()
    {
        // Both buttons stay disabled until a cancel, a connectivity failure, or a failed purchase
        // re-enables them.
        buyButton.interactable = false;
        backButton.interactable = false;

        // These are static events on BuyConfirmation, subscribed on each click.
        BuyConfirmation.confirmBuy += BuyPremiumSkin;
        BuyConfirmation.cancelBuyEvent += delegate
        {
            buyButton.interactable = true;
            backButton.interactable = true;
        };

        BuyConfirmation.ShowScreen();
    }

    private void BuyPremiumSkin(int id)
    {
        // A purchase needs both a connection and a logged-in client. Otherwise the buttons come
        // back and the buy button shakes.
        if (InternetChecker.IsConnected() && PlayFabClientAPI.IsClientLoggedIn())
        {
            BuyConfirmation.ShowLoading();

            // The handlers are subscribed just before the purchase starts, and each outcome
            // handler removes both.
            StoreController.OnSuccessfulVirtualPurchase += OnBuyPremiumSkinSucceded;
            StoreController.OnFailedVirtualPurchase += OnBuyPremiumSkinFailed;

            StoreController.StartVirtualPurchase(GlobalVariables.skinsDictionary[skinID].name, (int)skinPrice, StoreController.skinItems[(int)skinID].ItemClass, StoreController.skinItems[(int)skinID].CatalogVersion, StoreController.VC);
        }
        else
        {
            backButton.interactable = true;
            buyButton.interactable = true;
            // DOTween shake with duration 0.6, strength 0.5, vibrato 10, randomness 90 and
            // fade-out on.
            buyButton.transform.DOShakeScale(0.6f, 0.5f, 10, 90, true);
            BuyConfirmation.ShowLoading(false);
        }            
    }

    private void OnBuyPremiumSkinFailed()
    {
        StoreController.OnSuccessfulVirtualPurchase -= OnBuyPremiumSkinSucceded;
        StoreController.OnFailedVirtualPurchase -= OnBuyPremiumSkinFailed;

        buyButton.interactable = true;
        backButton.interactable = true;
        buyButton.transform.DOShakeScale(0.6f, 0.5f, 10, 90, true);
        BuyConfirmation.ShowLoading(false);
    }

    private void OnBuyPremiumSkinSucceded(string itemID)
    {
        StoreController.OnSuccessfulVirtualPurchase -= OnBuyPremiumSkinSucceded;
        StoreController.OnFailedVirtualPurchase -= OnBuyPremiumSkinFailed;

        BackEndManager.SendEventVirtualCurrencyModified();

        BuyConfirmation.ShowLoading(false);
        GameAnalytics.NewDesignEvent("Skins:PremiumSkin:" + itemID);

        // Destroy is deferred to the end of the frame, so the skinID field is still valid when the
        // event fires right after.
        SelfDestroy();

        if (OnPremiumSkinBought != null)
            OnPremiumSkinBought(skinID);
    }

    private void SelfDestroy()
    {
        // Removing a delegate that was never added is a no-op, so this is fine on the back-button
        // path.
        StoreController.OnSuccessfulVirtualPurchase -= OnBuyPremiumSkinSucceded;
        StoreController.OnFailedVirtualPurchase -= OnBuyPremiumSkinFailed;

        backButton.onClick.RemoveAllListeners();
        buyButton.onClick.RemoveAllListeners();

        #region reset camera
        background.sortingLayerName = "Default";
        wave0.sortingLayerName = "Default";
        wave1.sortingLayerName = "Default";
        wave2.sortingLayerName = "Default";
        wave3.sortingLayerName = "Default";
        wave4.sortingLayerName = "Default";

        background.sortingOrder = 0;
        wave0.sortingOrder = 0;
        wave1.sortingOrder = 0;
        wave2.sortingOrder = 0;
        wave3.sortingOrder = 0;
        wave4.sortingOrder = 0;
        #endregion

        skinSprites = null;
        skinSpritesDictionary.Clear();

        // Destroy is queued first. UnloadUnusedAssets can then release the sprites, whose
        // references were dropped above, and GC.Collect forces a managed collection.
        Destroy(gameObject);
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }
}
