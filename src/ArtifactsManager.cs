/*
 * Runs the artifact shop panel: it reads artifact definitions from an XML asset, fills a row of
 * placeholder slots with random artifacts that are not yet owned, and lets the player buy the
 * selected one or reroll the whole offer for fame. Selecting a slot loads that artifact's XML data
 * into private text fields. A purchase turns those fields into a slot XML document for
 * InventoryManager, records the id as owned, raises both prices and draws a fresh offer. The
 * static lists IDsOwned, IDsShown and IDsAvailables carry the offer state, and SaveData/LoadData
 * keep the shown ids in player prefs between sessions.
 */
using UnityEngine;
using System.Xml;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using Global;

/// <summary>
/// Start must run before LoadData, GetRandomArtifacts or GetImageByID, because it sets
/// placeholders, xmlData, totalNumArtifacts and the sprite dictionary that they all use.
/// </summary>
public class ArtifactsManager : MonoBehaviour, IData {
	//XML
	[Header("XML")]
	public TextAsset xmlArtifacts;
	//PLACEHOLDERS
	[Header ("Artifact Placeholders")]
	public GameObject[] placeholdersGO;
	//BUTTONS
	[Header("Buttons")]
	public Button buyButton;
	public Button rerollButton;
	public Button closeMenuButton;
	//TEXTS
	[Header("Texts")]
	public Text artifactName;
	public Text artifactType;
	public Text artifactStory;
	public Text artifactEffects;
	public Text buyArtifactPrice;
	public Text rerollArtifactsPrice;
	public Text maxLvl;

	/// <summary>
	/// Filled by SetDataText for the selected artifact and read again by SerializeToXML, so a
	/// purchase stores whatever artifact was last shown in the detail view.
	/// </summary>
	private string effectText = string.Empty;
	private string typeText = string.Empty;
	private string symbolText = string.Empty;
	private string maxLvlText = string.Empty;
	private string upgradeCostText = string.Empty;
	private string categoryText = string.Empty;
	private string influenceText = string.Empty;
	private string optionalInfoText = string.Empty;
	private string baseDPSText = string.Empty;

	private static XmlDocument xmlData;
	private XmlDocument xmlSerialized;
	private XmlNodeList artifactsList;
	private string xmlText;
	/// <summary>
	/// Static copy of placeholdersGO, so that the static GetImageByID and the instance methods both
	/// see the same slot array.
	/// </summary>
	private static GameObject[] placeholders;
	private Sprite[] artifactSprites;
	private static Dictionary<string,Sprite> artifactsDictionary;
	/// <summary>
	/// Artifact ids are treated as 0 to totalNumArtifacts-1, so an id here is also the index that
	/// GetRandomArtifacts skips.
	/// </summary>
	public static List<int> IDsOwned = new List<int>();//ids de artefactos ya comprados
	private static List<int> IDsShown = new List<int>();//ids de artefactos mostrados actualmente
	private static List<int> IDsAvailables = new List<int>();//ids de arterfactos todavia sin mostrar
	private Button OpenArtifactsMenuButton;
	public static int numArtifactsObtained = 0;
	/// <summary>
	/// Both prices are obscured longs and never saved; LoadData rebuilds them from the inventory
	/// count.
	/// </summary>
	public static int NUM_TOTAL_ARTIFACTS = 28;
	private int totalNumArtifacts;
	private static float dpsEffect;

	//PRECIOS
	private ObscuredLong buyPrice;
	private ObscuredLong rerollPrice;

	//VISIBILITY
	bool isVisible;
	Vector3 inside;
	Vector3 outside;

	//OTHER
	int selectedID;
	public delegate void TutorialArtifacts2(TutorialManager.TUTORIAL_TYPES index);
	public static event TutorialArtifacts2 tutorialArtifacts2;

	WaitForSeconds buyArtEffectWait_1 = new WaitForSeconds (1.5f);
	WaitForSeconds buyArtEffectWait_2 = new WaitForSeconds (0.6f);
	WaitForSeconds buyArtEffectWait_3 = new WaitForSeconds (0.5f);
	WaitForSeconds rerollEffectWait_1 = new WaitForSeconds (0.6f);
	WaitForSeconds rerollEffectWait_2 = new WaitForSeconds (0.1f);

