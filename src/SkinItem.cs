/*
 * Models one collectible skin: its level, its collected pieces and the stat bonuses it grants. The
 * constructor fixes a per-skin table of piece costs, and LevelUp spends pieces from that table.
 * LoadEffects turns the current level into parallel lists of effect types and amounts.
 * ApplyEffects adds those amounts to the static totals in TreasuresManager and GameController, and
 * DeleteEffects subtracts them. SetTempEffectsInfo builds the same bonuses for any given level
 * into separate try-lists, leaving the live effect lists untouched, and SaveData and LoadData
 * persist pieces and level through ObscuredPrefs under keys built from the skin name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GameAnalyticsSDK;
using Global;
using CodeStage.AntiCheat.ObscuredTypes;

[System.Serializable]
public class SkinItem : IData {

	/// <summary>
	/// Each value selects which global counter ApplyEffects and DeleteEffects adjust; EVENT_TIME is
	/// matched there but changes nothing.
	/// </summary>
	public enum EFFECTS {BOSS_LIFE, CRITIC_PROBABILITY, CRITIC_DAMAGE, GOLD_QUANTITY, TAP_DAMAGE, DPS, CARGO_BOX_PROBABILITY, EVENT_TIME};

	public SkinsManager.SKINS_ID id;
	public string name;
	/// <summary>
	/// ObscuredBool and ObscuredInt come from the anti-cheat library and keep their values encoded
	/// in memory; they convert implicitly to and from bool and int.
	/// </summary>
	public ObscuredBool premiumSkin = false;
	public ObscuredBool wasBought = false;
	private ObscuredInt currentLevel = 0;//from 0 to 5
	/// <summary>
	/// Pieces collected toward the next level; LevelUp deducts the level's cost from this.
	/// </summary>
	private ObscuredInt numPieces = 0;

	/// <summary>
	/// These four lists are parallel: index i in each describes the same effect.
	/// </summary>
	public List<string> effectDescription = new List<string>();
	public List<string> effectExpressionSymbol=new List<string>();
	public List<float> effectQuantity = new List<float>();
	public List<EFFECTS> effectType = new List<EFFECTS>();

	public delegate void DPTArtifactUpdate();
	/// <summary>
	/// Both events are static, so one subscriber hears from every SkinItem instance.
	/// </summary>
	public static event DPTArtifactUpdate OnDPTArtifactUpdated;
	public delegate void UpdateSkinsInformation(SkinsManager.SKINS_ID skinID);
	public static event UpdateSkinsInformation OnUpdateSkinsInformation;

	/// <summary>
	/// Parallel lists like the live ones, filled only by SetTempEffectsInfo so a level can be
	/// previewed without touching applied bonuses.
	/// </summary>
	public List<string> trySkinEffectDescription = new List<string>();
	public List<string> trySkinEffectExpressionSymbol=new List<string>();
	public List<float> trySkinEffectQuantity = new List<float>();
	public List<EFFECTS> trySkinEffectType = new List<EFFECTS>();

	/// <summary>
	/// Maps a target level (1 to 5) to the pieces needed to reach it. An id not handled in the
	/// constructor gets an empty table, and any cost lookup on it then throws KeyNotFoundException.
	/// </summary>
	private Dictionary<ObscuredInt, ObscuredInt> levelsDictionary = new Dictionary<ObscuredInt, ObscuredInt>();

	/// <summary>
	/// Sets the premium flag and fills the cost table according to the id; every listed skin ends
	/// at 200 pieces for level 5.
	/// </summary>
	public SkinItem(SkinsManager.SKINS_ID skinID, string skinName){
		id = skinID;
		name = skinName;
		switch (id) {
			case SkinsManager.SKINS_ID.SUNNY_ID:
				premiumSkin = true;
				levelsDictionary.Add (1, 15);
				levelsDictionary.Add (2, 50);
				levelsDictionary.Add (3, 100);
				levelsDictionary.Add (4, 150);
				levelsDictionary.Add (5, 200);
				break;
			case SkinsManager.SKINS_ID.BLACKOYSTER_ID:
				levelsDictionary.Add (1, 25);
				levelsDictionary.Add (2, 30);
				levelsDictionary.Add (3, 50);
				levelsDictionary.Add (4, 100);
				levelsDictionary.Add (5, 200);
				break;
			case SkinsManager.SKINS_ID.DRAKKAR_ID:
				levelsDictionary.Add (1, 15);
				levelsDictionary.Add (2, 25);
				levelsDictionary.Add (3, 50);
				levelsDictionary.Add (4, 100);
				levelsDictionary.Add (5, 200);
				break;
			case SkinsManager.SKINS_ID.DUTCHMAN_ID:
				levelsDictionary.Add (1, 25);
				levelsDictionary.Add (2, 50);
				levelsDictionary.Add (3, 100);
				levelsDictionary.Add (4, 150);
				levelsDictionary.Add (5, 200);
				break;
			case SkinsManager.SKINS_ID.RAMEN_ID:
				levelsDictionary.Add (1, 10);
				levelsDictionary.Add (2, 25);
				levelsDictionary.Add (3, 50);
				levelsDictionary.Add (4, 100);
				levelsDictionary.Add (5, 200);
				break;
			case SkinsManager.SKINS_ID.HALLOWEEN_ID:
				levelsDictionary.Add (1, 10);
				levelsDictionary.Add (2, 25);
				levelsDictionary.Add (3, 50);
				levelsDictionary.Add (4, 100);
				levelsDictionary.Add (5, 200);
				break;
			case SkinsManager.SKINS_ID.GOBLIN_ID:
				levelsDictionary.Add (1, 10);
				levelsDictionary.Add (2, 25);
				levelsDictionary.Add (3, 50);
				levelsDictionary.Add (4, 100);
				levelsDictionary.Add (5, 200);
				break;
		}
	}

	/// <summary>
	/// Clears the try-lists first so repeated calls do not pile up entries, then adds the bonuses
	/// for lvl along with a unit symbol. For example, SUNNY_ID at lvl 3 yields DPS 60 "%" and
	/// CARGO_BOX_PROBABILITY 3 "%".
	/// </summary>
	public void SetTempEffectsInfo(int lvl){
		trySkinEffectType.Clear ();
		trySkinEffectQuantity.Clear ();
		trySkinEffectDescription.Clear ();
		trySkinEffectExpressionSymbol.Clear ();
		switch (id) {
		case SkinsManager.SKINS_ID.SUNNY_ID:
			trySkinEffectType.Add (EFFECTS.DPS);
			trySkinEffectQuantity.Add (20*lvl);
			trySkinEffectDescription.Add (LM.GetText(GlobalConstants.T_ARTIFACT_DESCRIPTION, 26));
			trySkinEffectExpressionSymbol.Add ("%");
			trySkinEffectType.Add (EFFECTS.CARGO_BOX_PROBABILITY);
			trySkinEffectQuantity.Add (lvl);
			trySkinEffectDescription.Add (LM.GetText(GlobalConstants.T_ARTIFACT_DESCRIPTION, 24));
			trySkinEffectExpressionSymbol.Add ("%");
			break;
		case SkinsManager.SKINS_ID.BLACKOYSTER_ID:
			trySkinEffectType.Add (EFFECTS.CRITIC_PROBABILITY);
			trySkinEffectQuantity.Add (lvl);
			trySkinEffectDescription.Add (LM.GetText(GlobalConstants.T_ARTIFACT_DESCRIPTION, 22));
			trySkinEffectExpressionSymbol.Add ("%");
			break;
		case SkinsManager.SKINS_ID.DRAKKAR_ID:
			trySkinEffectType.Add (EFFECTS.CRITIC_DAMAGE);
			trySkinEffectQuantity.Add (lvl);
			trySkinEffectDescription.Add (LM.GetText(GlobalConstants.T_ARTIFACT_DESCRIPTION, 23));
			trySkinEffectExpressionSymbol.Add ("%");
			break;
		case SkinsManager.SKINS_ID.DUTCHMAN_ID:
			trySkinEffectType.Add (EFFECTS.EVENT_TIME);
			trySkinEffectQuantity.Add (lvl);
			trySkinEffectDescription.Add (LM.GetText(GlobalConstants.T_ARTIFACT_DESCRIPTION, 27));
			trySkinEffectExpressionSymbol.Add ("s");
			break;
		case SkinsManager.SKINS_ID.RAMEN_ID:
			trySkinEffectType.Add (EFFECTS.GOLD_QUANTITY);
			trySkinEffectQuantity.Add (20*lvl);
			trySkinEffectDescription.Add (LM.GetText(GlobalConstants.T_ARTIFACT_DESCRIPTION, 20));
			trySkinEffectExpressionSymbol.Add ("%");
			break;
		case SkinsManager.SKINS_ID.HALLOWEEN_ID:
			trySkinEffectType.Add (EFFECTS.DPS);
			trySkinEffectQuantity.Add (20*lvl);
			trySkinEffectDescription.Add (LM.GetText(GlobalConstants.T_ARTIFACT_DESCRIPTION, 26));
			trySkinEffectExpressionSymbol.Add ("%");
			break;
		case SkinsManager.SKINS_ID.GOBLIN_ID:
			trySkinEffectType.Add (EFFECTS.BOSS_LIFE);
			trySkinEffectQuantity.Add (5*lvl);
			trySkinEffectDescription.Add (LM.GetText(GlobalConstants.T_ARTIFACT_DESCRIPTION, 15));
			trySkinEffectExpressionSymbol.Add ("%");
			trySkinEffectType.Add (EFFECTS.GOLD_QUANTITY);
			trySkinEffectQuantity.Add (10*lvl);
			trySkinEffectDescription.Add (LM.GetText(GlobalConstants.T_ARTIFACT_DESCRIPTION, 20));
			trySkinEffectExpressionSymbol.Add ("%");
			break;
		}
	}

	/// <summary>
	/// Rebuilds the live lists from currentLevel, clearing first to avoid duplicates; at level 0
	/// every quantity is 0. For example, GOBLIN_ID at level 2 gives BOSS_LIFE 10 and GOLD_QUANTITY
	/// 20.
	/// </summary>
	public void LoadEffects(){
		effectType.Clear ();
		effectQuantity.Clear ();
		effectDescription.Clear ();
		effectExpressionSymbol.Clear ();
		switch (id) {
		case SkinsManager.SKINS_ID.SUNNY_ID:
			effectType.Add (EFFECTS.DPS);
			effectQuantity.Add (20*currentLevel);
			effectDescription.Add (LM.GetText(GlobalConstants.T_ARTIFACT_DESCRIPTION, 26));
			effectType.Add (EFFECTS.CARGO_BOX_PROBABILITY);
			effectQuantity.Add (currentLevel);
			effectDescription.Add (LM.GetText(GlobalConstants.T_ARTIFACT_DESCRIPTION, 24));
			break;
		case SkinsManager.SKINS_ID.BLACKOYSTER_ID:
			effectType.Add (EFFECTS.CRITIC_PROBABILITY);
			effectQuantity.Add (currentLevel);
			effectDescription.Add (LM.GetText(GlobalConstants.T_ARTIFACT_DESCRIPTION, 22));
			break;
		case SkinsManager.SKINS_ID.DRAKKAR_ID:
			effectType.Add (EFFECTS.CRITIC_DAMAGE);
			effectQuantity.Add (currentLevel);
			effectDescription.Add (LM.GetText(GlobalConstants.T_ARTIFACT_DESCRIPTION, 23));
			break;
		case SkinsManager.SKINS_ID.DUTCHMAN_ID:
			effectType.Add (EFFECTS.EVENT_TIME);
			effectQuantity.Add (currentLevel);
			effectDescription.Add (LM.GetText(GlobalConstants.T_ARTIFACT_DESCRIPTION, 27));
			break;
		case SkinsManager.SKINS_ID.RAMEN_ID:
			effectType.Add (EFFECTS.GOLD_QUANTITY);
			effectQuantity.Add (20*currentLevel);
			effectDescription.Add (LM.GetText(GlobalConstants.T_ARTIFACT_DESCRIPTION, 20));
			break;
		case SkinsManager.SKINS_ID.HALLOWEEN_ID:
			effectType.Add (EFFECTS.DPS);
			effectQuantity.Add (20*currentLevel);
			effectDescription.Add (LM.GetText(GlobalConstants.T_ARTIFACT_DESCRIPTION, 26));
			break;
		case SkinsManager.SKINS_ID.GOBLIN_ID:
			effectType.Add (EFFECTS.BOSS_LIFE);
			effectQuantity.Add (5*currentLevel);
			effectDescription.Add (LM.GetText(GlobalConstants.T_ARTIFACT_DESCRIPTION, 15));
			effectType.Add (EFFECTS.GOLD_QUANTITY);
			effectQuantity.Add (10*currentLevel);
			effectDescription.Add (LM.GetText(GlobalConstants.T_ARTIFACT_DESCRIPTION, 20));
			break;
		}
	}

	/// <summary>
	/// Adds each loaded quantity to its global counter. Nothing guards against a repeat call, so
	/// calling it twice without DeleteEffects in between counts the bonus twice.
	/// </summary>
	public void ApplyEffects(){
		for (int i = 0; i < effectType.Count; i++) {
			switch (effectType [i]) {
			case EFFECTS.BOSS_LIFE:
				TreasuresManager.BossLifeEffect += effectQuantity [i];
				break;
			case EFFECTS.CRITIC_PROBABILITY:
				TreasuresManager.CriticProbabilityEffect += effectQuantity [i];
				break;
			case EFFECTS.CRITIC_DAMAGE:
				GameController.IncreaseCriticalDamage (effectQuantity [i]);
				break;
			case EFFECTS.GOLD_QUANTITY:
				TreasuresManager.GoldQuantityEffect += effectQuantity [i];
				break;
			case EFFECTS.TAP_DAMAGE:
				TreasuresManager.TapDamageEffect += effectQuantity [i];
				if (OnDPTArtifactUpdated != null) {
					OnDPTArtifactUpdated ();
				}
				break;
			case EFFECTS.DPS:
				// Crew stats are recomputed right away so the new DPS total shows up in them.
				TreasuresManager.DPSEffect += effectQuantity [i];
				GameController.UpdateCrewMemberStats();
				break;
			case EFFECTS.CARGO_BOX_PROBABILITY:
				TreasuresManager.BoxProbabilityEffect += effectQuantity [i];
				break;
			case EFFECTS.EVENT_TIME:
				break;
			}
		}
	}

	/// <summary>
	/// Mirrors ApplyEffects by subtracting whatever the lists hold now. It removes exactly what was
	/// added only if LoadEffects has not changed the lists since ApplyEffects ran.
	/// </summary>
	public void DeleteEffects(){
		for (int i = 0; i < effectType.Count; i++) {
			switch (effectType [i]) {
			case EFFECTS.BOSS_LIFE:
				TreasuresManager.BossLifeEffect -= effectQuantity [i];
				break;
			case EFFECTS.CRITIC_PROBABILITY:
				TreasuresManager.CriticProbabilityEffect -= effectQuantity [i];
				break;
			case EFFECTS.CRITIC_DAMAGE:
				GameController.DecreaseCriticalDamage (effectQuantity [i]);
				break;
			case EFFECTS.GOLD_QUANTITY:
				TreasuresManager.GoldQuantityEffect -= effectQuantity [i];
				break;
			case EFFECTS.TAP_DAMAGE:
				TreasuresManager.TapDamageEffect -= effectQuantity [i];
				if (OnDPTArtifactUpdated != null) {
					OnDPTArtifactUpdated ();
				}
				break;
			case EFFECTS.DPS:
				TreasuresManager.DPSEffect -= effectQuantity [i];
				GameController.UpdateCrewMemberStats();
				break;
			case EFFECTS.CARGO_BOX_PROBABILITY:
				TreasuresManager.BoxProbabilityEffect -= effectQuantity [i];
				break;
			case EFFECTS.EVENT_TIME:
				break;
			}
		}
	}

	/// <summary>
	/// For example, BLACKOYSTER_ID at level 1 with 45 pieces needs 30 for level 2, leaving 15
	/// pieces at level 2. The check guards only the deduction, not the increment.
	/// </summary>
	public void LevelUp(){
		if (numPieces >= levelsDictionary [GetNextLevel ()]) {
			numPieces -= levelsDictionary [GetNextLevel()];
		}
		currentLevel ++;
		// Sends an analytics design event whose name ends with the skin id.
		GameAnalytics.NewDesignEvent ("Skins:LevelUp:"+id.ToString());
	}

	/// <summary>
	/// Raises OnUpdateSkinsInformation only for a skin marked bought that is still at level 0.
	/// </summary>
	public void ActivatePremiumSkin(){
		if (wasBought && currentLevel == 0) {
			if (OnUpdateSkinsInformation != null) {
				OnUpdateSkinsInformation (id);
			}
		}
	}

	/// <summary>
	/// Caps the result at 5: level 0 gives 1 and level 4 gives 5, but level 5 gives 5 again, so
	/// cost lookups at max level reuse the level-5 cost instead of looking up a missing key 6.
	/// </summary>
	private int GetNextLevel(){
		int next = currentLevel + 1;
		if (next < 6)
			return next;
		else
			return currentLevel;
	}

	/// <summary>
	/// Reads the cost table through GetNextLevel, so at level 5 this returns the level-5 cost.
	/// </summary>
	public int GetNumPiecesToLvlUp(){
		return levelsDictionary [GetNextLevel()];
	}

	/// <summary>
	/// The setter replaces the count outright rather than adding to it.
	/// </summary>
	public ObscuredInt NumPiecesAvailable {
		get {
			return numPieces;
		}
		set {
			numPieces = value;
		}
	}

	public int GetCurrentLevel(){
		return currentLevel;
	}

	/// <summary>
	/// Stores pieces under the skin name and the level under the name plus "lvl", so two skins
	/// sharing a name would overwrite each other.
	/// </summary>
	public void SaveData(){
		ObscuredPrefs.SetInt (this.name, numPieces);
		ObscuredPrefs.SetInt (this.name + "lvl", currentLevel);
	}

	/// <summary>
	/// Restores pieces and level from the keys SaveData writes; it does not call LoadEffects, so
	/// the effect lists still need rebuilding afterwards.
	/// </summary>
	public void LoadData(){
		numPieces = ObscuredPrefs.GetInt (this.name);
		currentLevel = ObscuredPrefs.GetInt (this.name + "lvl");
		DateTime halloweenStart = new DateTime (2016, 10, 28);
		DateTime halloweenEnd = new DateTime (2016, 11, 7);
		// Applies only to HALLOWEEN_ID, only inside a fixed calendar window, and only once per
		// stored prefs, because the "halloweenlevel" flag is set on the first grant.
		if (id == SkinsManager.SKINS_ID.HALLOWEEN_ID && !ObscuredPrefs.HasKey ("halloweenlevel") && DateTime.Today>=halloweenStart && DateTime.Today<=halloweenEnd) {
			ObscuredPrefs.SetBool ("halloweenlevel", true);
			// Sets pieces to exactly the next cost so the LevelUp call spends them all. For
			// example, at level 0 the cost is 10, so pieces become 10 and then 0, and the level
			// becomes 1; any pieces just loaded are overwritten.
			numPieces = levelsDictionary [GetNextLevel ()];
			LevelUp ();
		}
	}
}
