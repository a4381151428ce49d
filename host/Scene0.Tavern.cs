// Scene 0's tavern part: the tavern button and the tavern prefab it loads by path, with its three boss
// posters, the screen that enlarges the chosen one (fight, fight again for gems, back) and the quit button.
using UnityEngine;
using UnityEngine.UI;
using static Host;

public static partial class Scene0
{
    static partial void Tavern()
    {
        Add<Button>(Top + "/TavernButton");
        Add<S_InstantiateTavern>(Top + "/TavernButton");

        var p = Prefab("Tavern");
        p.AddComponent<S_TavernController>();
        for (int id = 0; id < S_TavernController.NUMBER_BOSSES; id++)
            Poster("Scroll View/Viewport/Content/WantedPoster " + id, p, id);
        Add<Image>("BossSelectedScreen/Background", p);
        Poster("BossSelectedScreen/WantedPoster_Big", p, -1);
        Add<Button>("BossSelectedScreen/ButtonFight", p);
        Label("BossSelectedScreen/ButtonFightWithGems/Text", "", p);
        Add<Button>("BossSelectedScreen/ButtonFightWithGems", p);
        Add<Button>("BossSelectedScreen/ButtonBack", p);
        Label("BossSelectedScreen/WarningText", "", p);
        Add<Button>("ButtonBack", p);
        FillTree(p);
        Resources.Register("Prefabs/Shichibukai/Tavern/Tavern", p);
    }

    // A poster: child 0 its picture, child 1 its five texts, the button that selects it and the cross of a defeat.
    static void Poster(string path, GameObject under, int id)
    {
        var poster = Add<S_WantedPoster>(path, under);
        poster.id = id;
        Add<Image>(path + "/Poster", under);
        foreach (var t in new[] { "DeadOrAlive", "Name", "Surname", "Reward", "Level" }) Label(path + "/Texts/" + t, "", under);
        poster.selectBossButton = Add<Button>(path + "/SelectBossButton", under);
        Add<Image>(path + "/SelectBossButton", under);
        Obj(path + "/Cross", under);
    }
}
