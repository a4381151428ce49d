// Treasures (inventory, substitution, slots, rating screen), the artifacts merchant and selling, the prestige
// reset, through the host's scene 0.
using System.Linq;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using Global;
using static Play;
using Xunit;

/// <summary>
/// Tests treasures, the artifacts merchant and the prestige reset through Host commands, checking
/// effect totals against what the inventories hold. Begin sets the treasure slot count back to its
/// base, then starts past the tutorial. Treasures enter a queue through QueueThree or One, and Keep
/// reveals and keeps the next one, returning the card as the host shows it. Sum rebuilds the six
/// effect totals from the kept treasures, for comparison with TreasuresManager's totals taken
/// before. Fame is set to an exact value by adding the difference, and the prices and balances
/// checked later follow from it.
/// </summary>
public class TreasuresJobs
{
    const string Card = "TreasureCanvas(Clone)", Sub = "TreasureSubstitution(Clone)/Container";
    const string Content = "Menu/UI/Bottom/Menu/Layers/Canvas Artifacts/layer 0/ScrollView/Content", Merchant = "ArtifactsMerchant";

    /// <summary>
    /// A slot purchase raises this static, so it returns to BASE_TREASURE_SLOTS before each start.
    /// </summary>
    static void Begin(string save = null) { InventoryManager.maxTreasures = InventoryManager.BASE_TREASURE_SLOTS; Start(TutorialDone(save)); }
    // Treasures queued as a reward gives them (RARE, MAGICAL, RARE), then each revealed and kept.
    static void QueueThree() { Object.FindObjectOfType<MissionManager>().FakeCallToGenerateTreasures(); Run("wait 0.5"); }
    // One more treasure, as the wheel or a chest gives it, revealed and kept.
    static void One() { TreasuresManager.AddBuyTreasureToQueue(GlobalMethods.TREASURE_TYPE.COMMON); TreasuresManager.CheckTreasuresInQueue(false); Keep(); }
    /// <summary>
    /// Reveals the card, shows it so its text lands in the output, then clicks again to keep it.
    /// </summary>
    static string Keep() => Run("click " + Card + "/RevealTreasureButton", "wait 0.1", "show " + Card + "/Card", "click " + Card + "/RevealTreasureButton", "wait 0.5");
    /// <summary>
    /// Six totals in a fixed order; Sum builds its entries in the same order.
    /// </summary>
    static float[] Totals() => new[] { TreasuresManager.BossLifeEffect, TreasuresManager.CriticProbabilityEffect, TreasuresManager.GoldQuantityEffect, TreasuresManager.TapDamageEffect, TreasuresManager.DPSEffect, TreasuresManager.BoxProbabilityEffect };
    /// <summary>
    /// For each index 0 to 5, adds every treasure's quantities whose effect type casts to that
    /// index: one effect of type 2 with quantity 1.5 adds 1.5 to entry 2, the gold total.
    /// </summary>
    static float[] Sum() => Enumerable.Range(0, 6).Select(e => InventoryManager.allTreasures.Sum(t => t.effectType.Select((x, i) => (int)x == e ? t.effectQuantity[i] : 0).Sum())).ToArray();

