/*
 * Runs level progression: it counts a world level and sub-level in static fields and spawns one
 * pooled enemy per sub-level. It moves to the next level once the sub-level reaches maxSubLevel,
 * and treats multiples of 5 as boss levels, where the enter and leave buttons let the player drop
 * back a level or return. Start caches scene references and registers with DataManager, and
 * LoadData then restores the saved progress and creates the enemy pool, using the sub-level label
 * Start found. AddSubLevel, AddLevel, RemoveLevel and Reset all update the counters and labels,
 * then start SpawnEnemy, keeping the routine in spawnEnemyRoutine so a later sub-level can cancel
 * it. Boss spawns at level 100 and above may grant fame, and map changes swap the background
 * behind a timed transition screen.
 */
using DG.Tweening;
using Global;
using GameAnalyticsSDK;
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelController : MonoBehaviour, IData, IReseteable
{
    // --- CONSTANTS
    #region Constants
    private const int MAX_MAP_SPRITES = 5;
    #endregion
    // --- STATIC VARIABLES
    #region Static Variables
    private static int initialMaxSubLevel = 10;
    /// <summary>
    /// Sub-levels per level: initialMaxSubLevel plus the artifact bonus from
    /// MaxSubLevelArtifactEffect; labels show worldSubLevel - 1 out of this number.
    /// </summary>
    private static int maxSubLevel = 10;
    /// <summary>
    /// Highest worldLevel reached; AddLevel and LoadData raise or restore it, SaveData stores it
    /// and CalculateStoreFame reads it.
    /// </summary>
    public static ObscuredInt highestZone = 1;
    public static long numEnemiesKilled = 0;
    public static long numBossesKilled = 0;
    /// <summary>
    /// Fame shown on a boss spawn; CalculateFameToGive sets it only while resetGivenFame is true
    /// and then clears that flag, and nothing here sets the flag back to true.
    /// </summary>
    public static ObscuredLong givenFame = 0;
    public static ObscuredBool resetGivenFame = true;
    #endregion
    // --- SERIALIZED FIELDS
    #region Serialized Fields
    [HeaderAttribute("Levels (El nivel que pongas se guarda!")]
    public bool overrideWorldLevel = false;
    /// <summary>
    /// Read only by LoadData when overrideWorldLevel is set, after the saved values have been
    /// loaded, so they replace the saved level and sub-level.
    /// </summary>
    public int goToWorldLevel = 1;
    public int goToWorldSubLevel = 1;
    /// <summary>
    /// Mundo
    /// </summary>
    // Con estos arrays por cada índice se crea un mapa y quedan asociados
    // Se cambia el mapa del fondo actual por el que indique worldMapIndex
    [HeaderAttribute("World Maps")]
    public Sprite[] worldMapSprites = new Sprite[MAX_MAP_SPRITES];
    /// <summary>
    /// worldMapSprites and wavesSkeletons are indexed by worldMapIndex (0 to 4), while wavesGO is
    /// walked by its own index into wavesSkAnim, which has MAX_MAP_SPRITES slots.
    /// </summary>
    public GameObject[] wavesGO = new GameObject[MAX_MAP_SPRITES];
    public SkeletonDataAsset[] wavesSkeletons = new SkeletonDataAsset[MAX_MAP_SPRITES];
    /// <summary>
    /// Enemigos
    /// </summary>
    [HeaderAttribute("Enemies")]
    public Button enterBossButton;
    public Button leaveBossButton;
    public GameObject pooledGameObject;
    public Text fameText;
    /// <summary>
    /// While this halo object exists, boss spawns do not show the fame label; DestroyEnemy(true)
    /// destroys it.
    /// </summary>
    public static GameObject bossHaloGO;
    /// <summary>
    /// Cambio de mapa
    /// </summary>
    public GameObject backgroundToChange;
    #endregion
    // --- FIELDS AND PROPERTIES
    #region Fields and Properties
    public GameObject transitionScreenPrefab;
    #region __Levels
    /// <summary>
    /// Current level; every multiple of 5 is a boss level, multiples of 10 are full bosses and the
    /// rest mini bosses.
    /// </summary>
    public static int worldLevel = 1;
    /// <summary>
    /// 1-based sub-level; labels show one less, so sub-level 1 reads "0 / 10" with the default
    /// maximum.
    /// </summary>
    private static int worldSubLevel = 1;
    #endregion
    // --- Mundo
    #region World
    private GameObject transitionScreen;
    private Text levelText;
    private static Text subLevelText;
    #endregion
    // --- Enemies
    #region Enemies
    private GameObject enemyReference;
    /// <summary>
    /// "NONE" means no boss is remembered; RemoveLevel stores the current enemy name here so
    /// SpawnEnemy can rebuild the same boss on the next boss level until ResetBossName clears it.
    /// </summary>
    private string bossNameReference = "NONE";
    private Enemy enemyScript;
    /// <summary>
    /// Last started spawn coroutine, kept so AddSubLevel can stop a spawn that is still waiting
    /// before starting another.
    /// </summary>
    private IEnumerator spawnEnemyRoutine;
    private FastPool fastPool;
    private DamageSystem ds;
    #endregion
    // --- Artifacts
    #region Artifacts
    private static float fameProbabilityArtifactEffect = 0;
    private static float fameQuantityArtifactEffect = 0;
    private static int initialLevelArtifactEffect = 0;
    #endregion
    #region __Movement
    /// <summary>
    /// True after leaving a boss: AddSubLevel then keeps the counters unchanged and keeps
    /// respawning on the lower level. EnterBossBattle, Reset and DestroyEnemy(true) clear it.
    /// </summary>
    public bool wentToPreviousLevel = false;
    #endregion
    #endregion

    private bool needsToLoadSameBoss = false;

    #region Skeletons
    // Skeletons: necesitamos cambiar la skeletonDataAsset que debe asignar el SkeletonAnimation correspondiente
    // Además, aprovechamos para cachear todos los SkeletonAnimation antes de empezar.
    [NonSerialized]
    private WaitForSeconds superShortWait = new WaitForSeconds(0.1f),
        shortWait = new WaitForSeconds(0.5f),
        mediumWait = new WaitForSeconds(2f),
        longWait = new WaitForSeconds(2.5f);

    /// <summary>
    /// Filled in Start from wavesGO so ChangeWorldBackground can swap skeleton data without looking
    /// up components again.
    /// </summary>
    private SkeletonAnimation[] wavesSkAnim = new SkeletonAnimation[MAX_MAP_SPRITES];
    #endregion

    /// <summary>
    /// Selects the background sprite and wave skeleton; IncrementWorldMap cycles it 0, 1, 2, 3, 4,
    /// 0.
    /// </summary>
    public static int worldMapIndex = 0;

    #region TEMP
    public Text bossTextImage1;
    public Text bossTextImage2;
    public Image bg1;
    public Image bg2;

    /// <summary>
    /// Starting local positions of the boss banners, captured in Start and restored before each
    /// banner animation so repeated animations start from the same place.
    /// </summary>
    private Vector3 T_bossTextImage1;
    private Vector3 T_bossTextImage2;
    private Vector3 T_bg1;
    private Vector3 T_bg2;
    #endregion

    private Text worldCompletedText;
    private Text newLevelText;
    private Image bgImage;
    private SpriteRenderer bgTochangeSpriteRenderer;

    /// <summary>
    /// Found once in Start; LoadData and MaxSubLevelArtifactEffect copy it into subLevelText, the
    /// latter only when subLevelText is still null.
    /// </summary>
    private static Text worldSubLevelTextComponent;

    private AssetLoader al;

    public delegate void AddLevelEvent();
    /// <summary>
    /// Raised from AddLevel only when worldLevel is above 1.
    /// </summary>
    public static event AddLevelEvent OnLevelAdded;

    /// <summary>
    /// Finds the damage system, sub-level label and asset loader by hierarchy path, so these names
    /// must exist in the scene; LoadData reads worldSubLevelTextComponent set here.
    /// </summary>
    void Start()
    {
        DataManager.ReseteableObjects.Add(this);
        ds = GameObject.Find("GameController").GetComponent<DamageSystem>();
        bgTochangeSpriteRenderer = backgroundToChange.GetComponent<SpriteRenderer>();
        worldSubLevelTextComponent = GameObject.Find("Menu/UI/Top/Canvas/WorldSubLevel").GetComponent<Text>();
        al = gameObject.transform.parent.FindChild("AssetLoader").GetComponent<AssetLoader>();

        T_bossTextImage1 = bossTextImage1.transform.localPosition;
        T_bossTextImage2 = bossTextImage2.transform.localPosition;
        T_bg1 = bg1.transform.localPosition;
        T_bg2 = bg2.transform.localPosition;

        // Every wavesGO entry needs a SkeletonAnimation, and wavesGO may hold at most
        // MAX_MAP_SPRITES entries to fit wavesSkAnim.
        for (int i = 0; i < wavesGO.Length; i++)
        {
            wavesSkAnim[i] = wavesGO[i].GetComponent<SkeletonAnimation>();
        }

        // The buttons start the boss coroutines, which wait one frame between clearing the enemy
        // and moving the level.
        enterBossButton.onClick.AddListener(() =>
        {
            StartCoroutine(EnterBossBattle());
        });
        leaveBossButton.onClick.AddListener(() =>
        {
            StartCoroutine(LeaveBossBattle());
        });
        DataManager.DataObjects.Add(this);
    }

    #region AddLevel
    /// <summary>
    /// Increments worldLevel unless the player is back on a lower level, reports the finished level
    /// to GameAnalytics for levels above 1, spawns the next enemy and refreshes the labels and boss
    /// buttons.
    /// </summary>
    public void AddLevel()
    {
        if (!wentToPreviousLevel)
        {
            if (worldLevel > 1)
            {
                GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, "Level " + worldLevel);
            }
            worldLevel++;
        }

        if (worldLevel > highestZone)
        {
            highestZone = worldLevel;
        }

        // Every 10th level saves prefs and spawns on the next frame; other levels wait 0.5 s, e.g.
        // reaching 20 saves, reaching 21 waits.
        if (worldLevel % 10 == 0)
        {
            DataManager.SaveLocalPrefs();
            StartCoroutine(spawnEnemyRoutine = SpawnEnemy(null));
        }
        else
        {
            StartCoroutine(spawnEnemyRoutine = SpawnEnemy(shortWait));
        }
        levelText.text = worldLevel.ToString();
        subLevelText.text = (worldSubLevel - 1) + " / " + (maxSubLevel);

        if (OnLevelAdded != null && worldLevel > 1)
        {
            OnLevelAdded();
        }
        CheckBossButtonStatus();
        // Reported after the Complete event above, so analytics sees the old level finish before
        // the new one starts.
        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, "Level " + worldLevel);
    }
    #endregion
    #region AddSubLevel
    /// <summary>
    /// Called per defeated enemy; advances the sub-level or, at the last one, the level, and
    /// chooses the spawn delay.
    /// </summary>
    public void AddSubLevel()
    {
        // Cancels a spawn that is still waiting so two spawns cannot both run for one sub-level.
        if (spawnEnemyRoutine != null)
        {
            StopCoroutine(spawnEnemyRoutine);
        }
        if (!wentToPreviousLevel)
        {
            // At the last sub-level, e.g. 10 of 10 (10 % 10 == 0), the sub-level wraps to 1 and
            // AddLevel runs; at 7 of 10 it only becomes 8.
            if (worldSubLevel % maxSubLevel == 0)
            {
                worldSubLevel = 1;
                AddLevel();
            }
            else
            {
                worldSubLevel++;
                // Boss levels spawn on the next frame, others after shortWait.
                if (worldLevel % 5 == 0)
                {
                    StartCoroutine(spawnEnemyRoutine = SpawnEnemy(null));
                }
                else
                {
                    StartCoroutine(spawnEnemyRoutine = SpawnEnemy(shortWait));
                }

            }
            // Boss levels hide the counter because they consist of a single fight.
            if (worldLevel % 5 == 0)
            {
                subLevelText.text = string.Empty;
            }
            else
            {
                subLevelText.text = (worldSubLevel - 1) + " / " + (maxSubLevel);
            }
        }
        else
        {
            // On the lower level the counters stay fixed, so the same sub-level repeats with a
            // fresh enemy.
            if (worldLevel % 5 == 0)
            {
                StartCoroutine(spawnEnemyRoutine = SpawnEnemy(null));
            }
            else
            {
                StartCoroutine(spawnEnemyRoutine = SpawnEnemy(shortWait));
            }
        }


        CheckBossButtonStatus();
    }
    #endregion
    #region RemoveLevel
    /// <summary>
    /// Steps back from a boss level to the previous one, with the sub-level set to the maximum so
    /// the label reads full, e.g. "10 / 10".
    /// </summary>
    public void RemoveLevel()
    {
        // The name is stored only the first time, so leaving repeatedly keeps the first boss that
        // was met.
        if (bossNameReference == "NONE")
        {
            bossNameReference = enemyScript.GetEnemyName();
        }
        worldLevel--;
        worldSubLevel = maxSubLevel;

        levelText.text = worldLevel.ToString();
        subLevelText.text = worldSubLevel + " / " + (maxSubLevel);
        CheckBossButtonStatus();
        StartCoroutine(spawnEnemyRoutine = SpawnEnemy(null));
    }
    #endregion

    #region Reset
    /// <summary>
    /// Starts the run over at level 1 plus the initial-level artifact bonus, e.g. a bonus of 4
    /// gives level 5, on the first map with the initial enemy set.
    /// </summary>
    public void Reset()
    {
        ds.SetEnemyNull();
        wentToPreviousLevel = false;
        fameText.transform.parent.gameObject.SetActive(false);
        fameText.text = string.Empty;
        worldLevel = 1 + initialLevelArtifactEffect;
        worldSubLevel = 1;
        worldMapIndex = 0;
        levelText.text = worldLevel.ToString();
        subLevelText.text = (worldSubLevel - 1) + " / " + (maxSubLevel);
        ChangeWorldBackground();
        enterBossButton.gameObject.SetActive(false);
        leaveBossButton.gameObject.SetActive(false);
        // The current enemy goes back to the pool before the asset loader unloads and reloads the
        // enemies.
        DestroyEnemy();
        al.UnloadAllEnemies();
        al.LoadInitialEnemies();
        StartCoroutine(spawnEnemyRoutine = SpawnEnemy(null));
    }
    #endregion

    #region Boss
    /// <summary>
    /// Runs Check 0.1 s later through Invoke by method name, so renaming Check stops the buttons
    /// from updating.
    /// </summary>
    private void CheckBossButtonStatus()
    {
        Invoke("Check", 0.1f);
    }
    /// <summary>
    /// Sets the boss buttons for the current state: on a lower level, boss levels show Leave and
    /// other levels show Enter; otherwise boss levels show Leave only from level 15, and non-boss
    /// levels show neither.
    /// </summary>
    private void Check()
    {
        if (wentToPreviousLevel)
        {
            if (worldLevel % 5 == 0)
            {
                MoveBossBattleTexts();
                enterBossButton.gameObject.SetActive(false);
                leaveBossButton.gameObject.SetActive(true);
                subLevelText.text = string.Empty;
            }
            else
            {
                enterBossButton.gameObject.SetActive(true);
                leaveBossButton.gameObject.SetActive(false);
            }
        }
        else
        {
            if (worldLevel % 5 == 0)
            {
                MoveBossBattleTexts();
                enterBossButton.gameObject.SetActive(false);
                if (worldLevel >= 15)
                {
                    leaveBossButton.gameObject.SetActive(true);
                }
                else
                {
                    leaveBossButton.gameObject.SetActive(false);
                }
                subLevelText.text = string.Empty;
            }
            else
            {
                enterBossButton.gameObject.SetActive(false);
                leaveBossButton.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// DestroyEnemy(true) clears wentToPreviousLevel, so the flag is set after it; RemoveLevel runs
    /// a frame later and spawns on the lower level.
    /// </summary>
    public IEnumerator LeaveBossBattle()
    {
        DestroyEnemy(true);
        ds.SetEnemyNull();
        wentToPreviousLevel = true;
        yield return null;
        RemoveLevel();
    }
    /// <summary>
    /// Raises the level by hand and resets the sub-level, then AddSubLevel advances it from 1 to 2
    /// and spawns, e.g. going from 14 back to boss level 15.
    /// </summary>
    public IEnumerator EnterBossBattle()
    {
        ds.SetEnemyNull();
        DestroyEnemy();
        worldLevel++;
        worldSubLevel = 1;
        levelText.text = worldLevel.ToString();
        subLevelText.text = (worldSubLevel - 1) + " / " + (maxSubLevel);
        wentToPreviousLevel = false;
        yield return null;
        AddSubLevel();
        // Sets the buttons at once; the delayed Check from AddSubLevel applies its own rules 0.1 s
        // later.
        enterBossButton.gameObject.SetActive(false);
        leaveBossButton.gameObject.SetActive(true);
    }
    public void ResetBossName()
    {
        bossNameReference = "NONE";
    }
    #endregion
    #region Text
    /// <summary>
    /// Shows "BOSS" with the enemy's real name on multiples of 10 and a single "MINI BOSS" banner
    /// on other multiples of 5. The bars grow in over 1 s and shrink back over 1 s, while the texts
    /// slide to x = 0 and then off to +1100 or -1100.
    /// </summary>
    private void MoveBossBattleTexts()
    {
        if (worldLevel % 10 == 0)
        {
            bossTextImage1.text = "BOSS";
            bossTextImage2.text = enemyScript.GetRealName();
            bg2.gameObject.SetActive(true);
            bossTextImage2.gameObject.SetActive(true);
        }
        else
        {
            bossTextImage1.text = "MINI BOSS";
            bg2.gameObject.SetActive(false);
            bossTextImage2.gameObject.SetActive(false);
        }
        bossTextImage1.transform.localPosition = T_bossTextImage1;
        bossTextImage2.transform.localPosition = T_bossTextImage2;
        bg1.transform.localScale = new Vector3(bg1.transform.localScale.x, 0, bg1.transform.localScale.z);
        bg2.transform.localScale = new Vector3(bg2.transform.localScale.x, 0, bg2.transform.localScale.z);
        float duration = 1;
        Sequence seq1 = DOTween.Sequence();
        seq1.Append(
            bg1.transform.DOScaleY(1, duration).SetEase(Ease.OutCubic)
            ).Append(bg1.transform.DOScaleY(0, duration).SetEase(Ease.InCubic));
        Sequence seq2 = DOTween.Sequence();
        seq2.Append(
            bg2.transform.DOScaleY(1, duration).SetEase(Ease.OutCubic)
            ).Append(bg2.transform.DOScaleY(0, duration).SetEase(Ease.InCubic));
        Sequence seq3 = DOTween.Sequence();
        seq3.Append(
            bossTextImage1.transform.DOLocalMoveX(0, duration).SetEase(Ease.OutCubic)
            ).Append(bossTextImage1.transform.DOLocalMoveX(1100, duration).SetEase(Ease.InCubic));
        Sequence seq4 = DOTween.Sequence();
        seq4.Append(
            bossTextImage2.transform.DOLocalMoveX(0, duration).SetEase(Ease.OutCubic)
            ).Append(bossTextImage2.transform.DOLocalMoveX(-1100, duration).SetEase(Ease.InCubic));
    }
    #endregion
    #region Spawn/Destroy Enemies
    /// <summary>
    /// A null wait spawns on the next frame, otherwise after the given wait; the final 0.1 s wait
    /// only ends the routine.
    /// </summary>
    private IEnumerator SpawnEnemy(WaitForSeconds waitFor)
    {
        if (waitFor == null)
        {
            yield return null;
        }
        else
        {
            yield return waitFor;
        }

        // Only boss levels use the remembered boss name; other spawns pass "NONE", and IsBoss is
        // read after Init, so boss status comes from Init.
        if (bossNameReference != "NONE" && worldLevel % 5 == 0)
        {
            enemyScript.Init(true, bossNameReference);
        }
        else
        {
            enemyScript.Init(false, "NONE");
        }

        // The enemy starts at scale 0 and grows over 0.2 s to 1.4 for bosses or 1.2 otherwise.
        enemyReference = fastPool.FastInstantiate(new Vector3(0, 148, 426), Quaternion.identity, null);
        enemyReference.transform.localScale = new Vector3(0, 0, 0);
        // The integer overload returns 0 to 99, so rnd < 50 mirrors the enemy horizontally in 50
        // of 100 cases.
        float rnd = UnityEngine.Random.Range(0, 100);
        if (enemyScript.IsBoss)
        {
            CalculateFameToGive();
            if (givenFame > 0 && bossHaloGO == null)
            {
                fameText.transform.parent.gameObject.SetActive(true);
                fameText.text = "+" + givenFame + "";
            }
            if (rnd < 50)
            {
                enemyReference.transform.DOScale(new Vector3(-1.4f, 1.4f, 1), 0.2f);
            }
            else
            {
                enemyReference.transform.DOScale(new Vector3(1.4f, 1.4f, 1), 0.2f);
            }
        }
        else
        {
            if (rnd < 50)
            {
                enemyReference.transform.DOScale(new Vector3(-1.2f, 1.2f, 1), 0.2f);
            }
            else
            {
                enemyReference.transform.DOScale(new Vector3(1.2f, 1.2f, 1), 0.2f);
            }
        }


        yield return superShortWait;
    }

    /// <summary>
    /// Invoked by name once, 1 s after LoadData; it sets up the enemy LoadData already placed, with
    /// no pool fetch or grow animation.
    /// </summary>
    private void SpawnEnemyNoCoroutine()
    {
        enemyScript.Init(false, "NONE");
        if (enemyScript.IsBoss)
        {
            CalculateFameToGive();
            if (givenFame > 0 && bossHaloGO == null)
            {
                fameText.transform.parent.gameObject.SetActive(true);
                fameText.text = "+" + givenFame + "";
            }
        }

        float rnd = UnityEngine.Random.Range(0, 100);
        if (rnd < 50)
        {
            enemyReference.transform.localScale = new Vector3(-1.2f, 1.2f, 1);
        }
        else
        {
            enemyReference.transform.localScale = new Vector3(1.2f, 1.2f, 1);
        }

    }

    /// <summary>
    /// Stops the enemy's coroutines and invokes before returning it to the pool so it stops acting
    /// after removal; isBoss also clears the flag, halo and fame label.
    /// </summary>
    public void DestroyEnemy(bool isBoss = false)
    {
        enemyScript.StopAllCoroutines();
        enemyScript.CancelInvoke();

        fastPool.FastDestroy(enemyReference);

        if (isBoss)
        {
            wentToPreviousLevel = false;
            if (bossHaloGO != null)
            {
                GameObject.Destroy(bossHaloGO);
            }
            fameText.transform.parent.gameObject.SetActive(false);
            fameText.text = string.Empty;
        }
    }
    #endregion

    #region Immortal Elementalist Fame Code
    /// <summary>
    /// From level 100, every 50th level always grants fame, and others grant it when an integer
    /// roll of 0 to 100 is at most 25 plus the chance bonus (26 of 101 values with no bonus). The
    /// amount is base + ceil(base * bonus / 100), e.g. base 40 with a bonus of 25 gives 50.
    /// </summary>
    private void CalculateFameToGive()
    {
        if (worldLevel >= 100 && resetGivenFame)
        {
            if (worldLevel % 50 == 0)
            {
                long baseFame = GameController.CalculateFame();
                givenFame = baseFame + Mathf.CeilToInt((baseFame * fameQuantityArtifactEffect) / 100);
            }
            else
            {
                int rnd = UnityEngine.Random.Range(0, 101);
                long baseFame = GameController.CalculateFame();
                if (rnd >= 0 && rnd <= 25 + fameProbabilityArtifactEffect)
                {
                    givenFame = baseFame + Mathf.CeilToInt((baseFame * fameQuantityArtifactEffect) / 100);
                }
            }

            // Cleared even when the roll fails, so fame is rolled once until the flag is set true
            // again.
            resetGivenFame = false;
        }
    }

    /// <summary>
    /// Derives a fame value from highestZone: 1 at 100 or more, plus a truncated ((i - 80) /
    /// 25)^1.3 times (1 + quantity% / 100) for each boss level i from 105, times (20 + chance)%,
    /// plus 7. For highestZone 110 with no bonuses this gives 1 + 1 + 1 = 3, and 3 * 0.2 truncates
    /// to 0, so the result is 7; below 100 it is also 7.
    /// </summary>
    public static long CalculateStoreFame()
    {
        int chanceBonus = (int)fameProbabilityArtifactEffect;
        int quantityBonus = (int)fameQuantityArtifactEffect;
        int bossFame = highestZone >= 100 ? 1 : 0;
        for (int i = 105; i <= highestZone; i += 5)
        {
            bossFame += (int)(System.Math.Pow((i - 80) / 25d, 1.3d) * (1 + quantityBonus / 100d));
        }
        long fame = (long)(bossFame * ((20 + chanceBonus) / 100d)) + 7;

        return fame;
    }
    #endregion


    public void LoadData()
    {
        levelText = GameObject.Find("Menu/UI/Top/Canvas/WorldLevel").GetComponent<Text>();
        subLevelText = worldSubLevelTextComponent;

        // Plain PlayerPrefs win over ObscuredPrefs when both hold the level; highestZone is
        // restored only from saved data.
        if (PlayerPrefs.HasKey(GlobalConstants.WORLD_LEVEL) || ObscuredPrefs.HasKey(GlobalConstants.WORLD_LEVEL))
        {
            if (PlayerPrefs.HasKey(GlobalConstants.WORLD_LEVEL))
            {
                worldLevel = PlayerPrefs.GetInt(GlobalConstants.WORLD_LEVEL);
                worldSubLevel = PlayerPrefs.GetInt(GlobalConstants.WORLD_SUB_LEVEL);
                worldMapIndex = PlayerPrefs.GetInt(GlobalConstants.WORLD_INDEX);
                highestZone = PlayerPrefs.GetInt(GlobalConstants.HIGHEST_ZONE);
            }
            else
            {
                worldLevel = ObscuredPrefs.GetInt(GlobalConstants.WORLD_LEVEL);
                worldSubLevel = ObscuredPrefs.GetInt(GlobalConstants.WORLD_SUB_LEVEL);
                worldMapIndex = ObscuredPrefs.GetInt(GlobalConstants.WORLD_INDEX);
                highestZone = ObscuredPrefs.GetInt(GlobalConstants.HIGHEST_ZONE);
            }
            // A stored index of 5 wraps to map 0, and the sub-level is capped at the current
            // maximum, which depends on whether the artifact setter has already run.
            if (worldMapIndex == MAX_MAP_SPRITES)
            {
                worldMapIndex = 0;
            }
            if (worldSubLevel > maxSubLevel)
            {
                worldSubLevel = maxSubLevel;
            }
        }
        else
        {
            worldLevel = 1;
            worldSubLevel = 1;
            worldMapIndex = 0;
        }
        if (overrideWorldLevel)
        {
            worldLevel = goToWorldLevel;
            worldSubLevel = goToWorldSubLevel;
        }
        ChangeWorldBackground();
        CheckBossButtonStatus();
        levelText.text = worldLevel.ToString();
        if (worldLevel % 5 == 0)
        {
            subLevelText.text = string.Empty;
        }
        else
        {
            subLevelText.text = (worldSubLevel - 1) + " / " + (maxSubLevel);
        }

        // The pool and the first enemy are created here, so spawns and DestroyEnemy depend on
        // LoadData having run.
        fastPool = FastPoolManager.CreatePool(pooledGameObject, true, 1, 0);
        enemyReference = fastPool.FastInstantiate(new Vector3(0, 148, 426), Quaternion.identity, null);
        enemyScript = enemyReference.GetComponent<Enemy>();
        Invoke("SpawnEnemyNoCoroutine", 1);
    }

    /// <summary>
    /// Writes only to PlayerPrefs, so the next LoadData reads them through its first branch.
    /// </summary>
    public void SaveData()
    {
        PlayerPrefs.SetInt(GlobalConstants.WORLD_LEVEL, worldLevel);
        PlayerPrefs.SetInt(GlobalConstants.WORLD_SUB_LEVEL, worldSubLevel);
        PlayerPrefs.SetInt(GlobalConstants.WORLD_INDEX, worldMapIndex);
        PlayerPrefs.SetInt(GlobalConstants.HIGHEST_ZONE, highestZone);
    }

    #region Screen Transitions
    /// <summary>
    /// Pauses play, then over about 5 s slides the texts in by 2 s, swaps the background at 2 s,
    /// slides the texts out from 2.5 s and fades the image and resumes play at 3.5 s. The screen is
    /// destroyed at 5 s.
    /// </summary>
    public void ShowtransitionScreen()
    {
        ds.StopGame(true);
        if (transitionScreen == null)
        {
            transitionScreen = Instantiate(transitionScreenPrefab);
        }
        worldCompletedText = transitionScreen.transform.FindChild("Canvas/t_WorldCompleted").GetComponent<Text>();
        newLevelText = transitionScreen.transform.FindChild("Canvas/t_NewLevelText").GetComponent<Text>();
        bgImage = transitionScreen.transform.FindChild("Canvas/BackgroundImage").GetComponent<Image>();

        // Expects worldMapIndex to be advanced already, so index - 1 is the finished map: indices
        // 1 to 4 select texts 1 to 4, and index 0, reached by wrapping after map 4, selects text
        // 5.
        if (worldMapIndex - 1 == 0)
        {
            worldCompletedText.text = LM.GetText(GlobalConstants.T_MAPS, 1);
        }
        else if (worldMapIndex - 1 == 1)
        {
            worldCompletedText.text = LM.GetText(GlobalConstants.T_MAPS, 2);
        }
        else if (worldMapIndex - 1 == 2)
        {
            worldCompletedText.text = LM.GetText(GlobalConstants.T_MAPS, 3);
        }
        else if (worldMapIndex - 1 == 3)
        {
            worldCompletedText.text = LM.GetText(GlobalConstants.T_MAPS, 4);
        }
        else if (worldMapIndex == 0)
        {
            worldCompletedText.text = LM.GetText(GlobalConstants.T_MAPS, 5);
        }

        newLevelText.text = LM.GetText(GlobalConstants.T_MAPS, 0);

        worldCompletedText.gameObject.transform.localPosition = new Vector3(-900, -59, 0);
        newLevelText.gameObject.transform.localPosition = new Vector3(900, 88, 0);


        bgImage.CrossFadeAlpha(1, 0.5f, true);

        newLevelText.transform.DOLocalMoveX(0, 2);
        worldCompletedText.transform.DOLocalMoveX(0, 2);

        DOVirtual.DelayedCall(2, ChangeWorldBackground);

        newLevelText.transform.DOLocalMoveX(-900, 2).SetDelay(2.5f);
        worldCompletedText.transform.DOLocalMoveX(900, 2).SetDelay(2.5f);

        DOVirtual.DelayedCall(3.5f, SetAlphaToTransitionScreen).OnComplete(() =>
        {
            DOVirtual.DelayedCall(1.5f, DestroyTransitionScreen);
        });
    }

    /// <summary>
    /// Clears the references so the next ShowtransitionScreen instantiates the prefab and looks up
    /// its children again.
    /// </summary>
    private void DestroyTransitionScreen()
    {
        Destroy(transitionScreen);
        transitionScreen = null;
        newLevelText = null;
        worldCompletedText = null;
        bgImage = null;

    }

    private void SetAlphaToTransitionScreen()
    {
        bgImage.CrossFadeAlpha(0, 0.5f, true);
        ds.StopGame(false);
    }
    #endregion

    /// <summary>
    /// Applies worldMapIndex to the background sprite and to every wave, where Reset rebuilds each
    /// animation with the new skeleton data and each gets its own speed between 0.8 and 1.
    /// </summary>
    private void ChangeWorldBackground()
    {
        bgTochangeSpriteRenderer.sprite = worldMapSprites[worldMapIndex];
        for (int i = 0; i < wavesGO.Length; i++)
        {
            wavesSkAnim[i].skeletonDataAsset = wavesSkeletons[worldMapIndex];
            wavesSkAnim[i].Reset();
            wavesSkAnim[i].timeScale = UnityEngine.Random.Range(0.8f, 1f);
        }
    }

    /// <summary>
    /// Cycles the map index and loads that map's enemy set, the index plus 2 for maps 0 to 3 and 1
    /// for map 4, e.g. wrapping from 4 to 0 loads set 2; the background changes later through
    /// ChangeWorldBackground.
    /// </summary>
    public void IncrementWorldMap()
    {
        if (worldMapIndex < 4)
        {
            worldMapIndex++;

        }
        else
        {
            worldMapIndex = 0;
        }

        if (worldMapIndex == 0)
        {
            al.LoadWorldEnemies(2);
        }
        else if (worldMapIndex == 1)
        {
            al.LoadWorldEnemies(3);
        }
        else if (worldMapIndex == 2)
        {
            al.LoadWorldEnemies(4);
        }
        else if (worldMapIndex == 3)
        {
            al.LoadWorldEnemies(5);
        }
        else if (worldMapIndex == 4)
        {
            al.LoadWorldEnemies(1);
        }
    }

    #region Artifacts
    /// <summary>
    /// Percentage points added to the 25 threshold of the fame roll; the other three setters are
    /// also write-only.
    /// </summary>
    public static float FameProbabilityArtifactEffect
    {
        set
        {
            fameProbabilityArtifactEffect = value;
        }
    }

    /// <summary>
    /// Percent added to boss fame, also used in CalculateStoreFame after truncation to an integer.
    /// </summary>
    public static float FameQuantityArtifactEffect
    {
        set
        {
            fameQuantityArtifactEffect = value;
        }
    }

    /// <summary>
    /// Levels added to the starting level, read only by Reset.
    /// </summary>
    public static int InitialLevelArtifactEffect
    {
        set
        {
            initialLevelArtifactEffect = value;
        }
    }

    /// <summary>
    /// Replaces rather than adds to the bonus: maxSubLevel becomes 10 + value, then the label is
    /// redrawn, falling back to the static component if LoadData has not yet set subLevelText.
    /// </summary>
    public static int MaxSubLevelArtifactEffect
    {
        set
        {
            maxSubLevel = initialMaxSubLevel + value;
            if (worldLevel % 5 == 0)
            {
                if (subLevelText == null)
                {
                    subLevelText = worldSubLevelTextComponent;
                }
                subLevelText.text = string.Empty;
            }
            else
            {
                if (subLevelText == null)
                {
                    subLevelText = worldSubLevelTextComponent;
                }
                subLevelText.text = (worldSubLevel - 1) + " / " + (maxSubLevel);
            }
        }
    }
    #endregion

}
