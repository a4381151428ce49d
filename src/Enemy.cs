/*
 * Runs one enemy on a Spine skeleton: it picks skeleton data, tracks hit points and the boss and
 * mimic flags, and on death pays out coins, may drop a cargo box and moves the level on. Init must
 * run after Awake. It loads the skeleton and sets boss status from the world level, then registers
 * with the damage system and becomes touchable after short delays. KillEnemy is the death path:
 * tutorial event, sounds, coins, kill counters with fame or a sublevel, a cargo box roll, then
 * DestroyEnemy. The static artifact effects are shared by every enemy and applied as percentage
 * bonuses.
 */
using UnityEngine;
using Global;
using DG.Tweening;

public class Enemy : MonoBehaviour {
	[SpineAnimation]
	public string idleAnim;
	[SpineAnimation]
	public string tapAnim;
	public delegate void TutorialKillEnemy (TutorialManager.TUTORIAL_TYPES index);
	public static event TutorialKillEnemy tutorialKillEnemy;
	public delegate void TutorialFirstBoxDrop1 (TutorialManager.TUTORIAL_TYPES index);
	public static event TutorialFirstBoxDrop1 tutorialFirstBoxDrop1;
	public delegate void TutorialFirstFame (TutorialManager.TUTORIAL_TYPES index);
	public static event TutorialFirstFame tutorialFirstFame;

	private SkeletonAnimation skeletonAnimation;
	private SkeletonDataAsset skelData;

	private int level;
	private double hitPoints;
	private double maxHitPoints;
	private double originalHitPoints;
	private bool isBoss;
	private bool isMimic;
	private string enemyName;
	private float timeToKill;

	private bool isDead;
	public int moneyModifier = 1;
	private bool canTouch;

	private DamageSystem ds;
	private LevelController lc;
	private SpriteRenderer sr;
	private GameController gc;
	private CoinManager cm;

	private SkeletonAnimation boxSmokeAnimation;

	private AssetLoader assetLoader;

	private static int bossTimeArtifactEffect;
	private static double goldValueArtifactEffect;
	public static float boxProbalityArtifactEffect;
	public static float mimicGoldQuantityArtifactEffect;

	/// <summary>
	/// GameObject.Find returns null for a missing name, so the GameController, AssetLoader and
	/// Game/boxEffect objects must exist before this enemy wakes.
	/// </summary>
	private void Awake ()
	{
		var gameController = GameObject.Find ("GameController").gameObject;
		lc = gameController.GetComponent<LevelController>();
		gc = gameController.GetComponent<GameController>();
		ds = gameController.GetComponent<DamageSystem>();
		cm = gameController.GetComponent<CoinManager>();
		sr = GetComponent<SpriteRenderer>();
		skeletonAnimation = gameObject.GetComponent<SkeletonAnimation>();
		assetLoader = GameObject.Find ("AssetLoader").GetComponent<AssetLoader>();
		boxSmokeAnimation = GameObject.Find ("Game/boxEffect").GetComponent<SkeletonAnimation>();

	}

	public bool IsBoss
	{
		get { return isBoss; }
		set { isBoss = value; }
	}

	public bool IsMimic
	{
		get { return isMimic; }
		set	{ isMimic = value; }
	}

	public double Hitpoints
	{
		get { return hitPoints; }
		set { hitPoints = value; }
	}

	public double MaxHitpoints
	{
		get { return maxHitPoints; }
		set { maxHitPoints = value; }
	}

	public double OriginalHitpoints
	{
		get { return originalHitPoints; }
		set { originalHitPoints = value; }
	}

	public int Level
	{
		get { return level; }
		set { level = value; }
	}

	public bool IsDead
	{
		get { return isDead; }
		set { isDead = value; }
	}

	public bool CanTouch
	{
		get { return canTouch; }
		set { canTouch = value; }
	}

	/// <summary>
	/// These set-only statics hold artifact bonuses shared by all enemies, read later in Init,
	/// CoinCreation and CargoBoxCreation.
	/// </summary>
	public static int BossTimeArtifactEffect
	{
		set { bossTimeArtifactEffect = value; }
	}

