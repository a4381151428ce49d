/*
 * A timed gold bonus. When a gold video completes, gold is doubled and a 14400-second countdown
 * starts. Each second, SubtractSecond lowers the countdown and shows it while keeping the video
 * button disabled. At zero it enables the button and returns gold to normal. The countdown, the
 * bonus flag and the active seconds are statics, shared by all instances and read through the
 * static getters. SaveData stores these values in ObscuredPrefs, and LoadData rebuilds them by
 * subtracting the real time that passed since the last save. A pause saves the countdown, and a
 * resume reloads everything.
 */
using Global;

using CodeStage.AntiCheat.ObscuredTypes;

using GameAnalyticsSDK;

using UnityEngine;
using UnityEngine.UI;

public class GoldVideo : MonoBehaviour, IData {

    /// <summary>
    /// Set to 14400 seconds (4 hours) in Start; the doubled gold lasts as long as this countdown
    /// runs.
    /// </summary>
    private float originalTime;
    private static float timeLeftToEnableVideo;
    private static float timeActiveBonus;
    private static bool isBonusActive;

    public Text timeLeftText;

    public Button videoButton;

    public SkeletonAnimation skelAnim;

    [SpineAnimation]
    public string a_idle_1;
    [SpineAnimation]
    public string a_idle_2;
    [SpineAnimation]
    public string a_idle_3;
    [SpineAnimation]
    public string a_idle_on;
    [SpineAnimation]
    public string a_idle_off;

    public delegate void GoldVideoActiveEvent();

    public static event GoldVideoActiveEvent OnGoldVideoActiveEvent;

    /// <summary>
    /// Counted with Time.deltaTime and extended by offline time in LoadData; sent to analytics and
    /// zeroed when a video completes.
    /// </summary>
    private float secondsSinceLastVideo;

    private void Start()
    {
        originalTime = 14400f;
        timeActiveBonus = 0;
        videoButton.interactable = false;

        DataManager.DataObjects.Add(this);

        VideoAdsManager.onGoldVideoCompleted += OnGoldVideoCompleted;
        VideoAdsManager.onGoldPopupCancel += OnGoldPopupCancel;
    }

    private void OnDestroy()
    {
        VideoAdsManager.onGoldVideoCompleted -= OnGoldVideoCompleted;
        VideoAdsManager.onGoldPopupCancel -= OnGoldPopupCancel;
    }

    // Resto "timeLeftToEneableVideo" un segundo
    private void SubtractSecond()
    {
        timeLeftToEnableVideo--;
        if (timeLeftToEnableVideo > 0)
        {
            timeLeftText.text = timeLeftToEnableVideo.FloatToHours();

            // Keeps the button disabled for as long as the countdown is above zero.
            if (videoButton.IsInteractable())
            {
                videoButton.interactable = false;
            }
        }
        else
        {
            // At zero, CancelInvoke stops both this and AddActiveTime, the active time is cleared,
            // the button is enabled and gold goes back to 1x.
            CancelInvoke();
            timeActiveBonus = 0;
            timeLeftText.text = LM.GetText(GlobalConstants.T_POPUP, 7);
            videoButton.interactable = true;
            ActivateVideoGoldBonus(false);
        }
    }

    private void AddActiveTime()
    {
        timeActiveBonus++;
    }

    private void Update()
    {
        secondsSinceLastVideo += Time.deltaTime;
    }

    public void OnGoldVideoCompleted()
    {
        GameAnalytics.NewDesignEvent("Statistics:GoldVideo:Yes");
        GameAnalytics.NewDesignEvent("Statistics:GoldVideo:SecondsVideo", secondsSinceLastVideo);
        secondsSinceLastVideo = 0;

        Debug.Log("[GoldVideo] Doubling gold bonus");

        timeLeftToEnableVideo = originalTime;
        timeActiveBonus = 0;

        // Both timers tick every second after a one-second delay; AddActiveTime measures how long
        // the bonus has run.
        InvokeRepeating("SubtractSecond", 1, 1);
        InvokeRepeating("AddActiveTime", 1, 1);

        ActivateVideoGoldBonus(true);
    }

