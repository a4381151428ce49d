/*
 * Runs the share-your-ID screen of the social view. One coroutine, ShowShareScreen, opens or
 * closes the screen based on a flag. The share button, a click on the dimmed background and each
 * share option all call it, so picking an option also closes the screen. Each share option
 * rebuilds the message from a text entry and the current user ID. If Twitter, Facebook or WhatsApp
 * is available, it opens that native composer and logs an analytics event. The copy button puts
 * the bare ID on the clipboard.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;
using System.Collections.Generic;
using DG.Tweening;

public class ShareID : MonoBehaviour
{
    private Button shareButton;

    private Button twitterShareBtn, facebookShareBtn, whatsappShareBtn, clipboardBtn;
    private GameObject shareScreenGO, shareContainerGO;
    private Image backgroundImage;
    private bool isSharingScreenShowing;

    /// <summary>
    /// Wraps Unity's system copy buffer; CopyToClipboard below writes through UniPasteBoard
    /// instead.
    /// </summary>
    public static string Clipboard
    {
        get { return GUIUtility.systemCopyBuffer; }
        set { GUIUtility.systemCopyBuffer = value; }
    }

    private string sharingMessage;

    #region Unity Functions

    void Awake()
    {
        // All lookups are relative to this object, so the hierarchy under Container must keep
        // these paths.
        shareScreenGO = base.gameObject.transform.FindChild("Container/ShareScreen").gameObject;
        shareContainerGO = shareScreenGO.transform.FindChild("ShareContainer").gameObject;
        backgroundImage = shareScreenGO.transform.FindChild("Background").GetComponent<Image>();

        shareButton = base.gameObject.transform.FindChild("Container/ManageFriends/ShareIdButton").GetComponent<Button>();
        twitterShareBtn = shareScreenGO.transform.FindChild("ShareContainer/TwitterButton").GetComponent<Button>();
        facebookShareBtn = shareScreenGO.transform.FindChild("ShareContainer/FacebookButton").GetComponent<Button>();
        whatsappShareBtn = shareScreenGO.transform.FindChild("ShareContainer/WhatsappButton").GetComponent<Button>();
        clipboardBtn = shareScreenGO.transform.FindChild("ShareContainer/ClipboardButton").GetComponent<Button>();
    }

    // Use this for initialization
    void Start()
    {
        // Starts hidden with the flag false, so the first toggle opens the screen.
        shareScreenGO.SetActive(false);
        isSharingScreenShowing = false;

        shareButton.onClick.AddListener(delegate
        {
            StartCoroutine(ShowShareScreen());

        });

        backgroundImage.gameObject.GetComponent<Button>().onClick.AddListener(delegate
        {
            StartCoroutine(ShowShareScreen());
        });

        twitterShareBtn.onClick.AddListener(delegate
        {
            OnClickTwitter();
        });

        facebookShareBtn.onClick.AddListener(delegate
        {
            OnClickFacebook();
        });

        whatsappShareBtn.onClick.AddListener(delegate
        {
            OnClickWhatsapp();
        });

        clipboardBtn.onClick.AddListener(delegate
        {
            CopyToClipboard();
        });
    }

    #endregion

    #region Public Methods

    private IEnumerator ShowShareScreen()
    {
        if (!isSharingScreenShowing)
        {
            // Kills tweens still running from a close, so reopening during the fade-out is not
            // overridden by the old animation.
            backgroundImage.DOKill();
            shareContainerGO.transform.DOKill();
            shareScreenGO.SetActive(true);

            backgroundImage.DOFade(0, 0);
            backgroundImage.DOFade(0.4f, 1.0f);

            shareContainerGO.transform.DOScale(0, 0);
            shareContainerGO.transform.DOScale(1.0f, 0.2f).SetEase(Ease.OutBack);

            isSharingScreenShowing = true;
        }
        else
        {
            backgroundImage.DOFade(0.4f, 0);
            backgroundImage.DOFade(0.0f, 0.5f);

            shareContainerGO.transform.DOScale(1, 0);
            shareContainerGO.transform.DOScale(0.0f, 0.5f).SetEase(Ease.OutCubic);

            // Cleared before the wait. If the screen is reopened during the 0.5 s close, the flag
            // is true again and the check below keeps the screen active.
            isSharingScreenShowing = false;

            yield return new WaitForSeconds(0.5f);

            if (!isSharingScreenShowing)
                shareScreenGO.SetActive(false);
        }
    }

    #endregion

    #region Private Methods

    private void SetSharingMessage()
    {
        // Rebuilt on each click so the message carries the current user ID.
        sharingMessage = LM.GetText(Global.GlobalConstants.T_SOCIAL_SCREEN, 18) + Global.GlobalVariables.UserID;
    }

    private void OnClickTwitter()
    {
        SetSharingMessage();

        // When the service is unavailable nothing is shared and no event is logged, but the screen
        // still closes below.
        if (NPBinding.Sharing.IsTwitterShareServiceAvailable())
        {
            TwitterShareComposer _twitter = new TwitterShareComposer();
            _twitter.Text = sharingMessage;

            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Events:ShareID:TwitterShare");

            NPBinding.Sharing.ShowView(_twitter, FinishedSharing);
        }

        StartCoroutine(ShowShareScreen());
    }

    private void OnClickFacebook()
    {
        SetSharingMessage();

        if (NPBinding.Sharing.IsFBShareServiceAvailable())
        {
            FBShareComposer _facebook = new FBShareComposer();
            _facebook.Text = sharingMessage;

            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Events:ShareID:FacebookShare");

            NPBinding.Sharing.ShowView(_facebook, FinishedSharing);
        }

        StartCoroutine(ShowShareScreen());
    }

    private void OnClickWhatsapp()
    {
        SetSharingMessage();

        if (NPBinding.Sharing.IsWhatsAppServiceAvailable())
        {
            WhatsAppShareComposer _whatsApp = new WhatsAppShareComposer();
            _whatsApp.Text = sharingMessage;

            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Events:ShareID:WhatsAppShare");

            NPBinding.Sharing.ShowView(_whatsApp, FinishedSharing);
        }

        StartCoroutine(ShowShareScreen());
    }

    private void CopyToClipboard()
    {
        UniPasteBoard.SetClipBoardString(Global.GlobalVariables.UserID);
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Events:ShareID:CopiedToClipboard");
        StartCoroutine(ShowShareScreen());
    }

    private void FinishedSharing(eShareResult _result)
    {

    }

    #endregion

}
