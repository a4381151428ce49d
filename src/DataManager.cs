/*
 * Keeps game state in the registered IData objects and local prefs, and syncs a fixed set of
 * PlayerPrefs and ObscuredPrefs keys with PlayFab user data. StartService subscribes to the
 * CloudSync upload and download events, orders the data objects and loads them. An upload saves
 * every object locally first, then copies each known key into one UpdateUserDataRequest. A
 * download wipes both pref stores, writes back the cloud values, then re-sorts and reloads every
 * data object. Static events report when loading is done and whether an upload or download worked,
 * and pause or manual exit saves local state once data has loaded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;
using CodeStage.AntiCheat.ObscuredTypes;

public class DataManager : MonoBehaviour 
{
    /// <summary>
    /// Shared registry that SortData reorders in place; LoadData and SaveLocalPrefs then walk it in
    /// list order.
    /// </summary>
    public static List<IData> DataObjects = new List<IData>();
	/// <summary>
	/// Objects reset by ResetObjects, in the order SortResetObjects gives.
	/// </summary>
	public static List<IReseteable> ReseteableObjects = new List<IReseteable>();
	
	/// <summary>
	/// Static events, so handlers stay subscribed across instances; each is fired only after a null
	/// check.
	/// </summary>
	public static event OnAllDataLoad OnAllDataLoaded;
	public static event OnDataUploadSuccededEvent OnDataUploadSucceded;
	public static event OnDataUploadFailedEvent OnDataUploadFailed;
	public static event OnDataDownloadSuccededEvent OnDataDownloadSucceded;
	public static event OnDataDownloadFailedEvent OnDataDownloadFailed;

	/// <summary>
	/// When ticked in the inspector, Start wipes both pref stores, which loses all local progress.
	/// </summary>
	[Header("Be careful!")]
	public bool deleteAllPlayerPrefs = false;
	private static bool isComingFromPause = false;
	private bool hasServiceStarted = false;

	/// <summary>
	/// Set by the first LoadData; pause and manual exit save nothing until it is true.
	/// </summary>
	public static bool hasLoaded = false;

	/// <summary>
	/// Cleared elsewhere to skip the gold reward on one resume; OnApplicationPause sets it back to
	/// true.
	/// </summary>
	public static bool shouldShowGoldScreen = true;
	
	void Start()
	{
		if(deleteAllPlayerPrefs)
		{
			ObscuredPrefs.DeleteAll();	// Deletes all AntiCheat PlayerPrefs
			PlayerPrefs.DeleteAll();	// Deletes all normal PlayerPrefs
		}
	}
		
	public void StartService()
	{
		// Each call adds another handler, so calling StartService twice makes every cloud event
		// run twice.
		CloudSync.OnUploadToCloudEvent += UpdateCloudPrefs;
		CloudSync.OnDownloadFromCloudEvent += LoadCloudPrefs;

		// Sorting before loading puts GameController and InventoryManager first and
		// LevelController and MissionManager last.
		SortData();
		LoadData();
		hasServiceStarted = true;
	}

	private void UpdateCloudPrefs()
	{
		// Saving first makes each data object write its current state to prefs before those prefs
		// are copied into the request.
		SaveLocalPrefs();
		var updateUserDataRequest = new UpdateUserDataRequest() 
		{
			Data = new Dictionary<string, string>()
		};

		#region Adding Playerprefs
		int numStringKeys = Global.GlobalConstants.STRING_KEYS.Length;
		int numIntKeys = Global.GlobalConstants.INT_KEYS.Length;
		int numLongKeys = Global.GlobalConstants.LONG_KEYS.Length;

		for(int i = 0; i < numStringKeys; i++)
		{
			// Plain PlayerPrefs win when a key is in both stores, and keys in neither are left
			// out. Key names must be distinct across all lists, since Dictionary.Add throws on a
			// repeat.
			if(PlayerPrefs.HasKey(Global.GlobalConstants.STRING_KEYS[i]))
				updateUserDataRequest.Data.Add(Global.GlobalConstants.STRING_KEYS[i], PlayerPrefs.GetString(Global.GlobalConstants.STRING_KEYS[i]));
			else if(ObscuredPrefs.HasKey(Global.GlobalConstants.STRING_KEYS[i]))
				updateUserDataRequest.Data.Add(Global.GlobalConstants.STRING_KEYS[i], ObscuredPrefs.GetString(Global.GlobalConstants.STRING_KEYS[i]));
		}

		for(int i = 0; i < numIntKeys; i++)
		{
			if(PlayerPrefs.HasKey(Global.GlobalConstants.INT_KEYS[i]))
				updateUserDataRequest.Data.Add(Global.GlobalConstants.INT_KEYS[i], PlayerPrefs.GetInt(Global.GlobalConstants.INT_KEYS[i]).ToString());
			else if(ObscuredPrefs.HasKey(Global.GlobalConstants.INT_KEYS[i]))
				updateUserDataRequest.Data.Add(Global.GlobalConstants.INT_KEYS[i], ObscuredPrefs.GetInt(Global.GlobalConstants.INT_KEYS[i]).ToString());
		}

		for(int i = 0; i < numLongKeys; i++)
		{
			// Long keys are read only from ObscuredPrefs.
			if(ObscuredPrefs.HasKey(Global.GlobalConstants.LONG_KEYS[i]))
				updateUserDataRequest.Data.Add(Global.GlobalConstants.LONG_KEYS[i], ObscuredPrefs.GetLong(Global.GlobalConstants.LONG_KEYS[i]).ToString());
		}
		
		for(int i = 0; i < CrewManager.MAX_CREW_MEMBERS; i++)
		{
			// Each index is appended to the prefix, so crew slot 3 uses the prefix followed by
			// "3".
			string key = Global.GlobalConstants.CREW + i;
			if(PlayerPrefs.HasKey(key))
				updateUserDataRequest.Data.Add(key, PlayerPrefs.GetInt(key).ToString());
			else if(ObscuredPrefs.HasKey(key))
				updateUserDataRequest.Data.Add(key, ObscuredPrefs.GetInt(key).ToString());
		}
		
		for (int i = 0; i < ArtifactsManager.NUM_TOTAL_ARTIFACTS; i++) 
		{
			string key = Global.GlobalConstants.ART_ID + i;
			if(PlayerPrefs.HasKey(key))
				updateUserDataRequest.Data.Add(key, PlayerPrefs.GetString(key));
			else if(ObscuredPrefs.HasKey(key))
				updateUserDataRequest.Data.Add(key, ObscuredPrefs.GetString(key));
		}
		
		// The treasure count comes from the current inventory, not from the count stored in prefs.
		for (int i = 0, j = InventoryManager.allTreasures.Count; i < j; i++) 
		{
			string key = Global.GlobalConstants.TRS_ID + i;
			if(PlayerPrefs.HasKey(key))
				updateUserDataRequest.Data.Add(key, PlayerPrefs.GetString(key));
			else if(ObscuredPrefs.HasKey(key))
				updateUserDataRequest.Data.Add(key, ObscuredPrefs.GetString(key));
		}

		for (int i = 0, j = Global.GlobalVariables.GetTutorialStatusLength(); i < j; i++) 
		{
			string key = Global.GlobalConstants.TUTORIAL_STATUS_ + i;
			if(PlayerPrefs.HasKey(key))
				updateUserDataRequest.Data.Add(key, PlayerPrefs.GetInt(key).ToString());
			else if(ObscuredPrefs.HasKey(key))
				updateUserDataRequest.Data.Add(key, ObscuredPrefs.GetInt(key).ToString());
		}
		#endregion

		// The call is asynchronous; the success and error callbacks below raise the matching
		// event.
		PlayFabClientAPI.UpdateUserData(updateUserDataRequest, OnUserUpdateData, OnUpdateCloudPrefsError);
	}

	void OnUpdateCloudPrefsError(PlayFabError error) 
	{
		Debug.Log("[DataManager] Error: " + error.ErrorMessage);
		if(OnDataUploadFailed != null)
			OnDataUploadFailed();
	}

	void OnUserUpdateData(UpdateUserDataResult result) 
	{
		Debug.Log("[DataManager] User data was successfully updated");
		if(OnDataUploadSucceded != null)
			OnDataUploadSucceded();
	}

	private void LoadCloudPrefs()
	{
		// With no user ID, no request is made and the download fails at once.
		if(!string.IsNullOrEmpty(Global.GlobalVariables.UserID))
		{
			Debug.Log("[DataManager] Requesting user data to load... PlayfabID: " + Global.GlobalVariables.UserID);
			PlayFabClientAPI.GetUserData(new GetUserDataRequest() { PlayFabId = Global.GlobalVariables.UserID }, OnLoadedCloudPrefs, OnLoadCloudPrefsError);
		}
		else
		{
			if(OnDataDownloadFailed != null)
				OnDataDownloadFailed();
		}
	}

	void OnLoadCloudPrefsError(PlayFabError error) 
	{
		Debug.Log("[DataManager] Error: " + error.ErrorMessage);
		if(OnDataDownloadFailed != null)
			OnDataDownloadFailed();
	}
	
	void OnLoadedCloudPrefs(GetUserDataResult result)
	{
		Debug.Log("[DataManager] Loading Cloud Data. Num Data: " + result.Data.Count);

		// An empty cloud result fails the download, so local prefs are only wiped when there is
		// data to put back.
		if(result.Data.Count > 0)
		{
			#region Loading Playerprefs

			#region Basic
			// Both stores are cleared so that local keys missing from the cloud are not kept.
			// Strings and ints come back into plain PlayerPrefs and longs into ObscuredPrefs.
			PlayerPrefs.DeleteAll();
			ObscuredPrefs.DeleteAll();

			int numStringKeys = Global.GlobalConstants.STRING_KEYS.Length;
			int numIntKeys = Global.GlobalConstants.INT_KEYS.Length;
			int numLongKeys = Global.GlobalConstants.LONG_KEYS.Length;
			int numBoolKeys = Global.GlobalConstants.BOOL_KEYS.Length;
			
			for(int i = 0; i < numStringKeys; i++)
			{
				string temp = Global.GlobalConstants.STRING_KEYS[i];
				if(result.Data.ContainsKey (temp))
				{
					Debug.Log ("[CloudPrefs] String Key: " + temp + " | " + result.Data[temp].Value);
					PlayerPrefs.SetString(temp, result.Data[temp].Value);
				}
			}
			
			for(int i = 0; i < numIntKeys; i++)
			{
				string temp = Global.GlobalConstants.INT_KEYS[i];
				if(result.Data.ContainsKey (temp))
				{
					Debug.Log ("[CloudPrefs] Int Key: " + temp + " | " + result.Data[temp].Value);
					int tempInt = 0;
					// A value that will not parse is logged and skipped, so that key stays absent
					// after the wipe.
					if(Int32.TryParse(result.Data[temp].Value, out tempInt))
						PlayerPrefs.SetInt(temp, tempInt);
					else
						Debug.Log("[CloudPrefs] Couldn't parse int: " + result.Data[temp].Value);
				}
			}
			
			for(int i = 0; i < numLongKeys; i++)
			{
				string temp = Global.GlobalConstants.LONG_KEYS[i];
				if(result.Data.ContainsKey (temp))
				{
					Debug.Log ("[CloudPrefs] Long Key: " + temp + " | " + result.Data[temp].Value);
					long tempLong = 0;
					if(long.TryParse(result.Data[temp].Value, out tempLong))
						ObscuredPrefs.SetLong(temp, tempLong);
					else
						Debug.Log("[CloudPrefs] Couldn't parse long: " + result.Data[temp].Value);
				}
			}
			#endregion

			for(int i = 0; i < CrewManager.MAX_CREW_MEMBERS; i++)
			{
				string temp = Global.GlobalConstants.CREW + i;
				if(result.Data.ContainsKey(temp))
				{
					Debug.Log ("[CloudPrefs] Crew Key: " + temp + " | " + result.Data[temp].Value);
					int tempInt = 0;
					if(Int32.TryParse(result.Data[temp].Value, out tempInt))
					{
						PlayerPrefs.SetInt(temp, tempInt);	
						// Crew member i is refreshed as soon as its pref is written, so
						// GameController.crewMembers needs an entry with a Tripulation component
						// at each index up to MAX_CREW_MEMBERS.
						GameController.crewMembers[i].GetComponent<Tripulation>().FakeLoad();
					}
					else
						Debug.Log("[CloudPrefs] Couldn't parse crew: " + result.Data[temp].Value);
				}
			}
			
			#region Loading Artifacts
			int numArtifacts = 0;
			// Artifacts are read as a run from index 0 and stop at the first gap. For example, if
			// keys 0, 1 and 3 exist, two are loaded, NUM_ARTIFACTS becomes 2 and key 3 is dropped.
			for(int i = 0; i < ArtifactsManager.NUM_TOTAL_ARTIFACTS; i++)
			{
				string tempKey = Global.GlobalConstants.ART_ID + i;
				if(result.Data.ContainsKey(tempKey))
				{
					Debug.Log ("[CloudPrefs] Artifact Key: " + tempKey + " | " + result.Data[tempKey].Value);
					PlayerPrefs.SetString(tempKey, result.Data[tempKey].Value);
					numArtifacts ++;
				}
				else
					break;
			}
			PlayerPrefs.SetInt(Global.GlobalConstants.NUM_ARTIFACTS, numArtifacts);
			#endregion
			
			#region Loading Treasures
			int numTreasures = 0;
			// Treasures follow the same rule as artifacts, with at most 500 indices, and the count
			// is written when the first missing index is found.
			for(int i = 0; i < 500; i++)
			{
				string tempKey = Global.GlobalConstants.TRS_ID + i;
				if(result.Data.ContainsKey(tempKey))
				{
					Debug.Log ("[CloudPrefs] Treasure Key: " + tempKey + " | " + result.Data[tempKey].Value);
					PlayerPrefs.SetString(tempKey, result.Data[tempKey].Value);
					numTreasures ++;
				}
				else
				{
					PlayerPrefs.SetInt(Global.GlobalConstants.NUM_TREASURES, numTreasures);
					break;
				}
			}
			#endregion
			
			#region Loading TutorialStatus
			// "1" marks a tutorial completed and "0" leaves it pending. Any other value, an empty
			// value or a missing key leaves it pending for indices 9 to 12 and completes it
			// otherwise. For example, index 4 with "2" becomes 1 and completed, and a missing
			// index 10 becomes 0.
			for(int i = 0, j = Global.GlobalVariables.GetTutorialStatusLength(); i < j; i++)
			{
				string tempKey = Global.GlobalConstants.TUTORIAL_STATUS_ + i;
				Debug.Log ("[CloudPrefs] Tutorial Key: " + tempKey);
				if(result.Data.ContainsKey(tempKey))
				{
					string value = result.Data[tempKey].Value;
					Debug.Log ("[CloudPrefs] Tutorial Value: " + value);

					if(!String.IsNullOrEmpty(value))
					{
						if(value == "1") // Play next tutorial
						{
							PlayerPrefs.SetInt(tempKey, 1);
							Global.GlobalVariables.SetTutorialAsCompleted(i, true);
						}
						else if(value == "0") // Play this next tutorial
							PlayerPrefs.SetInt(tempKey, 0);
						else
						{
							if(i == 9 || i == 10 || i == 11 || i == 12)
								PlayerPrefs.SetInt(tempKey, 0); // If it was the last opened tutorial, continue playing it
							else
							{
								PlayerPrefs.SetInt(tempKey, 1);
								Global.GlobalVariables.SetTutorialAsCompleted(i, true);
							}
						}
					}
					else
					{
						Debug.Log ("[CloudPrefs] Couldn't parse tutorial");
						if(i == 9 || i == 10 || i == 11 || i == 12)
							PlayerPrefs.SetInt(tempKey, 0); // If it was the last opened tutorial, continue playing it
						else
						{
							PlayerPrefs.SetInt(tempKey, 1);
							Global.GlobalVariables.SetTutorialAsCompleted(i, true);
						}
					}
				}
				else
				{
					Debug.Log ("[CloudPrefs] Tutorial key not found");
					if(i == 9 || i == 10 || i == 11 || i == 12)
						PlayerPrefs.SetInt(tempKey, 0); // If it was the last opened tutorial, continue playing it
					else
					{
						PlayerPrefs.SetInt(tempKey, 1);
						Global.GlobalVariables.SetTutorialAsCompleted(i, true);
					}
				}
			}
			
			Global.GlobalVariables.forceNoTutorialStatic = true;
			#endregion

			#endregion
			
			#region Load Data
			// Reloading lets every object read the restored prefs. LoadData fires OnAllDataLoaded
			// before the download-success event below.
			SortData();
			LoadData();
			#endregion

			if(OnDataDownloadSucceded != null)
				OnDataDownloadSucceded();
		}
		else
		{
			Debug.Log("[DataManager] There is no data to load");
			if(OnDataDownloadFailed != null)
				OnDataDownloadFailed();
		}
	}

	private void SortData()
	{
		// Objects are matched by Unity's ToString form, "name (Type)", so renaming a GameObject or
		// type changes the order. After a move to the front, the later checks in the same pass
		// test the element now at index i, which sat just before it. If both front-matches exist,
		// the one found later ends up first.
		int count = DataObjects.Count;
		for (int i = 0; i < count; i++) 
		{
			if(DataObjects[i].ToString() == "GameController (GameController)")
			{
				IData temp = DataObjects[i];
				DataObjects.Remove(temp);
				DataObjects.Insert(0, temp);
			}
			
			if(DataObjects[i].ToString() == "InventoryCanvas (InventoryManager)")
			{
				IData temp = DataObjects[i];
				DataObjects.Remove(temp);
				DataObjects.Insert(0, temp);
			}

			if(DataObjects[i].ToString() == "GameController (LevelController)")
			{
				IData temp = DataObjects[i];
				DataObjects.Remove(temp);
				DataObjects.Add(temp);
				// After a move to the end, stepping i and count back makes the element that slid
				// into slot i get checked next and keeps the moved item from being checked again.
				i--;
				count--;
			}
			else if(DataObjects[i].ToString() == "MissionsManager (MissionManager)")
			{
				IData temp = DataObjects[i];
				DataObjects.Remove(temp);
				DataObjects.Add(temp);
				i--;
				count--;
			}
		}
	}

	/// <summary>
	/// Does not sort; callers that need the GameController-first order call SortData first, as
	/// StartService and the download path do.
	/// </summary>
	public static void LoadData()
    {
        int count = DataObjects.Count;
        for (int i = 0; i < count; i++)
        {
			DataObjects[i].LoadData();
        }
		hasLoaded = true;
		if(OnAllDataLoaded != null)
			OnAllDataLoaded();
    }

    public static void SaveLocalPrefs()
    {
		// Records whether this session was online, meaning logged in to PlayFab and connected, as
		// 1 or 0 before the objects save.
		if(PlayFabClientAPI.IsClientLoggedIn() && InternetChecker.IsConnected(false))
			PlayerPrefs.SetInt(Global.GlobalConstants.LAST_SESSION_WAS_ONLINE, 1);
		else
		{
			if(!PlayFabClientAPI.IsClientLoggedIn())
				Debug.Log("[DataManager] Player is NOT logged in");
			
			PlayerPrefs.SetInt(Global.GlobalConstants.LAST_SESSION_WAS_ONLINE, 0);
		}

        int count = DataObjects.Count;
        for (int i = 0; i < count; i++)
        {
            DataObjects[i].SaveData();
        }
        
		// Flushes PlayerPrefs to disk once, after every object has written its values.
		PlayerPrefs.Save();
	}
    
	/// <summary>
	/// Same ToString matching as SortData: GameController goes to the front and Captain to the end.
	/// </summary>
	private static void SortResetObjects()
    {
        int count = ReseteableObjects.Count;
        for (int i = 0; i < count; i++)
        {
            if(ReseteableObjects[i].ToString() == "GameController (GameController)")
            {
                IReseteable temp = ReseteableObjects[i];
                ReseteableObjects.Remove(temp);
                ReseteableObjects.Insert(0, temp);
            }

			if(ReseteableObjects[i].ToString() == "Captain (Captain)")
            {
                IReseteable temp = ReseteableObjects[i];
                ReseteableObjects.Remove(temp);
                ReseteableObjects.Add(temp);
                i--;
                count--;
            }
		}
    }

	public static void ResetObjects()
	{
		// The list is re-sorted on every reset, so objects registered since the last call are
		// placed too.
		SortResetObjects();
		int count = ReseteableObjects.Count;
		for (int i = 0; i < count; i++)
		{
			ReseteableObjects[i].Reset();
		}
	}

	void OnApplicationPause(bool isPaused)
	{
		// Pausing after load stores the current time and saves prefs. Resuming after load grants
		// the gold reward unless shouldShowGoldScreen is false. Every other case, including any
		// pause or resume before load, only sets the flag back to true.
		if(isPaused && hasLoaded)
		{
			isComingFromPause = true;
			Global.GlobalMethods.SaveCurrentTime(Global.GlobalMethods.GetCurrentTime());
            SaveLocalPrefs();
		}
        else if(hasLoaded && shouldShowGoldScreen)
        {
			GameController.CalculateGoldReward();
        }
        else
            shouldShowGoldScreen = true;
	}

	/// <summary>
	/// Does the same saving as the pause path and does nothing before the first load.
	/// </summary>
	public static void ExitGameManually()
	{
		if(hasLoaded)
		{
			isComingFromPause = true;
			Global.GlobalMethods.SaveCurrentTime(Global.GlobalMethods.GetCurrentTime());
			SaveLocalPrefs();
		}
	}

	#region Delegates
	/// <summary>
	/// The event delegates take no arguments, so handlers must read any results from shared state.
	/// </summary>
	public delegate void OnAllDataLoad();
	public delegate void OnDataUploadSuccededEvent();
	public delegate void OnDataUploadFailedEvent();
	public delegate void OnDataDownloadSuccededEvent();
	public delegate void OnDataDownloadFailedEvent();
	#endregion
}
