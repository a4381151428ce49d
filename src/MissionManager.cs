/*
 * Keeps three Mission components, taken from the first three children of missionsContent, as the
 * player's active missions and persists each one's type, reward, progress and completed flag.
 * Start wires up the slots and registers with DataManager, whose LoadData call either restores
 * saved missions or rolls fresh random ones and saves them. When any Mission raises
 * OnMissionCompleted, only that slot is rerolled, and the three current types are passed to it.
 * Types, reward types and completed flags go to PlayerPrefs, while reward quantities and progress
 * go to ObscuredPrefs; loading accepts the presence key in either store.
 */
using System;
using System.Collections.Generic;
using Global;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
/// <summary>
/// Mission manager.
/// </summary>
public class MissionManager : MonoBehaviour, IData, IReseteable {

	/// <summary>
	/// Saved as its int value, so reordering or inserting members changes what saved games load.
	/// NONE is 0, which GetInt returns for a missing key, and it makes LoadActiveMissions roll a
	/// new mission for that slot.
	/// </summary>
	public enum MISSION_TYPE 
	{
		NONE,
		DAMAGE,
		MAKE_MONEY,
		ACCUMULATE_MONEY,
		REACH_LEVEL,
		KILL_BOSS,
		KILL_ENEMIES,
		OPEN_CHESTS,
		LEVEL_UP,
		GET_BOXES,
		ROLL_ROULETTE
	}

	/// <summary>
	/// Only the presence of this key matters: SaveData stores the key's own name as its value, and
	/// LoadData checks HasKey to choose between loading and creating missions.
	/// </summary>
	private const string K_ACTIVE_MISSIONS		  	= "ACTIVE_MISSIONS";
	private const string MISSION_1_TYPE           	= "MISSION_1_TYPE";
	private const string MISSION_1_COMPLETION_VALUE = "MISSION_1_COMPLETION_VALUE";
	private const string MISSION_1_COMPLETION_GOAL 	= "MISSION_1_COMPLETION_GOAL";
	private const string MISSION_1_REWARD_QUANTITY 	= "MISSION_1_REWARD_QUANTITY";
	private const string MISSION_1_REWARD_TYPE 		= "MISSION_1_REWARD_TYPE";
	private const string MISSION_1_COMPLETED 		= "MISSION_1_COMPLETED";
	private const string MISSION_2_TYPE           	= "MISSION_2_TYPE";
	private const string MISSION_2_COMPLETION_VALUE = "MISSION_2_COMPLETION_VALUE";
	private const string MISSION_2_COMPLETION_GOAL 	= "MISSION_2_COMPLETION_GOAL";
	private const string MISSION_2_REWARD_QUANTITY 	= "MISSION_2_REWARD_QUANTITY";
	private const string MISSION_2_REWARD_TYPE 		= "MISSION_2_REWARD_TYPE";
	private const string MISSION_2_COMPLETED 		= "MISSION_2_COMPLETED";
	private const string MISSION_3_TYPE           	= "MISSION_3_TYPE";
	private const string MISSION_3_COMPLETION_VALUE = "MISSION_3_COMPLETION_VALUE";
	private const string MISSION_3_COMPLETION_GOAL 	= "MISSION_3_COMPLETION_GOAL";
	private const string MISSION_3_REWARD_QUANTITY 	= "MISSION_3_REWARD_QUANTITY";
	private const string MISSION_3_REWARD_TYPE 		= "MISSION_3_REWARD_TYPE";
	private const string MISSION_3_COMPLETED 		= "MISSION_3_COMPLETED";


	[Header ("Prefabs")]
	public Transform missionCanvasContent;
	public GameObject missionButtonPrefab; 
	public GameObject missionsContent;

	[Header ("Reward Sprites")]
	public Sprite goldImage; 
	public Sprite gemImage; 
	public Sprite boxImage; 

