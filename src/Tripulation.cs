/*
 * A single crew member row. It registers itself for saving and for the prestige reset, finds its
 * texts and buttons under its own transform, and derives its base cost and DPS from id. A buy
 * click raises the level once per buyCount while gold lasts; BuySkills then brings the applied
 * skills in line with the level, and RefreshStats recomputes cost and DPS, reports the DPS to
 * GameController and redraws the row. Loading goes through FakeLoad, which does the same steps
 * from a saved level.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// One crew member (entry of the crew list): hired and levelled with gold, it deals DPS. Its
/// skills are bought when it reaches each skill's level.
/// </summary>
public class Tripulation : MonoBehaviour, IData, IReseteable
{
    /// <summary>
    /// Raised by LoadData only, after FakeLoad has applied the saved level.
    /// </summary>
    public delegate void OnLoaded();
    public static event OnLoaded OnLoadedEvent;

    public delegate void OnLevelUpgrade();
    /// <summary>
    /// Raised once per level bought, so a buy with buyCount 10 can raise it up to 10 times.
    /// </summary>
    public static event OnLevelUpgrade OnLevelUpgraded;

    public delegate void TutorialBuyCrew3(TutorialManager.TUTORIAL_TYPES index);
    /// <summary>
    /// Raised after every buy click, even when no level could be paid.
    /// </summary>
    public static event TutorialBuyCrew3 tutorialBuyCrew3;

    [Header("Index in the crew (0-24): its CREW key and its slot in GameController's DPS")]
    public int id;

    // Level at which each skill is bought
    private static int[] skillLevels = { 10, 25, 50, 100, 200, 400, 800 };
    /// <summary>
    /// Paired with otherSkillValues by index. Skill 2 takes entry id % 6 and skill 4 takes (id + 3)
    /// % 6; for id 1 that is GTAP 0.1 and CHC 1.
    /// </summary>
    private static CrewSkills.SkillType[] otherSkillTypes = { CrewSkills.SkillType.GDPS, CrewSkills.SkillType.GTAP, CrewSkills.SkillType.DPSTOTAP, CrewSkills.SkillType.GOLD, CrewSkills.SkillType.CHC, CrewSkills.SkillType.CHD };
    private static float[] otherSkillValues = { 0.1f, 0.1f, 0.4f, 0.1f, 1f, 1f };

    private int level;
    /// <summary>
    /// How many crewSkills entries, from the first, are applied to GameController; BuySkills keeps
    /// it equal to the number of skillLevels the level reaches.
    /// </summary>
    private int skillsBought;
    private CrewSkills[] crewSkills;

    private double base_cost;
    private double base_dps;
    private double current_cost;
    private double current_dps;
    /// <summary>
    /// Sum of the costs of the next buyCount levels; it gates the buy button.
    /// </summary>
    private double accumulatedCost;
    private int buyCount = 1;

    private Text level_text;
    private Text next_dps_upgrade_text;
    private Text current_cost_text;
    private Text current_dps_text;
    private Button buy_button;
    private Button info_button;
    private CrewManager crewManager;

    void Awake()
    {
        DataManager.DataObjects.Add(this);
        DataManager.ReseteableObjects.Add(this);

        crewManager = GameObject.Find("GameController").GetComponent<CrewManager>();

        level_text = gameObject.transform.FindChild("level scroll/nivel").GetComponent<Text>();
        next_dps_upgrade_text = gameObject.transform.FindChild("BuyButton/daño_upgrade").GetComponent<Text>();
        current_cost_text = gameObject.transform.FindChild("BuyButton/coste").GetComponent<Text>();
        current_dps_text = gameObject.transform.FindChild("daño_total").GetComponent<Text>();

        buy_button = gameObject.transform.FindChild("BuyButton").GetComponent<Button>();
        buy_button.onClick.AddListener(() =>
        {
            Buy();

            if (tutorialBuyCrew3 != null)
            {
                tutorialBuyCrew3(TutorialManager.TUTORIAL_TYPES.TUT_BUY_CREW3);
            }
        });

        info_button = gameObject.transform.FindChild("InfoButton").GetComponent<Button>();
        info_button.onClick.AddListener(() => crewManager.SetUpCrewInfo(id));

        GameController.OnCheckMoneyAvailableEvent += CheckIfCostReached;

        // Each member costs 4.5 times the one before and deals a bit less DPS for its price
        base_cost = Math.Round(50 * Math.Pow(4.5, id));
        // Worked: id 0 gives cost 50 and DPS 5; id 1 gives cost 225 and DPS round(22.5 * 0.9) =
        // 20.
        base_dps = Math.Max(1, Math.Round(base_cost / 10 * Math.Pow(0.9, id)));

        // Entry i is bought at skillLevels[i].
        crewSkills = new CrewSkills[skillLevels.Length];
        crewSkills[0] = new CrewSkills(CrewSkills.SkillType.DPS, 0.5f);
        crewSkills[1] = new CrewSkills(CrewSkills.SkillType.DPS, 1f);
        crewSkills[2] = new CrewSkills(otherSkillTypes[id % otherSkillTypes.Length], otherSkillValues[id % otherSkillValues.Length]);
        crewSkills[3] = new CrewSkills(CrewSkills.SkillType.DPS, 1.5f);
        crewSkills[4] = new CrewSkills(otherSkillTypes[(id + 3) % otherSkillTypes.Length], otherSkillValues[(id + 3) % otherSkillValues.Length]);
        crewSkills[5] = new CrewSkills(CrewSkills.SkillType.GDPS, 0.2f);
        crewSkills[6] = new CrewSkills(CrewSkills.SkillType.EVO, 1f);

        // Priced at level 0 here; the saved level only arrives with LoadData.
        current_cost = GetCostAt(level);
    }

    public void CheckIfCostReached(double money)
    {
        // The button follows the multi-level accumulatedCost, while the reveal check below uses
        // only the next level's current_cost.
        buy_button.interactable = money >= accumulatedCost;

        // CrewManager is asked to reveal members once one level is affordable and either this
        // member or the next one (when there is a next) is still hidden.
        if (money >= current_cost
            && (!crewManager.IsCrewMemberVisible(id) || (id < CrewManager.MAX_CREW_MEMBERS - 1 && !crewManager.IsCrewMemberVisible(id + 1))))
        {
            crewManager.SetBuyableCrewMembersVisible();
        }
    }

    public void Buy()
    {
        int levelsBought = 0;

        // A pass buys only if gold covers it, and later passes still run but skip. The cost is
        // recomputed after each level, so the next pass pays the next level's price.
        for (int i = 0; i < buyCount; i++)
        {
            if (GameController.money >= current_cost)
            {
                GameController.SubtractMoney(current_cost);
                level++;
                levelsBought++;
                current_cost = GetCostAt(level);

                if (OnLevelUpgraded != null)
                {
                    OnLevelUpgraded();
                }
            }
        }

        // Sound, skills and stats update once per click, not once per level.
        if (levelsBought > 0)
        {
            AudioManager.instance.PlaySFX(AudioManager.SFX.LevelUp);
            BuySkills();
            RefreshStats();
        }
    }

    /// <summary>
    /// Buys the skills this level reaches (or gives back those it no longer reaches), applying
    /// the crew-wide ones to GameController.
    /// </summary>
    private void BuySkills()
    {
        int skillsReached = 0;
        // Counts the thresholds reached; level 30 reaches 2 (10 and 25).
        while (skillsReached < skillLevels.Length && level >= skillLevels[skillsReached])
        {
            skillsReached++;
        }

        // Skills are applied in order and given back newest first, so a lower level (as after
        // loading a smaller saved value) undoes exactly the extra ones.
        while (skillsBought < skillsReached)
        {
            ApplySkill(crewSkills[skillsBought], 1);
            skillsBought++;
        }

        while (skillsBought > skillsReached)
        {
            skillsBought--;
            ApplySkill(crewSkills[skillsBought], -1);
        }
    }

    private void ApplySkill(CrewSkills skill, int sign)
    {
        // DPS and EVO skills have no crew-wide effect here; GetDPSAt adds the DPS ones to this
        // member alone.
        switch (skill.GetSkillType())
        {
            case CrewSkills.SkillType.GDPS:
                GameController.IncreaseGlobalDamageBonus(sign * skill.GetGlobalDps());
                GameController.UpdateCrewValues();
                break;
            case CrewSkills.SkillType.GTAP:
                GameController.IncreaseGlobalTapDamageBonus(sign * skill.GetGlobalTap());
                break;
            case CrewSkills.SkillType.DPSTOTAP:
                // The skill's value is divided by 10, so the 0.4 of DPSTOTAP moves the conversion
                // by 0.04.
                GameController.IncreaseDpsToTapConversion(sign * skill.GetDpsConverted() / 10f);
                break;
            case CrewSkills.SkillType.GOLD:
                GameController.IncreaseGlobalGoldBonus(sign * skill.GetGold());
                break;
            case CrewSkills.SkillType.CHC:
                GameController.IncreaseCriticalChance(sign * skill.GetCriticalChance());
                break;
            case CrewSkills.SkillType.CHD:
                GameController.IncreaseCriticalDamage(sign * skill.GetCriticalDamage());
                break;
        }
    }

    private double GetCostAt(int _level)
    {
        // Worked: id 0 at level 10 costs 50 * 1.075^10 ≈ 103.05, which the ceiling makes 104 when
        // the artifact effect is 0.
        double cost = base_cost * Math.Pow(1.075, _level);
        cost += cost * GameController.TripulationCostArtifactEffect / 100;

        return Math.Ceiling(cost);
    }

    private double GetDPSAt(int _level)
    {
        double skillsBonus = 1;
        // Skills count by the level asked for, not by skillsBought, so the next-level preview
        // already includes a skill that level would reach.
        for (int i = 0; i < skillLevels.Length && _level >= skillLevels[i]; i++)
        {
            skillsBonus += crewSkills[i].GetDps();
        }

        // Level 0 gives 0 DPS. The power idol value is truncated to an int before it multiplies.
        double dps = base_dps * _level * skillsBonus * GameController.GetGlobalDps() * (int)GameController.GetPowerIdol() * GameController.GetDPSDailyBonus() * FriendsArtifact.ExtraDps;
        // The three percentage bonuses compound: 10% each gives 1.1^3 = 1.331 times the value.
        dps += dps * GameController.IncreaseDPSArtifactEffect / 100;
        dps += dps * TreasuresManager.DPSEffect / 100;
        dps += dps * ArtifactsManager.DPSEffect / 100;

        return Math.Round(dps);
    }

    /// <summary>
    /// Recomputes cost and DPS with the current multipliers and reports the DPS to GameController.
    /// </summary>
    public void RefreshStats()
    {
        current_cost = GetCostAt(level);
        current_dps = GetDPSAt(level);

        GameController.UpdateDPSid(id, current_dps);

        // Also refreshes accumulatedCost and the texts for the new cost and DPS.
        SetBuyCount(buyCount);
    }

    public void SetBuyCount(int _value)
    {
        buyCount = _value;

        accumulatedCost = 0;
        // With buyCount 3 at level 5 this adds the costs of levels 5, 6 and 7.
        for (int i = 0; i < buyCount; i++)
        {
            accumulatedCost += GetCostAt(level + i);
        }

        current_cost_text.text = Utils.ParseNumber(accumulatedCost);
        current_dps_text.text = Utils.ParseNumber(current_dps) + " DPS";
        level_text.text = level.ToString();

        if (buyCount == 1)
        {
            // Only a single-level buy shows the DPS gain; multi-buys show the count.
            next_dps_upgrade_text.text = "+" + Utils.ParseNumber(GetDPSAt(level + 1) - current_dps) + " DPS";
        }
        else
        {
            next_dps_upgrade_text.text = "x " + buyCount;
        }

        buy_button.interactable = GameController.money >= accumulatedCost;
    }

    public CrewSkills[] GetCrewSkills()
    {
        return crewSkills;
    }

    public int GetSkillsBought()
    {
        return skillsBought;
    }

    public int GetLevel()
    {
        return level;
    }

    public double GetCurrentCostValue()
    {
        return current_cost;
    }

    /// <summary>
    /// Reads the level saved under CREW + id and applies it, without counting as a load.
    /// </summary>
    public void FakeLoad()
    {
        string key = Global.GlobalConstants.CREW + id;

        // SaveData writes PlayerPrefs, so ObscuredPrefs is read only when no PlayerPrefs key
        // exists.
        if (PlayerPrefs.HasKey(key))
        {
            level = PlayerPrefs.GetInt(key);
        }
        else if (ObscuredPrefs.HasKey(key))
        {
            level = ObscuredPrefs.GetInt(key);
        }
        else
        {
            level = 0;
        }

        // Skills go first so their crew-wide bonuses are in GameController when the DPS is
        // recomputed.
        BuySkills();
        RefreshStats();

        // The hired ones and the first are shown, and CrewManager shows the others as the loaded gold allows
        gameObject.SetActive(level > 0 || id == 0);
        crewManager.SetBuyableCrewMembersVisible();
    }

    public void LoadData()
    {
        FakeLoad();

        if (OnLoadedEvent != null)
        {
            OnLoadedEvent();
        }
    }

    public void SaveData()
    {
        PlayerPrefs.SetInt(Global.GlobalConstants.CREW + id, level);
    }

    public void Reset()
    {
        // GameController's Reset already set the crew-wide multipliers back
        level = 0;
        // Bought skills are zeroed without being given back; the next BuySkills applies them again
        // from the first.
        skillsBought = 0;
        RefreshStats();

        // Only the first member stays shown after a reset.
        gameObject.SetActive(id == 0);
    }
}
