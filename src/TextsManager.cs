/*
 * Shows floating damage numbers in battle using a FastPool of DamageText prefabs parented to
 * TextCanvas. Start loads the prefab, gets its pool and prewarms 50 clones off-screen.
 * InstantiateText takes a clone, writes the formatted damage, sets outline colour and icon by hit
 * type, tweens it 200 units up with random sideways drift, hands it back to the pool when the tween
 * ends, and a coroutine starts the fade after 0.1s.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;

public class TextsManager : MonoBehaviour 
{
	public enum TYPE
	{
		NORMAL_HIT,
		BLOCK_HIT,
		WEAK_SPOT_HIT
	}

	private GameObject textPrefab;
	private GameObject parentCanvas;
	
	private FastPool fastPool;
	
	/// <summary>
	/// Sized by poolSize; a const is known when compiling, so it can be used here before its
	/// declaration.
	/// </summary>
	private GameObject[] textClones = new GameObject[poolSize];
	public Sprite clockSprite;

	private const int poolSize = 50;

	/// <summary>
	/// Cached so each text does not allocate a new wait object.
	/// </summary>
	private WaitForSeconds shortWait = new WaitForSeconds (0.1f);
	// Use this for initialization
	void Start ()
	{
		parentCanvas = gameObject.transform.FindChild ("TextCanvas").gameObject;
		
		textPrefab = Resources.Load ("Prefabs/Shichibukai/DamageText") as GameObject;
		fastPool = FastPoolManager.GetPool(textPrefab, true);
		
		CreateObjects ();
	}

	#region Public Methods
	public void InstantiateText(double damage, Vector3 _position, TYPE _type)
	{
		GameObject textClone = fastPool.FastInstantiate (parentCanvas.transform);
		
		Text textToInstantiate = textClone.GetComponent <Text> ();
		Outline textOutline = textClone.GetComponent <Outline> ();
		// Every pooled clone needs an IconImage child with an Image component.
		Image textIcon = textClone.transform.FindChild ("IconImage").GetComponent <Image> ();
		Color iconColor = textIcon.color;
		
		textToInstantiate.text = Utils.ParseNumber (damage);
		
		textToInstantiate.transform.localPosition = _position;

		// A zero-duration fade snaps alpha back to 1, because a reused clone may still be faded
		// out from its last use.
		textToInstantiate.CrossFadeAlpha (1, 0, false);
		textIcon.CrossFadeAlpha (1, 0, false);
		
		// Floating texts ignore raycasts so they never block taps on the battle UI.
		textIcon.raycastTarget = false;
		textToInstantiate.raycastTarget = false;

		switch (_type)
		{
		// Only BLOCK_HIT shows the icon, with clockSprite; the other cases hide it through alpha 0
		// and only change the outline colour.
		case TYPE.NORMAL_HIT:
			textToInstantiate.color = Color.white;
			textOutline.effectColor = Color.black;
			iconColor.a = 0;
			textIcon.color = iconColor;
			break;
			
		case TYPE.BLOCK_HIT:
			textToInstantiate.color = Color.white;
			textOutline.effectColor = Color.blue;
			iconColor.a = 1;
			textIcon.color = iconColor;
			textIcon.sprite = clockSprite;
			break;

		case TYPE.WEAK_SPOT_HIT:
			textToInstantiate.color = Color.white;
			textOutline.effectColor = Color.red;
			iconColor.a = 0;
			textIcon.color = iconColor;
			break;

		default:
			textToInstantiate.color = Color.white;
			textOutline.effectColor = Color.black;
			iconColor.a = 0;
			textIcon.color = iconColor;
			break;
		}
		
		// Example: with _position.x 300 the text drifts to an x between 200 and 400 while rising
		// to _position.y plus 200 over 1s.
		float x = Random.Range (_position.x - 100, _position.x + 100); 
		
		textClone.transform.DOLocalMove (new Vector3 (x,
		                                              _position.y + 200, 0), 1).SetEase (Ease.OutCubic).OnComplete (
		delegate ()
		{
			fastPool.FastDestroy (textClone);
		});
		
		StartCoroutine (SetAlphaToText (textToInstantiate, textIcon));
	}
	
	private IEnumerator SetAlphaToText(Text text, Image img)
	{

		yield return shortWait;
		
		// Both fades run for 1s after the 0.1s wait.
		text.CrossFadeAlpha (0, 1f, false);
		img.CrossFadeAlpha (0, 1f, false);
		
		text.gameObject.transform.localPosition = new Vector3 (-2000f, 0, 0);
	}

	#endregion
	
	#region FastPooling System
	public void CreateObjects()
	{
		for (int i = 0; i < poolSize; i++)
		{
			// References are kept so DestroyObjects can hand the same 50 clones back to the pool.
			textClones[i] = fastPool.FastInstantiate(parentCanvas.transform);
			textClones[i].transform.position = new Vector3(-2000, 0, 0);
		}
	}

	public void DestroyObjects()
	{
		for (int i = 0; i < poolSize; i++)
		{
			FastPool textPool = FastPoolManager.GetPool (textPrefab, true);
			textPool.FastDestroy (textClones[i]);
		}
	}
	#endregion
}
