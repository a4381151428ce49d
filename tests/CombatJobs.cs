// Tap combat (levels, bosses, worlds), the captain and buy amounts, the crew, the active skills, through the
// host's own scene code, and the rules they rest on.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static Play;
using Xunit;

public class CombatJobs
{
    /// <summary>
    /// Scene paths in the host's hierarchy. Cap, Crew and Skill are prefixes, and Crew and Skill
    /// take the entry's index appended, as in Crew + "0/BuyButton".
    /// </summary>
    const string Top = "Menu/UI/Top/Canvas/", L = "Menu/UI/Bottom/Menu/Layers/", Cap = L + "Canvas Deck/layer 0/ScrollView/Content/Captain/";
    const string Crew = L + "Canvas Crew/layer 0/ScrollView/Content/Crew ", Skill = L + "Canvas Deck/layer 0/ScrollView/Content/Skill ", Sc = "SkillCanvas/";

    /// <summary>
    /// Taps with a 0.1 second wait until LevelController.worldLevel reaches the given level, and
    /// gives up after 3000 taps. Hitting that bound ends the loop quietly, so a stuck climb shows
    /// up as a failed assertion afterwards rather than a hang.
    /// </summary>
    static void TapTo(int level) { for (int i = 0; i < 3000 && LevelController.worldLevel < level; i++) Run("tap", "wait 0.1"); }
    /// <summary>
    /// A missing object counts as inactive instead of throwing. The path is looked up twice.
    /// </summary>
    static bool Active(string path) => Host.Find(path) != null && Host.Find(path).activeInHierarchy;
    /// <summary>
    /// Opens the buy amount chooser on the Deck canvas and clicks the named flag. The Crew canvas
    /// has its own chooser, which the crew test clicks directly.
    /// </summary>
    static string BuyAmount(string flag) => Run("click " + L + "Canvas Deck/layer 0/BuyGroupsButton", "click " + L + "Flags_BuyGroup/" + flag);

    [Fact]
    public void TapsKillLevelsBossesAndWorlds()
    {
        Start(TutorialDone());
        Wheel.isPlayingWheel = false;                                      // as in a new process (a wheel test may leave it)
        Run("tap", "wait 0.1");
        Assert.Equal("9", Text(Top + "Health/Text"));                     // 10 hitpoints, 1 DPT
        Assert.Equal("1", Text("Game/DamageTexts/DamageText(Clone)"));
        Assert.Contains("CaptainSkeleton [animation Attack1]", Run("show Game/Barco"));   // the captain attacks on the tap
        // TapTo stops as soon as level 2 is reached, so none of that level's ten enemies has been
        // killed yet.
        TapTo(2);
        Assert.Equal("2", Text(Top + "WorldLevel"));
        Assert.Equal("0 / 10", Text(Top + "WorldSubLevel"));
        Assert.True(GameController.money > 0);                             // the coins were picked up

        // A hundred captain levels bought at once raise the damage per tap, so the climb to level
        // 5 needs far fewer taps.
        GameController.AddMoney(1e7);
        BuyAmount("Buy100"); Run("click " + Cap + "BuyButton");
        TapTo(5);
        Run("wait 1");
        Assert.Equal("", Text(Top + "WorldSubLevel"));                     // a boss, with its clock
        Assert.Equal("30", Text(Top + "Health/BossTime"));
        // TapTo stopped at level 5 and nothing taps during the wait, so the 30 second clock runs
        // out.
        Run("wait 31");                                                    // time out: back one level
        Assert.Equal("4", Text(Top + "WorldLevel"));
        Assert.True(Active(Top + "BossButtons/EnterBoss"));
        // The drop chance is static game state, so it is saved here and put back right after the
        // kill for the later steps.
        float chance = GameController.GetBoxDropChance();
        GameController.SetBoxDropChance(100);
        int inWater = Warehouse.boxesInWater;
        Warehouse.currentBoxes = 0;                                        // room for a box
        // The tap kills the level 4 enemy, which must drop a box with the chance at 100 and room
        // in the warehouse. The boss is entered straight after, while that kill's respawn is still
        // pending.
        Run("tap", "wait 0.05", "click " + Top + "BossButtons/EnterBoss", "wait 1");
        GameController.SetBoxDropChance(chance);
        Assert.Equal(inWater + 1, Warehouse.boxesInWater);                // the kill drops its cargo box
        Assert.Single(Object.FindObjectsOfType<Enemy>());                  // the boss alone: the kill's spawn is stopped
        Assert.Equal("5", Text(Top + "WorldLevel"));
        TapTo(6);
        Assert.Equal("6", Text(Top + "WorldLevel"));

        TapTo(11);                                                         // the level 10 boss completes the first world
        Assert.Equal(1, LevelController.worldMapIndex);
        Assert.Equal("First sea completed", Text("TransitionScreen(Clone)/Canvas/t_WorldCompleted"));
        // The wait lets the transition screen finish before the background is read: world index 1
        // shows worldMapSprites1.
        Run("wait 3");
        Assert.Equal("worldMapSprites1", Host.Find("Game/background").GetComponent<SpriteRenderer>().sprite.name);

        GameController.AddMoney(1e9);                                      // from level 15 a boss may be left
        // Two more captain purchases keep the taps strong enough to reach level 15.
        Run("click " + Cap + "BuyButton", "click " + Cap + "BuyButton");
        TapTo(15);
        // Leaving the boss steps back one level, to 14, and offers the EnterBoss button again, as
        // the timeout did at level 5.
        Run("wait 1", "click " + Top + "BossButtons/LeaveBoss", "wait 1");
        Assert.Equal("14", Text(Top + "WorldLevel"));
        Assert.True(Active(Top + "BossButtons/EnterBoss"));
        Run("quit");
    }

