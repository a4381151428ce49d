// The gem store, the event store and the ship skins, through the host's scene 0, and the rules they rest on.
using System;
using System.Linq;
using System.Reflection;
using Global;
using UnityEngine;
using static Play;
using Xunit;

/// <summary>
/// Exercises the gem store, the event store and the ship skins through Host commands, checking
/// labels, balances, effect totals and the equipped skin. Open clears the static delegates of the
/// store's types, starts past the tutorial and opens the shop, so every test begins on the store
/// screen. Buy clicks a store button and accepts the confirmation. Real-money packs pay only while
/// AppStore.PaidForTests is set, and each test clears it in a finally block. Saved state is checked
/// by writing PlayerPrefs on a save before Open, or by opening the same save twice.
/// </summary>
public class StoreJobs
{
    /// <summary>
    /// Ok is a whole command, given to Run as its own line.
    /// </summary>
    const string Shop = "Menu/UI/Bottom/Menu/ButtonCanvas/button3", Gems = "Menu/UI/Top/Canvas/Gems", Ok = "click BuyConfirmation/ConfirmationScreen/AcceptButton";
    const string Content = "StoreCanvas/InfoContainer/Store/StoreScroller/Content/", Ev = "StoreCanvas/InfoContainer/EventStore/";
    const string Prize = "click " + Ev + "OpenChestScreen/Content/ShowPrizeButton", Sunny = Ev + "SkinsAccordionElement/SkinsStoreScroller/Content/SkinItemContainer(Clone)/";
    const string Oyster = Ev + "SkinsAccordionElement/SkinsStoreScroller/Content/SkinItemContainer(Clone)#2/";

