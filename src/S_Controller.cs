/*
 * Runs a three-round boss event scene. On start it reads the boss id, level and damage-per-tap
 * from ObscuredPrefs, builds a poster sprite lookup, asks PlayFab for the player's event-point
 * balance, and then dresses the map and opens the pause overlay. Each continue press goes through
 * NextRound, which raises the round counter, hides the overlay and spawns minion prefabs for
 * rounds 1 and 2 and the boss prefab for round 3; a fourth press ends the event and loads scene 0.
 * ShowPauseScreen and SetPauseScreenTexts choose layout and text from the round and BossDefeated.
 * A win counts up the score rows and credits event points; a loss offers a gem-paid replay that
 * reloads scene 1.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using Spine.Unity;
using DG.Tweening;
using UnityEngine.UI;
using GameAnalyticsSDK;

public class S_Controller : MonoBehaviour {

	#region Variables

	/// <summary>
	/// Used as the folder and file part of prefab paths, the suffix of the PlayerPrefs status key,
	/// the index into BossesStatus and the index of the localized boss name.
	/// </summary>
	private int bossID;
	private int baseLevel;
	private double tapDamage;
	/// <summary>
	/// Zero while the intro overlay shows; NextRound raises it first, so presses give 1 and 2
	/// (minions), 3 (boss) and 4 (end).
	/// </summary>
	private int round;
	/// <summary>
	/// Holds the minion instances spawned in rounds 1 and 2.
	/// </summary>
	private List<GameObject> minionList;
	/// <summary>
	/// Raised once per spawned minion, five in total across rounds 1 and 2; nothing here lowers it.
	/// </summary>
	private int minionCount;
	private S_CaptainAnimation s_CaptainAnimation;
	/// <summary>
	/// False while the pause overlay is up and true once it is hidden.
	/// </summary>
	private bool playerCanAttack;
	private bool bossDefeated;
	/// <summary>
	/// NextRound only hides the overlay while round is at most this value.
	/// </summary>
	private int maxRounds = 3;
	/// <summary>
	/// Read once, when the component is created, so later changes to replayCost do not reach this
	/// instance.
	/// </summary>
	private int gemsCost = Global.GlobalVariables.replayCost;

	// Timer variables

	TimerController tc;

	// Poster variables

	S_FinalWantedPoster poster;

	// Boss map variables

	private SkeletonAnimation[] wavesSkelAnim = new SkeletonAnimation[9];
	private SpriteRenderer backgroundSR;
	/// <summary>
	/// Indexed by SetupMap with values 0, 1, 2 or 4, so it needs at least five entries.
	/// </summary>
	public Sprite[] backgroundSprites;

	// Partial score variables
	
	private ObscuredFloat basePoints;  
	private ObscuredFloat eventPoints; 
	private ObscuredFloat totalPoints;

	// Score variables
	
	public Text pauseScreenTextImage1; 
	public Text pauseScreenTextImage2; 
	public Text dataText1; 
	public Text dataText2; 
	public Text dataText3; 
	public Text dataText4; 
	public Text dataText5;
	public Text dataText1_0; 
	public Text dataText2_0;
	public Text dataText3_0;
	public Text dataText4_0;
	public Text dataText5_0;
	public Image dataText1_Image;
	public Image dataText2_Image;
	public Image dataText3_Image;
	public Image dataText4_Image;
	public Image dataText5_Image;
	public Image bg1; 
	public Image bg2; 
	/// <summary>
	/// Local positions captured in Init; ShowPauseScreen snaps the two title texts back to theirs
	/// before sliding them in again.
	/// </summary>
	private Vector3 T_pauseScreenTextImage1;
	private Vector3 T_pauseScreenTextImage2; 
	private Vector3 T_bg1;
	private Vector3 T_bg2;
	
	// Button variables
	
	public Button continueButton; 
	private Vector3 T_continueButton;

	public Button twitterButton; 
	public Button facebookButton;
	public Button replayButton;
	public Button videoButton;
	public SkeletonAnimation bossLogo;
	public Image pauseBackground;

	/// <summary>
	/// Set only after a defeated status is written, so the currency callback does not write it a
	/// second time.
	/// </summary>
	private bool hasSetBossStatus = false;

	private Sprite[] posterSprites;
	/// <summary>
	/// Maps each sprite name in the tavern wanted atlas to its sprite; Dictionary.Add throws if two
	/// sprites share a name.
	/// </summary>
	public Dictionary<string, Sprite> posterDictionary;
	
	public int Round { get {return round; } set { round = value; } }
	public int BossID { get {return bossID; } set { bossID = value; } }
	public int BaseLevel { get {return baseLevel; } set { baseLevel = value; } }
	public int MinionCount { get {return minionCount; } set { minionCount = value; } }
	public double TapDamage { get {return tapDamage; } set { tapDamage = value; } }
	public bool PlayerCanAttack { get {return playerCanAttack; } set { playerCanAttack = value; } }
	public bool BossDefeated { get {return bossDefeated; } set { bossDefeated = value; } }

	#endregion
	#region Init stuff

	/// <summary>
	/// Order matters here: the inventory request runs asynchronously, so its result can arrive
	/// after Init has already opened the pause screen.
	/// </summary>
	void Start () {
		BuyConfirmation.ShowLoading (false);
		// Getting boss id

		int _bossID = ObscuredPrefs.GetInt (Global.GlobalConstants.S_BOSS_ID);
		int _baseLevel = ObscuredPrefs.GetInt (Global.GlobalConstants.S_LEVEL);
		double _dpt = ObscuredPrefs.GetDouble (Global.GlobalConstants.S_DPT);

		posterSprites = Resources.LoadAll<Sprite> ("Atlas/Shichibukai/Tavern/Wanted/tavern");
		posterDictionary = new Dictionary<string, Sprite>();
		for (int i = 0; i < posterSprites.Length; i++) {	
			posterDictionary.Add (posterSprites[i].name, posterSprites[i]);
		}
		// basePoints is only filled when a PlayFab session already exists.
		if (PlayFab.PlayFabClientAPI.IsClientLoggedIn ()) {
			PlayFab.ClientModels.GetUserInventoryRequest request = new PlayFab.ClientModels.GetUserInventoryRequest ();

			PlayFab.PlayFabClientAPI.GetUserInventory (request, OnGetUserInventoryResult, OnGetUserInventoryError);
		}
		// Init the game

		Init (_bossID, _baseLevel, _dpt);
	}

	private void OnGetUserInventoryResult(PlayFab.ClientModels.GetUserInventoryResult result) {
			// Converts the integer event-point balance to float for the final score sum.
			basePoints = (float)result.VirtualCurrency [StoreController.EP];
		}
		
	private void OnGetUserInventoryError(PlayFab.PlayFabError error) {}
	/// <summary>
	/// Start always passes all three values, so the defaults apply only to other callers. The scene
	/// paths below must exist or GetComponent is called on null.
	/// </summary>
	void Init (int _bossID = 0, int _baseLevel = 1, double _dpt = 1) {
		
		// Variables initialization

		if (minionList == null) {
			minionList = new List<GameObject> ();
		}

		s_CaptainAnimation = GameObject.Find ("Game/CaptainSetup/Captain").GetComponent<S_CaptainAnimation> ();
		poster = transform.FindChild ("UICanvas/WantedPoster_Final").GetComponent<S_FinalWantedPoster> ();
		tc = GameObject.Find ("Game").GetComponent<TimerController> ();

		// Resetting to 0 makes the first pause screen the intro and the first continue press start
		// round 1.
		round = 0;
		maxRounds = 3;

		bossID = _bossID;
		baseLevel = _baseLevel;
		tapDamage = _dpt;

		PlayerCanAttack = true;
		poster.SetupPoster ();
		SetupMap ();

		// Storing the initial positions of the pause screen objects
		
		T_pauseScreenTextImage1 = pauseScreenTextImage1.transform.localPosition;
		T_pauseScreenTextImage2 = pauseScreenTextImage2.transform.localPosition;
		T_bg1 = bg1.transform.localPosition;
		T_bg2 = bg2.transform.localPosition;
		T_continueButton = continueButton.transform.localPosition;
		
		// Listeners are added each time Init runs; it is only called from Start here.
		continueButton.onClick.AddListener (() => {
			StartCoroutine (NextRound ());
		});
		replayButton.onClick.AddListener (() => {
			OnClickFightWithGems ();
		});
	
		StartCoroutine (ShowPauseScreen (true));
	}

	/// <summary>
	/// Example for BossID 2: round 1 loads "Prefabs/Shichibukai/Boss 2/s_2_1", round 2 loads
	/// ".../s_2_2", and round 3 loads ".../s_2", the boss itself.
	/// </summary>
	IEnumerator NextRound () {
		round++;

		if (round <= maxRounds) {
			StartCoroutine (ShowPauseScreen (false));
		}

		if (round == 1) {
			GameObject goLoad = Resources.Load ("Prefabs/Shichibukai/Boss " 
			                                  + BossID + "/s_" 
			                                  + BossID + "_" 
			                                  + Round) as GameObject;

			// Matches the one-second fly time of the hide animation started just above, so minions
			// appear after the overlay has left.
			yield return new WaitForSeconds (1f);

			// Three copies of the same prefab at fixed left, centre and right spots; the two back
			// ones use a larger z.
			for (int i = 0; i < 3; i++) {
				GameObject goInstantiate = Instantiate (goLoad);
				minionList.Add (goInstantiate);

				if (i == 0) {
					goInstantiate.transform.position = new Vector3 (0.0f, -212.0f, 175.0f);
				} else if (i == 1) {
					goInstantiate.transform.position = new Vector3 (-220.0f, 0.0f, 275.0f);
				} else {
					goInstantiate.transform.position = new Vector3 (220.0f, 0.0f, 275.0f);
				}

				minionCount++;
			}
		} else if (round == 2) {
			GameObject goLoad = Resources.Load ("Prefabs/Shichibukai/Boss " 
			                                  + BossID + "/s_" 
			                                  + BossID + "_" 
			                                  + Round) as GameObject;
			yield return new WaitForSeconds (1f);
			
			// Round 2 spawns two minions, and the branches place both indices.
			for (int i = 0; i < 2; i++) {
				GameObject goInstantiate = Instantiate (goLoad);
				minionList.Add (goInstantiate);

				if (i == 0) {
					goInstantiate.transform.position = new Vector3 (170.0f, -212.0f, 175.0f);
				} else if (i == 1) {
					goInstantiate.transform.position = new Vector3 (-200.0f, -87.0f, 125.0f);
				} 

				minionCount++;
			}
		} else if (round == 3) {
			GameObject goLoad = Resources.Load ("Prefabs/Shichibukai/Boss " 
				+ BossID + "/s_" 
				+ BossID) as GameObject;
			yield return new WaitForSeconds (1f);
			// The boss instance is not stored in minionList and does not raise minionCount.
			Instantiate (goLoad);
		} else {
			// Reached on the fourth press (round 4) and on any later call.
			EndEvent ();
		}
	}

	/// <summary>
	/// Writes neutral prefs (no damage, level 0, boss id -1) before going back, so the next load of
	/// this scene would not reuse the old fight. The static flag is set before the synchronous load
	/// of scene 0.
	/// </summary>
	void EndEvent () {
		// Reset boss id, level & DPT
		BuyConfirmation.ShowLoading (true);
		ObscuredPrefs.SetDouble (Global.GlobalConstants.S_DPT, 0);
		ObscuredPrefs.SetInt (Global.GlobalConstants.S_LEVEL, 0);
		ObscuredPrefs.SetInt (Global.GlobalConstants.S_BOSS_ID, -1);
		BackEndManager.comingFromDifferentScene = true;
		Application.LoadLevel (0);
	}

	/// <summary>
	/// Stores 2 for a defeated boss and 1 otherwise, both in PlayerPrefs and in the static
	/// BossesStatus array. It may run several times per fight, and it always writes the same value
	/// for the same outcome.
	/// </summary>
	void SetBossStatus () {
		if (BossDefeated) {
            GameAnalytics.NewDesignEvent ("Events:Shichibukai:BossDefeated");
            // Logs the time remaining on the timer when the boss falls.
            GameAnalytics.NewDesignEvent ("Events:Shichibukai:TimeLeft", tc.Time);
            PlayerPrefs.SetInt (Global.GlobalConstants.S_BOSS + BossID.ToString (), 2);
            S_TavernController.BossesStatus[BossID] = 2;
            hasSetBossStatus = true;
		} else {
            GameAnalytics.NewDesignEvent ("Events:Shichibukai:BossNotDefeated");
            PlayerPrefs.SetInt (Global.GlobalConstants.S_BOSS + BossID.ToString (), 1);
			S_TavernController.BossesStatus[BossID] = 1;
		}
	}
	#endregion

	#region Rounds
	/// <summary>
	/// With flag true it shows the overlay and picks a layout: round 0 or 1 is a plain round intro,
	/// round 2 or a lost round 3 adds the boss logo, and a won round 3 shows the five-row score
	/// board. With flag false it slides everything out and re-enables attacks.
	/// </summary>
	public IEnumerator ShowPauseScreen (bool flag) {
		float flyTime = 1f;

		if (flag) {
			// The overlay is shown by moving it to the origin and hidden by moving it to x = 1500,
			// each with a fade.
			pauseBackground.transform.localPosition = new Vector3 (0f, 0.0f, 0f);
			pauseBackground.DOFade (.55f, .5f);
			PlayerCanAttack = false;
			SetPauseScreenTexts ();

			// Texts are set before this wait, so they are already right when the panels slide in.
			yield return new WaitForSeconds (1f);

			pauseScreenTextImage1.transform.localPosition = T_pauseScreenTextImage1;
			pauseScreenTextImage2.transform.localPosition = T_pauseScreenTextImage2;

			// Both panels are collapsed to zero Y scale, so each layout can grow them back from
			// nothing.
			bg1.transform.localScale = new Vector3 (bg1.transform.localScale.x,
			                                        0f,
			                                        bg1.transform.localScale.z);

			bg2.transform.localScale = new Vector3 (bg2.transform.localScale.x,
			                                        0f,
			                                        bg2.transform.localScale.z);

			// Rounds 1 & 2
			if (round == 0 || round == 1) {
				bg1.transform.DOScaleY (1f, flyTime).SetEase (Ease.Flash);
				bg2.transform.DOScaleY (1f, flyTime).SetEase (Ease.Flash);
				continueButton.transform.DOLocalMoveY (-85f, flyTime).SetEase (Ease.Flash);
				pauseScreenTextImage1.transform.DOLocalMoveX (0f, flyTime).SetEase (Ease.Flash);
				pauseScreenTextImage2.transform.DOLocalMoveX (0f, flyTime).SetEase (Ease.Flash);
				continueButton.interactable = true;
			} else if (round == 2 || (round == 3 && !BossDefeated)) {
				bg1.transform.DOScaleY (1f, flyTime).SetEase (Ease.Flash);
				bg2.transform.DOScaleY (1f, flyTime).SetEase (Ease.Flash);
				continueButton.transform.DOLocalMoveY (-85f, flyTime).SetEase (Ease.Flash);
				
				if (round == 3 && !BossDefeated) {
					// The replay button only slides in when round 3 was lost.
					replayButton.transform.DOLocalMoveY (-235, flyTime).SetEase (Ease.Flash);
				}
				
				pauseScreenTextImage1.transform.DOLocalMoveX (0f, flyTime).SetEase (Ease.Flash);
				pauseScreenTextImage2.transform.DOLocalMoveX (0f, flyTime).SetEase (Ease.Flash);
				bossLogo.transform.DOLocalMoveY (267f, flyTime).SetEase (Ease.Flash);

				// Round 2 introduces the boss with the "Boss" loop; a lost round 3 plays the
				// "Defeat" loop.
				if (round == 2) {
					bossLogo.state.SetAnimation (0, "Boss", true);
				} else {
					bossLogo.state.SetAnimation (0, "Defeat", true);
				}
				continueButton.interactable = true;
			} else if (round == 3 && BossDefeated) {
				// Final score

				// Positions BG 1 & 2
				bg1.transform.localPosition = new Vector3 (bg1.transform.localPosition.x,
				                                          75f,
				                                          bg1.transform.localPosition.z);
				bg2.transform.localPosition = new Vector3 (bg2.transform.localPosition.x,
				                                          -160f,
				                                          bg2.transform.localPosition.z);
				
				bg1.transform.DOScaleY (1f, flyTime).SetEase (Ease.Flash);
				bg2.transform.DOScaleY (3f, flyTime).SetEase (Ease.Flash);
				
				// Positions buttons
				continueButton.transform.DOLocalMoveY (-530f, flyTime).SetEase (Ease.Flash);
				twitterButton.transform.DOLocalMoveY (-422f, flyTime).SetEase (Ease.Flash);
				facebookButton.transform.DOLocalMoveY (-358f, flyTime).SetEase (Ease.Flash);
				videoButton.transform.DOLocalMoveY (-390f, flyTime).SetEase (Ease.Flash);

				// Buttons animation
				twitterButton.transform.DOShakeScale (0.5f, 0.05f, 10, 90f, true).SetLoops (-1, LoopType.Yoyo); 
				facebookButton.transform.DOShakeScale (0.5f, 0.05f, 10, 90f, true).SetLoops (-1, LoopType.Yoyo); 
				
				// Positions text
				pauseScreenTextImage1.transform.localPosition = 
					new Vector3 (pauseScreenTextImage1.transform.localPosition.x,
					             77f,
					             pauseScreenTextImage1.transform.localPosition.z);
				pauseScreenTextImage1.transform.DOLocalMoveX (0f, flyTime).SetEase (Ease.Flash);
				dataText1.transform.DOLocalMoveX (-70f, flyTime).SetEase (Ease.Flash);
				dataText2.transform.DOLocalMoveX (-70f, flyTime).SetEase (Ease.Flash);
				dataText3.transform.DOLocalMoveX (-70f, flyTime).SetEase (Ease.Flash);
				dataText4.transform.DOLocalMoveX (-70f, flyTime).SetEase (Ease.Flash);
				dataText5.transform.DOLocalMoveX (-70f, flyTime).SetEase (Ease.Flash);
				dataText1_0.transform.DOLocalMoveX (290f, flyTime).SetEase (Ease.Flash);
				dataText2_0.transform.DOLocalMoveX (290f, flyTime).SetEase (Ease.Flash);
				dataText3_0.transform.DOLocalMoveX (290f, flyTime).SetEase (Ease.Flash);
				dataText4_0.transform.DOLocalMoveX (290f, flyTime).SetEase (Ease.Flash);
				dataText5_0.transform.DOLocalMoveX (290f, flyTime).SetEase (Ease.Flash);
				
				dataText1_Image.transform.DOLocalMoveX (325, flyTime).SetEase (Ease.Flash);
				dataText2_Image.transform.DOLocalMoveX (325, flyTime).SetEase (Ease.Flash);
				dataText3_Image.transform.DOLocalMoveX (325, flyTime).SetEase (Ease.Flash);
				dataText4_Image.transform.DOLocalMoveX (325, flyTime).SetEase (Ease.Flash);
				dataText5_Image.transform.DOLocalMoveX (325, flyTime).SetEase (Ease.Flash);
				
				poster.ShowPoster ();
				
				// Re-enabled at the end of UpdateDataTexts so the player cannot leave while points
				// are still being counted.
				continueButton.interactable = false;
				twitterButton.interactable = false;
				facebookButton.interactable = false;

			}
		} else {
			// Flags == false 

			yield return new WaitForSeconds (0f);

			// The hide branch also sends the boss logo up and the continue button down, whichever
			// layout was shown.
			pauseBackground.transform.localPosition = new Vector3 (1500.0f, 0f, 0f);
			pauseBackground.DOFade (.0f, .5f);
			PlayerCanAttack = true;
			bg1.transform.DOScaleY (0f, flyTime).SetEase (Ease.InOutFlash);
			bg2.transform.DOScaleY (0f, flyTime).SetEase (Ease.InOutFlash);
			pauseScreenTextImage1.transform.DOLocalMoveX (1100f, flyTime).SetEase (Ease.InOutFlash);
			pauseScreenTextImage2.transform.DOLocalMoveX (-1100f, flyTime).SetEase (Ease.InOutFlash);
			continueButton.transform.DOLocalMoveY (-800, flyTime).SetEase (Ease.InOutFlash);
			bossLogo.transform.DOLocalMoveY (1000, flyTime).SetEase (Ease.Flash);
			continueButton.interactable = false;
		}
	}

	/// <summary>
	/// Fills the overlay texts from the localized Shichibukai table. Example: round 0 shows entry 0
	/// followed by " 1" and entry 1; round 1 shows entry 0 followed by " 2" and entry 2.
	/// </summary>
	private void SetPauseScreenTexts () {
		switch (round) {
			case 0:
				pauseScreenTextImage1.text = LM.GetText(Global.GlobalConstants.T_SHICHIBUKAI, 0) + " " + (round + 1).ToString ();
				pauseScreenTextImage2.text = LM.GetText(Global.GlobalConstants.T_SHICHIBUKAI, 1);
			break;
			
			case 1:
				pauseScreenTextImage1.text = LM.GetText(Global.GlobalConstants.T_SHICHIBUKAI, 0) + " " + (round + 1).ToString ();
				pauseScreenTextImage2.text = LM.GetText(Global.GlobalConstants.T_SHICHIBUKAI, 2);
			break;
			
			case 2:
				pauseScreenTextImage1.text = LM.GetText(Global.GlobalConstants.T_SHICHIBUKAI, 3);
				pauseScreenTextImage2.text = LM.GetText(Global.GlobalConstants.T_SHICHIBUKAI_NAMES, BossID);
			break;

			case 3:
				// A loss records the status right away. A win defers it to the end of
				// UpdateDataTexts.
				if (!BossDefeated) {
					pauseScreenTextImage1.text = LM.GetText(Global.GlobalConstants.T_SHICHIBUKAI, 6);
					pauseScreenTextImage2.text = LM.GetText(Global.GlobalConstants.T_SHICHIBUKAI, 7);			
					continueButton.interactable = true;
					SetBossStatus ();
				} else {
					pauseScreenTextImage1.text = LM.GetText(Global.GlobalConstants.T_SHICHIBUKAI_NAMES, BossID) + " " + LM.GetText(Global.GlobalConstants.T_SHICHIBUKAI, 8);
					dataText1.text = LM.GetText(Global.GlobalConstants.T_SHICHIBUKAI, 4);
					dataText2.text = LM.GetText(Global.GlobalConstants.T_SHICHIBUKAI, 5);
					dataText3.text = LM.GetText(Global.GlobalConstants.T_SHICHIBUKAI, 9);
					dataText4.text = LM.GetText(Global.GlobalConstants.T_SHICHIBUKAI, 10);
					dataText5.text = LM.GetText(Global.GlobalConstants.T_SHICHIBUKAI, 11);

					// Each value row starts at "0" because UpdateDataTexts counts it up
					// afterwards.
					dataText1_0.text = "0";
					dataText2_0.text = "0";
					dataText3_0.text = "0";
					dataText4_0.text = "0";
					dataText5_0.text = "0";

					StartCoroutine (UpdateDataTexts ());
				}

			break;	
			
			default:
			break;
		}
	}

	/// <summary>
	/// Each row counts from 0 to its value in ten equal steps 0.01 s apart, with short pauses
	/// between rows. Example with MaxTime 60 and Time 15 left: row 1 rises by 6 to 60.0, and row 2
	/// rises by 4.5 to 45.0, the time used.
	/// </summary>
	private IEnumerator UpdateDataTexts () {
		int step = 10;
		float totalTimeStep = tc.MaxTime / step;
		float usedTimeStep = (tc.MaxTime - tc.Time) / step;
		// The fixed boss reward split into ten increments; with a reward of 500, row 3 climbs by
		// 50 to 500.
		float eventPointsStep = (float)Global.GlobalVariables.bossEventPointsReward / (float)step;
		float acc = 0f;

		yield return new WaitForSeconds (2f);
		AnimateText (dataText1_0.gameObject);
		for (int i = 0; i < step; i++) {
			acc += totalTimeStep;
			// "F01" is the fixed-point format with one decimal place.
			dataText1_0.text = acc.ToString ("F01");
			yield return new WaitForSeconds (0.01f);
		}

		acc = 0f;

		yield return new WaitForSeconds (0.1f);
		AnimateText (dataText2_0.gameObject);
		for (int i = 0; i < step; i++) {
			acc += usedTimeStep;
			dataText2_0.text = acc.ToString ("F01");
			yield return new WaitForSeconds (0.01f);
		}

		acc = 0f;
		
		// Data3 
		yield return new WaitForSeconds (0.1f);
		AnimateText (dataText3_0.gameObject);
		for (int i = 0; i < step; i++) {
			acc += eventPointsStep;
			dataText3_0.text = acc.ToString ("F0");
			yield return new WaitForSeconds (0.01f);
		}

		acc = 0f;

		// Data4 
		yield return new WaitForSeconds (0.1f);
		// The fraction of time left, scaled to 0..10 and floored, is the bonus. Example: 15 / 60 =
		// 0.25 gives floor(2.5) = 2, added in steps of 0.2, so row 4 ends at "2".
		float bonusProportion = tc.Time / tc.MaxTime;
		float pointsToGive = (Mathf.FloorToInt (bonusProportion * 10f)) / (float)step;

		AnimateText (dataText4_0.gameObject);
		for (int i = 0; i < step; i++) {
			acc += pointsToGive;
			dataText4_0.text = acc.ToString ("F0");
			yield return new WaitForSeconds (0.01f);
		}

		acc = 0f;
		
		yield return new WaitForSeconds (0.1f);

		AnimateText (dataText5_0.gameObject);

		// Earned points are parsed back from the rounded texts of rows 3 and 4, so what is
		// credited equals what was displayed, e.g. 500 + 2 = 502.
		eventPoints = int.Parse (dataText3_0.text) + int.Parse (dataText4_0.text);
		// The total row counts up to the prior balance plus the earned points, e.g. 1000 + 502
		// reaches 1502 in steps of 150.2.
		totalPoints = (float)basePoints + (float)eventPoints;
		totalPoints = (float)totalPoints / step;

		for (int i = 0; i < step; i++) {
			acc += (float)totalPoints;
			dataText5_0.text = acc.ToString ("F0");
			yield return new WaitForSeconds (0.01f);
		}
		
		// Keeps the accumulated sum as the final total instead of the per-step increment.
		totalPoints = acc;

		continueButton.interactable = true;
		twitterButton.interactable = true;
		facebookButton.interactable = true;
		
		// The status is written before the credit request, so hasSetBossStatus is already true
		// when the success callback checks it.
		SetBossStatus ();
		AddEventPoints ((int)(float)eventPoints);
	}

	private void AddEventPoints (int points) {
		// Without a connection or a PlayFab session nothing is credited, and the earned points are
		// only shown.
		if (InternetChecker.IsConnected (true) && PlayFab.PlayFabClientAPI.IsClientLoggedIn ()) {
			PlayFab.PlayFabClientAPI.AddUserVirtualCurrency (
				new PlayFab.ClientModels.AddUserVirtualCurrencyRequest {
				VirtualCurrency = StoreController.EP,
				Amount = points
			},
				OnVirtualCurrencySuccesful,
				OnVirtualCurrencyFailed);
		} else {
			return;
		}
	}
	
	private void OnVirtualCurrencyFailed(PlayFab.PlayFabError error) {}
	/// <summary>
	/// Writes the status if it has not been written yet, then reports the change to the back end
	/// and to GameAnalytics as an event-point source.
	/// </summary>
	private void OnVirtualCurrencySuccesful(PlayFab.ClientModels.ModifyUserVirtualCurrencyResult result) {
		if (!hasSetBossStatus) {
			SetBossStatus ();
		}
		BackEndManager.SendEventVirtualCurrencyModified ();
		GameAnalytics.NewResourceEvent (GAResourceFlowType.Source, StoreController.EP, result.BalanceChange, "boss", "bosspoints");
	}

	/// <summary>
	/// Credits extra points and counts the total row up from its current text. Example: "1502" plus
	/// 50 rises by 5 per 0.05 s step to 1552.
	/// </summary>
	public IEnumerator AddPointsToTotal (float pointsToAdd) {
		AddEventPoints ((int)pointsToAdd);
		int step = 10;
		float acc = float.Parse (dataText5_0.text);
		
		AnimateText (dataText5_0.gameObject);
		pointsToAdd /= step;
		
		for (int i = 0; i < step; i++) {
			acc += pointsToAdd;
			dataText5_0.text = acc.ToString ("F0");
			yield return new WaitForSeconds (0.05f);
		}
	}

	private void AnimateText (GameObject go) {
		// Four yoyo loops of 0.1 s grow, shrink, grow and shrink, so the text ends at its starting
		// scale after 0.4 s.
		go.transform.DOScale (1.5f, 0.1f).SetLoops (4, LoopType.Yoyo);
	}

	#endregion

	#region Map stuff
	/// <summary>
	/// Picks one map index from the boss id and uses it for both the background sprite and the sea
	/// skeleton data. Example: BossID 0 gives map 4, background sprite 4 and
	/// "Atlas/Sea/mar_mundo_4_SkeletonData".
	/// </summary>
	private void SetupMap () {
		backgroundSR = transform.FindChild ("GameBackground").GetComponent <SpriteRenderer>();

		// Parte del background
		int map = 0;
	
		if (BossID == 0) {map = 4;}
		else if (BossID == 1) {map = 1;}
		else if (BossID == 2) {map = 2;}
		else {map = 0;}

		backgroundSR.sprite = backgroundSprites [map];
		// Acaba

		SkeletonDataAsset sda = Resources.Load ("Atlas/Sea/mar_mundo_" + map + "_SkeletonData") as SkeletonDataAsset;
		
		for (int i = 0; i < wavesSkelAnim.Length; i++) {
			wavesSkelAnim[i] = transform.FindChild ("Sea/wave " + i).GetComponent <SkeletonAnimation> ();
			wavesSkelAnim[i].skeletonDataAsset = sda;
			// Reset rebuilds each wave skeleton from the newly assigned data asset.
			wavesSkelAnim[i].Reset ();
		}
	}
	#endregion

	#region Controller methods
	/// <summary>
	/// Drops only the references; the minion objects stay in the scene and minionCount keeps its
	/// value.
	/// </summary>
	public void ClearMinionList () {
		minionList.Clear ();
	}
	#endregion

	#region Events
	/// <summary>
	/// Debug builds return 1 so fights can be finished quickly; otherwise it is twenty times the
	/// tap damage, e.g. 3.5 gives 70.
	/// </summary>
	public double CalculateHitpoints () {
		if (Debug.isDebugBuild) { // Debug hitpoints
			return 1;
		}

		return TapDamage * 20;
	}

	private void OnClickFightWithGems () {
		// Disabled at once so repeated taps cannot start overlapping purchases while requests are
		// pending.
		replayButton.interactable = false;	
		if (InternetChecker.IsConnected (true) && PlayFab.PlayFabClientAPI.IsClientLoggedIn ()) {
			BuyConfirmation.ShowLoading (true);
			PlayFab.ClientModels.GetUserCombinedInfoRequest request = new PlayFab.ClientModels.GetUserCombinedInfoRequest ();
			request.GetVirtualCurrency = true;
			// Chain: fetch balances, then SubtractVC checks the gem balance and subtracts the
			// cost. Each failure re-enables the button and hides the loading indicator.
			PlayFab.PlayFabClientAPI.GetUserCombinedInfo (request, SubtractVC, GetInfoFailed);
		} else {
			replayButton.interactable = true;
			replayButton.transform.DOShakeScale (0.6f, 0.5f, 10, 90f, true);
		}
	}

	private void GetInfoFailed (PlayFab.PlayFabError error) {
		replayButton.interactable = true;
		BuyConfirmation.ShowLoading (false);
		replayButton.transform.DOShakeScale (0.6f, 0.5f, 10, 90f, true);
	}

	private void SubtractVC (PlayFab.ClientModels.GetUserCombinedInfoResult result) {
		// Compares the fetched gem balance with the replay cost; a short balance re-enables the
		// button and shakes it.
		if (result.VirtualCurrency[StoreController.VC] >= this.gemsCost) {
			PlayFab.PlayFabClientAPI.SubtractUserVirtualCurrency (new PlayFab.ClientModels.SubtractUserVirtualCurrencyRequest {
				Amount = this.gemsCost,
				VirtualCurrency = StoreController.VC
			},
				OnSubstractedVirtualCurrency,
				OnSubstractionFailed
			);
		} else {
			replayButton.interactable = true;
			BuyConfirmation.ShowLoading (false);
			replayButton.transform.DOShakeScale (0.6f, 0.5f, 10, 90f, true);
		}
	}

	private void OnSubstractionFailed (PlayFab.PlayFabError error) {
		replayButton.interactable = true;
		BuyConfirmation.ShowLoading (false);
	}

	/// <summary>
	/// After paying, this records the current outcome, which is the non-defeated status while the
	/// boss stands, and loads scene 1 asynchronously to restart the fight.
	/// </summary>
	private void OnSubstractedVirtualCurrency (PlayFab.ClientModels.ModifyUserVirtualCurrencyResult result) {
		GameAnalytics.NewDesignEvent ("Events:Shichibukai:ReplayFight");
		BackEndManager.SendEventVirtualCurrencyModified ();
		BuyConfirmation.ShowLoading (false);
		SetBossStatus ();
		Application.LoadLevelAsync (1);
	}

	#endregion

	public void OnDestroy () {
		// Forces a full garbage collection whenever this controller is destroyed, such as when the
		// scene is unloaded.
		System.GC.Collect ();
	}
}
