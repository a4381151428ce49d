/*
 * Runs the tavern screen where the player picks a boss poster and enters the arena. Start
 * registers with DataManager, loads the poster atlas into the shared name-keyed posterDictionary,
 * wires the buttons and, when logged in, requests PlayFab title data. On success the result is
 * stored, OnPlayfabDataReceived is raised so posters can read their unlock levels, and the content
 * is parked off-screen; each poster then raises OnPosterDataSet, and after NUMBER_BOSSES calls the
 * content moves back and the loading overlay hides. Selecting a poster enlarges a copy and shows
 * controls chosen by bossesStatus. Paying gems reads the balance, subtracts the cost on the server
 * and then takes the same Fight path as the free button.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.Events;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;

public class S_TavernController : MonoBehaviour, IData 
{
	/// <summary>
	/// Sizes bossesStatus and is the number of OnPosterDataSet callbacks PosterInitialized waits
	/// for before hiding the loading overlay.
	/// </summary>
	public static int NUMBER_BOSSES = 3;

	/// <summary>
	/// Set by the clicked poster before ShowBossPoster; it indexes bossesStatus and is written to
	/// ObscuredPrefs as the arena's boss id in Fight.
	/// </summary>
	private int bossID;
	
	/// <summary>
	/// Read once when the object is created; shown on the gems button and used both for the balance
	/// check and as the subtracted amount.
	/// </summary>
	private int gemsCost = Global.GlobalVariables.replayCost;
	
	private GameObject viewContent;
	
	private Button fightButton;
	private Button gemsButton;
	private Button backButton;
	private Button quitButton;

	private Text warningText;
	
	private S_WantedPoster bigWantedPoster;
	private GameObject bossSelectedScreen;
	private Vector3 smallPosterPosition;

	/// <summary>
	/// Static per-boss state, so it outlives this object; filled by LoadData, written by SaveData
	/// and read by posters and both poster-screen transitions, which only react to the values 0, 1
	/// and 2.
	/// </summary>
	public static int[] bossesStatus = new int[NUMBER_BOSSES];

	// Playfab Data results
	private GetTitleDataResult serverResults;
	/// <summary>
	/// Posters read this in SetupLevel to choose between server unlock levels and built-in
	/// defaults.
	/// </summary>
	private bool serverDataRetrieved = false;
	
	/// <summary>
	/// Compared for equality with NUMBER_BOSSES in PosterInitialized; it is never reset here.
	/// </summary>
	private int postersInitialized = 0;

	/** Sprites extracted from the atlas */
	private static Sprite [] posterSprites;
    /** Dictionary used to make faster queries */
    public static Dictionary<string, Sprite> posterDictionary;
	
	public delegate void PlayfabDataReceived();
	/// <summary>
	/// Raised once title data has been stored; the big poster subscribes in SetupPoster(int) and
	/// unsubscribes in SetupLevel.
	/// </summary>
	public static event PlayfabDataReceived OnPlayfabDataReceived;

	#region Getters / Setters

	public int BossID
	{
		get { return bossID; }
		set { bossID = value; }
	}
	
	public bool ServerDataRetrieved
	{
		get{ return serverDataRetrieved; }
		set {serverDataRetrieved = value; }
	}

	public GetTitleDataResult ServerResults
	{
		get{ return serverResults; }
		set { serverResults = value; }
	}
	
	public static int[] BossesStatus
	{
		get { return bossesStatus; }
		set { bossesStatus = value; }
	}
	#endregion
	
	void Start () 
	{
		// Set up the SaveObject event
		DataManager.DataObjects.Add (this);

		// Show the loading screen as we wait for the Playfab info
		BuyConfirmation.ShowLoading (true);

		// Dictionary.Add throws on a duplicate key, so every sprite name in this atlas must be
		// unique; posters look sprites up as "poster_" plus their id.
		posterSprites = Resources.LoadAll<Sprite>("Atlas/Shichibukai/Tavern/Wanted/tavern");
		posterDictionary = new Dictionary<string, Sprite>();

		for(int i = 0; i < posterSprites.Length; i++)
		{
			posterDictionary.Add (posterSprites[i].name, posterSprites[i]);
		}
		
		// Each poster that finishes SetupInteractability raises this, driving the count in
		// PosterInitialized.
		S_WantedPoster.OnPosterDataSet += PosterInitialized;

		// Set up the scene's name
		gameObject.name = "Tavern";
		
		// Collect the neede Components
		viewContent =  gameObject.transform.FindChild ("Scroll View/Viewport/Content").gameObject;
		// Stays hidden until OnDataSucceed activates it; on the logged-out or failed path it
		// remains inactive.
		viewContent.SetActive (false);
		
		bossSelectedScreen = (gameObject.transform.FindChild ("BossSelectedScreen")).gameObject;
		fightButton = gameObject.transform.FindChild ("BossSelectedScreen/ButtonFight").GetComponent <Button> ();
		gemsButton = gameObject.transform.FindChild ("BossSelectedScreen/ButtonFightWithGems").GetComponent <Button> ();
		backButton = gameObject.transform.FindChild ("BossSelectedScreen/ButtonBack").GetComponent <Button> (); 
		quitButton = gameObject.transform.FindChild ("ButtonBack").GetComponent<Button> ();
		bigWantedPoster = gameObject.transform.FindChild ("BossSelectedScreen/WantedPoster_Big").GetComponent <S_WantedPoster> ();
		warningText = gameObject.transform.FindChild ("BossSelectedScreen/WarningText").GetComponent <Text> ();


		// Aply the right value to the text inside the button 
		gemsButton.transform.FindChild ("Text").GetComponent <Text> ().text = gemsCost.ToString (); 

		// Set up the Button´s Onclick events
		fightButton.onClick.AddListener(() => Fight());
		gemsButton.onClick.AddListener(() => OnClickFightWithGems());
		backButton.onClick.AddListener(() => StartCoroutine (BackToSelectionScreen()));
		// Destroying the tavern runs OnDestroy, which empties the shared sprite dictionary, and
		// the unload then frees assets nothing references any more.
		quitButton.onClick.AddListener(() => {
											Destroy(gameObject);
											Resources.UnloadUnusedAssets();
											});

		// Hide the screen used to verify if the user wants to fight with the boss
		bossSelectedScreen.SetActive (false);

		// Load previous data
		LoadData ();

		// If the player is logged in, retrieve the Playfab info. If not, hide the loading screen
		if (PlayFabClientAPI.IsClientLoggedIn ())
		{
			// Title data drives the poster unlock levels, so it is only requested with a session.
			GetServerData ();
		}
		
		else
		{
			BuyConfirmation.ShowLoading (false);
		}
	}

	// Get the data stored in the server
	private void GetServerData ()
	{
		// Keys set to null asks for every title data key; results arrive through OnDataSucceed or
		// OnDataFailed.
		PlayFabClientAPI.GetTitleData(
			new GetTitleDataRequest()
			{ Keys = null },
			result => OnDataSucceed(result),
			error => OnDataFailed(error)
			);
	}
	
	// IF the data has successfully been retrieved,
	private void OnDataSucceed(GetTitleDataResult result)
	{
		// Store the results, update the serverDataRetrieved flag, and broadcast the event to the wanted posters
		serverResults = result;
		// Set before the event is raised because SetupLevel reads ServerDataRetrieved to decide
		// whether to parse server values.
		serverDataRetrieved = true;

		// The null check skips the call when no poster is subscribed.
		if (OnPlayfabDataReceived != null)
			OnPlayfabDataReceived ();

		// Activate the screen that fills the scene with the wanted posters
		viewContent.SetActive (true);

		// Set the view content off the screen to animate it into the screen later on
		viewContent.transform.localPosition = new Vector3(3000, viewContent.transform.localPosition.y, viewContent.transform.localPosition.z);
	}
	
	// If the data couldn´t be retrieved, hide the loading screen
	private void OnDataFailed(PlayFabError error)
	{
		// Only the overlay is hidden; viewContent stays inactive, since only OnDataSucceed enables
		// it.
		BuyConfirmation.ShowLoading (false);
	}

	// Al the wanted posters call this function if they have manage to load their sprites. This also initializes the wanted posters
	private void PosterInitialized()
	{
		postersInitialized++;
		
		// Example: with NUMBER_BOSSES at 3, the third poster callback moves the content from x
		// 3000 back to x 0 and hides the overlay.
		if (postersInitialized == NUMBER_BOSSES)
		{
			viewContent.transform.localPosition = new Vector3(0, viewContent.transform.localPosition.y, viewContent.transform.localPosition.z);
			BuyConfirmation.ShowLoading (false);

		}
	}
	

	// Shows the poster of the boss selected, after deactivating the poster selection screen
	public void ShowBossPoster (Vector3 _posterPosition)
	{
		// The big poster is reconfigured for the chosen BossID on every selection, then grows from
		// the clicked poster's world position at scale 0.33 to local (0, 160, 0).
		bossSelectedScreen.SetActive (true);
		
		bigWantedPoster.SetupPoster (BossID);
		bigWantedPoster.MakePosterBig (_posterPosition, new Vector3(0, 160, 0));
		
		// The sibling Background image fades to 0.75 alpha over 0.5s; BackToSelectionScreen fades
		// it back to 0.
		bigWantedPoster.transform.parent.FindChild ("Background").GetComponent <Image> ().DOFade (0.75f, 0.5f);
		
		// Store the location of the small poster, to make it small again before coming back to tavern screen
		smallPosterPosition = _posterPosition;

		// Status 0 and 2 slide the free fight button to y -480; status 1 instead slides the
		// warning text to x 0 and the gems button to y -480; any other value moves nothing.
		if (bossesStatus[BossID] == 0)
		{
			fightButton.transform.DOLocalMoveY (-480, 0.2f).SetEase (Ease.InOutCubic);
		}
		
		else if (bossesStatus[BossID] == 1)
		{
			warningText.transform.DOLocalMoveX (0, 0.2f).SetEase (Ease.InOutCubic);
			gemsButton.transform.DOLocalMoveY (-480, 0.2f).SetEase (Ease.InOutCubic);
		}
		
		else if (bossesStatus[BossID] == 2)
		{
			fightButton.transform.DOLocalMoveY (-480, 0.2f).SetEase (Ease.InOutCubic);
		}

	}
	
	// Makes the wanted poster small again and activates the poster selection screen, when pressing the back button on the bossSelectedScreen
	private IEnumerator BackToSelectionScreen ()
	{
		bigWantedPoster.MakePosterSmall (bigWantedPoster.transform.localPosition, smallPosterPosition);
		bigWantedPoster.transform.parent.FindChild ("Background").GetComponent <Image> ().DOFade (0, 0.5f);


		// Status 0, 1 and 2 send the buttons back to the back button's y and the warning text to x
		// -1000, undoing ShowBossPoster.
		if (bossesStatus[BossID] == 0)
		{
			fightButton.transform.DOLocalMoveY (backButton.transform.localPosition.y, 0.2f).SetEase (Ease.InOutCubic);
		}
		
		else if (bossesStatus[BossID] == 1)
		{
			warningText.transform.DOLocalMoveX (-1000f, 0.2f).SetEase (Ease.InOutCubic);
			gemsButton.transform.DOLocalMoveY (backButton.transform.localPosition.y, 0.2f).SetEase (Ease.InOutCubic);
		}
		
		else if (bossesStatus[BossID] == 2)
		{
			fightButton.transform.DOLocalMoveY (backButton.transform.localPosition.y, 0.2f).SetEase (Ease.InOutCubic);
		}
		// Waits as long as the 0.5s shrink and fade, so the screen is only deactivated after they
		// finish.
		yield return new WaitForSeconds (0.5f);
		
		bossSelectedScreen.SetActive (false);

	}

	// Go to battle for free, but only one time
	private void Fight() 
	{
		// Reached both from the free button and after a successful gem payment, so both paths
		// share this analytics event.
		GameAnalyticsSDK.GameAnalytics.NewDesignEvent ("Events:Shichibukai:FightFree");

		BuyConfirmation.ShowLoading (true);
		// Make sure the user doesn´t enter the button more than once
		fightButton.interactable = false;

		// Only store the required infomation for the arena scenes
		ObscuredPrefs.SetDouble(Global.GlobalConstants.S_DPT, GameController.dpt);
		// The arena reads these three values; the dpt, world level and selected boss are stored
		// under their constant keys.
		ObscuredPrefs.SetInt (Global.GlobalConstants.S_LEVEL, LevelController.worldLevel);
		ObscuredPrefs.SetInt(Global.GlobalConstants.S_BOSS_ID, BossID);
		
        // Prefs are saved before scene 1 is loaded in Single mode, which unloads this tavern
        // scene.
        DataManager.SaveLocalPrefs();
        
		// Load the scene that contaisn the arena
		SceneManager.LoadSceneAsync(1, LoadSceneMode.Single);
	}
	
	// Go to battle paying a certain amount of Gems
	private void OnClickFightWithGems () 
	{
		// Make sure the user doesn´t enter the button more than once
		gemsButton.interactable = false;

		// If the player is connected and logged in, check the player's gems
		if(InternetChecker.IsConnected(true) && PlayFabClientAPI.IsClientLoggedIn())
		{
			BuyConfirmation.ShowLoading (true);
			// Asks only for virtual currency; SubtractVC checks the balance or GetInfoFailed
			// restores the button.
			PlayFabClientAPI.GetUserCombinedInfo(
				new GetUserCombinedInfoRequest()
				{
					GetVirtualCurrency = true
				},
				result => SubtractVC(result),
				error => GetInfoFailed(error)
				);
		}
		
		// If not, play a shake animation on the button and don´t do anything else
		else
		{
			// Offline or logged out, the button is re-enabled and shaken for 0.6s so the tap has
			// visible feedback.
			gemsButton.interactable = true;
			gemsButton.transform.DOShakeScale(0.6f, 0.5f, 10, 90, true);
		}
	}

	/// <summary>
	/// Same recovery as the offline case: the button becomes usable again and shakes, and the
	/// overlay shown for the request is hidden.
	/// </summary>
	private void GetInfoFailed(PlayFabError error)
	{
		gemsButton.interactable = true;
		BuyConfirmation.ShowLoading (false);
		gemsButton.transform.DOShakeScale(0.6f, 0.5f, 10, 90, true);

	}

	// See if the user has the required gem amount and subtracts the vc the user has enough vc
	private void SubtractVC(GetUserCombinedInfoResult result)
	{


		// Example with illustrative numbers: a balance of 50 against a cost of 30 requests the
		// subtraction, while a balance of 20 only shakes the button.
		if (result.VirtualCurrency[StoreController.VC] >= gemsCost)
		{
			// The overlay and the disabled button stay while the subtraction is in flight;
			// OnSubstractionFailed restores both, Fight leaves the tavern on success.
			PlayFabClientAPI.SubtractUserVirtualCurrency(
				new SubtractUserVirtualCurrencyRequest()
				{
					Amount = gemsCost,
					VirtualCurrency = StoreController.VC
				},
				result2 => OnSubstractedVirtualCurrency(result2),
				error => OnSubstractionFailed(error)
				);
		}
		
		else
		{
			gemsButton.interactable = true;
			BuyConfirmation.ShowLoading (false);
			gemsButton.transform.DOShakeScale(0.6f, 0.5f, 10, 90, true);
		}
	}

	// If the vc couldn´t be subtracted, let the user try again
	private void OnSubstractionFailed(PlayFabError error)
	{
		gemsButton.interactable = true;
		BuyConfirmation.ShowLoading (false);
	}

	/// <summary>
	/// Runs only after the server confirms the deduction, so the arena is entered only once the
	/// gems are taken.
	/// </summary>
	private void OnSubstractedVirtualCurrency(ModifyUserVirtualCurrencyResult result)
	{
		GameAnalyticsSDK.GameAnalytics.NewDesignEvent ("Events:Shichibukai:FightWithGems");
		
		BackEndManager.SendEventVirtualCurrencyModified ();
		
		Fight ();
	}
	
	/// <summary>
	/// Copies GlobalVariables.BossesStatus only for indexes whose S_BOSS key exists in PlayerPrefs;
	/// other entries keep their current value, which starts at 0.
	/// </summary>
	public void LoadData()
	{
		for(int i = 0; i < NUMBER_BOSSES; i++)
		{
			if (PlayerPrefs.HasKey(Global.GlobalConstants.S_BOSS + i.ToString()))
			{
				bossesStatus[i] = Global.GlobalVariables.BossesStatus [i];
			}
		}
	}

	/// <summary>
	/// Writes each status under the same S_BOSS plus index keys that LoadData tests.
	/// </summary>
	public void SaveData()
	{
		for(int i = 0; i < NUMBER_BOSSES; i++)
		{
		  PlayerPrefs.SetInt(Global.GlobalConstants.S_BOSS + i.ToString(), bossesStatus[i]);
		}
	}

	/// <summary>
	/// The dictionary and sprite array are static, so clearing them here releases the atlas sprites
	/// for Resources.UnloadUnusedAssets; the static poster event lets go of this tavern.
	/// </summary>
	public void OnDestroy () 
	{
		posterDictionary.Clear ();
		posterSprites = null;
		S_WantedPoster.OnPosterDataSet -= PosterInitialized;
	}
}
