/*
 * Runs a step-by-step onboarding sequence on top of the game's other systems. Init reads saved
 * progress flags from GlobalVariables and enables the menus the player has already unlocked. It
 * also subscribes LaunchTutorial to the static events of whichever steps are still pending.
 * LaunchTutorial then works as a state machine: each case unsubscribes from the event that
 * triggered it, moves the hand cursor, shows popup text or changes the box drop chance, and
 * subscribes to the event of the next step. Steps that finish a stage set a numbered progress flag
 * and store it in PlayerPrefs. The hand cursor and popup are shared scene objects reached through
 * GlobalVariables, so Init must run before any text or popup is shown.
 */
using Global;
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;

public class TutorialManager : MonoBehaviour {
    public delegate void ActivateGemsCounterEvent();
    /// <summary>
    /// Raised only when the shop step finishes. As with every static event here, the null check
    /// before raising is needed because an event with no subscribers is null.
    /// </summary>
    public static event ActivateGemsCounterEvent OnActivateGemsCounterEvent;

    public delegate void FinishedLoading();
    /// <summary>
    /// Raised from Start, so a listener must subscribe before this component's Start runs or it
    /// misses the call.
    /// </summary>
    public static event FinishedLoading OnFinishedLoading;

    public delegate void FinishedInit();
    /// <summary>
    /// Raised as the last step of Init, after flags, buttons and subscriptions are in place.
    /// </summary>
    public static event FinishedInit OnFinishedInit;

    /// <summary>
    /// Captured in Init before any reparenting. ResetHandPosition uses it to take the cursor back
    /// after SetHandAsChild has attached it to a button.
    /// </summary>
    private GameObject handOriginalParent;
    /// <summary>
    /// Set in Init. LoadTutorialText writes into it, so calling that before Init throws a null
    /// reference.
    /// </summary>
    private Text tutorialText;
    public GlobalConstants globalConstants;

    //CARGO BOX
    private float defaultCargoBoxChance;

    // CLOSE BUTTON
    private Button closeButton;

    /// <summary>
    /// Cached yield instructions that the coroutines below share, so no new object is made on each
    /// wait. shortWait is one second and longWait is two.
    /// </summary>
    private WaitForSeconds shortWait = new WaitForSeconds(1f);
    private WaitForSeconds longWait = new WaitForSeconds(2f);

    /// <summary>
    /// The ordinals do not match the progress flag indices used with GetTutorialCompleted. For
    /// example TUT_SHOP2 has ordinal 30 but sets flag 18, and TUT_WAREHOUSE5BOX2 sets flag 6.
    /// Reordering members does not move saved progress, but the code that raises these events
    /// passes these values.
    /// </summary>
    public enum TUTORIAL_TYPES {
        TUT_WELCOME,
        TUT_TAP,
        TUT_BUY_CAPTAIN1,
        TUT_BUY_CAPTAIN2,
        TUT_BUY_CAPTAIN3,
        TUT_BUY_CREW1,
        TUT_BUY_CREW2,
        TUT_BUY_CREW3,
        TUT_MISSIONS1,
        TUT_MISSIONS2,
        TUT_WAREHOUSE1BOX1,
        TUT_WAREHOUSE1BOX2,
        TUT_WAREHOUSE1BOX3,
        TUT_WAREHOUSE5BOX1,
        TUT_WAREHOUSE5BOX2,
        TUT_WAREHOUSE5BOX3,
        TUT_VIDEO1,
        TUT_VIDEO2,
        TUT_CLOSE_MISSION,
        TUT_FIRST_FAME,
        TUT_FIRST_RESET,
        TUT_ARTIFACTS1,
        TUT_ARTIFACTS2,
        TUT_ARTIFACTS3,
        TUT_SPINNING1,
        TUT_SPINNING2,
        TUT_SPINNING3,
        TUT_SPINNING4,
        TUT_SPINNING5,
        TUT_SHOP1,
        TUT_SHOP2
    }

    public delegate void TutorialCloseMission(TUTORIAL_TYPES index);
    /// <summary>
    /// This event and the three below are raised by the popup close button, each with one fixed
    /// step. They let a dismissal advance whichever of those steps currently has LaunchTutorial
    /// subscribed.
    /// </summary>
    public static event TutorialCloseMission tutorialCloseMission;

    public delegate void TutorialFirstBoxDrop3(TUTORIAL_TYPES index);
    public static event TutorialFirstBoxDrop3 tutorialFirstBoxDrop3;

    public delegate void TutorialFifthBoxDrop3(TUTORIAL_TYPES index);
    public static event TutorialFifthBoxDrop3 tutorialFifthBoxDrop3;

    public delegate void TutorialSpinning2(TUTORIAL_TYPES index);
    public static event TutorialSpinning2 tutorialSpinning2;

    //TUTORIAL CONTROLLERS
    private bool tutorialBlocksWheel;


    //MONOBEHAVIOUR FUNCTIONS
    private void Start () {
        // Listeners use this to learn the component exists. Init is public and is not called here.
        if ( OnFinishedLoading != null ) {
            OnFinishedLoading();
        }
    }

