// The tavern and the boss arena through the host's scenes, then the rules they rest on: boss status and costs,
// minion time, armour and weak spot damage, the score tally, the defeat and its replay.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using CodeStage.AntiCheat.ObscuredTypes;
using Global;
using PlayFab;
using PlayFab.ClientModels;
using static Play;
using Xunit;

public class ArenaJobs
{
    /// <summary>
    /// Path prefixes: Posters ends in a space so an id can be appended to name a poster, as in
    /// "WantedPoster 0", and Big and Pause end in a slash for a child name to follow.
    /// </summary>
    const string Posters = "Tavern/Scroll View/Viewport/Content/WantedPoster ", Big = "Tavern/BossSelectedScreen/", Pause = "Game/UICanvas/PauseScreen/";

    // The game started past the tutorial at a world level, with each boss's status saved.
    static void Begin(int level, params int[] status)
    {
        var save = TutorialDone();
        PlayerPrefs.SetInt(GlobalConstants.WORLD_LEVEL, level);
        // Boss i's status goes under the key S_BOSS followed by i, so the second value lands under
        // S_BOSS + 1; with no values given, only the world level is stored before Start is called.
        for (int i = 0; i < status.Length; i++) PlayerPrefs.SetInt(GlobalConstants.S_BOSS + i, status[i]);
        PlayerPrefs.Save();
        Start(save);
    }
    static string Tavern() => Run("click Menu/UI/Top/Canvas/TavernButton", "wait 1");
    static string Select(int id) => Run("click " + Posters + id + "/SelectBossButton", "wait 1");
    static int Balance(string vc)
    {
        // v stays -1 unless the success callback has run before the return, so an assertion on the
        // balance only holds when that callback has already fired; a failed request also leaves
        // -1.
        int v = -1;
        PlayFabClientAPI.GetUserCombinedInfo(new GetUserCombinedInfoRequest { GetVirtualCurrency = true }, r => v = r.VirtualCurrency[vc], e => { });
        return v;
    }
    static void Clicks(string path, int n) { for (int i = 0; i < n; i++) Run("click " + path); }
    /// <summary>
    /// Polls for up to 400 steps of 0.1 s, about 40 s of waiting, and fails the test if the
    /// condition still does not hold.
    /// </summary>
    static void Until(Func<bool> done) { for (int i = 0; i < 400 && !done(); i++) Run("wait 0.1"); Assert.True(done()); }
    static int Scene => SceneManager.GetActiveScene().buildIndex;
    static TimerController Clock => Host.Find("Game").GetComponent<TimerController>();
    /// <summary>
    /// A BuyConfirmation must be in the scene, or this throws on the null result.
    /// </summary>
    static bool Loading => UnityEngine.Object.FindObjectOfType<BuyConfirmation>().loadingScreen.activeSelf;

