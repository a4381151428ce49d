/*
 * Shows the event-point total in this object's Text, formatted by Utils.ParseNumber, and listens
 * to BackEndManager.OnEventPointsUpdate only while enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

public class EventPointsText : MonoBehaviour 
{
    Text pointsText;
    // Use this for initialization
    void Start () 
    {
        pointsText = gameObject.GetComponent<Text> ();
    }

    void UpdateText(int points)
    {
        if (pointsText != null)
        {
            pointsText.text = Utils.ParseNumber(points);
        }
        else
        {
            // Without a Text component the handler detaches itself, so later events skip this
            // object.
            BackEndManager.OnEventPointsUpdate -= UpdateText;
        }
    }

    void OnEnable () 
    {
        BackEndManager.OnEventPointsUpdate += UpdateText;
    }

    void OnDisable () 
    {
        BackEndManager.OnEventPointsUpdate -= UpdateText;
    }
}
