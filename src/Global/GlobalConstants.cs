/*
 * String keys and names shared across the game, grouped by feature. Most are keys for values saved
 * with PlayerPrefs or ObscuredPrefs. Keys whose value ends in an underscore serve as prefixes, and
 * callers append an index to them: GlobalVariables builds TUTORIAL_STATUS_ plus a step number and
 * S_BOSS_ plus a boss index. The T_ entries name text resources rather than saved values. The
 * arrays at the end group some of the keys by the type of value stored under them.
 */
using UnityEngine;

namespace Global
{
    /// <summary>
    /// Holds only static members and is never instantiated here; other classes read the keys by
    /// field name, such as GlobalConstants.SFX.
    /// </summary>
    public class GlobalConstants
    {
        /// <summary>
        /// GAME_MONEY is listed in STRING_KEYS below, so it belongs with the keys saved as strings
        /// rather than as numbers.
        /// </summary>
        public static string GAME_MONEY = "GAME_MONEY";
        public static string WORLD_LEVEL = "WORLD_LEVEL";
        /// <summary>
        /// WORLD_LEVEL and WORLD_SUB_LEVEL both belong to INT_KEYS.
        /// </summary>
        public static string WORLD_SUB_LEVEL = "WORLD_SUB_LEVEL";
        public static string NOTIFICATIONS = "NOTIFICATIONS";


        /// <summary>
        /// GlobalVariables.InitAudioSettings reads SFX and MUSIC from PlayerPrefs as ints, where 0
        /// means muted and any other value means unmuted; if a key is absent, the mute flags keep
        /// their default of false.
        /// </summary>
        public static string SFX = "SFX";
        public static string MUSIC = "MUSIC";

        //Current zone index variable
        public static string WORLD_INDEX = "WORLD_INDEX";

        public static string HIGHEST_ZONE = "HIGHEST_ZONE";
        public static string CREW = "CREW";
        public static string CAPTAIN_LEVEL = "CAPTAIN_LEVEL";
        public static string NUM_BOXES = "NUM_BOXES";
        public static string QUEUED_FAME = "QUEUED_FAME";
        public static string OBTAINED_FAME = "OBTAINED_FAME";
        public static string POWER_IDOL = "POWER_IDOL";
        public static string STARTER_PACK = "STARTER_PACK";
        public static string TIME_LEFT_TO_WATCH_VIDEO = "TIME_LEFT_TO_WATCH_VIDEO";
        public static string VIDEO_GOLD_BONUS_ACTIVE = "VIDEO_GOLD_BONUS_ACTIVE";
        public static string VIDEO_GOLD_BONUS_TIME = "VIDEO_GOLD_BONUS_TIME";
        public static string MISSIONS_COMPLETED = "MISSIONS_COMPLETED";
        public static string SECONDS_SINCE_TREASURE = "SECONDS_SINCE_TREASURE";
        public static string SECONDS_SINCE_ROULETTE = "SECONDS_SINCE_ROULETTE";
        public static string SECONDS_SINCE_GOLD_VIDEO = "SECONDS_SINCE_GOLD_VIDEO";

        /// <summary>
        /// SYNC_PASS is the second member of STRING_KEYS.
        /// </summary>
        public static string SYNC_PASS = "SYNC_PASS";

        //Store State for Rating Screen
        public static string RATING_STATE = "RATING_STATE";

        //Store times that player got a treasure
        public static string TIMES_GOT_TREASURE = "TIMES_GOT_TREASURE";

        //Trip bought skills
        public static string TRIP_SKILLS_BOUGHT = "TRIP_SKILLS_BOUGHT_";

        //Tutorial status
        public static string TUTORIAL_ENABLED = "TUTORIAL_ENABLED";
        /// <summary>
        /// Prefix of the per-step tutorial keys: GlobalVariables appends indices 0 to 19, giving
        /// keys such as "TUTORIAL_STATUS_0" and "TUTORIAL_STATUS_19". It saves them as 1 or 0 ints
        /// in PlayerPrefs and falls back to ObscuredPrefs bools when loading.
        /// </summary>
        public static string TUTORIAL_STATUS_ = "TUTORIAL_STATUS_";

