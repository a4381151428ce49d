using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Collections;

/// <summary>
/// Damage to the current enemy: the player's taps on the play field (with critical hits), the
/// crew's DPS once a second and the auto-tap skill; each tap makes the captain attack. It gives the
/// enemy its hitpoints, runs the boss clock and kills the enemy when its hitpoints run out.
/// </summary>
public class DamageSystem : MonoBehaviour
{
	public delegate void TapDamageEvent(double damage);
	public static event TapDamageEvent OnTapDamageDealt;

	public delegate void KillEnemyEvent();
	public static event KillEnemyEvent OnEnemyKilled;

	public delegate void KillBossEvent();
	public static event KillBossEvent OnBossKilled;

	public static long numTaps = 0;

	private static float tapDamageArtifactEffect;

	[Header("Enemy UI")]
	public Image healthBar;
	public Text healthText;
	public Text bossTimeText;

	[Header("Damage texts")]
	public GameObject damageTextPrefab;
	public Transform damageTextParent;

	public Enemy enemyTarget;

	[Header("Captain, who attacks on each tap")]
	public CaptainAnimation captainAnimation;

	private bool isStopped = false;
	private int activeTexts = 0;

	private WaitForSeconds textWait = new WaitForSeconds(1f);
	private WaitForSeconds critTextWait = new WaitForSeconds(2f);

	public static float TapDamageArtifactEffect
	{
		get { return tapDamageArtifactEffect; }
		set { tapDamageArtifactEffect = value; }
	}

	void Start()
	{
		bossTimeText.gameObject.SetActive(false);
		InvokeRepeating("DealDPS", 1f, 1f);
	}

	void Update()
	{
		if (Input.GetMouseButtonDown(0) && !EventSystem.current.IsPointerOverGameObject())
		{
			numTaps++;
			Tap();
		}

		if (!isStopped && CanDamage() && enemyTarget.IsBoss && enemyTarget.TimeToKill > 0)
		{
			// At 0 the enemy leaves the boss battle, which leaves no target
			enemyTarget.TimeToKill -= Time.deltaTime;

			if (enemyTarget != null)
			{
				bossTimeText.text = Mathf.CeilToInt(enemyTarget.TimeToKill).ToString();
			}
		}
	}

	/// <summary>
	/// Gives the enemy, spawned for the current level, its hitpoints and makes it the target.
	/// </summary>
	public void SetEnemy(Enemy enemy)
	{
		double hitpoints = GetEnemyHitpoints(enemy.Level);

		if (enemy.IsBoss)
		{
			hitpoints *= enemy.Level % 10 == 0 ? 10 : 5;
		}

		enemy.OriginalHitpoints = hitpoints;

		if (enemy.IsBoss)
		{
			hitpoints -= hitpoints * TreasuresManager.BossLifeEffect / 100;
		}

		enemy.MaxHitpoints = Math.Ceiling(hitpoints);
		enemy.Hitpoints = enemy.MaxHitpoints;
		enemy.IsDead = false;

		enemyTarget = enemy;

		bossTimeText.gameObject.SetActive(enemy.IsBoss);
		bossTimeText.text = Mathf.CeilToInt(enemy.TimeToKill).ToString();
		UpdateHealth();
	}

	public void SetEnemyNull()
	{
		enemyTarget = null;
		bossTimeText.gameObject.SetActive(false);
	}

	/// <summary>
	/// Stops (or lets go on) taps, DPS and the boss clock, e.g. while the wheel or a world
	/// transition shows.
	/// </summary>
	public void StopGame(bool stop)
	{
		isStopped = stop;
	}

	/// <summary>
	/// One tap of the auto-tap skill (InvokeRepeating by SkillController).
	/// </summary>
	public void AutoTap()
	{
		Tap();
	}

	/// <summary>
	/// The crew's DPS, once a second.
	/// </summary>
	public void DealDPS()
	{
		if (isStopped || !CanDamage() || GameController.dps <= 0)
		{
			return;
		}

		DealDamage(GameController.dps);
	}

	private void Tap()
	{
		if (isStopped || !CanDamage() || !enemyTarget.CanTouch)
		{
			return;
		}

		double damage = GameController.dpt;

		float criticalChance = GameController.GetCriticalChance();
		criticalChance += criticalChance * TreasuresManager.CriticProbabilityEffect / 100f;

		bool isCritical = UnityEngine.Random.Range(0f, 100f) < criticalChance;
		if (isCritical)
		{
			damage *= GameController.GetCriticalDamage();
		}

		AudioManager.instance.RandomizeSfx(AudioManager.instance.s_tap1, AudioManager.instance.s_tap2, AudioManager.instance.s_tap3, AudioManager.instance.s_tap4);
		enemyTarget.SetHurtAnim();
		captainAnimation.ChangeAttackAnim();
		captainAnimation.AddTap();
		ShowDamageText(damage, isCritical);

		if (OnTapDamageDealt != null)
		{
			OnTapDamageDealt(damage);
		}

		DealDamage(damage);
	}

	private void DealDamage(double damage)
	{
		enemyTarget.Hitpoints -= damage;

		if (enemyTarget.Hitpoints <= 0)
		{
			bool isBoss = enemyTarget.IsBoss;

			// Drops the coins, moves the level on and leaves no target
			enemyTarget.KillEnemy();

			if (isBoss)
			{
				if (OnBossKilled != null)
				{
					OnBossKilled();
				}
			}
			else
			{
				if (OnEnemyKilled != null)
				{
					OnEnemyKilled();
				}
			}
		}

		UpdateHealth();
	}

	private bool CanDamage()
	{
		return enemyTarget != null && !enemyTarget.IsDead;
	}

	private void UpdateHealth()
	{
		if (enemyTarget == null)
		{
			healthBar.fillAmount = 0;
			healthText.text = "0";
			return;
		}

		double hitpoints = Math.Max(0, enemyTarget.Hitpoints);
		healthBar.fillAmount = (float)(hitpoints / enemyTarget.MaxHitpoints);
		healthText.text = Utils.ParseNumber(Math.Ceiling(hitpoints));
	}

	private void ShowDamageText(double damage, bool isCritical)
	{
		GameObject textGO = Instantiate(damageTextPrefab);
		textGO.transform.SetParent(damageTextParent);

		activeTexts++;
		textGO.GetComponent<TextDamage>().Init(isCritical, Utils.ParseNumber(damage), activeTexts);

		StartCoroutine(DestroyDamageText(textGO, isCritical));
	}

	IEnumerator DestroyDamageText(GameObject textGO, bool isCritical)
	{
		yield return isCritical ? critTextWait : textWait;

		activeTexts--;
		Destroy(textGO);
	}

	/// <summary>
	/// Hitpoints of an enemy of the given level (the same curve GlobalMethods uses for gold).
	/// </summary>
	private static double GetEnemyHitpoints(int level)
	{
		int cappedLevel = Math.Min(level, 140);

		return Math.Ceiling(10 * (Math.Pow(1.6f, cappedLevel - 1) + cappedLevel - 1) * Math.Pow(1.15f, Math.Max(level - 140, 0)));
	}
}
