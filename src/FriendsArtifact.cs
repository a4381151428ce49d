/*
 * Keeps one static level for the friends artifact card and turns it into bonuses: a gem tier, plus
 * damage-per-second and gold multipliers. Writing Level recomputes those values at once, so every
 * instance and caller reads the same numbers. Preview helpers apply the same formulas to Level + 1
 * and give tiers as display strings, and CalculateGemsToGive rolls the actual gem reward from the
 * current tier. Saving and loading keep the level under one ObscuredPrefs key, and loading goes
 * through the Level setter so the bonuses are fresh before the crew and DPS are recalculated.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class FriendsArtifact : MonoBehaviour, IData
{
    /// <summary>
    /// Static, so the level and its bonuses are shared by all instances rather than held per
    /// component.
    /// </summary>
    static ObscuredInt level;
    static int extraGems;
    static float extraDps;
    static float extraGold;
    static int gemsToGive;

    private CrewManager cm;

    /// <summary>
    /// Contains the level of the friends artifact card.
    /// </summary>
    public static ObscuredInt Level
    {
        get { return level; }
        set
        {
            level = value;
            // Recomputes tier and multipliers on every write; writing the backing field directly
            // would leave them stale.
            UpdateValues();
        }
    }

    public static int ExtraGems
    {
        get { return extraGems; }
        set { extraGems = value; }
    }

    public static int GemsToGive
    {
        get { return gemsToGive; }
        set { gemsToGive = value; }

    }

    public static float ExtraDps
    {
        get { return extraDps; }
        set { extraDps = value; }
    }

    public static float ExtraGold
    {
        get { return extraGold; }
        set { extraGold = value; }
    }


    // Use this for initialization
    void Awake()
    {
        cm = GameObject.Find("Controllers/GameController").GetComponent<CrewManager>();
    }

    void Start()
    {
        DataManager.DataObjects.Add(this);
    }

    #region Private Methods
    /// <summary>
    /// Handles the updating of this card values.
    /// </summary>
    static void UpdateValues()
    {
        //Calculate extra gems range
        if (Level <= 0)
            ExtraGems = 0;
        else if (Level > 0 && Level < 25)
            ExtraGems = 1;
        else if (Level >= 25 && Level < 50)
            ExtraGems = 2;
        else if (Level >= 50)
            ExtraGems = 3;

        // The gem tiers above fall at 0 or less, 1-24, 25-49 and 50 or more, giving 0 to 3. Each
        // level adds 10% to both multipliers: level 5 gives 1 + 0.5 = 1.5, and level 0 gives 1,
        // which leaves DPS and gold unchanged.
        ExtraDps = 1 + (0.1f * Level);
        ExtraGold = 1 + (0.1f * Level);

    }

    #endregion

    #region Public Methods

    public static float NextDps()
    {
        // Same formula as UpdateValues one level ahead, for previews: at level 5 this returns 1.6.
        return 1 + (0.1f * (Level + 1));
    }

    public static float NextGold()
    {
        return 1 + (0.1f * (Level + 1));
    }

    /// <summary>
    /// Maps a level to its gem tier and then to the range CalculateGemsToGive can roll for that
    /// tier: tier 1 shows "0-1", tier 2 "1" and tier 3 "1-2". Level 0 matches no branch and keeps
    /// tier 0, so it shows "0".
    /// </summary>
    public static string GetGemsRange(int _level)
    {
        int tempExtraGemsRange = 0;

        if (_level < 0)
            tempExtraGemsRange = 0;
        else if (_level > 0 && _level < 25)
            tempExtraGemsRange = 1;
        else if (_level >= 25 && _level < 50)
            tempExtraGemsRange = 2;
        else if (_level >= 50)
            tempExtraGemsRange = 3;

        string gemsString = string.Empty;
        if (tempExtraGemsRange == 0)
            gemsString = "0";

        else if (tempExtraGemsRange == 1)
            gemsString = "0-1";

        else if (tempExtraGemsRange == 2)
            gemsString = "1";

        else if (tempExtraGemsRange == 3)
            gemsString = "1-2";

        return gemsString;
    }

    /// <summary>
    /// Same mapping as GetGemsRange applied to Level + 1: at level 24 the next level, 25, is tier 2
    /// and shows "1".
    /// </summary>
    public static string NextGems()
    {
        int tempExtraGemsRange = 0;

        if ((Level + 1) < 0)
            tempExtraGemsRange = 0;
        else if ((Level + 1) > 0 && (Level + 1) < 25)
            tempExtraGemsRange = 1;
        else if ((Level + 1) >= 25 && (Level + 1) < 50)
            tempExtraGemsRange = 2;
        else if ((Level + 1) >= 50)
            tempExtraGemsRange = 3;

        string gemsString = string.Empty;
        if (tempExtraGemsRange == 0)
            gemsString = "0";

        else if (tempExtraGemsRange == 1)
            gemsString = "0-1";

        else if (tempExtraGemsRange == 2)
            gemsString = "1";

        else if (tempExtraGemsRange == 3)
            gemsString = "1-2";

        return gemsString;
    }

    public static float CalculateMaxFriends()
    {
        // Starts at 10 and adds 5 per 100 world levels; the result is capped at 50.
        float amount = 10 + ((LevelController.worldLevel / 100) * 5);
        return amount >= 50 ? 50 : amount;
    }

    /// <summary>
    /// Rolls the reward from the current tier. Random.Range with int bounds excludes the upper
    /// bound, so tier 1 yields 0 or 1 and tier 3 yields 1 or 2, matching the GetGemsRange strings.
    /// The roll is also kept in GemsToGive.
    /// </summary>
    public static int CalculateGemsToGive()
    {
        if (ExtraGems == 0)
            GemsToGive = 0;
        else if (ExtraGems == 1)
            GemsToGive = Random.Range(0, 2);
        else if (ExtraGems == 2)
            GemsToGive = 1;
        else if (ExtraGems == 3)
            GemsToGive = Random.Range(1, 3);

        return GemsToGive;

    }

    #endregion

    #region IData Not Needed Functions

    public void SaveData()
    {
        ObscuredPrefs.SetInt(Global.GlobalConstants.FRIEND_ARTIFACT_LEVEL, Level);
    }

    public void LoadData()
    {
        // With no saved key the level resets to 0, which still runs the setter and gives tier 0
        // and multipliers of 1.
        if (ObscuredPrefs.HasKey(Global.GlobalConstants.FRIEND_ARTIFACT_LEVEL))
            Level = ObscuredPrefs.GetInt(Global.GlobalConstants.FRIEND_ARTIFACT_LEVEL);
        else
            Level = 0;

        // The crew's DPS takes the level's multiplier, whether the crew loaded before or after
        GameController.UpdateCrewValues();
        GameController.UpdateDPS();
    }

    #endregion
}