        //Player skills to buy with gold
        public static string SKILL_AUTO_TAP = "SKILL_AUTO_TAP";
        public static string SKILL_CRITICAL_CHANCE = "SKILL_CRITICAL_CHANCE";
        public static string SKILL_CRITICAL_DAMAGE = "SKILL_CRITICAL_DAMAGE";
        public static string SKILL_DPS_INCREASE = "SKILL_DPS_INCREASE";
        public static string SKILL_TAP_DAMAGE = "SKILL_TAP_DAMAGE";

        //Custom string to know of skills bought
        public static string SHOW_NEW_SKILL_BUTTON = "SHOW_NEW_SKILL_BUTTON";

        //Skill cooldowns
        public static string CD_SKILL_AUTO_TAP = "CD_SKILL_AUTO_TAP";
        public static string CD_SKILL_CRITICAL_CHANCE = "CD_SKILL_CRITICAL_CHANCE";
        public static string CD_SKILL_CRITICAL_DAMAGE = "CD_SKILL_CRITICAL_DAMAGE";
        public static string CD_SKILL_DPS_INCREASE = "CD_SKILL_DPS_INCREASE";
        public static string CD_SKILL_TAP_DAMAGE = "CD_SKILL_TAP_DAMAGE";

        //DAILY REWARD
        public static string FIRST_PRIZE_DATE = "FIRST_PRIZE_DATE";
        public static string LAST_REWARD_TIME = "LAST_REWARD_TIME";
        public static string LAST_REWARD = "LAST_REWARD";
        //Variables to save Random values for the daily bonus
        public static string GOLD_DAILY_BONUS = "GOLD_DAILY_BONUS";
        public static string DPS_DAILY_BONUS = "DPS_DAILY_BONUS";

        /// <summary>
        /// GlobalVariables.LoadUserID reads the id under this key from PlayerPrefs first and tries
        /// ObscuredPrefs only when PlayerPrefs lacks the key.
        /// </summary>
        public static string PLAYFAB_ID = "PLAYFAB_ID";
        public static string LAST_SESSION_WAS_ONLINE = "LAST_SESSION_WAS_ONLINE";
        /// <summary>
        /// GlobalMethods.SaveCurrentTime stores DateTime.ToBinary as a decimal string under this
        /// key, and ConvertKeyToDateTime turns such a string back into a DateTime.
        /// GlobalVariables.LoadData checks both prefs stores for the key before it decides whether
        /// to show the video button.
        /// </summary>
        public static string LAST_SAVED_TIME = "LAST_SAVED_TIME";
        public static string LAST_COMPARED_TIME = "LAST_COMPARED_TIME";
        public static string LAST_GIVEN_GOLD = "LAST_GIVEN_GOLD";

        public static string LANGUAGE_SELECTED = "LANGUAGE_SELECTED";

        //ARTIFACTS
        public static string NUM_ARTIFACTS_GENERATED = "NUM_ARTIFACTS_GENERATED";
        public static string ARTIFACT_PLACEHOLDER_ = "ARTIFACT_PLACEHOLDER_";
        public static string ARTIFACT_BUY_PRICE = "ARTIFACT_BUY_PRICE";
        public static string ARTIFACT_REROLL_PRICE = "ARTIFACT_REROLL_PRICE";

        //TREASURES
        public static string MAX_TREASURES = "MAX_TREASURES";
        public static string STORE_SLOT_ID = "STORE_SLOT_ID";
        public static string NUM_TREASURES = "NUM_TREASURES";

        //TREASURES & ARTIFACTS
        public static string NUM_ARTIFACTS = "NUM_ARTIFACTS";
        /// <summary>
        /// ART_ID and TRS_ID end in an underscore only in their values, and SLOT_ID's value
        /// ("slot_price_") differs from its name, so search for these keys by value as well as by
        /// field name.
        /// </summary>
        public static string ART_ID = "ART_ID_";
        public static string TRS_ID = "TRS_ID_";
        public static string SLOT_ID = "slot_price_";
        public static string ID_COUNTER_TREASURE = "ID_COUNTER_TREASURE";

