/*
 * Runs one mission card. It picks or restores a goal, listens to the one gameplay event that
 * advances it, shows progress on a slider and pays a reward when the player taps the card.
 * CreateRandomMission or LoadMission sets missionType and calls SubscribeToMissionType, which
 * fixes the goal, reward type and slider, hooks the matching static event and checks for
 * completion at once. Each event handler adds to completionValue and calls CheckMissionCompleted,
 * which unhooks the handler and calls MissionCompleted when the goal is met. GiveReward or
 * CompleteWithoutReward fades the card out, and DeleteButton resets it and raises
 * OnMissionCompleted. Init must run first, because every other method uses the children and
 * manager it caches.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;
using Global;

using CodeStage.AntiCheat.ObscuredTypes;
using GameAnalyticsSDK;

public class Mission : MonoBehaviour {

	/// <summary>
	/// Within this class, GEMS can arrive only through LoadMission's rewardT, because the random
	/// and fixed choices below give MONEY or BOXES.
	/// </summary>
	public enum REWARD_TYPE{
		MONEY,
		GEMS,
		BOXES
	}

	/// <summary>
	/// When set, CreateRandomMission still draws a random type but then replaces it with
	/// MissionManager.sMissionType.
	/// </summary>
	public bool forceMissionType;
	/// <summary>
	/// One cached half-second wait, reused by every DeleteButton run.
	/// </summary>
	WaitForSeconds shortWait = new WaitForSeconds(.5f); 
	public delegate void OnMissionComplete(Mission mission);
	/// <summary>
	/// Raised from DeleteButton after the card has been reset and hidden, passing this instance.
	/// </summary>
	public static event Mission.OnMissionComplete OnMissionCompleted;

	public delegate void TutorialMission1(TutorialManager.TUTORIAL_TYPES index);
    /// <summary>
    /// Raised by SendTutorialEvent with TUT_MISSIONS1 when a mission completes while
    /// GetTutorialCompleted(8) is false.
    /// </summary>
    public static event Mission.TutorialMission1 tutorialMission1;

    string tweenName = string.Empty;
	/// <summary>
	/// True only while LoadMission runs, so SubscribeToMissionType keeps a saved goal above zero
	/// instead of drawing a new one.
	/// </summary>
	bool isMissionLoaded = false;
	public bool isMissionCompleted = false;
	/// <summary>
	/// Set from the save in LoadMission. While it is true, SubscribeToMissionType keeps the saved
	/// reward type and SetReward keeps the saved quantity.
	/// </summary>
	public bool isMissionCompletedFromLoad = false;

	GameObject missionButtonPrefab;
	Transform missionCanvas;
	Text completionText;
	Text missionDescriptionText;
	Button rewardButton;
	Text getRewardText;
	Text prizeText;
	Slider completionSlider;
	Image sliderFill;
	Image backgroundImage;
	Image prizeImage;

	GameObject completeMissionImage;
	GameObject shineImage;
	GameObject rewardInfo;

	Sprite goldImage;
	Sprite gemImage;
	Sprite boxImage;

	Color normalColor;
	Color completeMissionColor;

	/// <summary>
	/// Count of MISSION_TYPE names, filled by Init and shared by every card because it is static.
	/// CreateRandomMission draws indices from 1 to numMissionTypes - 1 with it.
	/// </summary>
	public static int numMissionTypes = 0;

	/// <summary>
	/// Type indices that CreateRandomMission must not pick.
	/// </summary>
	List<MissionManager.MISSION_TYPE> missionsToAvoid = new List<MissionManager.MISSION_TYPE>();

	public MissionManager.MISSION_TYPE missionType;
	public double completionGoal;
	/// <summary>
	/// Progress toward completionGoal. CheckMissionCompleted clamps it to the goal, and
	/// DeleteButton resets it to 0 for the next mission.
	/// </summary>
	public double completionValue;

	MissionManager missionManager;

	public REWARD_TYPE rewardType;
	/// <summary>
	/// Anti-cheat wrapped amount. Reads cast it to double, and GiveReward truncates it to int for
	/// effects and currency.
	/// </summary>
	public ObscuredDouble rewardQuantity;
	
	/// <summary>
	/// Caches the card's UI pieces by child index, so the prefab must keep this order: 0 shine, 1
	/// background, 2 description, 3 reward info (its child 0 is the image, child 1 the text), 4
	/// slider, 5 completion image, 6 reward button. It also needs a scene object named
	/// MissionsManager. It leaves the button disabled until completion and starts the background
	/// half-transparent.
	/// </summary>
	public void Init(Transform missionCanvas, GameObject missionButton, Sprite gold, Sprite gem, Sprite box){
		this.missionCanvas = missionCanvas;

		backgroundImage = this.transform.GetChild(1).GetComponent<Image>();
		shineImage = this.transform.GetChild(0).gameObject;

		missionDescriptionText = this.transform.GetChild(2).GetComponent<Text>();

		this.completionSlider = this.transform.GetChild(4).GetComponent<Slider>();
		this.sliderFill = this.completionSlider.transform.GetChild(1).GetChild(0).GetComponent<Image>();
		this.completionText = this.completionSlider.transform.GetChild(3).GetComponent<Text>();

		rewardButton = this.transform.GetChild(6).GetComponent<Button>();
		rewardInfo = this.transform.GetChild(3).gameObject;
		prizeImage = rewardInfo.transform.GetChild(0).GetComponent<Image>();
		prizeText = rewardInfo.transform.GetChild(1).GetComponent<Text>();
		completeMissionImage = this.transform.GetChild(5).gameObject;

		missionManager = GameObject.Find("MissionsManager").GetComponent<MissionManager>();

		goldImage = gold;
		gemImage = gem;
		boxImage = box;

		this.prizeImage.sprite = gemImage;
		this.rewardInfo.SetActive(false);

		// Each Init call adds another listener, so a second Init on the same card makes one tap
		// run GiveReward twice.
		rewardButton.onClick.AddListener(() => {GiveReward();});
		rewardButton.interactable = false;

		completionSlider.value = 0f;

		this.backgroundImage.CrossFadeAlpha(.5f, .1f, true);
		// The two parsed colours are the slider fill for a running mission and for a completed
		// one. MissionCompleted switches to the second, and DeleteButton restores the first.
		ColorUtility.TryParseHtmlString("#3982C4FF", out this.normalColor);
		ColorUtility.TryParseHtmlString("#36CFFFFF", out this.completeMissionColor);

		numMissionTypes = Enum.GetNames(typeof(MissionManager.MISSION_TYPE)).Length;
	}

	/// <summary>
	/// Static events hold a reference to this card's handler, so the handler is removed when the
	/// card is destroyed.
	/// </summary>
	void OnDestroy(){
		UnSubscribeToMissionType();
	}

	/// <summary>
	/// Draws a fresh mission: a random type outside the avoid list, then a goal and reward type
	/// from SubscribeToMissionType, because isMissionLoaded is false here. completionValue is not
	/// reset here, so the card relies on DeleteButton having set it to 0, or on being new.
	/// </summary>
	public void CreateRandomMission(List<MissionManager.MISSION_TYPE> avoidMissions = null){
		int missionTypeIndex = 0;
		bool avoid = false;
		
		this.rewardInfo.SetActive(false);
		
		// Duration 0 sets the scale back to 1 instantly.
		this.backgroundImage.transform.DOScale(1f, 0f);
		
		// With no list given, the four defaults are appended to the list kept from earlier calls;
		// repeated entries only repeat the same comparison below. A given list is stored as the
		// same reference, so later changes by the caller affect this card.
		if(avoidMissions == null){
			this.missionsToAvoid.Add(MissionManager.MISSION_TYPE.ACCUMULATE_MONEY);
			this.missionsToAvoid.Add(MissionManager.MISSION_TYPE.OPEN_CHESTS);
			this.missionsToAvoid.Add(MissionManager.MISSION_TYPE.ROLL_ROULETTE);
			this.missionsToAvoid.Add(MissionManager.MISSION_TYPE.GET_BOXES);
		}
		else{
			this.missionsToAvoid = avoidMissions;
		}
		
		// Redraws until the index is outside missionsToAvoid. Unity's int Random.Range excludes
		// its upper bound, so with 10 types the draw is 1 to 9 and index 0 is never picked. At
		// least one index in that span must be outside the list, or the loop never exits.
		do{
			avoid = false;
			missionTypeIndex = UnityEngine.Random.Range(1, numMissionTypes);
			
			for(int i = 0; i < missionsToAvoid.Count; i++){
				if(missionTypeIndex == (int)missionsToAvoid[i]){
					avoid = true;
				}
			}
		}while(avoid);



		if(!forceMissionType)
			this.missionType = (MissionManager.MISSION_TYPE)missionTypeIndex;
		else
			this.missionType = MissionManager.sMissionType;

		// Subscribing before the card is shown means a goal of 0 or less completes the card inside
		// this call.
		SubscribeToMissionType();

		this.gameObject.SetActive(true);
		
		ShowButton();
		
	}
	/// <summary>
	/// Restores a saved mission. isMissionLoaded is true only around SubscribeToMissionType, so a
	/// saved goal above zero is kept. rewardType and rewardQuantity are set before that call
	/// because SubscribeToMissionType and, on completion, SetReward replace them only when
	/// isMissionCompletedFromLoad is false. A saved mission already at its goal completes during
	/// the call and keeps its saved reward.
	/// </summary>
	public void LoadMission(MissionManager.MISSION_TYPE type, REWARD_TYPE rewardT, double rewardQ, double completionValue, double completionGoal, bool isCompleted){
		this.isMissionLoaded = true;
		
		this.isMissionCompletedFromLoad = isCompleted;
		this.completionGoal = completionGoal;
		this.completionValue = completionValue;
		
		this.rewardInfo.SetActive(false);
		
		this.missionType = type;
		
		this.gameObject.SetActive(true);
		
		ShowButton();
		
		this.rewardType = rewardT;
		this.rewardQuantity = rewardQ;

		
		SubscribeToMissionType();
		
		this.isMissionLoaded = false;
	}
	
	/// <summary>
	/// n runs from 0 to 99. Values 0 to 25 give BOXES (26 of 100 draws) and 26 to 99 give MONEY, so
	/// this never yields GEMS.
	/// </summary>
	REWARD_TYPE GetRandomRewardType(){
		int n = UnityEngine.Random.Range(0, 100);
		REWARD_TYPE reward = REWARD_TYPE.MONEY;

		if(n >= 0 && n <= 25)
			reward = REWARD_TYPE.BOXES;
		else if(n > 25 && n <= 100)
			reward = REWARD_TYPE.MONEY;
		
		return reward;
	}
	
	/// <summary>
	/// Reads the current rewardType, so rewardType must be set before this is called. GEMS gives 2
	/// or 3, because the upper bound is excluded, and BOXES always gives 1.
	/// </summary>
	double GetRandomRewardQuantity(double completionGoal){
		double q = 0;

		switch(rewardType){
			
		case REWARD_TYPE.MONEY:
			q = GetMoneyRandomQuantity(completionGoal);
			break;
			
		case REWARD_TYPE.GEMS:
			q = UnityEngine.Random.Range(2, 4);
			break;
			
		case REWARD_TYPE.BOXES:
			q = 1;
			break;
			
		}
		
		return q;
	}
	
	/// <summary>
	/// Scales the money reward to the highest enemy coin value, using 3× and 6× that value as
	/// bounds. A draw of 1 or less becomes 2, then the result is rounded up. With a highest coin
	/// value of 10, a draw of 41.3 pays 42; a draw of 0.7 pays 2.
	/// </summary>
	double GetMoneyRandomQuantity(double completionGoal){
		double q = Global.GlobalMethods.GetRandomDouble(Global.GlobalMethods.GetHighestEnemyCoinValue() * 3, Global.GlobalMethods.GetHighestEnemyCoinValue() * 6);
		
		if(q <= 1)
			q = 2;
		
		return Math.Ceiling(q);
	}
	
	/// <summary>
	/// Shows the amount, formatted by Utils.ParseNumber, after a localized label, and picks the
	/// icon by rewardType.
	/// </summary>
	void SetRewardInfo(){
		prizeText.text = LM.GetText(Global.GlobalConstants.T_MISSIONS, 16) + ": " + Utils.ParseNumber((double)rewardQuantity);
		
		switch(rewardType){
			
		case REWARD_TYPE.MONEY:
			this.prizeImage.sprite = this.goldImage;
			break;
			
		case REWARD_TYPE.GEMS:
			this.prizeImage.sprite = this.gemImage;
			break;
			
		case REWARD_TYPE.BOXES:
			this.prizeImage.sprite = this.boxImage;
			break;
		}
	}
	
	/// <summary>
	/// A loaded mission that was already complete keeps its saved quantity. Every other completion
	/// draws a new one from the current rewardType.
	/// </summary>
	void SetReward(){
		if(!this.isMissionLoaded || !this.isMissionCompletedFromLoad){
			this.rewardQuantity = GetRandomRewardQuantity(this.completionGoal);
		}
		
		SetRewardInfo();
		
		this.rewardInfo.SetActive(true);
	}

	/// <summary>
	/// For each type this draws the goal unless a saved goal above zero is being restored, picks
	/// the reward type unless a completed mission is being restored, sets up the slider and text,
	/// and hooks one static event. Each hook removes the handler before adding it, so calling this
	/// twice does not add the handler twice. The final CheckMissionCompleted rewrites
	/// completionText with formatted numbers, replacing the raw ToString text set in each case.
	/// </summary>
	void SubscribeToMissionType(){
		switch (this.missionType) {
		case MissionManager.MISSION_TYPE.DAMAGE:

			// The goal scales with GameController.dpt, with bounds of 300× and 1000× it.
			if(!isMissionLoaded || this.completionGoal <= 0){
				this.completionGoal = GlobalMethods.GetRandomDouble(GameController.dpt * 300, GameController.dpt * 1000);
			}
			
			if(!this.isMissionCompletedFromLoad){
				this.rewardType = GetRandomRewardType();
			}
			
			this.completionSlider.maxValue = (float)this.completionGoal;
			this.completionSlider.value = (float)this.completionValue;
			this.completionText.text = this.completionValue.ToString() + " / " + this.completionGoal.ToString();
			this.missionDescriptionText.text = LM.GetText(Global.GlobalConstants.T_MISSIONS, 0) + " <color=yellow><b>" + Utils.ParseNumber(this.completionGoal) + "</b></color>  " + LM.GetText(Global.GlobalConstants.T_MISSIONS, 1);
			DamageSystem.OnTapDamageDealt -= new DamageSystem.TapDamageEvent(DamageDealt);
			DamageSystem.OnTapDamageDealt += new DamageSystem.TapDamageEvent(DamageDealt);
			break;
			
		case MissionManager.MISSION_TYPE.MAKE_MONEY:
			
			if(!isMissionLoaded || this.completionGoal <= 0){
				// Bounds of 30× and 100× the highest enemy coin value.
				this.completionGoal = Global.GlobalMethods.GetRandomDouble(Global.GlobalMethods.GetHighestEnemyCoinValue() * 30, Global.GlobalMethods.GetHighestEnemyCoinValue() * 100);
			}
			
			if(!this.isMissionCompletedFromLoad){
				this.rewardType = REWARD_TYPE.MONEY;
			}
			
			this.completionSlider.maxValue = (float)this.completionGoal;
			this.completionSlider.value = (float)this.completionValue;
			this.completionText.text = this.completionValue.ToString() + " / " + this.completionGoal.ToString();
			this.missionDescriptionText.text = LM.GetText(Global.GlobalConstants.T_MISSIONS, 2) + " <color=yellow><b>" + Utils.ParseNumber(this.completionGoal) + "</b></color> " + LM.GetText(Global.GlobalConstants.T_MISSIONS, 3);
			GameController.OnMoneyAdded -= new GameController.AddMoneyEvent(MoneyMade);
			GameController.OnMoneyAdded += new GameController.AddMoneyEvent(MoneyMade);
			break;
			
		case MissionManager.MISSION_TYPE.ACCUMULATE_MONEY:
			
			// moneyForfinalCalc keeps the real balance for the slider and progress.
			// moneyForTutorial is raised to 2 when the balance is 0 or less, so the goal is never
			// 0.
			double moneyForTutorial = GameController.money;
			double moneyForfinalCalc = GameController.money;
			if(moneyForTutorial <= 0){
				moneyForTutorial = 2;
			}
			
			if(!isMissionLoaded || this.completionGoal <= 0){
				// The goal lies between 2.25× and 3× the balance: with 100 money the bounds are
				// 225 and 300, and with no money they are 4.5 and 6.
				this.completionGoal = Global.GlobalMethods.GetRandomDouble(moneyForTutorial + (moneyForTutorial * 1.25), moneyForTutorial + (moneyForTutorial * 2));
			}		
			
			if(!this.isMissionCompletedFromLoad){
				this.rewardType = REWARD_TYPE.MONEY;
			}
			
			// The slider starts at the current balance rather than 0. completionValue is set to
			// the balance even for a loaded mission, so progress counts money added on top of it.
			this.completionSlider.minValue = Mathf.Floor((float)moneyForfinalCalc);
			this.completionSlider.maxValue = Mathf.Ceil((float)this.completionGoal);
			this.completionSlider.value = this.completionSlider.minValue;
			this.completionValue = moneyForfinalCalc;
			this.completionText.text = moneyForfinalCalc + " / " + Utils.ParseNumber(this.completionGoal);
			this.missionDescriptionText.text = LM.GetText(Global.GlobalConstants.T_MISSIONS, 4) + " <color=yellow><b>" + Utils.ParseNumber(this.completionGoal) + "</b></color> " + LM.GetText(Global.GlobalConstants.T_MISSIONS, 3);
			GameController.OnMoneyAdded -= new GameController.AddMoneyEvent(MoneyAccumulated);
			GameController.OnMoneyAdded += new GameController.AddMoneyEvent(MoneyAccumulated);
			break;
			
		case MissionManager.MISSION_TYPE.REACH_LEVEL:
			// World level 0 counts as 1.
			int defaultWorldLevel = LevelController.worldLevel == 0 ? 1 : LevelController.worldLevel;
			
			if(!isMissionLoaded || this.completionGoal <= 0){
				// The int Range excludes its upper bound, so at world level 3 the goal is 8 to 13.
				this.completionGoal = UnityEngine.Random.Range(5 + defaultWorldLevel, 11 + defaultWorldLevel);
			}
			
			if(!this.isMissionCompletedFromLoad){
				this.rewardType = GetRandomRewardType();
			}
			
			// Progress starts from the current level, overwriting any saved completionValue.
			this.completionSlider.minValue = (float)defaultWorldLevel;
			this.completionSlider.maxValue = (float)this.completionGoal;
			this.completionSlider.value = (float)defaultWorldLevel;
			this.completionValue = defaultWorldLevel;
			this.completionText.text = defaultWorldLevel + " / " + this.completionGoal.ToString();
			this.missionDescriptionText.text = LM.GetText(Global.GlobalConstants.T_MISSIONS, 5) + " <color=yellow><b>" + this.completionGoal.ToString() + "</b></color>";
			LevelController.OnLevelAdded -= new LevelController.AddLevelEvent(LevelReached);
			LevelController.OnLevelAdded += new LevelController.AddLevelEvent(LevelReached);
			break;
			
		case MissionManager.MISSION_TYPE.KILL_BOSS:
			
			if(!isMissionLoaded || this.completionGoal <= 0){
				// 1 or 2 bosses, because the upper bound is excluded.
				this.completionGoal = UnityEngine.Random.Range(1, 3);
			}
			
			if(!this.isMissionCompletedFromLoad){
				this.rewardType = GetRandomRewardType();
			}
			
			this.completionSlider.maxValue = (float)this.completionGoal;
			this.completionSlider.value = (float)this.completionValue;
			this.completionText.text = this.completionValue.ToString() + " / " + this.completionGoal.ToString();
			this.missionDescriptionText.text = LM.GetText(Global.GlobalConstants.T_MISSIONS, 6) + " <color=yellow><b>" + this.completionGoal.ToString() + "</b></color> " + LM.GetText(Global.GlobalConstants.T_MISSIONS, 7);
			DamageSystem.OnBossKilled -= new DamageSystem.KillBossEvent(BossKilled);
			DamageSystem.OnBossKilled += new DamageSystem.KillBossEvent(BossKilled);
			break;
			
		case MissionManager.MISSION_TYPE.KILL_ENEMIES:
			
			if(!isMissionLoaded || this.completionGoal <= 0){
				// 20 to 80 enemies.
				this.completionGoal = UnityEngine.Random.Range(20, 81);
			}
			
			if(!this.isMissionCompletedFromLoad){
				this.rewardType = GetRandomRewardType();
			}
			
			this.completionSlider.maxValue = (float)this.completionGoal;
			this.completionSlider.value = (float)this.completionValue;
			this.completionText.text = this.completionValue.ToString() + " / " + this.completionGoal.ToString();
			this.missionDescriptionText.text = LM.GetText(Global.GlobalConstants.T_MISSIONS, 6) + " <color=yellow><b>" + this.completionGoal.ToString() + "</b></color> " + LM.GetText(Global.GlobalConstants.T_MISSIONS, 8);
			DamageSystem.OnEnemyKilled -= new DamageSystem.KillEnemyEvent(EnemyKilled);
			DamageSystem.OnEnemyKilled += new DamageSystem.KillEnemyEvent(EnemyKilled);
			break;
			
		case MissionManager.MISSION_TYPE.OPEN_CHESTS:
			
			if(!isMissionLoaded || this.completionGoal <= 0){
				// 1 or 2 chests.
				this.completionGoal = UnityEngine.Random.Range(1, 3);
			}
			
			if(!this.isMissionCompletedFromLoad){
				this.rewardType = GetRandomRewardType();
			}
			
			this.completionSlider.maxValue = (float)this.completionGoal;
			this.completionSlider.value = (float)this.completionValue;
			this.completionText.text = this.completionValue.ToString() + " / " + this.completionGoal.ToString();

			this.missionDescriptionText.text = LM.GetText(Global.GlobalConstants.T_MISSIONS, 9) + " <color=yellow><b>" + this.completionGoal.ToString() + "</b></color> " + LM.GetText(Global.GlobalConstants.T_MISSIONS, 10);
			ChestEvent.OnChestPickedUp -= new ChestEvent.PickUpChestEvent(ChestPickedUp);
			ChestEvent.OnChestPickedUp += new ChestEvent.PickUpChestEvent(ChestPickedUp);
			break;
			
		case MissionManager.MISSION_TYPE.LEVEL_UP:
			
			if(!isMissionLoaded || this.completionGoal <= 0){
				// 10 to 40 crew level-ups.
				this.completionGoal = UnityEngine.Random.Range(10, 41);
			}
			
			if(!this.isMissionCompletedFromLoad){
				this.rewardType = GetRandomRewardType();
			}
			
			this.completionSlider.maxValue = (float)this.completionGoal;
			this.completionSlider.value = (float)this.completionValue;
			this.completionText.text = this.completionValue.ToString() + " / " + this.completionGoal.ToString();
			this.missionDescriptionText.text = LM.GetText(Global.GlobalConstants.T_MISSIONS, 11) + " <color=yellow><b>" + this.completionGoal.ToString() + "</b></color> " + LM.GetText(Global.GlobalConstants.T_MISSIONS, 12);
			Tripulation.OnLevelUpgraded -= new Tripulation.OnLevelUpgrade(CrewMemberLeveledUp);
			Tripulation.OnLevelUpgraded += new Tripulation.OnLevelUpgrade(CrewMemberLeveledUp);
			break;
			
		case MissionManager.MISSION_TYPE.GET_BOXES:
			
			if(!isMissionLoaded || this.completionGoal <= 0){
				// 2 or 3 boxes.
				this.completionGoal = UnityEngine.Random.Range(2, 4);
			}
			
			if(!this.isMissionCompletedFromLoad){
				this.rewardType = REWARD_TYPE.MONEY;
			}
			
			this.completionSlider.maxValue = (float)this.completionGoal;
			this.completionSlider.value = (float)this.completionValue;
			this.completionText.text = this.completionValue.ToString() + " / " + this.completionGoal.ToString();
			this.missionDescriptionText.text = LM.GetText(Global.GlobalConstants.T_MISSIONS, 9) + " <color=yellow><b>" + this.completionGoal.ToString() + "</b></color> " + LM.GetText(Global.GlobalConstants.T_MISSIONS, 13);
			CargoBox.OnCargoBoxPickedUp -= new CargoBox.CarBoxGetEvent(BoxPickedUp);
			CargoBox.OnCargoBoxPickedUp += new CargoBox.CarBoxGetEvent(BoxPickedUp);
			break;
			
		case MissionManager.MISSION_TYPE.ROLL_ROULETTE:
			
			if(!isMissionLoaded || this.completionGoal <= 0){
				// The roulette mission always needs one spin.
				this.completionGoal = 1;
			}
			
			if(!this.isMissionCompletedFromLoad){
				this.rewardType = GetRandomRewardType();
			}
			
			this.completionSlider.maxValue = (float)this.completionGoal;
			this.completionSlider.value = (float)this.completionValue;
			this.completionText.text = this.completionValue.ToString() + " / " + this.completionGoal.ToString();
			this.missionDescriptionText.text = LM.GetText(Global.GlobalConstants.T_MISSIONS, 14) + " <color=yellow><b>" + this.completionGoal.ToString() + "</b></color> " + LM.GetText(Global.GlobalConstants.T_MISSIONS, 15);
			Wheel.OnWheelSpinned -= new Wheel.OnWheelSpinnedEvent(WheelSpinned);
			Wheel.OnWheelSpinned += new Wheel.OnWheelSpinnedEvent(WheelSpinned);
			break;
		}
		
		// This is only reported to analytics; the mission goes on. The CheckMissionCompleted call
		// below then completes it at once, because a non-negative completionValue is clamped to
		// the goal.
		if(this.completionGoal <= 0){
			GameAnalytics.NewErrorEvent(GAErrorSeverity.Error, "[Mission] A mission was generated with a completionGoal of 0 or less");
		}
		
		CheckMissionCompleted();
	}
	
	/// <summary>
	/// Removes the handler hooked for the current missionType. It must run before missionType
	/// changes, or the old handler stays on its static event.
	/// </summary>
	void UnSubscribeToMissionType(){
		switch (this.missionType) {
		case MissionManager.MISSION_TYPE.DAMAGE:

			DamageSystem.OnTapDamageDealt -= new DamageSystem.TapDamageEvent(DamageDealt);
			break;
			
		case MissionManager.MISSION_TYPE.MAKE_MONEY:
			GameController.OnMoneyAdded -= new GameController.AddMoneyEvent(MoneyMade);
			break;
			
		case MissionManager.MISSION_TYPE.ACCUMULATE_MONEY:
			GameController.OnMoneyAdded -= new GameController.AddMoneyEvent(MoneyAccumulated);
			break;
			
		case MissionManager.MISSION_TYPE.REACH_LEVEL:
			LevelController.OnLevelAdded -= new LevelController.AddLevelEvent(LevelReached);
			break;
			
		case MissionManager.MISSION_TYPE.KILL_BOSS:
			DamageSystem.OnBossKilled -= new DamageSystem.KillBossEvent(BossKilled);
			break;
			
		case MissionManager.MISSION_TYPE.KILL_ENEMIES:
			DamageSystem.OnEnemyKilled -= new DamageSystem.KillEnemyEvent(EnemyKilled);
			break;
			
		case MissionManager.MISSION_TYPE.OPEN_CHESTS:
			ChestEvent.OnChestPickedUp -= new ChestEvent.PickUpChestEvent(ChestPickedUp);
			break;
			
		case MissionManager.MISSION_TYPE.LEVEL_UP:
			Tripulation.OnLevelUpgraded -= new Tripulation.OnLevelUpgrade(CrewMemberLeveledUp);
			break;
			
		case MissionManager.MISSION_TYPE.GET_BOXES:
			CargoBox.OnCargoBoxPickedUp -= new CargoBox.CarBoxGetEvent(BoxPickedUp);
			break;
			
		case MissionManager.MISSION_TYPE.ROLL_ROULETTE:
			Wheel.OnWheelSpinned -= new Wheel.OnWheelSpinnedEvent(WheelSpinned);
			break;
		}
	}
	
	/// <summary>
	/// Adds each tap's damage to both the value and the slider; CheckMissionCompleted clamps only
	/// the value.
	/// </summary>
	void DamageDealt(double damageDealt){
		this.completionValue += damageDealt;
		this.completionSlider.value += (float)damageDealt;
		CheckMissionCompleted();
	}
	
	void MoneyMade(double money){
		this.completionValue += money;
		this.completionSlider.value += (float)money;
		CheckMissionCompleted();
	}
	
	/// <summary>
	/// Counts each money addition as growth over the balance that SubscribeToMissionType started
	/// from.
	/// </summary>
	void MoneyAccumulated(double money){
		this.completionValue += money;
		this.completionSlider.value += (float)money;
		CheckMissionCompleted();
	}
	
	/// <summary>
	/// Takes the level straight from LevelController instead of counting, while the slider still
	/// steps by one per event.
	/// </summary>
	void LevelReached(){
		this.completionValue = LevelController.worldLevel;
		this.completionSlider.value += 1;
		CheckMissionCompleted();
	}
	
	/// <summary>
	/// This handler and the counting handlers below it add one per event.
	/// </summary>
	void EnemyKilled(){
		this.completionValue += 1;
		this.completionSlider.value += 1;
		CheckMissionCompleted();
	}
	
	void BossKilled(){
		this.completionValue += 1;
		this.completionSlider.value += 1;
		CheckMissionCompleted();
	}
	
	void BoxPickedUp(){
		this.completionValue += 1;
		this.completionSlider.value += 1;
		CheckMissionCompleted();
	}
	
	void ChestPickedUp(){
		this.completionValue += 1;
		this.completionSlider.value += 1;
		CheckMissionCompleted();
	}
	
	void CrewMemberLeveledUp(){
		this.completionValue += 1;
		this.completionSlider.value += 1;
		CheckMissionCompleted();
	}
	
	void WheelSpinned(){
		this.completionValue += 1;
		this.completionSlider.value += 1;
		CheckMissionCompleted();
	}
	
	/// <summary>
	/// Clamping first lets the equality test catch overshoot. With a goal of 50 and a value of 48,
	/// a hit of 5 gives 53, which is clamped to 50, so the mission completes. Unhooking before
	/// MissionCompleted stops later events from changing the value or completing the mission again.
	/// </summary>
	void CheckMissionCompleted(){
		if(this.completionValue > this.completionGoal){
			this.completionValue = this.completionGoal;
		}
		
		this.completionText.text = Utils.ParseNumber(this.completionValue) + " / " + Utils.ParseNumber(this.completionGoal);
		
		if(this.completionValue == this.completionGoal){
			UnSubscribeToMissionType();
			MissionCompleted();
		}

	}

	/// <summary>
	/// Pays nothing yet. It fixes the reward, enables the button and starts an endless yoyo scale
	/// toward 0.95 on the card's root, which FadeOutMission stops. The counter added here is
	/// removed again in FadeOutMission.
	/// </summary>
	void MissionCompleted(){
		SetReward();
		this.isMissionCompleted = true;
		this.sliderFill.color = this.completeMissionColor;
		rewardButton.interactable = true;
		completeMissionImage.SetActive(true);

		this.backgroundImage.CrossFadeAlpha(1, .5f, false);
		this.completeMissionImage.GetComponent<Image>().CrossFadeAlpha(1, .5f, false);
		this.completeMissionImage.transform.GetChild(0).GetComponent<Text>().CrossFadeAlpha(1, .5f, false);

		shineImage.SetActive(true);
		tweenName = "mission" + UnityEngine.Random.Range(0, 1000);

		this.backgroundImage.transform.parent.transform.DOScale(.95f, 1f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);

		// While GetTutorialCompleted(8) is false, the tutorial event is sent now if the tutorial
		// object exists. Otherwise it is sent once TutorialManager finishes its init after
		// InstantiateTutorial.
		if(!GlobalVariables.GetTutorialCompleted(8))
		{    
			if(Global.GlobalVariables.tutorialGO == null){
				TutorialManager.OnFinishedInit -= SendTutorialEvent;
				TutorialManager.OnFinishedInit += SendTutorialEvent;
				GlobalVariables.InstantiateTutorial();
			}
			else{
				SendTutorialEvent();
			}
		}

		missionManager.AddMissionToCounter();
	}

	/// <summary>
	/// Removes itself from OnFinishedInit, so it runs once per tutorial init.
	/// </summary>
	void SendTutorialEvent(){
		TutorialManager.OnFinishedInit -= SendTutorialEvent;

		if(Mission.tutorialMission1 != null)
			Mission.tutorialMission1(TutorialManager.TUTORIAL_TYPES.TUT_MISSIONS1);
	}

	/// <summary>
	/// Money and boxes are granted locally and the card fades out at once. Gems go through
	/// TryGiveGems, which fades the card only when the request can be sent; otherwise the card
	/// stays and the button can be tapped again.
	/// </summary>
	void GiveReward(){
		
		bool shouldFadeOut = true;
		
		switch(rewardType){
			
		case REWARD_TYPE.MONEY:
			GameController.AddMoney((double)rewardQuantity, true, false);
			RewardVisualEffect.StartEffect(RewardVisualEffect.TYPE.COINS, (int)(double)rewardQuantity);
			break;
			
		case REWARD_TYPE.GEMS:
			TryGiveGems();
			shouldFadeOut = false;
			break;
			
		case REWARD_TYPE.BOXES:
			// The loop compares against the double amount, so a quantity of 1 adds one box.
			for(int i = 0; i < (double)rewardQuantity; i++)
				Warehouse.AddBox();
			RewardVisualEffect.StartEffect(RewardVisualEffect.TYPE.BOXES, (int)(double)rewardQuantity);
			break;
			
		}

		GameAnalytics.NewDesignEvent("Statistics:Missions:Rewarded");

		if(shouldFadeOut)
			FadeOutMission();
	}

	/// <summary>
	/// Needs a connection, a rewardType of GEMS and a logged-in PlayFab client; if any is missing,
	/// nothing happens. An amount above 6 is logged and capped at 6. The request is then sent, and
	/// the card fades out without waiting for the callbacks, which only log and hide the loading
	/// view.
	/// </summary>
	void TryGiveGems(){	
		if(InternetChecker.IsConnected(true) && rewardType == REWARD_TYPE.GEMS && PlayFab.PlayFabClientAPI.IsClientLoggedIn()){
			BuyConfirmation.ShowLoading(true);

			RewardVisualEffect.StartEffect(RewardVisualEffect.TYPE.GEMS, (int)(double)rewardQuantity);

			if((double)rewardQuantity > 6){
				GameAnalytics.NewErrorEvent(GAErrorSeverity.Info, "[GEMAS][Mission] Se entregan " + (int)(double)rewardQuantity);
				rewardQuantity = 6;
			}

			PlayFab.ClientModels.AddUserVirtualCurrencyRequest request = new PlayFab.ClientModels.AddUserVirtualCurrencyRequest();
			request.VirtualCurrency = StoreController.VC;
			request.Amount = (int)(double)rewardQuantity;
			PlayFab.PlayFabClientAPI.AddUserVirtualCurrency(request, OnVirtualCurrencyAdded, OnVirtualCurrencyAddFailed, null);

			FadeOutMission();
		}
	}
	
	/// <summary>
	/// Undoes the completed state. It lowers the counter, kills the yoyo tween by completing it,
	/// snaps the scale back to 1, disables the button, fades every part to transparent over one
	/// second and hides the slider and shine. DeleteButton then deactivates and resets the card
	/// half a second later.
	/// </summary>
	void FadeOutMission(){
		missionManager.RemoveMissionToCounter();
		
		this.isMissionCompleted = false;
		this.isMissionCompletedFromLoad = false;
		
		this.backgroundImage.transform.parent.transform.DOKill(true);
		this.backgroundImage.transform.parent.transform.DOScale(1f, .05f);
		
		rewardButton.interactable = false;
		this.backgroundImage.CrossFadeAlpha(0, 1, false);
		this.completeMissionImage.GetComponent<Image>().CrossFadeAlpha(0, 1, false);
		this.completeMissionImage.transform.GetChild(0).GetComponent<Text>().CrossFadeAlpha(0, 1, false);
		this.prizeImage.CrossFadeAlpha(0, 1, false);
		this.prizeText.CrossFadeAlpha(0, 1, false);
		this.missionDescriptionText.CrossFadeAlpha(0, 1, false);
		this.completionText.CrossFadeAlpha(0, 1, false);

		this.completionSlider.gameObject.SetActive(false);

		shineImage.SetActive(false);

		StartCoroutine(DeleteButton());
	}
	
	void OnVirtualCurrencyAddFailed(PlayFab.PlayFabError error){
		Debug.Log("[Mission] Gems reward failed: " + error.ErrorMessage);
		BuyConfirmation.ShowLoading(false);
	}
	
	void OnVirtualCurrencyAdded(PlayFab.ClientModels.ModifyUserVirtualCurrencyResult result){
		
		Debug.Log("[Mission] Gems correctly added: " + result.BalanceChange);
		
		GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, StoreController.VC, result.BalanceChange, "mission", "missioncompleted");
		BackEndManager.SendEventVirtualCurrencyModified();

		BuyConfirmation.ShowLoading(false);
	}

	/// <summary>
	/// Parenting the card to null and then back to missionCanvas places it last among the canvas
	/// children. Goal, value, slider and fill colour are reset before OnMissionCompleted is raised,
	/// so subscribers receive a card with no progress left.
	/// </summary>
	IEnumerator DeleteButton(){
		yield return shortWait;
		this.rewardButton.gameObject.SetActive(false);

		this.gameObject.SetActive(false);
		
		this.transform.SetParent(null);
		this.transform.SetParent(this.missionCanvas);
		
		this.completionGoal = 0;
		this.completionSlider.minValue = 0;
		this.completionSlider.value = 0;
		this.sliderFill.color = this.normalColor;
		
		this.completionValue = 0;
		
		if(OnMissionCompleted != null)
			OnMissionCompleted(this);

	}

	/// <summary>
	/// Restores what FadeOutMission faded or hid. The background goes to half alpha at once, the
	/// other parts go to full alpha over three seconds, and the reward button and slider are
	/// reactivated. Without this step a recycled card would stay invisible.
	/// </summary>
	void ShowButton(){
		this.backgroundImage.CrossFadeAlpha(.5f, 0, true);
		this.prizeImage.CrossFadeAlpha(1, 3, false);
		this.prizeText.CrossFadeAlpha(1, 3, false);
		this.completeMissionImage.SetActive(false);

		this.rewardButton.gameObject.SetActive(true);
		
		this.missionDescriptionText.CrossFadeAlpha(1, 3, false);
		this.completionText.CrossFadeAlpha(1, 3, false);
		this.completionSlider.gameObject.SetActive(true);
	}

	/// <summary>
	/// Ends the mission without paying. A completed card fades out directly. Otherwise the card
	/// runs MissionCompleted's steps, minus SetReward, and then FadeOutMission's steps, in the same
	/// order as those methods.
	/// </summary>
	public void CompleteWithoutReward(){
		UnSubscribeToMissionType();

		if(this.isMissionCompleted){
			FadeOutMission();
		}
		else{
			this.sliderFill.color = this.completeMissionColor;
			rewardButton.interactable = true;
			completeMissionImage.SetActive(true);

			this.backgroundImage.CrossFadeAlpha(1, .5f, false);
			this.completeMissionImage.GetComponent<Image>().CrossFadeAlpha(1, .5f, false);
			this.completeMissionImage.transform.GetChild(0).GetComponent<Text>().CrossFadeAlpha(1, .5f, false);

			shineImage.SetActive(true);
			tweenName = "mission" + UnityEngine.Random.Range(0, 1000);

			this.backgroundImage.transform.parent.transform.DOScale(.95f, 1f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear);

			if(!GlobalVariables.GetTutorialCompleted(8))
			{
				if(Global.GlobalVariables.tutorialGO == null){
					TutorialManager.OnFinishedInit -= SendTutorialEvent;
					TutorialManager.OnFinishedInit += SendTutorialEvent;
					GlobalVariables.InstantiateTutorial();
				}
				else{
					SendTutorialEvent();
				}
			}

			// Adding and then removing leaves the manager's counter where it was, while still
			// making both calls.
			missionManager.AddMissionToCounter();
			
			missionManager.RemoveMissionToCounter();
			
			this.isMissionCompleted = false;
			
			this.backgroundImage.transform.parent.transform.DOKill(true);
			this.backgroundImage.transform.parent.transform.DOScale(1f, .05f);
			
			rewardButton.interactable = false;
			this.backgroundImage.CrossFadeAlpha(0, 1, false);
			this.completeMissionImage.GetComponent<Image>().CrossFadeAlpha(0, 1, false);
			this.completeMissionImage.transform.GetChild(0).GetComponent<Text>().CrossFadeAlpha(0, 1, false);
			this.prizeImage.CrossFadeAlpha(0, 1, false);
			this.prizeText.CrossFadeAlpha(0, 1, false);
			this.missionDescriptionText.CrossFadeAlpha(0, 1, false);
			this.completionText.CrossFadeAlpha(0, 1, false);
			
			this.completionSlider.gameObject.SetActive(false);
			
			shineImage.SetActive(false);
			
			StartCoroutine(DeleteButton());
		}
	}
}