    [Fact]
    public void CaptainLevelsWithGoldAndBuyAmounts()
    {
        Start(TutorialDone());
        Assert.Contains("not interactable", Run("click " + Cap + "BuyButton"));   // too little gold
        TapTo(2);
        Run("wait 1.5");                                                   // the last coins picked up
        double money = GameController.money;
        // The wait lets the purchase finish before the level and the gold are read.
        Run("click " + Cap + "BuyButton", "wait 0.6");
        Assert.Equal("2", Text(Cap + "level scroll/nivel"));
        // The first captain level costs 5 gold, and that one level raises the damage per tap from
        // 1 to 2.
        Assert.Equal(money - 5, GameController.money);
        Assert.Equal("2 DPT", Text(Top + "DPT Label"));

        BuyAmount("Buy10");
        Assert.Equal("x 10", Text(Cap + "BuyButton/daño_upgrade"));
        // Read before the purchase, while the price shown is for the ten levels about to be
        // bought.
        string cost = Text(Cap + "BuyButton/coste");
        Assert.Contains("not interactable", Run("click " + Cap + "BuyButton"));
        // Adding 1000 minus the current gold leaves exactly 1000, whatever the taps earned, so the
        // amount spent is 1000 minus what remains. With too little gold for ten levels, the click
        // before this was refused.
        GameController.AddMoney(1000 - GameController.money);
        Run("click " + Cap + "BuyButton");
        // Ten levels on top of level 2 give level 12.
        Assert.Equal("12", Text(Cap + "level scroll/nivel"));
        // The spent amount's default ToString is compared with the shown price, so this holds only
        // while that price is printed without an abbreviation.
        Assert.Equal((1000 - GameController.money).ToString(), cost);
        // Each flag sets the number on the chooser, and Buy1 shows x 1 there. After the loop, the
        // captain's upgrade label shows a DPT value instead of a multiplier.
        foreach (var (flag, n) in new[] { ("Buy25", "x 25"), ("Buy1000", "x 1000"), ("Buy1", "") })
        {
            BuyAmount(flag);
            Assert.Equal(n == "" ? "x 1" : n, Text(L + "Canvas Deck/layer 0/BuyGroupsButton/numberText"));
        }
        Assert.EndsWith(" DPT", Text(Cap + "BuyButton/daño_upgrade"));
        Run("quit");
    }