	[Header ("Mission Settings")]
	public bool resetMissions;
	public bool forceMissionType;
	public MISSION_TYPE missionType = MISSION_TYPE.DAMAGE;
	/// <summary>
	/// Static copy of missionType, set in Start, readable without a reference to this component.
	/// </summary>
	public static MISSION_TYPE sMissionType = MISSION_TYPE.DAMAGE;
	/// <summary>
	/// Reused buffer filled by FakeCallToGenerateTreasures and read by ProcessTreasures, possibly
	/// later, once the treasure canvas finishes loading.
	/// </summary>
	List<Global.GlobalMethods.TREASURE_TYPE> treasureType = new List<Global.GlobalMethods.TREASURE_TYPE>();

	[Header ("Mission Notifications")]
	public GameObject missionNotificationImage;
	public Text missionNotificationText;
	/// <summary>
	/// Static count behind the badge; the two counter methods keep it between 0 and 3.
	/// </summary>
	private static int missionsCompleted;

	private List<Mission> activeMissions;
	/// <summary>
	/// Scratch list that CompleteMission fills and clears within one call.
	/// </summary>
	private List<MISSION_TYPE> activeMissionsType;
	private int numActiveMissions;

	private void Start()
	{
		activeMissions 		= new List<Mission>();
		activeMissionsType 	= new List<MISSION_TYPE>();
		for (int i = 0; i < 3; i++)
		{
			// Slot order follows child order: child 0 is saved under the MISSION_1 keys, child 1
			// under MISSION_2 and child 2 under MISSION_3. With fewer than three children,
			// GetChild throws here.
			activeMissions.Add(missionsContent.transform.GetChild(i).GetComponent<Mission>());
			activeMissions[i].Init(missionCanvasContent, missionButtonPrefab, goldImage, gemImage, boxImage);
		}

		sMissionType = missionType;

		// With resetMissions set, the presence key and the type, progress and goal keys are
		// deleted. PlayerPrefs is checked first, and ObscuredPrefs is cleared only when
		// PlayerPrefs lacks the presence key.
		if (resetMissions && PlayerPrefs.HasKey(K_ACTIVE_MISSIONS))
		{
			PlayerPrefs.DeleteKey(K_ACTIVE_MISSIONS);
			PlayerPrefs.DeleteKey(MISSION_1_TYPE);
			PlayerPrefs.DeleteKey(MISSION_1_COMPLETION_VALUE);
			PlayerPrefs.DeleteKey(MISSION_1_COMPLETION_GOAL);
			PlayerPrefs.DeleteKey(MISSION_2_TYPE);
			PlayerPrefs.DeleteKey(MISSION_2_COMPLETION_VALUE);
			PlayerPrefs.DeleteKey(MISSION_2_COMPLETION_GOAL);
			PlayerPrefs.DeleteKey(MISSION_3_TYPE);
			PlayerPrefs.DeleteKey(MISSION_3_COMPLETION_VALUE);
			PlayerPrefs.DeleteKey(MISSION_3_COMPLETION_GOAL);
		}
		else if (resetMissions && ObscuredPrefs.HasKey(K_ACTIVE_MISSIONS)){
			ObscuredPrefs.DeleteKey(K_ACTIVE_MISSIONS);
			ObscuredPrefs.DeleteKey(MISSION_1_TYPE);
			ObscuredPrefs.DeleteKey(MISSION_1_COMPLETION_VALUE);
			ObscuredPrefs.DeleteKey(MISSION_1_COMPLETION_GOAL);
			ObscuredPrefs.DeleteKey(MISSION_2_TYPE);
			ObscuredPrefs.DeleteKey(MISSION_2_COMPLETION_VALUE);
			ObscuredPrefs.DeleteKey(MISSION_2_COMPLETION_GOAL);
			ObscuredPrefs.DeleteKey(MISSION_3_TYPE);
			ObscuredPrefs.DeleteKey(MISSION_3_COMPLETION_VALUE);
			ObscuredPrefs.DeleteKey(MISSION_3_COMPLETION_GOAL);
		}

		// OnMissionCompleted is static on Mission, so a completion in any Mission instance reaches
		// CompleteMission along with the Mission that finished.
		Mission.OnMissionCompleted += CompleteMission;
		// Registering through the IData and IReseteable interfaces lets DataManager call LoadData,
		// SaveData and Reset on this object.
		DataManager.DataObjects.Add(this);
		DataManager.ReseteableObjects.Add(this);
	}

