/*
 * The ship's skin, on the Game object. It creates the SkinsManager, keeps the equipped skin
 * (EQUIPPED_SKIN in PlayerPrefs, DEFAULT_ID for the ship's own look) and dresses the ship's three
 * parts with that skin's sprites, applying the skin's effects at its current level. SkinsManager
 * removes the previous skin's effects before it changes equippedSkinID and calls UpdateShipSkin.
 */
using UnityEngine;

public class ShipSkinController : MonoBehaviour, IData {

	private const string EQUIPPED_SKIN = "EQUIPPED_SKIN";
	private const string SKINS_PATH = "Atlas/SkinsCompletas/";
	private const string TOP_PART_NAME = "_deck";
	private const string MIDDLE_PART_NAME = "_warehouse2";
	private const string BOTTOM_PART_NAME = "_warehouse";

	[Header("Ship parts")]
	public SpriteRenderer bottomImage;
	public SpriteRenderer deckImage;
	public SpriteRenderer middleImage;

	public SkinsManager skinsManager;
	public SkinsManager.SKINS_ID equippedSkinID = SkinsManager.SKINS_ID.DEFAULT_ID;

	private Sprite defaultBottom, defaultDeck, defaultMiddle;

	void Awake () {
		defaultBottom = bottomImage.sprite;
		defaultDeck = deckImage.sprite;
		defaultMiddle = middleImage.sprite;

		// Created first so that the skins' levels are loaded before this loads the equipped skin
		skinsManager = new SkinsManager ();
		DataManager.DataObjects.Add (this);
	}

	public void UpdateShipSkin () {
		if (equippedSkinID == SkinsManager.SKINS_ID.DEFAULT_ID) {
			bottomImage.sprite = defaultBottom;
			deckImage.sprite = defaultDeck;
			middleImage.sprite = defaultMiddle;
			return;
		}

		SkinItem skin = Global.GlobalVariables.skinsDictionary [equippedSkinID];
		Sprite[] sprites = Resources.LoadAll<Sprite> (SKINS_PATH + skin.name);
		for (int i = 0; i < sprites.Length; i++) {
			if (sprites [i].name == skin.name + BOTTOM_PART_NAME)
				bottomImage.sprite = sprites [i];
			else if (sprites [i].name == skin.name + TOP_PART_NAME)
				deckImage.sprite = sprites [i];
		}
		middleImage.sprite = Resources.Load<Sprite> (SKINS_PATH + skin.name + MIDDLE_PART_NAME);

		skin.LoadEffects ();
		skin.ApplyEffects ();
	}

	public void SaveData () {
		PlayerPrefs.SetInt (EQUIPPED_SKIN, (int)equippedSkinID);
	}

	public void LoadData () {
		equippedSkinID = (SkinsManager.SKINS_ID)PlayerPrefs.GetInt (EQUIPPED_SKIN, (int)SkinsManager.SKINS_ID.DEFAULT_ID);
		skinsManager.UpdateSkinsInfo ();
		UpdateShipSkin ();
	}

	void OnDestroy () {
		skinsManager.OnDestroy ();
		DataManager.DataObjects.Remove (skinsManager);
		DataManager.DataObjects.Remove (this);
	}
}