	void Awake ()
	{
		// Awake runs before any Start, so the manager is already in DataManager.DataObjects before
		// Start has loaded the XML.
		DataManager.DataObjects.Add (this);
	}

	// Use this for initialization
	void Start ()
	{
		inside = new Vector3 (-2.55f, 94f , -2.55f);
		// Places the panel off the right edge of the screen, one and a half panel widths past
		// Screen.width, which SetVisible uses to hide it.
		outside = new Vector3 (Screen.width + GetComponent<RectTransform> ().rect.width * 1.5f, 94f, 0);
		placeholders = placeholdersGO;
		xmlSerialized = new XmlDocument ();
		xmlData = new XmlDocument ();
		xmlData.LoadXml (xmlArtifacts.text);
		artifactsList = xmlData.GetElementsByTagName ("artifact");
		totalNumArtifacts = xmlData.GetElementsByTagName ("artifact").Count;
		// Sprites are keyed by asset name, which must match each artifact's "image" attribute, or
		// the lookups in SetSprites and GetImageByID throw.
		artifactSprites = Resources.LoadAll<Sprite> ("Atlas/Artifacts");
		artifactsDictionary = new Dictionary<string, Sprite> ();
		for (int i = 0; i < artifactSprites.Length; i++) {
			artifactsDictionary.Add (artifactSprites [i].name, artifactSprites [i]);
		} 
		artifactEffects.text = string.Empty;
		artifactName.text = string.Empty;
		buyButton.onClick.AddListener (() => { BuyArtifact (); });
		rerollButton.onClick.AddListener (() => { RerollArtifacts (); });
		OpenArtifactsMenuButton = GameObject.Find ("Menu/UI/Bottom/Menu/Layers/Canvas Artifacts/layer 0/ScrollView/Content/ArtifactsButton").GetComponent<Button> ();
		//visibility
		SetButtonsInteractable (false,true);
	}

	/// <summary>
	/// Nothing happens without enough fame. SerializeToXML runs before IDsOwned changes and before
	/// UpdateCosts, so the stored price is the price actually paid.
	/// </summary>
	public void BuyArtifact()
	{		
		if (GameController.HasEnoughFame (buyPrice))
		{
			closeMenuButton.interactable = false;
			SetButtonsInteractable (false, false);
			GameController.SubstractObtainedFame (buyPrice);
			SerializeToXML ();
			InventoryManager.AddArtifactToInventory (xmlSerialized);
			numArtifactsObtained ++;
			IDsOwned.Add (selectedID);
			StartCoroutine(BuyArtifactVisualEffect ());
		}
	}