    [Fact]
    public void CrewHireLevelsSkillsAndInfo()
    {
        Start(TutorialDone());
        GameController.AddMoney(50);
        // With 50 gold, the next crew entry is shown as well.
        Assert.True(Active(Crew + "1"));                                  // shown as gold allows
        Run("click " + Crew + "0/BuyButton", "wait 0.5");
        // Crew 0 costs exactly 50 gold here.
        Assert.Equal(0, GameController.money);
        double dps = GameController.dps;
        Assert.True(dps >= 5);                                             // 5 DPS, more with a last test's treasures
        // With one member hired, the top DPS label equals that member's total damage.
        Assert.Equal(Text(Crew + "0/daño_total"), Text(Top + "DPS Label"));
        Run("wait 1");
        Assert.NotEqual("10", Text(Top + "Health/Text"));                  // crew DPS, no taps

        GameController.AddMoney(1e6);
        // A ratio is checked rather than an absolute DPS, so bonuses carried over from an earlier
        // test cancel out. Buy10 takes crew 0 from level 1 to level 11.
        Run("click " + L + "Canvas Crew/layer 0/BuyGroupsButton", "click " + L + "Flags_BuyGroup/Buy10", "click " + Crew + "0/BuyButton");
        Assert.InRange(GameController.dps / dps, 16, 17);                  // level 11 with its level-10 skill: 11 x 1.5
        // The gold left after that purchase is enough to show crew entries up to 6.
        Assert.True(Active(Crew + "6"));

        Run("click " + Crew + "0/InfoButton");
        // The info canvas shows crew 0 at level 11 with portrait 0. Skill 0 was unlocked by the
        // purchase, while skill 1 still waits for its level.
        Assert.Equal("Sam", Text("CrewInfoCanvas/Name"));
        Assert.Equal("11", Text("CrewInfoCanvas/Level"));
        Assert.NotEqual("", Text("CrewInfoCanvas/Description"));
        Assert.Equal("portraitImages0", Host.Find("CrewInfoCanvas/Portrait").GetComponent<Image>().sprite.name);
        Assert.False(Active("CrewInfoCanvas/Skills/Skill 0/t_level_requirement"));   // bought
        Assert.True(Active("CrewInfoCanvas/Skills/Skill 1/t_level_requirement"));
        Run("quit");
    }

    [Fact]
    public void SkillBoughtActivatedThenCoolsDown()
    {
        Start(TutorialDone());
        Assert.Contains("not interactable", Run("click " + Skill + "0/BuyButton"));
        // Without the skill, its activation button stays hidden.
        Assert.False(Active(Sc + "SkillActivationButtons/Skill0Button"));
        GameController.AddMoney(10000);
        Run("click " + Skill + "0/BuyButton");
        // The first level of skill 0 costs exactly 10000.
        Assert.Equal(0, GameController.money);
        Assert.Equal("1", Text(Skill + "0/level scroll/nivel"));
        Run("click " + Sc + "SkillActivationButtons/Skill0Button", "wait 1");
        // The timer counts down the effect's time while it runs, and a second after activation it
        // reads 00:28.
        Assert.Equal("00:28", Text(Sc + "SkillTimes/Skill0Time"));
        Assert.NotEqual("10", Text(Top + "Health/Text"));                 // auto-taps, 5 a second
        // The wait outlasts the effect, so the timer moves on to the cooldown.
        Run("wait 30");
        Assert.StartsWith("09:5", Text(Sc + "SkillTimes/Skill0Time"));     // the 10 minute cooldown
        Assert.True(Active(Sc + "SkillResetButtons/Skill0Reset"));
        // During the cooldown, a reset button offers to end it, priced at 10.
        Assert.Equal("10", Text(Sc + "SkillResetButtons/Skill0Reset/PriceText"));
        Run("quit");
    }

