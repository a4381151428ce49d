/*
 * General message popup. ShowPopup(true, text) sets the info text and animates the background,
 * popup and OK button in. The OK button runs ShowPopup(false), which animates them out and
 * deactivates the base object after 0.3 s. Start hides the base object, so the popup stays
 * invisible until first shown.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;

public class SocialPopup : MonoBehaviour
{
    public GameObject baseObject;

    private Image background;
    private GameObject popup;
    private Button returnButton;
    private Text infoText;

    #region Unity Functions
    void Awake()
    {
        background = baseObject.transform.FindChild("Canvas/Background").GetComponent<Image>();
        popup = baseObject.transform.FindChild("Canvas/Popup").gameObject;
        returnButton = baseObject.transform.FindChild("Canvas/OkButton").GetComponent<Button>();
        infoText = baseObject.transform.FindChild("Canvas/Popup/InfoText").GetComponent<Text>();
    }

    // Use this for initialization
    void Start()
    {
        baseObject.SetActive(false);

        returnButton.onClick.AddListener(delegate
        {
            StartCoroutine(ShowPopup(false, string.Empty));
        });
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Zero-duration tweens snap the start values before each animation, so repeated opens and
    /// closes always begin from fully shown or fully hidden.
    /// </summary>
    public IEnumerator ShowPopup(bool _flag, string _str)
    {
        if (_flag)
        {
            baseObject.SetActive(true);

            SetText(_str);

            background.DOFade(0.0f, 0.0f);
            background.DOFade(0.4f, 0.5f);
            popup.transform.DOScale(0.0f, 0.0f);
            popup.transform.DOScale(1.0f, 0.5f).SetEase(Ease.OutBack);

            returnButton.transform.DOScale(0.0f, 0.0f);
            returnButton.transform.DOScale(1.0f, 0.5f).SetEase(Ease.OutBack);

            yield return new WaitForSeconds(0.0f);
        }
        else
        {
            background.DOFade(0.4f, 0.0f);
            background.DOFade(0.0f, 0.5f);
            popup.transform.DOScale(1.0f, 0.0f);
            popup.transform.DOScale(0.0f, 0.5f).SetEase(Ease.OutCubic);

            returnButton.transform.DOScale(1.0f, 0.0f);
            returnButton.transform.DOScale(0.0f, 0.5f).SetEase(Ease.OutCubic);

            // Deactivates before the 0.5 s tweens end. The text stays set until the next
            // ShowPopup(true).
            yield return new WaitForSeconds(0.3f);

            baseObject.SetActive(false);
        }
    }

    public void SetText(string _str)
    {
        infoText.text = _str;
    }

    #endregion
}
