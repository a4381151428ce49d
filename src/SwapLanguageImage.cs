/*
 * Sets originalImage's sprite once at Start: sprite_spanish for Spanish, sprite_english for every
 * other language.
 */
using UnityEngine;

public class SwapLanguageImage : MonoBehaviour
{
	public UnityEngine.UI.Image originalImage;
	public Sprite sprite_spanish;
	public Sprite sprite_english;
	
	void Start() {

		if(LM.selectedLanguage == LM.LANGUAGES.SPANISH) {
			originalImage.sprite = sprite_spanish;
		} else {
			originalImage.sprite = sprite_english;
		}
	}
}
