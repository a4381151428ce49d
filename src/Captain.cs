/*
 * Runs the captain's level-up panel: it keeps the captain's level, works out tap damage (DPT) and
 * upgrade price from that level, charges money on purchase, and keeps the panel's texts and buy
 * button in step. Awake finds the UI pieces and GameController, subscribes to money and
 * artifact/treasure events, runs Init, and registers with DataManager for reset and save/load. Buy
 * raises the level and calls UpdateStats, which pushes the new DPT into GameController.
 * SetBuyCount then totals the price of the next buyCount levels for the cost text and the button
 * state. LoadData and Reset both end by calling SetBuyCount(1).
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using CodeStage.AntiCheat.ObscuredTypes;
using Spine.Unity;
using GameAnalyticsSDK;

public class Captain : MonoBehaviour, IData, IReseteable
{
    private double base_dpt;
    private double base_cost;
    /// <summary>
    /// current_dpt is the value passed to GameController.UpdateDPT; next_dpt_upgrade holds the DPT
    /// one level above the current one.
    /// </summary>
    private double current_dpt;
    private double next_dpt_upgrade;
    private double current_cost;
    private int level;
    private Text current_dpt_text;
    private Text next_dpt_upgrade_text;
    private Text current_cost_text;
    private Text level_text;
    private Button buy_button;
    private GameObject gamecontroller;
    private GameController gc;

    public delegate void TutorialBuyCaptain3(TutorialManager.TUTORIAL_TYPES index);
    public static event TutorialBuyCaptain3 tutorialBuyCaptain3;

    public CrewManager crewManager;

    // Variables for Buy multiple
    public int buyCount = 1;
    /// <summary>
    /// Scratch values for SetBuyCount: auxLevel walks upward from level, and accumulatedCost sums
    /// the price of each level passed, so it is the full price of a buyCount batch.
    /// </summary>
    private int auxLevel;
    private double auxNextDptUpgrade;
    private double accumulatedCost = 0;

    public GameObject captainGO;
    private SkeletonAnimation levelUpEffect;

    void Awake()
    {
        DataManager.ReseteableObjects.Add(this);

        // gc must be found before Init runs, because GetCurrentDPT and the diagnostics in Init
        // read bonuses from it.
        gc = GameObject.Find("GameController").gameObject.GetComponent<GameController>();

        level_text = gameObject.transform.FindChild("level scroll/nivel").GetComponent<Text>();
        next_dpt_upgrade_text = gameObject.transform.FindChild("BuyButton/daño_upgrade").GetComponent<Text>();
        current_cost_text = gameObject.transform.FindChild("BuyButton/coste").GetComponent<Text>();
        current_dpt_text = gameObject.transform.FindChild("daño_total").GetComponent<Text>();
        levelUpEffect = GameObject.Find("Game/Barco/Crew/LevelUpEffect").GetComponent<SkeletonAnimation>();

        buy_button = gameObject.transform.FindChild("BuyButton").GetComponent<Button>();
        // The tutorial event fires after every click, whether or not Buy could afford any level.
        buy_button.onClick.AddListener(() =>
        {
            Buy();

            //CALL
            if (tutorialBuyCaptain3 != null)
            {
                tutorialBuyCaptain3(TutorialManager.TUTORIAL_TYPES.TUT_BUY_CAPTAIN3);
            }
        });

        //Actualiza el color del botón
        GameController.OnCheckMoneyAvailableEvent += CheckIfCostReached;
        // The button stays disabled until a money check or SetBuyCount compares money with
        // accumulatedCost.
        buy_button.interactable = false;

        // Init must run after the Find lookups above, since it writes to those Text fields.
        Init();
        ArtifactItem.OnDPTArtifactUpdated += this.UpdateData;
        TreasureItem.OnDPTArtifactUpdated += this.UpdateData;

        DataManager.DataObjects.Add(this);

    }

    /// <summary>
    /// Compares against the summed batch price, not the single-level current_cost, so with buyCount
    /// 10 the button lights only when all ten levels are affordable.
    /// </summary>
    public void CheckIfCostReached(double money)
    {
        if (money >= accumulatedCost)
        {
            buy_button.interactable = true;
        }
        else
        {
            buy_button.interactable = false;
        }
    }

    private void Init()
    {
        level = 1;

        current_cost = 5;
        accumulatedCost = 0;

        base_dpt = 1;

        current_dpt = GetCurrentDPT();

        if (current_dpt <= 0)
        {
            Debug.Log("Level: " + level + ", 1.01f^level: " + Math.Pow(1.01f, level) + ", gc.GetGlobalTapBonus(): " + gc.GetGlobalTapBonus() + ", GameController.dps: " + GameController.dps + ", gc.GetConversion: " + gc.GetDpsToTapConversion());
        }

        // At level 1 this is Math.Round(1 * 1.01) = 1, the first upgrade shown in the panel.
        next_dpt_upgrade = Math.Round(level * Math.Pow(1.01f, level));

        current_cost_text.text = Utils.ParseNumber(current_cost);
        next_dpt_upgrade_text.text = "" + Utils.ParseNumber(next_dpt_upgrade) + " DPT";
        current_dpt_text.text = base_dpt.ToString() + " DPT";
        level_text.text = level.ToString();

        // Sends the formula's inputs to GameAnalytics as an info-level error when the starting DPT
        // comes out below 1.
        if (current_dpt < 1)
        {
            GameAnalytics.NewErrorEvent(GAErrorSeverity.Info, "[DPT ERROR] Level: " + level + ", 1.01f^level: " + Math.Pow(1.01f, level) + ", gc.GetGlobalTapBonus(): " + gc.GetGlobalTapBonus() + ", GameController.dps: " + GameController.dps + ", gc.GetConversion: " + gc.GetDpsToTapConversion());
        }
    }

    /// <summary>
    /// Each of the buyCount passes re-checks money against current_cost. UpdateStats sets
    /// current_cost to the price of the new level, so once money runs short the remaining passes do
    /// nothing. Levels already bought stay bought.
    /// </summary>
    public void Buy()
    {
        for (int i = 0; i < buyCount; i++)
        {
            if (GameController.money >= current_cost)
            {
                levelUpEffect.gameObject.transform.position = new Vector3(captainGO.transform.position.x, captainGO.transform.position.y, captainGO.transform.position.z - 1);
                // The effect restarts only when track 0 is empty, so a batch bought in one click
                // plays the effect and the sound once.
                if (levelUpEffect.state.GetCurrent(0) == null)
                {
                    levelUpEffect.skeleton.SetToSetupPose();
                    levelUpEffect.state.SetAnimation(0, "Idle", false);
                    AudioManager.instance.PlaySFX(AudioManager.SFX.LevelUp);
                }

                level++;

                GameController.SubtractMoney(current_cost);

                UpdateStats();
            }
        }

        UpdateTexts();

        // The crew manager calls SetBuyCount again with its own captain batch size, which can
        // replace the buyCount used above.
        crewManager.ShowEstimatedValuesCaptain();
    }

    public void UpdateData()
    {
        UpdateStats();
        UpdateTexts();
    }

    private double GetCurrentDPT()
    {
        // Base damage is level times 1.01^level times the global tap bonus, plus a share of DPS,
        // all scaled by the damage skill. Example: level 10, bonus 1, dps 0, skill 1 gives 10 ×
        // 1.1046 ≈ 11.05, which rounds to 11.
        double gcDPT = Math.Round((level * Math.Pow(1.01f, level) * gc.GetGlobalTapBonus() + GameController.dps * gc.GetDpsToTapConversion() ) * gc.GetDamageSkillDPT());

        // The artifact percentage is applied first and the treasure percentage on the raised
        // value, so the two compound. With a 10% artifact, 11 becomes 12.1, and the result rounds
        // to 12.
        gcDPT += gcDPT * DamageSystem.TapDamageArtifactEffect / 100;
        gcDPT += gcDPT * TreasuresManager.TapDamageEffect / 100;

        return Math.Round(gcDPT);
    }

    private double GetNextDPT()
    {
        // Same formula as GetCurrentDPT, evaluated at level + 1.
        double gcNextDPT = Math.Round(((level + 1) * Math.Pow(1.01f, level + 1) * gc.GetGlobalTapBonus() + GameController.dps * gc.GetDpsToTapConversion()) * gc.GetDamageSkillDPT());

        gcNextDPT += gcNextDPT * DamageSystem.TapDamageArtifactEffect / 100;
        gcNextDPT += gcNextDPT * TreasuresManager.TapDamageEffect / 100;

        return Math.Round(gcNextDPT);
    }

    /// <summary>
    /// The parameter shadows the level field, so this gives the DPT at any level; SetBuyCount uses
    /// it for the level reached after a batch.
    /// </summary>
    private double GetNextDPTUpgradeFunctionAux(int level)
    {
        double gcNextDPT = Math.Round((level * Math.Pow(1.01f, level) * gc.GetGlobalTapBonus() + GameController.dps * gc.GetDpsToTapConversion()) * gc.GetDamageSkillDPT());

        gcNextDPT += gcNextDPT * DamageSystem.TapDamageArtifactEffect / 100;
        gcNextDPT += gcNextDPT * TreasuresManager.TapDamageEffect / 100;

        return Math.Round(gcNextDPT);
    }

    private double GetCurrentCost()
    {
        // Level 1 is fixed at 5. Above that, the multiplier is 5 + level, capped at 20 from level
        // 15 on. Examples: level 2 gives 7 × 1.1025 ≈ 7.72, rounded to 8; level 15 gives 20 ×
        // 2.079 ≈ 41.6, rounded to 42.
        if (level == 1)
        {
            return 5;
        }
        else
        {
            return 
                Math.Round(Math.Min(20, (5 + level)) * (Math.Pow(1.05f, level)));
        }
    }

    /// <summary>
    /// Same pricing as GetCurrentCost for an arbitrary level. Buy charges exactly these amounts
    /// level by level, so the batch total matches what a fully affordable Buy spends.
    /// </summary>
    private double GetCurrentCostAux(int level)
    {
        if (level == 1)
        {
            return 5;
        }
        else
        {
            return
                Math.Round(Math.Min(20, (5 + level)) * (Math.Pow(1.05f, level)));
        }
    }

    public int GetCaptainLevel()
    {
        return level;
    }

    /// <summary>
    /// Recomputes all three values from the current level and pushes the DPT to GameController.
    /// Both the artifact/treasure events and each purchase come through here.
    /// </summary>
    public void UpdateStats()
    {
        current_cost = GetCurrentCost();
        current_dpt = GetCurrentDPT();
        next_dpt_upgrade = GetNextDPT();

        gc.UpdateDPT(current_dpt);
    }

    public void UpdateTexts()
    {
        SetBuyCount(buyCount);
    }

    /// <summary>
    /// Sums the prices for levels level through level + buyCount − 1. Example: at level 2 with
    /// buyCount 3, that is 8 + 9 + 11 = 28, and auxLevel ends at 5.
    /// </summary>
    public void SetBuyCount(int _value)
    {
        buyCount = _value;

        auxLevel = level;
        accumulatedCost = 0;

        if (level == 1)
        {
            for (int i = 0; i < buyCount; i++)
            {
                accumulatedCost += GetCurrentCostAux(auxLevel);

                auxLevel = auxLevel + 1;
            }        
        }
        else
        {
            for (int i = 0; i < buyCount; i++)
            {
                accumulatedCost += GetCurrentCostAux(auxLevel);

                auxLevel = auxLevel + 1;
            }
        }

        // auxLevel is now level + buyCount, so with buyCount 1 this equals GetNextDPT.
        auxNextDptUpgrade = GetNextDPTUpgradeFunctionAux(auxLevel);

        current_cost_text.text = Utils.ParseNumber(accumulatedCost);

        // Level 1 shows a fixed "1 DPT" instead of the computed current_dpt.
        if (level == 1)
        {
            current_dpt_text.text = "1 DPT";
        }
        else
        {
            current_dpt_text.text = Utils.ParseNumber(current_dpt) + " DPT";
        }
        

        level_text.text = level.ToString();

        // A single purchase shows the next DPT, with fixed "+1 DPT" text at level 1. Batches show
        // only the multiplier, e.g. "x 10".
        if (buyCount == 1 && level == 1)
        {
            next_dpt_upgrade_text.text = "+1 DPT";
        }
        else if (buyCount == 1)
        {
            next_dpt_upgrade_text.text = "" + Utils.ParseNumber(auxNextDptUpgrade) + " DPT";
        }
        else
        {
            next_dpt_upgrade_text.text = "x " + buyCount;
        }

        if (GameController.money >= accumulatedCost)
        {
            buy_button.interactable = true;
        }
        else
        {
            buy_button.interactable = false;
        }
    }

    public void SetBuyGroupText()
    {
        if (buyCount != 1)
        {
            next_dpt_upgrade_text.text = "x " + buyCount;
        }
    }

    public int GetBuyCount()
    {
        return buyCount;
    }

    /// <summary>
    /// PlayerPrefs wins when both stores hold the key, and SaveData writes only to PlayerPrefs.
    /// With neither key, level keeps the value from Init, and only the texts are refreshed.
    /// </summary>
    public void LoadData()
    {
        if (PlayerPrefs.HasKey(Global.GlobalConstants.CAPTAIN_LEVEL) ||
            ObscuredPrefs.HasKey(Global.GlobalConstants.CAPTAIN_LEVEL))
        {
            level = PlayerPrefs.HasKey(Global.GlobalConstants.CAPTAIN_LEVEL) ?
                PlayerPrefs.GetInt(Global.GlobalConstants.CAPTAIN_LEVEL)
                : ObscuredPrefs.GetInt(Global.GlobalConstants.CAPTAIN_LEVEL);
            UpdateData();
            accumulatedCost = 0;
        }
        SetBuyCount(1);
    }

    public void SaveData()
    {
        PlayerPrefs.SetInt(Global.GlobalConstants.CAPTAIN_LEVEL, level);
    }

    /// <summary>
    /// Init does not call gc.UpdateDPT, so the next line is needed for GameController to receive
    /// the level-1 damage.
    /// </summary>
    public void Reset()
    {
        Init();
        gc.UpdateDPT(current_dpt); // the tap damage goes back with the level
        /* reseteo parámetros de compra */
        buyCount = 1;
        SetBuyCount(1);
    }
}