	/// <summary>
	/// Finds the slot holding selectedID, moves its card to the world origin at double scale, holds
	/// it for 1.5 s, then shrinks it to zero. It then restores the card's position, raises the
	/// prices and draws a new offer before growing and fading the slots back in. The buy, reroll
	/// and close buttons stay disabled for the whole sequence.
	/// </summary>
	IEnumerator BuyArtifactVisualEffect()
	{
		int selectedPlaceholder = 0;
		Vector3 placeHPosition = new Vector3();

		for (int i = 0; i < IDsShown.Count; i++) {
			if(selectedID == IDsShown[i])
			{				
				placeHPosition = placeholdersGO [i].transform.position;
				Sequence sq = DOTween.Sequence ();
				sq.Append (placeholdersGO [i].transform.parent.parent.transform.DOMove (new Vector3 (0, 0, 0), 0.5f)).Join(placeholdersGO [i].transform.parent.parent.transform.DOScale (2, 0.5f)).Join(placeholdersGO [i].transform.DOMove (new Vector3 (0, 0, 0), 0.5f)).Join(placeholdersGO [i].transform.DOScale (1, 0.5f));
				selectedPlaceholder = i;
				break;
			}
		}		

		for (int i = 0; i < placeholdersGO.Length; i++) {
			placeholdersGO [i].transform.parent.GetComponentInParent<Button> ().interactable = false;
		}
		// While the effect plays, only the bought card's button is left interactable.
		placeholdersGO [selectedPlaceholder].transform.parent.GetComponentInParent<Button> ().interactable = true;
		yield return buyArtEffectWait_1;
		placeholdersGO [selectedPlaceholder].transform.parent.parent.transform.DOScale (0, 0.5f);
		Tween tw2 = placeholdersGO [selectedPlaceholder].transform.DOScale (0, 0.5f);	
		yield return tw2.WaitForCompletion ();
		placeholdersGO[selectedPlaceholder].transform.parent.parent.gameObject.transform.localScale = new Vector3(0,0);
		placeholdersGO[selectedPlaceholder].transform.parent.parent.gameObject.transform.position = placeHPosition;		
		UpdateCosts();
		UpdateFameTexts ();
		GetRandomArtifacts ();	
		placeholdersGO [selectedPlaceholder].transform.parent.parent.transform.DOScale (1, 0);		
		placeholdersGO [selectedPlaceholder].transform.DOScale (1, 0);	
		placeholdersGO[selectedPlaceholder].transform.parent.parent.GetComponent<Image>().DOFade (1, 0.3f);	
		Tween tw1 = placeholdersGO [selectedPlaceholder].GetComponent<Image>().DOFade (1, 0.3f);	
		yield return tw1.WaitForCompletion ();
		// Slot 0 is shown at full alpha and the rest are dimmed, to match
		// OnArtifactSelected(IDsShown[0]) below.
		for(int i=0;i< placeholders.Length;i++)
		{
			placeholdersGO [i].GetComponentInParent<Button> ().interactable = true;
			if (i != 0) {
				placeholdersGO [i].GetComponent<Image> ().CrossFadeAlpha (0.5f, 0.1f, false);
				placeholdersGO[i].transform.parent.parent.GetComponent<Image>().CrossFadeAlpha (0.5f, 0.1f, false);
			} 
			else {
				placeholdersGO [i].GetComponent<Image> ().CrossFadeAlpha (1, 0.1f, false);
				placeholdersGO[i].transform.parent.parent.GetComponent<Image>().CrossFadeAlpha (1, 0.1f, false);
			}
		}
		if (IDsShown.Count > 0) 
		{
			OnArtifactSelected (IDsShown [0]);
		}
		SetButtonsInteractable (false,true);
		// IDsAvailables now holds only the unowned ids that are not on display. If they would not
		// fill every slot, rerolling is blocked.
		if(IDsAvailables.Count < placeholders.Length)
		{
			rerollButton.interactable = false;
		}
		closeMenuButton.interactable = true;
		yield return null;	
	}

	/// <summary>
	/// The fame is spent here, before the effect starts. UpdateCosts is not called, so the reroll
	/// price rises only with purchases.
	/// </summary>
	public void RerollArtifacts()
	{
		if (GameController.HasEnoughFame (rerollPrice))
		{
			GameController.SubstractObtainedFame (rerollPrice);
			StartCoroutine (RerollVisualEffect ());
		}
	}

	/// <summary>
	/// Shrinks every slot over 0.6 s, regenerates the offer while the slots are hidden, then grows
	/// them back. The buttons come back only through OnArtifactSelected's UpdateButtons call, so
	/// with an empty offer they stay disabled.
	/// </summary>
	IEnumerator RerollVisualEffect()
	{
		SetButtonsInteractable (false, false);
		for (int i = 0; i < placeholders.Length; i++) {				
			placeholders [i].transform.parent.parent.transform.DOScale (0, 0.6f);
			placeholders [i].transform.DOScale (0, 0.6f);
		}

		yield return rerollEffectWait_1;

		UpdateFameTexts ();
		GetRandomArtifacts ();

		yield return rerollEffectWait_2;
		for(int i = 0; i < placeholders.Length; i++){
			placeholders [i].transform.parent.parent.transform.DOScale (1, 0.6f);
			placeholders [i].transform.DOScale (1, 0.6f);
		}

		yield return rerollEffectWait_1;

		if (IDsShown.Count > 0) 
		{
			OnArtifactSelected (IDsShown [0]);
		}
	}

