/*
 * Holds the game's shared economy and combat state in static fields: gold, fame, summed crew
 * damage per second, tap damage and a set of bonus multipliers that other components read and
 * adjust through static methods. Crew members report their damage by slot; the slots are summed
 * and scaled into dps, and then the captain is asked to refresh. Money and fame changes raise
 * static events so listeners can react. The component registers with DataManager for load, save
 * and reset. Once every crew member has reported loaded and all data has loaded, it works out an
 * offline gold reward, shown on a spawned screen that pays out on click.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using GameAnalyticsSDK;
using Global;

public class GameController : MonoBehaviour, IData, IReseteable
	{
		/// <summary>
		/// When false, AddMoney ignores every call; CancelMoneyEarn clears it for three seconds
		/// after a reset.
		/// </summary>
		private static bool canEarnMoney = true;

		public delegate void AddMoneyEvent (double money);

		public delegate void CheckMoneyAvailableEvent (double money);

		public delegate void FameUpdated (long obtainedFame, long queuedFame);

        public delegate void TutorialBuyCaptain1(TutorialManager.TUTORIAL_TYPES index);
        public delegate void TutorialBuyCrew1(TutorialManager.TUTORIAL_TYPES index);

        /// <summary>
        /// PlayerPrefs key for the crew level upgrade counter that drives the fame grant in
        /// OnLevelUpgraded.
        /// </summary>
        private const string TOTAL_TRIPULATION_LEVELS_UPGRADED = "totalTripulationLevelsUpgraded";

		[Header ("Money (Cuidado! El oro que pongas se guardara)")]
		public bool overrideMoney;
		/// <summary>
		/// LoadData applies this after the saved value and after the NaN/negative check, so it
		/// replaces the loaded gold and is written out by the next SaveData.
		/// </summary>
		public double overridenMoney = 1;
		/// <summary>
		/// When set, LoadData takes both fame totals from the two fields below instead of
		/// ObscuredPrefs.
		/// </summary>
		public bool overrideFame;
		public long overridenGivenFame;
		public long overridenQueuedFame;

		[Header ("Gold Reward Screen")]
		public GameObject goldScreenPrefabReference;

		[Header ("UI")]
		public GameObject powerIdolGO;
		public Text dpt_text;
		public Text dps_text;

		/// <summary>
		/// Static copies of scene and inspector references, filled in Awake so the static methods
		/// can reach them.
		/// </summary>
		private static GameObject goldScreenPrefab;
		private static GameObject goldScreenGO;
		private static Text dps_textStatic;
		public static  Text money_text;

		// Multipliers Artifacts
		private static float increaseDPSArtifactEffect;
		/// <summary>
		/// Artifact effects are percentages; the write-only properties below rebuild their stat
		/// from its base each time one is set.
		/// </summary>
		private static float tripulationCostArtifactEffect;
		private static float tapCriticalDamageArtifactEffect;
		private static float tapCriticalChanceArtifactEffect;
		private static float goldEnemyChanceArtifactEffect;

		public static GameObject powerIdolGOStatic;
		private int totalArtifactsDPS;

		/// <summary>
		/// Rounded up after every AddMoney but left as is by SubtractMoney.
		/// </summary>
		public static double  money = 0;
		public static double dps = 0;
		public static double dpt = 1;

		/// <summary>
		/// Queued fame builds up during a run and moves into obtained fame on Reset; only obtained
		/// fame is checked and spent.
		/// </summary>
		private static ObscuredLong queuedFame = 0;
		private static ObscuredLong obtainedFame = 0;

		/// <summary>
		/// bonusDamageSkillDPS scales the summed crew damage in UpdateDPS; bonusDamageSkillDPT is
		/// only stored and adjusted here, followed by a captain refresh.
		/// </summary>
		private static float  bonusDamageSkillDPS = 1;
		private static float  bonusDamageSkillDPT = 1;
		private static float  globalDamageBonus;
		private static float  globalGoldBonus;
		private static float  criticalChance;
		private static float  criticalDamage;
		private static float  boxDropChance;
		private static float  globalTapDamageBonus;
		private static float  dpsToTapConversion;
		private static float  goldVideoBonus;
		public static float mimicChance;

		/// <summary>
		/// Damage per crew slot indexed by crew id; UpdateDPSid writes one slot and UpdateDPS sums
		/// the first numTripulantes entries.
		/// </summary>
		private static double  [] daño_tripulantes = new double  [CrewManager.MAX_CREW_MEMBERS];
		private static int numTripulantes = CrewManager.MAX_CREW_MEMBERS;
		private static double  daño_capitan = 1;
		public  static Captain captain;
		/// <summary>
		/// 1 means the power idol is inactive and 2 active; LoadData shows the idol object for any
		/// value other than 1.
		/// </summary>
		private static ObscuredInt powerIdol = 1;
		private static float  goldDailyRewardBonus = 1;
		private static float  dpsDailyRewardBonus = 1;
		private bool  canGivePauseMoney;
		/// <summary>
		/// Replaced in Awake by every Tripulation found in the scene, so its length follows the
		/// scene, not MAX_CREW_MEMBERS.
		/// </summary>
		public static Tripulation[] crewMembers = new Tripulation  [CrewManager.MAX_CREW_MEMBERS];
		private static double  totalMoneyReward;

		public  static event GameController.AddMoneyEvent OnMoneyAdded;

		public  static event GameController.CheckMoneyAvailableEvent OnCheckMoneyAvailableEvent;

		public  static event GameController.FameUpdated OnFameUpdated;

		public  static event GameController.TutorialBuyCaptain1 tutorialBuyCaptain1;
        public static event GameController.TutorialBuyCrew1 tutorialBuyCrew1;
        public static ObscuredInt totalTripulationLevelsUpgraded = 0;

		/// <summary>
		/// One cached 0.05 s wait shared by both money coroutines.
		/// </summary>
		private WaitForSeconds moneyWaitForSeconds = new WaitForSeconds (0.05f);
		/// <summary>
		/// Counts OnLoadedEvent calls; reaching MAX_CREW_MEMBERS triggers the wait for all data.
		/// </summary>
		private int numCrewMembersLoaded;

		private void Awake ()
		{
			// Registration is what lets DataManager call LoadData, SaveData and Reset on this
			// component.
			DataManager.ReseteableObjects.Add (this);
			DataManager.DataObjects.Add (this);
			crewMembers = FindObjectsOfType<Tripulation> ();

			// GameObject.Find returns null for a missing object, so GetComponent here throws if
			// the scene lacks these paths.
			captain = GameObject.Find ("Captain").GetComponent <Captain> ();
			money_text = GameObject.Find ("Menu/UI/Top/Canvas/Money").GetComponent <Text> ();
			dps_textStatic = dps_text;
			powerIdolGOStatic = powerIdolGO;
			goldScreenPrefab = goldScreenPrefabReference;
			ObscuredInt.SetNewCryptoKey (8954);

			// Each call to OnCrewLoaded counts as one crew member, whichever member raised it.
			Tripulation.OnLoadedEvent += OnCrewLoaded;
			// Base multipliers are set before any crew or captain stat is computed, with the
			// stored artifact percentages applied.
			SetBasicMultipliers ();
		}

		private void Start ()
		{
			// Paired with the removal in OnDestroy so a destroyed controller stops counting
			// upgrades.
			Tripulation.OnLevelUpgraded += OnLevelUpgraded;
		}

		private void OnDestroy ()
		{
			Tripulation.OnLevelUpgraded -= OnLevelUpgraded;
		}

		private void OnCrewLoaded ()
		{
			numCrewMembersLoaded++;

			// Once the count reaches the crew size, it stops listening for crew loads and waits
			// for all data, so the reward uses the loaded save state.
			if (numCrewMembersLoaded >= CrewManager.MAX_CREW_MEMBERS) {
				Tripulation.OnLoadedEvent -= OnCrewLoaded;
				// The reward is worked out at the saved world level, which LevelController loads last
				DataManager.OnAllDataLoaded += OnAllDataLoaded;
			}
		}

		private void OnAllDataLoaded ()
		{
			// Unsubscribing first means a later OnAllDataLoaded does not recompute the offline
			// reward.
			DataManager.OnAllDataLoaded -= OnAllDataLoaded;
			CalculateGoldReward ();
		}

		private void OnLevelUpgraded ()
		{
			totalTripulationLevelsUpgraded++;
			// Every 2000th upgrade adds one queued fame; the counter reaching 4000 gives the
			// second point. SaveData stores the counter and Reset zeroes it.
			if (totalTripulationLevelsUpgraded % 2000 == 0) {
				AddQueuedFame (1);
			}
		}

		/// <summary>
		/// id must be below MAX_CREW_MEMBERS or the array write throws.
		/// </summary>
		public static void UpdateDPSid (int id, double value)
		{
			daño_tripulantes [id] = value;
			UpdateDPS ();
		}

		/// <summary>
		/// dps is the slot sum times bonusDamageSkillDPS; slots of 10 and 20 with a bonus of 2 give
		/// 60. The label and the captain's stats and texts are then refreshed.
		/// </summary>
		public static void UpdateDPS ()
		{
			double  total = 0;

			for (int i = 0; i < numTripulantes; i++) {
				total += daño_tripulantes [i];
			}

			dps = total * bonusDamageSkillDPS;
			dps_textStatic.text = Utils.ParseNumber (dps);
			captain.UpdateStats ();
			captain.UpdateTexts ();
		}

		/// <summary>
		/// Asks each Tripulation found in Awake to recompute its stats after a shared multiplier
		/// changes.
		/// </summary>
		public static void UpdateCrewValues ()
		{
			for (int i = 0; i < crewMembers.Length; i++) {
				crewMembers [i].RefreshStats ();
			}
		}

		/// <summary>
		/// Stores tap damage and shows the bare number; UpdateDPTText shows the same value with a
		/// label.
		/// </summary>
		public void UpdateDPT (double  value)
		{
			daño_capitan = value;
			dpt = daño_capitan;

			dpt_text.text = Utils.ParseNumber (value);
		}

		private void UpdateDPTText ()
		{
			dpt_text.text = Utils.ParseNumber (dpt) + "\n Tap damage";
		}

		public static void UpdateCrewMemberStats ()
		{
			for (int i = 0; i < crewMembers.Length; i++) {
				crewMembers [i].RefreshStats ();
			}
		}

		/// <summary>
		/// Ignored while canEarnMoney is false. The total is rounded up, so 10 plus 2.3 becomes 13.
		/// Once money reaches 5 or 50, the tutorial events fire on every later add. isPrize
		/// suppresses only OnMoneyAdded, and comingFromPause only logs.
		/// </summary>
		public static void AddMoney (double  value, bool isPrize = false, bool comingFromPause = false)
		{
			if (canEarnMoney) {
				money += value;
				money = Math.Ceiling (money);
				money_text.text = Utils.ParseNumber (money);

				if (comingFromPause) {
					Debug.Log ("Gold give: " + value + ", Total gold: " + money);
				}

                if (money >= 5 && tutorialBuyCaptain1 != null)
                {
                    tutorialBuyCaptain1(TutorialManager.TUTORIAL_TYPES.TUT_BUY_CAPTAIN1);
                }

                if (money >= 50 && tutorialBuyCrew1 != null)
                {
                    tutorialBuyCrew1(TutorialManager.TUTORIAL_TYPES.TUT_BUY_CREW1);
                }

				if (OnMoneyAdded != null && !isPrize) {
					OnMoneyAdded (value);
				}

				if (OnCheckMoneyAvailableEvent != null) {
					OnCheckMoneyAvailableEvent (money);
				}
			}
		}

		/// <summary>
		/// Does not check canEarnMoney and does not round, unlike AddMoney.
		/// </summary>
		public static void SubtractMoney (double  value)
		{
			money -= value;
			money_text.text = Utils.ParseNumber (money);

			if (OnCheckMoneyAvailableEvent != null) {
				OnCheckMoneyAvailableEvent (money);
			}
		}

		/// <summary>
		/// Runs as a coroutine on this component, paying through AddMoney in steps.
		/// </summary>
		public void AddMoneyOverTime (double  value)
		{
			StartCoroutine (CAddMoneyOverTime (value));
		}

		public void SubMoneyOverTime (double  value)
		{
			StartCoroutine (CSubMoneyOverTime (value));
		}

		/// <summary>
		/// The world level above 80 is divided by 25 and raised to 1.3, then floored; level 180
		/// gives 4^1.3 ≈ 6.06, so 6, and level 80 gives 0.
		/// </summary>
		public static  long CalculateFame ()
		{
			return (long)Math.Floor (Math.Pow ((LevelController.worldLevel - 80) / 25, 1.3));
		}

		public static ObscuredLong GetQueuedFame ()
		{
			return queuedFame;
		}

		public static ObscuredLong GetObtainedFame ()
		{
			return obtainedFame;
		}

		/// <summary>
		/// Each fame mutator raises OnFameUpdated with both totals and returns the new value.
		/// </summary>
		public static ObscuredLong AddObtainedFame (long  quantity)
		{
			obtainedFame = obtainedFame + quantity;

			if (OnFameUpdated != null) {
				OnFameUpdated (obtainedFame, queuedFame);
			}

			return obtainedFame;
		}

		public static ObscuredLong AddQueuedFame (long  quantity)
		{
			queuedFame = queuedFame + quantity;

			if (OnFameUpdated != null) {
				OnFameUpdated (obtainedFame, queuedFame);
			}

			return queuedFame;
		}

		public static ObscuredLong SubstractObtainedFame (long  quantity)
		{
			obtainedFame = obtainedFame - quantity;

			if (OnFameUpdated != null) {
				OnFameUpdated (obtainedFame, queuedFame);
			}

			return obtainedFame;
		}

		/// <summary>
		/// Compares against obtained fame only; queued fame does not count until Reset moves it
		/// over.
		/// </summary>
		public static bool  HasEnoughFame (long  fameNeeded)
		{
			if (fameNeeded <= GetObtainedFame ()) {
				return true;
			}

			return false;
		}

		/// <summary>
		/// Only the first activation has an effect: it shows the idol, sets the value to 2 and
		/// refreshes every crew member's stats.
		/// </summary>
		public static void ActivatePowerIdol ()
		{
			if (powerIdol != 2) {
				powerIdolGOStatic.SetActive (true);
				powerIdol = 2;
				UpdateCrewMemberStats ();
			}
		}

		public int  GetCaptainLevel ()
		{
			return captain.GetCaptainLevel ();
		}

		/// <summary>
		/// Plain setters overwrite a multiplier without refreshing crew or captain; the Increase
		/// and Decrease variants refresh only where they call UpdateDPS or the captain.
		/// </summary>
		public void SetGlobalDamageBonus (float  bonus)
		{
			globalDamageBonus = bonus;
		}

		public void SetGlobalTapDamageBonus (float  bonus)
		{
			globalTapDamageBonus = bonus;
		}

		public void SetGlobalGoldBonus (float  bonus)
		{
			globalGoldBonus = bonus;
		}

		public void SetCriticalChance (float  chance)
		{
			criticalChance = chance;
		}

		public void SetCriticalDamage (float  bonus)
		{
			criticalDamage = bonus;
		}

		public static void SetBoxDropChance (float  chance)
		{
			boxDropChance = chance;
		}

		public void SetDpsToTapConversion (float  bonus)
		{
			dpsToTapConversion = bonus;
		}

		public static void SetGoldVideoBonus (float  bonus)
		{
			goldVideoBonus = bonus;
		}

		public static void SetMimicChance (float  bonus)
		{
			mimicChance = bonus;
		}

		public static void SetGoldDailyBonus (float  bonus)
		{
			goldDailyRewardBonus = bonus;
		}

		/// <summary>
		/// Unlike the gold daily bonus, this setter refreshes every crew member.
		/// </summary>
		public static void SetDPSDailyBonus (float  bonus)
		{
			dpsDailyRewardBonus = bonus;
			UpdateCrewValues ();
		}

		public static void IncreaseGlobalTapDamageBonus (float  bonus)
		{
			globalTapDamageBonus += bonus;
			captain.UpdateStats ();
			captain.UpdateTexts ();
		}

		public static void IncreaseDamageSkillDPT (float  bonus)
		{
			bonusDamageSkillDPT += bonus;
			captain.UpdateStats ();
			captain.UpdateTexts ();
		}

		public static void IncreaseCriticalChance (float  chance)
		{
			criticalChance += chance;
		}

		public static void IncreaseGlobalGoldBonus (float  bonus)
		{
			globalGoldBonus += bonus;
		}

		public static void IncreaseCriticalDamage (float  bonus)
		{
			criticalDamage += bonus;
		}

		public static void IncreaseSetBoxDropChance (float  chance)
		{
			boxDropChance += chance;
		}

		public static void IncreaseDpsToTapConversion (float  bonus)
		{
			dpsToTapConversion += bonus;
			captain.UpdateStats ();
			captain.UpdateTexts ();
		}

		public static void IncreaseGlobalDamageBonus (float  bonus)
		{
			globalDamageBonus += bonus;
			UpdateDPS ();
		}

		// Multiplier artifacts
		public static float IncreaseDPSArtifactEffect {
			// Setting either artifact effect refreshes every crew member's stats.
			get {
				return increaseDPSArtifactEffect;
			}

			set {
				increaseDPSArtifactEffect = value;
				UpdateCrewMemberStats ();
			}
		}

		public static float TripulationCostArtifactEffect {
			get {
				return tripulationCostArtifactEffect;
			}

			set {
				tripulationCostArtifactEffect = value;
				UpdateCrewMemberStats ();
			}
		}

		/// <summary>
		/// Rebuilds critical damage from the base 3, replacing any earlier Increase or Decrease; an
		/// effect of 50 gives 3 + 3 × 50 / 100 = 4.5.
		/// </summary>
		public static float TapCriticalDamageArtifactEffect {
			set {
				tapCriticalDamageArtifactEffect = value;
				criticalDamage = 3;
				criticalDamage += criticalDamage * tapCriticalDamageArtifactEffect / 100;
			}
		}

		/// <summary>
		/// Same rebuild from base 3 for critical chance; an effect of 100 gives 6.
		/// </summary>
		public static float TapCriticalChanceArtifactEffect {
			set {
				tapCriticalChanceArtifactEffect = value;
				criticalChance = 3;
				criticalChance += criticalChance * tapCriticalChanceArtifactEffect / 100;
			}
		}

		/// <summary>
		/// Rebuilds mimic chance from base 2; an effect of 25 gives 2.5.
		/// </summary>
		public static float GoldEnemyChanceArtifactEffect {
			set {
				goldEnemyChanceArtifactEffect = value;
				mimicChance = 2;
				mimicChance += mimicChance * goldEnemyChanceArtifactEffect / 100;
			}
		}

		public static float GetDamageSkillDPS ()
		{
			return bonusDamageSkillDPS;
		}

		public float GetDamageSkillDPT ()
		{
			return bonusDamageSkillDPT;
		}

		public static float GetGlobalDps ()
		{
			return globalDamageBonus;
		}

		public float GetGlobalTapBonus ()
		{
			return globalTapDamageBonus;
		}

		public static float GetGlobalGold ()
		{
			return globalGoldBonus;
		}

		public static float GetCriticalChance ()
		{
			return criticalChance;
		}

		/// <summary>
		/// Floored for callers, so a stored 4.5 is returned as 4.
		/// </summary>
		public static float GetCriticalDamage ()
		{
			return Mathf.Floor (criticalDamage);
		}

		public static float GetBoxDropChance ()
		{
			return boxDropChance;
		}

		public float GetDpsToTapConversion ()
		{
			return dpsToTapConversion;
		}

		public static float GetGoldVideoBonus ()
		{
			return goldVideoBonus;
		}

		public static float GetMimicChance ()
		{
			return mimicChance;
		}

		public static ObscuredInt GetPowerIdol ()
		{
			return powerIdol;
		}

		public static  float GetGoldDailyBonus ()
		{
			return goldDailyRewardBonus;
		}

		public static  float GetDPSDailyBonus ()
		{
			return dpsDailyRewardBonus;
		}

		/// <summary>
		/// Replaces the skill multiplier, rather than adding to it, and recomputes dps.
		/// </summary>
		public static void SetDamageSkillDPS (float  bonus)
		{
			bonusDamageSkillDPS = bonus;
			UpdateDPS ();
		}

		public static void DecreaseCriticalChance (float  chance)
		{
			criticalChance -= chance;
		}

		public static void DecreaseCriticalDamage (float  chance)
		{
			criticalDamage -= chance;
		}

		public void DecreaseGlobalTapDamageBonus (float  bonus)
		{
			globalTapDamageBonus -= bonus;
			captain.UpdateStats ();
			captain.UpdateTexts ();
		}

		public static  void DecreaseDamageSkillDPT (float  bonus)
		{
			bonusDamageSkillDPT -= bonus;
			captain.UpdateStats ();
			captain.UpdateTexts ();
		}

		public void DecreaseGlobalDamageBonus (float  bonus)
		{
			globalDamageBonus -= bonus;
			UpdateDPS ();
		}

		public void LoadData ()
		{
			bool savedWithPreferences = PlayerPrefs.HasKey (GlobalConstants.GAME_MONEY);
			bool savedWithObscuredPreferences = ObscuredPrefs.HasKey (GlobalConstants.GAME_MONEY);

			if (savedWithPreferences || savedWithObscuredPreferences) {
				if (savedWithPreferences) {
					money = Convert.ToDouble (PlayerPrefs.GetString (GlobalConstants.GAME_MONEY));
				} else {
					money = Convert.ToDouble (ObscuredPrefs.GetString (GlobalConstants.GAME_MONEY));
				}

				money_text.text = Utils.ParseNumber (money);

				if (PlayerPrefs.HasKey (TOTAL_TRIPULATION_LEVELS_UPGRADED)) {
					totalTripulationLevelsUpgraded = PlayerPrefs.GetInt (TOTAL_TRIPULATION_LEVELS_UPGRADED);
				} else if (ObscuredPrefs.HasKey (TOTAL_TRIPULATION_LEVELS_UPGRADED)) {
					totalTripulationLevelsUpgraded = ObscuredPrefs.GetInt (TOTAL_TRIPULATION_LEVELS_UPGRADED);
				}
			}

			// NaN, infinite or negative gold from a bad save is reset to 0.
			if (double.IsNaN (money) || double.IsInfinity (money) || money < 0) {
				money = 0;
				money_text.text = "0";
			}

			if (!overrideFame) {
				if (ObscuredPrefs.HasKey (GlobalConstants.QUEUED_FAME)) {
					queuedFame = ObscuredPrefs.GetLong (GlobalConstants.QUEUED_FAME);
				}

				if (ObscuredPrefs.HasKey (GlobalConstants.OBTAINED_FAME)) {
					obtainedFame = ObscuredPrefs.GetLong (GlobalConstants.OBTAINED_FAME);
				}
			} else {
				queuedFame = overridenQueuedFame;
				obtainedFame = overridenGivenFame;
			}
			// SaveData writes the idol to PlayerPrefs, so that key wins over an ObscuredPrefs
			// copy.
			if (PlayerPrefs.HasKey (GlobalConstants.POWER_IDOL)) {
				powerIdol = PlayerPrefs.GetInt (GlobalConstants.POWER_IDOL);
			} else if (ObscuredPrefs.HasKey (GlobalConstants.POWER_IDOL)) {
				powerIdol = ObscuredPrefs.GetInt (GlobalConstants.POWER_IDOL);
			}

			// The idol object follows the loaded value: hidden only for 1.
			if (powerIdol == 1) {
				powerIdolGOStatic.SetActive (false);
			} else {
				powerIdolGOStatic.SetActive (true);
			}

			if (overrideMoney) {
				money = overridenMoney;
				money_text.text = Utils.ParseNumber (money);
			}

			// Listeners are told the loaded totals once all values are in place.
			if (OnFameUpdated != null) {
				OnFameUpdated (obtainedFame, queuedFame);
			}

			if (OnCheckMoneyAvailableEvent != null) {
				OnCheckMoneyAvailableEvent (money);
			}

			// Seeds the rating state at 0 on the first load only.
			if (!ObscuredPrefs.HasKey (GlobalConstants.RATING_STATE)) {
				ObscuredPrefs.SetInt (GlobalConstants.RATING_STATE, 0);
			}

			// Daily bonuses default to 1, a neutral multiplier, when never saved.
			if (ObscuredPrefs.HasKey (GlobalConstants.GOLD_DAILY_BONUS)) {
				goldDailyRewardBonus = ObscuredPrefs.GetFloat (GlobalConstants.GOLD_DAILY_BONUS);
			}else{
				goldDailyRewardBonus = 1;
			}

			if (ObscuredPrefs.HasKey (GlobalConstants.DPS_DAILY_BONUS)) {
				dpsDailyRewardBonus = ObscuredPrefs.GetFloat (GlobalConstants.DPS_DAILY_BONUS);
			}else{
				dpsDailyRewardBonus = 1;
			}
		}

		/// <summary>
		/// Money, power idol and upgrade counter go to PlayerPrefs and the rest to ObscuredPrefs,
		/// matching the lookup order in LoadData.
		/// </summary>
		public void SaveData ()
		{
			ObscuredPrefs.SetLong (GlobalConstants.QUEUED_FAME, queuedFame);
			ObscuredPrefs.SetLong (GlobalConstants.OBTAINED_FAME, obtainedFame);
			PlayerPrefs.SetString (GlobalConstants.GAME_MONEY, string.Empty + money);
			PlayerPrefs.SetInt (GlobalConstants.POWER_IDOL, powerIdol);
			ObscuredPrefs.SetFloat (GlobalConstants.GOLD_DAILY_BONUS, goldDailyRewardBonus);
			ObscuredPrefs.SetFloat (GlobalConstants.DPS_DAILY_BONUS, dpsDailyRewardBonus);
			PlayerPrefs.SetInt (TOTAL_TRIPULATION_LEVELS_UPGRADED, totalTripulationLevelsUpgraded);

			// When dps or dpt is NaN or infinite and a PlayFab id key exists, a GameAnalytics
			// design event is sent.
			if (double.IsInfinity (dpt) || double.IsInfinity (dps) || double.IsNaN (dpt) || double.IsNaN (dps)) {
				if (PlayerPrefs.HasKey (GlobalConstants.PLAYFAB_ID) || ObscuredPrefs.HasKey (GlobalConstants.PLAYFAB_ID)) {
					string playerId = string.Empty;
					if (PlayerPrefs.HasKey (GlobalConstants.PLAYFAB_ID)) {
						PlayerPrefs.GetString (GlobalConstants.PLAYFAB_ID);
					} else {
						ObscuredPrefs.GetString (GlobalConstants.PLAYFAB_ID);
					}
					GameAnalytics.NewDesignEvent ("Checks:Corrupt", Convert.ToSingle (playerId));
				}
			}
		}

		/// <summary>
		/// Only one screen exists at a time; a call while one is open does nothing. The label shows
		/// the amount passed in, while the click pays totalMoneyReward as it stands when pressed.
		/// </summary>
		private static void InstantiateGoldScreen (double totalMoneyMade)
		{
			if (goldScreenGO == null) {
				goldScreenGO = Instantiate (goldScreenPrefab);
				goldScreenGO.transform.FindChild ("MoneyInfo").GetComponent <Text> ().text = Utils.ParseNumber (totalMoneyMade);
				goldScreenGO.transform.FindChild ("Button").GetComponent <Button> ().onClick.RemoveAllListeners ();
				goldScreenGO.transform.FindChild ("Button").GetComponent <Button> ().onClick.AddListener (() => GiveReward (totalMoneyReward));
			}
		}

		/// <summary>
		/// With no LAST_SAVED_TIME there is no reward. A current time earlier than
		/// LAST_COMPARED_TIME takes back the last given gold, restamps and returns.
		/// </summary>
		public static void CalculateGoldReward ()
		{
			DateTime curTime = GlobalMethods.GetCurrentTime ();

			if (ObscuredPrefs.HasKey (GlobalConstants.LAST_SAVED_TIME)) {
				if (ObscuredPrefs.HasKey (GlobalConstants.LAST_COMPARED_TIME)) {
					TimeSpan lastTimeDiff = GlobalMethods.CalculateTimeDifference (curTime, GlobalMethods.ConvertKeyToDateTime (ObscuredPrefs.GetString (GlobalConstants.LAST_COMPARED_TIME)));

					if (lastTimeDiff.TotalSeconds < 0) {
						Debug.Log ("[DataManager] Ha intentado hacer trampa, adelantando el reloj");
						money -= Convert.ToDouble (ObscuredPrefs.GetString (GlobalConstants.LAST_GIVEN_GOLD));
						ObscuredPrefs.SetString (GlobalConstants.LAST_COMPARED_TIME, GlobalMethods.GetCurrentTime ().ToBinary ().ToString ());
						return;
					}
				}

				TimeSpan elapsedTime = GlobalMethods.CalculateTimeDifference (curTime, GlobalMethods.ConvertKeyToDateTime (ObscuredPrefs.GetString (GlobalConstants.LAST_SAVED_TIME)));
				// Whole seconds from the span's parts; 1 day 2 h 3 min 4 s gives 86400 + 7200 +
				// 180 + 4 = 93784.
				int totalTimeElapsedSeconds = elapsedTime.Days * 24 * 60 * 60 + elapsedTime.Hours * 60 * 60 + elapsedTime.Minutes * 60 + elapsedTime.Seconds;
				ObscuredPrefs.SetString (GlobalConstants.LAST_COMPARED_TIME, GlobalMethods.GetCurrentTime ().ToBinary ().ToString ());

				if (ObscuredPrefs.HasKey (GlobalConstants.VIDEO_GOLD_BONUS_ACTIVE)) {
					bool active = ObscuredPrefs.GetBool (GlobalConstants.VIDEO_GOLD_BONUS_ACTIVE);
					if (active) {
						float timeBonusActive = GoldVideo.GetTimeActiveBonus ();
						// The video bonus window is 14400 s minus bonus time already used; with
						// 3600 used, 10800 s remain.
						float maxTimeElapsed = 14400f - timeBonusActive;

						// The absence fits inside the remaining window, so the reward is the
						// per-second amount over all elapsed seconds, and that time is added to
						// the bonus time used.
						if (totalTimeElapsedSeconds < maxTimeElapsed) {
							totalMoneyReward = GlobalMethods.GetMoneyMadePerSecond (totalTimeElapsedSeconds);
							// Recorded before the cap below, so a later clock rollback subtracts
							// this uncapped amount.
							ObscuredPrefs.SetString (GlobalConstants.LAST_GIVEN_GOLD, totalMoneyReward.ToString ());
							GoldVideo.SetTimeActiveBonus (GoldVideo.GetTimeActiveBonus () + totalTimeElapsedSeconds);
							// Absences over 259200 s are capped at 500 times the highest enemy
							// coin value.
							if (totalTimeElapsedSeconds > 259200 && totalMoneyReward > GlobalMethods.GetHighestEnemyCoinValue () * 500) {
								totalMoneyReward = GlobalMethods.GetHighestEnemyCoinValue () * 500;
							}
							if (totalMoneyReward > 0) {
								InstantiateGoldScreen (totalMoneyReward);
							}
						} else {
							// Past the window, the remaining bonus seconds pay double and the rest
							// pay normally; with 10800 left and 20000 elapsed, 10800 s are doubled
							// and 9200 s are plain.
							double rewardMadeInGoldBonus = GlobalMethods.GetMoneyMadePerSecond ((int)maxTimeElapsed) * 2;
							double rewardMadeNoBonus = GlobalMethods.GetMoneyMadePerSecond (totalTimeElapsedSeconds - (int)maxTimeElapsed);
							totalMoneyReward = rewardMadeInGoldBonus + rewardMadeNoBonus;
							ObscuredPrefs.SetString (GlobalConstants.LAST_GIVEN_GOLD, totalMoneyReward.ToString ());
							GoldVideo.SetTimeActiveBonus (GoldVideo.GetTimeActiveBonus () + totalTimeElapsedSeconds);
							if (totalTimeElapsedSeconds > 259200 && totalMoneyReward > GlobalMethods.GetHighestEnemyCoinValue () * 500) {
								totalMoneyReward = GlobalMethods.GetHighestEnemyCoinValue () * 500;
							}
							if (totalMoneyReward > 0) {
								InstantiateGoldScreen (totalMoneyReward);
							}
						}
					} else {
						// With the bonus flag present but off, or absent below, the reward is the
						// plain amount with no cap.
						totalMoneyReward = GlobalMethods.GetMoneyMadePerSecond (totalTimeElapsedSeconds);
						ObscuredPrefs.SetString (GlobalConstants.LAST_GIVEN_GOLD, totalMoneyReward.ToString ());
						if (totalMoneyReward > 0) {
							InstantiateGoldScreen (totalMoneyReward);
						}
					}
				} else {
					totalMoneyReward = GlobalMethods.GetMoneyMadePerSecond (totalTimeElapsedSeconds);
					ObscuredPrefs.SetString (GlobalConstants.LAST_GIVEN_GOLD, totalMoneyReward.ToString ());
					if (totalMoneyReward > 0) {
						InstantiateGoldScreen (totalMoneyReward);
					}
				}
			} else {
				Debug.Log ("[DataManager] Primera vez que entra al juego. No hay recompensa");
			}
		}

		/// <summary>
		/// Destroys the screen, adds the gold as a prize so OnMoneyAdded does not fire, and clears
		/// the pending reward.
		/// </summary>
		private static void GiveReward (double  totalMoneyMade)
		{
			if (goldScreenGO != null) {
				Destroy (goldScreenGO);
			}
			AddMoney (totalMoneyMade, true);
			totalMoneyReward = 0;
		}

		/// <summary>
		/// Under 5, the value is paid in one step; otherwise in five equal steps 0.05 s apart, so
		/// 100 arrives as five of 20. AddMoney rounds each step up, so 7 arrives as five steps of
		/// 1.4 that raise a whole balance by 9.
		/// </summary>
		IEnumerator CAddMoneyOverTime (double  value)
		{
			int numSteps = 1;
			if (value >= 5) {
				numSteps = 5;
			}

			double  step = value / numSteps;

			for (int i = 0; i < numSteps; i++) {
				yield return moneyWaitForSeconds;
				if (step > 0) {
					AddMoney (step);
				}
			}
		}

		/// <summary>
		/// Always five steps with no threshold; each goes through SubtractMoney, so no rounding
		/// applies.
		/// </summary>
		IEnumerator CSubMoneyOverTime (double  value)
		{
			double  step = value / 5;
			for (int i = 0; i < 5; i++) {
				yield return moneyWaitForSeconds;
				SubtractMoney (step);
			}
		}

		/// <summary>
		/// Zeroes gold and blocks AddMoney for three seconds through CancelMoneyEarn.
		/// </summary>
		public void Reset ()
		{
			money = 0;
			money_text.text = "0";
			CancelMoneyEarn ();

			// Queued fame is banked, so 10 obtained and 4 queued become 14 and 0.
			obtainedFame += queuedFame;
			queuedFame = 0;

			if (OnFameUpdated != null) {
				OnFameUpdated (obtainedFame, queuedFame);
			}

			// Crew slots are zeroed and dps set directly, without UpdateDPS or a label refresh.
			for (int i = 0; i < numTripulantes; i++) {
				daño_tripulantes [i] = 0;
			}

			daño_capitan = 0;
			dps = 0;
			// Tap damage goes back to 1 while the stored captain damage is 0.
			dpt = 1;
			totalTripulationLevelsUpgraded = 0;

			SetBasicMultipliers ();
		}

		/// <summary>
		/// Se usa en el Awake y en el Reset
		/// </summary>
		private void SetBasicMultipliers ()
		{
			globalDamageBonus = 1;
			globalGoldBonus = 1;
			criticalChance = 3;
			criticalDamage = 3;
			boxDropChance = Global.GlobalVariables.GetTutorialCompleted (3) ? 4 : 0;
			globalTapDamageBonus = 1;
			dpsToTapConversion = 0;
			goldVideoBonus = 1;
			mimicChance = 2;

			criticalChance += criticalChance * tapCriticalChanceArtifactEffect / 100;
			criticalDamage += criticalDamage * tapCriticalDamageArtifactEffect / 100;
			mimicChance += mimicChance * goldEnemyChanceArtifactEffect / 100;
		}

		private void CancelMoneyEarn ()
		{
			canEarnMoney = false;
			// Invoke locates the method by name, so this string must match ReactivateMoneyEarn.
			Invoke ("ReactivateMoneyEarn", 3f);
		}

		private void ReactivateMoneyEarn ()
		{
			canEarnMoney = true;
		}
	}