	public static float BoxProbalityArtifactEffect
	{
		set { boxProbalityArtifactEffect = value; }
	}

	public static double GoldValueArtifactEffect
	{
		set { goldValueArtifactEffect = value; }
	}

	public static float MimicGoldQuantityArtifactEffect
	{
		set { mimicGoldQuantityArtifactEffect = value; }
	}

	/// <summary>
	/// Any set at or below zero starts another LeaveBossBattle coroutine on the level controller;
	/// Init writes the field directly, so no coroutine starts there.
	/// </summary>
	public float TimeToKill
	{
		get { return timeToKill; }
		set
		{
			timeToKill = value;
			if(timeToKill <= 0)
			{
				lc.StartCoroutine(lc.LeaveBossBattle());
			}
		}
	}

	/// <summary>
	/// The name is only used when loadPreviousBoss is true; otherwise the asset loader supplies the
	/// next enemy in order.
	/// </summary>
	public void Init(bool loadPreviousBoss = false, string name = "NONE")
	{
		if(loadPreviousBoss)
		{
			skelData = assetLoader.GetEnemyByName(name);					
		}
		else
		{
			skelData = assetLoader.GetOrderedEnemy();
		}

		// A mimic is recognised only by this exact skeleton data name.
		isMimic = skelData.name == "E_0_0_SkeletonData";

		skeletonAnimation.skeletonDataAsset = skelData;
		skeletonAnimation.Reset();
		skeletonAnimation.state.AddAnimation(1, idleAnim, true, 0);

		level = LevelController.worldLevel;
		// Every fifth world level is a boss, e.g. level 10 is a boss and level 12 is not.
		isBoss = level % 5 == 0 ? true : false;
		timeToKill = 30 + bossTimeArtifactEffect;
		enemyName = skelData.name;
		// After an animation completes, a mimic's whole skeleton is reset, while other enemies
		// return to the setup pose.
		skeletonAnimation.state.Complete += delegate
		{
			if(isMimic)
				skeletonAnimation.Reset();
			else
				skeletonAnimation.skeleton.SetToSetupPose();
		};
		
		// The enemy reaches the damage system after 0.1 s and only accepts taps after 0.5 s.
		Invoke("SetAsEnemy", 0.1f);
		Invoke("SetTouchable", 0.5f);
	}

	private void SetAsEnemy()
	{
		ds.SetEnemy(this);
	}

	public void SetTouchable()
	{
		canTouch = true;
	}

	public void KillEnemy()
	{
		// SEND TUTORIAL EVENT
		if(tutorialKillEnemy != null)
		{
			tutorialKillEnemy(TutorialManager.TUTORIAL_TYPES.TUT_TAP);
		}

		AudioManager.instance.StartCoroutine(AudioManager.instance.RandomizeCoins(AudioManager.instance.s_coinDrop));
		AudioManager.instance.PlaySFX (AudioManager.SFX.EnemyDies);

		canTouch = false;
		isDead = true;
		CoinCreation();
		hitPoints = 0;

		// Bosses raise the boss count and settle fame; normal enemies raise the enemy count and
		// advance the sublevel.
		if(isBoss)
		{
			LevelController.numBossesKilled++;

			CheckFameAddition();
		}
		else
		{
			LevelController.numEnemiesKilled++;

			lc.AddSubLevel();
		}

		CargoBoxCreation();
		DestroyEnemy();
	}

