// Missions; cargo boxes, warehouse and roulette; the flying chest; the gold video; through the host's scene 0.
using System.Linq;
using UnityEngine;
using static Play;
using Xunit;

/// <summary>
/// Runs the game's reward features end to end through Host commands sent by Play.Run, then checks
/// UI text found by Host.Find and the game's statics. Each test calls Begin first and sends "quit"
/// last. Begin clears static delegates, zeroes the warehouse counts and resets the gold bonus
/// before Play.Start. Tests that check what is saved take one save from TutorialDone, run Begin on
/// it, quit, then run Begin on it again. Loops that wait for an event poll in small steps with a
/// cap on rounds, so an event that never comes fails an assertion instead of hanging.
/// </summary>
public class RewardsJobs
{
    /// <summary>
    /// Scene paths as Host.Find takes them, from a root object down; Replay and Video are built on
    /// Wheel and Top.
    /// </summary>
    const string Content = "MissionsManager/Canvas/Content", Top = "Menu/UI/Top/Canvas";
    const string Wheel = "Wheel(Clone)/Canvas", Replay = Wheel + "/Empty/Canvas/ReplaySet";
    const string Chest = "Game/Events/EventChest", Video = Top + "/GoldVideo/VideoButton";

    // Past the tutorial, with the statics a new process would start with (the game's static events among them).
    static void Begin(string save = null)
    {
        // Sets every static field of delegate type in the game's assembly to null, so no handler
        // added during an earlier start stays subscribed.
        foreach (var t in typeof(GameController).Assembly.GetTypes())
            foreach (var f in t.GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
                if (typeof(System.Delegate).IsAssignableFrom(f.FieldType)) f.SetValue(null, null);
        // Both warehouse counts start at zero and the gold multiplier at 1, which the gold video
        // tests read as no bonus.
        Warehouse.currentBoxes = Warehouse.boxesInWater = 0; GameController.SetGoldVideoBonus(1);
        Start(TutorialDone(save));
    }
    /// <summary>
    /// Sorted by object name, so index i stays the same mission across calls and restarts; the
    /// tests pair ms[i] with the path Mission i.
    /// </summary>
    static Mission[] Missions() => Object.FindObjectsOfType<Mission>().OrderBy(m => m.name).ToArray();
    /// <summary>
    /// Counts the active icons box_0 to box_4, so the result runs from 0 to 5.
    /// </summary>
    static int Boxes() => Enumerable.Range(0, 5).Count(i => Host.Find(Top + "/Warehouse/box_" + i).activeSelf);
    static double Gems() => double.Parse(Text(Top + "/Gems"));

    [Fact]
    public void MissionsProgressRewardAndReload()
    {
        // One save for both starts: the second Begin reads what the first left in it.
        var save = TutorialDone();
        Begin(save);
        var ms = Missions();
        Assert.Equal(3, ms.Length);
        // Each mission's slider ends at its goal, with zero tolerance.
        foreach (var m in ms) Assert.Equal(m.completionGoal, Host.Find(Content + "/" + m.name + "/Slider").GetComponent<UnityEngine.UI.Slider>().maxValue, 0);
        var m0 = ms[0];
        // A kill mission paying money; the 2 / 2 text checked below shows that its goal is two
        // kills.
        m0.LoadMission(MissionManager.MISSION_TYPE.KILL_ENEMIES, Mission.REWARD_TYPE.MONEY, 0, 0, 2, false);
        Taps(150);                                              // kills finish it: its reward button shows
        Assert.True(m0.isMissionCompleted);
        Assert.Equal("2 / 2", Text(Content + "/Mission 0/Slider/Text"));
        Assert.Contains("1", Text("MissionsManager/Notification/Text"));
        // Balance and reward are read before the claim, because the claim puts a new mission in
        // this one's place.
        double money = GameController.money, reward = (double)m0.rewardQuantity;
        Assert.True(reward > 0);
        Run("click " + Content + "/Mission 0/RewardButton", "wait 1");
        // At least, not equal, because other income may arrive during the waited second.
        Assert.True(GameController.money >= money + reward);
        Assert.False(m0.isMissionCompleted);                    // a new mission in its place
        Assert.True(m0.gameObject.activeSelf && m0.completionGoal > 0);
        // Each mission becomes type:goal, in name order, for comparison after the restart.
        var kept = Missions().Select(m => m.missionType + ":" + m.completionGoal).ToArray();
        Run("quit");
        Begin(save);
        Assert.Equal(kept, Missions().Select(m => m.missionType + ":" + m.completionGoal).ToArray());
        Run("quit");
    }

    [Fact]
    public void GemRewardGoesThroughPlayFab()
    {
        Begin();
        var m = Missions()[1];
        m.LoadMission(MissionManager.MISSION_TYPE.KILL_ENEMIES, Mission.REWARD_TYPE.GEMS, 0, 0, 1, false);
        m.rewardType = Mission.REWARD_TYPE.GEMS;
        // Up to 20 rounds of ten taps, stopping as soon as the one-kill goal is met.
        for (int i = 0; i < 20 && !m.isMissionCompleted; i++) Taps(10);
        double gems = Gems();
        Run("click " + Content + "/Mission 1/RewardButton", "wait 1");
        // Exact equality: the claim must add its reward and nothing else.
        Assert.Equal(gems + (double)m.rewardQuantity, Gems());
        Run("quit");
    }

    [Fact]
    public void BoxesWarehouseAndRoulette()
    {
        Begin();
        Assert.Equal(4, Boxes());                               // a new player starts with four
        GameController.SetBoxDropChance(100);
        // With the drop chance at 100 a box comes early, but the loop still stops after 40 rounds.
        for (int i = 0; i < 40 && Host.Find("CargoBox(Clone)") == null; i++) Taps(10);
        Assert.Contains("CargoBox(Clone)", Run("show"));
        Assert.Equal(1, Warehouse.boxesInWater);
        Run("tap CargoBox(Clone)", "wait 0.1");
        // Tapping the floating box moves it to the warehouse: four become five.
        Assert.Equal(5, Boxes());
        Warehouse.AddBox();
        Assert.Equal(5, Warehouse.currentBoxes);                // five at most

        // With five boxes the warehouse opens the roulette and spends all of them.
        Run("click " + Top + "/Warehouse", "wait 1");
        Assert.True(global::Wheel.isPlayingWheel);
        Assert.Equal(0, Boxes());
        string hp = Text(Top + "/Health/Text");
        Taps(5);
        Assert.Equal(hp, Text(Top + "/Health/Text"));          // the game is paused
        // Taken before the spin so its private fields can be read after the reroll.
        var wheel = Global.GlobalVariables.wheelScript;
        Run("click " + Wheel + "/SpinButton", "wait 5");
        Assert.StartsWith("You", Text(Wheel + "/Empty/Canvas/PrizeText"), System.StringComparison.OrdinalIgnoreCase);
        double gems = Gems();
        Assert.Equal("5", Text(Replay + "/ReplayButton/Cost"));
        Run("click " + Replay + "/ReplayButton", "wait 5");
        Assert.Equal(gems - 5, Gems());
        double money = GameController.money;
        // Private fields give the slot the reroll landed on, with its type and amount, so the
        // checks below fit whatever was won.
        int at = (int)Get(wheel, "currentPrize");
        var type = ((global::Wheel.PRIZE_TYPE[])Get(wheel, "prizeTypes"))[at];
        double amount = ((double[])Get(wheel, "prizeAmounts"))[at];
        Run("click " + Replay + "/AcceptPrizeButton", "wait 2");
        Assert.Null(Host.Find("Wheel(Clone)"));
        Assert.False(global::Wheel.isPlayingWheel);
        // One check per prize type; a type not listed here goes unchecked.
        if (type == global::Wheel.PRIZE_TYPE.GOLD) Assert.Equal(money + amount, GameController.money);
        if (type == global::Wheel.PRIZE_TYPE.GEMS) Assert.Equal(gems - 5 + amount, Gems());
        if (type == global::Wheel.PRIZE_TYPE.BOXES) Assert.Equal(amount, Boxes());
        if (type == global::Wheel.PRIZE_TYPE.TREASURE) Assert.NotNull(Global.GlobalVariables.treasureCanvasGO);
        // With the wheel gone, taps change health again.
        Taps(5);
        Assert.NotEqual(hp, Text(Top + "/Health/Text"));
        Run("quit");
    }
    /// <summary>
    /// Reads a private instance field of the object's own type; for an unknown name GetField
    /// returns null and the call throws.
    /// </summary>
    static object Get(object o, string f) => o.GetType().GetField(f, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(o);

    [Fact]
    public void RerollRefusedWithoutGems()
    {
        Begin();
        Run("click " + Top + "/Warehouse", "wait 1");             // four boxes: no roulette
        Assert.Null(Host.Find("Wheel(Clone)"));
        Warehouse.AddBox();
        // The fifth box lets the warehouse open the roulette, and the spin follows in the same
        // Run.
        Run("click " + Top + "/Warehouse", "wait 1", "click " + Wheel + "/SpinButton", "wait 5");
        var wheel = Global.GlobalVariables.wheelScript;
        // A cost above the balance, so the reroll is refused.
        Host.Set(wheel, "rerollCost", 100000);
        double gems = Gems();
        string prize = Text(Wheel + "/Empty/Canvas/PrizeText");
        Run("click " + Replay + "/ReplayButton", "wait 5");
        Assert.Equal(gems, Gems());
        Assert.Equal(prize, Text(Wheel + "/Empty/Canvas/PrizeText"));
        Run("quit");
    }

    [Fact]
    public void FlyingChest()
    {
        Begin();
        var flight = Host.Find(Chest).GetComponent<Animation>();
        Run("wait 40");
        Assert.False(flight.isPlaying);                         // not before 45 s, and out of view till it flies
        // The host refuses a tap on anything outside the camera's view.
        Assert.Contains("tap refused: " + Chest + " is out of the camera's view", Run("tap " + Chest));
        for (int i = 0; i < 120 && !flight.isPlaying; i++) Run("wait 0.5");
        Assert.True(flight.isPlaying);
        Run("wait 10");                                         // left alone, it crosses and is put back for the next flight
        Assert.False(flight.isPlaying);
        // After the flight the chest is back at x = -350.
        Assert.Equal(-350f, flight.transform.position.x);

        Run("ads off");                                         // no video: the chest drops its gold, once
        double money = GameController.money;
        // No refusal in the output means the tap reached the flying chest.
        Assert.DoesNotContain("refused", TapFlyingChest());
        Run("wait 2");
        Assert.True(GameController.money > money);
        Assert.False(flight.isPlaying);
        money = GameController.money;
        // A second tap after the chest has opened adds no gold.
        Run("tap " + Chest, "wait 2");
        Assert.Equal(money, GameController.money);

        Run("ads on");                                          // with a video: sometimes the popup
        // The popup does not come with every chest, so up to 60 flights are tried.
        for (int i = 0; i < 60 && Host.Find("PopUp(Clone)") == null; i++) TapFlyingChest();
        Assert.NotNull(Host.Find("PopUp(Clone)"));
        Assert.Contains("has no enabled collider", Run("tap " + Chest));
        var chest = Host.Find(Chest).GetComponent<ChestEvent>();
        // The chest's static type decides the video reward: gold or gems.
        bool gold = ChestEvent.chestType == ChestEvent.CHEST_TYPE.GOLD;
        money = GameController.money; double gems = Gems();
        Run("click PopUp(Clone)/Screen/OkLeftButton", "wait 2");
        // Gold pays five times coinVideoValue, compared to three decimal places; a gems chest pays
        // rndGems.
        if (gold) Assert.Equal(money + chest.coinVideoValue * 5, GameController.money, 3);
        else Assert.Equal(gems + chest.rndGems, Gems());
        Run("click PopUp(Clone)/Screen/OkMiddleButton", "wait 0.1");

        for (int i = 0; i < 60 && Host.Find("PopUp(Clone)") == null; i++) TapFlyingChest();
        money = GameController.money;
        // With ads turned off after the popup is up, the left button shows no video, the info text
        // says so and no gold is paid.
        Run("ads off", "click PopUp(Clone)/Screen/OkLeftButton", "wait 2");
        Assert.Contains("video", Text("PopUp(Clone)/Screen/InfoText"), System.StringComparison.OrdinalIgnoreCase);
        Assert.Equal(money, GameController.money);
        Run("quit");
    }

    [Fact]
    public void GoldVideoDoublesGoldForFourHours()
    {
        var save = TutorialDone();
        Begin(save);
        Run("click " + Video, "wait 0.1");
        Run("click PopUp(Clone)/Screen/OkLeftButton", "wait 2.1");
        Assert.Equal(2f, GameController.GetGoldVideoBonus());
        // Four hours less about two seconds of waiting reads 03:59:5x.
        Assert.StartsWith("03:59:5", Text(Video + "/TimeLeft"));
        Assert.False(Host.Find(Video).GetComponent<UnityEngine.UI.Button>().interactable);
        Run("quit");
        // The bonus and its timer survive a restart on the same save.
        Begin(save);
        Run("wait 2");
        Assert.True(GoldVideo.GetIsBonusActive());
        Assert.StartsWith("03:59:", Text(Video + "/TimeLeft"));
        // Leaves 2 s on the timer, so its end can be checked after a 3 s wait.
        Object.FindObjectOfType<GoldVideo>().SetTimeLeftToEnableVideo(2);
        Run("wait 3");
        Assert.Equal(1f, GameController.GetGoldVideoBonus());
        Assert.Equal("Ready", Text(Video + "/TimeLeft"));
        Assert.True(Host.Find(Video).GetComponent<UnityEngine.UI.Button>().interactable);
        Run("quit");
    }

    [Fact]
    public void CancelGivesNoBonus()
    {
        Begin();
        // Cancel closes the popup without starting the bonus.
        Run("click " + Video, "wait 0.1", "click PopUp(Clone)/Screen/CancelButton", "wait 2");
        Assert.Null(Host.Find("PopUp(Clone)"));
        Assert.Equal(1f, GameController.GetGoldVideoBonus());
        Run("quit");
    }
}