    [Fact]
    public void SkillEffectsLastTheirDurationAndWaitTheirCooldown()
    {
        Start(TutorialDone());
        GameController.AddMoney(1e15);
        // Skills 1 to 4 are each bought and activated in turn, and the 1e15 gold covers every
        // price. Skill 0 is left out.
        for (int i = 1; i < 5; i++) Run("click " + Skill + i + "/BuyButton", "click " + Sc + "SkillActivationButtons/Skill" + i + "Button");
        Run("wait 1");
        Assert.Equal(1.5f, GameController.GetDamageSkillDPS());            // +50% DPS
        Assert.Equal(23f, GameController.GetCriticalChance());             // 3 + 20
        Assert.Equal(8f, GameController.GetCriticalDamage());              // 3 + 5
        Assert.Equal(2.0, GameController.dpt);                             // 1 x 1.5, rounded
        // After the 30 seconds, every value is back at its base: 1, 3, 3 and 1 DPT.
        Run("wait 30");
        Assert.Equal(1f, GameController.GetDamageSkillDPS());
        Assert.Equal(3f, GameController.GetCriticalChance());
        Assert.Equal(3f, GameController.GetCriticalDamage());
        Assert.Equal(1.0, GameController.dpt);
        Run("click " + Sc + "SkillActivationButtons/Skill2Button", "wait 1");   // on cooldown: nothing
        Assert.Equal(3f, GameController.GetCriticalChance());
        Run("quit");
    }

    [Fact]
    public void TapsCritWithTheirChanceAndSkillLevelsAreKept()
    {
        var save = TutorialDone();
        Start(save);
        var hits = new List<double>();
        // Every tap's damage is recorded in order through the static event.
        DamageSystem.OnTapDamageDealt += d => hits.Add(d);
        // The base crit chance of 3 plus 100 makes the first tap a crit. Taking 103 off leaves 0,
        // so the second tap is a plain hit of 1 DPT.
        GameController.IncreaseCriticalChance(100);
        Run("tap", "wait 0.1");
        GameController.DecreaseCriticalChance(103);
        Run("tap", "wait 0.1");
        Assert.Equal(new[] { 3.0, 1.0 }, hits);                             // a crit deals 3 times the DPT

        // The 15e9 pays for one level of skill 3. The 1e20 then pays for three levels each of
        // skills 1, 2 and 4.
        GameController.AddMoney(15e9);
        Run("click " + Skill + "3/BuyButton");
        GameController.AddMoney(1e20);
        var skills = new[] { 1, 2, 4 };
        string[] Status() => skills.Select(i => Text(Skill + i + "/status_text")).ToArray();
        foreach (int i in skills) Run("click " + Skill + i + "/BuyButton", "click " + Skill + i + "/BuyButton", "click " + Skill + i + "/BuyButton");
        var status = Status();
        Assert.Equal(new[] { "+100%", "+24%", "+100%" }, status.Select(t => t.Split(' ')[0]));   // 50 + 25 + 25, 20 + 2 + 2
        Run("quit");
        Start(save);                                                       // the skills after a restart, as bought
        Assert.Equal(status, Status());
        // The price of the next skill 1 level, compared again after the cloud round trip.
        string cost = Text(Skill + "1/BuyButton/coste");
        // Uploads, closes the sync window, then downloads the same data back into the running
        // game.
        Run("click " + Top + "OptionsButton", "wait 0.2", "click OptionsWindow(Clone)/InfoContainer/CloudUploadButton", "wait 0.1",
            "click CloudSync(Clone)/Window/CloseButton", "click OptionsWindow(Clone)/InfoContainer/CloudDownloadButton", "wait 0.1");
        Assert.Equal(status, Status());                                    // loaded again from the cloud: alike
        Assert.Equal(cost, Text(Skill + "1/BuyButton/coste"));
        // Skill 3 at its one bought level raises the critical damage from 3 to 8, as in the
        // effects test.
        Run("click " + Sc + "SkillActivationButtons/Skill3Button", "wait 1");
        Assert.Equal(8f, GameController.GetCriticalDamage());
        Run("quit");
    }
}
