/*
 * Shows one floating damage label: Init sets its text, color and size, tweens it up to a random x
 * at height 100, and a coroutine then fades it out.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine.UI;

public class TextDamage : MonoBehaviour
{
	private Text damageText;
	private Transform tr;
	private WaitForSeconds shortWait = new WaitForSeconds(.1F);

	public Color critColor;

	void Start() {
		damageText = gameObject.GetComponent<Text>();

		tr = gameObject.transform;
	}

	/// <summary>
	/// Components are fetched again here because Init can run before Start. activeTexts sets the z
	/// depth, e.g. 3 active texts gives z 2.
	/// </summary>
	public void Init(bool isCrit, string damage, int activeTexts) {
		damageText = gameObject.GetComponent<Text>();
		
		tr = gameObject.transform;

		// The integer overload gives a whole number from -100 to 99.
		float posX =  Random.Range(-100, 100);

		damageText.text = string.Empty;
		damageText.fontSize = 30;
		tr.localPosition = new Vector3(0, -51, activeTexts - 1);

		transform.DOLocalMove(new Vector3(posX, 100), 1).SetEase(Ease.OutCubic);


		damageText.text = damage;

		// Critical hits get critColor, size 45 and a 2 second rise.
		if (isCrit) {
			damageText.color = critColor;
			damageText.fontSize = 45;

			// The 1 second rise started above stops, so only this one moves the text.
			transform.DOKill();
			transform.DOLocalMove(new Vector3(posX, 100), 2).SetEase(Ease.OutCubic);
			// A zero duration sets alpha at once; the fade starts in SetAlphaToText.
			damageText.CrossFadeAlpha(2, 0, false);
		} else {
			damageText.color = Color.white;

			transform.DOLocalMove(new Vector3(posX, 100), 1).SetEase(Ease.OutCubic);
			damageText.CrossFadeAlpha(1, 0, false);
		}

		StartCoroutine(SetAlphaToText());
	}


	/// <summary>
	/// Waits 0.1 s, then fades alpha to 0 over 1 s.
	/// </summary>
	IEnumerator SetAlphaToText() {
		yield return shortWait;

		damageText.CrossFadeAlpha(0, 1, false);
	}
}
