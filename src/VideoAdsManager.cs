/*
 * Runs rewarded Unity Ads videos for chest, gold and wheel rewards, along with the popups around
 * them. Each Show…Popup method subscribes a one-shot handler to PopUp.OnFinishedLoading and then
 * instantiates the shared popup. That handler unsubscribes itself, rewires the buttons and sets
 * the static videoID and stringID. The left OK button leads to ShowVideoAd, whose result arrives
 * in UnityAdsResult. Only a finished video reaches GiveReward, which uses videoID to raise the
 * matching completion event and opens a reward popup that clears both ids. Cancelling raises the
 * matching cancel event instead.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using GameAnalyticsSDK;
using GlobalVariables = Global.GlobalVariables;

public class VideoAdsManager : MonoBehaviour
{
    public bool ErasePlayerPrefs;

    public GameObject buttonPrefab;

    //Custom Stuff
    public delegate void OnVideoCompleted();
    /// <summary>
    /// Static events for other code to subscribe to. Which one is raised depends on videoID at the
    /// moment of the ad result or the cancel.
    /// </summary>
    public static event OnVideoCompleted onVideoCompleted;

    public delegate void OnGoldVideoCompleted();
    public static event OnGoldVideoCompleted onGoldVideoCompleted;

    public delegate void OnWheelVideoCompleted();
    public static event OnWheelVideoCompleted onWheelVideoCompleted;

    public delegate void OnPopupCancel();
    public static event OnPopupCancel onPopupCancel;

    public delegate void OnGoldPopupCancel();
    public static event OnGoldPopupCancel onGoldPopupCancel;

    //Tutorial Video 1
    public delegate void TutorialVideo1(TutorialManager.TUTORIAL_TYPES index);
    /// <summary>
    /// Raised with TUT_VIDEO2 when the gold video button is clicked and the connection check
    /// passes, before the gold popup opens.
    /// </summary>
    public static event TutorialVideo1 tutorialVideo1;

    //Private variables

    private static ChestEvent.CHEST_TYPE chestType;

    /// <summary>
    /// Becomes the reward popup's infoID. -1 means none was chosen, and the reward popup then uses
    /// 6. Example: the chest path sets 8, so its reward popup gets infoID 8.
    /// </summary>
    private static int stringID = -1;
    /// <summary>
    /// 0 is chest, 1 gold, 2 wheel and -1 none. GiveReward and UserHasCanceled branch on it.
    /// </summary>
    private static int videoID = -1;

    private static ShowOptions showOptions;

    // Use this for initialization
    void Start () 
	{
        //Ads Popup
        if (Advertisement.isSupported)
        {
            // showOptions is assigned only here. Its resultCallback sends every ad result to this
            // instance's UnityAdsResult, including ads started from the static methods.
            showOptions = new ShowOptions();
            showOptions.resultCallback = UnityAdsResult;


            Advertisement.debugLevel = Advertisement.DebugLevel.None;
        }
        else
        {
            Debug.Log("[VideoAds] Ads are not supported - Platform not supported");
        }

        //Add clicklistener to buttonPrefab
        buttonPrefab.GetComponent<Button>().onClick.AddListener(delegate
        {
            VideoButtonClicked();
        });
	}

    //Button callback event functions
    void VideoButtonClicked()
    {
        //Gold
        GameAnalytics.NewDesignEvent("Statistics:GoldVideo:ButtonClicked");

        //Remove chest button
        buttonPrefab.GetComponent<Button>().interactable = false;

        // The tutorial event and the gold popup follow only when IsConnected returns true.
        // Otherwise the click only records the analytics event.
        if (InternetChecker.IsConnected(true))
        {
            if (tutorialVideo1 != null)
            {
                tutorialVideo1(TutorialManager.TUTORIAL_TYPES.TUT_VIDEO2);
            }

            //Show popup video
            ShowGoldPopup();
        }

        buttonPrefab.GetComponent<Button>().interactable = true;
    }

    public static void WheelVideoButtonClicked()
    {
        GameAnalytics.NewDesignEvent("Statistics:Statistics:WheelVideoYes");

        // The wheel path skips the confirmation popup. It sets videoID directly and goes straight
        // to the ad, leaving stringID unchanged.
        videoID = 2;
        ShowVideoAd();
    }

    public static void ShowChestPopup(ChestEvent.CHEST_TYPE type)
    {
        // Stored statically because SetChestPopUpInfo takes no parameters and reads it once the
        // popup has loaded.
        chestType = type;
        // Removing the handler before adding it keeps it subscribed at most once, even if this is
        // called twice before the popup loads.
        PopUp.OnFinishedLoading -= SetChestPopUpInfo;
        PopUp.OnFinishedLoading += SetChestPopUpInfo;
        GlobalVariables.InstantiatePopUp();
    }

    static void SetChestPopUpInfo()
    {
        // Unsubscribes first so popups that finish loading later are not set up as chest popups.
        PopUp.OnFinishedLoading -= SetChestPopUpInfo;

        //Remove all the listeners and add the necessary ones
        GlobalVariables.popUpGO.GetComponent<PopUp>().okLeftButton.onClick.RemoveAllListeners();
        GlobalVariables.popUpGO.GetComponent<PopUp>().okLeftButton.onClick.AddListener(delegate
        {
            Destroy(GlobalVariables.popUpGO);
            GlobalVariables.popUpGO = null; // let ShowVideoAd open its next popup (no video, or the reward)
            ShowVideoAd();
        });

        // The popup's buttons may still carry listeners from an earlier setup. Clearing them first
        // stops one click from running both.
        GlobalVariables.popUpGO.GetComponent<PopUp>().okMiddleButton.onClick.RemoveAllListeners();
        GlobalVariables.popUpGO.GetComponent<PopUp>().okMiddleButton.onClick.AddListener(delegate
        {
            Destroy(GlobalVariables.popUpGO);
        });

        GlobalVariables.popUpGO.GetComponent<PopUp>().cancelButton.onClick.RemoveAllListeners();
        GlobalVariables.popUpGO.GetComponent<PopUp>().cancelButton.onClick.AddListener(delegate
        {
            UserHasCanceled();
        });

        GlobalVariables.popUpGO.GetComponent<PopUp>().singleButton = false; //Double button
        GlobalVariables.popUpGO.GetComponent<PopUp>().infoID = 5; // info2 => you see 5, 6 or 7 respectively
        stringID = 8; // Text => You see 8

        //We need the popup to know the corrent video id
        videoID = 0; //Chest

        GlobalVariables.popUpGO.GetComponent<PopUp>().UpdatePopUpInfo();
        GlobalVariables.popUpGO.GetComponent<PopUp>().SetChestPopup(chestType); //Custom function
    }

    public static void ShowGoldPopup()
    {
        PopUp.OnFinishedLoading -= SetGoldPopUpInfo;
        PopUp.OnFinishedLoading += SetGoldPopUpInfo;
        GlobalVariables.InstantiatePopUp();
    }

    static void SetGoldPopUpInfo()
    {
        PopUp.OnFinishedLoading -= SetGoldPopUpInfo;

        //Remove all the listeners and add the necessary ones
        GlobalVariables.popUpGO.GetComponent<PopUp>().okLeftButton.onClick.RemoveAllListeners();
        GlobalVariables.popUpGO.GetComponent<PopUp>().okLeftButton.onClick.AddListener(delegate
        {
            Destroy(GlobalVariables.popUpGO);
            GlobalVariables.popUpGO = null; // let ShowVideoAd open its next popup (no video, or the reward)
            ShowVideoAd();
        });

        GlobalVariables.popUpGO.GetComponent<PopUp>().okMiddleButton.onClick.RemoveAllListeners();
        GlobalVariables.popUpGO.GetComponent<PopUp>().okMiddleButton.onClick.AddListener(delegate
        {
            Destroy(GlobalVariables.popUpGO);
        });

        GlobalVariables.popUpGO.GetComponent<PopUp>().cancelButton.onClick.RemoveAllListeners();
        GlobalVariables.popUpGO.GetComponent<PopUp>().cancelButton.onClick.AddListener(delegate
        {
            UserHasCanceled();
        });


        GlobalVariables.popUpGO.GetComponent<PopUp>().singleButton = false; //Double button
        GlobalVariables.popUpGO.GetComponent<PopUp>().infoID = 4; // info2 => you see 4, 5 or 6 respectively
        // With stringID at -1, a finished gold video takes SetGiveRewardPopUpInfo's -1 branch and
        // uses infoID 6.
        stringID = -1; // Text => You see 0 (just subtitle here)

        //We need the popup to know the corrent video id
        videoID = 1; //Gold

        GlobalVariables.popUpGO.GetComponent<PopUp>().UpdatePopUpInfo();
        GlobalVariables.popUpGO.GetComponent<PopUp>().SetGoldPopup(); //Custom function
    }

    public static void ShowVideoAd()
    {
        Debug.Log("[VideoAds] Trying to load reward video...");

        // Cleared on every attempt, whether or not an ad is ready.
        DataManager.shouldShowGoldScreen = false;

        int randomIndex = Random.Range(0, 2);
        if (Advertisement.IsReady())
        {
            Debug.Log("[VideoAds] Loading Unity ad");
            // The result comes back later through showOptions.resultCallback into UnityAdsResult.
            Advertisement.Show("rewardedVideo", showOptions);
        }
        else
        {
            Debug.Log("[VideoAds] Failed to load a video ad");

            stringID = -1; //This is needed to not show reward for chest

            GameAnalytics.NewDesignEvent("Ads:UnityAds:NotShowed");

            //Display no video available popup
            PopUp.OnFinishedLoading -= SetNoVideoPopUpInfo;
            PopUp.OnFinishedLoading += SetNoVideoPopUpInfo;
            // No completion event is raised on this path. The player only sees a single-button
            // popup, and videoID is left as it was.
            GlobalVariables.InstantiatePopUp();
        }      
    }

    static void SetNoVideoPopUpInfo()
    {
        PopUp.OnFinishedLoading -= SetNoVideoPopUpInfo;

        //If you want to set the "single button"...
        GlobalVariables.popUpGO.GetComponent<PopUp>().singleButton = true;
        
        // Only the middle button is wired, matching the single-button layout set above.
        GlobalVariables.popUpGO.GetComponent<PopUp>().okMiddleButton.onClick.RemoveAllListeners();
        GlobalVariables.popUpGO.GetComponent<PopUp>().okMiddleButton.onClick.AddListener(delegate
        {
            Destroy(GlobalVariables.popUpGO);
        });

        GlobalVariables.popUpGO.GetComponent<PopUp>().UpdatePopUpInfo();
        GlobalVariables.popUpGO.GetComponent<PopUp>().SetNoVideoPopup(); //Custom function
    }

    //Unity ads response
    void UnityAdsResult(ShowResult result)
	{
		// Only Finished leads to GiveReward. A skipped video is recorded as shown for analytics
		// but gives nothing.
		switch (result) 
		{
		case ShowResult.Failed:
			Debug.Log ("[VideoAds] UnityAds - Failed to load reward video");

			GameAnalytics.NewDesignEvent("Ads:UnityAds:NotShowed");
			break;
		case ShowResult.Skipped:
			Debug.Log ("[VideoAds] UnityAds - Player skipped reward video");

			GameAnalytics.NewDesignEvent("Ads:UnityAds:Showed");
			break;
		case ShowResult.Finished:
			Debug.Log("[VideoAds] UnityAds - Completed reward video");

            GameAnalytics.NewDesignEvent("Ads:UnityAds:Showed");
            GiveReward();
			break;
		}
	}

	/// <summary>
	/// Each event is null-checked because an event with no subscribers is null and invoking it
	/// would throw. The reward popup opens on every call, even when videoID matches no branch.
	/// </summary>
	void GiveReward()
	{
		Debug.Log("[VideoAds] Player gets the reward");
        //Call delegates

        if (videoID == 0)
            //Chest
        {
            //Give reward if available
            if (onVideoCompleted != null)
            {
                onVideoCompleted();
            }
        }
        else if (videoID == 1)
            //Gold
        {
            //Give reward if available
            if (onGoldVideoCompleted != null)
            {
                onGoldVideoCompleted();
            }
        }
        else if (videoID == 2)
            //Wheel
        {
            //Give reward if available
            if (onWheelVideoCompleted != null)
            {
                onWheelVideoCompleted();
            }
        }


        //Display popup giving the reward
        PopUp.OnFinishedLoading -= SetGiveRewardPopUpInfo;
        PopUp.OnFinishedLoading += SetGiveRewardPopUpInfo;
        GlobalVariables.InstantiatePopUp();
	}

    void SetGiveRewardPopUpInfo()
    {
        PopUp.OnFinishedLoading -= SetGiveRewardPopUpInfo;

        //If you want to set the "single button"...
        GlobalVariables.popUpGO.GetComponent<PopUp>().singleButton = true;

        //Set stringID depending on watched video
        if (stringID == -1)
        {
            // Reached when no stringID was chosen: the gold path, the wheel path, or after a
            // no-video attempt reset it. It sets infoID 6 and videoID 1.
            GlobalVariables.popUpGO.GetComponent<PopUp>().infoID = 6; // interogation

            videoID = 1; //Gold
        }
        else
        {
            GlobalVariables.popUpGO.GetComponent<PopUp>().infoID = stringID; //Stringid should be set depending on what video was shown
        }

        Debug.Log("StringID: " + stringID);

        //Remove all the listeners and add the necessary ones
        GlobalVariables.popUpGO.GetComponent<PopUp>().okLeftButton.onClick.RemoveAllListeners();
        // Starts another ad without destroying this popup.
        GlobalVariables.popUpGO.GetComponent<PopUp>().okLeftButton.onClick.AddListener(delegate
        {
            ShowVideoAd();
        });

        GlobalVariables.popUpGO.GetComponent<PopUp>().okMiddleButton.onClick.RemoveAllListeners();
        GlobalVariables.popUpGO.GetComponent<PopUp>().okMiddleButton.onClick.AddListener(delegate
        {
            Destroy(GlobalVariables.popUpGO);
        });

        GlobalVariables.popUpGO.GetComponent<PopUp>().cancelButton.onClick.RemoveAllListeners();
        GlobalVariables.popUpGO.GetComponent<PopUp>().cancelButton.onClick.AddListener(delegate
        {
            UserHasCanceled();
        });


        GlobalVariables.popUpGO.GetComponent<PopUp>().UpdatePopUpInfo();
        GlobalVariables.popUpGO.GetComponent<PopUp>().ShowInfo2Text(false); //Custom function
        GlobalVariables.popUpGO.GetComponent<PopUp>().ShowGems(false); //Custom function
        GlobalVariables.popUpGO.GetComponent<PopUp>().ShowGold(false); //Custom function

        Debug.Log("VideoID: " + videoID);

        // Both ids are cleared once the popup is set up. A later click on its buttons sees videoID
        // -1 unless another path has set it: cancel then raises no event and only destroys the
        // popup, and a finished ad from the left button reaches GiveReward with no matching
        // branch.
        videoID = -1;
        stringID = -1;
    }

    /// <summary>
    /// Wheel (2) and -1 have no cancel event, so for them only the popup is destroyed. Resetting
    /// videoID afterwards means a later ad result raises no completion event for the cancelled
    /// flow.
    /// </summary>
    static void UserHasCanceled()
    {
        //Call delegates

        if (videoID == 0)
            //Chest
        {
            if (onPopupCancel != null)
            {
                onPopupCancel();
            }
        }
        else if (videoID == 1)
            //Gold
        {
            if (onGoldPopupCancel != null)
            {
                onGoldPopupCancel();
            }
        }

        videoID = -1;

        // popUpGO may already be null, since the left-button handlers in the chest and gold popups
        // clear it.
        if (GlobalVariables.popUpGO != null)
        {
            Destroy(GlobalVariables.popUpGO);
        }
    }
}
