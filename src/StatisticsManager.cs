  /*
   * Collects the game's running statistics, stores them in player prefs, and shows them as one
   * rich-text block. Start copies the inspector Text into a static field and registers the
   * instance with DataManager.DataObjects. The static UpdateData can only run after some
   * instance's Start has set that field. LoadData and SaveData move counters between prefs keys
   * and static fields on other classes. Taps and kills go through ObscuredPrefs as longs.
   * Treasure, artifact and reset counts are saved to PlayerPrefs as ints and loaded from
   * PlayerPrefs first, falling back to ObscuredPrefs.
   */
  using UnityEngine;
  using CodeStage.AntiCheat.ObscuredTypes;
  using UnityEngine.UI;
  using Global;

  public class StatisticsManager : MonoBehaviour, IData {

    /// <summary>
    /// These keys are shared by LoadData and SaveData, so renaming one orphans any value already
    /// saved under the old key.
    /// </summary>
    private const string TOTAL_TAPS = "totalTaps";
    private const string NUM_ENEMIES_KILLED = "numEnemiesKilled";
    private const string NUM_BOSSES_KILLED = "numBossesKilled";
    private const string NUM_TREASURES_GENERATED = "numTreasuresGenerated";
    private const string NUM_TREASURES_OBTAINED = "numTreasuresObtained";
    private const string NUM_ARTIFACTS_OBTAINED = "numArtifactsObtained";
    private const string NUM_RESETS = "numResets";

    public Text statisticsText;
    /// <summary>
    /// Static so the static UpdateData can write to it; if several instances run Start, the last
    /// one's Text is used.
    /// </summary>
    private static Text m_StatisticsTextGO = null;


    // Use this for initialization
    void Start() {
      m_StatisticsTextGO = statisticsText;
      // Registration is what exposes LoadData and SaveData to DataManager; without it these
      // counters are neither restored nor stored.
      DataManager.DataObjects.Add (this);
    }

    /// <summary>
    /// Rebuilds the whole text on each call: the first line assigns and every later line appends.
    /// Labels come from LM.GetText with T_OPTIONS indices, and values are formatted through
    /// Utils.ParseNumber where shown.
    /// </summary>
    public static void UpdateData() {
      // The two bonuses are percentages applied one after the other, so they compound. With a base
      // of 10, an artifact effect of 20 and a treasure effect of 50: 10 becomes 12, then 18.
      float boxDropChance = GameController.GetBoxDropChance ();
      boxDropChance += (boxDropChance * Enemy.boxProbalityArtifactEffect) / 100;
      boxDropChance += (boxDropChance * TreasuresManager.BoxProbabilityEffect) / 100;

      //DPS
      m_StatisticsTextGO.text = "<color=#FF8A00FF>" + LM.GetText(GlobalConstants.T_OPTIONS, 15) + ":</color> " + Utils.ParseNumber(GameController.dps) + "\n";

      //DPT
      m_StatisticsTextGO.text += "<color=#FF8A00FF>" + LM.GetText(GlobalConstants.T_OPTIONS, 16) + ":</color> " + Utils.ParseNumber(GameController.dpt) + "\n\n";

      //Number of taps
      m_StatisticsTextGO.text += "<color=#FF8A00FF>" + LM.GetText(GlobalConstants.T_OPTIONS, 18) + ":</color> " + Utils.ParseNumber(DamageSystem.numTaps) + "\n";

      //Money
      m_StatisticsTextGO.text += "<color=#FF8A00FF>" + LM.GetText(GlobalConstants.T_OPTIONS, 17) + ":</color> " + GameController.money_text.text + "\n";

      //Number of resets
      m_StatisticsTextGO.text += "<color=#FF8A00FF>" + LM.GetText(GlobalConstants.T_OPTIONS, 27) + ":</color> " + ResetButton.numResets + "\n\n";

      // Highest Zone
      m_StatisticsTextGO.text += "<color=#FF8A00FF>" + LM.GetText (GlobalConstants.T_OPTIONS, 46) + ":</color> " + Utils.ParseNumber (LevelController.highestZone) + "\n";

      //Number of enemies killed
      m_StatisticsTextGO.text += "<color=#FF8A00FF>" + LM.GetText(GlobalConstants.T_OPTIONS, 19) + ":</color> " + Utils.ParseNumber(LevelController.numEnemiesKilled) + "\n";

      //Number of bosses killed
      m_StatisticsTextGO.text += "<color=#FF8A00FF>" + LM.GetText(GlobalConstants.T_OPTIONS, 20) + ":</color> " + Utils.ParseNumber(LevelController.numBossesKilled) + "\n";

      //Number of tripulations levels upgraded
      m_StatisticsTextGO.text += "<color=#FF8A00FF>" + LM.GetText(GlobalConstants.T_OPTIONS, 14) + ":</color> " + GameController.totalTripulationLevelsUpgraded + "\n\n";

      //Number of treasures generated
      m_StatisticsTextGO.text += "<color=#FF8A00FF>" + LM.GetText(GlobalConstants.T_OPTIONS, 21) + ":</color> " + Utils.ParseNumber(GlobalVariables.numTreasuresGenerated) + "\n";

      //Number of treasures obtained
      m_StatisticsTextGO.text += "<color=#FF8A00FF>" + LM.GetText(GlobalConstants.T_OPTIONS, 22) + ":</color> " + Utils.ParseNumber(GlobalVariables.numTreasuresObtained) + "\n";

      //Number of artifacts obtained
      m_StatisticsTextGO.text += "<color=#FF8A00FF>" + LM.GetText(GlobalConstants.T_OPTIONS, 23) + ":</color> " + Utils.ParseNumber(ArtifactsManager.numArtifactsObtained) + "\n";
      // Shows the artifact DPS effect through Utils.ParseNumber, and the double newline ends this
      // group.
      m_StatisticsTextGO.text += "<color=#FF8A00FF>" + LM.GetText (GlobalConstants.T_OPTIONS, 47) + ":</color> " + Utils.ParseNumber (ArtifactsManager.DPSEffect) + "\n\n";

      //Critical chance
      m_StatisticsTextGO.text += "<color=#FF8A00FF>" + LM.GetText(GlobalConstants.T_OPTIONS, 24) + ":</color> " + GameController.GetCriticalChance() + "%\n";
      // The critical damage factor is scaled by 100 and given a leading plus, so a value of 1.5
      // shows as +150%.
      m_StatisticsTextGO.text += "<color=#FF8A00FF>" + LM.GetText(GlobalConstants.T_OPTIONS, 48) + ":</color> +" + GameController.GetCriticalDamage() * 100 + "%\n";

      //Box probality
      m_StatisticsTextGO.text += "<color=#FF8A00FF>" + LM.GetText(GlobalConstants.T_OPTIONS, 25) + ":</color> " + boxDropChance + "%\n";

      //Mimic probality
      m_StatisticsTextGO.text += "<color=#FF8A00FF>" + LM.GetText(GlobalConstants.T_OPTIONS, 26) + ":</color> " + GameController.GetMimicChance() + "%\n";

    }

    /// <summary>
    /// A counter keeps its current in-memory value when neither store has its key.
    /// </summary>
    public void LoadData() {
      if (ObscuredPrefs.HasKey(TOTAL_TAPS)) {
        DamageSystem.numTaps = ObscuredPrefs.GetLong(TOTAL_TAPS);
      }
      if (ObscuredPrefs.HasKey(NUM_ENEMIES_KILLED)) {
        LevelController.numEnemiesKilled = ObscuredPrefs.GetLong(NUM_ENEMIES_KILLED);
      }
      if (ObscuredPrefs.HasKey(NUM_BOSSES_KILLED)) {
        LevelController.numBossesKilled = ObscuredPrefs.GetLong(NUM_BOSSES_KILLED);
      }
      // PlayerPrefs is checked first because SaveData writes this counter there. ObscuredPrefs is
      // read only when no PlayerPrefs copy exists.
      if (PlayerPrefs.HasKey(NUM_TREASURES_GENERATED)) {
        GlobalVariables.numTreasuresGenerated = PlayerPrefs.GetInt(NUM_TREASURES_GENERATED);
      } else if (ObscuredPrefs.HasKey(NUM_TREASURES_GENERATED)) {
        GlobalVariables.numTreasuresGenerated = ObscuredPrefs.GetInt(NUM_TREASURES_GENERATED);
      }
      if (PlayerPrefs.HasKey(NUM_TREASURES_OBTAINED)) {
        GlobalVariables.numTreasuresObtained = PlayerPrefs.GetInt(NUM_TREASURES_OBTAINED);
      } else if (ObscuredPrefs.HasKey(NUM_TREASURES_OBTAINED)) {
        GlobalVariables.numTreasuresObtained = ObscuredPrefs.GetInt(NUM_TREASURES_OBTAINED);
      }
      // Same lookup order as the treasure counters: the PlayerPrefs value wins over any
      // ObscuredPrefs value under the same key.
      if (PlayerPrefs.HasKey(NUM_ARTIFACTS_OBTAINED)) {
        ArtifactsManager.numArtifactsObtained = PlayerPrefs.GetInt(NUM_ARTIFACTS_OBTAINED);
      } else if (ObscuredPrefs.HasKey(NUM_ARTIFACTS_OBTAINED)) {
        ArtifactsManager.numArtifactsObtained = ObscuredPrefs.GetInt(NUM_ARTIFACTS_OBTAINED);
      }
      // Also sets ResetButton.numResets, which UpdateData prints directly without
      // Utils.ParseNumber.
      if (PlayerPrefs.HasKey(NUM_RESETS)) {
        ResetButton.numResets = PlayerPrefs.GetInt(NUM_RESETS);
      } else if (ObscuredPrefs.HasKey(NUM_RESETS)) {
        ResetButton.numResets = ObscuredPrefs.GetInt(NUM_RESETS);
      }
    }

    /// <summary>
    /// Writes every counter each call, whether or not it changed. Taps and kills go to
    /// ObscuredPrefs as longs, matching the GetLong reads in LoadData.
    /// </summary>
    public void SaveData() {
      ObscuredPrefs.SetLong(TOTAL_TAPS, DamageSystem.numTaps);
      ObscuredPrefs.SetLong(NUM_ENEMIES_KILLED, LevelController.numEnemiesKilled);
      ObscuredPrefs.SetLong(NUM_BOSSES_KILLED, LevelController.numBossesKilled);
      // These four go to PlayerPrefs as ints, and LoadData prefers PlayerPrefs for them, so after
      // a save any older ObscuredPrefs value under these keys is no longer read.
      PlayerPrefs.SetInt(NUM_TREASURES_GENERATED, GlobalVariables.numTreasuresGenerated);
      PlayerPrefs.SetInt(NUM_TREASURES_OBTAINED, GlobalVariables.numTreasuresObtained);
      PlayerPrefs.SetInt(NUM_ARTIFACTS_OBTAINED, ArtifactsManager.numArtifactsObtained);
      PlayerPrefs.SetInt(NUM_RESETS, ResetButton.numResets);
    }
  }
