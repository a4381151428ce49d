/*
 * A clickable reward chest: a click plays a smoke effect, works out coin and gem amounts, and then
 * either offers a rewarded-video popup or scatters coins at once. The static chestType carries the
 * pending offer from the click to the VideoAdsManager callbacks. Those callbacks grant boosted
 * coins or PlayFab gems and then clear it. Refusals, finished videos, coin drops and a chest found
 * past the right screen edge all hand the chest back to EventsManager to be reset and rescheduled.
 * OnChestPickedUp is raised when coins are spawned, a popup is refused or the gem request returns.
 */
using UnityEngine;
using PlayFab.ClientModels;
using PlayFab;
using Global;
using UnityEngine.UI;
using GameAnalyticsSDK;

public class ChestEvent : MonoBehaviour, IReseteable {

    public float speed = 1f;
	public int direction = 1;

    private float rnd;

    private EventsManager eventsManager;
    private CoinManager cm;

    private Text virtualCurrencyText;

    /// <summary>
    /// Static, so the offer made by the last click is visible to the callbacks; NONE means no popup
    /// is waiting for an answer.
    /// </summary>
    public static CHEST_TYPE chestType;

    // Gold
    public int coinNumber;
    public double monsterValue;
    public double coinValue;
    public double coinVideoValue;

    // Gems
    public int rndGems;

    private SkeletonAnimation smokeEffect;

    public delegate void PickUpChestEvent();
    public static event PickUpChestEvent OnChestPickedUp;

    void Start () {
        // Registered so a reset pass can call Reset below.
        DataManager.ReseteableObjects.Add(this);

        GameObject gcGo = GameObject.Find("GameController").gameObject;
        eventsManager = gcGo.GetComponent<EventsManager>();
        cm = gcGo.GetComponent<CoinManager>();

        smokeEffect = transform.parent.FindChild("Smoke Effect").GetComponent<SkeletonAnimation>();
        
        // Returns the smoke skeleton to its setup pose whenever an animation on it finishes.
        smokeEffect.state.Complete += (a, b, c) => {
            smokeEffect.skeleton.SetToSetupPose();
        };

        // These are static events, so they are removed in OnDestroy to stop a destroyed chest from
        // being called back.
        VideoAdsManager.onVideoCompleted += OnVideoCompleted;
        VideoAdsManager.onPopupCancel += OnPopupCancel;

        // Runs every 3 seconds, starting immediately.
        InvokeRepeating("CheckOutOfBounds", 0, 3);
    }

    void OnDestroy()
    {
        VideoAdsManager.onVideoCompleted -= OnVideoCompleted;
        VideoAdsManager.onPopupCancel -= OnPopupCancel;
    }


