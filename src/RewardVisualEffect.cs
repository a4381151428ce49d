/*
 * Plays reward animations from pooled sprites that Start creates: 3 gems, 4 boxes and 3 coins.
 * Start also caches the target positions. StartEffect resets up to quantity items of one kind at a
 * fixed origin and tweens them to the matching counter, shrinking and then fading them. Pools and
 * positions are static, so StartEffect depends on Start having run first.
 */
using UnityEngine;
using DG.Tweening;

public class RewardVisualEffect : MonoBehaviour {

	public enum TYPE {
		GEMS,
		BOXES,
		COINS
	}

	[Header("Prefabs")]
	public GameObject gemInstance;
	public GameObject cargoBoxInstance;
	public GameObject coinInstance;

	public Transform gemsCounterTransform;
	[Header("Esta en: Menu/UI/Bottom/Skills/")]
	public Transform skillCanvasTransform;
	public Transform coinCounterTransform;

	private static GameObject thisGO;
	private static TYPE type;
	private static Vector3 destination;
	private static Vector3 origin;

	private static Vector3 gemsCounterPosition;
	private static Vector3 warehousePosition;
	private static Vector3 coinCounterPosition;

	private static GameObject[] gemsArray = new GameObject[3];
	private static GameObject[] cargoBoxArray = new GameObject[4];
	private static GameObject[] coinsArray = new GameObject[3];

	/// <summary>
	/// Each run resets items to these scales, because the previous run's tween left them shrunk.
	/// </summary>
	private static Vector3 boxOriginalScale = new Vector3(2,2,2);
	private static Vector3 gemOriginalScale = new Vector3(1, 1, 1);
	private static Vector3 coinOriginalScale = new Vector3(3, 3, 3);

	private static bool hasEffectFinished = true;
	private static WaitForSeconds resetWait = new WaitForSeconds(3.9f);

	private static int quantity;

	private static Color gemAlpha_0;
	private static Color gemAlpha_1;
	private static Color boxAlpha_0;
	private static Color boxAlpha_1;

	void Start () {
		// Every run launches items from this fixed world point, not from where the reward was
		// earned.
		origin = new Vector3(0, 60, 0);
		destination = new Vector3(0, 0, 0);

		thisGO = this.gameObject;

		gemsCounterPosition = gemsCounterTransform.position;
		// Targets are captured once here, so later moves of these transforms are not followed.
		warehousePosition = skillCanvasTransform.position;
		coinCounterPosition = coinCounterTransform.position;

		for(int i = 0; i < gemsArray.Length; i++) {
			gemsArray[i] = Instantiate(gemInstance);
		}

		for(int i = 0; i < cargoBoxArray.Length; i++) {
			cargoBoxArray[i] = Instantiate(cargoBoxInstance);
		}

		for(int i = 0; i < coinsArray.Length; i++) {
			coinsArray[i] = Instantiate(coinInstance);
		}
	}

	/// <summary>
	/// Requests above the pool size are clamped, so 10 gems animate only 3; a quantity of 0 or less
	/// animates nothing.
	/// </summary>
	public static void StartEffect(TYPE _type, int _quantity) {
		float duration = 0.8f;
		float delay = 0.6f;
		quantity = _quantity;
		type = _type;
		switch(type) {
		case TYPE.GEMS:
			if(quantity > gemsArray.Length)
				quantity = gemsArray.Length;

			for(int i = 0; i < quantity; i++) {
				gemsArray[i].transform.localScale = gemOriginalScale;
				gemsArray[i].transform.position = origin;
				// A zero-length DOColor restores full white opacity, undoing the last run's fade
				// before the item shows again.
				gemsArray[i].GetComponent<SpriteRenderer>().material.DOColor(Color.white, 0);
			}
			destination = gemsCounterPosition;
			for(int i = 0; i < quantity; i++) {
				// Items are staggered 0.1 s apart after a 1 s wait. Gem 0 moves from 1.0 to 1.8 s
				// and then fades from 1.8 to 2.6 s; gem 2 starts at 1.2 s.
				delay = 1 + (i/10f);
				gemsArray[i].transform.DOScale(0.2f, duration).SetDelay(delay);
				gemsArray[i].transform.DOMove(new Vector3(destination.x, destination.y), duration).SetDelay(delay);
				gemsArray[i].GetComponent<SpriteRenderer>().material.DOFade(0,duration).SetDelay(duration  + delay);
			}
			break;
		case TYPE.BOXES:
			if(quantity > cargoBoxArray.Length)
				quantity = cargoBoxArray.Length;

			for(int i = 0; i < quantity; i++) {
				cargoBoxArray[i].transform.localScale = boxOriginalScale;
				cargoBoxArray[i].transform.position = origin;
				cargoBoxArray[i].GetComponent<SpriteRenderer>().material.DOColor(Color.white, 0);
			}
			destination = warehousePosition;
			for(int i = 0; i < quantity; i++) {
				// Boxes are spaced twice as far apart: box 3 starts at 1 + 0.3 × 2 = 1.6 s.
				delay = 1 + (i/10f) * 2;
				// Boxes only halve from scale 2 to 1, while gems end at 0.2 and coins at 0.5.
				cargoBoxArray[i].transform.DOScale(1, duration).SetDelay(delay);
				cargoBoxArray[i].transform.DOMove(new Vector3(destination.x, destination.y), duration).SetDelay(delay);
				cargoBoxArray[i].GetComponent<SpriteRenderer>().material.DOFade(0,duration).SetDelay(duration  + delay);
			}
			break;
		case TYPE.COINS:
			if(quantity > coinsArray.Length)
				quantity = coinsArray.Length;
			
			for(int i = 0; i < quantity; i++) {
				coinsArray[i].transform.localScale = coinOriginalScale;
				coinsArray[i].transform.position = origin;
				coinsArray[i].GetComponent<SpriteRenderer>().material.DOColor(Color.white, 0);
			}
			destination = coinCounterPosition;
			for(int i = 0; i < quantity; i++) {
				delay = 1 + (i/10f);
				coinsArray[i].transform.DOScale(0.5f, duration).SetDelay(delay);
				coinsArray[i].transform.DOMove(new Vector3(destination.x, destination.y), duration).SetDelay(delay);
				coinsArray[i].GetComponent<SpriteRenderer>().material.DOFade(0, duration).SetDelay(duration + delay);
			}
			break;
		default:
			break;
		}
	}
}
