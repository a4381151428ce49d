/*
 * Drives a pop-up where the player decides what to do with a newly received treasure: discard it,
 * swap it for an inventory treasure picked with the left and right arrows, or buy a new slot and
 * add it. Each choice locks buttons, calls TreasuresManager or InventoryManager, and plays a
 * DOTween animation that ends in FadeOutEverything. That slide-out sets SetVisible to false, so
 * MakeInvisible restores saved positions, may count the treasure and open the rating screen, and
 * raises OnDestroyEvent. Start must run first: it copies the new-treasure widgets into static
 * fields, which SetupNewTreasure and the animations use, and it wires the visibility events.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Global;
using CodeStage.AntiCheat.ObscuredTypes;

public class TreasureSubstitution : MonoBehaviour 
{
	public GameObject mainContainer;

	[Header ("Buttons")]
	public Button buySlotButton;
	public Button discardButton;
	public Button substituteButton;
	public Button moveLeftButton; 
	public Button moveRightButton;

	[Header ("Buy Slot")]
	public Text buySlotPriceText;
	public GameObject buySlotImage;

	[Header ("New Treasure")]
	public GameObject newTreasure;
	public GameObject newTreasureFrame;
	public GameObject newTreasureImage;
	public Text newTreasureName;
	public Text newTreasureType;
	public Text newTreasureEffects;
	public SkeletonAnimation newTreasureFX;

	[Header ("Inventory Treasure")]
	public GameObject inventoryTreasureFrame;
	public Text inventoryTreasureName;
	public Text inventoryTreasureType;
	public Text inventoryTreasureEffects;
	public SkeletonAnimation inventoryTreasureFX;
	Vector3 inside;
	Vector3 outside;
	int currentTreasureID;
	bool shouldBuyButtonBeInteractable;

	/// <summary>
	/// Static copies of the inspector references, filled in Start, so every instance shares the
	/// last-started panel's widgets.
	/// </summary>
	public static GameObject newTreasureGO;
	static GameObject newTreasureFrameGO;
	static GameObject newTreasureImageGO;
	static Text newTreasureNameGO;
	static Text newTreasureTypeGO;
	static Text newTreasureEffectsGO;
	/// <summary>
	/// Local positions captured in MakeVisible, restored by OnSlotFailed and MakeInvisible after
	/// tweens have moved the widgets.
	/// </summary>
	static Vector3 newTreasureGOOriginalPos;
	static Vector3 newTreasureFrameOriginalPos;
	static Vector3 newTreasureImageOriginalPos;
	static Vector3 inventoryTreasureImageOriginalPos;
	static SkeletonAnimation newTreasureFXGO;

	WaitForSeconds subsEffectWait_1 = new WaitForSeconds (0.5f);
	WaitForSeconds subsEffectWait_2 = new WaitForSeconds (1f);


	/// <summary>
	/// Shared by every instance behind SetVisible; it only records the last value set.
	/// </summary>
	static bool isVisible = false;

	public delegate void FinishLoadingEvent ();
	/// <summary>
	/// Raised once at the end of Start, so only handlers attached before Start runs receive it.
	/// </summary>
	public event FinishLoadingEvent OnFinishLoadingEvent;

	public delegate void OnMakeVisibleEvent ();
	public event OnMakeVisibleEvent OnMakeVisible;

	public delegate void OnMakeInvisibleEvent ();
	public event OnMakeInvisibleEvent OnMakeInvisible;

	public delegate void DestroyEvent ();
	/// <summary>
	/// Raised at the end of MakeInvisible, after the panel has been reset and hidden.
	/// </summary>
	public static event DestroyEvent OnDestroyEvent;

	void Start ()
	{
		inside = new Vector3 (-2.55f, 94f, -2.55f);
		// Horizontal position past the right screen edge by one and a half panel widths. For
		// example, a screen width of 1080 and a panel width of 600 give x = 1080 + 900 = 1980.
		outside = new Vector3 (Screen.width + (gameObject.GetComponent<RectTransform> ().rect.width * 1.5f), 94f, 0);

		newTreasureGO = newTreasure;
		newTreasureFrameGO = newTreasureFrame;
		newTreasureImageGO = newTreasureImage;
		newTreasureNameGO = newTreasureName;
		newTreasureTypeGO = newTreasureType;
		newTreasureEffectsGO = newTreasureEffects;
		newTreasureFXGO = newTreasureFX;

		newTreasureGO.SetActive (false);

		OnMakeVisible += MakeVisible;
		OnMakeInvisible += MakeInvisible;


		// Stays disabled until the catalog is available, because the slot price label depends on
		// it.
		buySlotButton.interactable = false;

		discardButton.onClick.AddListener (() => DiscardTreasure ());
		moveLeftButton.onClick.AddListener (() => MoveInventoryLeft ());
		moveRightButton.onClick.AddListener (() => MoveInventoryRight ());
		substituteButton.onClick.AddListener (() => SubstituteTreasure()); 

		// If the catalog is already built, set up the buy button immediately; otherwise wait for
		// the store's construction event.
		if (StoreController.isCatalogLoaded)
			OnCatalogLoaded ();
		else 
		{
			StoreController.OnCatalogConstructed += OnCatalogLoaded;
		}

		if (OnFinishLoadingEvent != null) 
		{
			OnFinishLoadingEvent ();
		}

	}

	void OnCatalogLoaded () //Substitution is load after catalog constructed
	{
		// Detaches itself so it runs once per subscription.
		StoreController.OnCatalogConstructed -= OnCatalogLoaded;
		// Removing before adding keeps a single failure handler even if this runs more than once.
		StoreController.OnFailedVirtualPurchase -= OnSlotFailed;
		StoreController.OnFailedVirtualPurchase += OnSlotFailed;

		// Shows the price of the slot item named by GetSlotIDName(0), in the currency
		// StoreController.VC.
		buySlotPriceText.text = StoreController.slotItems[InventoryManager.GetSlotIDName (0)].VirtualCurrencyPrices[StoreController.VC].ToString ();
		buySlotButton.onClick.AddListener (() => BuySlotSafeCall ());
		buySlotButton.interactable = true;
		// Remembered so MakeVisible can restore the buy button's state each time the panel opens.
		shouldBuyButtonBeInteractable = true;
	}


	void DiscardTreasure ()
	{
		discardButton.interactable = false;
		substituteButton.interactable = false;
		buySlotButton.interactable = false;

		// The treasure leaves the queue at once; the shake, shrink and fade only play afterwards.
		TreasuresManager.RemoveTreasureFromQueue ();

		newTreasureFrameGO.transform.DOShakeScale (0.6f, 0.5f, 10, 90).OnComplete (DiscardEffect);
	}

	void DiscardEffect ()
	{
		Sequence s = DOTween.Sequence ();

		// Frame, container and image shrink to zero together over 0.5 s, then the panel slides
		// away.
		s.Append (newTreasureFrameGO.transform.DOScale(new Vector3(0,0,0), 0.5f)).Join (newTreasureGO.transform.DOScale (new Vector3(0,0,0), 0.5f)).Join(newTreasureImageGO.transform.DOScale(new Vector3(0,0,0), 0.5f)).AppendCallback (() => FadeOutEverything());
	}

	void SubstituteTreasure ()
	{
		discardButton.interactable = false;
		buySlotButton.interactable = false;
		substituteButton.interactable = false;
		moveLeftButton.interactable = false;
		moveRightButton.interactable = false;

		// Replaces the inventory treasure at the index currently shown by the arrows.
		GlobalVariables.treasureCanvasGO.GetComponent<TreasuresManager>().SubstituteTreasureInInventory (currentTreasureID);

		SubstituteEffect ();
	}

	void SubstituteEffect ()
	{
		Sequence s = DOTween.Sequence ();

		// Three 0.5 s phases, 1.5 s in all: grow (image to 0.4), fly to the inventory frame's x
		// and y with z set to 0, then shrink back to 1 (image to 0.35) before the panel fades out.
		s.Append(newTreasureGO.transform.DOScale(1.3f, 0.5f)).Join(newTreasureFrameGO.transform.DOScale (1.3f, 0.5f)).Join(newTreasureImageGO.transform.DOScale(0.4f, 0.5f)).Append(newTreasureGO.transform.DOMove(new Vector3(inventoryTreasureFrame.transform.position.x, inventoryTreasureFrame.transform.position.y), 0.5f)).Join(newTreasureFrameGO.transform.DOMove(new Vector3(inventoryTreasureFrame.transform.position.x, inventoryTreasureFrame.transform.position.y), 0.5f)).Join(newTreasureImageGO.transform.DOMove(new Vector3(inventoryTreasureFrame.transform.position.x, inventoryTreasureFrame.transform.position.y), 0.5f)).Append(newTreasureGO.transform.DOScale(new Vector3(1,1,1), 0.5f)).Join(newTreasureFrameGO.transform.DOScale (new Vector3(1,1,1), 0.5f)).Join(newTreasureImageGO.transform.DOScale(new Vector3(0.35f,0.35f,0.35f), 0.5f)).AppendCallback (() => FadeOutEverything());
	}

	void MoveInventoryLeft ()
	{
		currentTreasureID--;

		// Wraps to the last index. For example, with 4 treasures, 0 becomes -1 and then 3.
		if (currentTreasureID < 0)
			currentTreasureID = InventoryManager.allTreasures.Count - 1;

		ShowInventoryTreasure (currentTreasureID);
	}

	void MoveInventoryRight ()
	{
		currentTreasureID++;

		// Wraps to the first index. For example, with 4 treasures, 3 becomes 4, which exceeds 3,
		// so it becomes 0.
		if (currentTreasureID > InventoryManager.allTreasures.Count - 1)
			currentTreasureID = 0;

		ShowInventoryTreasure (currentTreasureID);
	}

	void ShowInventoryTreasure (int id)
	{
		inventoryTreasureFrame.GetComponent<Image> ().sprite = InventoryManager.allTreasures [id].frameImage;
		// The treasure picture is the first child of the frame's second child, the same transform
		// FadeOutEverything and MakeVisible use.
		inventoryTreasureFrame.transform.GetChild (1).transform.GetChild (0).GetComponent<Image> ().sprite = InventoryManager.allTreasures [id].treasureImage;

		// Name and type are wrapped in rich-text color tags taken from the treasure's color value.
		inventoryTreasureName.text = "<color=" + InventoryManager.allTreasures [id].color + ">" + InventoryManager.allTreasures [id].name + "</color>";
		inventoryTreasureType.text = "<color="+InventoryManager.allTreasures[id].color+">" + InventoryManager.allTreasures [id].treasureType + "</color>";

		// The effect animation is chosen by comparing the displayed type text with the localized
		// class names at indices 0, 1 and 2. Index 0 and any unmatched type get no effect, 1 plays
		// the magic animation and 2 plays the rare one.
		if (InventoryManager.allTreasures [id].treasureType == LM.GetText (GlobalConstants.T_OBJECTCLASSES, 0))
		{
			inventoryTreasureFX.gameObject.SetActive (false);
		}
		else if (InventoryManager.allTreasures [id].treasureType == LM.GetText (GlobalConstants.T_OBJECTCLASSES, 1))
		{
			inventoryTreasureFX.gameObject.SetActive (true);
			inventoryTreasureFX.AnimationName = "fx_t_magic";
		}
		else if (InventoryManager.allTreasures [id].treasureType == LM.GetText (GlobalConstants.T_OBJECTCLASSES, 2))
		{
			inventoryTreasureFX.gameObject.SetActive (true);
			inventoryTreasureFX.AnimationName = "fx_t_rare";
		}
		else
			inventoryTreasureFX.gameObject.SetActive (false);


		string plus_or_minus = string.Empty;

		string effectString = string.Empty;

		for (int i = 0; i < InventoryManager.allTreasures [id].numEffects; i++) {             
			plus_or_minus = string.Empty;

			// Only a plus sign is added, for zero or positive amounts; negative amounts already
			// print their own minus.
			if (InventoryManager.allTreasures [id].effectQuantity [i] >= 0)
				plus_or_minus = "+";  

			// Builds one line per effect. For example, a quantity of 5 with symbol % gives
			// "<b>+5%</b> " followed by the description and a newline.
			effectString += "<b>" + plus_or_minus + InventoryManager.allTreasures [id].effectQuantity [i] + InventoryManager.allTreasures [id].expressionSymbol + "</b> "
			+ InventoryManager.allTreasures [id].effectDescription [i]  + "\n";
		}

		inventoryTreasureEffects.text = effectString;
	}

	void BuySlotSafeCall ()
	{
		discardButton.interactable = false;
		buySlotButton.interactable = false;
		substituteButton.interactable = false;
		moveLeftButton.interactable = false;
		moveRightButton.interactable = false;

		// The fly-to-slot animation starts before the purchase result arrives; success or failure
		// decides how it finishes.
		BuySlotEffect ();

		// Marks the purchase as started here so OnSlotSuccesfullyBought ignores slot purchases
		// made from other screens.
		InventoryManager.isSlotBoughtFromSubstitutionScreen = true;
		// Remove-then-add keeps exactly one handler on each event across repeated purchases.
		InventoryManager.OnSlotBought -= OnSlotSuccesfullyBought;
		InventoryManager.OnSlotBought += OnSlotSuccesfullyBought;
		InventoryManager.OnBuySlotFailed -= OnSlotFailed;
		InventoryManager.OnBuySlotFailed += OnSlotFailed;

		InventoryManager.OnBuySlot ();

	}

	void BuySlotEffect ()
	{
		Sequence s = DOTween.Sequence ();

		// Grows the new treasure to 1.2 and moves it onto the buy-slot image, with no fade at the
		// end; the purchase result handlers finish the animation.
		s.Append(newTreasureGO.transform.DOScale(1.2f, 0.5f)).Join(newTreasureFrameGO.transform.DOScale (1.2f, 0.5f)).Join(newTreasureImageGO.transform.DOScale(0.4f, 0.5f)).Append(newTreasureGO.transform.DOMove(new Vector3(buySlotImage.transform.position.x, buySlotImage.transform.position.y), 0.5f)).Join(newTreasureFrameGO.transform.DOMove(new Vector3(buySlotImage.transform.position.x, buySlotImage.transform.position.y), 0.5f)).Join(newTreasureImageGO.transform.DOMove(new Vector3(buySlotImage.transform.position.x, buySlotImage.transform.position.y), 0.5f));
	}

	void OnSlotSuccesfullyBought () 
	{
		// Acts only while the flag set by BuySlotSafeCall is still raised.
		if (InventoryManager.isSlotBoughtFromSubstitutionScreen) {
			InventoryManager.OnSlotBought -= OnSlotSuccesfullyBought;
			InventoryManager.OnBuySlotFailed -= OnSlotFailed;
			InventoryManager.isSlotBoughtFromSubstitutionScreen = false;
			GlobalVariables.treasureCanvasGO.GetComponent<TreasuresManager>().AddTreasureToInventory ();
			// Re-reads the slot price so the label is current after the purchase.
			buySlotPriceText.text = StoreController.slotItems[InventoryManager.GetSlotIDName (0)].VirtualCurrencyPrices[StoreController.VC].ToString ();

			Sequence s = DOTween.Sequence ();

			// Shrinks back to the normal scale, with the image at 0.35, and then slides the panel
			// out.
			s.Append(newTreasureGO.transform.DOScale(1f, 0.5f)).Join(newTreasureFrameGO.transform.DOScale (1f, 0.5f)).Join(newTreasureImageGO.transform.DOScale(0.35f, 0.5f)).AppendCallback (() => FadeOutEverything());
		}
	}

	/// <summary>
	/// Handles failures reported by both StoreController.OnFailedVirtualPurchase and
	/// InventoryManager.OnBuySlotFailed.
	/// </summary>
	void OnSlotFailed ()
	{
		//Remove callbacks and revert to original state.
		InventoryManager.OnBuySlotFailed -= OnSlotFailed;

		buySlotButton.interactable = true;
		discardButton.interactable = true;
		substituteButton.interactable = true;
		moveLeftButton.interactable = true;
		moveRightButton.interactable = true;

		InventoryManager.isSlotBoughtFromSubstitutionScreen = false;

		Sequence s = DOTween.Sequence ();

		// Tweens the three new-treasure widgets back to the positions and scales captured in
		// MakeVisible, while shaking the buy button.
		s.Append(newTreasureGO.transform.DOLocalMove(newTreasureGOOriginalPos, 0.5f)).Join(newTreasureFrameGO.transform.DOLocalMove(newTreasureFrameOriginalPos, 0.5f)).Join(newTreasureImageGO.transform.DOLocalMove(newTreasureImageOriginalPos, 0.5f)).Join(newTreasureGO.transform.DOScale(1f, 0.5f)).Join(newTreasureFrameGO.transform.DOScale (1f, 0.5f)).Join(newTreasureImageGO.transform.DOScale(0.35f, 0.5f)).Join(buySlotButton.transform.DOShakeScale (0.6f, 0.5f, 10, 90));
	}

	//Animation

	void FadeOutEverything ()
	{
		// Fades the blocking background to transparent over 0.7 s.
		gameObject.transform.FindChild ("BlockingBackground").GetComponent<Image> ().CrossFadeAlpha (0f, 0.7f, false);

		Sequence s = DOTween.Sequence ();

		// Slides the panel and treasure images to the off-screen x. The closing callback sets
		// SetVisible to false, which runs MakeInvisible.
		s.Append(mainContainer.transform.DOMoveX(outside.x, 0.5f).SetDelay(0.5f)).Join(inventoryTreasureFrame.transform.GetChild(1).GetChild(0).DOLocalMoveX(outside.x, 0.5f)).Join(newTreasureGO.transform.DOLocalMoveX(outside.x, 0.5f)).Join(newTreasureFrameGO.transform.DOLocalMoveX(outside.x, 0.5f)).Join(newTreasureImageGO.transform.DOLocalMoveX(outside.x, 0.5f)).AppendCallback (() => SetVisible = false);
	}

	void MakeVisible ()
	{
		mainContainer.transform.localPosition = new Vector3 (0, -140f);

		// A zero duration snaps the background back to fully opaque, undoing the fade from the
		// previous close.
		gameObject.transform.FindChild ("BlockingBackground").GetComponent<Image> ().CrossFadeAlpha (1f, 0f, true);

		discardButton.interactable = true;
		substituteButton.interactable = true;
		moveLeftButton.interactable = true;
		moveRightButton.interactable = true;

		buySlotButton.interactable = shouldBuyButtonBeInteractable;

		// Each opening starts the inventory browser at index 0, and currentTreasureID is reset to
		// match.
		ShowInventoryTreasure (0);

		currentTreasureID = 0;

		// Zero-duration tweens set the scales at once, undoing shrinks or growth left from the
		// last close.
		newTreasureGO.transform.DOScale (1f, 0f);
		newTreasureFrameGO.transform.DOScale (1f, 0f);
		newTreasureImageGO.transform.DOScale (0.35f, 0f);

		transform.position = inside;
		// Captured after scales are reset, so the original positions are these values, not
		// wherever a tween left the widgets.
		newTreasureGOOriginalPos = newTreasureGO.transform.localPosition;
		newTreasureFrameOriginalPos = newTreasureFrameGO.transform.localPosition;
		newTreasureImageOriginalPos = newTreasureImageGO.transform.localPosition;
		inventoryTreasureImageOriginalPos = inventoryTreasureFrame.transform.GetChild (1).GetChild (0).transform.localPosition;
	}

	void MakeInvisible ()
	{
		transform.position = outside;
		newTreasureGO.transform.localPosition = newTreasureGOOriginalPos;
		newTreasureFrameGO.transform.localPosition = newTreasureFrameOriginalPos;
		newTreasureImageGO.transform.localPosition = newTreasureImageOriginalPos;
		inventoryTreasureFrame.transform.GetChild (1).GetChild (0).transform.localPosition = inventoryTreasureImageOriginalPos;
		newTreasureGO.SetActive (false);

		// The store failure handler added in OnCatalogLoaded is dropped while the panel is closed.
		StoreController.OnFailedVirtualPurchase -= OnSlotFailed;

		// The counting and rating check run only when no more treasures are waiting in the queue.
		if (TreasuresManager.GetTreasuresInQueue () <= 0) {
			

			int timesGot;
			if (ObscuredPrefs.HasKey (GlobalConstants.TIMES_GOT_TREASURE))
				timesGot = ObscuredPrefs.GetInt (GlobalConstants.TIMES_GOT_TREASURE);
			else
				timesGot = 0;
			
		
			if (ObscuredPrefs.HasKey(GlobalConstants.RATING_STATE))
			{
				int rateState = ObscuredPrefs.GetInt (GlobalConstants.RATING_STATE);

				if (rateState == 0)
				{
					// Checked before the increment. A stored count of 3 opens the rating screen
					// and saves 4; a stored 0 opens nothing and saves 1. The screen also needs the
					// rating state key to exist and equal 0.
					if (timesGot > 0 && timesGot % 3 == 0)
					{
						GameObject ratingScreen = Resources.Load ("Prefabs/UI/Rating Screen") as GameObject;
						Instantiate (ratingScreen);
					}
				}
			}

			timesGot += 1;
			ObscuredPrefs.SetInt (GlobalConstants.TIMES_GOT_TREASURE, timesGot);
		}

		if (OnDestroyEvent != null) 
		{
			OnDestroyEvent ();
		}
	}


	/// <summary>
	/// Fills the new-treasure widgets through the static references, so it needs Start to have run.
	/// The animation name is applied only when hasFX is true.
	/// </summary>
	public void SetupNewTreasure (Sprite frameImage, Sprite treasureImage, string treasureName, string treasureType, string treasureEffects, bool hasFX, string treasureFXAnimationName = "")
	{
		newTreasureFrameGO.GetComponent<Image> ().sprite = frameImage;
		newTreasureImageGO.GetComponent<Image> ().sprite = treasureImage;
		newTreasureNameGO.text = treasureName;
		newTreasureTypeGO.text = treasureType;
		newTreasureEffectsGO.text = treasureEffects;

		if (hasFX) {
			newTreasureFXGO.gameObject.SetActive (true);
			newTreasureFXGO.AnimationName = treasureFXAnimationName;
		} else 
			newTreasureFXGO.gameObject.SetActive (false);
		
	}

	public void MakeNewTreasureVisible ()
	{
		// Re-shows the new-treasure object that Start and MakeInvisible deactivate.
		newTreasureGO.SetActive (true);
	}

	public bool SetVisible 
	{
		get
		{
			return isVisible;
		}
		// Raises the matching event on every assignment, even when the value is unchanged, so
		// setting true twice runs MakeVisible twice.
		set
		{
			isVisible = value;

			if (isVisible) 
			{

				if (OnMakeVisible != null) 
				{
					OnMakeVisible ();
				}
			} 
			else 
			{
				if (OnMakeInvisible != null) 
				{
					OnMakeInvisible ();
				}
			}
		}
	}
}
