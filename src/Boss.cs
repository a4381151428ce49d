/*
 * Runs one boss fight on a Spine skeleton. On Start it reads the boss ID from the S_Controller on
 * the "Game" object and finds the numbered armor bones and a weak-spot bone. It then builds the HP
 * and time sliders, an invisible tap area and a smoke effect under the boss canvas, and loops the
 * spawn animation with the timer paused. Every track completion goes through
 * SetUpAnimationComplete, which drives an idle, idle-to-block, block, block-to-idle cycle, and
 * ChangeAnimation reschedules itself while idle. DamageBoss applies hits according to State and
 * ends the fight at zero hitpoints, while UpdateTimeSlider ends it when the TimerController runs
 * out; both paths pause the timer and hand over to S_Controller's pause screen.
 */
using UnityEngine;
using System.Collections;
using Spine;
using Spine.Unity;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;
using DG.Tweening;


public class Boss : MonoBehaviour {

	//Animation Constants
	public const string a_SPAWN = "Spawn";
	public const string a_DIE = "Die";
	public const string a_IDLE = "Idle";
	public const string a_IDLE_TO_BLOCK = "Idle_to_Block";
	public const string a_BLOCK_TO_IDLE = "Block_to_Idle";
	public const string a_BLOCK = "Block";
	public const string a_BLOCK_HURT_0 = "Block_Hurt0";
	public const string a_BLOCK_HURT_1 = "Block_Hurt1";
	public const string a_HURT = "Hurt";
	public const string a_ARMOR = "Armor";

	//Animation variables
	private SkeletonAnimation skelAnim;
	/// <summary>
	/// Loop flag for LookForArmorParts; it is cleared at the first missing armor bone and never set
	/// again, so the scan runs once.
	/// </summary>
	private bool check_for_parts = true;
	private string playedAnimation = "IDLE";
	/// <summary>
	/// Percent chance, compared with a whole-number roll of 0 to 99, that the boss keeps idling.
	/// From 95 it falls to 70 on first entering idle, and each later switch into idle lowers it by
	/// 25 again. Starting a block resets it to 100, which PlayIdleAnimation then lowers to 75.
	/// </summary>
	private float initialIdleChance = 100f;
	private float idleChance = 95f;

	private List<ArmorPiece> armor_pieces;
	private WeakPiece weakPiece;

	private Canvas bossCanvas;
	private int bossID;

	private bool isBlocking;
	/// <summary>
	/// Number of armor pieces found on the skeleton, fixed after the scan and used as the bound for
	/// every armor loop. remainingParts starts equal to it, and when it is zero ChangeAnimation
	/// never chooses to block.
	/// </summary>
	private int numArmorParts = 0;
	private int remainingParts;
	public enum States {
		IDLE,
		BLOCK,
		WEAK,
		IDLE_TO_BLOCK,
		BLOCK_TO_IDLE,
		SPAWN,
		DIE
	};
	/// <summary>
	/// Current phase, set together with playedAnimation whenever track 0 changes; DamageBoss reads
	/// it to decide whether a tap is blocked, a weak-spot hit, a normal hit or ignored.
	/// </summary>
	private States state;
	public States State{ get{ return state; } set{ state = value; } }


	//Health variables
	private Slider hpSlider;
	private Slider timeSlider;
	private double hitpoints;
	private double maxHitpoints;
	public double Hitpoints{ get { return hitpoints; } set{ hitpoints = value; } }
	public double MaxHitpoints{  get{ return maxHitpoints; } set{  maxHitpoints = value; } }

	public Slider HpSlider{ get { return hpSlider; } set { hpSlider = value; } }
	public Slider TimeSlider{ get { return timeSlider; } set { timeSlider = value; } }
	public Canvas BossCanvas { get { return bossCanvas; } set { bossCanvas = value; } }

	//GetterSetters
	public string PlayedAnimation{ get {return playedAnimation; } set{ playedAnimation = value; } }
	public int RemainingParts{ get { return remainingParts; }  set { remainingParts = value; } }
	public int BossID{ get { return bossID; }  set { bossID = value; } }

	private Button actionButton;
	private Image actionButtonImage;

	private TextsManager tm;
	public TextsManager TextManager { get { return tm; } set { tm = value; } }

	public bool IsBlocking {
		get { return isBlocking; }
		set { isBlocking = value; }
	}

	private TimerController tc;

	private S_Controller s_controller;