    // As in a new process: the store's static events hold no handlers of earlier starts.
    static void Open(string save = null)
    {
        // Only these types lose their static delegates here, while RewardsJobs clears those of
        // every type.
        foreach (var t in new[] { typeof(StoreController), typeof(StorefrontData), typeof(TrySkin), typeof(SkinItem), typeof(SkinsManager), typeof(DefaultSkinButtonStateController), typeof(EventStoreController), typeof(BackEndManager), typeof(LoginController) })
            foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Where(f => typeof(Delegate).IsAssignableFrom(f.FieldType)))
                f.SetValue(null, null);
        Start(save ?? TutorialDone());
        Run("click " + Shop, "wait 0.2");
    }
    /// <summary>
    /// Returns the host output, so refusals such as Insufficient funds can be checked.
    /// </summary>
    static string Buy(string button) => Run("click " + Content + button + "(Clone)", Ok, "wait 0.5");
    static ShipSkinController Ship => Host.Find("Game").GetComponent<ShipSkinController>();

    [Fact]
    public void GemStore()
    {
        Open();
        // With the network on, the storefront is visible.
        Assert.True(UnityEngine.Object.FindObjectOfType<StorefrontData>().SetVisible);
        var list = Run("show " + Content);
        foreach (var s in new[] { "\"100\"", "\"$0.99\"", "\"6000\"", "\"$39.99\"", "Starter pack", "PowerIdolButton", "\"300\"", "RejuvPotionButton", "\"30\"", "FameButton", "\"50\"", "MoctezumaChestButton", "\"80\"" })
            Assert.Contains(s, list);
        // A new player holds 100 gems.
        Assert.Equal("100", Text(Gems));

        long fame = GameController.GetObtainedFame();
        Buy("FameButton");
        Assert.True(GameController.GetObtainedFame() > fame);
        // Fame costs 50: 100 becomes 50.
        Assert.Equal("50", Text(Gems));

        var skills = UnityEngine.Object.FindObjectsOfType<SkillController>();
        // Every skill goes back to zero elapsed time, so the potion's effect can be seen.
        foreach (var s in skills) Host.Set(s, "timePassed", 0f);
        Buy("RejuvPotionButton");
        // The potion sets each skill's elapsed time to its full cooldown.
        Assert.All(skills, s => Assert.Equal(s.cooldown, (float)typeof(SkillController).GetField("timePassed", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(s)));
        // The potion costs 30: 50 becomes 20.
        Assert.Equal("20", Text(Gems));

        // A real-money pack that is not paid for gives nothing.
        Assert.Contains("not paid", Run("click " + Content + "GemsButton1(Clone)", "wait 0.5"));
        Assert.Equal("20", Text(Gems));

        // Closed, network off and reopened: the internet popup appears and the storefront is
        // hidden.
        Run("click StoreCanvas/InfoContainer/CloseButton", "net off", "wait 0.5", "click " + Shop, "wait 0.2");
        Assert.NotNull(Host.Find("InternetPopup(Clone)"));
        Assert.False(UnityEngine.Object.FindObjectOfType<StorefrontData>().SetVisible);
        Run("quit");
    }

    [Fact]
    public void GemPurchasesAgainstTheBalance()
    {
        Open();
        Assert.Contains("Insufficient funds", Buy("PowerIdolButton"));         // 300 gems, 100 held
        Assert.Equal(1, (int)GameController.GetPowerIdol());
        Assert.Equal("100", Text(Gems));
        Run("click " + Content + "MoctezumaChestButton(Clone)", "click BuyConfirmation/ConfirmationScreen/CancelButton", "wait 0.5");
        Assert.Equal("100", Text(Gems));                                        // cancelled: nothing bought

        AppStore.PaidForTests = true;                                           // only here: a paid pack gives its gems
        // The finally clears the flag even when the assertion fails, so no later purchase is paid.
        try { Assert.Contains("paid", Run("click " + Content + "GemsButton5(Clone)", "wait 1")); }
        finally { AppStore.PaidForTests = false; }
        // The paid pack raises 100 to 2850, which the label shows in thousands.
        Assert.Equal("2.85K", Text(Gems));
        double money = GameController.money;
        Buy("MoctezumaChestButton");
        // At least, not equal: the chest must not lower the gold.
        Assert.True(GameController.money >= money);
        Buy("PowerIdolButton");
        // 2770 gems cover the 300 idol, so its level becomes 2 and its button leaves the list.
        Assert.Equal(2, (int)GameController.GetPowerIdol());
        Assert.Null(Host.Find(Content + "PowerIdolButton(Clone)"));
        Run("quit");
    }

    [Fact]
    public void EventStoreChest()
    {
        var save = TutorialDone();
        // Five skins saved at level 5.
        foreach (var skin in new[] { "BlackOyster", "Dutchman", "Ramen", "Halloween", "Goblin" }) PlayerPrefs.SetInt(skin + "lvl", 5);
        PlayerPrefs.Save();                                                     // Drakkar alone can level: Sunny is not bought
        Open(save);
        // A new player holds 100 event points.
        Assert.Equal("100", Text("Menu/UI/Top/Canvas/EventPoints"));
        // The medium chest costs more than 100, so the opening screen stays hidden.
        Assert.Contains("Insufficient funds", Run("click " + Ev + "Chests/MediumChest", "click " + Ev + "ChestPopUp/Window/BuyButton", "wait 0.5"));
        Assert.False(Host.Find(Ev + "OpenChestScreen").activeInHierarchy);
        Run("click " + Ev + "ChestPopUp/Window/CloseButton");

        double money = GameController.money;
        int pieces = GlobalVariables.skinsDictionary.Values.Sum(s => (int)s.NumPiecesAvailable);
        // The small chest takes all 100 points.
        Run("click " + Ev + "Chests/SmallChest", "click " + Ev + "ChestPopUp/Window/BuyButton", "wait 1");
        Assert.Equal("0", Text("Menu/UI/Top/Canvas/EventPoints"));
        Assert.True(GameController.money > money);
        // Exactly one skin piece is added across all skins, and it goes to Drakkar.
        Assert.Equal(pieces + 1, GlobalVariables.skinsDictionary.Values.Sum(s => (int)s.NumPiecesAvailable));
        Assert.Equal(1, (int)GlobalVariables.skinsDictionary[SkinsManager.SKINS_ID.DRAKKAR_ID].NumPiecesAvailable);
        // Each ShowPrizeButton click reveals the next prize in turn: gold, fame, a skin piece, a
        // rare treasure; the fifth click closes the screen.
        Run(Prize, "wait 1");
        Assert.Contains("Gold", Text(Ev + "OpenChestScreen/Content/ItemName"));
        Run(Prize, "wait 1");
        Assert.Contains("Fame", Text(Ev + "OpenChestScreen/Content/ItemName"));
        Run(Prize, "wait 1.5");
        Assert.Contains("[slider 1/", Run("show " + Ev + "OpenChestScreen/Content/SkinProgressBar"));
        Run(Prize, "wait 1");
        Assert.Contains("Rare", Text(Ev + "OpenChestScreen/Content/Treasure/Type"));
        Run(Prize, "wait 1");
        Assert.False(Host.Find(Ev + "OpenChestScreen").activeInHierarchy);
        Run("quit");
    }

    [Fact]
    public void ShipSkins()
    {
        var save = TutorialDone();
        PlayerPrefs.SetInt("BlackOyster", 30);                                 // the second skin's pieces
        PlayerPrefs.Save();
        Open(save);
        AppStore.PaidForTests = true;
        // A paid pack: 100 becomes 320.
        try { Run("click " + Content + "GemsButton2(Clone)", "wait 1"); } finally { AppStore.PaidForTests = false; }
        Assert.Equal("320", Text(Gems));

        Run("click " + Sunny + "Buttons/Preview", "wait 0.1");
        var screen = UnityEngine.Object.FindObjectOfType<TrySkin>();
        // Preview puts Sunny's sprites on the try-on screen.
        Assert.Equal("Sunny_warehouse", screen.bottomImage.sprite.name);
        Assert.Equal("Sunny_deck", screen.deckImage.sprite.name);
        Assert.Equal("Sunny_warehouse2", screen.middleImage.sprite.name);
        Assert.Equal("250", Text("TrySkinScreen(Clone)/Canvas/BuyButton/Price"));
        // Buying at 250 closes the screen: 320 becomes 70, and Sunny reaches level 1.
        Run("click TrySkinScreen(Clone)/Canvas/BuyButton", Ok, "wait 0.5");
        Assert.Null(Host.Find("TrySkinScreen(Clone)"));
        Assert.Equal("70", Text(Gems));
        Assert.Equal(1, GlobalVariables.skinsDictionary[SkinsManager.SKINS_ID.SUNNY_ID].GetCurrentLevel());

        // Equipping Sunny adds 20 to the DPS total.
        float dps = TreasuresManager.DPSEffect;
        Run("click " + Sunny + "Buttons/Equip", "wait 0.1");
        Assert.Equal(SkinsManager.SKINS_ID.SUNNY_ID, Ship.equippedSkinID);
        Assert.Equal("Sunny_warehouse", Ship.bottomImage.sprite.name);
        Assert.Equal(dps + 20, TreasuresManager.DPSEffect);

        Assert.Equal("Black Oyster", Text(Oyster + "Name"));
        // With 30 saved pieces the Oyster levels up to 1, and its pieces text changes.
        Run("click " + Oyster + "Buttons/LevelUp", "wait 0.1");
        Assert.Equal(1, GlobalVariables.skinsDictionary[SkinsManager.SKINS_ID.BLACKOYSTER_ID].GetCurrentLevel());
        Assert.Equal("5 / 30", Text(Oyster + "PiecesText"));
        float crit = TreasuresManager.CriticProbabilityEffect;
        Run("click " + Oyster + "Buttons/Equip", "wait 0.1");                  // Sunny's effects go, the Oyster's come
        Assert.Equal(SkinsManager.SKINS_ID.BLACKOYSTER_ID, Ship.equippedSkinID);
        // Equipping the Oyster takes Sunny's 20 DPS away and adds 1 to the critical chance.
        Assert.Equal((dps, crit + 1), (TreasuresManager.DPSEffect, TreasuresManager.CriticProbabilityEffect));
        // Sunny offers Equip again.
        Assert.Contains("Equip [button]", Run("show " + Sunny + "Buttons"));
        Run("quit");

        Open(save);                                                             // the equipped skin is kept
        Assert.Equal(SkinsManager.SKINS_ID.BLACKOYSTER_ID, Ship.equippedSkinID);
        Assert.Contains("Equipped", Run("show " + Oyster + "Buttons"));
        Run("quit");
    }
}
