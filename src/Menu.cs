/*
 * Drives a four-tab bottom menu. ClickButton opens one tab at a time: it tweens the chosen panel
 * up to local y 972, snaps the other panels back to y 300, moves the damage layer aside and
 * highlights only the pressed button. Clicking the open tab again, or sending 99, closes
 * everything and restores the damage layer. The active_tab string is the only record of which tab
 * is open, and both ClickButton and CloseMenu rewrite it. Start must run before any click, because
 * it fills the buttons array and looks up the damage layer and flag selector that every branch
 * uses.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

/// <summary>
/// Start adds this object to DataManager.ReseteableObjects, and Reset clears the "new" badges.
/// </summary>
public class Menu : MonoBehaviour, IReseteable {
	public GameObject deckCanvas;
	public GameObject crewCanvas;
	public GameObject artifactsCanvas;
	private GameObject damageLayer;
	/// <summary>
	/// Holds "none" when closed, or "one" to "four" for buttons 0 to 3. ClickButton compares
	/// against it to choose between opening a tab and closing the menu.
	/// </summary>
	private string active_tab = "none";
	private BuyGroupSelector buyGroupSelector;
	/// <summary>
	/// While false, ClickButton ignores every click. Only SetMenuTouchable changes it.
	/// </summary>
	private bool menuTouchable = true;
	/// <summary>
	/// Start fills these four slots from the children "ButtonCanvas/button0" to "button3". Index i
	/// must line up with normalImages[i] and highlightImages[i], so both sprite arrays need at
	/// least four entries.
	/// </summary>
	private Button[] buttons = new Button[4];

	[Header("NEW Menu Buttons")]
	public GameObject newCaptainButton;
	public GameObject newCrewButton;
	public GameObject newArtifactsButton;
	[Header("NEW Menu Buttons")]
	public Sprite[] normalImages = new Sprite[4];
	public Sprite[] highlightImages = new Sprite[4];

	void Start(){
		// FindChild returns null when the path is missing, and the GetComponent call on it then
		// throws, so the child hierarchy names here and below must match the scene.
		buyGroupSelector = gameObject.transform.FindChild("Layers/Flags_BuyGroup").GetComponent<BuyGroupSelector>();
        for (int i = 0; i < buttons.Length; i++) {
            buttons[i] = transform.FindChild("ButtonCanvas/button" + i).GetComponent<Button>();
            buttons[i].gameObject.GetComponent<Image>().sprite = normalImages[i];
        }

		// Only the artifacts badge is forced off at start. The captain and crew badges keep
		// whatever state the scene gives them.
		newArtifactsButton.SetActive (false);
		// Found by tag instead of by path. Its x position is the visibility switch: 0 while the
		// menu is closed, -1000 while any tab is open.
		damageLayer = GameObject.FindGameObjectWithTag ("damageLayer").gameObject;
        DataManager.ReseteableObjects.Add(this);
	}

	/// <summary>
	/// The values 0 to 3 open the matching tab. Repeating the open tab's number, or passing 99,
	/// falls through to the close branch. Example: with active_tab "two", ClickButton(1) fails the
	/// crew test and matches the close test, so active_tab becomes "none" and the damage layer
	/// returns to x 0.
	/// </summary>
	public void ClickButton(int numButton){

		if (menuTouchable) {
			buyGroupSelector.ResetFlagPositions ();
			// This runs on every accepted click before branching, and only the artifacts branch
			// turns the canvas back on. As a result, the artifacts canvas is inactive whenever
			// another tab is open or the menu is closed.
			artifactsCanvas.SetActive (false);

			//Deck button
			if (numButton == 0 && active_tab != "one") {
				if(newCaptainButton.activeSelf)
					newCaptainButton.SetActive(false);
				
				active_tab = "one";
				// Only the panel being opened is animated: 0.2 s to y 972 with an OutBack
				// overshoot. The other panels jump to y 300 at once, so no two panels are ever
				// raised together.
				deckCanvas.transform.DOLocalMoveY (972f, 0.2f).SetEase (Ease.OutBack);
				crewCanvas.transform.localPosition = new Vector3 (crewCanvas.transform.localPosition.x, 300f, crewCanvas.transform.localPosition.z);
				artifactsCanvas.transform.localPosition = new Vector3 (artifactsCanvas.transform.localPosition.x, 300f, artifactsCanvas.transform.localPosition.z);
				damageLayer.transform.localPosition = new Vector3 (-1000, damageLayer.transform.localPosition.y, damageLayer.transform.localPosition.z);
                buttons[0].gameObject.GetComponent<Image>().sprite = highlightImages[0];
                buttons[1].gameObject.GetComponent<Image>().sprite = normalImages[1];
                buttons[2].gameObject.GetComponent<Image>().sprite = normalImages[2];
                buttons[3].gameObject.GetComponent<Image>().sprite = normalImages[3];

            }
			//Crew button
			else if (numButton == 1 && active_tab != "two") {

				if(newCrewButton.activeSelf)
					newCrewButton.SetActive(false);

				active_tab = "two";
				crewCanvas.transform.DOLocalMoveY (972f, 0.2f).SetEase (Ease.OutBack);
				deckCanvas.transform.localPosition = new Vector3 (deckCanvas.transform.localPosition.x, 300f, deckCanvas.transform.localPosition.z);
				artifactsCanvas.transform.localPosition = new Vector3 (artifactsCanvas.transform.localPosition.x, 300f, artifactsCanvas.transform.localPosition.z);
				damageLayer.transform.localPosition = new Vector3 (-1000, damageLayer.transform.localPosition.y, damageLayer.transform.localPosition.z);
                buttons[0].gameObject.GetComponent<Image>().sprite = normalImages[0];
                buttons[1].gameObject.GetComponent<Image>().sprite = highlightImages[1];
                buttons[2].gameObject.GetComponent<Image>().sprite = normalImages[2];
                buttons[3].gameObject.GetComponent<Image>().sprite = normalImages[3];

            }
			//Artifacts button
			else if (numButton == 2 && active_tab != "three") {
				if(newArtifactsButton.activeSelf)
					newArtifactsButton.SetActive(false);
				
				artifactsCanvas.SetActive (true);

				active_tab = "three";
				artifactsCanvas.transform.DOLocalMoveY (972f, 0.2f).SetEase (Ease.OutBack);
				crewCanvas.transform.localPosition = new Vector3 (crewCanvas.transform.localPosition.x, 300f, crewCanvas.transform.localPosition.z);
				deckCanvas.transform.localPosition = new Vector3 (deckCanvas.transform.localPosition.x, 300f, deckCanvas.transform.localPosition.z);
				damageLayer.transform.localPosition = new Vector3 (-1000, damageLayer.transform.localPosition.y, damageLayer.transform.localPosition.z);
                buttons[0].gameObject.GetComponent<Image>().sprite = normalImages[0];
                buttons[1].gameObject.GetComponent<Image>().sprite = normalImages[1];
                buttons[3].gameObject.GetComponent<Image>().sprite = normalImages[3];
                buttons[2].gameObject.GetComponent<Image>().sprite = highlightImages[2];

            }
			//Shop button
			else if (numButton == 3 && active_tab != "four") {
				active_tab = "four";
				crewCanvas.transform.localPosition = new Vector3 (crewCanvas.transform.localPosition.x, 300f, crewCanvas.transform.localPosition.z);
				artifactsCanvas.transform.localPosition = new Vector3 (artifactsCanvas.transform.localPosition.x, 300f, artifactsCanvas.transform.localPosition.z);
				deckCanvas.transform.localPosition = new Vector3 (deckCanvas.transform.localPosition.x, 300f, deckCanvas.transform.localPosition.z);
				damageLayer.transform.localPosition = new Vector3 (-1000, damageLayer.transform.localPosition.y, damageLayer.transform.localPosition.z);
                buttons[0].gameObject.GetComponent<Image>().sprite = normalImages[0];
                buttons[1].gameObject.GetComponent<Image>().sprite = normalImages[1];
                buttons[2].gameObject.GetComponent<Image>().sprite = normalImages[2];
                buttons[3].gameObject.GetComponent<Image>().sprite = highlightImages[3];
            }
			//Close
			else if (numButton == 99 || (numButton == 0 && active_tab == "one") || (numButton == 1 && active_tab == "two")
                                        || (numButton == 2 && active_tab == "three") || (numButton == 30 && active_tab == "four")) {

				active_tab = "none";
				deckCanvas.transform.localPosition = new Vector3 (deckCanvas.transform.localPosition.x, 300f, deckCanvas.transform.localPosition.z);
				crewCanvas.transform.localPosition = new Vector3 (crewCanvas.transform.localPosition.x, 300f, crewCanvas.transform.localPosition.z);
				artifactsCanvas.transform.localPosition = new Vector3 (artifactsCanvas.transform.localPosition.x, 300f, artifactsCanvas.transform.localPosition.z);
				damageLayer.transform.localPosition = new Vector3 (0, damageLayer.transform.localPosition.y, damageLayer.transform.localPosition.z);
                buttons[0].gameObject.GetComponent<Image>().sprite = normalImages[0];
                buttons[1].gameObject.GetComponent<Image>().sprite = normalImages[1];
                buttons[2].gameObject.GetComponent<Image>().sprite = normalImages[2];
                buttons[3].gameObject.GetComponent<Image>().sprite = normalImages[3];
            }

		}
		
	}

	/// <summary>
	/// Sets both the flag that ClickButton checks and each button's interactable state, so the
	/// buttons also look disabled while locked.
	/// </summary>
	public void SetMenuTouchable(bool flag){
		menuTouchable = flag;
		if (flag) {
            for (int i = 0; i < buttons.Length; i++) {
                buttons[i].interactable = true;
            }
		} else {
            for (int i = 0; i < buttons.Length; i++) {
                buttons[i].interactable = false;
            }
        }
	}

    /// <summary>
    /// Same layout as the close branch of ClickButton, but it ignores menuTouchable. It also does
    /// not reset the flag selector or deactivate the artifacts canvas.
    /// </summary>
    public void CloseMenu(){
        active_tab = "none";
        deckCanvas.transform.localPosition = new Vector3(deckCanvas.transform.localPosition.x, 300f, deckCanvas.transform.localPosition.z);
        crewCanvas.transform.localPosition = new Vector3(crewCanvas.transform.localPosition.x, 300f, crewCanvas.transform.localPosition.z);
        artifactsCanvas.transform.localPosition = new Vector3(artifactsCanvas.transform.localPosition.x, 300f, artifactsCanvas.transform.localPosition.z);
        damageLayer.transform.localPosition = new Vector3(0, damageLayer.transform.localPosition.y, damageLayer.transform.localPosition.z);
        for (int i = 0; i < buttons.Length; i++) {
            buttons[i].gameObject.GetComponent<Image>().sprite = normalImages[i];
        }
    }

    /// <summary>
    /// Hides all three "new" badges, whatever their current state.
    /// </summary>
    public void Reset()
    {
        newCaptainButton.SetActive(false);
        newCrewButton.SetActive(false);
        newArtifactsButton.SetActive(false);
    }
}