	private GameObject smokeGO;
	public GameObject SmokeGO { get { return smokeGO; } set { smokeGO = value; } }


	// Use this for initialization
	void Start () {
		// The controller is resolved first because Init and SetUpBoss read the boss ID, hitpoints
		// and attack flags from it.
		s_controller = GameObject.Find ("Game").GetComponent<S_Controller> ();
		Init (s_controller.BossID);
	}

	void Init(int id) {
		bossID = id;
		tm = GameObject.Find ("Game").GetComponent<TextsManager> ();
		tc = GameObject.Find ("Game").GetComponent<TimerController> ();
		// Pausing here holds the fight clock during the spawn animation; the first spawn
		// completion unpauses it.
		tc.Pause = true;

		if (armor_pieces == null) {
			armor_pieces = new List<ArmorPiece> ();
		}

		skelAnim = gameObject.GetComponent<SkeletonAnimation> ();

		bossCanvas = gameObject.transform.FindChild ("Canvas").GetComponent<Canvas> ();

		// Order matters: the armor scan needs skelAnim and bossID, and SetUpBoss creates the
		// TimeSlider that ShowSlidersUI hides below.
		LookForArmorParts ();
		SetUpBoss ();
		LookForWeakPart ();

		skelAnim.state.Complete += SetUpAnimationComplete;

		ShowSlidersUI (false);

		// Spawn loops, so Complete keeps firing at its end; on the first completion
		// ChangeAnimation replaces it with idle or idle-to-block.
		skelAnim.state.SetAnimation (0, a_SPAWN, true);
		playedAnimation = a_SPAWN;
		State = States.SPAWN;
	}

	void Update() {
		UpdateTimeSlider ();
	}

	private void AnimateBoss() {
		float pick = Random.Range (0, 100);
		if (playedAnimation == a_IDLE_TO_BLOCK) {
			MakeBossActive (true);
			skelAnim.state.SetAnimation (0, a_BLOCK, false);
			playedAnimation = a_BLOCK;
			State = States.BLOCK;
		} else if (playedAnimation == a_BLOCK) {
			MakeBossActive (false);
			skelAnim.state.SetAnimation (0, a_BLOCK_TO_IDLE, false);
			playedAnimation = a_BLOCK_TO_IDLE;
			State = States.BLOCK_TO_IDLE;
		} else if (pick < idleChance || playedAnimation == a_BLOCK_TO_IDLE || remainingParts == 0) {
			idleChance -= 25f;
			skelAnim.state.SetAnimation (0, a_IDLE, true);
			playedAnimation = a_IDLE;
			State = States.IDLE;
		} else {
			idleChance = initialIdleChance;
			skelAnim.state.SetAnimation (0, a_IDLE_TO_BLOCK, false);
			playedAnimation = a_IDLE_TO_BLOCK;
			State = States.IDLE_TO_BLOCK;
		}
	}

	/// <summary>
	/// Handles completions on every track, dispatching on the name of the track-0 animation. Spawn
	/// starts the fight, idle-to-block moves into the looping block, and each block loop ends the
	/// block with a 90 percent chance. Block-to-idle resumes idling. A hurt finishing on track 1
	/// re-runs the same dispatch for whatever track 0 is playing. The setup-pose reset restores the
	/// default attachments, so CheckAttachments at the end hides broken armor again.
	/// </summary>
	private void SetUpAnimationComplete(Spine.AnimationState state, int trackIndex, int loopCount) {
			skelAnim.skeleton.SetToSetupPose ();
			if (skelAnim.AnimationName == a_SPAWN) {
				tc.Pause = false;
				ChangeAnimation ();
				for (int i = 0; i < numArmorParts; i++) {
					armor_pieces [i].ShowPiece (true);
				}
				ShowSlidersUI (true);
			} else if (skelAnim.AnimationName == a_IDLE_TO_BLOCK) {
				PlayBlockAnimation ();

			} else if (skelAnim.AnimationName == a_BLOCK) {
				if (CheckIfStopBlocking ()) {
					PlayBlockToIdleAnimation ();
				}
			} else if (skelAnim.AnimationName == a_BLOCK_TO_IDLE) {
				PlayIdleAnimation ();
			} 
			CheckAttachments ();
	}