    private void OnGoldPopupCancel()
    {
        Debug.Log("[GoldVideo] User cancelled video");
        GameAnalytics.NewDesignEvent("Statistics:GoldVideo:No");
    }

    void ActivateVideoGoldBonus(bool flag, bool fromLoading = false)
    {
        if (flag)
        {
            isBonusActive = true;
            // 2 doubles gold; the 1 below returns it to normal.
            GameController.SetGoldVideoBonus(2);
            Animate();
            // Restoring from saved data does not raise the event, so listeners hear only of newly
            // watched videos.
            if(!fromLoading && OnGoldVideoActiveEvent != null)
            {
                OnGoldVideoActiveEvent();
            }
        }
        else
        {
            isBonusActive = false;
            GameController.SetGoldVideoBonus(1);
        }
    }

    public void SetTimeLeftToEnableVideo(float time)
    {
        timeLeftToEnableVideo = time;
    }

    public static float GetTimeLeftToEnableVideo()
    {
        return timeLeftToEnableVideo;
    }

    public static bool GetIsBonusActive()
    {
        return isBonusActive;
    }

    public static float GetTimeActiveBonus()
    {
        return timeActiveBonus;
    }

    public static void SetTimeActiveBonus(float value)
    {
        timeActiveBonus = value;
    }


    private void SetUpButtonAnimation()
    {
        // Removing first keeps a single subscription when LoadData runs again after a resume.
        skelAnim.state.Complete -= OnButtonAnimationComplete;
        skelAnim.state.Complete += OnButtonAnimationComplete;
    }

    private void OnButtonAnimationComplete(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        skelAnim.skeleton.SetToSetupPose();
        // Picks the next clip each time one ends, which makes a continuous loop.
        Animate();
    }

    void Animate()
    {
        if(!isBonusActive)
        {
            // Int overload: 0..59 plays idle_on (60%), 60..79 idle_3 (20%), 80..89 idle_1 (10%)
            // and 90..99 idle_2 (10%); while the bonus runs, only idle_off plays.
            float rnd = Random.Range(0, 100);

            if (rnd < 60)
            {
                skelAnim.state.SetAnimation(0, a_idle_on, false);
            }
            else if (rnd < 80)
            {
                skelAnim.state.SetAnimation(0, a_idle_3, false);
            }
            else if (rnd < 90)
            {
                skelAnim.state.SetAnimation(0, a_idle_1, false);
            }
            else
            {
                skelAnim.state.SetAnimation(0, a_idle_2, false);
            }
        }
        else
        {
            skelAnim.state.SetAnimation(0, a_idle_off, false);
        }
    }

