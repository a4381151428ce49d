/*
 * Shows GameController's damage value in a UI text, refreshed every half second.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpdateDamage : MonoBehaviour {
    /// <summary>
    /// Must be exactly "DPS" or "DPT"; any other value leaves the text unchanged.
    /// </summary>
    public string type;
    public Text text;

    // Use this for initialization
    private void Start() {
        ActualizeText();
        // The first repeat waits 0.5 seconds, so the direct call above fills the label
        // immediately.
        InvokeRepeating("ActualizeText", 0.5f, 0.5f);
    }

    private void ActualizeText() {
        if (type == "DPS") {
            text.text = Utils.ParseNumber(GameController.dps) + " DPS";
        }
        else if (type == "DPT") {
            text.text = Utils.ParseNumber(GameController.dpt) + " DPT";
        }
    }
}
