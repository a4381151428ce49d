/*
 * Builds and refreshes the store's skin cards. The constructor registers the instance with
 * DataManager, subscribes to static skin and store events, loads the card prefab and the preview
 * sprites, and reorders the sprites so each index matches a SKINS_ID. LoadData then creates one
 * card per sprite and wires its buttons. Every later refresh indexes skinsItemList by SKINS_ID, so
 * LoadData must run first. Skin state lives in Global.GlobalVariables.skinsDictionary; this class
 * reads and changes it, redraws the cards and raises OnSkinChanged.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

public class SkinsManager : IData {

	/// <summary>
	/// Values 0–6 double as indices into previewSprites and skinsItemList and as skinsDictionary
	/// keys; loops cast 0..Count-1 to SKINS_ID, so keys are expected to run contiguously from 0.
	/// DEFAULT_ID (-1) means no skin is equipped, or "refresh every card" in UpdateSkinsInfo.
	/// </summary>
	public enum SKINS_ID
	{
		DEFAULT_ID = -1,
		SUNNY_ID = 0,
		BLACKOYSTER_ID = 1,
		DRAKKAR_ID = 2,
		DUTCHMAN_ID = 3,
		RAMEN_ID = 4,
		HALLOWEEN_ID = 5,
		GOBLIN_ID = 6
	}

	public delegate void SkinChangedEvent();
	/// <summary>
	/// Raised at the end of every UpdateSkinsInfo call, after the cards have been redrawn.
	/// </summary>
	public static event SkinChangedEvent OnSkinChanged;

	private GameObject skinItemPrefab;
	/// <summary>
	/// Scratch reference, overwritten by UpdateSkinsInternal and LevelUpSkin with child 2 (the
	/// Slider) of whichever card they touch.
	/// </summary>
	private Transform progressBarGO;
	private ShipSkinController shipSkinController;
	private Sprite[] previewSprites;
	private List<GameObject> skinsItemList;
	private bool buttonsNotAssigned = true;


	/// <summary>
	/// BuildSkins must run before SortSkinsArray, because the sort reads skin names from
	/// skinsDictionary.
	/// </summary>
	public SkinsManager(){
		DataManager.DataObjects.Add(this);
		Global.GlobalVariables.BuildSkins ();
		DefaultSkinButtonStateController.OnDefaultSkinChanged += ChangeShipSkin;
		EventStoreController.OnHiddenChestScreen += UpdateSkinsInfo;
		TrySkin.OnPremiumSkinBought += LevelUpSkin;
		SkinItem.OnUpdateSkinsInformation += LevelUpSkin;
		StoreController.OnCatalogConstructed += SetUpPremiumSkinsPrices;
		// Requires a scene object named "Game" carrying a ShipSkinController when this object is
		// constructed.
		shipSkinController = GameObject.Find ("Game").GetComponent<ShipSkinController> ();
		skinsItemList = new List<GameObject> ();
		skinItemPrefab = (GameObject)Resources.Load ("Prefabs/EventsStore/SkinItemContainer");
		previewSprites = Resources.LoadAll<Sprite> ("Atlas/SkinsBarco");
		SortSkinsArray ();

	}

	/// <summary>
	/// Moves the sprite whose name equals skin k's name into slot k. After any swap, i is reset to
	/// 0 and the loop's i++ resumes at 1, because the displaced sprite may belong to a slot already
	/// passed. Example: if DUTCHMAN's sprite sits at index 5, it swaps with slot 3 and slot 3's old
	/// sprite goes to 5. Sprites matching no skin name are left where they are.
	/// </summary>
	private void SortSkinsArray(){
		for (int i = 0; i < previewSprites.Length; i++) {
			if(previewSprites [i].name == Global.GlobalVariables.skinsDictionary [SKINS_ID.SUNNY_ID].name && i != (int)SKINS_ID.SUNNY_ID ){
				Sprite aux = previewSprites [(int)SKINS_ID.SUNNY_ID]; 
				previewSprites [(int)SKINS_ID.SUNNY_ID] = previewSprites [i]; 
				previewSprites [i] = aux;
				i = 0;
			}else if(previewSprites [i].name == Global.GlobalVariables.skinsDictionary [SKINS_ID.BLACKOYSTER_ID].name && i != (int)SKINS_ID.BLACKOYSTER_ID ){
				Sprite aux = previewSprites [(int)SKINS_ID.BLACKOYSTER_ID]; 
				previewSprites [(int)SKINS_ID.BLACKOYSTER_ID] = previewSprites [i]; 
				previewSprites [i] = aux;
				i = 0;
			}else if(previewSprites [i].name == Global.GlobalVariables.skinsDictionary [SKINS_ID.DRAKKAR_ID].name && i != (int)SKINS_ID.DRAKKAR_ID ){
				Sprite aux = previewSprites [(int)SKINS_ID.DRAKKAR_ID]; 
				previewSprites [(int)SKINS_ID.DRAKKAR_ID] = previewSprites [i]; 
				previewSprites [i] = aux;
				i = 0;
			}else if(previewSprites [i].name == Global.GlobalVariables.skinsDictionary [SKINS_ID.DUTCHMAN_ID].name && i != (int)SKINS_ID.DUTCHMAN_ID ){
				Sprite aux = previewSprites [(int)SKINS_ID.DUTCHMAN_ID]; 
				previewSprites [(int)SKINS_ID.DUTCHMAN_ID] = previewSprites [i]; 
				previewSprites [i] = aux;
				i = 0;
			}else if(previewSprites [i].name == Global.GlobalVariables.skinsDictionary [SKINS_ID.RAMEN_ID].name && i != (int)SKINS_ID.RAMEN_ID ){
				Sprite aux = previewSprites [(int)SKINS_ID.RAMEN_ID]; 
				previewSprites [(int)SKINS_ID.RAMEN_ID] = previewSprites [i]; 
				previewSprites [i] = aux;
				i = 0;
			}else if(previewSprites [i].name == Global.GlobalVariables.skinsDictionary [SKINS_ID.HALLOWEEN_ID].name && i != (int)SKINS_ID.HALLOWEEN_ID ){
				Sprite aux = previewSprites [(int)SKINS_ID.HALLOWEEN_ID]; 
				previewSprites [(int)SKINS_ID.HALLOWEEN_ID] = previewSprites [i]; 
				previewSprites [i] = aux;
				i = 0;
			}else if(previewSprites [i].name == Global.GlobalVariables.skinsDictionary [SKINS_ID.GOBLIN_ID].name && i != (int)SKINS_ID.GOBLIN_ID ){
				Sprite aux = previewSprites [(int)SKINS_ID.GOBLIN_ID]; 
				previewSprites [(int)SKINS_ID.GOBLIN_ID] = previewSprites [i]; 
				previewSprites [i] = aux;
				i = 0;
			}
		}
	}

	/// <summary>
	/// Given an id, redraws that card alone; with DEFAULT_ID, redraws every id from 0 to Count-1.
	/// Either way, OnSkinChanged fires once at the end.
	/// </summary>
	public void UpdateSkinsInfo(SKINS_ID id = SKINS_ID.DEFAULT_ID){
		if (id != SKINS_ID.DEFAULT_ID) {
			UpdateSkinsInternal (id);
			UpdateButtonsState (id);
		} else {
			for (int i = 0; i < Global.GlobalVariables.skinsDictionary.Count; i++) {
				UpdateSkinsInternal((SKINS_ID)i);
				UpdateButtonsState((SKINS_ID)i);
			}
		}
		if (OnSkinChanged != null) {
			OnSkinChanged ();
		}
	}

	/// <summary>
	/// Card children used here: 2 is the progress Slider, 8 the pieces text, 7 the level markers
	/// and 4 the effect text. Below level 5 the text reads "pieces / required", so 3 of 10 shows "3
	/// / 10". At level 5 it shows localized text and the bar is filled.
	/// </summary>
	private void UpdateSkinsInternal(SKINS_ID id){
		int index = (int)id;
		ObscuredInt maxValue = GetRequiredPiecesToLvlUp (id);
		progressBarGO = skinsItemList [index].transform.GetChild (2);
		progressBarGO.GetComponent<Slider> ().minValue = 0f;
		progressBarGO.GetComponent<Slider> ().maxValue = (int)maxValue;
		progressBarGO.GetComponent<Slider> ().value = (int)Global.GlobalVariables.skinsDictionary [id].NumPiecesAvailable;

		if (Global.GlobalVariables.skinsDictionary [id].GetCurrentLevel () < 5) {
			skinsItemList [index].transform.GetChild (8).GetComponent<Text> ().text = Global.GlobalVariables.skinsDictionary [id].NumPiecesAvailable + " / " + maxValue;
		} else {
			skinsItemList [index].transform.GetChild (8).GetComponent<Text> ().text = LM.GetText (Global.GlobalConstants.T_SKINS_UI, 5);
			progressBarGO.GetComponent<Slider> ().value = (int)maxValue;
		}
		// Once the pieces reach the requirement, the fill tweens to green over 0.4 s; otherwise it
		// snaps to blue with a zero-length tween.
		if ((int)Global.GlobalVariables.skinsDictionary [id].NumPiecesAvailable >= (int)maxValue) {
			Color c = new Color (0.35f, 0.91f, 0.24f, 1f);
			progressBarGO.GetChild (1).GetChild (0).GetComponent<Image> ().DOColor (c, 0.4f);
		} else {
			Color c = new Color (0.24f, 0.51f, 0.91f, 1f);
			progressBarGO.GetChild (1).GetChild (0).GetComponent<Image> ().DOColor (c, 0.0f);
		}

		// Turns on the first level markers, e.g. level 3 activates markers 0–2. A level-0 skin
		// loads level-1 effect info so its card previews what unlocking would give.
		if (Global.GlobalVariables.skinsDictionary [id].GetCurrentLevel () > 0) {
			int level = Global.GlobalVariables.skinsDictionary [id].GetCurrentLevel ();
			Global.GlobalVariables.skinsDictionary [id].SetTempEffectsInfo (level);
			for (int i = 0; i < level; i++) {
				skinsItemList [index].transform.GetChild (7).GetChild (i).gameObject.SetActive (true);
			}
		} else {
			Global.GlobalVariables.skinsDictionary [id].SetTempEffectsInfo (1); //Efectos que provoca el skin es nivel 1
		}
		// Each effect renders as quantity, symbol, space, description. A newline follows every
		// entry only when there are two or more effects, so a single effect has no trailing
		// newline.
		string aux = string.Empty;
		for (int i = 0, max = Global.GlobalVariables.skinsDictionary [id].trySkinEffectType.Count; i < max; i++) {
			aux += Global.GlobalVariables.skinsDictionary [id].trySkinEffectQuantity [i] + Global.GlobalVariables.skinsDictionary [id].trySkinEffectExpressionSymbol [i] + " " + Global.GlobalVariables.skinsDictionary [id].trySkinEffectDescription [i];
			if (max > 1) {
				aux += "\n";
			}
		}
		skinsItemList [(int)id].transform.GetChild (4).GetComponent<Text> ().text = aux;
	}

	/// <summary>
	/// The level-up button (child 6/3) is disabled for the duration and re-enabled at the end. The
	/// bar is first set from the pre-level-up counts; UpdateSkinsInfo(id) then redraws the card
	/// with the new level.
	/// </summary>
	public void LevelUpSkin(SKINS_ID id){
		Transform skinItemButtonParent = skinsItemList [(int)id].transform;
		skinItemButtonParent.GetChild (6).GetChild (3).GetComponent<Button> ().interactable = false;
		ObscuredInt maxValue = Global.GlobalVariables.skinsDictionary [id].GetNumPiecesToLvlUp ();
		progressBarGO = skinItemButtonParent.GetChild (2);
		progressBarGO.GetComponent<Slider> ().minValue = 0f;
		progressBarGO.GetComponent<Slider> ().maxValue = (int)maxValue;
		progressBarGO.GetComponent<Slider> ().value = (int)Global.GlobalVariables.skinsDictionary [id].NumPiecesAvailable;
		skinItemButtonParent.GetChild (8).GetComponent<Text> ().text = Global.GlobalVariables.skinsDictionary [id].NumPiecesAvailable + " / " + maxValue;
		// For the equipped skin, LoadEffects and DeleteEffects run before LevelUp, the same pair
		// ChangeShipSkin uses on an outgoing skin. UpdateShipSkin is then called afterwards.
		bool equipped = id == shipSkinController.equippedSkinID;
		if (equipped) {
			Global.GlobalVariables.skinsDictionary [id].LoadEffects ();
			Global.GlobalVariables.skinsDictionary [id].DeleteEffects ();
		}
		Global.GlobalVariables.skinsDictionary [id].LevelUp ();
		UpdateSkinsInfo (id);
		if (equipped) {
			shipSkinController.UpdateShipSkin ();
		}
		skinItemButtonParent.GetChild (6).GetChild (3).GetComponent<Button> ().interactable = true;
	}

	/// <summary>
	/// Exactly one of the four buttons under child 6 is left active. At level 0, level-up shows if
	/// pieces suffice, else button 0. At level 5, the equipped marker or button 1 shows. At levels
	/// 1–4, level-up wins when pieces suffice, then equipped or button 1. LoadData wires
	/// changeVisualSkinBtn to InstantiateTryScreen and tryShipBtn to ChangeShipSkin.
	/// </summary>
	private void UpdateButtonsState(SKINS_ID id){
		int index = (int)id;
		Button changeVisualSkinBtn, tryShipBtn, isEquippedBtn, levelUpSkinBtn;
		changeVisualSkinBtn = skinsItemList [index].transform.GetChild (6).GetChild (0).GetComponent<Button> ();
		tryShipBtn = skinsItemList [index].transform.GetChild (6).GetChild (1).GetComponent<Button> ();
		isEquippedBtn = skinsItemList [index].transform.GetChild (6).GetChild (2).GetComponent<Button> ();
		levelUpSkinBtn = skinsItemList [index].transform.GetChild (6).GetChild (3).GetComponent<Button> ();

		if (Global.GlobalVariables.skinsDictionary [id].GetCurrentLevel () < 1) {
			if ((int)Global.GlobalVariables.skinsDictionary [id].NumPiecesAvailable >= Global.GlobalVariables.skinsDictionary [id].GetNumPiecesToLvlUp ()) {
				changeVisualSkinBtn.gameObject.SetActive (false);
				tryShipBtn.gameObject.SetActive (false);
				isEquippedBtn.gameObject.SetActive (false);
				levelUpSkinBtn.gameObject.SetActive (true);
			} else {
				changeVisualSkinBtn.gameObject.SetActive (true);
				tryShipBtn.gameObject.SetActive (false);
				isEquippedBtn.gameObject.SetActive (false);
				levelUpSkinBtn.gameObject.SetActive (false);
			}
		} else if (Global.GlobalVariables.skinsDictionary [id].GetCurrentLevel () == 5) {
			if (id == shipSkinController.equippedSkinID) {
				changeVisualSkinBtn.gameObject.SetActive (false);
				tryShipBtn.gameObject.SetActive (false);
				isEquippedBtn.gameObject.SetActive (true);
				levelUpSkinBtn.gameObject.SetActive (false);
			} else {
				changeVisualSkinBtn.gameObject.SetActive (false);
				tryShipBtn.gameObject.SetActive (true);
				isEquippedBtn.gameObject.SetActive (false);
				levelUpSkinBtn.gameObject.SetActive (false);
			}
		} else {
			if ((int)Global.GlobalVariables.skinsDictionary [id].NumPiecesAvailable >= Global.GlobalVariables.skinsDictionary [id].GetNumPiecesToLvlUp ()) {
				changeVisualSkinBtn.gameObject.SetActive (false);
				tryShipBtn.gameObject.SetActive (false);
				isEquippedBtn.gameObject.SetActive (false);
				levelUpSkinBtn.gameObject.SetActive (true);
			} else if (id == shipSkinController.equippedSkinID) {
				changeVisualSkinBtn.gameObject.SetActive (false);
				tryShipBtn.gameObject.SetActive (false);
				isEquippedBtn.gameObject.SetActive (true);
				levelUpSkinBtn.gameObject.SetActive (false);
			} else {
				changeVisualSkinBtn.gameObject.SetActive (false);
				tryShipBtn.gameObject.SetActive (true);
				isEquippedBtn.gameObject.SetActive (false);
				levelUpSkinBtn.gameObject.SetActive (false);
			}
		}
	
	}

	/// <summary>
	/// Loads the prefab on every call. The sprite name is taken at index id, which depends on
	/// SortSkinsArray having aligned the sprites with SKINS_ID.
	/// </summary>
	private void InstantiateTryScreen(SKINS_ID id){
		GameObject go = UnityEngine.Object.Instantiate (Resources.Load ("Prefabs/EventsStore/TrySkinScreen")) as GameObject;
		go.GetComponent<TrySkin> ().Init (previewSprites [(int)id].name, id, this);
	}

	/// <summary>
	/// When a skin is already equipped, its LoadEffects/DeleteEffects pair runs before the new id
	/// is stored. Every card is then redrawn so buttons reflect the new equipped skin, and the ship
	/// controller updates last.
	/// </summary>
	private void ChangeShipSkin(SKINS_ID id){
		if (shipSkinController.equippedSkinID != SKINS_ID.DEFAULT_ID) {
			Global.GlobalVariables.skinsDictionary [shipSkinController.equippedSkinID].LoadEffects ();
			Global.GlobalVariables.skinsDictionary [shipSkinController.equippedSkinID].DeleteEffects ();
		}
		shipSkinController.equippedSkinID = id;
		UpdateSkinsInfo();
		shipSkinController.UpdateShipSkin ();
	}

	/// <summary>
	/// For premium skins, shows badge child 1 with the skin's price in currency StoreController.VC,
	/// cast to int. This assumes StoreController.skinItems is ordered by SKINS_ID.
	/// </summary>
	private void SetUpPremiumSkinsPrices(){
		for (int i = 0; i < previewSprites.Length; i++) {
			if (Global.GlobalVariables.skinsDictionary [(SKINS_ID)i].premiumSkin) {
				skinsItemList [i].transform.GetChild (1).gameObject.SetActive (true);
				skinsItemList [i].transform.GetChild (1).GetChild(0).GetComponent<Text>().text = ((int)StoreController.skinItems[i].VirtualCurrencyPrices [StoreController.VC]).ToString();
			}
		}
	}

	public ObscuredInt GetCurrentNumPieces(SKINS_ID id){
		return Global.GlobalVariables.skinsDictionary [id].NumPiecesAvailable;
	}

	/// <summary>
	/// Adds to the current count rather than replacing it: 4 pieces plus 3 gives 7, and a negative
	/// value subtracts.
	/// </summary>
	public void SetNumPieces(SKINS_ID id, ObscuredInt value){
		ObscuredInt newValue = Global.GlobalVariables.skinsDictionary [id].NumPiecesAvailable + value;
		Global.GlobalVariables.skinsDictionary [id].NumPiecesAvailable = newValue;
	}

	public ObscuredInt GetRequiredPiecesToLvlUp(SKINS_ID id){
		return Global.GlobalVariables.skinsDictionary [id].GetNumPiecesToLvlUp();
	}

	public Dictionary<SKINS_ID, SkinItem> GetSkinsDictonary(){
		return Global.GlobalVariables.skinsDictionary;
	}

	/// <summary>
	/// Returns true when no skin can take pieces, so premium skins still at level 0 count as done
	/// along with level-5 skins.
	/// </summary>
	public bool AreAllSkinsAtMaxLvl(){
		for (int i = 0; i < Global.GlobalVariables.skinsDictionary.Count; i++) {
			if(CanTakePieces((SKINS_ID)i))
				return false;
		}
		return true;
	}

	// A chest's pieces go to a skin below level 5; a premium one only once bought
	public bool CanTakePieces(SKINS_ID id){
		SkinItem skin = Global.GlobalVariables.skinsDictionary[id];
		// Examples: any level-5 skin gives false; a premium skin at level 0 gives false; a premium
		// skin at level 2 gives true; a non-premium skin at level 0 gives true.
		return skin.GetCurrentLevel() < 5 && !(skin.premiumSkin && skin.GetCurrentLevel() == 0);
	}

	/// <summary>
	/// Each SkinItem saves its own state.
	/// </summary>
	public void SaveData(){
		for (int i = 0; i < Global.GlobalVariables.skinsDictionary.Count; i++) {
			Global.GlobalVariables.skinsDictionary[(SKINS_ID)i].SaveData ();
		}
	}
		
	public void LoadData(){
		// Cards are parented under the store scroller's Content object, which must exist at this
		// point or the lookup returns null.
		GameObject contentSkinsGO = GameObject.Find ("StoreCanvas/InfoContainer/EventStore/SkinsAccordionElement/SkinsStoreScroller/Content");

		for (int i = 0; i < previewSprites.Length; i++) {
			skinsItemList.Add (UnityEngine.Object.Instantiate (skinItemPrefab));
			skinsItemList [i].transform.SetParent (contentSkinsGO.transform);
			// Card layout: child 0 is the preview image, and child 5 is the name, localized with
			// index i + 1. The effect text starts at level 1 until UpdateSkinsInternal redraws it.
			skinsItemList [i].transform.GetChild (0).GetComponent<Image> ().sprite = previewSprites [i];
			skinsItemList [i].transform.GetChild (5).GetComponent<Text> ().text = LM.GetText (Global.GlobalConstants.T_SKINS_NAME, i + 1);
			Global.GlobalVariables.skinsDictionary [(SKINS_ID)i].SetTempEffectsInfo (1); //Efectos que provoca el skin es nivel 1
			string aux = string.Empty;
			for (int j = 0, max = Global.GlobalVariables.skinsDictionary [(SKINS_ID)i].trySkinEffectType.Count; j < max; j++) {
				aux += Global.GlobalVariables.skinsDictionary [(SKINS_ID)i].trySkinEffectQuantity [j] + Global.GlobalVariables.skinsDictionary [(SKINS_ID)i].trySkinEffectExpressionSymbol [j] + " " + Global.GlobalVariables.skinsDictionary [(SKINS_ID)i].trySkinEffectDescription [j];
				if (max > 1) {
					aux += "\n";
				}
			}
			skinsItemList [i].transform.GetChild (4).GetComponent<Text> ().text = aux;

			int id = i; //Esto soluciona la problemática que se nos planteaba con la closure del for loop.

			skinsItemList [i].transform.GetChild (6).GetChild (0).GetComponent<Button> ().onClick.AddListener(delegate {
				InstantiateTryScreen ((SKINS_ID)id);
			});

			skinsItemList [i].transform.GetChild (6).GetChild (1).GetComponent<Button> ().onClick.AddListener(delegate {
				ChangeShipSkin ((SKINS_ID)id);
			});

			skinsItemList [i].transform.GetChild (6).GetChild (3).GetComponent<Button> ().onClick.AddListener(delegate {
				LevelUpSkin ((SKINS_ID)id);
			});
		}

		// Saved skin state loads only after the cards exist. The cards keep their initial look
		// until UpdateSkinsInfo runs.
		for (int i = 0; i < Global.GlobalVariables.skinsDictionary.Count; i++) {
			Global.GlobalVariables.skinsDictionary[(SKINS_ID)i].LoadData ();
		}
	}

	/// <summary>
	/// The static events hold this instance as a target until it unsubscribes, so this has to be
	/// called explicitly when the manager is discarded.
	/// </summary>
	public void OnDestroy() {
		DefaultSkinButtonStateController.OnDefaultSkinChanged -= ChangeShipSkin;
		EventStoreController.OnHiddenChestScreen -= UpdateSkinsInfo;
		TrySkin.OnPremiumSkinBought -= LevelUpSkin;
		SkinItem.OnUpdateSkinsInformation -= LevelUpSkin;
	}
}
