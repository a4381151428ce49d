/*
 * Drives a reusable popup panel whose labels come from LM text lookups keyed by integer IDs. Start
 * caches the button labels and the ChestEvent, then raises OnFinishedLoading so listeners know the
 * Set methods can run. UpdatePopUpInfo builds a generic one- or two-button layout from the
 * inspector IDs. SetChestPopup, SetGoldPopup and SetNoVideoPopup restyle the same panel in place
 * by moving the sprite and halo, swapping texts and toggling optional objects; they set label text
 * only and leave button visibility as it was.
 */
using UnityEngine;
using UnityEngine.UI;
using Global;
using DG.Tweening;

public class PopUp : MonoBehaviour {

	/// <summary>
	/// Static, so one subscriber list is shared by every PopUp instance, and a handler added here
	/// fires whenever any popup finishes Start.
	/// </summary>
	public delegate void FinishedLoading();
	public static event FinishedLoading OnFinishedLoading;

    [Header("Options")]
    public bool singleButton;

    [Header("Texts")]
    public Text infoText;
    public Text infoText2;
    public Button okLeftButton;
    public Button okMiddleButton;
    public Button cancelButton;

    [Header("IDs")]
    public int infoID;
    public int infoID2;
    public int okLeftButtonID;
    public int okMiddleButtonID;
    public int cancelButtonID;

    private Text okMiddleButtonText;
    private Text okLeftButtonText;
    private Text CancelButtonText;

    [Header("Sprites")]
    public Sprite gold_centralSprite;
    public Sprite chest_centralSprite;

    [Header("Gold & Gems")]
    public GameObject goldGO;
    public GameObject gemsGO;

    private ChestEvent chestEvent;

    // Use this for initialization
    void Start () {

        // Each button needs a child named Text with a Text component. All later label changes go
        // through these cached references, so UpdatePopUpInfo and the Set methods only work after
        // Start has run.
        okMiddleButtonText = okMiddleButton.transform.FindChild("Text").GetComponent<Text>();
        okLeftButtonText = okLeftButton.transform.FindChild("Text").GetComponent<Text>();
        CancelButtonText = cancelButton.transform.FindChild("Text").GetComponent<Text>();
        // GameObject.Find returns only an active object, so an inactive or renamed EventChest
        // makes the GetComponent call throw.
        chestEvent  = GameObject.Find("EventChest").GetComponent<ChestEvent>();

		// Raised last so handlers see every cached field already set; the null check avoids
		// invoking an event with no subscribers, which would throw.
		if (OnFinishedLoading != null)
		{
			OnFinishedLoading();
		}

    }

    //Updates texts and buttons info
    public void UpdatePopUpInfo() {

        //Update buttons
        if (singleButton)
        {
            // Single-button mode shows only the middle button, so only its label is loaded, and
            // the left and cancel labels keep whatever they held.
            okLeftButton.gameObject.SetActive(false);
            cancelButton.gameObject.SetActive(false);
            okMiddleButton.gameObject.SetActive(true);
            okMiddleButtonText.text = LM.GetText(GlobalConstants.T_POPUP, okMiddleButtonID);

        }

        else {
            okLeftButton.gameObject.SetActive(true);
            cancelButton.gameObject.SetActive(true);
            okMiddleButton.gameObject.SetActive(false);

            okLeftButtonText.text = LM.GetText(GlobalConstants.T_POPUP, okLeftButtonID);
            CancelButtonText.text = LM.GetText(GlobalConstants.T_POPUP, cancelButtonID);
        }

        //Main info text
        infoText.text = LM.GetText(GlobalConstants.T_POPUP, infoID);

        //Mostly used for chests
        infoText2.text = LM.GetText(GlobalConstants.T_POPUP, infoID2);

    }