    void CheckOutOfBounds()
    {
        // World x of the screen's right edge; a chest that has moved past it was not clicked in
        // time.
        Vector3 rightEdge = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, 0, 0));
        if (transform.position.x > rightEdge.x)
        {
            GameAnalytics.NewDesignEvent("ChestEvent:PickUp:NotPickedUp");
            eventsManager.ResetChestPosition();
            eventsManager.LaunchEvent();
        }
    }

    void OnMouseDown()
    {
        AudioManager.instance.PlaySFX(AudioManager.SFX.PickUp);

        // Blocks repeat clicks while the reward is settled; EventsManager.ResetChestPosition turns
        // the collider back on.
        gameObject.GetComponent<BoxCollider2D>().enabled = false;

        GameAnalytics.NewDesignEvent("ChestEvent:PopupActions:PickedUp");

        smokeEffect.transform.position = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y, gameObject.transform.position.z - 100);
        smokeEffect.state.SetAnimation(0, "Idle_blue", false);

        // Both rewards are rolled here so the later video callbacks read the amounts from this
        // click.
        GenerateGold();
        GenerateGems();

        chestType = CHEST_TYPE.NONE;

        if (InternetChecker.IsConnected(false))
        {
            // Int overload: rnd is 0..99, so rnd < 35 gives a 35% chance of an offer when an ad is
            // ready; otherwise plain coins are given.
            float rnd = Random.Range(0, 100);

            if(rnd < 35 && UnityEngine.Advertisements.Advertisement.IsReady())
            { 
                // rnd2 is 0..99 and <= 80 covers 81 values, so 81% of offers are gold and 19% are
                // gems.
                float rnd2 = Random.Range(0, 100);

                if (rnd2 <= 80)
                {
                    chestType = CHEST_TYPE.GOLD;
                    VideoAdsManager.ShowChestPopup(CHEST_TYPE.GOLD);
                }
                else
                {
                    chestType = CHEST_TYPE.GEMS;
                    VideoAdsManager.ShowChestPopup(CHEST_TYPE.GEMS);
                }

                if (chestType == CHEST_TYPE.GOLD)
                {
                    GameAnalytics.NewDesignEvent("ChestEvent:PopupActions:PickedUp_GOLD");
                }
                if (chestType == CHEST_TYPE.GEMS)
                {
                    GameAnalytics.NewDesignEvent("ChestEvent:PopupActions:PickedUp_GEMS");
                }
            }
            else
            {
                GameAnalytics.NewDesignEvent("ChestEvent:PopupActions:PickedUp_Normal");
                ChestRewardNoInternet();
            }
        }
        else
        {
            GameAnalytics.NewDesignEvent("ChestEvent:PopupActions:PickedUp_NoInt");
            ChestRewardNoInternet();
        }
    }

    void ChestRewardNoInternet()
    {
        // Scatters coinNumber coins of coinValue, each offset by -50..49 in x and -20..19 in y
        // from the chest.
        for (int i = 0; i < coinNumber; i++)
        {
            Vector3 pos = gameObject.transform.position;
            pos.x = pos.x + Random.Range(-50, 50);
            pos.y = pos.y + Random.Range(-20, 20);

            cm.CreateCoin(coinValue, pos, "chest");
        }

        if (OnChestPickedUp != null)
        {
            OnChestPickedUp();
        }

        // LaunchEvent only schedules the next appearance tens of seconds ahead, so running it
        // before the reset does not matter.
        eventsManager.LaunchEvent();
        eventsManager.ResetChestPosition();
    }

    public void GenerateGold()
    {
        coinNumber = 5;

        monsterValue = GlobalMethods.GetHighestEnemyCoinValue();

        // Example: monsterValue 100 gives coinValue 100 (500 over 5 coins) and coinVideoValue 400
        // (2000 in all), so the video quadruples the gold.
        coinValue = (monsterValue * 5d) / coinNumber;
        coinVideoValue = (monsterValue * 20d) / coinNumber;
    }

    public void GenerateGems()
    {
        // Int overload: 12 to 15 gems.
        rndGems = Random.Range(12, 16);
    }

    private void OnVideoCompleted()
    {
        // With chestType NONE, no reward is given, but the chest is still reset and rescheduled
        // below.
        if (chestType == CHEST_TYPE.GOLD)
        {
            GameAnalytics.NewDesignEvent("ChestEvent:PopupActions:Yes_GOLD");

            for (int i = 0; i < coinNumber; i++)
            {
                Vector3 pos = gameObject.transform.position;
                pos.x = pos.x + Random.Range(-50, 50);
                pos.y = pos.y + Random.Range(-20, 20);

                cm.CreateCoin(coinVideoValue, pos, "chest");
            }

            if (OnChestPickedUp != null)
            {
                OnChestPickedUp();
            }
        }
        else if (chestType == CHEST_TYPE.GEMS)
        {
            GameAnalytics.NewDesignEvent("ChestEvent:PopupActions:Yes_GEMS");
            if (PlayFabClientAPI.IsClientLoggedIn())
            {
                AddUserVirtualCurrencyRequest request = new AddUserVirtualCurrencyRequest();
                request.VirtualCurrency = StoreController.VC;
                // Caps the amount at 16 if the public field was set higher than GenerateGems
                // produces.
                if(rndGems > 16)
                {
                    rndGems = 16;
                    GameAnalytics.NewErrorEvent(GAErrorSeverity.Info, "[GEMAS][ChestEvent] Se entregan " + rndGems);
                }
                request.Amount = rndGems;
                // The PlayFab result arrives later through the two callbacks below; the chest is
                // reset before then.
                PlayFabClientAPI.AddUserVirtualCurrency(request, OnVirtualCurrencySuccesful, OnVirtualCurrencyFailed, null);
            }
            else
            {
                Debug.Log("[ChestEvent] Player is not logged in");
            }
        }

        eventsManager.ResetChestPosition();
        eventsManager.LaunchEvent();
        // Cleared so a second completion callback grants nothing more.
        chestType = CHEST_TYPE.NONE;
    }

    private void OnVirtualCurrencyFailed(PlayFabError error)
    {
        GameAnalytics.NewDesignEvent("ChestEvent:GemRewards:Fail");
        Debug.Log("[ChestEvent] Failed to give gems: " + error.ErrorMessage);
        if (OnChestPickedUp != null)
        {
            OnChestPickedUp();
        }
    }

    private void OnVirtualCurrencySuccesful(ModifyUserVirtualCurrencyResult result)
    {
        GameAnalytics.NewDesignEvent("ChestEvent:GemRewards:Success");
        GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, StoreController.VC, result.BalanceChange, "chest", "chestvideo");
        Debug.Log("[ChestEvent] Gems successfully given to the player");
        RewardVisualEffect.StartEffect(RewardVisualEffect.TYPE.GEMS, rndGems);
        BackEndManager.SendEventVirtualCurrencyModified();
        if (OnChestPickedUp != null)
        {
            OnChestPickedUp();
        }
    }

    /// <summary>
    /// On refusal there is no reward, but the chest is reset and rescheduled, and listeners are
    /// told it was handled.
    /// </summary>
    private void OnPopupCancel()
    {
        if (chestType == CHEST_TYPE.GOLD)
        {
            GameAnalytics.NewDesignEvent("ChestEvent:PopupActions:No_GOLD");
        }
        else if (chestType == CHEST_TYPE.GEMS)
        {
            GameAnalytics.NewDesignEvent("ChestEvent:PopupActions:No_GEMS");
        }

        eventsManager.ResetChestPosition();
        eventsManager.LaunchEvent();
        
        if(OnChestPickedUp != null)
        {
            OnChestPickedUp();
        }
    }

    /// <summary>
    /// Puts the chest back and schedules its next appearance without giving any reward.
    /// </summary>
    public void Reset()
    {
        eventsManager.ResetChestPosition();
        eventsManager.LaunchEvent();
    }

    public enum CHEST_TYPE
    {
        NONE,
        GEMS,
        GOLD
    }

}