	private void OnDestroy()
	{
		Mission.OnMissionCompleted -= CompleteMission;
		DataManager.DataObjects.Remove(this);
		DataManager.ReseteableObjects.Remove(this);
	}

	/// <summary>
	/// Pushes the inspector's forceMissionType into every slot before rolling it, then saves at
	/// once so the presence key exists for the next load.
	/// </summary>
	private void CreateMissions()
	{
		for(int i = 0; i < 3; i++)
		{
			activeMissions[i].forceMissionType = forceMissionType;
			activeMissions[i].CreateRandomMission();
		}
		SaveData();
	}

	/// <summary>
	/// Passes the types of all three slots, including the finished one, to the finished mission's
	/// CreateRandomMission. The list is then cleared so that it starts empty on the next
	/// completion.
	/// </summary>
	private void CompleteMission(Mission mission)
	{
		activeMissionsType.Add(activeMissions[0].missionType);
		activeMissionsType.Add(activeMissions[1].missionType);
		activeMissionsType.Add(activeMissions[2].missionType);
		mission.CreateRandomMission(activeMissionsType);
		activeMissionsType.Clear();
	}

	/// <summary>
	/// Queues a fixed batch of three chests: RARE, MAGICAL, RARE. If the treasure canvas does not
	/// exist yet, it is instantiated and ProcessTreasures waits for TreasuresManager's
	/// finish-loading event; the -= before += stops repeated calls from subscribing twice. If the
	/// canvas already exists, the chests are queued at once.
	/// </summary>
	public void FakeCallToGenerateTreasures()
	{
		treasureType.Clear();
		treasureType.Add(Global.GlobalMethods.TREASURE_TYPE.RARE);
		treasureType.Add(Global.GlobalMethods.TREASURE_TYPE.MAGICAL);
		treasureType.Add(Global.GlobalMethods.TREASURE_TYPE.RARE);

		if(treasureType.Count > 0 && Global.GlobalVariables.treasureCanvasGO == null)
		{		
			TreasuresManager.OnFinishLoadingEvent -= ProcessTreasures;
			TreasuresManager.OnFinishLoadingEvent += ProcessTreasures;
			Global.GlobalVariables.InstantiateTreasureCanvas();
		}
		else if(treasureType.Count > 0 && Global.GlobalVariables.treasureCanvasGO != null)
		{
			ProcessTreasures();
		}
	}

	private void ProcessTreasures()
	{
		Debug.Log ("[MissionManager] Processing fake treasures");
		// Unsubscribes so that the one-shot subscription made in FakeCallToGenerateTreasures does
		// not fire again on a later load.
		TreasuresManager.OnFinishLoadingEvent -= ProcessTreasures;
		for (int i = 0; i < treasureType.Count; i++)
		{
			TreasuresManager.AddBuyTreasureToQueue(treasureType[i]);
		}
		TreasuresManager.CheckTreasuresInQueue(false);
	}

	#region IData implementation
	/// <summary>
	/// A saved set is loaded only when forceMissionType is off; with it on, new missions are always
	/// rolled and saved. For the completed count PlayerPrefs wins, and with the key in neither
	/// store the count is GetInt's default of 0.
	/// </summary>
	public void LoadData ()
	{
		if (PlayerPrefs.HasKey (K_ACTIVE_MISSIONS) && !forceMissionType) {
			LoadActiveMissions ();	
		} else if (ObscuredPrefs.HasKey (K_ACTIVE_MISSIONS) && !forceMissionType) {
			LoadActiveMissions ();	
		} else {
			CreateMissions ();
		}
		missionsCompleted = PlayerPrefs.HasKey (GlobalConstants.MISSIONS_COMPLETED) ? PlayerPrefs.GetInt (GlobalConstants.MISSIONS_COMPLETED) : ObscuredPrefs.GetInt (GlobalConstants.MISSIONS_COMPLETED);
	}

