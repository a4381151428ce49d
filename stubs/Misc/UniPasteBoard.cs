// Stand-in for the UniPasteBoard plug-in (the device clipboard): holds the copied text in memory and prints it.
using UnityEngine;

public static class UniPasteBoard
{
    private static string text = "";

    public static void SetClipBoardString(string s)
    {
        text = s;
        Debug.Log("[UniPasteBoard] copied: " + s);
    }

    public static string GetClipBoardString() { return text; }
}