    [Fact]
    public void TreasuresInventoryAndRating()
    {
        var save = TutorialDone();
        Begin(save);
        // Totals before any treasure, so the gain can be compared with Sum.
        var before = Totals();
        QueueThree();
        Assert.Equal(3, TreasuresManager.GetTreasuresInQueue());
        // The first card shows Rare, a name and a bonus in bold.
        var shown = Keep();
        Assert.Contains("Rare", shown);
        Assert.Matches("Name \".+\"", shown);
        Assert.Contains("<b>+", shown);
        Keep(); Keep();
        Assert.Equal(0, TreasuresManager.GetTreasuresInQueue());
        Assert.Equal(3, InventoryManager.allTreasures.Count);
        // Each total rose by exactly what the three kept treasures hold.
        Assert.Equal(Sum(), Totals().Zip(before, (a, b) => a - b).ToArray());
        Run("click " + Content + "/InventoryButton", "wait 0.1");
        // Three of three base slots: the inventory is full.
        Assert.Equal("3 / 3", Text("InventoryCanvas/Container/Slots"));
        Assert.Contains(InventoryManager.allTreasures[2].name, Text("InventoryCanvas/Container/Treasures"));
        var items = InventoryManager.allTreasures.ToArray();

        // Full: the next goes to the substitution screen, kept in place of the second; then one bought a slot with
        // gems; then one discarded, and the queue emptied a third time: the rating screen asks.
        One();
        // The fourth treasure opens the substitution screen instead of joining the inventory.
        Assert.True(Host.Find(Sub).activeInHierarchy);
        Assert.Contains(items[0].name, Text(Sub + "/InventoryTreasure/Name"));
        // RightButton moves to the second kept treasure, which the new one replaces; the first
        // stays in place.
        Run("click " + Sub + "/RightButton", "click " + Sub + "/SubstituteButton", "wait 4");
        Assert.Same(items[0], InventoryManager.allTreasures[0]);
        Assert.NotSame(items[1], InventoryManager.allTreasures[1]);
        Assert.Null(Host.Find("TreasureSubstitution(Clone)"));
        double gems = double.Parse(Text("Menu/UI/Top/Canvas/Gems"));
        One();
        Assert.Equal("50", Text(Sub + "/BuySlotButton/Price"));
        // A fourth slot costs 50 gems, and the new treasure joins: four are held.
        Run("click " + Sub + "/BuySlotButton", "wait 4");
        Assert.Equal(4, InventoryManager.allTreasures.Count);
        Assert.Equal(gems - 50, double.Parse(Text("Menu/UI/Top/Canvas/Gems")));
        Assert.Equal(Sum(), Totals().Zip(before, (a, b) => a - b).ToArray());
        Assert.Null(Host.Find("Rating Screen(Clone)"));
        var kept = InventoryManager.allTreasures.ToArray();
        One();
        // Discarding leaves the four as they were.
        Run("click " + Sub + "/DiscardButton", "wait 4");
        Assert.Equal(kept, InventoryManager.allTreasures);
        // Never saves the rating state as 1 and closes the screen.
        Run("click Rating Screen(Clone)/Screen/ButtonGroup/NeverButton", "wait 0.1");
        Assert.Equal(1, ObscuredPrefs.GetInt(GlobalConstants.RATING_STATE));
        Assert.Null(Host.Find("Rating Screen(Clone)"));
        Run("quit");

        Begin(save);                                            // the inventory comes back with its effects
        Assert.Equal(kept.Select(t => t.name), InventoryManager.allTreasures.Select(t => t.name));
        Assert.Equal(Sum(), Totals().Zip(before, (a, b) => a - b).ToArray());
        Run("quit");
    }

    [Fact]
    public void SavedTreasureReadsAlikeInEveryLocale()
    {
        var save = TutorialDone();
        PlayerPrefs.SetInt(GlobalConstants.NUM_TREASURES, 1);
        // A saved treasure whose quantity is written with a decimal point.
        PlayerPrefs.SetString(GlobalConstants.TRS_ID + 0, "<treasure><name>Old Compass</name><type>Common</type><color>#ffffff</color><expression>%</expression>" +
            "<frameimage>frame_common</frameimage><treasureimage>treasure_0</treasureimage><effects><effect type=\"GOLD_QUANTITY\" quantity=\"1.5\" description=\"gold\" /></effects></treasure>");
        PlayerPrefs.Save();
        var was = System.Globalization.CultureInfo.CurrentCulture;
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");   // a comma for decimals
        // The culture is restored even if Begin throws.
        try { Begin(save); }
        finally { System.Globalization.CultureInfo.CurrentCulture = was; }
        // Still 1.5 under a culture whose decimal separator is a comma.
        Assert.Equal(1.5f, Assert.Single(InventoryManager.allTreasures).effectQuantity[0]);
        Run("quit");
    }

    static long Fame() => GameController.GetObtainedFame();