	/// <summary>
	/// Rebuilds both lists from scratch, so old shown ids return to the pool before the draw.
	/// Example: with 28 artifacts, 26 owned and 3 slots, only 2 ids are available, so 2 are drawn,
	/// reroll is disabled and SetSprites hides the third slot.
	/// </summary>
	public void GetRandomArtifacts()
	{		
		bool canShow;
		int numPlaceholders = placeholders.Length;			
		IDsShown.Clear ();
		IDsAvailables.Clear ();

		//rellenamos la lista de disponibles buscando los ids que no han sido obtenidos
		for (int i = 0; i < totalNumArtifacts; i++) 
		{
			canShow = true;
			for (int j = 0; j < IDsOwned.Count; j++)
			{
				if (IDsOwned [j] == i)
				{
					canShow = false;
					break;
				}
			}
			if (canShow) 
			{
				IDsAvailables.Add (i);
			}
		}

		if(IDsAvailables.Count < numPlaceholders)
		{
			numPlaceholders = IDsAvailables.Count;
			rerollButton.interactable = false;
		}

		for(int i = 0; i < numPlaceholders;i++)
		{
			// Unity's integer Random.Range excludes the maximum, so rand is always a valid index.
			// Removing the drawn id keeps the offer free of duplicates.
			int rand = Random.Range (0,IDsAvailables.Count);			
			IDsShown.Insert (IDsShown.Count, IDsAvailables [rand]);
			IDsAvailables.RemoveAt (rand);
		}
		artifactName.text = string.Empty;
		artifactEffects.text = string.Empty;
		maxLvl.text = string.Empty;
		artifactStory.text = string.Empty;
		artifactType.gameObject.SetActive (false);
		SetSprites ();
	}

	/// <summary>
	/// Slot j shows IDsShown[j] by finding the XML node whose id attribute matches. Slots with no
	/// id lose their listeners and are disabled and hidden; filled slots are reactivated if needed.
	/// </summary>
	void SetSprites()
	{
		bool obtained = false;

		for (int j = 0; j < placeholders.Length; j++)
		{
			obtained = false;
			if (j < IDsShown.Count) 
			{
				foreach (XmlNode node in artifactsList) 
				{
					if (node.Attributes ["id"].Value == IDsShown [j].ToString ()) 
					{
						string spriteName = node.Attributes ["image"].Value;
						Sprite sprite;
						sprite = artifactsDictionary [spriteName];
						// Copies the id into a local so that each click listener keeps its own id
						// instead of sharing the loop variable.
						int currentId = IDsShown [j];
						placeholders [j].GetComponent<Image> ().sprite = sprite;
						placeholders [j].transform.parent.GetComponentInParent<Button> ().onClick.RemoveAllListeners();
						placeholders [j].transform.parent.GetComponentInParent<Button> ().onClick.AddListener (() => OnArtifactSelected(currentId)  );
						obtained = true;
						break;
					}
				}

			}
			if (!obtained) 
			{
				placeholders [j].transform.parent.GetComponentInParent<Button> ().onClick.RemoveAllListeners();
				placeholders [j].transform.parent.GetComponentInParent<Button> ().interactable = false;
				placeholders [j].SetActive(false);
			} 
			else if(obtained && !placeholders [j].activeInHierarchy)
			{
				placeholders [j].SetActive (true);
			}
		}
	}

	/// <summary>
	/// Looks up an artifact's sprite by id through the static XML and sprite dictionary. If no node
	/// has the id, spriteName stays empty and the dictionary lookup throws.
	/// </summary>
	public static Sprite GetImageByID(int id)
	{
		XmlNodeList artifactsList = xmlData.GetElementsByTagName ("artifact");
		string spriteName = string.Empty;
		for (int j = 0; j < placeholders.Length; j++) 
		{
			foreach (XmlNode node in artifactsList) 
			{
				if (node.Attributes ["id"].Value == id.ToString()) 
				{
					spriteName = node.Attributes ["image"].Value;
					break;
				}
			}
		}
		return artifactsDictionary[spriteName];
	}

	/// <summary>
	/// Stores the id for BuyArtifact, refreshes the buttons and texts, then dims every other filled
	/// slot to 0.5 alpha over 0.1 s. The selected slot and unused slots go to full alpha.
	/// </summary>
	void OnArtifactSelected(int id)
	{
		selectedID = id;
		UpdateButtons ();
		SetDataText ();
		for(int i = 0; i < placeholders.Length; i++)
		{
			if (i < IDsShown.Count && selectedID != IDsShown [i]) 
			{
				placeholdersGO [i].GetComponent<Image> ().CrossFadeAlpha (0.5f, 0.1f, false);
				placeholdersGO[i].transform.parent.parent.GetComponent<Image>().CrossFadeAlpha (0.5f, 0.1f, false);
			} 
			else 
			{
				placeholdersGO [i].GetComponent<Image> ().CrossFadeAlpha (1, 0.1f, false);
				placeholdersGO[i].transform.parent.parent.GetComponent<Image>().CrossFadeAlpha (1, 0.1f, false);
			}
		}
	}