	/// <summary>
	/// Types and reward types come from whichever store holds the presence key. Quantities and
	/// progress always come from ObscuredPrefs and completed flags from PlayerPrefs, matching where
	/// SaveData writes them.
	/// </summary>
	private void LoadActiveMissions ()
	{
		for (int i = 0; i < 3; i++) {
			activeMissions [i].forceMissionType = forceMissionType;
		}

		MISSION_TYPE mission1Type;
		Mission.REWARD_TYPE mission1RewardType;
		MISSION_TYPE mission2Type;
		Mission.REWARD_TYPE mission2RewardType;
		MISSION_TYPE mission3Type;
		Mission.REWARD_TYPE mission3RewardType;
		if (PlayerPrefs.HasKey (K_ACTIVE_MISSIONS)) {
			mission1Type = (MISSION_TYPE)PlayerPrefs.GetInt (MISSION_1_TYPE);
			mission1RewardType = (Mission.REWARD_TYPE)PlayerPrefs.GetInt (MISSION_1_REWARD_TYPE);
			mission2Type = (MISSION_TYPE)PlayerPrefs.GetInt (MISSION_2_TYPE);
			mission2RewardType = (Mission.REWARD_TYPE)PlayerPrefs.GetInt (MISSION_2_REWARD_TYPE);
			mission3Type = (MISSION_TYPE)PlayerPrefs.GetInt (MISSION_3_TYPE);
			mission3RewardType = (Mission.REWARD_TYPE)PlayerPrefs.GetInt (MISSION_3_REWARD_TYPE);
		} else {
			mission1Type = (MISSION_TYPE)ObscuredPrefs.GetInt (MISSION_1_TYPE);
			mission1RewardType = (Mission.REWARD_TYPE)ObscuredPrefs.GetInt (MISSION_1_REWARD_TYPE);
			mission2Type = (MISSION_TYPE)ObscuredPrefs.GetInt (MISSION_2_TYPE);
			mission2RewardType = (Mission.REWARD_TYPE)ObscuredPrefs.GetInt (MISSION_2_REWARD_TYPE);
			mission3Type = (MISSION_TYPE)ObscuredPrefs.GetInt (MISSION_3_TYPE);
			mission3RewardType = (Mission.REWARD_TYPE)ObscuredPrefs.GetInt (MISSION_3_REWARD_TYPE);
		}

		// A slot whose saved type is NONE, including a missing key read as 0, gets a fresh random
		// mission instead of LoadMission. For example, a saved type of 0 for slot 2 rerolls only
		// slot 2, while slots 1 and 3 load.
		if (mission1Type != MISSION_TYPE.NONE) {
			activeMissions [0].LoadMission (mission1Type, mission1RewardType, ObscuredPrefs.GetDouble (MISSION_1_REWARD_QUANTITY),
				ObscuredPrefs.GetDouble (MISSION_1_COMPLETION_VALUE), ObscuredPrefs.GetDouble (MISSION_1_COMPLETION_GOAL),
				Convert.ToBoolean (PlayerPrefs.GetInt (MISSION_1_COMPLETED)));	
		} else {
			activeMissions[0].CreateRandomMission();
		}

		if (mission2Type != MISSION_TYPE.NONE) {
			activeMissions [1].LoadMission (mission2Type, mission2RewardType, ObscuredPrefs.GetDouble (MISSION_2_REWARD_QUANTITY),
				ObscuredPrefs.GetDouble (MISSION_2_COMPLETION_VALUE), ObscuredPrefs.GetDouble (MISSION_2_COMPLETION_GOAL),
				Convert.ToBoolean (PlayerPrefs.GetInt (MISSION_2_COMPLETED)));	
		} else {
			activeMissions[1].CreateRandomMission();
		}

		if (mission3Type != MISSION_TYPE.NONE) {
			activeMissions [2].LoadMission (mission3Type, mission3RewardType, ObscuredPrefs.GetDouble (MISSION_3_REWARD_QUANTITY),
				ObscuredPrefs.GetDouble (MISSION_3_COMPLETION_VALUE), ObscuredPrefs.GetDouble (MISSION_3_COMPLETION_GOAL),
				Convert.ToBoolean (PlayerPrefs.GetInt (MISSION_3_COMPLETED)));	
		} else {
			activeMissions[2].CreateRandomMission();
		}

	}