    [Fact]
    public void MerchantBuyRerollKeepAndSell()
    {
        var save = TutorialDone();
        Begin(save);
        // Fame becomes exactly 10 by adding the difference.
        GameController.AddObtainedFame(10 - Fame());
        Run("click " + Content + "/ArtifactsButton", "wait 0.5");
        string name = Text(Merchant + "/Details/Name");
        Assert.NotEqual("", name);
        Assert.NotEqual("", Text(Merchant + "/Details/Story"));
        Assert.Contains("%</b>", Text(Merchant + "/Details/Effects"));
        Assert.Equal("2", Text(Merchant + "/BuyButton/Price"));
        Run("click " + Merchant + "/BuyButton", "wait 4");
        // The first price is 2: 10 becomes 8.
        Assert.Equal(8, Fame());
        var art = Assert.Single(InventoryManager.allArtifacts);
        Assert.Equal(name, art.name);
        // The bought artifact adds 5 to the DPS total.
        Assert.Equal(5, ArtifactsManager.DPSEffect);
        // The next price doubles to 4.
        Assert.Equal("4", Text(Merchant + "/BuyButton/Price"));
        Assert.NotEqual(name, Text(Merchant + "/Details/Name"));    // a new offer, the bought one not in it
        Assert.Equal("2", Text(Merchant + "/RerollButton/Price"));
        Run("click " + Merchant + "/RerollButton", "wait 2");
        // A reroll costs 2: 8 becomes 6.
        Assert.Equal(6, Fame());
        string offer = Text(Merchant + "/Details/Name");
        Run("click " + Merchant + "/CloseButton", "quit");

        Begin(save);                                            // the offer and the artifact are kept
        Run("click " + Content + "/ArtifactsButton", "wait 0.5");
        Assert.Equal(offer, Text(Merchant + "/Details/Name"));
        Assert.Equal("4", Text(Merchant + "/BuyButton/Price"));
        Assert.Equal(5, ArtifactsManager.DPSEffect);

        // Sold from the artifacts inventory for half its price
        Run("click " + Content + "/InventoryButton", "wait 0.1", "click InventoryCanvas/Container/Artifacts/Artifact_" + art.id, "wait 0.1");
        // Half of the 2 it cost: fame goes from 6 to 7.
        Assert.Equal("1", Text("SellArtifact(Clone)/Content/SellButton/Fame"));
        Run("click SellArtifact(Clone)/Content/SellButton", "wait 3");
        Assert.Equal(7, Fame());
        // The sale removes the artifact, its DPS and its icon.
        Assert.Empty(InventoryManager.allArtifacts);
        Assert.Equal(0, ArtifactsManager.DPSEffect);
        Assert.Null(Host.Find("SellArtifact(Clone)"));
        Assert.Null(Host.Find("InventoryCanvas/Container/Artifacts/Artifact_" + art.id));

        // Sold for gems, for its whole price
        Run("click InventoryCanvas/Container/CloseButton", "click " + Content + "/ArtifactsButton", "wait 0.5", "click " + Merchant + "/BuyButton", "wait 4");
        art = Assert.Single(InventoryManager.allArtifacts);
        // Bought again at 4: 7 becomes 3.
        Assert.Equal(3, Fame());
        Run("click " + Merchant + "/CloseButton", "click " + Content + "/InventoryButton", "wait 0.1", "click InventoryCanvas/Container/Artifacts/Artifact_" + art.id, "wait 0.1");
        // Sold for gems, the whole 4 comes back, so fame goes from 3 to 7, and the gems fall from
        // 100 to 90.
        Assert.Equal("4", Text("SellArtifact(Clone)/Content/SellGemsButton/Fame"));
        Run("click SellArtifact(Clone)/Content/SellGemsButton", "click BuyConfirmation/ConfirmationScreen/AcceptButton", "wait 3");
        Assert.Equal(7, Fame());
        Assert.Equal("90", Text("Menu/UI/Top/Canvas/Gems"));
        Run("quit");
    }

    /// <summary>
    /// Clicks each slot in turn and reads the name it shows.
    /// </summary>
    static string[] Slots() => Enumerable.Range(0, 3).Select(i => { Run("click " + Merchant + "/Slots/Slot " + i); return Text(Merchant + "/Details/Name"); }).ToArray();

