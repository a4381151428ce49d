// Boot, load, save and offline gold, and the scene switch button, through the host's own scene code.
using System;
using UnityEngine;
using static Play;
using Xunit;

public class HostJobs
{
    /// <summary>
    /// Buy buttons of crew 0 and of the captain. The captain path is also turned into its level
    /// label by replacing BuyButton.
    /// </summary>
    const string Crew0Buy = "Menu/UI/Bottom/Menu/Layers/Canvas Crew/layer 0/ScrollView/Content/Crew 0/BuyButton";
    const string CaptainBuy = "Menu/UI/Bottom/Menu/Layers/Canvas Deck/layer 0/ScrollView/Content/Captain/BuyButton";

    [Fact]
    public void BootSaveAndOfflineGold()
    {
        // A new save with fresh process state, so the first start has no saved time and no gold
        // while away.
        var save = NewSave();
        Fresh();
        Host.Start(save);
        // The loading screen is up right after the start and gone after 3 seconds.
        Assert.NotNull(Host.Find("LoadingScreen"));
        Run("wait 3");
        Assert.Null(Host.Find("LoadingScreen"));
        Assert.Null(Host.Find("GoldScreen(Clone)"));           // a first start gives no gold-while-away screen
        var top = Run("show Menu/UI/Top/Canvas");
        foreach (var label in new[] { "Money", "WorldLevel", "WorldSubLevel", "DPT Label", "DPS Label" }) Assert.Contains(label, top);
        Assert.Equal("36.73K", Utils.ParseNumber(36730));       // amounts show two decimals, cut, not rounded

        // Up to 40 rounds of 100 taps, stopping once the 50 gold that crew 0 costs is reached.
        for (int i = 0; i < 40 && GameController.money < 50; i++) Taps(100);   // tapping: gold and levels, until crew 0 can be hired
        var buy = Run("click " + Crew0Buy, "wait 1");
        // On failure, the message carries the click's output and the top canvas.
        Assert.True(!buy.Contains("refused"), buy + Run("show Menu/UI/Top/Canvas"));
        Assert.Equal("5 DPS", Text("Menu/UI/Top/Canvas/DPS Label"));
        // Kept so the restart can be checked to load them unchanged.
        string money = Text("Menu/UI/Top/Canvas/Money"), level = Text("Menu/UI/Top/Canvas/WorldLevel");
        Assert.NotEqual("1", level);
        Run("quit");

        Fresh();
        AnHourAway(save);                                       // time away with crew DPS
        Host.Start(save);
        Run("wait 3");
        // The gold earned while away is not yet added: the money equals the saved amount until the
        // gold screen's button is clicked.
        Assert.Equal(money, Text("Menu/UI/Top/Canvas/Money"));
        Assert.Equal(level, Text("Menu/UI/Top/Canvas/WorldLevel"));
        // Only crew 0 was bought, so the captain is still level 1.
        Assert.Equal("1", Text(CaptainBuy.Replace("BuyButton", "level scroll/nivel")));
        var screen = Host.Find("GoldScreen(Clone)");
        Assert.NotNull(screen);
        // The screen's amount is one hour of the money made per second, formatted as
        // Utils.ParseNumber does.
        Assert.Equal(Utils.ParseNumber(Global.GlobalMethods.GetMoneyMadePerSecond(3600)), Text("GoldScreen(Clone)/MoneyInfo"));   // at the saved level
        double before = GameController.money;
        Run("click GoldScreen(Clone)/Button", "wait 0.1");
        Assert.True(GameController.money > before);
        Assert.Null(Host.Find("GoldScreen(Clone)"));
        Run("quit");
    }

    // The player was away for an hour since the last save.
    static void AnHourAway(string save)
    {
        // Points the engine at this save so the time and PlayerPrefs are written into it, moves
        // the saved time back one hour, and flushes before the next Host.Start reads it.
        Engine.SaveDir = save;
        Global.GlobalMethods.SaveCurrentTime(Global.GlobalMethods.GetCurrentTime().AddHours(-1));
        PlayerPrefs.Save();
    }

