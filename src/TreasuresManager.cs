/*
 * The treasure canvas. Treasures won (missions, store, wheel) wait in a static queue; the canvas
 * shows one at a time as a hidden card, the reveal button draws a random treasure of the queued
 * class from the definitions in Resources/XML/Treasures, and a second press keeps it: it goes into
 * the inventory, or, with the inventory full, to the substitution screen. The static effect fields
 * hold the totals of the effects of every kept treasure (skins add to them too).
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;
using Global;
using CodeStage.AntiCheat.ObscuredTypes;

public class TreasuresManager : MonoBehaviour
{
	public enum EFFECTS { BOSS_LIFE, CRITIC_PROBABILITY, GOLD_QUANTITY, TAP_DAMAGE, DPS, CARGO_BOX_PROBABILITY }

	public static float BossLifeEffect;
	public static float CriticProbabilityEffect;
	public static float GoldQuantityEffect;
	public static float TapDamageEffect;
	public static float DPSEffect;
	public static float BoxProbabilityEffect;

	public GameObject mainContainer;
	public Text treasureNameText;
	public Text treasureTypeText;
	public Text treasureEffectsText;
	public Image frameImage;
	public Image treasureImage;
	public SkeletonAnimation treasureFX;

	public bool forceTreasureType;
	public GlobalMethods.TREASURE_TYPE treasureType;

	static List<GlobalMethods.TREASURE_TYPE> treasuresQueue = new List<GlobalMethods.TREASURE_TYPE> ();
	static bool isCurrentFromQueue;
	static bool isVisible;
	static XmlDocument xmlTreasures;

	static readonly string[] classColors = { "white", "#5B5BF0", "#FFF008", "#7C00FF" };
	static readonly string[] classFX = { "", "fx_t_magic", "fx_t_rare", "fx_t_rare" };

	Button revealButton;
	TreasureItem currentTreasure;
	string currentEffects;
	bool isRevealed;

	public delegate void GeneratedTreasureEvent (Sprite frameImage, Sprite treasureImage, string treasureName, string treasureType, string treasureEffects, bool hasFX, string treasureFXAnimationName, GlobalMethods.TREASURE_TYPE type);
	public static event GeneratedTreasureEvent OnGeneratedTreasure;

	public delegate void FinishLoadingEvent ();
	public static event FinishLoadingEvent OnFinishLoadingEvent;

	public delegate void TutorialSpinning5 (TutorialManager.TUTORIAL_TYPES index);
	public static event TutorialSpinning5 tutorialSpinning5;

	public delegate void TutorialShop1 (TutorialManager.TUTORIAL_TYPES index);
	public static event TutorialShop1 tutorialShop1;

	void Awake ()
	{
		if (xmlTreasures == null)
		{
			xmlTreasures = new XmlDocument ();
			xmlTreasures.LoadXml (Resources.Load<TextAsset> ("XML/Treasures").text);
		}

		revealButton = transform.FindChild ("RevealTreasureButton").GetComponent<Button> ();
		revealButton.onClick.AddListener (() => OnRevealButton ());
		Show (false);
	}

	void Start ()
	{
		if (OnFinishLoadingEvent != null)
		{
			OnFinishLoadingEvent ();
		}
	}

	void Show (bool flag)
	{
		isVisible = flag;
		mainContainer.SetActive (flag);
		revealButton.gameObject.SetActive (flag);
	}

	void OnRevealButton ()
	{
		if (!isRevealed)
		{
			GenerateRandomTreasure ();
		}
		else
		{
			ObtainTreasure ();
		}
	}

	#region Queue
	public static void AddBuyTreasureToQueue (GlobalMethods.TREASURE_TYPE type)
	{
		treasuresQueue.Add (type);
	}

	/// <summary>
	/// Shows the next queued treasure when the canvas exists and nothing else is on screen. With
	/// removeCurrent the treasure being shown is first taken out of the queue.
	/// </summary>
	public static void CheckTreasuresInQueue (bool removeCurrent)
	{
		if (removeCurrent)
			RemoveTreasureFromQueue ();

		if (treasuresQueue.Count > 0 && !isVisible && GlobalVariables.treasureCanvasGO != null && GlobalVariables.treasureSubstitutionGO == null)
		{
			GlobalVariables.treasureCanvasGO.GetComponent<TreasuresManager> ().SetVisible = true;
		}
	}

	/// <summary>Takes the treasure being handled out of the queue, if it came from it.</summary>
	public static void RemoveTreasureFromQueue ()
	{
		if (isCurrentFromQueue && treasuresQueue.Count > 0)
			treasuresQueue.RemoveAt (0);
		isCurrentFromQueue = false;
	}

	public static int GetTreasuresInQueue ()
	{
		return treasuresQueue.Count;
	}
	#endregion

	#region Generation
	/// <summary>
	/// Draws a treasure of treasureType when forceTreasureType is set, else of a random class, with
	/// each effect rolled between its min and max, shows it on the card and raises OnGeneratedTreasure.
	/// </summary>
	public void GenerateRandomTreasure ()
	{
		if (!forceTreasureType)
		{
			int rnd = Random.Range (0, 100);
			treasureType = rnd < 70 ? GlobalMethods.TREASURE_TYPE.COMMON : (rnd < 95 ? GlobalMethods.TREASURE_TYPE.MAGICAL : GlobalMethods.TREASURE_TYPE.RARE);
		}
		forceTreasureType = false;

		int classIndex = Mathf.Min ((int)treasureType, classColors.Length - 1);
		List<XmlNode> candidates = new List<XmlNode> ();
		foreach (XmlNode node in xmlTreasures.GetElementsByTagName ("treasure"))
		{
			if (node.Attributes ["class"].Value == ((GlobalMethods.TREASURE_TYPE)classIndex).ToString ())
				candidates.Add (node);
		}
		XmlNode definition = candidates [Random.Range (0, candidates.Count)];

		currentTreasure = CreateTreasure (0, BuildTreasureXML (definition, classIndex));
		GameController.UpdateCrewMemberStats ();
		GameController.UpdateDPS ();
		currentEffects = GetEffectsText (currentTreasure);
		GlobalVariables.numTreasuresGenerated++;
		isRevealed = true;

		bool hasFX = classFX [classIndex] != string.Empty;
		string coloredName = "<color=" + currentTreasure.color + ">" + currentTreasure.name + "</color>";
		string coloredType = "<color=" + currentTreasure.color + ">" + currentTreasure.treasureType + "</color>";

		treasureNameText.text = coloredName;
		treasureTypeText.text = coloredType;
		treasureEffectsText.text = currentEffects;
		frameImage.sprite = currentTreasure.frameImage;
		treasureImage.sprite = currentTreasure.treasureImage;
		treasureFX.gameObject.SetActive (hasFX);
		if (hasFX)
			treasureFX.AnimationName = classFX [classIndex];

		if (OnGeneratedTreasure != null)
		{
			OnGeneratedTreasure (currentTreasure.frameImage, currentTreasure.treasureImage, coloredName, coloredType, currentEffects, hasFX, classFX [classIndex], treasureType);
		}
	}

	static XmlDocument BuildTreasureXML (XmlNode definition, int classIndex)
	{
		string lang = (LM.selectedLanguage == LM.LANGUAGES.SPANISH) ? "es" : "en";
		XmlDocument xml = new XmlDocument ();
		XmlElement root = xml.CreateElement ("treasure");
		xml.AppendChild (root);

		AddElement (xml, root, "name", definition ["name"].Attributes [lang].Value);
		AddElement (xml, root, "type", LM.GetText (GlobalConstants.T_OBJECTCLASSES, classIndex));
		AddElement (xml, root, "color", classColors [classIndex]);
		AddElement (xml, root, "expression", "%");
		AddElement (xml, root, "frameimage", definition.Attributes ["frame"].Value);
		AddElement (xml, root, "treasureimage", definition.Attributes ["image"].Value);

		XmlElement effects = xml.CreateElement ("effects");
		root.AppendChild (effects);
		foreach (XmlNode e in definition.SelectNodes ("effect"))
		{
			string type = e.Attributes ["type"].Value;
			XmlElement effect = xml.CreateElement ("effect");
			effect.SetAttribute ("type", type);
			effect.SetAttribute ("quantity", Random.Range (int.Parse (e.Attributes ["min"].Value), int.Parse (e.Attributes ["max"].Value) + 1).ToString ());
			effect.SetAttribute ("description", xmlTreasures.SelectSingleNode ("/treasures/effect[@type='" + type + "']").Attributes [lang].Value);
			effects.AppendChild (effect);
		}
		return xml;
	}

	static void AddElement (XmlDocument xml, XmlElement parent, string name, string text)
	{
		XmlElement element = xml.CreateElement (name);
		element.InnerText = text;
		parent.AppendChild (element);
	}

	public static string GetEffectsText (TreasureItem treasure)
	{
		string effectString = string.Empty;
		for (int i = 0; i < treasure.numEffects; i++)
		{
			effectString += "<b>" + (treasure.effectQuantity [i] >= 0 ? "+" : string.Empty) + treasure.effectQuantity [i] + treasure.expressionSymbol + "</b> " + treasure.effectDescription [i] + "\n";
		}
		return effectString;
	}
	#endregion

	#region Effects
	/// <summary>
	/// Builds a TreasureItem without touching the effect totals (its constructor writes them).
	/// </summary>
	public static TreasureItem CreateTreasure (int id, XmlDocument xml)
	{
		float[] totals = { BossLifeEffect, CriticProbabilityEffect, GoldQuantityEffect, TapDamageEffect, DPSEffect, BoxProbabilityEffect };
		TreasureItem treasure = new TreasureItem (id, xml);
		BossLifeEffect = totals [0];
		CriticProbabilityEffect = totals [1];
		GoldQuantityEffect = totals [2];
		TapDamageEffect = totals [3];
		DPSEffect = totals [4];
		BoxProbabilityEffect = totals [5];
		return treasure;
	}

	/// <summary>Adds (sign 1) or takes away (sign -1) a treasure's effects from the totals.</summary>
	public static void ApplyEffects (TreasureItem treasure, float sign)
	{
		for (int i = 0; i < treasure.effectType.Count; i++)
		{
			float quantity = sign * treasure.effectQuantity [i];
			switch (treasure.effectType [i])
			{
			case EFFECTS.BOSS_LIFE:
				BossLifeEffect += quantity;
				break;
			case EFFECTS.CRITIC_PROBABILITY:
				CriticProbabilityEffect += quantity;
				break;
			case EFFECTS.GOLD_QUANTITY:
				GoldQuantityEffect += quantity;
				break;
			case EFFECTS.TAP_DAMAGE:
				TapDamageEffect += quantity;
				break;
			case EFFECTS.DPS:
				DPSEffect += quantity;
				break;
			case EFFECTS.CARGO_BOX_PROBABILITY:
				BoxProbabilityEffect += quantity;
				break;
			}
		}
		GameController.UpdateCrewMemberStats ();
		GameController.UpdateDPS ();
	}
	#endregion

	#region Obtain
	/// <summary>
	/// Keeps the drawn treasure: into the inventory when there is room, else the substitution
	/// screen opens with it.
	/// </summary>
	public void ObtainTreasure ()
	{
		if (currentTreasure == null)
			return;

		if (InventoryManager.allTreasures.Count < InventoryManager.maxTreasures)
		{
			AddTreasureToInventory ();
			FinishTreasure ();
		}
		else
		{
			bool exists = GlobalVariables.treasureSubstitutionGO != null && GlobalVariables.treasureSubstitutionScript != null;
			GlobalVariables.InstantiateTreasureSubstitutionScreen ();
			if (exists)
				ShowSubstitution ();
			else
				GlobalVariables.treasureSubstitutionScript.OnFinishLoadingEvent += ShowSubstitution;
			Show (false);
		}
	}

	void ShowSubstitution ()
	{
		TreasureSubstitution substitution = GlobalVariables.treasureSubstitutionScript;
		substitution.OnFinishLoadingEvent -= ShowSubstitution;
		int classIndex = Mathf.Min ((int)treasureType, classColors.Length - 1);
		substitution.SetupNewTreasure (currentTreasure.frameImage, currentTreasure.treasureImage, "<color=" + currentTreasure.color + ">" + currentTreasure.name + "</color>", "<color=" + currentTreasure.color + ">" + currentTreasure.treasureType + "</color>", currentEffects, classFX [classIndex] != string.Empty, classFX [classIndex]);
		substitution.MakeNewTreasureVisible ();
		substitution.SetVisible = true;
	}

	public void AddTreasureToInventory ()
	{
		InventoryManager.AddTreasureToInventory (currentTreasure);
		ApplyEffects (currentTreasure, 1);
		GlobalVariables.numTreasuresObtained++;
		currentTreasure = null;
		RemoveTreasureFromQueue ();
	}

	/// <summary>Puts the drawn treasure in the place of the inventory treasure at index id.</summary>
	public void SubstituteTreasureInInventory (int id)
	{
		ApplyEffects (InventoryManager.allTreasures [id], -1);
		InventoryManager.allTreasures [id] = currentTreasure;
		ApplyEffects (currentTreasure, 1);
		InventoryManager.SaveTreasures ();
		GlobalVariables.numTreasuresObtained++;
		currentTreasure = null;
		RemoveTreasureFromQueue ();
	}

	/// <summary>
	/// Hides the canvas; with the queue empty counts one more treasure for the rating screen (every
	/// third asks while the player has not answered rate or never), else shows the next.
	/// </summary>
	void FinishTreasure ()
	{
		Show (false);

		if (treasuresQueue.Count <= 0)
		{
			int timesGot = ObscuredPrefs.HasKey (GlobalConstants.TIMES_GOT_TREASURE) ? ObscuredPrefs.GetInt (GlobalConstants.TIMES_GOT_TREASURE) : 0;
			if (!ObscuredPrefs.HasKey (GlobalConstants.RATING_STATE))
				ObscuredPrefs.SetInt (GlobalConstants.RATING_STATE, 0);

			if (ObscuredPrefs.GetInt (GlobalConstants.RATING_STATE) == 0 && timesGot > 0 && timesGot % 3 == 0)
			{
				Instantiate (Resources.Load ("Prefabs/UI/Rating Screen") as GameObject);
			}
			ObscuredPrefs.SetInt (GlobalConstants.TIMES_GOT_TREASURE, timesGot + 1);
		}

		if (tutorialShop1 != null)
		{
			tutorialShop1 (TutorialManager.TUTORIAL_TYPES.TUT_SHOP1);
		}

		CheckTreasuresInQueue (false);
	}
	#endregion

	/// <summary>
	/// Showing puts a hidden card on screen for the first queued treasure (or a random one).
	/// </summary>
	public bool SetVisible
	{
		get
		{
			return isVisible;
		}
		set
		{
			Show (value);

			if (isVisible)
			{
				if (treasuresQueue.Count > 0)
				{
					treasureType = treasuresQueue [0];
					forceTreasureType = true;
					isCurrentFromQueue = true;
				}
				isRevealed = false;
				currentTreasure = null;
				treasureNameText.text = string.Empty;
				treasureTypeText.text = string.Empty;
				treasureEffectsText.text = string.Empty;
				treasureFX.gameObject.SetActive (false);

				if (tutorialSpinning5 != null)
				{
					tutorialSpinning5 (TutorialManager.TUTORIAL_TYPES.TUT_SPINNING5);
				}
			}
		}
	}
}