        //BOSS ARENA (values handed to scene 1 and each boss status, S_BOSS + boss index)
        public static string S_DPT = "S_DPT";
        public static string S_LEVEL = "S_LEVEL";
        public static string S_BOSS_ID = "S_BOSS_ID";
        /// <summary>
        /// Prefix for each boss status: GlobalVariables.BossesStatus reads S_BOSS plus i for every
        /// i below S_TavernController.NUMBER_BOSSES, for example "S_BOSS_0" and "S_BOSS_1".
        /// </summary>
        public static string S_BOSS = "S_BOSS_";

        //FRIENDS
        public static string FRIEND_ARTIFACT_LEVEL = "FRIEND_ARTIFACT_LEVEL";

        #region TXT STRINGS
        //Text file names
        public static string T_GOLDSCREEN = "GoldScreen";
        public static string T_SPINNINGWHEEL = "SpinningWheelScreen";
        public static string T_POPUP = "PopUp";
        public static string T_MISSIONS = "Missions";
        public static string T_OBJECTCLASSES = "ObjectClasses";

        //Artifacts
        public static string T_ARTIFACT_NAMES = "ArtifactNames";
        public static string T_ARTIFACT_DESCRIPTION = "ArtifactDescription";
        public static string T_ARTIFACT_STORIES = "ArtifactStory";

        public static string T_UI = "UI";

        //Treasure
        public static string T_TREASURE_CATEGORY = "TreasureCategory";
        public static string T_TREASURE_COMMON = "TreasureCommonTypes";
        public static string T_TREASURE_MAGICAL = "TreasureMagicalTypes";
        public static string T_TREASURE_RARE = "TreasureRareTypes";
        public static string T_TREASURE_QUALIFIER = "TreasureQualifier";
        public static string T_WORD_GENDERS = "WordGenders";

        public static string T_OPTIONS = "Options";

        public static string T_SCROLLER_MENUS = "ScrollerMenus";
        public static string T_SKILLS_TEXTS = "SkillsTexts";
        public static string T_CREWMEMBER_NAMES = "CrewMemberNames";
        public static string T_CREWMEMBER_DESCRIPTIONS = "CrewMemberDescriptions";

        public static string T_ACTIVE_SKILLS = "ActiveSkills";

        public static string T_TUTORIAL = "Tutorial";
        public static string T_STORE = "Store";
        public static string T_MAPS = "Maps";

        public static string T_RESET = "ResetScreen";

        public static string T_ENEMY_NAMES = "EnemyNames";

        public static string T_TREASURE_SUBSTITUTION = "TreasureSubstitutionScreen";

        public static string T_BUY_CONFIRMATION = "BuyConfirmation";
        public static string T_RATING_SCREEN = "RatingScreen";

        public static string T_DAILY_REWARDS = "DailyRewards";

        //Boss arena and tavern
        public static string T_SHICHIBUKAI = "Shichibukai";
        public static string T_SHICHIBUKAI_NAMES = "ShichibukaiNames";
        public static string T_SHICHIBUKAI_SURNAMES = "ShichibukaiSurnames";
        public static string T_TAVERN = "Tavern";
        public static string T_SHARING = "Sharing";

        //Social
        public static string T_SOCIAL_SCREEN = "SocialScreen";
        public static string T_FRIENDS_ARTIFACT = "FriendsArtifact";

        //Skins
        public static string T_SKINS_NAME = "SkinsName";
        public static string T_SKINS_UI = "SkinsUI";



        #endregion

        //Strings of the game
        public static string[] STRING_KEYS = { GAME_MONEY, SYNC_PASS };

        //Strings to initialize
        public static string[] INT_KEYS = { WORLD_LEVEL, WORLD_SUB_LEVEL, HIGHEST_ZONE, CAPTAIN_LEVEL, SKILL_AUTO_TAP, SKILL_CRITICAL_CHANCE, SKILL_CRITICAL_DAMAGE, SKILL_DPS_INCREASE, SKILL_TAP_DAMAGE, NUM_BOXES, MAX_TREASURES };
        public static string[] LONG_KEYS = { QUEUED_FAME, OBTAINED_FAME };
        /// <summary>
        /// BOOL_KEYS holds only the bare prefix TUTORIAL_STATUS_, not the indexed keys built from
        /// it.
        /// </summary>
        public static string[] BOOL_KEYS = { TUTORIAL_STATUS_ };
    }
}
