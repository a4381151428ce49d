// What every job test does: a new save folder, a fresh process state, typed commands with their output.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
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
    // A new process: every static of the game's starts again from its initial value (events, lists, bonuses, references),
    // as read once before any start.
    static readonly List<(FieldInfo field, object value)> initial = Initial();
    static List<(FieldInfo, object)> Initial()
    {
        var list = new List<(FieldInfo, object)>();
        foreach (var t in typeof(GameController).Assembly.GetTypes())
        {
            if (t.ContainsGenericParameters) continue;
            RuntimeHelpers.RunClassConstructor(t.TypeHandle);
            foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (!f.IsLiteral && !f.IsInitOnly) list.Add((f, Copy(f.GetValue(null))));
        }
        return list;
    }
    static object Copy(object v)
    {
        if (v is Array a) return a.Clone();
        if (v != null && !(v is UnityEngine.Object) && v.GetType().Assembly == typeof(GameController).Assembly && v.GetType().GetConstructor(Type.EmptyTypes) != null) return Activator.CreateInstance(v.GetType());
        if (!(v is IEnumerable e) || v is string || !v.GetType().IsGenericType) return v;
        var copy = Activator.CreateInstance(v.GetType());
        var add = v.GetType().GetMethod("Add");
        foreach (var item in e)
            if (v is IDictionary) { var k = item.GetType(); add.Invoke(copy, new[] { k.GetProperty("Key").GetValue(item), k.GetProperty("Value").GetValue(item) }); }
            else add.Invoke(copy, new[] { item });
        return copy;
    }
    public static void Fresh() { foreach (var (f, v) in initial) f.SetValue(null, Copy(v)); }
    // Starts the game on a new save (or the given one) with known rolls, and waits until it has loaded.
    public static string Start(string save = null) { Fresh(); UnityEngine.Random.InitState(12345); Host.Start(save ?? NewSave()); return Run("wait 3"); }
    // A save (new, or the given one) with every tutorial step done, for tests that start past the tutorial.
    public static string TutorialDone(string save = null)
    {
        UnityEngine.Engine.SaveDir = save ??= NewSave();
        for (int i = 0; i < Global.GlobalVariables.GetTutorialStatusLength(); i++) UnityEngine.PlayerPrefs.SetInt("TUTORIAL_STATUS_" + i, 1);
        UnityEngine.PlayerPrefs.Save();
        return save;
    }
    // Waits for the event chest's next flight, taps it halfway across the screen, and gives what it opens a second.
    public static string TapFlyingChest()
    {
        var flight = Host.Find("Game/Events/EventChest").GetComponent<UnityEngine.Animation>();
        for (int i = 0; i < 400 && !flight.isPlaying; i++) Run("wait 0.5");
        return Run("wait 3", "tap Game/Events/EventChest", "wait 1");
    }
    public static void Taps(int taps) { for (int i = 0; i < taps; i++) Run("tap", "wait 0.1"); }
}