    /// <summary>
    /// Builds the tutorial state from saved flags. The blocks below are independent checks run in
    /// order, so several can fire for the same save. Later blocks can override earlier ones, for
    /// example the box drop chance or button interactability.
    /// </summary>
    public void Init () {
        // Stored before any step can reparent the hand, so ResetHandPosition has the scene's
        // original parent.
        handOriginalParent = GlobalVariables.handCursor.transform.parent.gameObject;
        tutorialText = GlobalVariables.tutorialPopup.transform.FindChild( "Popup Canvas/Text" ).gameObject.GetComponent<Text>();
        closeButton = ( GlobalVariables.tutorialPopup.transform.FindChild( "TutorialCanvas/CloseButton" ).gameObject.GetComponent<Button>() );
        // Each event is raised only if it has subscribers. Because every step unsubscribes once it
        // runs, a single click advances at most the steps that are waiting on a dismissal. After
        // that the popup is hidden.
        this.closeButton.onClick.AddListener( () => {
            if( TutorialManager.tutorialCloseMission != null ) {
                TutorialManager.tutorialCloseMission( TUTORIAL_TYPES.TUT_VIDEO1 );
            }

            if( TutorialManager.tutorialFirstBoxDrop3 != null ) {
                TutorialManager.tutorialFirstBoxDrop3( TUTORIAL_TYPES.TUT_WAREHOUSE1BOX3 );
            }

            if( TutorialManager.tutorialFifthBoxDrop3 != null ) {
                TutorialManager.tutorialFifthBoxDrop3( TUTORIAL_TYPES.TUT_WAREHOUSE5BOX3 );
            }

            if( TutorialManager.tutorialSpinning2 != null ) {
                TutorialManager.tutorialSpinning2( TUTORIAL_TYPES.TUT_SPINNING2 );
            }
            this.ShowTutorialScreen( false );
        } );

        // Normal cargo box drop chance, restored once the first-box stage is done. During the
        // early steps the chance is forced to 0 or 100 instead.
        defaultCargoBoxChance = 4;

        //IF WE ARE NOT FIRST TIME PLAYING
        if( PlayerPrefs.HasKey( GlobalConstants.LAST_SAVED_TIME ) || CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey(GlobalConstants.LAST_SAVED_TIME) ) {
            // Either saved-time key marks a returning player. If flag 18 (shop done) is set and
            // flag 7 (gold video) is not, the video step is replayed and the video button's parent
            // is shown.
            if( GlobalVariables.GetTutorialCompleted( 18 ) && !GlobalVariables.GetTutorialCompleted( 7 ) ) {
                LaunchTutorial( TUTORIAL_TYPES.TUT_VIDEO1 );
                GlobalVariables.videoButtonGO.transform.parent.gameObject.SetActive( true );
            }
        }
        //FIRST TIME PLAYING
        else {
            // A new save starts with no box drops so a cargo box cannot appear before the box
            // stage. It then starts at the welcome step.
            GameController.SetBoxDropChance( 0f );
            LaunchTutorial( TUTORIAL_TYPES.TUT_WELCOME );
            // Subscribed without a prior removal. The flag-9 block below removes and re-adds the
            // handler, which leaves a single subscription.
            Enemy.tutorialFirstFame += LaunchTutorial;
            Debug.Log( "[Tutorial Manager] First time playing" );
        }

        //CAPTAIN
        if( GlobalVariables.GetTutorialCompleted( 0 ) && !GlobalVariables.GetTutorialCompleted( 1 ) ) {
            // Resumes the tap step for a save that quit after the welcome step. This uses the same
            // cursor position as the TUT_WELCOME case.
            MoveCursor( new Vector3( 50, 280, 0 ) );
            // Removing first makes the add idempotent: C# ignores removal of a handler that is not
            // subscribed, and this pattern prevents duplicate calls if the handler was already
            // attached.
            Enemy.tutorialKillEnemy -= LaunchTutorial;
            Enemy.tutorialKillEnemy += LaunchTutorial;
        }

        // Flag 1 is set by the tap step and flag 2 by the captain purchase step. This re-arms the
        // captain menu entry.
        if( GlobalVariables.GetTutorialCompleted( 1 ) && !GlobalVariables.GetTutorialCompleted( 2 ) ) {
            GlobalVariables.captainMenuButtonGO.GetComponent<Button>().interactable = true;
            GameController.tutorialBuyCaptain1 += LaunchTutorial;
        }

        //CREW
        if( GlobalVariables.GetTutorialCompleted( 2 ) && !GlobalVariables.GetTutorialCompleted( 3 ) ) {
            // Same resume pattern for the crew stage, gated by flag 2 done and flag 3 not done.
            GlobalVariables.crewMenuButtonGO.GetComponent<Button>().interactable = true;
            GameController.tutorialBuyCrew1 += LaunchTutorial;
        }

        //FIRST MISSION LOCKED
        if( !GlobalVariables.GetTutorialCompleted( 4 ) ) {
            // Listens for the mission tutorial on every save where flag 4 is still unset,
            // regardless of the other stages.
            Mission.tutorialMission1 += LaunchTutorial;
        }

        //FIRST BOX DROP
        if( GlobalVariables.GetTutorialCompleted( 3 ) && !GlobalVariables.GetTutorialCompleted( 5 ) ) {
            // Crew is bought (3) but the first box is not yet opened (5). Forcing 100 means the
            // next drop check yields a box, as in the TUT_BUY_CREW3 case.
            GameController.SetBoxDropChance( 100f );

            Enemy.tutorialFirstBoxDrop1 += LaunchTutorial;
        }

        if( GlobalVariables.GetTutorialCompleted( 5 ) ) {
            // Runs after the block above, so once flag 5 is set the default chance wins.
            GameController.SetBoxDropChance( defaultCargoBoxChance );
        }

        if( GlobalVariables.GetTutorialCompleted( 5 ) && !GlobalVariables.GetTutorialCompleted( 6 ) ) {
            // First box opened but flag 6 not set. The step that waits for the close button is
            // re-armed and the cursor is placed where TUT_WAREHOUSE1BOX2 puts it.
            LaunchTutorial( TUTORIAL_TYPES.TUT_WAREHOUSE1BOX3 );
            MoveCursor( new Vector3( 0, -160, 0 ) );
        }

        //FIRST FAME
        if( !GlobalVariables.GetTutorialCompleted( 9 ) ) {
            // Remove-then-add keeps a single subscription even when the first-time branch above
            // already added this handler.
            Enemy.tutorialFirstFame -= LaunchTutorial;
            Enemy.tutorialFirstFame += LaunchTutorial;
        }

        //FIRST RESET
        if( !GlobalVariables.GetTutorialCompleted( 10 ) ) {
            // Armed until flag 10 (first reset) is set.
            ResetButton.tutorialReset += LaunchTutorial;
        }

        //ARTIFACTS
        if( !GlobalVariables.GetTutorialCompleted( 11 ) && !GlobalVariables.GetTutorialCompleted( 12 ) && GlobalVariables.GetTutorialCompleted( 10 ) ) {
            // The artifacts stage waits for the first reset (10) and starts only if neither
            // artifacts flag is set.
            TUT_ARTIFACTS1.tutorialArtifacts1 += LaunchTutorial;
        }

        //UNLOCK EVERYTHING
        if( GlobalVariables.GetTutorialCompleted( 6 ) && !GlobalVariables.GetTutorialCompleted( 13 ) && !GlobalVariables.GetTutorialCompleted( 14 ) && !GlobalVariables.GetTutorialCompleted( 15 ) && !GlobalVariables.GetTutorialCompleted( 16 ) && !GlobalVariables.GetTutorialCompleted( 17 ) && !GlobalVariables.GetTutorialCompleted( 18 ) ) {
            // Warehouse stage done (6) but shop not done (18). Flags 13 to 17, the spinning steps,
            // are marked complete, so an unfinished spinning sequence is skipped and the shop step
            // starts directly.
            GlobalVariables.SetTutorialAsCompleted( 13, true );
            GlobalVariables.SetTutorialAsCompleted( 14, true );
            GlobalVariables.SetTutorialAsCompleted( 15, true );
            GlobalVariables.SetTutorialAsCompleted( 16, true );
            GlobalVariables.SetTutorialAsCompleted( 17, true );
            LaunchTutorial( TUTORIAL_TYPES.TUT_SHOP1 );
            GlobalVariables.inventoryMenuButtonGO.GetComponent<Button>().interactable = true;
            GlobalVariables.shopMenuButtonGO.GetComponent<Button>().interactable = true;
        }
        //TUT WAREHOUSE COMPLETED BUT EVERYTHING ELSE IS LOCKED
        else if( GlobalVariables.GetTutorialCompleted( 6 ) && !GlobalVariables.GetTutorialCompleted( 18 ) ) {
            // Covers the same saves when some of flags 13 to 17 are already set. The outcome is
            // identical to the branch above.
            GlobalVariables.SetTutorialAsCompleted( 13, true );
            GlobalVariables.SetTutorialAsCompleted( 14, true );
            GlobalVariables.SetTutorialAsCompleted( 15, true );
            GlobalVariables.SetTutorialAsCompleted( 16, true );
            GlobalVariables.SetTutorialAsCompleted( 17, true );
            LaunchTutorial( TUTORIAL_TYPES.TUT_SHOP1 );
            GlobalVariables.inventoryMenuButtonGO.GetComponent<Button>().interactable = true;
            GlobalVariables.shopMenuButtonGO.GetComponent<Button>().interactable = true;
        }

        //TUT ENABLE ALL
        if( GlobalVariables.GetTutorialCompleted( 2 ) ) {
            // Unconditional re-enables for finished stages. They run after the resume blocks, so
            // interactability does not depend on which resume branch fired.
            GlobalVariables.captainMenuButtonGO.GetComponent<Button>().interactable = true;
        }

        if( GlobalVariables.GetTutorialCompleted( 3 ) ) {
            GlobalVariables.crewMenuButtonGO.GetComponent<Button>().interactable = true;
        }

        if( GlobalVariables.GetTutorialCompleted( 17 ) ) {
            GlobalVariables.inventoryMenuButtonGO.GetComponent<Button>().interactable = true;
        }

        // Flag 18 marks the whole main sequence done, so every menu and the missions button are
        // made available.
        if( GlobalVariables.GetTutorialCompleted( 18 ) ) {
            GlobalVariables.inventoryMenuButtonGO.GetComponent<Button>().interactable = true;
            GlobalVariables.shopMenuButtonGO.GetComponent<Button>().interactable = true;
            GlobalVariables.missionsButtonGO.SetActive( true );
        }

        if( GlobalVariables.GetTutorialCompleted( 7 ) ) {
            GlobalVariables.videoButtonGO.transform.parent.gameObject.SetActive( true );
        }

        // Raised only after every subscription above is in place, so listeners can rely on the
        // tutorial state being final.
        if( OnFinishedInit != null ) {
            OnFinishedInit();
        }
    }