	/// <summary>
	/// Coins equal the world level capped at 3, e.g. level 2 gives 2 coins, and bosses and mimics
	/// always give 10.
	/// </summary>
	private void CoinCreation()
	{
		int numberOfCoins;

		if(LevelController.worldLevel < 3)
		{
			numberOfCoins = LevelController.worldLevel;
		}
		else
		{
			numberOfCoins = 3;
		}

		if(isBoss || isMimic)
		{
			numberOfCoins = 10;
		}

		Vector3 spawnCoinPosition = transform.position;

		Vector3 rightEdge = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, 0, 0));

		// Coins spawn at a random x within 10% of the screen's right-edge world x on either side
		// of the enemy.
		spawnCoinPosition.x = Random.Range(spawnCoinPosition.x - rightEdge.x * 0.1f, spawnCoinPosition.x + rightEdge.x * 0.1f);

		// Scaling to zero hides the enemy at once.
		this.gameObject.transform.localScale = new Vector3(0, 0, 0);

		double coinValue;
		if(isMimic)
		{
			// Worked case: 1500 original HP at level 80 with all multipliers at 1 gives 100 ×
			// 1.025^5 ≈ 113.1. The mimic's ×10 makes it 1131.4, rounded up to 1132, then split
			// over 10 coins for 113.2 each. The growth factor is capped at 3.
			coinValue = System.Math.Ceiling(((originalHitPoints / 15d) * Mathf.Min(3, Mathf.Pow(1.025f, Mathf.Max(0, level - 75)))) * GameController.GetGlobalGold() * moneyModifier * GameController.GetGoldDailyBonus() * GameController.GetGoldVideoBonus() * 10d) / numberOfCoins;
            coinValue += coinValue * mimicGoldQuantityArtifactEffect / 100;
		}
		else
		{
			coinValue = System.Math.Ceiling(((originalHitPoints / 15d) * Mathf.Min(3, Mathf.Pow(1.025f, Mathf.Max(0, level - 75)))) * GameController.GetGlobalGold() * moneyModifier * GameController.GetGoldDailyBonus() * GameController.GetGoldVideoBonus()) / numberOfCoins;
		}

		
		// The bonuses compound: 100 with 10% then 20% gives 110 and then 132.
		coinValue += coinValue * goldValueArtifactEffect / 100f;
		coinValue += coinValue * TreasuresManager.GoldQuantityEffect / 100.0f;

		for(int i = 0; i < numberOfCoins; i++)
		{
			cm.CreateCoin(coinValue, spawnCoinPosition, "enemy");
		}
	}

	private void CheckFameAddition()
	{
		// A level 100 boss always adds one fame, and also raises the first-fame tutorial while
		// tutorial 9 is unfinished.
		if(level == 100)
		{
			Debug.Log("[Fame] Level 100 always gives 1 fame");
			GameController.AddQueuedFame(1L);
			if(!Global.GlobalVariables.GetTutorialCompleted(9))
			{
				// With no tutorial object yet, the event waits for OnFinishedInit; removing the
				// handler before adding it keeps it subscribed only once.
				if(Global.GlobalVariables.tutorialGO == null)
				{
					TutorialManager.OnFinishedInit -= SendTutorialEvent;
					TutorialManager.OnFinishedInit += SendTutorialEvent;
					Global.GlobalVariables.InstantiateTutorial();
				}
				else
				{
					SendTutorialEvent();
				}
			}
		}

		if(LevelController.givenFame > 0L)
		{
			Debug.Log("[Fame] Yeah fame!! Fame added: " + LevelController.givenFame);
			GameController.AddQueuedFame(LevelController.givenFame);
		}
		else
		{
			Debug.Log("[Fame] No fames were given");
		}

		// The accumulated fame is cleared after queueing, so the next boss starts from zero.
		LevelController.givenFame = 0;
		LevelController.resetGivenFame = true;
	}

	/// <summary>
	/// Sends tutorial event FIRST_FAME
	/// </summary>
	private void SendTutorialEvent()
	{
		// Unsubscribing here means the handler fires only once per subscription.
		TutorialManager.OnFinishedInit -= SendTutorialEvent;
		if(tutorialFirstFame != null)
		{
			tutorialFirstFame(TutorialManager.TUTORIAL_TYPES.TUT_FIRST_FAME);
		}
	}

	private void DestroyEnemy()
	{

		hitPoints = 0;

		if(isBoss)
		{
			lc.ResetBossName();
			// Every tenth level also moves the world map on and shows the transition screen,
			// except at world level 1 or while the wheel is playing.
			if(level % 10 == 0)
			{
				lc.IncrementWorldMap();
				if(LevelController.worldLevel > 1 && !Wheel.isPlayingWheel)
				{
					lc.ShowtransitionScreen();
				}
				lc.AddLevel();
				level = LevelController.worldLevel;
			}
			else
			{
				lc.AddLevel();
				level = LevelController.worldLevel;
			}
			lc.DestroyEnemy(true);

		}
		else
		{
			lc.DestroyEnemy(false);
		}
		ds.SetEnemyNull();					
	}

	private void CargoBoxCreation()
	{
		// No box rolls once boxes in the water plus stored boxes reach 5.
		if(Warehouse.boxesInWater + Warehouse.currentBoxes < 5)
		{
			// The integer Range excludes its maximum, so random is 1 to 101; a chance of 5
			// succeeds on 5 of those 101 values.
			int random = UnityEngine.Random.Range(1, 102);
			float rareBoxChance = GameController.GetBoxDropChance();
			rareBoxChance += rareBoxChance * boxProbalityArtifactEffect / 100f;
            rareBoxChance += rareBoxChance * TreasuresManager.BoxProbabilityEffect / 100f;

			// After going back a level, a box also needs the kill to take over 1.5 s at the
			// current DPS, e.g. 300 max HP at 100 DPS is 3 s.
			double timeTakenToKillEnemy = maxHitPoints / GameController.dps;

			if((!lc.wentToPreviousLevel && random <= rareBoxChance) || (lc.wentToPreviousLevel && timeTakenToKillEnemy > 1.5 && random <= rareBoxChance))
			{
				// SEND TUTORIAL EVENT
				if(tutorialFirstBoxDrop1 != null)
				{
					tutorialFirstBoxDrop1(TutorialManager.TUTORIAL_TYPES.TUT_WAREHOUSE1BOX1);
				}

				GameObject go = Instantiate (Resources.Load("Prefabs/CargoBox")) as GameObject;

				// Placing the box one unit closer on z draws it in front of the enemy.
				go.transform.position = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y, gameObject.transform.position.z - 1f);
				Warehouse.boxesInWater++;
				boxSmokeAnimation.gameObject.transform.position = go.transform.position;
				boxSmokeAnimation.state.SetAnimation (0, "Idle_yellow", false);
			}
		}	
	}

	public void SetHurtAnim()
	{
		// The tap animation plays once on track 1, with the looping idle queued after it.
		skeletonAnimation.state.SetAnimation(1, tapAnim, false);
		skeletonAnimation.state.AddAnimation(1, idleAnim, true, 0);
	}

	public void SetIdleAnim()
	{
	}

	public void HitByCannon()
	{
		// A cannon hit deals ten times the tap damage; it does not check for death here.
		hitPoints -= GameController.dpt * 10;
	}

	public string GetEnemyName()
	{
		return enemyName;
	}

	/// <summary>
	/// Known skeleton names map to localized enemy name indices 0–4; any other name, the mimic's
	/// included, gives an empty string.
	/// </summary>
	public string GetRealName()
	{
		if(enemyName == "E_1_0_SkeletonData")
		{
			return LM.GetText(Global.GlobalConstants.T_ENEMY_NAMES, 0);
		}
		else if(enemyName == "E_3_0_SkeletonData")
		{
			return LM.GetText(Global.GlobalConstants.T_ENEMY_NAMES, 1);
		}
		else if(enemyName == "E_2_0_SkeletonData")
		{
			return LM.GetText(Global.GlobalConstants.T_ENEMY_NAMES, 2);
		}
		else if(enemyName == "E_4_0_SkeletonData")
		{
			return LM.GetText(Global.GlobalConstants.T_ENEMY_NAMES, 3);
		}
		else if(enemyName == "E_5_0_SkeletonData")
		{
			return LM.GetText(Global.GlobalConstants.T_ENEMY_NAMES, 4);
		}
		
		return string.Empty;
	}
}
