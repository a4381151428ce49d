// Stand-in for the Reporter plug-in (the in-game log viewer): nothing is drawn; showing it prints a line.
using UnityEngine;

public class Reporter : MonoBehaviour
{
    public void doShow()
    {
        Debug.Log("[Reporter] shown");
    }
}
