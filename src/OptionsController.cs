/*
 * Runs the options window. On start it wires every button, then rebuilds the language flag,
 * notification, music and SFX buttons from values saved in PlayerPrefs, and the audio and
 * notification handlers push those values into global state. Each toggle follows one pattern: flip
 * the stored int, then call the matching Update method, which redraws the button from PlayerPrefs.
 * Sub-panels (credits, statistics, help) take over the close button's listener while they are
 * shown and put back the listener that destroys the window. The instantiated cloud-sync window is
 * created in Start and destroyed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using Global;
using GameAnalyticsSDK;

public class OptionsController : MonoBehaviour {

    [Header("Language")]
    public Button LanguageButton;
    public Image PlaceHolderFlag;
    public Sprite SpanishFlag;
    public Sprite EnglishFlag;

    [Header("Options")]
    public Button NotificationsButton;
    public Button RateButton;

    [Header("Sounds")]
    public Button SFXButton;
    public Button MusicButton;

    [Header("Social")]
    public Button FacebookButton;
    public Button TwitterButton;
    public Button ContactButton;

    [Header("Misc")]
    public GameObject InfoContainer;
    public GameObject CreditsContainer;
    public GameObject StatisticsContainer;
    public GameObject HelpContainer;
    /// <summary>
    /// Instantiated once in each Start and destroyed in OnDestroy, so there is one copy per open
    /// options window.
    /// </summary>
    public GameObject CloudDataWindowPrefab;

    [Header("Misc Buttons")]
    public Button CloseWindowButton;
    public Button CreditsButton;
    public Button HelpButton;
    public Button StatisticsButton;

    [Header("Texts")]
    public Text userID;
    public Text RestartGameLabel;

    private GameObject cloudDataWindowGO;
	private Button uploadButton;
    private Button downloadButton;

    // Use this for initialization
    void Start () {
        // The Update calls write to the audio manager, not just to the sprites, so opening this
        // window also reapplies the saved mute states.
        SetOnClicks();
        CheckInitialLanguage();
        UpdateNotificationButton();
        UpdateMusicButton();
        UpdateSFXButton();
        UpdateUserIDText();

		// These buttons are found by name under InfoContainer and handed to CloudSync.Init, so the
		// child names must match the prefab.
		uploadButton = InfoContainer.transform.FindChild("CloudUploadButton").GetComponent<Button>();
        downloadButton = InfoContainer.transform.FindChild("CloudDownloadButton").GetComponent<Button>();

        // Instantiate is called without a parent, so this object is not removed along with the
        // options window. OnDestroy destroys it explicitly.
        cloudDataWindowGO = Object.Instantiate(CloudDataWindowPrefab);
        cloudDataWindowGO.GetComponent<CloudSync>().Init(uploadButton, downloadButton);

    }

    private void SetOnClicks() {
        // This is the default close action. Each sub-panel replaces it while open and restores it
        // when hidden.
        CloseWindowButton.onClick.AddListener(() => { Destroy(this.gameObject);});
        LanguageButton.onClick.AddListener(() => { ChangeLanguage(); });
        NotificationsButton.onClick.AddListener(() => { ChangeNotifications();});
        RateButton.onClick.AddListener(() => { OpenMarket();});
        FacebookButton.onClick.AddListener(() => { OpenFacebook();});
        TwitterButton.onClick.AddListener(() => { OpenTwitter();});
        ContactButton.onClick.AddListener(() => { OpenEmail();});
        SFXButton.onClick.AddListener(() => { OnSFXClick();});
        MusicButton.onClick.AddListener(() => { OnMusicClick();});
        CreditsButton.onClick.AddListener(() => { OnCreditsClicked();});
        StatisticsButton.onClick.AddListener(() => { OnStatisticsClicked();});
        HelpButton.onClick.AddListener(() => { OnHelpClicked();});
    }

    private void UpdateUserIDText(){
        userID.text = GlobalVariables.UserID;
    }

    /// <summary>
    /// A stored 1 becomes 0, any other stored value becomes 1, and a missing key becomes 0.
    /// Example: on a fresh install with no key, the first click writes 0, and UpdateSFXButton then
    /// mutes all sounds.
    /// </summary>
    private void OnSFXClick()
    {
        if (PlayerPrefs.HasKey(GlobalConstants.SFX))
        {
            if(PlayerPrefs.GetInt(GlobalConstants.SFX) == 1)
            {
                PlayerPrefs.SetInt(GlobalConstants.SFX, 0);
            }
            else
            {
                PlayerPrefs.SetInt(GlobalConstants.SFX, 1);
            }
        }
        else
        {
            PlayerPrefs.SetInt(GlobalConstants.SFX, 0);
        }
        UpdateSFXButton();
    }

    /// <summary>
    /// A stored 0 means muted and shows pressedSprite. Any other value means sound on and shows
    /// disabledSprite. With no key saved nothing changes, so the sprite and audio keep their
    /// current state.
    /// </summary>
    private void UpdateSFXButton()
    {
        if (PlayerPrefs.HasKey(GlobalConstants.SFX))
        {
            if(PlayerPrefs.GetInt(GlobalConstants.SFX) == 0)
            {
                SFXButton.GetComponent<Image>().sprite = SFXButton.spriteState.pressedSprite;
                GlobalVariables.isFXMuted = true;
                GlobalVariables.audioManagerScript.MuteAllSounds(true);
            }
            else
            {
                SFXButton.GetComponent<Image>().sprite = SFXButton.spriteState.disabledSprite;
                GlobalVariables.isFXMuted = false;
                GlobalVariables.audioManagerScript.MuteAllSounds(false);
            }
        }
    }

    /// <summary>
    /// Follows the same toggle rules as OnSFXClick, applied to the music key.
    /// </summary>
    private void OnMusicClick()
    {
        if (PlayerPrefs.HasKey(GlobalConstants.MUSIC))
        {
            if(PlayerPrefs.GetInt(GlobalConstants.MUSIC) == 1)
            {
                PlayerPrefs.SetInt(GlobalConstants.MUSIC, 0);
            }
            else
            {
                PlayerPrefs.SetInt(GlobalConstants.MUSIC, 1);
            }
        }
        else
        {
            PlayerPrefs.SetInt(GlobalConstants.MUSIC, 0);
        }
        UpdateMusicButton();
    }

    /// <summary>
    /// Follows the same 0-means-muted rule as UpdateSFXButton, but calls MuteMusic instead of
    /// MuteAllSounds.
    /// </summary>
    private void UpdateMusicButton()
    {
        if (PlayerPrefs.HasKey(GlobalConstants.MUSIC))
        {
            if(PlayerPrefs.GetInt(GlobalConstants.MUSIC) == 0)
            {
                MusicButton.GetComponent<Image>().sprite = MusicButton.spriteState.pressedSprite;
                GlobalVariables.isMusicMuted = true;
                GlobalVariables.audioManagerScript.MuteMusic(true);
            }
            else
            {
                MusicButton.GetComponent<Image>().sprite = MusicButton.spriteState.disabledSprite;
                GlobalVariables.isMusicMuted = false;
                GlobalVariables.audioManagerScript.MuteMusic(false);
            }
        }
    }

    /// <summary>
    /// Only the two listed languages change the flag. Any other value leaves the sprite as set in
    /// the scene.
    /// </summary>
    private void CheckInitialLanguage()
    {
        switch (LM.selectedLanguage)
        {
            case LM.LANGUAGES.SPANISH:
                PlaceHolderFlag.sprite = SpanishFlag;
                break;
            case LM.LANGUAGES.ENGLISH:
                PlaceHolderFlag.sprite = EnglishFlag;
                break;
        }
    }

    /// <summary>
    /// Writes the opposite language's index (1 after Spanish, 0 after English) to PlayerPrefs, then
    /// reads it back and casts it. The cast depends on those stored numbers matching the enum
    /// members used in the switch.
    /// </summary>
    private void ChangeLanguage()
    {
        switch (LM.selectedLanguage) 
        {
            case LM.LANGUAGES.SPANISH:
                PlaceHolderFlag.sprite = EnglishFlag;
                PlayerPrefs.SetInt(GlobalConstants.LANGUAGE_SELECTED, 1);
                break;
            case LM.LANGUAGES.ENGLISH:
                PlaceHolderFlag.sprite = SpanishFlag;
                PlayerPrefs.SetInt(GlobalConstants.LANGUAGE_SELECTED, 0);
                break;
        }
        LM.selectedLanguage = (LM.LANGUAGES)PlayerPrefs.GetInt(GlobalConstants.LANGUAGE_SELECTED);
        RestartGameLabel.text = LM.GetText(GlobalConstants.T_OPTIONS, 30);
        // Visibility flips on every change, so switching the language twice in one session hides
        // the label again.
        RestartGameLabel.gameObject.SetActive(!RestartGameLabel.gameObject.activeInHierarchy);
    }

    /// <summary>
    /// Uses the same toggle rules as the sound keys. Turning notifications off also cancels every
    /// pending local notification. Turning them on only sets the flag and schedules nothing here.
    /// </summary>
    private void ChangeNotifications() 
    {
        if (PlayerPrefs.HasKey(GlobalConstants.NOTIFICATIONS)) {
            if(PlayerPrefs.GetInt(GlobalConstants.NOTIFICATIONS) == 1)
            {
                PlayerPrefs.SetInt(GlobalConstants.NOTIFICATIONS, 0);
                BackEndManager.areNotificationsActive = false;
                NPBinding.NotificationService.CancelAllLocalNotification();
            }
            else
            {
                PlayerPrefs.SetInt(GlobalConstants.NOTIFICATIONS, 1);
                BackEndManager.areNotificationsActive = true;
            }
        }
        else
        {
            PlayerPrefs.SetInt(GlobalConstants.NOTIFICATIONS, 0);
            BackEndManager.areNotificationsActive = false;
            NPBinding.NotificationService.CancelAllLocalNotification();
        }
        UpdateNotificationButton();
    }

    /// <summary>
    /// Shows text entry 9 when the stored value is 0 and entry 8 otherwise. As with the sound
    /// buttons, a missing key leaves the button unchanged.
    /// </summary>
    private void UpdateNotificationButton(){
        if (PlayerPrefs.HasKey(GlobalConstants.NOTIFICATIONS)) {
            if(PlayerPrefs.GetInt(GlobalConstants.NOTIFICATIONS) == 0)
            {
                NotificationsButton.GetComponent<Image>().sprite = NotificationsButton.spriteState.pressedSprite;
                NotificationsButton.transform.FindChild("Text").GetComponent<Text>().text = LM.GetText(GlobalConstants.T_OPTIONS, 9);
            }
            else
            {
                NotificationsButton.GetComponent<Image>().sprite = NotificationsButton.spriteState.disabledSprite;
                NotificationsButton.transform.FindChild("Text").GetComponent<Text>().text = LM.GetText(GlobalConstants.T_OPTIONS, 8);
            }
        }
    }

    /// <summary>
    /// This and the next three methods each pass one fixed URI to Application.OpenURL. The URI
    /// scheme decides which app the platform opens.
    /// </summary>
    private void OpenMarket(){
        Application.OpenURL("market://details?id=com.example.pirates");
    }

    private void OpenFacebook(){
        Application.OpenURL("fb://profile/000000000000000");
    }

    private void OpenTwitter(){
        Application.OpenURL("twitter://user?screen_name=ExampleStudio");
    }

    private void OpenEmail(){
        Application.OpenURL("mailto:team@studio.example");
    }

    #region Opening and closing sub-menues 
    /// <summary>
    /// Each sub-panel swaps InfoContainer for its own container and rebinds the close button.
    /// RemoveAllListeners clears only listeners added in code, so any set in the Inspector would
    /// still fire.
    /// </summary>
    private void OnCreditsClicked()
    {
        InfoContainer.SetActive(false);
        CreditsContainer.SetActive(true);
        CloseWindowButton.onClick.RemoveAllListeners();
        CloseWindowButton.onClick.AddListener(() => { HideCredits();});
    }

    private void HideCredits()
    {
        CreditsContainer.SetActive(false);
        InfoContainer.SetActive(true);
        CloseWindowButton.onClick.RemoveAllListeners();
        CloseWindowButton.onClick.AddListener(() => { Destroy(this.gameObject);});
    }

    private void OnStatisticsClicked()
    {
        // Refreshes the statistics data before the panel becomes visible.
        StatisticsManager.UpdateData();
        InfoContainer.SetActive(false);
        StatisticsContainer.SetActive(true);
        CloseWindowButton.onClick.RemoveAllListeners();
        CloseWindowButton.onClick.AddListener(() => { HideStatistics();});
    }

    private void HideStatistics()
    {
        StatisticsContainer.SetActive(false);
        InfoContainer.SetActive(true);
        CloseWindowButton.onClick.RemoveAllListeners();
        CloseWindowButton.onClick.AddListener(() => { Destroy(this.gameObject);});
    }

    private void OnHelpClicked()
    {
        // Records a design event with GameAnalytics each time help is opened.
        GameAnalytics.NewDesignEvent("Options:HelpMenu");
        InfoContainer.SetActive(false);
        HelpContainer.SetActive(true);
        CloseWindowButton.onClick.RemoveAllListeners();
        CloseWindowButton.onClick.AddListener(() => { HideHelp();});
    }

    private void HideHelp()
    {
        InfoContainer.SetActive(true);
        HelpContainer.SetActive(false);
        CloseWindowButton.onClick.RemoveAllListeners();
        CloseWindowButton.onClick.AddListener(() => { Destroy(this.gameObject);});
    }
    #endregion

    /// <summary>
    /// The null check covers the case where Start never reached the Instantiate call.
    /// </summary>
    private void OnDestroy(){
        if(cloudDataWindowGO != null)
            Destroy(cloudDataWindowGO);
    }
}
