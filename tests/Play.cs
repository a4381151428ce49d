// What every job test does: a new save folder, a fresh process state, typed commands with their output.
using System;
using System.IO;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Play
{
    public static string Run(params string[] lines)
    {
        var was = Console.Out; var w = new StringWriter();
        Console.SetOut(w);
        try { foreach (var l in lines) Host.Command(l); } finally { Console.SetOut(was); }
        return w.ToString();
    }
    public static string Text(string path) => Host.Find(path).GetComponent<Text>().text;
    public static string NewSave() { var d = Path.Combine(Path.GetTempPath(), "host-" + Guid.NewGuid().ToString("N")); Directory.CreateDirectory(d); return d; }
    // A new process: the game's static lists and values outlive a start in one process.
    public static void Fresh() { DataManager.DataObjects.Clear(); DataManager.ReseteableObjects.Clear(); GameController.money = 0; LevelController.worldLevel = 1; }
    // Starts the game on a new save (or the given one) and waits until it has loaded.
    public static string Start(string save = null) { Fresh(); Host.Start(save ?? NewSave()); return Run("wait 3"); }
    public static void Taps(int taps) { for (int i = 0; i < taps; i++) Run("tap", "wait 0.1"); }
}