    [Fact]
    public void TavernPostersAndFight()
    {
        Begin(30);
        // With the network off, the tavern button brings up the internet popup and no Tavern
        // object appears; the network is then turned back on and the tavern opened again.
        Run("net off", "wait 1");
        Tavern();
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<InternetPopup>());
        Assert.Null(Host.Find("Tavern"));
        Run("net on", "wait 1");
        Tavern();
        // Poster 0's four texts in the order Name, Surname, Reward, Level, each read from Posters
        // + "0/Texts/" + the field.
        Assert.Equal(new[] { "Bruno", "Ironfist", "100", "Level 25" }, new[] { "Name", "Surname", "Reward", "Level" }.Select(t => Text(Posters + "0/Texts/" + t)));
        Assert.Equal("Level 125", Text(Posters + "1/Texts/Level"));
        Assert.Contains("refused", Select(1));                         // world level 30: boss 1 locked
        Select(0);
        Assert.Equal("Bruno", Text(Big + "WantedPoster_Big/Texts/Name"));
        // After the one-second wait, the big poster has reached a scale of 1 on x.
        Assert.Equal(1f, Host.Find(Big + "WantedPoster_Big").transform.localScale.x);
        Run("click " + Big + "ButtonBack", "wait 1", "click Tavern/ButtonBack", "wait 0.1");
        Assert.Null(Host.Find("Tavern"));
        Tavern(); Select(0);
        // Fighting loads build index 1 and leaves the boss id, the world level and
        // GameController.dpt in ObscuredPrefs for the arena.
        Run("click " + Big + "ButtonFight", "wait 1");
        Assert.Equal(1, Scene);
        Assert.Equal(0, ObscuredPrefs.GetInt(GlobalConstants.S_BOSS_ID));
        Assert.Equal(30, ObscuredPrefs.GetInt(GlobalConstants.S_LEVEL));
        Assert.Equal(GameController.dpt, ObscuredPrefs.GetDouble(GlobalConstants.S_DPT));
        Run("quit");
    }

    // Boss 0 fought from the tavern (with the network off in the arena when not online) and beaten, up to its tally.
    static (float left, float max) Win(bool online)
    {
        Tavern(); Select(0);
        Run("click " + Big + "ButtonFight", "wait 3", online ? "" : "net off");
        Assert.Equal("Round 1", Text(Pause + "Title1"));
        double dpt = GameController.dpt;
        float added = 0;
        // Each round names the minion clone, how many must be present and how many taps each gets;
        // round 1 has three s_0_1 minions tapped 20 times each, and round 2 has two s_0_2 minions
        // tapped 30 times each.
        foreach (var (minion, count, taps) in new[] { ("s_0_1(Clone)", 3, 20), ("s_0_2(Clone)", 2, 30) })
        {
            Run("click " + Pause + "ContinueButton", "wait 1.5");
            Assert.Equal(count, UnityEngine.Object.FindObjectsOfType<S_Minion>().Length);
            // Each minion's Time is summed into added before its taps.
            for (int m = 0; m < count; m++) { added += Host.Find(minion).GetComponent<S_Minion>().Time; Clicks(minion + "/Canvas/ActiveArea", taps); Run("wait 0.1"); }
            Run("wait 3");
        }
        // each hit's number goes back to the pool once it has risen: only the 50 prewarmed stay out
        Assert.Equal(50, Host.Find("Game/TextCanvas").GetComponentsInChildren<UnityEngine.UI.Text>().Count(t => t.name == "DamageText(Clone)"));
        Assert.Equal("Final round", Text(Pause + "Title1"));
        // With precision 1, both values are rounded to one decimal, so 12.34 and 12.3 count as
        // equal.
        Assert.Equal(added, Clock.Time, 1);                             // each kill adds its time left
        Run("click " + Pause + "ContinueButton", "wait 2.5");

        const string ui = "s_0(Clone)/Canvas/";
        var boss = Host.Find("s_0(Clone)").GetComponent<Boss>();
        var armour = boss.GetComponents<ArmorPiece>();
        // The waits follow the boss's own state cycle, since whether armour or the weak spot takes
        // damage depends on that state.
        Until(() => boss.State == Boss.States.IDLE);
        Clicks(ui + "ArmorPieceButton(Clone)", 20);                     // armour breaks while the boss is idle
        Assert.True(armour[0].Hitpoints <= 0);
        Until(() => boss.State == Boss.States.BLOCK);
        float t = Clock.Time;
        Run("click " + ui + "ArmorPieceButton(Clone)");                 // the weak spot while it blocks
        // Exact equality: one weak-spot tap during BLOCK takes 1.5 times the dpt read at round 1,
        // so MaxHitpoints 1000 with dpt 10 would leave 985.
        Assert.Equal(boss.MaxHitpoints - 1.5 * dpt, boss.Hitpoints);
        Run("click " + ui + "AreaButton");                              // its body costs a second
        Assert.Equal(t - 1, Clock.Time, 2);
        Assert.Equal(armour[1].MaxHitpoints, armour[1].Hitpoints);      // armour takes nothing while it blocks
        Until(() => boss.State == Boss.States.IDLE);
        Clicks(ui + "ArmorPieceButton(Clone)", 20);
        // All armour must be gone before the loop of body taps.
        Assert.Equal(0, boss.RemainingParts);
        // At most 300 body taps, stopping as soon as the boss's hitpoints reach zero or below.
        for (int i = 0; i < 300 && boss.Hitpoints > 0; i++) Run("click " + ui + "AreaButton");
        // The clock values are taken at the kill, before the waits, and returned for the tally
        // check.
        float left = Clock.Time, max = Clock.MaxTime;
        Run("wait 5.5");
        Assert.Equal("Tachar", Host.Find("Game/UICanvas/WantedPoster_Final/Cross").GetComponent<SkeletonAnimation>().AnimationName);
        Run("wait 4");
        return (left, max);
    }

    [Fact]
    public void ArenaWin()
    {
        Begin(30);
        var (left, max) = Win(true);
        Assert.Equal("Bruno defeated!", Text(Pause + "Title1"));
        // The bonus is the share of time left in tenths, floored: 12 s left of 60 gives floor(2.0)
        // = 2, so Total must read 202.
        int bonus = (int)Math.Floor(left / max * 10);
        // The tally rows are read in the order Time, TimeUsed, EventPoints, TimeBonus, Total, with
        // times in F01 form, so 60 reads "60.0".
        Assert.Equal(new[] { max.ToString("F01"), (max - left).ToString("F01"), "100", bonus.ToString(), (200 + bonus).ToString() },
            new[] { "Time", "TimeUsed", "EventPoints", "TimeBonus", "Total" }.Select(d => Text(Pause + "Tally/" + d + "/Value")));
        Assert.Equal(200 + bonus, Balance(StoreController.EP));
        Run("click " + Pause + "TwitterButton", "wait 1", "click " + Pause + "VideoButton", "wait 1");
        // The Twitter and video buttons together raise the balance by 15, and the shown Total
        // follows the balance.
        Assert.Equal(215 + bonus, Balance(StoreController.EP));
        Assert.Equal((215 + bonus).ToString(), Text(Pause + "Tally/Total/Value"));

        Run("click " + Pause + "ContinueButton", "wait 3");
        Assert.Equal(0, Scene);
        // Winning leaves the world level at 30.
        Assert.Equal("30", Text("Menu/UI/Top/Canvas/WorldLevel"));
        Tavern();
        Assert.True(Host.Find(Posters + "0/Cross").activeSelf);         // crossed out and closed
        Assert.Contains("refused", Select(0));
        Run("quit");
    }

    [Fact]
    public void ArenaWinOffline()
    {
        Begin(30);
        Win(false);                                                     // no points without a connection, yet the boss is beaten
        Run("click " + Pause + "ContinueButton", "wait 3", "net on", "wait 1");
        Tavern();
        Assert.True(Host.Find(Posters + "0/Cross").activeSelf);
        Run("quit");
    }

    [Fact]
    public void LossReplayAndGems()
    {
        Begin(30);
        Tavern(); Select(0);
        Run("click " + Big + "ButtonFight", "wait 3");
        Run("click " + Pause + "ContinueButton", "wait 14");            // minions run out of time: no time added
        Run("click " + Pause + "ContinueButton", "wait 17", "click " + Pause + "ContinueButton", "wait 5");
        Assert.Equal("Time is up", Text(Pause + "Title1"));
        // After the loss, boss 0's saved status is 1.
        Assert.Equal(1, S_TavernController.BossesStatus[0]);
        Run("net off", "click " + Pause + "ReplayButton", "net on");    // the balance request fails: the overlay goes
        Assert.False(Loading);
        Run("click " + Pause + "ReplayButton", "click " + Pause + "ReplayButton", "wait 3");   // a replay costs gems, once
        Assert.Equal(90, Balance(StoreController.VC));
        Assert.Equal("Round 1", Text(Pause + "Title1"));
        Run("click ChangeScene/Button", "wait 3");

        Tavern(); Select(0);                                            // lost: fight again for gems only
        Assert.Equal("10", Text(Big + "ButtonFightWithGems/Text"));
        Run("net off", "click " + Big + "ButtonFightWithGems", "net on");
        Assert.False(Loading);
        // Taking 85 of the 90 gems leaves 5, below the 10 the button asks.
        PlayFabClientAPI.SubtractUserVirtualCurrency(new SubtractUserVirtualCurrencyRequest { Amount = 85, VirtualCurrency = StoreController.VC }, r => { }, e => { });
        Run("click " + Big + "ButtonFightWithGems", "wait 1");          // too few gems: stays, the button shakes
        Assert.Equal(0, Scene);
        Assert.Equal(5, Balance(StoreController.VC));
        // The refused attempt leaves the button usable for the next try.
        Assert.True(Host.Find(Big + "ButtonFightWithGems").GetComponent<UnityEngine.UI.Button>().interactable);
        // Adding 15 makes 20, and the one paid fight of 10 leaves the 10 checked below.
        PlayFabClientAPI.AddUserVirtualCurrency(new AddUserVirtualCurrencyRequest { Amount = 15, VirtualCurrency = StoreController.VC }, r => { }, e => { });
        Run("click " + Big + "ButtonFightWithGems", "click " + Big + "ButtonFightWithGems", "wait 1");   // paid once
        Assert.Equal(1, Scene);
        Assert.Equal(10, Balance(StoreController.VC));
        Run("quit");
    }
}