	/// <summary>
	/// Reads all values from the artifact node's first child element. If no node matches
	/// selectedID, the fields keep the values of the previous artifact.
	/// </summary>
	void SetDataText()
	{
		XmlNodeList artifactsList = xmlData.GetElementsByTagName ("artifact");
		foreach (XmlNode node in artifactsList) 
		{
			if (node.Attributes ["id"].Value == selectedID.ToString()) 
			{
				effectText = node.ChildNodes.Item (0).InnerText;
				typeText = node.ChildNodes.Item (0).Attributes ["type"].Value;
				maxLvlText = node.ChildNodes.Item (0).Attributes ["maxlevel"].Value;
			    upgradeCostText = node.ChildNodes.Item (0).Attributes ["upgradecost"].Value;
				optionalInfoText = node.ChildNodes.Item (0).Attributes ["optionalinfo"].Value;
				categoryText = node.ChildNodes.Item (0).Attributes ["category"].Value;
				influenceText = node.ChildNodes.Item (0).Attributes ["influence"].Value;
				baseDPSText = node.ChildNodes.Item (0).Attributes ["basedps"].Value;
				artifactStory.text = LM.GetText (Global.GlobalConstants.T_ARTIFACT_STORIES, selectedID);
				// A maxlevel of "-1" is shown as localized text from the UI table.
				if (maxLvlText == "-1") 
				{
					maxLvlText = LM.GetText (Global.GlobalConstants.T_UI, 7);
				}
				if(typeText == "i")
				{
					typeText = string.Empty;
				}
				break;
			}
		}

		symbolText = string.Empty;
		// A plus sign is added only to non-negative numbers, since negative ones already carry a
		// minus. Example: effect "10" with type "%" shows "<b>+10%</b>"; "-0.5" shows
		// "<b>-0.5%</b>"; text that is not a number gets no sign.
		int n;
		if(int.TryParse (effectText, out n))
		{
			if (n >= 0) 
			{
				symbolText = "+";
			}
		}
		else
		{
			float x;
			if (float.TryParse (effectText, out x)) 
			{
				if(x >= 0)
				{
					symbolText = "+";
				}
			}
		}


		artifactName.text = LM.GetText (Global.GlobalConstants.T_ARTIFACT_NAMES, selectedID);
		artifactEffects.text = "<b>" + symbolText + effectText + typeText + "</b> " + LM.GetText (Global.GlobalConstants.T_ARTIFACT_DESCRIPTION, selectedID) + "\n";
		artifactEffects.text += LM.GetText (Global.GlobalConstants.T_TREASURE_SUBSTITUTION, 7) + ": " + baseDPSText + "%";
		maxLvl.text = maxLvlText;

		artifactType.gameObject.SetActive (true);
	}		

