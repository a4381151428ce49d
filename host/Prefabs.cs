// The prefabs: templates kept out of the scene, those the code loads by Resources path registered there,
// the others handed to the inspector fields that point at them.
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using static Host;

public static class Prefabs
{
    public static GameObject InternetPopup, GoldScreen, Enemy, DamageText;

    public static void Register()
    {
        InternetPopup = Prefab("InternetPopup");
        InternetPopup.AddComponent<InternetPopup>();
        GoldScreen = Prefab("GoldScreen");
        Label("MoneyInfo", "", GoldScreen);
        Add<Button>("Button", GoldScreen);
        Enemy = Prefab("Enemy");
        Enemy.AddComponent<SpriteRenderer>();
        Enemy.AddComponent<SkeletonAnimation>();
        Enemy.AddComponent<Enemy>();
        DamageText = Prefab("DamageText");
        DamageText.AddComponent<Text>();
        DamageText.AddComponent<TextDamage>();
        var cargoBox = Prefab("CargoBox");
        cargoBox.AddComponent<CargoBox>();
        cargoBox.AddComponent<BoxCollider2D>();
        foreach (var p in new[] { InternetPopup, GoldScreen, Enemy, DamageText, cargoBox }) FillTree(p);
        Resources.Register("Prefabs/CargoBox", cargoBox);
    }
}
