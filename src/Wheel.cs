/*
 * The roulette that the warehouse opens with five cargo boxes. CreatePrizes fills the segments
 * (gold, gems, cargo boxes, treasures); a press of the spin button or a drag spins the wheel onto a
 * random segment; then the player keeps the prize or rerolls for gems, twice as many each time
 * (the first reroll is free during the roulette tutorial). Keeping it gives the prize, lets the
 * game go on and raises OnDestroyEvent, on which the warehouse destroys the wheel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Global;
using PlayFab;
using PlayFab.ClientModels;

public class Wheel : MonoBehaviour
{
	public enum PRIZE_TYPE { GOLD, GEMS, BOXES, TREASURE }

	public const int REROLL_BASE_COST = 5;

	[Header ("Segments, anticlockwise from the pointer")]
	public Text[] prizeTexts;
	[Header ("Controls")]
	public Button spinButton;
	public Button acceptPrizeButton;
	public Button rerollButton;
	public Text rerollCostText;
	public Text prizeText;
	public GameObject replaySet;
	public Transform[] curtains;
	public float spinTime = 4f;

	/// <summary>
	/// Only this class's AcceptPrize and OnDestroy write it here, and both set it to false.
	/// </summary>
	public static bool isPlayingWheel = false;

	/// <summary>
	/// CreatePrizes repeats this pattern by segment index modulo 8, so with 8 segments there are
	/// four gold segments, two treasures, one gems and one boxes, and a ninth segment would be gold
	/// again.
	/// </summary>
	static readonly PRIZE_TYPE[] layout = { PRIZE_TYPE.GOLD, PRIZE_TYPE.TREASURE, PRIZE_TYPE.GOLD, PRIZE_TYPE.GEMS, PRIZE_TYPE.GOLD, PRIZE_TYPE.BOXES, PRIZE_TYPE.GOLD, PRIZE_TYPE.TREASURE };
	/// <summary>
	/// Static so that the static QueuePrizeTreasure, run later from
	/// TreasuresManager.OnFinishLoadingEvent, can read the won treasure without a Wheel instance.
	/// </summary>
	static GlobalMethods.TREASURE_TYPE prizeTreasureType;

	/// <summary>
	/// Parallel to prizeTexts, by segment index; Spin takes its segment count from here, so
	/// CreatePrizes must run before the first spin. For TREASURE, prizeAmounts holds the
	/// TREASURE_TYPE value as a double.
	/// </summary>
	PRIZE_TYPE[] prizeTypes;
	double[] prizeAmounts;
	int currentPrize;
	/// <summary>
	/// 0 means the next reroll is free; StartReroll moves it 0→5→10→20, doubling after the first
	/// paid one.
	/// </summary>
	int rerollCost;
	/// <summary>
	/// canSpin is true from ShowSpinningWheel (or StartReroll) until Spin starts; AcceptPrize is
	/// refused while it or isSpinning is true, so a prize can only be kept between the end of a
	/// spin and the next reroll.
	/// </summary>
	bool canSpin;
	bool canDrag = true;
	bool controlsBlocked;
	bool isSpinning;
	bool hasRerolled;
	/// <summary>
	/// Degrees, accumulated over all spins; Update applies it as -angle, so a growing angle turns
	/// the wheel clockwise.
	/// </summary>
	float angle;
	float startAngle;
	float targetAngle;
	float spinElapsed;
	int targetSegment;
	Vector3 dragStart;

	public delegate void OnWheelSpinnedEvent ();
	public static event OnWheelSpinnedEvent OnWheelSpinned;

	public delegate void DestroyEvent ();
	public static event DestroyEvent OnDestroyEvent;

	public delegate void FinishedLoading ();
	public static event FinishedLoading OnFinishedLoading;

	public delegate void TutorialSpinning (TutorialManager.TUTORIAL_TYPES index);
	public static event TutorialSpinning tutorialSpinning1;
	public static event TutorialSpinning tutorialSpinning3;
	public static event TutorialSpinning tutorialSpinning4;

	void Start ()
	{
		spinButton.onClick.AddListener (() => Spin ());
		acceptPrizeButton.onClick.AddListener (() => AcceptPrize ());
		rerollButton.onClick.AddListener (() => Reroll ());

		if (OnFinishedLoading != null)
		{
			OnFinishedLoading ();
		}
	}

	void Update ()
	{
		if (isSpinning)
		{
			spinElapsed += Time.deltaTime;
			// Clamped to 1 so the last frame lands exactly on targetAngle even when the frame
			// overshoots spinTime.
			float t = Mathf.Min (1f, spinElapsed / spinTime);
			// Cubic ease-out, 1-(1-t)^3: halfway through the time, t = 0.5, the wheel has already
			// covered 87.5% of the turn.
			angle = startAngle + (targetAngle - startAngle) * (1f - Mathf.Pow (1f - t, 3));
			transform.localRotation = Quaternion.Euler (0, 0, -angle);
			if (t >= 1f)
				OnSpinEnd ();
		}
		else if (canSpin && canDrag && !controlsBlocked)
		{
			// A press followed by a release more than 50 pixels away counts as a drag and spins; a
			// shorter one is left to the buttons.
			if (Input.GetMouseButtonDown (0))
				dragStart = Input.mousePosition;
			if (Input.GetMouseButtonUp (0) && (Input.mousePosition - dragStart).magnitude > 50f)
				Spin ();
		}
	}

	#region Setup
	/// <summary>
	/// Shows or hides the whole root hierarchy. Showing resets the per-round flags and texts but
	/// not the prizes or the reroll cost, which CreatePrizes and ResetRerollCost set.
	/// </summary>
	public void ShowSpinningWheel (bool show)
	{
		transform.root.gameObject.SetActive (show);
		if (show)
		{
			canSpin = true;
			hasRerolled = false;
			isSpinning = false;
			replaySet.SetActive (false);
			prizeText.text = string.Empty;
			spinButton.interactable = !controlsBlocked;
		}
	}

	/// <summary>Fills every segment with its prize and amount, and writes it on the segment.</summary>
	public void CreatePrizes ()
	{
		prizeTypes = new PRIZE_TYPE[prizeTexts.Length];
		prizeAmounts = new double[prizeTexts.Length];
		for (int i = 0; i < prizeTexts.Length; i++)
		{
			prizeTypes [i] = layout [i % layout.Length];
			switch (prizeTypes [i])
			{
			case PRIZE_TYPE.GOLD:
				// Highest enemy coin value times a whole number from 10 to 30 (the int Range
				// excludes its upper bound), rounded up; e.g. 120.5 × 12 = 1446, shown as "1.44K".
				prizeAmounts [i] = Math.Ceiling (GlobalMethods.GetHighestEnemyCoinValue () * UnityEngine.Random.Range (10, 31));
				prizeTexts [i].text = Utils.ParseNumber (prizeAmounts [i]);
				break;
			case PRIZE_TYPE.GEMS:
				// 1 to 3 gems; boxes below are 1 or 2.
				prizeAmounts [i] = UnityEngine.Random.Range (1, 4);
				prizeTexts [i].text = "x" + prizeAmounts [i];
				break;
			case PRIZE_TYPE.BOXES:
				prizeAmounts [i] = UnityEngine.Random.Range (1, 3);
				prizeTexts [i].text = "x" + prizeAmounts [i];
				break;
			case PRIZE_TYPE.TREASURE:
				// 0–74 gives COMMON (75%), 75–94 MAGICAL (20%), 95–99 RARE (5%).
				int rnd = UnityEngine.Random.Range (0, 100);
				prizeAmounts [i] = (double)(rnd < 75 ? GlobalMethods.TREASURE_TYPE.COMMON : (rnd < 95 ? GlobalMethods.TREASURE_TYPE.MAGICAL : GlobalMethods.TREASURE_TYPE.RARE));
				prizeTexts [i].text = LM.GetText (GlobalConstants.T_OBJECTCLASSES, (int)prizeAmounts [i]);
				break;
			}
		}
	}

	public void ResetRotation ()
	{
		// The stored angle is cleared too, so the next Spin computes its target from zero turns.
		angle = 0;
		transform.localRotation = Quaternion.Euler (0, 0, 0);
	}

	/// <summary>The first reroll is free while the roulette tutorial runs.</summary>
	public void ResetRerollCost ()
	{
		// Tutorial 17 is also the one Spin checks to force a treasure.
		rerollCost = GlobalVariables.GetTutorialCompleted (17) ? REROLL_BASE_COST : 0;
		rerollCostText.text = rerollCost.ToString ();
	}

	public void AnimateCurtains ()
	{
		for (int i = 0; i < curtains.Length; i++)
		{
			// Relative to the current position, so each call lifts the curtains another 1500 units
			// over one second.
			curtains [i].DOLocalMoveY (curtains [i].localPosition.y + 1500f, 1f);
		}
	}

	public void BlockControls (bool flag)
	{
		controlsBlocked = flag;
		// The button is usable only when unblocked, a spin is available and none is running.
		spinButton.interactable = !flag && canSpin && !isSpinning;
	}

	public void SetCanDrag (bool flag)
	{
		// Gates only the drag gesture in Update; the spin button is not affected.
		canDrag = flag;
	}
	#endregion

	#region Spin
	/// <summary>
	/// Picks the segment the wheel stops on (a treasure while the roulette tutorial runs) and turns
	/// the wheel at least five times round onto it over spinTime seconds.
	/// </summary>
	void Spin ()
	{
		if (!canSpin || isSpinning || controlsBlocked)
			return;

		canSpin = false;
		isSpinning = true;
		spinButton.interactable = false;
		replaySet.SetActive (false);
		prizeText.text = string.Empty;

		// The int Range excludes its upper bound, so this is any segment index.
		targetSegment = UnityEngine.Random.Range (0, prizeTypes.Length);
		// Before tutorial 17 is completed the first TREASURE segment is forced, index 1 with the
		// layout above.
		if (!GlobalVariables.GetTutorialCompleted (17) && Array.IndexOf (prizeTypes, PRIZE_TYPE.TREASURE) >= 0)
			targetSegment = Array.IndexOf (prizeTypes, PRIZE_TYPE.TREASURE);

		float segmentAngle = 360f / prizeTypes.Length;
		startAngle = angle;
		// Drops the part of the current turn, adds five full turns and the segment's offset. With
		// 8 segments (45° each), angle 765 and segment 3: 765 − 45 + 1800 + 135 = 2655, that is 7
		// turns plus 135°.
		targetAngle = angle - (angle % 360f) + 360f * 5 + targetSegment * segmentAngle;
		spinElapsed = 0;
	}

	void OnSpinEnd ()
	{
		isSpinning = false;
		currentPrize = targetSegment;
		prizeText.text = LM.GetText (GlobalConstants.T_SPINNINGWHEEL, 0) + " " + prizeTexts [currentPrize].text;
		// Refreshed because StartReroll has already raised the cost before this spin.
		rerollCostText.text = rerollCost.ToString ();
		replaySet.SetActive (true);

		if (OnWheelSpinned != null)
		{
			OnWheelSpinned ();
		}

		// The first spin of a round raises SPINNING1; a spin that follows a reroll raises
		// SPINNING4.
		if (!hasRerolled && tutorialSpinning1 != null)
		{
			tutorialSpinning1 (TutorialManager.TUTORIAL_TYPES.TUT_SPINNING1);
		}
		else if (hasRerolled && tutorialSpinning4 != null)
		{
			tutorialSpinning4 (TutorialManager.TUTORIAL_TYPES.TUT_SPINNING4);
		}
	}

	/// <summary>Spins again for rerollCost gems (free when it is 0); too few gems: refused.</summary>
	void Reroll ()
	{
		if (isSpinning)
			return;

		if (rerollCost <= 0)
		{
			StartReroll ();
		}
		else if (InternetChecker.IsConnected (true) && PlayFabClientAPI.IsClientLoggedIn ())
		{
			// Disabled until either callback runs, so repeated presses cannot send a second charge
			// while one is pending.
			rerollButton.interactable = false;
			PlayFabClientAPI.SubtractUserVirtualCurrency (new SubtractUserVirtualCurrencyRequest {
				Amount = rerollCost,
				VirtualCurrency = StoreController.VC
			}, OnRerollPaid, OnRerollFailed);
		}
		else
		{
			// Offline or not logged in: the shake is the only answer and no spin starts.
			rerollButton.transform.DOShakeScale (0.6f, 0.5f, 10, 90f);
		}
	}

	void OnRerollPaid (ModifyUserVirtualCurrencyResult result)
	{
		BackEndManager.SendEventVirtualCurrencyModified ();
		rerollButton.interactable = true;
		StartReroll ();
	}

	void OnRerollFailed (PlayFabError error)
	{
		Debug.Log ("[Wheel] Reroll not paid: " + error.ErrorMessage);
		rerollButton.interactable = true;
		rerollButton.transform.DOShakeScale (0.6f, 0.5f, 10, 90f);
	}

	void StartReroll ()
	{
		hasRerolled = true;
		// A free reroll sets the base cost; a paid one doubles it: 5, 10, 20, 40.
		rerollCost = (rerollCost <= 0) ? REROLL_BASE_COST : rerollCost * 2;
		canSpin = true;

		// Raised on every reroll, before the new spin starts.
		if (tutorialSpinning3 != null)
		{
			tutorialSpinning3 (TutorialManager.TUTORIAL_TYPES.TUT_SPINNING3);
		}

		Spin ();
	}
	#endregion

	#region Prize
	void AcceptPrize ()
	{
		if (isSpinning || canSpin)
			return;

		// The prize is given before the wheel is hidden and the listeners are told.
		GivePrize ();
		ShowSpinningWheel (false);
		isPlayingWheel = false;
		FindObjectOfType<DamageSystem> ().StopGame (false);
		// Sound effects go back to the player's mute setting while the wheel's own source is
		// muted.
		AudioManager.instance.MuteSounds (AudioManager.instance.sfxAS, GlobalVariables.isFXMuted);
		AudioManager.instance.MuteSounds (AudioManager.instance.wheelAS, true);

		if (OnDestroyEvent != null)
		{
			OnDestroyEvent ();
		}
	}

	void GivePrize ()
	{
		double amount = prizeAmounts [currentPrize];
		switch (prizeTypes [currentPrize])
		{
		case PRIZE_TYPE.GOLD:
			GameController.AddMoney (amount, true, false);
			RewardVisualEffect.StartEffect (RewardVisualEffect.TYPE.COINS, 10);
			break;
		case PRIZE_TYPE.GEMS:
			// Gems are granted on the server, and only when logged in; the effect plays only once
			// the server confirms.
			if (PlayFabClientAPI.IsClientLoggedIn ())
			{
				PlayFabClientAPI.AddUserVirtualCurrency (new AddUserVirtualCurrencyRequest {
					Amount = (int)amount,
					VirtualCurrency = StoreController.VC
				}, delegate (ModifyUserVirtualCurrencyResult result) {
					RewardVisualEffect.StartEffect (RewardVisualEffect.TYPE.GEMS, (int)amount);
					BackEndManager.SendEventVirtualCurrencyModified ();
				}, delegate (PlayFabError error) {
					Debug.Log ("[Wheel] Failed to give gems: " + error.ErrorMessage);
				});
			}
			break;
		case PRIZE_TYPE.BOXES:
			for (int i = 0; i < (int)amount; i++)
				Warehouse.AddBox ();
			RewardVisualEffect.StartEffect (RewardVisualEffect.TYPE.BOXES, (int)amount);
			break;
		case PRIZE_TYPE.TREASURE:
			// Turns the stored double back into the treasure type through int.
			prizeTreasureType = (GlobalMethods.TREASURE_TYPE)(int)amount;
			if (GlobalVariables.treasureCanvasGO == null)
			{
				// Removing before adding keeps a single subscription even if a second treasure is
				// won before the treasure canvas has finished loading.
				TreasuresManager.OnFinishLoadingEvent -= QueuePrizeTreasure;
				TreasuresManager.OnFinishLoadingEvent += QueuePrizeTreasure;
				GlobalVariables.InstantiateTreasureCanvas ();
			}
			else
				QueuePrizeTreasure ();
			break;
		}
	}

	static void QueuePrizeTreasure ()
	{
		// The handler unsubscribes itself so it runs once per load.
		TreasuresManager.OnFinishLoadingEvent -= QueuePrizeTreasure;
		TreasuresManager.AddBuyTreasureToQueue (prizeTreasureType);
		TreasuresManager.CheckTreasuresInQueue (false);
	}
	#endregion

	void OnDestroy ()
	{
		// Also cleared when the wheel is destroyed without the prize being accepted.
		isPlayingWheel = false;
	}
}
