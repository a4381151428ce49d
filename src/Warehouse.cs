using UnityEngine;
using UnityEngine.UI;


using CodeStage.AntiCheat.ObscuredTypes;

public class Warehouse : MonoBehaviour, IData, IReseteable {

	#region DelegateEvents

	public delegate void TutorialFifthBoxDrop1(TutorialManager.TUTORIAL_TYPES index);
	public static event TutorialFifthBoxDrop1 tutorialFifthBoxDrop1;

	public delegate void TutorialFifthBoxDrop2(TutorialManager.TUTORIAL_TYPES index);
	public static event TutorialFifthBoxDrop2 tutorialFifthBoxDrop2;

	public delegate void WarehouseReadyEvent();
	public static event WarehouseReadyEvent OnWarehouseReadyEvent;

	#endregion

	public static Menu menu; // El menu del juego.

	public Button activateButton; // Boton que llama a la ruleta cuando se han cogido las 5 cajas.
	public DamageSystem ds; // Para pausar el juego.
	
	public static int currentBoxes = 0; // Cantidad de cajas que tiene el jugador.
	public static int boxesInWater = 0; // Cantidad de cajas que el jugador tiene en el agua y aun no ha recogido.

	private static GameObject[] boxes = new GameObject[5]; // GameObjects de las cajas que el jugador recoge
	private float secondsSinceLastRoulette;

	void Awake() {
		DataManager.DataObjects.Add(this);
		DataManager.ReseteableObjects.Add(this);
		menu = GameObject.Find("Menu/UI/Bottom/Menu").GetComponent<Menu>();
	}

	void Start () {
		Wheel.OnDestroyEvent += DestroySpinningWheel;

		// Inicializacion de los GameObject y activacion del evento OnClick del boton
		for(int i = 0; i < boxes.Length; i++) { 
			boxes[i] = transform.FindChild("box_" + i).gameObject;
			boxes[i].SetActive(false);
			boxes[i].transform.FindChild("box_halo").gameObject.SetActive(false);
		}
		//Para el boton. Comprobar que se han cogido todas las cajas
		activateButton.onClick.AddListener(() => { CheckButtonTouch(); });
	}

	void OnDestroy() {
		Wheel.OnDestroyEvent -= DestroySpinningWheel;
	}

	#region Manipulacion_Cajas
	// Cuando el jugador toca el boton comprobar que tiene cinco cajas. De ser asi activar el sistema de ruletas.
	private void CheckButtonTouch() {
		if(currentBoxes == boxes.Length) {
			if(Global.GlobalVariables.GetTutorialCompleted(17) == true) {
				if(InternetChecker.IsConnected(true)) {
					SetUpWheelCreation();
				}
			} else {
				SetUpWheelCreation();
			}
		}
	}
	
	//Preparar la creacion de la ruleta.
	public void SetUpWheelCreation() {
		Wheel.isPlayingWheel = true;
		ds.StopGame(true);
		
		AudioManager.instance.MuteSounds(AudioManager.instance.sfxAS, true);
		AudioManager.instance.MuteSounds(AudioManager.instance.wheelAS, false);
		AudioManager.instance.PlayMusic(AudioManager.MUSIC.Spinning);

		if(Global.GlobalVariables.wheelGO == null) {
			Global.GlobalVariables.InstantiateSpinningWheel();
			Wheel.OnFinishedLoading -= SetUpWheelSettings;
			Wheel.OnFinishedLoading += SetUpWheelSettings; 
		} else  {
			SetUpWheelSettings();
		}
	}
	
	private void SetUpWheelSettings() {
		Wheel.OnFinishedLoading -= SetUpWheelSettings;
		Global.GlobalVariables.wheelScript.ResetRotation();
		Global.GlobalVariables.wheelScript.CreatePrizes();
		CreateSpinningWheel();
		if(tutorialFifthBoxDrop2 != null)
			tutorialFifthBoxDrop2(TutorialManager.TUTORIAL_TYPES.TUT_WAREHOUSE5BOX2);
	}
	