	/// <summary>
	/// Builds the inventory slot for the selected artifact at level 1. Current effect and current
	/// DPS start equal to the base values, and current upgrade cost starts at 1.
	/// </summary>
	void SerializeToXML()
	{
		xmlSerialized = new XmlDocument ();

		//SLOT
		xmlText = "<slot id=\"" + selectedID + "\">";

		xmlText += string.Format ("<name>{0}</name>", LM.GetText (Global.GlobalConstants.T_ARTIFACT_NAMES, selectedID));
		xmlText += string.Format ("<id>{0}</id>", selectedID);
		xmlText += string.Format ("<category>{0}</category>", categoryText);
		xmlText += string.Format ("<influence>{0}</influence>", influenceText);
		xmlText += string.Format ("<effect>{0}</effect>", effectText);
		xmlText += string.Format ("<expression>{0}</expression>", typeText);
		xmlText += string.Format ("<effectdesc>{0}</effectdesc>", LM.GetText (Global.GlobalConstants.T_ARTIFACT_DESCRIPTION, selectedID));
		xmlText += string.Format ("<maxlvl>{0}</maxlvl>", maxLvlText);
		xmlText += string.Format ("<upgradecost>{0}</upgradecost>", upgradeCostText);
		xmlText += string.Format ("<currentupgradecost>{0}</currentupgradecost>", 1);
		xmlText += string.Format ("<currenteffect>{0}</currenteffect>", effectText);
		xmlText += string.Format ("<currentlvl>{0}</currentlvl>", 1);
		xmlText += string.Format ("<optionalInfo>{0}</optionalInfo>", optionalInfoText);
		xmlText += string.Format ("<basedps>{0}</basedps>", baseDPSText);
		xmlText += string.Format ("<currentdps>{0}</currentdps>", baseDPSText);
		xmlText += string.Format ("<price>{0}</price>", buyPrice);
		xmlText += "</slot>";
		xmlSerialized.LoadXml (xmlText);
	}

	/// <summary>
	/// Showing the panel raises the tutorial event, selects the first offered artifact, sets each
	/// button by affordability and moves the panel on screen. Hiding it moves the panel off screen
	/// and disables the menu's open button when nothing is on offer.
	/// </summary>
	public bool SetVisible
	{
		get{ return isVisible;}
		set{ isVisible = value;
			if (isVisible) {
				//cuando entramos en el menu, inicializamos...				
				if (tutorialArtifacts2 != null) 
				{				
					tutorialArtifacts2 (TutorialManager.TUTORIAL_TYPES.TUT_ARTIFACTS2);
				}
				if (IDsShown.Count > 0)
				{
					OnArtifactSelected (IDsShown [0]);
				}
				//estado de botones
				if (GameController.HasEnoughFame (rerollPrice) && IDsShown.Count > 0) 
				{
					rerollButton.interactable = true;
				}
				else 
				{
					rerollButton.interactable = false;
				}
				if (GameController.HasEnoughFame (buyPrice) && IDsShown.Count > 0) 
				{
					buyButton.interactable = true;
				}
				else 
				{
					buyButton.interactable = false;
				}
				transform.position = inside;								
			} 
			else {
				transform.position = outside;
				OpenArtifactsMenuButton.interactable = (IDsShown.Count <= 0) ? false : true;
			}
		}
	}

	public static float DPSEffect
	{
		get{ return dpsEffect;}
	}

	/// <summary>
	/// Recomputes the total as the sum of currentDPS over all inventory artifacts, then asks
	/// GameController to recalculate crew values and DPS with it.
	/// </summary>
	public static void UpdateDPSEffect()
	{
		dpsEffect = 0;
		for (int i = 0; i < InventoryManager.allArtifacts.Count; i++) {
			dpsEffect += InventoryManager.allArtifacts [i].currentDPS;
		}
		GameController.UpdateCrewValues ();			
		GameController.UpdateDPS();		
	}

	/// <summary>
	/// Each button is enabled only when its price is affordable and at least one artifact is shown.
	/// </summary>
	void UpdateButtons()
	{
		if (GameController.HasEnoughFame (buyPrice) && IDsShown.Count > 0) {
			buyButton.interactable = true;
		} else {
			buyButton.interactable = false;
		}
		if (GameController.HasEnoughFame (rerollPrice)  && IDsShown.Count > 0) {
			rerollButton.interactable = true;
		} else {
			rerollButton.interactable = false;
		}
	}

	void SetButtonsInteractable(bool buyInteractable,bool rerollInteractable)
	{
		buyButton.interactable = buyInteractable;
		rerollButton.interactable = rerollInteractable;
	}

	void UpdateFameTexts()
	{		
		buyArtifactPrice.text = Utils.ParseNumber(buyPrice);
		rerollArtifactsPrice.text = Utils.ParseNumber(rerollPrice);
	}

	/// <summary>
	/// Prices grow geometrically and round up. Buy price: 2 → 4 → 8 → 16. Reroll price: 1 → 2 → 3 →
	/// 5.
	/// </summary>
	void UpdateCosts()
	{
		buyPrice = (long)System.Math.Ceiling(buyPrice * 1.9);
		rerollPrice = (long)System.Math.Ceiling(rerollPrice * 1.5);
	}

