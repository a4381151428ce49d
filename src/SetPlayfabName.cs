/*
 * Asks the player for a display name when none is stored. In Start, a stored name of "-1" or empty
 * opens the popup and hooks the OK button. Otherwise the popup stays hidden and OnScreenDismissed
 * fires at once, so listeners must subscribe before Start to hear it. OK sends the lowercased
 * field text to PlayFab. Success stores that same text as the user name and animates the popup
 * closed, which raises OnScreenDismissed. Failure leaves the popup open with an error text.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using DG.Tweening;

public class SetPlayfabName : MonoBehaviour
{

    public delegate void ScreenDismissedEvent();
    public static event ScreenDismissedEvent OnScreenDismissed;

    public GameObject parentGO;
    private GameObject containerGO;

    private Image background;
    private Button acceptButton;
    private InputField nameInputField;
    private Text helpText;

    private bool nameSet;

    public bool NameSet
    {
        get { return nameSet; }
        set { nameSet = value; }
    }



    #region Unity Functions

    void Awake()
    {
        // Every part is found under parentGO, which is then hidden until Start decides whether a
        // name is needed.
        containerGO = this.parentGO.transform.FindChild("Canvas/Popup").gameObject;
        background = this.parentGO.transform.FindChild("Canvas/Background").GetComponent<Image>();
        acceptButton = this.parentGO.transform.FindChild("Canvas/OkButton").GetComponent<Button>();
        nameInputField = this.parentGO.transform.FindChild("Canvas/Popup/InputField").GetComponent<InputField>();
        helpText = parentGO.transform.FindChild("Canvas/Popup/InfoText").GetComponent<Text>();

        parentGO.SetActive(false);
    }

    void Start()
    {
        
        if (Global.GlobalVariables.UserName == "-1" || Global.GlobalVariables.UserName == string.Empty || string.IsNullOrEmpty(Global.GlobalVariables.UserName))
        {
            // Hides the loading indicator so it does not cover the name popup while the player
            // types.
            BuyConfirmation.ShowLoading(false);
            parentGO.SetActive(true);

            nameInputField.transform.FindChild("Placeholder").GetComponent<Text>().text = LM.GetText(Global.GlobalConstants.T_SOCIAL_SCREEN, 14);

            // The listener is added only on this path, so the OK button does nothing when a name
            // already exists.
            acceptButton.onClick.AddListener(delegate
            {
                UpdateUserName();
            });
        }
        else
        {
            parentGO.SetActive(false);

            if (OnScreenDismissed != null)
                OnScreenDismissed();
        }

    }

    #endregion

    #region Private methods

    private void CheckUserData(string message, PlayFabAPIMethods method)
    {

    }



    #endregion

    #region Public methods

    /// <summary>
    /// Shows or hides the popup with tweens. The zero-duration calls snap to the start values
    /// first, so each animation begins from a known state whatever an earlier one left behind.
    /// </summary>
    public IEnumerator ShowPopup(bool _flag)
    {
        if (_flag)
        {
            this.parentGO.SetActive(true);

            background.DOFade(0.0f, 0.0f);
            background.DOFade(0.4f, 0.5f);
            containerGO.transform.DOScale(0.0f, 0.0f);
            containerGO.transform.DOScale(1.0f, 0.5f).SetEase(Ease.OutBack);

            acceptButton.transform.DOScale(0.0f, 0.0f);
            acceptButton.transform.DOScale(1.0f, 0.5f).SetEase(Ease.OutBack);

            yield return new WaitForSeconds(0.0f);
        }
        else
        {
            background.DOFade(0.4f, 0.0f);
            background.DOFade(0.0f, 0.5f);
            containerGO.transform.DOScale(1.0f, 0.0f);
            containerGO.transform.DOScale(0.0f, 0.5f).SetEase(Ease.OutCubic);

            acceptButton.transform.DOScale(1.0f, 0.0f);
            acceptButton.transform.DOScale(0.0f, 0.5f).SetEase(Ease.OutCubic);

            // Waits 0.3 s of the 0.5 s tweens, then hides the object and raises OnScreenDismissed.
            yield return new WaitForSeconds(0.3f);

            this.parentGO.SetActive(false);

            if (OnScreenDismissed != null)
                OnScreenDismissed();
        }
    }

    private void UpdateUserName()
    {
        PlayFab.PlayFabClientAPI.UpdateUserTitleDisplayName(new PlayFab.ClientModels.UpdateUserTitleDisplayNameRequest
        {
            DisplayName = nameInputField.text.ToLower()
        }, OnNameUpdateSuccess, OnNameUpdateFail, null);
    }

    private void OnNameUpdateSuccess(PlayFab.ClientModels.UpdateUserTitleDisplayNameResult result)
    {
        // Lowercased the same way as in the request, so the stored name matches what PlayFab
        // received.
        Global.GlobalVariables.UserName = nameInputField.text.ToLower();
        StartCoroutine(ShowPopup(false));
    }

    private void OnNameUpdateFail(PlayFab.PlayFabError error)
    {
        // Two specific HTTP codes map to text entries 12 and 13, scrambled in over one second, and
        // any other error shows PlayFab's own message as is. The popup stays open so the player
        // can try again.
        if (error.HttpCode == 1009)
            helpText.DOText(LM.GetText(Global.GlobalConstants.T_SOCIAL_SCREEN, 12), 1.0f, true, ScrambleMode.All, null);
        else if (error.HttpCode == 1000)
            helpText.DOText(LM.GetText(Global.GlobalConstants.T_SOCIAL_SCREEN, 13), 1.0f, true, ScrambleMode.All, null);
        else
            helpText.text = error.ErrorMessage;
    }

    #endregion

    private void OnDestroy()
    {
        LoginController.OnPlayfabCallbackSuccess -= CheckUserData;
    }

}
