/*
 * Fills the attached Text once, at Start, from LM.GetText(stringID, textID).
 */
using UnityEngine;
using UnityEngine.UI;

public class GetText : MonoBehaviour
{
	public int textID;
	public string stringID;

	void Start () {
		GetComponent<UnityEngine.UI.Text>().text = LM.GetText(stringID, textID);
	}
}
