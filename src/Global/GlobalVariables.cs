/*
 * Scene component that turns inspector references into static fields, so any code can reach shared
 * buttons, prefabs and screens without a reference of its own. Awake copies the prefabs and
 * buttons, builds the treasure sprite lookup, hooks login and treasure events, and applies the
 * saved audio settings. Every static Instantiate method needs those prefab copies, so none may run
 * before Awake. The Instantiate methods create each screen (treasure canvas, substitution screen,
 * popup, wheel, tutorial) only while its static field is null. The 20 tutorial step flags are
 * filled by LoadData, which also locks and unlocks menu buttons and decides whether to open the
 * tutorial, and SaveData writes them back.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using System;

namespace Global
{
    /// <summary>
    /// All shared state is static, so a second instance's Awake would overwrite every static copy
    /// and register itself with DataManager again.
    /// </summary>
    public class GlobalVariables : MonoBehaviour, IData
    {
        /// <summary>
        /// Each public inspector field has a static twin that Awake assigns, and static code reads
        /// only the twin.
        /// </summary>
        [Header("TREASURES REFERENCES")]
        public GameObject TreasureCanvasPrefabReference;
        static GameObject treasureCanvasPrefab;

        /// <summary>
        /// treasureCanvasGO also acts as the "already created" flag for both
        /// InstantiateTreasureCanvas methods. Unity's == null is also true once the object has been
        /// destroyed, so a destroyed canvas is recreated on the next call.
        /// </summary>
        public static GameObject treasureCanvasGO;
        /// <summary>
        /// Both tutorial handles are found by child name each time the canvas is instantiated.
        /// </summary>
        public static GameObject treasureCardForTutorial;
        public static GameObject treasureRerollForTutorial;

        public GameObject TreasureSubstitutionPrefabReference;
        static GameObject treasureSubstitutionPrefab;
        public static GameObject treasureSubstitutionGO;
        /// <summary>
        /// InstantiateTreasureSubstitutionScreen recreates the screen if either this script or the
        /// object above is null.
        /// </summary>
        public static TreasureSubstitution treasureSubstitutionScript;

        /// <summary>
        /// Static so GetImageByString works from any class; it is keyed by sprite name and filled
        /// in Awake.
        /// </summary>
        static Dictionary<string, Sprite> treasuresDictionary;
        Sprite[] treasureSprites;

        [Header("TUTORIAL BUTTON REFERENCES")]
        public bool forceNoTutorial;
        public GameObject captainMenuButtonReference;
        public GameObject crewMenuButtonReference;
        public GameObject inventoryMenuButtonReference;
        public GameObject shopMenuButtonReference;
        public GameObject artifactsInventoryButtonReference;
        public GameObject artifactsMerchantButtonReference;
        public GameObject captainBuyButtonReference;
        public GameObject crewMemberBuyButtonReference;
        public GameObject missionsButtonReference;
        public GameObject videoButtonReference;
        public ScrollRect captainScrollviewReference;
        public ScrollRect crewScrollviewReference;
        public Menu menuReference;
        public GameObject wheelReference;
        public GameObject TutorialPrefabReference;

        public static GameObject captainMenuButtonGO;
        public static GameObject crewMenuButtonGO;
        public static GameObject inventoryMenuButtonGO;
        public static GameObject shopMenuButtonGO;
        public static GameObject artifactsInventoryButtonGO;
        public static GameObject artifactsMerchantButtonGO;
        public static GameObject captainBuyButtonGO;
        public static GameObject crewMemberBuyButtonGO;
        public static GameObject missionsButtonGO;
        public static GameObject videoButtonGO;
        public static GameObject spinningAcceptPrizeButtonGO;
        public static GameObject spinningRerollButtonGO;
        public static ScrollRect captainScrollviewGO;
        public static ScrollRect crewScrollviewGO;
        public static Menu menuGO;
        static GameObject wheelPrefab;
        public static GameObject wheelGO;
        public static Wheel wheelScript;
        public static EventsManager eventsManagerGO;
        public static GameObject tutorialGO;
        static GameObject tutorialPrefab;
        public static GameObject handCursor;
        public static GameObject tutorialPopup;
        public static GameObject closeTextButton;

        /// <summary>
        /// Static copy of forceNoTutorial for code without an instance; LoadData itself reads the
        /// instance field.
        /// </summary>
        public static bool forceNoTutorialStatic;

        [Header("POPUP REFERENCES")]
        public GameObject popUpPrefabReference;
        static GameObject popUpPrefab;
        public static GameObject popUpGO;

        [Header("EXIT GAME")]
        public GameObject ExitWindowPrefab;
        /// <summary>
        /// Counts Escape presses within the one-second window opened by the first press;
        /// CancelExitGame resets it to 0.
        /// </summary>
        int exitCounter;
        GameObject exitWindowGO;


        public static string UserID;

        public static int numTreasuresGenerated = 0;
        public static int numTreasuresObtained = 0;

        /// <summary>
        /// One completion flag per tutorial step, indices 0 to 19. The flags live in memory;
        /// LoadData fills them from prefs and SaveData persists them.
        /// </summary>
        private static bool[] tutorialStatus = new bool[20];

        public static bool isMusicMuted = false;
        public static bool isFXMuted = false;
        public static AudioManager audioManagerScript;

        //===============SKINS=====================
        //Each name is the skin's preview sprite (Atlas/SkinsBarco), its atlas (Atlas/SkinsCompletas/name), its catalog item id and its prefs key
        private static string[] skinNames = { "Sunny", "BlackOyster", "Drakkar", "Dutchman", "Ramen", "Halloween", "Goblin" };
        /// <summary>
        /// Null until BuildSkins runs. BuildSkins maps position i in skinNames to (SKINS_ID)i, so
        /// the array order must match the enum order.
        /// </summary>
        public static Dictionary<SkinsManager.SKINS_ID, SkinItem> skinsDictionary;

        //===============SOCIAL====================
        public static string UserName = string.Empty;
        public static bool userCanCheckSocial = true;

        //===============BOSS ARENA================
        public static int bossEventPointsReward = 100;
        public static int replayCost = 10;

        //===============VISIBILITY================
        public delegate void UpdateVisibilityItemsEvent();
        /// <summary>
        /// Raised after every add or remove, so handlers should re-read visibilityItems rather than
        /// expect the changed item.
        /// </summary>
        public static event UpdateVisibilityItemsEvent OnUpdateVisibilityItems;
        public static List<VisibilityItem> visibilityItems = new List<VisibilityItem>();

        /// <summary>
        /// The order matters: the prefab and button statics must be set before any static
        /// Instantiate call, and the audio manager must be found before InitAudioSettings uses it.
        /// </summary>
        private void Awake()
        {   
            // Registers this object in DataManager.DataObjects as an IData; LoadData and SaveData
            // below are its interface members.
            DataManager.DataObjects.Add(this);
            //===============TUTORIAL===================
            tutorialPrefab = TutorialPrefabReference;
            forceNoTutorialStatic = forceNoTutorial;
            captainMenuButtonGO = captainMenuButtonReference;
            crewMenuButtonGO = crewMenuButtonReference;
            inventoryMenuButtonGO = inventoryMenuButtonReference;
            shopMenuButtonGO = shopMenuButtonReference;
            artifactsInventoryButtonGO = artifactsInventoryButtonReference;
            artifactsMerchantButtonGO = artifactsMerchantButtonReference;
            captainBuyButtonGO = captainBuyButtonReference;
            crewMemberBuyButtonGO = crewMemberBuyButtonReference;
            missionsButtonGO = missionsButtonReference;
            videoButtonGO = videoButtonReference;
            captainScrollviewGO = captainScrollviewReference;
            crewScrollviewGO = crewScrollviewReference;
            menuGO = menuReference;
            wheelPrefab = wheelReference;
            // GetComponent looks only on this GameObject and returns null if it has no
            // EventsManager.
            eventsManagerGO = GetComponent<EventsManager>();
            //===============TUTORIAL===================

            //===============LOGIN=====================
            LoginController.OnLoginSuccess += LoadUserID;
            //===============LOGIN=====================


            
            //===============TREASURES=================
            TreasureSubstitution.OnDestroyEvent += DestroyTreasureSubstitutionScreen;
            treasureCanvasPrefab = TreasureCanvasPrefabReference;
            treasureSubstitutionPrefab = TreasureSubstitutionPrefabReference;

            // Loads every sprite under the Resources path Atlas/Treasures.
            treasureSprites = Resources.LoadAll<Sprite>("Atlas/Treasures");



            // Rebuilt on each Awake. Dictionary.Add throws ArgumentException if two sprites in the
            // atlas share a name.
            treasuresDictionary = new Dictionary<string, Sprite>();
            for (int i = 0; i < treasureSprites.Length; i++)
            {
                treasuresDictionary.Add(treasureSprites[i].name, treasureSprites[i]);
            }
            //===============TREASURES=================
            popUpPrefab = popUpPrefabReference;


            //Loading Audio Manager and its settings
            audioManagerScript = GameObject.Find("Controllers/AudioManager").GetComponent<AudioManager>();
            // Relies on audioManagerScript from the line above; GameObject.Find returns null if
            // the "Controllers/AudioManager" path is missing, and GetComponent would then throw.
            InitAudioSettings();
        }

        /// <summary>
        /// Runs on login success. It takes the stored id from PlayerPrefs, or from ObscuredPrefs if
        /// PlayerPrefs lacks the key; when neither store has it, UserID keeps its previous value.
        /// </summary>
        private void LoadUserID(string playFabId)
        {
            if (PlayerPrefs.HasKey(GlobalConstants.PLAYFAB_ID))
            {
                UserID = PlayerPrefs.GetString(GlobalConstants.PLAYFAB_ID);
            }
            else if (ObscuredPrefs.HasKey(GlobalConstants.PLAYFAB_ID))
            {
                UserID = ObscuredPrefs.GetString(GlobalConstants.PLAYFAB_ID);
            }
        }

        /// <summary>
        /// For example, SFX stored as 0 mutes all sounds, and 1 or any other nonzero value unmutes
        /// them. The two settings are checked independently, and a missing key leaves that
        /// channel's flag and the audio manager untouched.
        /// </summary>
        private void InitAudioSettings()
        {
            //SFX
            if (PlayerPrefs.HasKey(GlobalConstants.SFX))
            {
                if (PlayerPrefs.GetInt(GlobalConstants.SFX) == 0)
                {
                    isFXMuted = true;
                    audioManagerScript.MuteAllSounds(true);
                }
                else
                {
                    isFXMuted = false;
                    audioManagerScript.MuteAllSounds(false);
                }
            }

            //MUSIC
            if (PlayerPrefs.HasKey(GlobalConstants.MUSIC))
            {
                if (PlayerPrefs.GetInt(GlobalConstants.MUSIC) == 0)
                {
                    isMusicMuted = true;
                    audioManagerScript.MuteMusic(true);
                }
                else
                {
                    isMusicMuted = false;
                    audioManagerScript.MuteMusic(false);
                }
            }
        }


        /// <summary>
        /// Repeated calls do nothing while the canvas exists. FindChild returns null if a child
        /// name is missing, and reading .gameObject would then throw.
        /// </summary>
        public static void InstantiateTreasureCanvas()
        {
            if (treasureCanvasGO == null)
            {
                treasureCanvasGO = Instantiate(treasureCanvasPrefab);
                treasureCardForTutorial = treasureCanvasGO.transform.FindChild("RevealTreasureButton").gameObject;
                treasureRerollForTutorial = treasureCanvasGO.transform.FindChild("GenerateNewTreasure").gameObject;
            }
        }

        /// <summary>
        /// Unlike InstantiateTreasureCanvas, this method also makes the canvas visible. A new
        /// canvas becomes visible only after TreasuresManager raises OnFinishLoadingEvent, while an
        /// existing one becomes visible at once.
        /// </summary>
        public static void InstantiateTreasureCanvasVisibleFromStart()
        {
            if (treasureCanvasGO == null)
            { Debug.Log("[GlobalVariables] Was NULL. Instantiating Treasure Canvas");

                // Removing the handler before adding it keeps exactly one subscription, even if
                // this method is called twice before loading finishes.
                TreasuresManager.OnFinishLoadingEvent -= SetTreasureCanvasVisible;
                TreasuresManager.OnFinishLoadingEvent += SetTreasureCanvasVisible;

                treasureCanvasGO = Instantiate(treasureCanvasPrefab);
                treasureCardForTutorial = treasureCanvasGO.transform.FindChild("RevealTreasureButton").gameObject;
                treasureRerollForTutorial = treasureCanvasGO.transform.FindChild("GenerateNewTreasure").gameObject;

            }
            else
            {
                SetTreasureCanvasVisible();
            }
        }

        /// <summary>
        /// Unsubscribes itself, so one subscription makes the canvas visible once.
        /// </summary>
        static void SetTreasureCanvasVisible()
        {
            Debug.Log("[GlobalVariables] Setting visible: Treasure Canvas");
            TreasuresManager.OnFinishLoadingEvent -= SetTreasureCanvasVisible;
            treasureCanvasGO.GetComponent<TreasuresManager>().SetVisible = true;
        }

        /// <summary>
        /// Reuses the screen only while both the object and its TreasureSubstitution component are
        /// present.
        /// </summary>
        public static void InstantiateTreasureSubstitutionScreen()
        {
            if (treasureSubstitutionGO == null || treasureSubstitutionScript == null)
            {
                treasureSubstitutionGO = Instantiate(treasureSubstitutionPrefab);
                treasureSubstitutionScript = treasureSubstitutionGO.GetComponent<TreasureSubstitution>();
            }
        }

        /// <summary>
        /// Handler for TreasureSubstitution.OnDestroyEvent. It clears both statics so the next
        /// InstantiateTreasureSubstitutionScreen builds a fresh screen, and then asks
        /// TreasuresManager to check its queue.
        /// </summary>
        void DestroyTreasureSubstitutionScreen()
        {
            Destroy(treasureSubstitutionGO);
            treasureSubstitutionScript = null;
            treasureSubstitutionGO = null;
            TreasuresManager.CheckTreasuresInQueue(false);
        }






        /// <summary>Status of each arena boss as saved under S_BOSS + index (0 never fought, 1 lost, 2 defeated).</summary>
        public static int[] BossesStatus
        {
            get
            {
                // A new array is built on every get, so writing into it never changes saved data.
                // PlayerPrefs.GetInt returns 0 for a missing key.
                int[] status = new int[S_TavernController.NUMBER_BOSSES];
                for (int i = 0; i < status.Length; i++)
                {
                    status[i] = PlayerPrefs.GetInt(GlobalConstants.S_BOSS + i.ToString());
                }
                return status;
            }
        }

        /// <summary>
        /// Replaces any earlier dictionary, so calling it again discards existing SkinItem objects.
        /// </summary>
        public static void BuildSkins()
        {
            skinsDictionary = new Dictionary<SkinsManager.SKINS_ID, SkinItem>();
            for (int i = 0; i < skinNames.Length; i++)
            {
                skinsDictionary.Add((SkinsManager.SKINS_ID)i, new SkinItem((SkinsManager.SKINS_ID)i, skinNames[i]));
            }
        }

        /// <summary>
        /// The event fires after the list has changed, so handlers already see the new item.
        /// </summary>
        public static void AddVisibilityItem(VisibilityItem item)
        {
            visibilityItems.Add(item);
            if (OnUpdateVisibilityItems != null)
                OnUpdateVisibilityItems();
        }

        /// <summary>
        /// List.Remove removes only the first matching entry, and the event fires even if the item
        /// was not in the list.
        /// </summary>
        public static void RemoveVisibilityItem(VisibilityItem item)
        {
            visibilityItems.Remove(item);
            if (OnUpdateVisibilityItems != null)
                OnUpdateVisibilityItems();
        }

        /// <summary>Gets the Sprite object linked to the given name.</summary>
        public static Sprite GetImageByString(string str)
        {

            // Throws KeyNotFoundException for a name not in the Atlas/Treasures sprites, and
            // NullReferenceException if called before Awake.
            return treasuresDictionary[str];
        }
        /// <summary>
        /// The handler is subscribed before Instantiate, so a TutorialManager that raises
        /// OnFinishedLoading right away is still caught. The tutorial is placed at (3000, 0).
        /// </summary>
        public static void InstantiateTutorial()
        {
            if (tutorialGO == null)
            {
                TutorialManager.OnFinishedLoading -= SetTutorialReferences;
                TutorialManager.OnFinishedLoading += SetTutorialReferences;
                tutorialGO = Instantiate(tutorialPrefab, new Vector3(3000, 0), Quaternion.identity);
            }

        }

        /// <summary>
        /// Runs once after the tutorial finishes loading. It caches the hand cursor, popup and
        /// close button, then calls TutorialManager.Init. The popup is taken as child 0, so the
        /// prefab's child order matters.
        /// </summary>
        static void SetTutorialReferences()
        {   
            TutorialManager.OnFinishedLoading -= SetTutorialReferences;
            handCursor = tutorialGO.transform.FindChild("ContainerForHandAnimation").gameObject;
            tutorialPopup = tutorialGO.transform.GetChild(0).gameObject;
            closeTextButton = tutorialGO.transform.FindChild("Tutorial Popup/TutorialCanvas/CloseButton").gameObject;
            tutorialGO.GetComponent<TutorialManager>().Init();
        }
        public static int GetTutorialStatusLength()
        {
            return tutorialStatus.Length;
        }

        /// <summary>
        /// Index must be 0 to 19 or the array access throws IndexOutOfRangeException. The change
        /// stays in memory until SaveData runs.
        /// </summary>
        public static void SetTutorialAsCompleted(int index, bool flag = true)
        {
            tutorialStatus[index] = flag;
        }

        public static bool GetTutorialCompleted(int index)
        {
            return tutorialStatus[index];
        }

        /// <summary>
        /// The three popup buttons get IDs 0 (left OK), 1 (middle OK) and 2 (cancel) when the popup
        /// is created.
        /// </summary>
        public static void InstantiatePopUp()
        {
            if (popUpGO == null)
            {
                popUpGO = Instantiate(popUpPrefab);
                popUpGO.GetComponent<PopUp>().okLeftButtonID = 0;
                popUpGO.GetComponent<PopUp>().okMiddleButtonID = 1;
                popUpGO.GetComponent<PopUp>().cancelButtonID = 2;
            }
        }

        /// <summary>
        /// The wheel component and both replay buttons are found by fixed paths inside the wheel
        /// prefab.
        /// </summary>
        public static void InstantiateSpinningWheel()
        {
            if (wheelGO == null)
            {
                wheelGO = Instantiate(wheelPrefab);
                wheelScript = wheelGO.transform.FindChild("Canvas/wheel").GetComponent<Wheel>();
                spinningAcceptPrizeButtonGO = wheelGO.transform.FindChild("Canvas/Empty/Canvas/ReplaySet/AcceptPrizeButton").gameObject;
                spinningRerollButtonGO = wheelGO.transform.FindChild("Canvas/Empty/Canvas/ReplaySet/ReplayButton").gameObject;
            }
        }

        /// <summary>
        /// For example, a first Escape at t=0 opens the exit window and schedules CancelExitGame
        /// for t=1. A second press at t=0.5 cancels that call, runs DataManager.ExitGameManually
        /// and quits. With no second press, the window closes at t=1 and the count restarts.
        /// </summary>
        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                exitCounter++;
                if (exitCounter == 1)
                {
                    exitWindowGO = Instantiate(ExitWindowPrefab, new Vector3(0, 0, 0), Quaternion.identity);
                    Invoke("CancelExitGame", 1);
                }
                if (exitCounter == 2)
                {
                    CancelInvoke("CancelExitGame");
                    DataManager.ExitGameManually();
                    Application.Quit();
                }
            }
        }

        /// <summary>
        /// Resets the press count and removes the exit window if it still exists.
        /// </summary>
        void CancelExitGame()
        {
            exitCounter = 0;
            if (exitWindowGO != null)
            {
                Destroy(exitWindowGO);
            }
        }

        /// <summary>
        /// Runs in order: notifications setting, menu lock, tutorial flags, button unlocks by step,
        /// choice to open the tutorial, video button, then EventsManager.Load.
        /// </summary>
        public void LoadData()
        {
            if (PlayerPrefs.HasKey(GlobalConstants.NOTIFICATIONS))
            {
                // A stored 1 turns notifications on and any other value turns them off; without
                // the key the current value is kept.
                BackEndManager.areNotificationsActive = (PlayerPrefs.GetInt(GlobalConstants.NOTIFICATIONS) == 1) ? true : false;
            }


            if (!forceNoTutorial)
            {
                // During the tutorial the box drop chance is 0, and the menus are locked and
                // hidden; the flag checks below unlock them again.
                GameController.SetBoxDropChance(0);
                captainMenuButtonGO.GetComponent<UnityEngine.UI.Button>().interactable = false;
                crewMenuButtonGO.GetComponent<UnityEngine.UI.Button>().interactable = false;
                inventoryMenuButtonGO.GetComponent<UnityEngine.UI.Button>().interactable = false;
                shopMenuButtonGO.GetComponent<UnityEngine.UI.Button>().interactable = false;
                missionsButtonGO.SetActive(false);
                videoButtonGO.transform.parent.gameObject.SetActive(false);
            }


            //==========Start Loading tutorial status===========
            int tutorialStatusLength = tutorialStatus.Length;
            // Each step's flag comes from the PlayerPrefs int (nonzero means done), else from the
            // ObscuredPrefs bool, else false. For example, TUTORIAL_STATUS_3 = 1 in PlayerPrefs
            // marks step 3 done.
            for (int i = 0; i < tutorialStatusLength; i++)
            {
                string stringToCheck = GlobalConstants.TUTORIAL_STATUS_ + i.ToString();
                if (PlayerPrefs.HasKey(stringToCheck))
                {
                    tutorialStatus[i] = (PlayerPrefs.GetInt(stringToCheck) == 0) ? false : true;
                }
                else
                {
                    if (ObscuredPrefs.HasKey(stringToCheck))
                    {
                        tutorialStatus[i] = ObscuredPrefs.GetBool(stringToCheck);
                    }
                    else
                    {
                        tutorialStatus[i] = false;
                    }
                }
            }
            //Set Buttons status
            if (GetTutorialCompleted(1) && !GetTutorialCompleted(2))
            {
                captainMenuButtonGO.GetComponent<UnityEngine.UI.Button>().interactable = true;
            }
            if (GetTutorialCompleted(2) && !GetTutorialCompleted(3))
            {
                crewMenuButtonGO.GetComponent<UnityEngine.UI.Button>().interactable = true;
            }
            // Restores the box drop chance to 4 once step 5 is done.
            if (GetTutorialCompleted(5))
            {
                GameController.SetBoxDropChance(4);
            }
            // Whenever step 6 is done and step 18 is not, either branch marks steps 13 to 17 done
            // in memory and unlocks the inventory and shop. The first branch covers none of 13 to
            // 18 being done, and the else branch covers the rest.
            if (GetTutorialCompleted(6)
                && !GetTutorialCompleted(13)
                && !GetTutorialCompleted(14)
                && !GetTutorialCompleted(15)
                && !GetTutorialCompleted(16)
                && !GetTutorialCompleted(17)
                && !GetTutorialCompleted(18))
            {
                SetTutorialAsCompleted(13);
                SetTutorialAsCompleted(14);
                SetTutorialAsCompleted(15);
                SetTutorialAsCompleted(16);
                SetTutorialAsCompleted(17);
                inventoryMenuButtonGO.GetComponent<UnityEngine.UI.Button>().interactable = true;
                shopMenuButtonGO.GetComponent<UnityEngine.UI.Button>().interactable = true;
            }
            else if (GetTutorialCompleted(6) && !GetTutorialCompleted(18))
            {
                //Set new tutorials as watched as they are not explained and dont want to annoy user
                SetTutorialAsCompleted(13);
                SetTutorialAsCompleted(14);
                SetTutorialAsCompleted(15);
                SetTutorialAsCompleted(16);
                SetTutorialAsCompleted(17);
                inventoryMenuButtonGO.GetComponent<UnityEngine.UI.Button>().interactable = true;
                shopMenuButtonGO.GetComponent<UnityEngine.UI.Button>().interactable = true;
            }
            // These checks only enable buttons and never disable them, so the enables above stay
            // in force.
            if (GetTutorialCompleted(2))
            {
                captainMenuButtonGO.GetComponent<UnityEngine.UI.Button>().interactable = true;
            }
            if (GetTutorialCompleted(3))
            {
                crewMenuButtonGO.GetComponent<UnityEngine.UI.Button>().interactable = true;
            }
            if (GetTutorialCompleted(17))
            {
                inventoryMenuButtonGO.GetComponent<UnityEngine.UI.Button>().interactable = true;
            }
            if (GetTutorialCompleted(18))
            {
                inventoryMenuButtonGO.GetComponent<UnityEngine.UI.Button>().interactable = true;
                shopMenuButtonGO.GetComponent<UnityEngine.UI.Button>().interactable = true;
                missionsButtonGO.SetActive(true);
            }
            if (GetTutorialCompleted(7))
            {
                videoButtonGO.transform.parent.gameObject.SetActive(true);
            }
            // Opens the tutorial if any of steps 0 to 7 or 13 to 18 is incomplete. Otherwise it
            // opens the tutorial when step 10 is done but neither 11 nor 12, or when 11 is done
            // but 12 is not. Steps 8, 9 and 19 take no part in this choice.
            if (tutorialStatus[0] == false
                || tutorialStatus[1] == false
                || tutorialStatus[2] == false
                || tutorialStatus[3] == false
                || tutorialStatus[4] == false
                || tutorialStatus[5] == false
                || tutorialStatus[6] == false
                || tutorialStatus[7] == false
                || tutorialStatus[13] == false
                || tutorialStatus[14] == false
                || tutorialStatus[15] == false
                || tutorialStatus[16] == false
                || tutorialStatus[17] == false
                || tutorialStatus[18] == false)
            {
                InstantiateTutorial();
            }
            else if (GetTutorialCompleted(11) == false 
                    && GetTutorialCompleted(12) == false
                    && GetTutorialCompleted(10) == true)
            {
                InstantiateTutorial();
            }
            else if (GetTutorialCompleted(11) == true && GetTutorialCompleted(12) == false)
            {
                InstantiateTutorial();
            }
                
            // If a save time exists in either store, step 18 is done and step 7 is not, the video
            // button is shown even though step 7 is incomplete.
            if (PlayerPrefs.HasKey(GlobalConstants.LAST_SAVED_TIME) || ObscuredPrefs.HasKey(GlobalConstants.LAST_SAVED_TIME))
            {
                if(GetTutorialCompleted(18) && !GetTutorialCompleted(7))
                {
                    videoButtonGO.transform.parent.gameObject.SetActive(true);
                }
            }
            // EventsManager.Load runs last, after the tutorial flags and buttons are settled.
            EventsManager.Load();
        }

        /// <summary>
        /// Writes each of the 20 flags as 1 or 0 under TUTORIAL_STATUS_ plus its index. LoadData
        /// checks PlayerPrefs first, so these values take precedence over any ObscuredPrefs copies.
        /// </summary>
        public void SaveData()
        {   

            int tutorialStatusLength = GetTutorialStatusLength();
            for (int i = 0; i < tutorialStatusLength; i++)
            {
                PlayerPrefs.SetInt(GlobalConstants.TUTORIAL_STATUS_ + i, Convert.ToInt32(GetTutorialCompleted(i)));
            }
        }
    }
}
