/*
 * Shows one boss poster with its sprite, localized texts, reward and unlock level. Posters whose
 * id is not -1 set themselves up in Start as selectable list posters and pass their id and
 * position to the controller when clicked. The controller's big poster is reconfigured through
 * SetupPoster(int) on each selection and, when logged in, waits for OnPlayfabDataReceived before
 * reading its level. SetupLevel takes the unlock level from title data or built-in defaults; list
 * posters then run SetupInteractability, which unlocks the button by world level and status and
 * raises OnPosterDataSet for the controller's count.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using PlayFab;
using PlayFab.ClientModels;


public class S_WantedPoster : MonoBehaviour 
{
	public delegate void PosterDataSet ();
	/// <summary>
	/// Raised once per list poster at the end of SetupInteractability, locked or not.
	/// </summary>
	public static event PosterDataSet OnPosterDataSet;

	/// <summary>
	/// An id of -1 skips setup in Start, leaving the poster to be configured through
	/// SetupPoster(int).
	/// </summary>
	public int id;
	
	private Image posterImage;
	private Text textDeadOrAlive;
	private Text textName;
	private Text textSurname;
	private Text textReward;
	private Text textLevel;
	private GameObject cross;
	
	public Button selectBossButton;
	
	private S_TavernController tavernController;
	
	private int unlockableLevel;

	/// <summary>
	/// True for list posters and false for the big copy; SetupLevel uses it to decide whether to
	/// evaluate unlocking.
	/// </summary>
	private bool isSmallPoster;

	// Use this for initialization
	void Start () 
	{
		// Found by the name the controller gives its own object in its Start.
		tavernController = GameObject.Find ("Tavern").GetComponent <S_TavernController> ();
	
		if (id != -1)
		{
			SetupPoster ();
		}
	}
	
	private void SetupPoster()
	{
		isSmallPoster = true;

		selectBossButton = gameObject.transform.FindChild ("SelectBossButton").GetComponent <Button> ();
		selectBossButton.onClick.AddListener(() => SelectBoss());
		
		// Expects child 0 to hold the image and child 1 to hold five texts in the order
		// dead-or-alive, name, surname, reward, level.
		posterImage = gameObject.transform.GetChild(0).GetComponent <Image> ();
		// The Dictionary indexer throws if no atlas sprite is named "poster_" plus this id.
		posterImage.sprite = S_TavernController.posterDictionary["poster_" + id];
		
		textDeadOrAlive = gameObject.transform.GetChild(1).GetChild(0).GetComponent <Text> ();
		textName = gameObject.transform.GetChild(1).GetChild(1).GetComponent <Text> ();
		textSurname = gameObject.transform.GetChild(1).GetChild(2).GetComponent <Text> ();
		textReward = gameObject.transform.GetChild(1).GetChild(3).GetComponent <Text> ();
		textLevel = gameObject.transform.GetChild(1).GetChild(4).GetComponent <Text> ();
		
		cross = gameObject.transform.FindChild ("Cross").gameObject;

		textDeadOrAlive.text = LM.GetText(Global.GlobalConstants.T_TAVERN, 0);
		textName.text = LM.GetText(Global.GlobalConstants.T_SHICHIBUKAI_NAMES, id);
		textSurname.text = LM.GetText(Global.GlobalConstants.T_SHICHIBUKAI_SURNAMES, id);
		textReward.text = Global.GlobalVariables.bossEventPointsReward.ToString ();
		
		// Called directly, so a list poster uses whatever ServerDataRetrieved holds at this
		// moment.
		SetupLevel ();
	}
	
	public void SetupPoster(int _id)
	{
		isSmallPoster = false;
		
		tavernController = GameObject.Find ("Tavern").GetComponent <S_TavernController> ();
		
		id = _id;
		
		selectBossButton = gameObject.transform.FindChild ("SelectBossButton").GetComponent <Button> ();
		// The enlarged copy is display only, so its button stays disabled.
		selectBossButton.interactable = false;
		
		posterImage = gameObject.transform.GetChild(0).GetComponent <Image> ();
		posterImage.sprite = S_TavernController.posterDictionary["poster_"+id];
		
		textDeadOrAlive = gameObject.transform.GetChild(1).GetChild(0).GetComponent <Text> ();
		textName = gameObject.transform.GetChild(1).GetChild(1).GetComponent <Text> ();
		textSurname = gameObject.transform.GetChild(1).GetChild(2).GetComponent <Text> ();
		textReward = gameObject.transform.GetChild(1).GetChild(3).GetComponent <Text> ();
		textLevel = gameObject.transform.GetChild(1).GetChild(4).GetComponent <Text> ();
		textDeadOrAlive.text = LM.GetText(Global.GlobalConstants.T_TAVERN, 0);
		textName.text = LM.GetText(Global.GlobalConstants.T_SHICHIBUKAI_NAMES, id);
		textSurname.text = LM.GetText(Global.GlobalConstants.T_SHICHIBUKAI_SURNAMES, id);
		textReward.text = Global.GlobalVariables.bossEventPointsReward.ToString ();
		
		cross = gameObject.transform.FindChild ("Cross").gameObject;
		// The cross is always hidden on the enlarged copy.
		cross.SetActive (false);
		
		
		if (PlayFabClientAPI.IsClientLoggedIn ())
		{
			// Removing before adding keeps one subscription even though this runs on every boss
			// selection.
			S_TavernController.OnPlayfabDataReceived -= SetupLevel;
			S_TavernController.OnPlayfabDataReceived += SetupLevel;
		}
		else
			SetupLevel ();
	}
	
	private void SelectBoss()
	{
		tavernController.BossID = id;
		tavernController.ShowBossPoster (gameObject.transform.position);
	}
	
	private void SetupLevel()
	{
		// Unsubscribing first stops later broadcasts from reconfiguring the poster; removing a
		// handler that was never added is harmless.
		S_TavernController.OnPlayfabDataReceived -= SetupLevel;

		// If Playfab info has been gathered,
		if(tavernController.ServerDataRetrieved)
		{
			// Example: id 1 reads the key "shichibukai1"; int.Parse throws on a non-integer value
			// and the indexer throws if the key is absent.
			unlockableLevel = int.Parse (tavernController.ServerResults.Data["shichibukai" + id.ToString ()]);
		}
		

		
		// If not, assign default values
		else
		{
			// Ids other than 0, 1 and 2 keep whatever unlockableLevel already held.
			if (id == 0)
				unlockableLevel = 25;
			
			else if (id == 1)
				unlockableLevel = 125;
			
			else if (id == 2)
				unlockableLevel = 225;
		}

		// Put the Needed level for defeat inside a text
		textLevel.text = LM.GetText(Global.GlobalConstants.T_TAVERN, 4) + " " + unlockableLevel.ToString ();
		
		if (isSmallPoster)
			SetupInteractability ();
		
		else
		{
			selectBossButton.interactable = false;
		}
	}
	
	public void SetupInteractability()
	{
		selectBossButton.interactable = false;
		// The button image is fully opaque while locked and becomes transparent when unlocked.
		Color buttonColor = selectBossButton.GetComponent <Image> ().color;
		buttonColor.a = 1f;
		selectBossButton.GetComponent <Image> ().color = buttonColor;
		
		// Hide the cross unless the boss status is 2
		if (S_TavernController.BossesStatus [id] != 2) 
		{
			// With status 2 the cross keeps its scene state.
			cross.SetActive(false);
		}
		
		// Variable to determine if to unlock or not the button
		bool unlockBoss = false;
		
		// Evaluate the requirements to unlock the boss
		if(LevelController.worldLevel >= unlockableLevel && S_TavernController.BossesStatus [id] != 2)
		{
			// Example: world level 130 against unlock level 125 unlocks when status is 0 or 1;
			// status 2 never unlocks.
			unlockBoss = true;
		}

		// If it has to be unlocked, do so
		if (unlockBoss) 
		{
			selectBossButton.interactable = true;
			
			buttonColor.a = 0f;
			selectBossButton.GetComponent <Image> ().color = buttonColor;
		}

		if (S_WantedPoster.OnPosterDataSet != null)
			S_WantedPoster.OnPosterDataSet ();
	}

	public void MakePosterBig (Vector3 _origin, Vector3 _end)
	{
		// Starts at the small poster's world position and scale 0.33, then scales to 1 and moves
		// to the local end point over 0.5s.
		selectBossButton.interactable = false;
		gameObject.transform.localScale = new Vector3 (0.33f, 0.33f, 1f);
		gameObject.transform.position = _origin;
		
		gameObject.transform.DOScale (1f, 0.5f).SetEase (Ease.Linear);
		gameObject.transform.DOLocalMove(_end, 0.5f);
	}

	public void MakePosterSmall (Vector3 _origin, Vector3 _end)
	{
		gameObject.transform.DOScale (0.33f, 0.5f).SetEase (Ease.Linear);
		// Moves in world space to the stored small-poster position, the same space the start point
		// was taken in.
		gameObject.transform.DOMove(_end, 0.5f);
	}
    
	void OnDestroy ()
	{
		// Make sure to stop listening to the event
		S_TavernController.OnPlayfabDataReceived -= SetupLevel;
	}
}