    public void LoadData()
    {
        System.DateTime timeNow = GlobalMethods.GetCurrentTime();

        // Stops running timers so a resume does not start a second SubtractSecond or
        // AddActiveTime.
        CancelInvoke();

        if (ObscuredPrefs.HasKey(GlobalConstants.LAST_SAVED_TIME))
        {
            if (!ObscuredPrefs.HasKey(GlobalConstants.TIME_LEFT_TO_WATCH_VIDEO))
            {
                Debug.Log("[GoldVideo] Didn't save its TimeLeftToWatchVideo");
                timeLeftToEnableVideo = 0;
            }
            else
            {
                System.TimeSpan timeDifference = new System.TimeSpan();
                float lastVideoWatchedWaitTime = 0;
                // If the bonus-time key is missing, both values stay zero, so the countdown loads
                // as 0.
                if (ObscuredPrefs.HasKey(GlobalConstants.TIME_LEFT_TO_WATCH_VIDEO)
                    && ObscuredPrefs.HasKey(GlobalConstants.LAST_SAVED_TIME)
                    && ObscuredPrefs.HasKey(GlobalConstants.VIDEO_GOLD_BONUS_TIME))
                {
                    timeDifference =
                        GlobalMethods.CalculateTimeDifference(timeNow,
                        GlobalMethods.ConvertKeyToDateTime(ObscuredPrefs.GetString(GlobalConstants.LAST_SAVED_TIME)));
                    lastVideoWatchedWaitTime = ObscuredPrefs.GetFloat(GlobalConstants.TIME_LEFT_TO_WATCH_VIDEO);
                    timeActiveBonus = ObscuredPrefs.GetFloat(GlobalConstants.VIDEO_GOLD_BONUS_TIME);
                }

                // Offline seconds since the last save.
                double totalDifference = timeDifference.TotalSeconds;

                // If more than maximum waiting time is added, set it to max
                if (totalDifference > 30000d)
                {
                    totalDifference = 30000d;
                }
                // Example: 10000 seconds left at save and 3600 seconds offline gives 6400; 40000
                // seconds offline is capped to 30000, giving -20000, so the bonus ends.
                timeLeftToEnableVideo = lastVideoWatchedWaitTime - (float)totalDifference;

                // The bonus resumes only if it was saved as active and time is left; AddActiveTime
                // restarts at once to keep counting its duration.
                if (ObscuredPrefs.HasKey(GlobalConstants.VIDEO_GOLD_BONUS_ACTIVE) && ObscuredPrefs.GetBool(GlobalConstants.VIDEO_GOLD_BONUS_ACTIVE))
                {
                    if (timeLeftToEnableVideo <= 0)
                    {
                        ActivateVideoGoldBonus(false, true);
                    }
                    else
                    {
                        ActivateVideoGoldBonus(true, true);
                        InvokeRepeating("AddActiveTime", 0, 1);
                    }
                }
                else
                {
                    ActivateVideoGoldBonus(false, true);
                }
            }
        }
        else
        {
            // With no saved time at all, the video is available at once.
            timeLeftToEnableVideo = 0;
            Debug.Log("[GoldVideo] Connected for first time.");
        }

        if (ObscuredPrefs.HasKey(GlobalConstants.SECONDS_SINCE_GOLD_VIDEO) && ObscuredPrefs.HasKey(GlobalConstants.LAST_SAVED_TIME))
        {
            System.TimeSpan timeDifference = GlobalMethods.CalculateTimeDifference(timeNow, GlobalMethods.ConvertKeyToDateTime(ObscuredPrefs.GetString(GlobalConstants.LAST_SAVED_TIME)));
            // Adds the offline seconds to the saved count.
            secondsSinceLastVideo = ObscuredPrefs.GetFloat(GlobalConstants.SECONDS_SINCE_GOLD_VIDEO) + (float)timeDifference.TotalSeconds;
        }
        else
        {
            secondsSinceLastVideo = 0;
        }

        SetUpButtonAnimation();
        Animate();
        // Restarts the countdown; if it is already at or below zero, the first tick enables the
        // button.
        InvokeRepeating("SubtractSecond", 1, 1);
    }

    public void SaveData()
    {
        // Writes the values that LoadData reads back.
        ObscuredPrefs.SetBool(GlobalConstants.VIDEO_GOLD_BONUS_ACTIVE, isBonusActive);
        ObscuredPrefs.SetFloat(GlobalConstants.TIME_LEFT_TO_WATCH_VIDEO, timeLeftToEnableVideo);
        ObscuredPrefs.SetFloat(GlobalConstants.VIDEO_GOLD_BONUS_TIME, timeActiveBonus);
        ObscuredPrefs.SetFloat(GlobalConstants.SECONDS_SINCE_GOLD_VIDEO, secondsSinceLastVideo);
    }

    void OnApplicationPause(bool isPaused)
    {
        // On pause only the countdown is saved; on resume LoadData recomputes everything from the
        // saved values and elapsed time.
        if (isPaused)
        {
            ObscuredPrefs.SetFloat(GlobalConstants.TIME_LEFT_TO_WATCH_VIDEO, timeLeftToEnableVideo);
        }
        else
        {
            LoadData();
        }
    }
}