    /// <summary>
    /// Entry point for every step, both called directly and attached to other classes' static
    /// events. A handler attached to several events reacts to whatever type the raiser passes, so
    /// the type, not the event, decides the case. Values without a case fall to default and do
    /// nothing.
    /// </summary>
    private void LaunchTutorial ( TUTORIAL_TYPES tutorial_index ) {
        // When the global override is on, every step is ignored. Subscriptions made earlier remain
        // but have no effect.
        if( !GlobalVariables.forceNoTutorialStatic ) {
            switch( tutorial_index ) {
                case TUTORIAL_TYPES.TUT_WELCOME:
                    // The drop chance stays at 0 until the crew stage sets it to 100.
                    GameController.SetBoxDropChance( 0f );
                    MoveCursor( new Vector3( 50, 280, 0 ) );
                    GlobalVariables.SetTutorialAsCompleted( 0, true );
                    Enemy.tutorialKillEnemy -= LaunchTutorial;
                    Enemy.tutorialKillEnemy += LaunchTutorial;
                    Debug.Log( "Showing Welcome tutorial" );
                    GameAnalyticsSDK.GameAnalytics.NewDesignEvent( "Tutorial:Progress:Welcome" );
                    // Persists the flag as an integer, where true becomes 1 and false becomes 0.
                    // The same key pattern, TUTORIAL_STATUS_ followed by the flag index, is used
                    // by every completing step below.
                    PlayerPrefs.SetInt( "TUTORIAL_STATUS_0", Convert.ToInt32( GlobalVariables.GetTutorialCompleted( 0 ) ) );
                    break;

                case TUTORIAL_TYPES.TUT_TAP:
                    Enemy.tutorialKillEnemy -= LaunchTutorial;
                    // Tutorial text index 1 is shown and the hand is hidden, because this step is
                    // reached from the kill-enemy event.
                    LoadTutorialText( 1 );
                    ResetHandPosition();
                    GlobalVariables.SetTutorialAsCompleted( 1, true );
                    GameController.tutorialBuyCaptain1 -= LaunchTutorial;
                    GameController.tutorialBuyCaptain1 += LaunchTutorial;
                    GameAnalyticsSDK.GameAnalytics.NewDesignEvent( "Tutorial:Progress:Tap" );
                    PlayerPrefs.SetInt( "TUTORIAL_STATUS_1", Convert.ToInt32( GlobalVariables.GetTutorialCompleted( 1 ) ) );
                    break;

                case TUTORIAL_TYPES.TUT_BUY_CAPTAIN1:
                    GlobalVariables.captainMenuButtonGO.GetComponent<Button>().interactable = true;
                    GlobalVariables.captainScrollviewGO.vertical = false;
                    GameController.tutorialBuyCaptain1 -= LaunchTutorial;
                    // World position with an offset. For a button at (300, 100, 0) the hand goes
                    // to (325, 150, 0).
                    MoveCursor( GlobalVariables.captainMenuButtonGO.transform.position, 25, 50, false );
                    // Disabling vertical scrolling on the line above keeps the target buy button
                    // in place while the hand points at it. Scrolling is re-enabled in
                    // TUT_BUY_CAPTAIN3.
                    TUT_BUY_CAPTAIN2.tutorialBuyCaptain2 -= LaunchTutorial;
                    TUT_BUY_CAPTAIN2.tutorialBuyCaptain2 += LaunchTutorial;
                    break;

                case TUTORIAL_TYPES.TUT_BUY_CAPTAIN2:
                    TUT_BUY_CAPTAIN2.tutorialBuyCaptain2 -= LaunchTutorial;
                    // After reparenting, the zero vector with offsets 50, 50 in local mode puts
                    // the hand at (50, 50, 0) relative to the buy button, so it follows the
                    // button.
                    SetHandAsChild( GlobalVariables.captainBuyButtonGO );
                    MoveCursor( Vector3.zero, 50, 50, true );
                    Captain.tutorialBuyCaptain3 -= LaunchTutorial;
                    Captain.tutorialBuyCaptain3 += LaunchTutorial;
                    break;

                case TUTORIAL_TYPES.TUT_BUY_CAPTAIN3:
                    Captain.tutorialBuyCaptain3 -= LaunchTutorial;
                    GlobalVariables.captainScrollviewGO.vertical = true;
                    ResetHandPosition();
                    LoadTutorialText( 2 );
                    GlobalVariables.SetTutorialAsCompleted( 2, true );
                    GameController.tutorialBuyCrew1 -= LaunchTutorial;
                    GameController.tutorialBuyCrew1 += LaunchTutorial;
                    // Grants money right after the captain purchase, before the crew step is
                    // armed.
                    GameController.AddMoney( 50, false, false );
                    GameAnalyticsSDK.GameAnalytics.NewDesignEvent( "Tutorial:Progress:CaptainBought" );
                    PlayerPrefs.SetInt( "TUTORIAL_STATUS_2", Convert.ToInt32( GlobalVariables.GetTutorialCompleted( 2 ) ) );
                    break;

                case TUTORIAL_TYPES.TUT_BUY_CREW1:
                    GlobalVariables.crewMenuButtonGO.GetComponent<Button>().interactable = true;
                    GlobalVariables.crewScrollviewGO.vertical = false;
                    GameController.tutorialBuyCrew1 -= LaunchTutorial;
                    MoveCursor( GlobalVariables.crewMenuButtonGO.transform.position, 50, 50, false );
                    TUT_BUY_CREW2.tutorialBuyCrew2 -= LaunchTutorial;
                    TUT_BUY_CREW2.tutorialBuyCrew2 += LaunchTutorial;
                    break;

                case TUTORIAL_TYPES.TUT_BUY_CREW2:
                    TUT_BUY_CREW2.tutorialBuyCrew2 -= LaunchTutorial;
                    SetHandAsChild( GlobalVariables.crewMemberBuyButtonGO );
                    MoveCursor( Vector3.zero, 50, 50, true );
                    Tripulation.tutorialBuyCrew3 -= LaunchTutorial;
                    Tripulation.tutorialBuyCrew3 += LaunchTutorial;
                    break;

                case TUTORIAL_TYPES.TUT_BUY_CREW3:
                    Tripulation.tutorialBuyCrew3 -= LaunchTutorial;
                    GlobalVariables.crewScrollviewGO.vertical = true;
                    ResetHandPosition();
                    LoadTutorialText( 3 );
                    GlobalVariables.SetTutorialAsCompleted( 3, true );
                    // Forces a box on the next drop check and arms the first-box step.
                    GameController.SetBoxDropChance( 100f );
                    Enemy.tutorialFirstBoxDrop1 += LaunchTutorial;
                    GameAnalyticsSDK.GameAnalytics.NewDesignEvent( "Tutorial:Progress:CrewBought" );
                    PlayerPrefs.SetInt( "TUTORIAL_STATUS_3", Convert.ToInt32( GlobalVariables.GetTutorialCompleted( 3 ) ) );
                    break;

                case TUTORIAL_TYPES.TUT_MISSIONS1:
                    Mission.tutorialMission1 -= LaunchTutorial;
                    MoveMissionMenu.tutorialMissions2 -= LaunchTutorial;
                    MoveMissionMenu.tutorialMissions2 += LaunchTutorial;
                    break;

                case TUTORIAL_TYPES.TUT_MISSIONS2:
                    MoveMissionMenu.tutorialMissions2 -= LaunchTutorial;
                    ResetHandPosition();
                    LoadTutorialText( 4 );
                    GlobalVariables.SetTutorialAsCompleted( 4, true );
                    GameAnalyticsSDK.GameAnalytics.NewDesignEvent( "Tutorial:Progress:FirstMission" );
                    PlayerPrefs.SetInt( "TUTORIAL_STATUS_4", Convert.ToInt32( GlobalVariables.GetTutorialCompleted( 4 ) ) );
                    break;

                case TUTORIAL_TYPES.TUT_WAREHOUSE1BOX1:
                    Enemy.tutorialFirstBoxDrop1 -= LaunchTutorial;
                    // Drops are turned off again as soon as the first box appears, so only one box
                    // is shown during the guided step.
                    GameController.SetBoxDropChance( 0f );
                    MoveCursor( new Vector3( 0, 250, 0 ) );
                    CargoBox.tutorialFirstBoxDrop2 -= LaunchTutorial;
                    CargoBox.tutorialFirstBoxDrop2 += LaunchTutorial;
                    break;

                case TUTORIAL_TYPES.TUT_WAREHOUSE1BOX2:
                    CargoBox.tutorialFirstBoxDrop2 -= LaunchTutorial;
                    // The default chance is restored once the first box is collected.
                    GameController.SetBoxDropChance( defaultCargoBoxChance );
                    MoveCursor( new Vector3( 0, -160, 0 ) );
                    LoadTutorialText( 5 );
                    GlobalVariables.SetTutorialAsCompleted( 5, true );
                    // The menu is closed so the popup and the box area are visible. The close
                    // button later raises tutorialFirstBoxDrop3.
                    GlobalVariables.menuGO.CloseMenu();
                    tutorialFirstBoxDrop3 += LaunchTutorial;
                    PlayerPrefs.SetInt( "TUTORIAL_STATUS_5", Convert.ToInt32( GlobalVariables.GetTutorialCompleted( 5 ) ) );
                    break;

                case TUTORIAL_TYPES.TUT_WAREHOUSE1BOX3:
                    tutorialFirstBoxDrop3 -= LaunchTutorial;
                    MoveCursor( new Vector3( 0, -160, 0 ) );
                    Warehouse.tutorialFifthBoxDrop2 -= LaunchTutorial;
                    Warehouse.tutorialFifthBoxDrop2 += LaunchTutorial;
                    break;

                case TUTORIAL_TYPES.TUT_WAREHOUSE5BOX1:
                    break;

                case TUTORIAL_TYPES.TUT_WAREHOUSE5BOX2:
                    Warehouse.tutorialFifthBoxDrop2 -= LaunchTutorial;
                    ResetHandPosition();
                    // Wheel controls are blocked while the popup explains the fifth box. They are
                    // unblocked in TUT_WAREHOUSE5BOX3, or later in TUT_SPINNING4.
                    LoadTutorialText( 35 );
                    GlobalVariables.SetTutorialAsCompleted( 6, true );
                    GlobalVariables.wheelScript.BlockControls( true );
                    tutorialFifthBoxDrop3 += LaunchTutorial;
                    PlayerPrefs.SetInt( "TUTORIAL_STATUS_6", Convert.ToInt32( GlobalVariables.GetTutorialCompleted( 6 ) ) );
                    break;

                case TUTORIAL_TYPES.TUT_WAREHOUSE5BOX3:
                    GameAnalyticsSDK.GameAnalytics.NewDesignEvent( "Tutorial:Progress:Warehouse" );
                    tutorialFifthBoxDrop3 -= LaunchTutorial;
                    // Invoke calls by method name after one second, so renaming
                    // UnblockWheelControls breaks this without a compile error.
                    Invoke( "UnblockWheelControls", 1f );

                    Wheel.tutorialSpinning1 += LaunchTutorial;
                    break;

                case TUTORIAL_TYPES.TUT_SPINNING1:
                    GameAnalyticsSDK.GameAnalytics.NewDesignEvent( "Tutorial:Progress:Roulette_1" );
                    Wheel.tutorialSpinning1 -= LaunchTutorial;
                    LoadTutorialText( 36 );
                    GlobalVariables.SetTutorialAsCompleted( 13, true );
                    // Accept is disabled so the player must reroll first. TUT_SPINNING3 swaps the
                    // two buttons and TUT_SPINNING5 re-enables reroll.
                    GlobalVariables.spinningAcceptPrizeButtonGO.GetComponent<Button>().interactable = false;
                    tutorialSpinning2 += LaunchTutorial;
                    PlayerPrefs.SetInt( "TUTORIAL_STATUS_13", Convert.ToInt32( GlobalVariables.GetTutorialCompleted( 13 ) ) );
                    break;

                case TUTORIAL_TYPES.TUT_SPINNING2:
                    GameAnalyticsSDK.GameAnalytics.NewDesignEvent( "Tutorial:Progress:Roulette_2" );
                    tutorialSpinning2 -= LaunchTutorial;
                    GlobalVariables.SetTutorialAsCompleted( 14, true );
                    SetHandAsChild( GlobalVariables.spinningRerollButtonGO );
                    MoveCursor( Vector3.zero, 50, 50, true );
                    Wheel.tutorialSpinning3 += LaunchTutorial;
                    PlayerPrefs.SetInt( "TUTORIAL_STATUS_14", Convert.ToInt32( GlobalVariables.GetTutorialCompleted( 14 ) ) );
                    break;

                case TUTORIAL_TYPES.TUT_SPINNING3:
                    GameAnalyticsSDK.GameAnalytics.NewDesignEvent( "Tutorial:Progress:Roulette_3" );
                    Wheel.tutorialSpinning3 -= LaunchTutorial;
                    GlobalVariables.spinningAcceptPrizeButtonGO.GetComponent<Button>().interactable = true;
                    GlobalVariables.spinningRerollButtonGO.GetComponent<Button>().interactable = false;
                    GlobalVariables.SetTutorialAsCompleted( 15, true );
                    ResetHandPosition();
                    Wheel.tutorialSpinning4 += LaunchTutorial;
                    PlayerPrefs.SetInt( "TUTORIAL_STATUS_15", Convert.ToInt32( GlobalVariables.GetTutorialCompleted( 15 ) ) );
                    break;

                case TUTORIAL_TYPES.TUT_SPINNING4:
                    GameAnalyticsSDK.GameAnalytics.NewDesignEvent( "Tutorial:Progress:Roulette_4" );
                    Wheel.tutorialSpinning4 -= LaunchTutorial;
                    LoadTutorialText( 37 );
                    GlobalVariables.SetTutorialAsCompleted( 16, true );
                    // Wheel controls are released here in case they were still blocked from the
                    // warehouse steps.
                    GlobalVariables.wheelScript.BlockControls( false );
                    SetHandAsChild( GlobalVariables.spinningAcceptPrizeButtonGO );
                    TreasuresManager.tutorialSpinning5 += LaunchTutorial;
                    PlayerPrefs.SetInt( "TUTORIAL_STATUS_16", Convert.ToInt32( GlobalVariables.GetTutorialCompleted( 16 ) ) );
                    break;

                case TUTORIAL_TYPES.TUT_SPINNING5:
                    GameAnalyticsSDK.GameAnalytics.NewDesignEvent( "Tutorial:Progress:Roulette_5" );
                    TreasuresManager.tutorialSpinning5 -= LaunchTutorial;
                    GlobalVariables.spinningRerollButtonGO.GetComponent<Button>().interactable = true;
                    GlobalVariables.SetTutorialAsCompleted( 17, true );
                    ResetHandPosition();
                    GlobalVariables.eventsManagerGO.Invoke("LaunchEvent", 0f);
                    TreasuresManager.tutorialShop1 += LaunchTutorial;
                    GlobalVariables.shopMenuButtonGO.GetComponent<Button>().interactable = true;
                    PlayerPrefs.SetInt( "TUTORIAL_STATUS_17", Convert.ToInt32( GlobalVariables.GetTutorialCompleted( 17 ) ) );
                    break;

                case TUTORIAL_TYPES.TUT_SHOP1:
                    TreasuresManager.tutorialShop1 -= LaunchTutorial;
                    SetHandAsChild( GlobalVariables.shopMenuButtonGO );
                    GlobalVariables.shopMenuButtonGO.GetComponent<Button>().interactable = true;
                    // The coroutine moves the hand after shortWait (one second), not immediately
                    // as the other local placements do.
                    StartCoroutine( MoveCursorCoroutine( Vector3.zero, 50, 50, true ) );
                    StorefrontData.tutorialShop2 += LaunchTutorial;
                    break;

                case TUTORIAL_TYPES.TUT_SHOP2:
                    StorefrontData.tutorialShop2 -= LaunchTutorial;
                    ResetHandPosition();
                    LoadTutorialText( 9 );
                    GlobalVariables.SetTutorialAsCompleted( 18, true );
                    // Notifies listeners of the gems counter as the last main step completes.
                    if( OnActivateGemsCounterEvent != null ) {
                        OnActivateGemsCounterEvent();
                    }
                    GlobalVariables.missionsButtonGO.SetActive( true );
                    GlobalVariables.inventoryMenuButtonGO.GetComponent<Button>().interactable = true;
                    GameAnalyticsSDK.GameAnalytics.NewDesignEvent( "Tutorial:Progress:Shop" );
                    PlayerPrefs.SetInt( "TUTORIAL_STATUS_18", Convert.ToInt32( GlobalVariables.GetTutorialCompleted( 18 ) ) );
                    break;

                case TUTORIAL_TYPES.TUT_VIDEO1:
                    //flip cursor
                    GlobalVariables.handCursor.transform.GetChild( 0 ).transform.rotation = Quaternion.Euler( new Vector3( 0, 0, 0 ) );
                    // Offsets 0 and -100 place the hand below the video button. For a button at
                    // (200, 400, 0) the hand sits at (200, 300, 0).
                    MoveCursor( GlobalVariables.videoButtonGO.transform.position, 0, -100 );
                    VideoAdsManager.tutorialVideo1 -= LaunchTutorial;
                    VideoAdsManager.tutorialVideo1 += LaunchTutorial;
                    break;

                case TUTORIAL_TYPES.TUT_VIDEO2:
                    VideoAdsManager.tutorialVideo1 -= LaunchTutorial;
                    ResetHandPosition();
                    GlobalVariables.SetTutorialAsCompleted( 7, true );
                    GameAnalyticsSDK.GameAnalytics.NewDesignEvent( "Tutorial:Progress:GoldVideo" );
                    PlayerPrefs.SetInt( "TUTORIAL_STATUS_7", Convert.ToInt32( GlobalVariables.GetTutorialCompleted( 7 ) ) );
                    break;

                // The first-fame step shows text 25 and arms the reset step. Both are armed in
                // Init until flags 9 and 10 are set.
                case TUTORIAL_TYPES.TUT_FIRST_FAME: //fase 100
                    Enemy.tutorialFirstFame -= LaunchTutorial;
                    ResetHandPosition();
                    LoadTutorialText( 25 );
                    GlobalVariables.SetTutorialAsCompleted( 9, true );
                    ResetButton.tutorialReset -= LaunchTutorial;
                    ResetButton.tutorialReset += LaunchTutorial;
                    GameAnalyticsSDK.GameAnalytics.NewDesignEvent( "Tutorial:Progress:Level_100" );
                    PlayerPrefs.SetInt( "TUTORIAL_STATUS_9", Convert.ToInt32( GlobalVariables.GetTutorialCompleted( 9 ) ) );
                    break;

                case TUTORIAL_TYPES.TUT_FIRST_RESET: //hacer primer reset
                    ResetButton.tutorialReset -= LaunchTutorial;
                    // The hand points at the inventory menu button while the first reset text is
                    // shown.
                    SetHandAsChild( GlobalVariables.inventoryMenuButtonGO );
                    MoveCursor( Vector3.zero, 50, 50, true );
                    LoadTutorialText( 26 );
                    GlobalVariables.SetTutorialAsCompleted( 10, true );
                    TUT_ARTIFACTS1.tutorialArtifacts1 += LaunchTutorial;
                    GameAnalyticsSDK.GameAnalytics.NewDesignEvent( "Tutorial:Progress:FirstReset" );
                    PlayerPrefs.SetInt( "TUTORIAL_STATUS_10", Convert.ToInt32( GlobalVariables.GetTutorialCompleted( 10 ) ) );
                    break;

                case TUTORIAL_TYPES.TUT_ARTIFACTS1: //mostrar info de los artefactos
                    TUT_ARTIFACTS1.tutorialArtifacts1 -= LaunchTutorial;
                    ResetHandPosition();
                    SetHandAsChild( GlobalVariables.artifactsMerchantButtonGO );
                    MoveCursor( Vector3.zero, 50, 50, true );
                    ArtifactsManager.tutorialArtifacts2 += LaunchTutorial;
                    break;

                case TUTORIAL_TYPES.TUT_ARTIFACTS2: //comprat el primer artefacte
                    ArtifactsManager.tutorialArtifacts2 -= LaunchTutorial;
                    ResetHandPosition();
                    SetHandAsChild( GlobalVariables.artifactsInventoryButtonGO );
                    MoveCursor( Vector3.zero, 50, 50, true );
                    LoadTutorialText( 27 );
                    GlobalVariables.SetTutorialAsCompleted( 11, true );
                    InventoryManager.tutorialArtifacts3 += LaunchTutorial;
                    PlayerPrefs.SetInt( "TUTORIAL_STATUS_11", Convert.ToInt32( GlobalVariables.GetTutorialCompleted( 11 ) ) );
                    break;

                case TUTORIAL_TYPES.TUT_ARTIFACTS3:
                    InventoryManager.tutorialArtifacts3 -= LaunchTutorial;
                    ResetHandPosition();
                    LoadTutorialText( 28 );
                    GlobalVariables.SetTutorialAsCompleted( 12, true );
                    GameAnalyticsSDK.GameAnalytics.NewDesignEvent( "Tutorial:Progress:Artifacts" );
                    PlayerPrefs.SetInt( "TUTORIAL_STATUS_12", Convert.ToInt32( GlobalVariables.GetTutorialCompleted( 12 ) ) );
                    break;

                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Sets the flag read by GetBlockWheel after shortWait.
    /// </summary>
    private IEnumerator BlockWheel ( bool flag ) {
        yield return shortWait;
        tutorialBlocksWheel = flag;
    }

    private IEnumerator SetCanDrag ( bool flag ) {
        yield return shortWait;
        GlobalVariables.wheelScript.SetCanDrag( flag );
    }

    /// <summary>
    /// Called by name through Invoke in TUT_WAREHOUSE5BOX3.
    /// </summary>
    private void UnblockWheelControls () {
        GlobalVariables.wheelScript.BlockControls( false );
    }

    /// <summary>
    /// Returns the flag that only BlockWheel sets. It is false until that coroutine runs.
    /// </summary>
    public bool GetBlockWheel () {
        return tutorialBlocksWheel;
    }

    //TUTORIAL FUNCTIONS
    public void LoadTutorialText ( int index ) {
        // The text comes from the localisation table by index. Index values are the numbers passed
        // in each case, such as 1, 25 or 37.
        string aux = LM.GetText( GlobalConstants.T_TUTORIAL, index );
        // Converts a literal backslash-n pair in the stored text into a real line break. For
        // example, "Tap\nhere" with a literal backslash becomes two lines.
        aux = aux.Replace( "\\n", "\n" );
        tutorialText.text = aux;
        ShowTutorialScreen();
    }

    /// <summary>
    /// The close button is disabled at once in both directions. When showing, it becomes clickable
    /// only after the coroutine's longWait (two seconds), so a quick tap cannot dismiss the popup.
    /// Hiding moves the popup to y -3000 instead of deactivating it.
    /// </summary>
    public void ShowTutorialScreen ( bool flag = true ) {
        closeButton.interactable = false;
        if( flag ) {
            StartCoroutine( ActivateCloseButton( true, 2 ) );
            GlobalVariables.tutorialPopup.transform.position = new Vector3( 0, 0, 0 );
        }
        else {
            StartCoroutine( ActivateCloseButton( false, 0 ) );
            GlobalVariables.tutorialPopup.transform.position = new Vector3( 0, -3000, 0 );
        }
    }

    /// <summary>
    /// Always waits longWait (two seconds) before applying the flag, so a hide followed by a show
    /// within two seconds leaves two coroutines running. The one that finishes last decides the
    /// button state.
    /// </summary>
    private IEnumerator ActivateCloseButton ( bool flag = true, float time = 0 ) {
        yield return longWait;
        if( flag ) {
            closeButton.interactable = true;
        }
        else {
            closeButton.interactable = false;
        }
    }

    /// <summary>
    /// Adds the offsets to x and y and keeps z. In local mode the result is relative to the hand's
    /// current parent, so SetHandAsChild must be called first for button-relative placement.
    /// </summary>
    public void MoveCursor ( Vector3 position, float offsetX = 0, float offsetY = 0, bool isLocal = false ) {
        if( isLocal ) {
            GlobalVariables.handCursor.transform.localPosition = new Vector3( position.x + offsetX, position.y + offsetY, position.z );
        }
        else {
            GlobalVariables.handCursor.transform.position = new Vector3( position.x + offsetX, position.y + offsetY, position.z );
        }
    }

    /// <summary>
    /// Same placement as MoveCursor, delayed by shortWait. It must be started with StartCoroutine,
    /// because calling it directly does nothing.
    /// </summary>
    public IEnumerator MoveCursorCoroutine ( Vector3 position, float offsetX = 0, float offsetY = 0, bool isLocal = false ) {
        yield return shortWait;

        if( isLocal ) {
            GlobalVariables.handCursor.transform.localPosition = new Vector3( position.x + offsetX, position.y + offsetY, position.z );
        }
        else {
            GlobalVariables.handCursor.transform.position = new Vector3( position.x + offsetX, position.y + offsetY, position.z );
        }
    }

    /// <summary>
    /// Restores the original parent before moving the hand, so the off-screen position is not
    /// relative to a button that may move.
    /// </summary>
    public void ResetHandPosition () {
        SetHandAsChild( handOriginalParent );
        // World position (800, -3000, 0) is where the hand rests between steps that do not point
        // at anything.
        GlobalVariables.handCursor.transform.position = new Vector3( 800, -3000, 0 );
        // A 180 degree turn on z undoes the upright rotation that TUT_VIDEO1 applies to the child
        // graphic.
        GlobalVariables.handCursor.transform.GetChild( 0 ).transform.rotation = Quaternion.Euler( new Vector3( 0, 0, 180 ) );
    }

    /// <summary>
    /// The world-position-stays default of SetParent keeps the hand where it is on screen. The
    /// local placement that follows moves it next to the new parent.
    /// </summary>
    public void SetHandAsChild ( GameObject parent ) {
        GlobalVariables.handCursor.transform.SetParent( parent.transform );
    }
}
