using UnityEngine;
using UnityEngine.UI;

// Para usar esta clase, en los componentes de texto con este script,
// en la primera casilla, poner la pagina de la que va a leer y en la segunda casilla
// la id correspondiente que nosotros pondremos en el XML

public class LanguageText : MonoBehaviour {

	public string SCREEN;
	public int ID;

	public string extraCharacters = string.Empty;

	void Awake() {
		if(SCREEN == string.Empty) {
			Debug.Log("!!!!!Falta indicar el nombre de la SCREEN en: " + gameObject.name + "!!!!!!");
		}
		GetComponent<Text>().text = LM.GetText(SCREEN, ID) + this.extraCharacters;
	}
}