    [Fact]
    public void SavedOfferKeepsItsSlots()
    {
        var save = TutorialDone();
        Begin(save);
        GameController.AddObtainedFame(10 - Fame());
        Run("click " + Content + "/ArtifactsButton", "wait 0.5");
        var names = Slots();
        Run("quit");
        // The slot ids saved when the game quit.
        var ids = Enumerable.Range(0, 3).Select(i => PlayerPrefs.GetInt(GlobalConstants.ARTIFACT_PLACEHOLDER_ + i)).ToArray();
        Begin(save);
        Run("click " + Content + "/ArtifactsButton", "wait 0.5", "click " + Merchant + "/Slots/Slot 0", "click " + Merchant + "/BuyButton", "wait 4", "quit");
        for (int i = 0; i < 3; i++) PlayerPrefs.SetInt(GlobalConstants.ARTIFACT_PLACEHOLDER_ + i, ids[i]);   // an offer saved before the purchase
        PlayerPrefs.Save();

        Begin(save);                                            // the bought slot alone is drawn again, the others kept
        Run("click " + Content + "/ArtifactsButton", "wait 0.5");
        var shown = Slots();
        Assert.Equal(names.Skip(1), shown.Skip(1));
        // The redrawn slot holds none of the three first names.
        Assert.DoesNotContain(shown[0], names);
        // Switches the scene away and back, then reopens the merchant.
        Run("click " + Merchant + "/CloseButton", "click ChangeScene/Button", "wait 1", "click ChangeScene/Button", "wait 3", "click " + Content + "/ArtifactsButton", "wait 0.5");
        Assert.Equal(shown, Slots());                           // loaded again after the switch: the same three
        Run("quit");
        Assert.Equal(3, PlayerPrefs.GetInt(GlobalConstants.NUM_ARTIFACTS_GENERATED));
    }

    [Fact]
    public void TooLittleFameBuysNothing()
    {
        Begin();
        // Fame 1, below the first price of 2.
        GameController.AddObtainedFame(1 - Fame());
        Run("click " + Content + "/ArtifactsButton", "wait 0.5");
        Assert.Contains("refused", Run("click " + Merchant + "/BuyButton"));
        // A direct call to BuyArtifact buys nothing either.
        Object.FindObjectOfType<ArtifactsManager>().BuyArtifact();
        Run("wait 3");
        Assert.Empty(InventoryManager.allArtifacts);
        Assert.Equal(1, Fame());
        // Prices for the first four purchases double from 2: 2, 4, 8, 16.
        Assert.Equal(new long[] { 2, 4, 8, 16 }, Enumerable.Range(0, 4).Select(ArtifactsManager.CalculateFamePrice));
        Run("quit");
    }

    [Fact]
    public void ResetKeepsFameArtifactsAndTreasures()
    {
        Begin();
        // Three treasures are kept, then fame 2 buys one artifact, leaving 0.
        QueueThree(); Keep(); Keep(); Keep();
        GameController.AddObtainedFame(2 - Fame());
        Run("click " + Content + "/ArtifactsButton", "wait 0.5", "click " + Merchant + "/BuyButton", "wait 4", "click " + Merchant + "/CloseButton");
        // Taps raise the world level and earn money, both of which the reset clears.
        Taps(300);
        Assert.True(LevelController.worldLevel > 1 && GameController.money > 0);
        GameController.AddQueuedFame(5);
        var treasures = InventoryManager.allTreasures.ToArray();
        int resets = ResetButton.numResets;
        Run("click " + Content + "/ResetButton", "wait 1");
        Assert.Equal(1, LevelController.worldLevel);
        Assert.Equal(0, GameController.money);
        // The reset adds the 5 queued to the 0 held and empties the queue.
        Assert.Equal(5, Fame());
        Assert.Equal(0, (long)GameController.GetQueuedFame());
        // The treasures, the one artifact and the reset count survive, while level and money go
        // back.
        Assert.Equal(treasures, InventoryManager.allTreasures);
        Assert.Single(InventoryManager.allArtifacts);
        Assert.Equal(resets + 1, ResetButton.numResets);
        Run("quit");
    }
}
