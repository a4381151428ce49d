/*
 * Awake loads one of two language XML assets into a shared static document and records the choice
 * in PlayerPrefs. The choice comes from a forced inspector value, a saved preference or the system
 * language. GetText then searches the cached "pantalla" elements, so it needs Awake to have run
 * first.
 */
using UnityEngine;
using System.Xml;

public class LM : MonoBehaviour {

	public enum LANGUAGES {
		SPANISH,
		ENGLISH
	}

	[Header("Language XMLs")]
	public TextAsset xmlEspañol;
	public TextAsset xmlIngles;

	[Header("Options")]
	public bool forceLanguage;
	public LANGUAGES language;

	private static XmlDocument xmlDoc;
	public static XmlDocument XMLDoc {
		get {return xmlDoc;}
	}
	public static LANGUAGES selectedLanguage;

	static XmlNodeList screensList;

	void Awake() {
		xmlDoc = new XmlDocument();
		if(forceLanguage == false) {
			// A saved choice wins over the system language, and a stored int outside the enum
			// still loads the English text.
			if(PlayerPrefs.HasKey(Global.GlobalConstants.LANGUAGE_SELECTED))  {
				switch((LANGUAGES)PlayerPrefs.GetInt(Global.GlobalConstants.LANGUAGE_SELECTED)) {
				case LANGUAGES.ENGLISH:
					xmlDoc.LoadXml(xmlIngles.text);
					break;
				case LANGUAGES.SPANISH:
					xmlDoc.LoadXml(xmlEspañol.text);
					break;
				default:
					xmlDoc.LoadXml(xmlIngles.text);
					break;
				}
			} else {
				// On first run a Spanish system gets Spanish and any other language, Unknown
				// included, gets English. The choice is saved, so later launches take the branch
				// above.
				switch(Application.systemLanguage) {
				case SystemLanguage.English:
					PlayerPrefs.SetInt(Global.GlobalConstants.LANGUAGE_SELECTED, (int)LANGUAGES.ENGLISH);
					xmlDoc.LoadXml(xmlIngles.text);
					break;
				case SystemLanguage.Spanish:
					PlayerPrefs.SetInt(Global.GlobalConstants.LANGUAGE_SELECTED, (int)LANGUAGES.SPANISH);
					xmlDoc.LoadXml(xmlEspañol.text);
					break;
				case SystemLanguage.Unknown:
					PlayerPrefs.SetInt(Global.GlobalConstants.LANGUAGE_SELECTED, (int)LANGUAGES.ENGLISH);
					xmlDoc.LoadXml(xmlIngles.text);
					break;
				default:
					PlayerPrefs.SetInt(Global.GlobalConstants.LANGUAGE_SELECTED, (int)LANGUAGES.ENGLISH);
					xmlDoc.LoadXml(xmlIngles.text);
					break;
				}
			}
		} else {
			switch(language) {
			case LANGUAGES.ENGLISH:
				PlayerPrefs.SetInt(Global.GlobalConstants.LANGUAGE_SELECTED, (int)LANGUAGES.ENGLISH);
				xmlDoc.LoadXml(xmlIngles.text);
				break;
			case LANGUAGES.SPANISH:
				PlayerPrefs.SetInt(Global.GlobalConstants.LANGUAGE_SELECTED, (int)LANGUAGES.SPANISH);
				xmlDoc.LoadXml(xmlEspañol.text);
				break;
			default:
				PlayerPrefs.SetInt(Global.GlobalConstants.LANGUAGE_SELECTED, (int)LANGUAGES.ENGLISH);
				xmlDoc.LoadXml(xmlIngles.text);
				break;
			}
		}

		// Every path above either found this key or wrote it, so selectedLanguage is set on each
		// Awake.
		if(PlayerPrefs.HasKey(Global.GlobalConstants.LANGUAGE_SELECTED)) {
			selectedLanguage = (LANGUAGES)PlayerPrefs.GetInt(Global.GlobalConstants.LANGUAGE_SELECTED);
		}

		screensList = xmlDoc.GetElementsByTagName("pantalla");
	}

	public static string GetText(string screen, int id) {
		string textToFind = string.Empty;
		// Takes the first screen with a matching id and its first child with a matching id;
		// GetText("menu", 3) compares child ids with "3". If no screen matches or the child is
		// missing, the result stays empty and is logged.
		for(int i = 0; i < screensList.Count; i++) {
			XmlNode node = screensList[i];
			if(node.Attributes["id"].Value == screen) {
				XmlNodeList childNodes = node.ChildNodes;
				for(int j = 0; j < childNodes.Count; j++) {
					if(childNodes[j].Attributes["id"].Value == id.ToString()) {
						textToFind = childNodes[j].InnerText;
						break;
					}
				}
				break;
			}
		}

		if(textToFind == string.Empty) {
			Debug.Log("[LM] Texto no encontrado: " + screen + ": " + id);
		}

		return textToFind;
	}

}
