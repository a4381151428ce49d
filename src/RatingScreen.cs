/*
 * Sets up a rating prompt. Start calls CreateRatingScreen, which finds the three buttons and both
 * language texts by path, hides the text for the other language, logs an appearance event to
 * GameAnalytics and wires each button. Every button logs its own design event, stores a value
 * under GlobalConstants.RATING_STATE in ObscuredPrefs, then removes the screen through
 * DestroyScreen; only the rate button also opens a market URL.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using Global;
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.UI;

public class RatingScreen : MonoBehaviour
{

    private Button rateButton;
    private Button noButton;
    private Button neverButton;

    private GameObject rateText_ESP;
    private GameObject rateText_ENG;


    // Use this for initialization
    void Start()
    {

        CreateRatingScreen();

    }
    /// <summary>
    /// Piece of code that generates a rate application pop up
    /// </summary>
    public void CreateRatingScreen()
    {

        rateButton = this.gameObject.transform.FindChild("Screen/ButtonGroup/RateButton").GetComponent<Button>();
        noButton = this.gameObject.transform.FindChild("Screen/ButtonGroup/NoButton").GetComponent<Button>();
        neverButton = this.gameObject.transform.FindChild("Screen/ButtonGroup/NeverButton").GetComponent<Button>();

        //Change text based on language
        rateText_ESP = this.gameObject.transform.FindChild("Screen/esp_text").gameObject;
        rateText_ENG = this.gameObject.transform.FindChild("Screen/eng_text").gameObject;

        // If the selected language is neither Spanish nor English, both texts stay active.
        if (LM.selectedLanguage == LM.LANGUAGES.SPANISH)
        {
            rateText_ENG.SetActive(false);
        }
        else if (LM.selectedLanguage == LM.LANGUAGES.ENGLISH)
        {
            rateText_ESP.SetActive(false);
        }

        //GA Event
        GameAnalytics.NewDesignEvent("RatingScreen:ScreenAppear");

        // Rate stores 2, No stores 0 and Never stores 1. Each call to CreateRatingScreen adds
        // these listeners again, so calling it twice on the same object would log and save twice
        // per click.
        rateButton.onClick.AddListener(() =>
        {
            GameAnalytics.NewDesignEvent("RatingScreen:VoteYes");
            ObscuredPrefs.SetInt(GlobalConstants.RATING_STATE, 2);
            Application.OpenURL("market://details?id=com.example.game");
            DestroyScreen();
        });

        noButton.onClick.AddListener(() =>
        {
            GameAnalytics.NewDesignEvent("RatingScreen:VoteNo");
            ObscuredPrefs.SetInt(GlobalConstants.RATING_STATE, 0);
            DestroyScreen();
        });

        neverButton.onClick.AddListener(() =>
        {
            GameAnalytics.NewDesignEvent("RatingScreen:VoteNever");
            ObscuredPrefs.SetInt(GlobalConstants.RATING_STATE, 1);
            DestroyScreen();

        });

    }

    /// <summary>
    /// Destroys the whole popup object, then asks Unity to release assets that are no longer
    /// referenced.
    /// </summary>
    private void DestroyScreen()
    {

        Destroy(this.gameObject);
        
        Resources.UnloadUnusedAssets();

    }

}