	public void SaveData ()
	{
		// Does nothing before Start has built the list. Slot i is written under the MISSION_(i+1)
		// keys, and any slot past the third is ignored.
		if (activeMissions != null && activeMissions.Count > 0) {
			PlayerPrefs.SetString (K_ACTIVE_MISSIONS, K_ACTIVE_MISSIONS);
			for (int i = 0; i < activeMissions.Count; i++) {
				if (i == 0) {
					PlayerPrefs.SetInt (MISSION_1_TYPE, (int)activeMissions [0].missionType);
					PlayerPrefs.SetInt (MISSION_1_REWARD_TYPE, (int)activeMissions [0].rewardType);
					PlayerPrefs.SetInt (MISSION_1_COMPLETED, Convert.ToInt32 (activeMissions [0].isMissionCompleted));
					ObscuredPrefs.SetDouble (MISSION_1_REWARD_QUANTITY, (double)activeMissions [0].rewardQuantity);
					ObscuredPrefs.SetDouble (MISSION_1_COMPLETION_VALUE, activeMissions [0].completionValue);
					ObscuredPrefs.SetDouble (MISSION_1_COMPLETION_GOAL, activeMissions [0].completionGoal);
				} else if (i == 1) {
					PlayerPrefs.SetInt (MISSION_2_TYPE, (int)activeMissions [1].missionType);
					PlayerPrefs.SetInt (MISSION_2_REWARD_TYPE, (int)activeMissions [1].rewardType);
					PlayerPrefs.SetInt (MISSION_2_COMPLETED, Convert.ToInt32 (activeMissions [1].isMissionCompleted));
					ObscuredPrefs.SetDouble (MISSION_2_REWARD_QUANTITY, (double)activeMissions [1].rewardQuantity);
					ObscuredPrefs.SetDouble (MISSION_2_COMPLETION_VALUE, activeMissions [1].completionValue);
					ObscuredPrefs.SetDouble (MISSION_2_COMPLETION_GOAL, activeMissions [1].completionGoal);
				} else if (i == 2) {
					PlayerPrefs.SetInt (MISSION_3_TYPE, (int)activeMissions [2].missionType);
					PlayerPrefs.SetInt (MISSION_3_REWARD_TYPE, (int)activeMissions [2].rewardType);
					PlayerPrefs.SetInt (MISSION_3_COMPLETED, Convert.ToInt32 (activeMissions [2].isMissionCompleted));
					ObscuredPrefs.SetDouble (MISSION_3_REWARD_QUANTITY, (double)activeMissions [2].rewardQuantity);
					ObscuredPrefs.SetDouble (MISSION_3_COMPLETION_VALUE, activeMissions [2].completionValue);
					ObscuredPrefs.SetDouble (MISSION_3_COMPLETION_GOAL, activeMissions [2].completionGoal);
				}
			}
		}
	}

	/// <summary>
	/// Capped at 3, one per slot: a fourth call leaves the count at 3 and only refreshes the badge.
	/// </summary>
	public void AddMissionToCounter()
	{
		if (missionsCompleted < 3)
		{
			missionsCompleted++;
		}

		UpdateNotifications();
	}

	/// <summary>
	/// Decrements and then clamps at 0, so a call with the count at 0 leaves it at 0; the badge
	/// refreshes on both paths.
	/// </summary>
	public void RemoveMissionToCounter()
	{
		missionsCompleted--;
		if (missionsCompleted >= 0)
		{
			UpdateNotifications();
		}
		else
		{
			missionsCompleted = 0;
			UpdateNotifications();
		}
	}

	/// <summary>
	/// The badge image shows only for a nonzero count, while the text always shows the number, for
	/// example "2" or "0".
	/// </summary>
	private void UpdateNotifications()
	{
		if (missionsCompleted != 0)
		{
			missionNotificationImage.SetActive(true);
		}
		else
		{
			missionNotificationImage.SetActive(false);
		}

		missionNotificationText.text = missionsCompleted.ToString();
	}

	#endregion

	#region IReseteable implementation
	/// <summary>
	/// Applies CompleteWithoutReward to every slot; it does not change the badge count or save
	/// anything itself.
	/// </summary>
	public void Reset()
	{
		for(int i = 0; i < activeMissions.Count; i++)
		{
			activeMissions[i].CompleteWithoutReward();
		}
	}
	#endregion

}