    [Fact]
    public void ChangeSceneButton()
    {
        var save = NewSave();
        Fresh();
        Host.Start(save);
        Run("wait 3");
        // Taps and 50 gold hire crew 0, so the hour away earns gold and the next start shows the
        // gold screen, which is collected before the switch.
        Taps(100);
        GameController.AddMoney(50);
        Run("click " + Crew0Buy, "quit");
        Fresh();
        AnHourAway(save);
        Host.Start(save);
        Run("wait 3", "click GoldScreen(Clone)/Button", "wait 0.1");
        int boxes = Warehouse.currentBoxes;
        string level = Text("Menu/UI/Top/Canvas/WorldLevel");
        // The switch goes to build index 1 and leaves the level and DPT in the obscured prefs,
        // where they are read here.
        Run("click ChangeScene/Button", "wait 1");
        Assert.Equal(1, UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
        Assert.Equal(LevelController.worldLevel, CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt(Global.GlobalConstants.S_LEVEL));
        Assert.Equal(GameController.dpt, CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetDouble(Global.GlobalConstants.S_DPT));
        // Switching back takes 3 seconds and reloads scene 0 with the level it left.
        var back = Run("click ChangeScene/Button", "wait 3");
        Assert.Contains("[Reporter] shown", back);
        Assert.Equal(0, UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
        Assert.Equal(level, Text("Menu/UI/Top/Canvas/WorldLevel"));
        // Scene 0, loaded again, holds one ChangeScene, not one per visit.
        Assert.Single(UnityEngine.Object.FindObjectsOfType<ChangeScene>());
        Assert.Null(Host.Find("GoldScreen(Clone)"));           // the gold while away was given once
        Assert.Equal(boxes, Warehouse.currentBoxes);
        Run("quit");
    }

    [Fact]
    public void SceneZeroJobsAfterTheSwitch()          // the destroyed scene's objects no longer answer the game's static events
    {
        const string Top = "Menu/UI/Top/Canvas/", Store = "StoreCanvas/InfoContainer/Store/StoreScroller/Content/FameButton(Clone)";
        Start(TutorialDone());
        // Mission 0 is set to a kill-enemies mission paying money.
        var m0 = Host.Find("MissionsManager/Canvas/Content/Mission 0").GetComponent<Mission>();
        m0.LoadMission(MissionManager.MISSION_TYPE.KILL_ENEMIES, Mission.REWARD_TYPE.MONEY, 0, 0, 1, false);
        Run("click ChangeScene/Button", "wait 1", "click ChangeScene/Button", "wait 3");
        // The switch and back loaded scene 0 anew, so the mission is fetched again; the old
        // component belonged to the destroyed scene.
        m0 = Host.Find("MissionsManager/Canvas/Content/Mission 0").GetComponent<Mission>();
        // Five taps at a time, for at most 30 rounds, until the mission counts as completed.
        for (int i = 0; i < 30 && !m0.isMissionCompleted; i++) Taps(5);
        Assert.Equal("1", Text("MissionsManager/Notification/Text"));  // one mission done, counted once
        GameController.AddMoney(50);
        Run("click " + Crew0Buy, "wait 0.5");
        // One crew level bought is counted once.
        Assert.Equal(1, (int)GameController.totalTripulationLevelsUpgraded);
        // Opens the store tab, buys its fame item and confirms. The fame gained must then equal
        // the doubled amount the item shows.
        Run("click Menu/UI/Bottom/Menu/ButtonCanvas/button3", "wait 0.2", "click " + Store, "click BuyConfirmation/ConfirmationScreen/AcceptButton", "wait 0.5");
        Assert.Equal(Text(Store + "/DescriptionTexts/2xText"), GameController.GetObtainedFame().ToString());   // fame given once
        Run("click StoreCanvas/InfoContainer/CloseButton", "wait 0.5");
        var video = Run("click " + Top + "GoldVideo/VideoButton", "wait 0.1", "click PopUp(Clone)/Screen/OkLeftButton", "wait 2.1");
        // Exactly one line of the video's output reports the doubled gold.
        Assert.Single(video.Split('\n'), l => l.Contains("Doubling gold bonus"));
        // After the 91 second wait, ads are turned on so that the chest offers its video.
        Run("click PopUp(Clone)/Screen/OkMiddleButton", "wait 91", "ads on");
        // Up to 60 tries. Each try cancels a popup if one is up and taps the flying chest, until a
        // popup is up for a gold chest.
        for (int i = 0; i < 60 && (Host.Find("PopUp(Clone)") == null || ChestEvent.chestType != ChestEvent.CHEST_TYPE.GOLD); i++)
        {
            Run("click PopUp(Clone)/Screen/CancelButton");
            TapFlyingChest();
        }
        double money = GameController.money;
        Run("click PopUp(Clone)/Screen/OkLeftButton", "wait 2");          // the chest's video gives its gold
        // The chest's video pays five times its coinVideoValue, compared to 3 decimal places.
        Assert.Equal(money + Host.Find("Game/Events/EventChest").GetComponent<ChestEvent>().coinVideoValue * 5, GameController.money, 3);
        Run("quit");
    }
}
