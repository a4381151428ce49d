/*
 * One owned artifact, read from the slot XML that ArtifactsManager writes when it is bought (and
 * that is saved under ART_ID_n). UpdateArtifactEffects adds up the current effect of every owned
 * artifact by its influence and hands each total to the game value it changes.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using Global;

public class ArtifactItem
{
	public int id;
	public string name;
	public string influence;
	public string expression;
	public string effectDescription;
	public float currentEffect;
	public float currentDPS;
	public long price;

	XmlDocument xmlInfo;
	static Dictionary<string, float> appliedTotals = new Dictionary<string, float> ();

	public delegate void OnDPTArtifactUpdate ();
	public static event OnDPTArtifactUpdate OnDPTArtifactUpdated;

	public ArtifactItem (XmlDocument xml)
	{
		xmlInfo = xml;
		XmlNode slot = xml.DocumentElement;
		id = int.Parse (slot ["id"].InnerText);
		name = slot ["name"].InnerText;
		influence = slot ["influence"].InnerText;
		expression = slot ["expression"].InnerText;
		effectDescription = slot ["effectdesc"].InnerText;
		currentEffect = float.Parse (slot ["currenteffect"].InnerText);
		currentDPS = float.Parse (slot ["currentdps"].InnerText);
		price = long.Parse (slot ["price"].InnerText);
	}

	public void SaveData (int index)
	{
		PlayerPrefs.SetString (GlobalConstants.ART_ID + index, xmlInfo.InnerXml);
	}

	/// <summary>
	/// Sums the owned artifacts' effects by influence and sets each total that changed since the
	/// last call, so game values no artifact touches are left as they are.
	/// </summary>
	public static void UpdateArtifactEffects ()
	{
		Dictionary<string, float> totals = new Dictionary<string, float> ();
		foreach (string key in appliedTotals.Keys)
			totals [key] = 0;
		for (int i = 0; i < InventoryManager.allArtifacts.Count; i++)
		{
			ArtifactItem artifact = InventoryManager.allArtifacts [i];
			totals [artifact.influence] = (totals.ContainsKey (artifact.influence) ? totals [artifact.influence] : 0) + artifact.currentEffect;
		}

		foreach (KeyValuePair<string, float> total in totals)
		{
			if (appliedTotals.ContainsKey (total.Key) && appliedTotals [total.Key] == total.Value)
				continue;
			float previous = appliedTotals.ContainsKey (total.Key) ? appliedTotals [total.Key] : 0;
			appliedTotals [total.Key] = total.Value;

			switch (total.Key)
			{
			case "IncreaseDPS":
				GameController.IncreaseDPSArtifactEffect = total.Value;
				break;
			case "TapDamage":
				DamageSystem.TapDamageArtifactEffect = total.Value;
				if (OnDPTArtifactUpdated != null)
				{
					OnDPTArtifactUpdated ();
				}
				break;
			case "BossTime":
				Enemy.BossTimeArtifactEffect = (int)total.Value;
				break;
			case "GoldValue":
				Enemy.GoldValueArtifactEffect = total.Value;
				break;
			case "BoxProbability":
				Enemy.BoxProbalityArtifactEffect = total.Value;
				break;
			case "MimicGold":
				Enemy.MimicGoldQuantityArtifactEffect = total.Value;
				break;
			case "FameQuantity":
				LevelController.FameQuantityArtifactEffect = total.Value;
				break;
			case "FameProbability":
				LevelController.FameProbabilityArtifactEffect = total.Value;
				break;
			case "InitialLevel":
				LevelController.InitialLevelArtifactEffect = (int)total.Value;
				break;
			case "MaxSubLevel":
				LevelController.MaxSubLevelArtifactEffect = (int)total.Value;
				break;
			case "TapCriticalChance":
				GameController.TapCriticalChanceArtifactEffect = total.Value;
				break;
			case "TapCriticalDamage":
				GameController.TapCriticalDamageArtifactEffect = total.Value;
				break;
			case "TripulationCost":
				GameController.TripulationCostArtifactEffect = total.Value;
				break;
			case "GoldEnemyChance":
				GameController.GoldEnemyChanceArtifactEffect = total.Value;
				break;
			case "BossLife":
				// Shares the treasures' and skins' total, where a positive value takes boss life away, so
				// only the change is passed on and "-2" (2% less boss life) counts as +2 there.
				TreasuresManager.BossLifeEffect -= total.Value - previous;
				break;
			}
		}
	}
}