	/// <summary>
	/// A roll below idleChance, or no armor left, keeps the boss idle and reschedules this method
	/// in 1.5 s. Only a switch from another animation into idle clears tracks and lowers
	/// idleChance. Any other roll starts idle-to-block, resets idleChance and does not reschedule,
	/// leaving the cycle to completion events. Example: from spawn with 95, a roll of 40 enters
	/// idle and sets 70; a later roll of 70 or more starts a block.
	/// </summary>
	private void ChangeAnimation() {
		float pick = Random.Range (0, 100);
		if (pick < idleChance || remainingParts == 0) {
			if (playedAnimation != a_IDLE) {
				skelAnim.state.ClearTracks ();
				idleChance -= 25f;
				skelAnim.state.SetAnimation (0, a_IDLE, true);
				playedAnimation = a_IDLE;
				State = States.IDLE;
			}
			Invoke ("ChangeAnimation", 1.5f);
		} else {
			skelAnim.state.ClearTracks ();
			idleChance = initialIdleChance;
			skelAnim.state.SetAnimation (0, a_IDLE_TO_BLOCK, false);
			playedAnimation = a_IDLE_TO_BLOCK;
			State = States.IDLE_TO_BLOCK;
		}
	}

	private bool CheckIfStopBlocking() {
		float stopChance = Random.Range (0, 100);
		// The roll is 0 to 99, so 90 of the 100 outcomes end the block after the current block
		// loop.
		if (stopChance < 90f) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Re-enters idle after block-to-idle and restarts the 1.5 s ChangeAnimation loop, which
	/// stopped when the block began.
	/// </summary>
	private void PlayIdleAnimation() {
		idleChance -= 25f;
		skelAnim.state.SetAnimation (0, a_IDLE, true);
		playedAnimation = a_IDLE;
		State = States.IDLE;
		Invoke ("ChangeAnimation", 1.5f);
	}

	private void PlayBlockAnimation() {
		// The tap area and weak spot accept input only while blocking; the block-to-idle and death
		// animations switch both off again.
		MakeBossActive (true);
		weakPiece.MakePartActive (true);
		skelAnim.state.SetAnimation (0, a_BLOCK, true);
		playedAnimation = a_BLOCK;
		State = States.BLOCK;
	}

	private void PlayBlockToIdleAnimation() {
		MakeBossActive (false);
		weakPiece.MakePartActive (false);
		skelAnim.state.SetAnimation (0, a_BLOCK_TO_IDLE, false);
		playedAnimation = a_BLOCK_TO_IDLE;
		State = States.BLOCK_TO_IDLE;
	} 

	private void PlayDeathAnimation() {
		MakeBossActive (false);
		weakPiece.MakePartActive (false);
		// Cancelling the pending ChangeAnimation keeps the idle loop from overwriting Die. Tracks
		// are cleared and the pose is reset before broken armor is hidden again.
		CancelInvoke ("ChangeAnimation");
		skelAnim.state.ClearTracks ();
		skelAnim.skeleton.SetToSetupPose ();
		CheckAttachments ();
		skelAnim.state.SetAnimation (0, a_DIE, false);
		playedAnimation = a_DIE;
		State = States.DIE;
		for (int i = 0; i < numArmorParts; i++) {
			armor_pieces [i].ShowPiece (false);
		}
		StartCoroutine (ShowPauseScreen ());
	}

	/// <summary>
	/// Waits _time seconds (3 after death, 1 after the timer runs out), then hides the timer and
	/// sliders and starts S_Controller's ShowPauseScreen coroutine by name with true.
	/// </summary>
	IEnumerator ShowPauseScreen(int _time = 3) {
		yield return new WaitForSeconds (_time);
		tc.HideTimer ();
		ShowSlidersUI (false);
		s_controller.StartCoroutine ("ShowPauseScreen", true);
	}

	/// <summary>
	/// Each armor piece plays on its own track, two past the base track 0 and the hurt track 1:
	/// piece 0 plays "Armor0" on track 2, piece 1 plays "Armor1" on track 3.
	/// </summary>
	public void AnimateArmor(int id) {				
		skelAnim.state.SetAnimation (id + 2, a_ARMOR + id, false);				
	}

	public void PlayAnimation(string anim, int track) {
		skelAnim.state.SetAnimation (track, anim, false);
	}

	public void PlaySmoke() {
		smokeGO.GetComponent<SkeletonAnimation> ().state.SetAnimation (0, a_IDLE, false);
	}

	/// <summary>
	/// Runs every frame and shows the remaining time as a 0 to 1 fraction, so 15 of 30 gives 0.5.
	/// At zero, pausing the timer first makes the ending branch run once; it marks the boss as not
	/// defeated and opens the pause screen after 1 s.
	/// </summary>
	public void UpdateTimeSlider() {
		if (!tc.Pause) {
			TimeSlider.value = tc.Time / tc.MaxTime;
		}
		if (tc.Time <= 0f && !tc.Pause) {
			tc.Pause = true;
			s_controller.BossDefeated = false;
			ShowSlidersUI (false);
			StartCoroutine (ShowPauseScreen (1));
		}
	}

	public void ShowSlidersUI(bool flag) {
		// Toggling the parent shows or hides the whole instantiated slider object, HP bar
		// included.
		TimeSlider.transform.parent.gameObject.SetActive (flag);
	}

	void SetUpBoss() {
		GameObject slidersPrefab = Resources.Load ("Prefabs/Shichibukai/BossSlider") as GameObject;	
		GameObject sliders = Instantiate (slidersPrefab);
		sliders.transform.SetParent (BossCanvas.transform);
		// Relies on the prefab's child order: index 1 is the time bar and index 2 is the HP bar.
		TimeSlider = sliders.transform.GetChild (1).GetComponent<Slider> ();
		HpSlider = sliders.transform.GetChild (2).GetComponent<Slider> ();

		// Hitpoints are 6.5 times the controller's value. Both sliders use normalized 0 to 1
		// values, so damage sets the HP bar to Hitpoints / MaxHitpoints.
		Hitpoints = MaxHitpoints = s_controller.CalculateHitpoints () * 6.5;
		HpSlider.maxValue = HpSlider.value = 1;
		TimeSlider.maxValue = TimeSlider.value = 1;

		GameObject areaButtonPrefab = Resources.Load ("Prefabs/Shichibukai/Boss " + BossID + "/ActiveAreaButton") as GameObject;
		GameObject areaButton = Instantiate (areaButtonPrefab);
		areaButton.name = "AreaButton";
		areaButton.transform.SetParent (BossCanvas.transform);
		actionButton = areaButton.GetComponent<Button> ();
		actionButtonImage = areaButton.GetComponent<Image> ();
		// The area button is fully transparent but still takes raycasts while active, so it acts
		// as an invisible hit zone over the boss.
		Color col = actionButton.GetComponent<Image> ().color;
		col.a = 0f;
		actionButton.GetComponent<Image> ().color = col;
		MakeBossActive (false);

		// Taps count only while S_Controller allows attacking, and they reach DamageBoss as
		// ordinary, non-weak-spot hits.
		areaButton.GetComponent<Button> ().onClick.AddListener (() => {
			if (s_controller.PlayerCanAttack) {
				DamageBoss ();
			}
		});

		GameObject smokePrefab = Resources.Load ("Prefabs/Shichibukai/Common/SmokeAnimation") as GameObject;	
		SmokeGO = Instantiate (smokePrefab);
		SmokeGO.transform.SetParent (BossCanvas.transform);		
	}

	public void MakeBossActive(bool flag) {
		actionButton.interactable = flag;
		actionButtonImage.raycastTarget = flag;
	}

	/// <summary>
	/// While blocking, a body hit deals nothing and costs the player 1 s of time, and a weak-spot
	/// hit deals 1.5 times TapDamage. In any other state except the two block transitions, a hit
	/// deals TapDamage and plays Hurt on track 1; during the transitions it does nothing. Example:
	/// TapDamage 10 on the weak spot takes 100 hitpoints to 85 and the bar to 0.85.
	/// </summary>
	public void DamageBoss(bool hitWeakPart = false) {
		double score = s_controller.TapDamage;
		if (state == States.BLOCK && !hitWeakPart) {
			PlayAnimation (a_BLOCK_HURT_0, 1);
			tc.AddTime (-1f);
			TextManager.InstantiateText(-1, this.gameObject.transform.localPosition, TextsManager.TYPE.BLOCK_HIT);
		} else if (state == States.BLOCK && hitWeakPart) {
			PlayAnimation (a_BLOCK_HURT_1, 1);			
			// The weak-spot number appears at the weak bone's skeleton world position rather than
			// at the boss position.
			Vector3 posicion = new Vector3 (weakPiece.PieceBone.worldX, weakPiece.PieceBone.worldY, 0);
			TextManager.InstantiateText (score, posicion, TextsManager.TYPE.WEAK_SPOT_HIT);
			Hitpoints -= score * 1.5;
			hpSlider.value = (float)(Hitpoints / MaxHitpoints);
		} else if (state != States.BLOCK_TO_IDLE && state != States.IDLE_TO_BLOCK){
			TextManager.InstantiateText (score, this.gameObject.transform.localPosition, TextsManager.TYPE.NORMAL_HIT);
			Hitpoints -= score;
			hpSlider.value = (float)(Hitpoints / MaxHitpoints);
			skelAnim.state.SetAnimation (1, a_HURT, false);
		}
		// The timer is paused first so UpdateTimeSlider cannot also end the fight; then a win is
		// recorded and the death sequence plays.
		if(Hitpoints <= 0) {
			tc.Pause = true;
			s_controller.BossDefeated = true;
			PlayDeathAnimation ();
		}
	}

	/// <summary>
	/// Finds armor by bone name, counting up from 0 until the first missing index: for boss 2 it
	/// tries s_2_b_armor0, s_2_b_armor1 and so on, stopping at the gap. Each bone found gets an
	/// ArmorPiece on this object, a button from the shared prefab and the region attachment with
	/// the same index, then SetUp with that index, so list position equals piece index.
	/// </summary>
	private void LookForArmorParts () {	
		while (check_for_parts) {
			Bone armor = skelAnim.skeleton.FindBone ("s_" + BossID + "_b_armor" + numArmorParts);
			if (armor != null) {				
				armor_pieces.Add (gameObject.AddComponent<ArmorPiece> ());
				armor_pieces [numArmorParts].Boss = this;				
				armor_pieces [numArmorParts].Bone = armor;				
				GameObject buttonPrefab = Resources.Load ("Prefabs/Shichibukai/ArmorPieceButton") as GameObject;	
				GameObject pieceButton = Instantiate (buttonPrefab);
				armor_pieces [numArmorParts].ArmorButton = pieceButton.GetComponent<Button> ();

				armor_pieces [numArmorParts].ArmorAttachment = (RegionAttachment)skelAnim.skeleton.GetAttachment ("s_" + BossID + "_s_armor" + numArmorParts, "s_" + BossID + "_a_armor" + numArmorParts);
				armor_pieces [numArmorParts].SetUp (numArmorParts);				
				numArmorParts++;
			} else {
				check_for_parts = false;
			}
		}

		remainingParts = numArmorParts;		

	}

	/// <summary>
	/// Sets up the single weak spot like an armor piece, using the bone, slot and attachment names
	/// ending in _weak and the same button prefab.
	/// </summary>
	private void LookForWeakPart() {
		gameObject.AddComponent<WeakPiece> ();
		weakPiece = gameObject.GetComponent<WeakPiece> ();
		weakPiece.Boss = this;
		weakPiece.PieceBone = skelAnim.skeleton.FindBone ("s_" + BossID + "_b_weak");
		GameObject buttonPrefab = Resources.Load ("Prefabs/Shichibukai/ArmorPieceButton") as GameObject;	
		GameObject pieceButton = Instantiate (buttonPrefab);
		weakPiece.PieceButton = pieceButton.GetComponent<Button> ();

		weakPiece.PieceAttachment = (RegionAttachment)skelAnim.skeleton.GetAttachment ("s_" + BossID + "_s_weak", "s_" + BossID + "_a_weak");
		weakPiece.SetUp ();
	}

	public void RemoveArmorAttachment(int _bossID, int _pieceID) {
		// Clears the slot at once. The next completion's setup pose restores it, and
		// CheckAttachments clears it again only if that piece's Hitpoints are 0 or below.
		skelAnim.skeleton.SetAttachment ("s_" + _bossID + "_s_armor" + _pieceID, null);
	}
	/// <summary>
	/// Hides the slot of each armor piece whose Hitpoints are 0 or below; it has to follow any
	/// setup-pose reset.
	/// </summary>
	private void CheckAttachments() {
		for (int i = 0; i < numArmorParts; i++) {
			if (armor_pieces [i].Hitpoints <= 0 ) {
				skelAnim.skeleton.SetAttachment("s_" + BossID + "_s_armor" + i, null);
			}
		}
	}	

	public void OnDestroy() {
		// Cancels the pending self-rescheduled ChangeAnimation call.
		CancelInvoke ("ChangeAnimation");
	}

}