	/// <summary>
	/// Returns the buy price after num purchases, using the same ×1.9 round-up steps as
	/// UpdateCosts. Example: num 2 gives 2 → 4 → 8.
	/// </summary>
	public static long CalculateFamePrice(int num)
	{
		long price = 2;
		for(int i = 0; i < num; i ++)
		{
			price = (long)System.Math.Ceiling(price * 1.9);
		}
		return price;
	}

	#region IData implementation
	public void LoadData ()
	{
		//reseteamos los precios
		buyPrice = 2;
		rerollPrice = 1;
		// Applies one price step per artifact already in the inventory, so the prices match those
		// reached by buying them in this session.
		for (int i = 0; i < InventoryManager.allArtifacts.Count; i++) 
		{		
			UpdateCosts ();
		}
		UpdateFameTexts ();

		//reseteamos las imagenes
		bool persisted = PlayerPrefs.HasKey (GlobalConstants.NUM_ARTIFACTS_GENERATED);
		// The saved offer is read from PlayerPrefs when the key exists, otherwise from
		// ObscuredPrefs. Without either, a fresh random offer is drawn.
		if (persisted || ObscuredPrefs.HasKey (GlobalConstants.NUM_ARTIFACTS_GENERATED)) 
		{			
			int numPersisted = persisted ? PlayerPrefs.GetInt(GlobalConstants.NUM_ARTIFACTS_GENERATED):ObscuredPrefs.GetInt(GlobalConstants.NUM_ARTIFACTS_GENERATED);
			int numPlaceholders = placeholders.Length;
			bool canShow;
			bool alreadyPersisted; 
			IDsShown.Clear ();
			for (int j = 0; j < numPersisted; j++) {
				alreadyPersisted = false;
				// For each saved slot, a saved id that is still unowned and not yet shown is kept in
				// the offer. Otherwise one random such id is drawn instead.
				int currentPersistedID = PlayerPrefs.HasKey (GlobalConstants.ARTIFACT_PLACEHOLDER_ + j) ? PlayerPrefs.GetInt (GlobalConstants.ARTIFACT_PLACEHOLDER_ + j) : ObscuredPrefs.GetInt (GlobalConstants.ARTIFACT_PLACEHOLDER_ + j);
				IDsAvailables.Clear ();
				for (int i = 0; i < totalNumArtifacts; i++) 
				{
					canShow = !IDsShown.Contains (i);
					for (int k = 0; k < IDsOwned.Count; k++)
					{
						if (IDsOwned [k] == i)
						{
							canShow = false;
							break;
						}
					}
					if (canShow) 
					{
						IDsAvailables.Add (i);
					}
				}
				for (int k = 0; k < IDsAvailables.Count; k++) {
					if (currentPersistedID == IDsAvailables [k]) {
						IDsShown.Insert (IDsShown.Count, currentPersistedID);
						alreadyPersisted = true;
						break;
					}
				}
				if (!alreadyPersisted) {
					if(IDsAvailables.Count < numPlaceholders)
					{
						numPlaceholders = IDsAvailables.Count;
						rerollButton.interactable = false;
					}
					if (IDsAvailables.Count > 0)
					{
						int rand = Random.Range (0,IDsAvailables.Count);			
						IDsShown.Insert (IDsShown.Count, IDsAvailables [rand]);
						IDsAvailables.RemoveAt (rand);
					}
				}
			}
			SetSprites ();
		}
		else 
		{
			GetRandomArtifacts ();
		}
		OpenArtifactsMenuButton.interactable = (IDsShown.Count <= 0) ? false : true;
	}

	/// <summary>
	/// Saves only the offered ids and their count, in PlayerPrefs. Owned artifacts and prices come
	/// back through the inventory when LoadData runs.
	/// </summary>
	public void SaveData ()
	{
		//Save artifacts placeholders id
		PlayerPrefs.SetInt (GlobalConstants.NUM_ARTIFACTS_GENERATED, IDsShown.Count);
		for(int i = 0; i < IDsShown.Count; i++)
		{	
			PlayerPrefs.SetInt (GlobalConstants.ARTIFACT_PLACEHOLDER_ + i, IDsShown[i]);
		}
	}
	#endregion
}