    public void SetChestPopup(ChestEvent.CHEST_TYPE type) {

        // Hides every optional element first, so at most one of gold or gems is shown below, and
        // neither when the type matches neither branch.
        ShowInfo2Text(false);
        ShowGems(false);
        ShowGold(false);

        //Change chest sprite size
        this.transform.FindChild("Screen/CentralSprite").GetComponent<Image>().sprite = chest_centralSprite;
        // The chest layout uses a 310 by 310 sprite lowered to y -87, with the halo moved to the
        // same spot so the two stay aligned.
        this.transform.FindChild("Screen/CentralSprite").GetComponent<RectTransform>().sizeDelta = new Vector2(310, 310);
        this.transform.FindChild("Screen/CentralSprite").gameObject.transform.localPosition = new Vector3(0, -87, 0);
        this.transform.FindChild("Screen/Halo").gameObject.transform.localPosition = new Vector3(0, -87, 0);

        //Default text
        infoText.text = LM.GetText(GlobalConstants.T_POPUP, 9);

        //Reward info
        if (type == ChestEvent.CHEST_TYPE.GOLD)
        {
            goldGO.gameObject.SetActive(true);
            // Shows five times the chest event's video coin value, formatted by Utils.ParseNumber;
            // for example, a coinVideoValue of 40 gives 200 before formatting.
            goldGO.transform.FindChild("GoldText").GetComponent<Text>().text = Utils.ParseNumber(chestEvent.coinVideoValue * 5d);
        }
        else if (type == ChestEvent.CHEST_TYPE.GEMS)
        {
            gemsGO.gameObject.SetActive(true);
            gemsGO.transform.FindChild("GemText").GetComponent<Text>().text = chestEvent.rndGems.ToString();
        }

        // Only the two-button labels are set here, so the left and cancel buttons must already be
        // active for this text to be seen.
        okLeftButtonText.text = LM.GetText(GlobalConstants.T_POPUP, 13);
        CancelButtonText.text = LM.GetText(GlobalConstants.T_POPUP, 14);

    }

    //If it is the first time, enable gold info
    public void SetGoldPopup() {

        ShowInfo2Text(true);
        ShowGems(false);
        ShowGold(false);

        //Change chest sprite size
        this.transform.FindChild("Screen/CentralSprite").GetComponent<Image>().sprite = gold_centralSprite;
        // The gold layout is larger than the chest one, 421 by 421, and sits higher at y -10.
        this.transform.FindChild("Screen/CentralSprite").GetComponent<RectTransform>().sizeDelta = new Vector2(421, 421);
        this.transform.FindChild("Screen/CentralSprite").gameObject.transform.localPosition = new Vector3(0, -10, 0);
        this.transform.FindChild("Screen/Halo").gameObject.transform.localPosition = new Vector3(0, -10, 0);

        //move infotext up
        infoText.transform.localPosition = new Vector3(0, 181, 0);

        //Default text
        infoText.text = LM.GetText(GlobalConstants.T_POPUP, 11);
        infoText2.text = LM.GetText(GlobalConstants.T_POPUP, 12);

        // Resets only the x offset to 0, keeping the second text's current height and depth.
        infoText2.transform.localPosition = new Vector3(0, infoText2.transform.localPosition.y, infoText2.transform.localPosition.z);

        okLeftButtonText.text = LM.GetText(GlobalConstants.T_POPUP, 15);
        CancelButtonText.text = LM.GetText(GlobalConstants.T_POPUP, 16);


    }

    public void SetNoVideoPopup()
    {

        ShowInfo2Text(false);
        ShowGems(false);
        ShowGold(false);

        //Move central sprite out of view
        this.transform.FindChild("Screen/CentralSprite").gameObject.transform.localPosition = new Vector3(0, -10000, 0);
        this.transform.FindChild("Screen/Halo").gameObject.transform.localPosition = new Vector3(0, -10000, 0);

        //Center infotext
        infoText.transform.localPosition = new Vector3(0, 0, 0);

        //Default text
        infoText.text = LM.GetText(GlobalConstants.T_POPUP, 17);
        // This label is a literal rather than an LM lookup, so it does not follow the selected
        // language.
        okMiddleButtonText.text = "Ok";

    }

    public void ShowInfo2Text(bool flag) {
        if (flag)
        {
            infoText2.gameObject.SetActive(true);
        }
        else {
            infoText2.gameObject.SetActive(false);
        }
    }

    public void ShowGems(bool flag)
    {
        if (flag)
        {
            gemsGO.gameObject.SetActive(true);
        }
        else {
            gemsGO.gameObject.SetActive(false);
        }
    }

    public void ShowGold(bool flag) {
        if (flag)
        {
            goldGO.gameObject.SetActive(true);
        }
        else
        {
            goldGO.gameObject.SetActive(false);
        }
    }

}