	// Funcion que añade una caja al contador
	public static void AddBox() {
		if(currentBoxes < boxes.Length) {
			currentBoxes++;
			boxesInWater--;

			for(int i = 0; i < currentBoxes; i++) {
				boxes[i].SetActive(true);
				boxes[i].GetComponent<Animation>().playAutomatically = false;
			}

			if(currentBoxes == boxes.Length) {
				if(tutorialFifthBoxDrop1 != null)
					tutorialFifthBoxDrop1(TutorialManager.TUTORIAL_TYPES.TUT_WAREHOUSE5BOX1);
				menu.CloseMenu();
				for(int i = 0; i < currentBoxes; i++) {
					boxes[i].GetComponent<Animation>().Play();
					boxes[i].transform.FindChild("box_halo").gameObject.SetActive(true);
				}
			}
		}
	}

	// Resetea la posición de las cajas que contienen las ruletas. Función llamada cuando se termina el minijuego se han completado cinco cajas.
	private void ResetPositions() {
		for(int i = 0; i < boxes.Length; i++) { 
			boxes[i].transform.FindChild("box_halo").gameObject.SetActive(false);
			boxes[i].GetComponent<Animation>().playAutomatically = false;
			boxes[i].GetComponent<Animation>().Stop();
		}
		for(int i = 0; i < boxes.Length; i++) {
			boxes[i].SetActive(false);
		}
		currentBoxes = 0;
	}

	// Mostrar el sistema de ruletas en la pantalla
	private void CreateSpinningWheel() {
		GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Statistics:Roulette:SecondsRoulette", secondsSinceLastRoulette);
		secondsSinceLastRoulette = 0;
		GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Roulette:Rerolls:TotalRoulettes");

		Global.GlobalVariables.wheelScript.ResetRerollCost();
		ResetPositions(); // Resetear las posiciones de las cajas y el contador de cajas
		
		Global.GlobalVariables.wheelScript.ShowSpinningWheel(true);
		Global.GlobalVariables.wheelScript.AnimateCurtains();
	}

	// Destruir el sistema de ruletas al acabar el juego.
	private void DestroySpinningWheel() {
		if(Global.GlobalVariables.wheelGO != null) {
			Global.GlobalVariables.wheelScript = null;
			Destroy(Global.GlobalVariables.wheelGO);
		}
	}

	#endregion

	public void LoadData() {
		currentBoxes = 0;
		bool hasValue = PlayerPrefs.HasKey(Global.GlobalConstants.NUM_BOXES);
		if (hasValue || ObscuredPrefs.HasKey(Global.GlobalConstants.NUM_BOXES)) {
			int savedBoxes = hasValue ? PlayerPrefs.GetInt(Global.GlobalConstants.NUM_BOXES) : ObscuredPrefs.GetInt(Global.GlobalConstants.NUM_BOXES);
			for(int i = 0; i < savedBoxes; i++)
				AddBox();
		} else
			for(int i = 0; i < 4; i++)
				AddBox();

		boxesInWater = 0;

		hasValue = PlayerPrefs.HasKey(Global.GlobalConstants.SECONDS_SINCE_ROULETTE);
		if (hasValue || ObscuredPrefs.HasKey(Global.GlobalConstants.SECONDS_SINCE_ROULETTE)) {
			secondsSinceLastRoulette = hasValue ? PlayerPrefs.GetFloat(Global.GlobalConstants.SECONDS_SINCE_ROULETTE) : ObscuredPrefs.GetFloat(Global.GlobalConstants.SECONDS_SINCE_ROULETTE);
		} else
			secondsSinceLastRoulette = 0;

		if(OnWarehouseReadyEvent != null)
			OnWarehouseReadyEvent();
	}

	public void SaveData() {
		PlayerPrefs.SetInt(Global.GlobalConstants.NUM_BOXES, currentBoxes);
		PlayerPrefs.SetFloat(Global.GlobalConstants.SECONDS_SINCE_ROULETTE, secondsSinceLastRoulette);
	}

	void Update() {
		secondsSinceLastRoulette += Time.deltaTime;
	}

	public void Reset() {
		ResetPositions();
	}
}
