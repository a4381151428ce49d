// Scene 0's treasures part: the inventory, the treasure canvas and substitution prefabs, the rating
// screen, the artifacts merchant with its sell popup, and the prestige reset button.
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using Global;
using static Host;

public static partial class Scene0
{
    /// <summary>
    /// Scroll content of the artifacts layer. It is the same path that Build spells as Layers plus
    /// "/Canvas Artifacts/layer 0/ScrollView/Content", where Build already made the
    /// ArtifactsButton. The inventory and reset buttons are added here under it.
    /// </summary>
    const string ArtifactsContent = "Menu/UI/Bottom/Menu/Layers/Canvas Artifacts/layer 0/ScrollView/Content";

    /// <summary>
    /// Builds the treasure, substitution, rating and sell prefabs, then wires the inventory and the
    /// merchant into the scene. It reads two things Build makes before calling it: the
    /// GlobalVariables on the game controller and the ArtifactsButton's Button. So it has to run
    /// after both exist.
    /// </summary>
    static partial void Treasures()
    {
        // The treasure canvas and substitution prefabs are handed over through this component's
        // fields rather than by a resource path, so the component must already sit on the game
        // controller.
        var gv = Obj("Controllers/GameController").GetComponent<GlobalVariables>();

        // The treasure canvas: a hidden card, revealed and kept with the same button
        var canvas = Prefab("TreasureCanvas");
        // The manager sits on the prefab root, and each of its fields below points at a child of
        // this same prefab.
        var tm = canvas.AddComponent<TreasuresManager>();
        tm.mainContainer = Obj("Card", canvas);
        tm.treasureNameText = Label("Card/Name", "", canvas);
        tm.treasureTypeText = Label("Card/Type", "", canvas);
        tm.treasureEffectsText = Label("Card/Effects", "", canvas);
        tm.frameImage = Add<Image>("Card/Frame", canvas);
        tm.treasureImage = Add<Image>("Card/Frame/Image", canvas);
        tm.treasureFX = Add<SkeletonAnimation>("Card/FX", canvas);
        Add<Button>("RevealTreasureButton", canvas);
        Obj("GenerateNewTreasure", canvas);
        // FillTree comes after every field above is set, once the whole card tree exists.
        FillTree(canvas);
        gv.TreasureCanvasPrefabReference = canvas;

        // The substitution screen: the new treasure against one of the inventory's
        var sub = Prefab("TreasureSubstitution");
        // The RectTransform gives the substitution root the same UI rect its children have.
        sub.AddComponent<RectTransform>();
        Add<Image>("BlockingBackground", sub);
        var ts = sub.AddComponent<TreasureSubstitution>();
        ts.mainContainer = Obj("Container", sub);
        ts.buySlotButton = Add<Button>("Container/BuySlotButton", sub);
        ts.buySlotPriceText = Label("Container/BuySlotButton/Price", "", sub);
        ts.buySlotImage = Obj("Container/BuySlotButton/Slot", sub);
        ts.discardButton = Add<Button>("Container/DiscardButton", sub);
        ts.substituteButton = Add<Button>("Container/SubstituteButton", sub);
        ts.moveLeftButton = Add<Button>("Container/LeftButton", sub);
        ts.moveRightButton = Add<Button>("Container/RightButton", sub);
        ts.newTreasure = Obj("Container/NewTreasure", sub);
        ts.newTreasureFrame = Add<Image>("Container/NewTreasure/Frame", sub).gameObject;
        ts.newTreasureImage = Add<Image>("Container/NewTreasure/Frame/Image", sub).gameObject;
        ts.newTreasureName = Label("Container/NewTreasure/Name", "", sub);
        ts.newTreasureType = Label("Container/NewTreasure/Type", "", sub);
        ts.newTreasureEffects = Label("Container/NewTreasure/Effects", "", sub);
        ts.newTreasureFX = Add<SkeletonAnimation>("Container/NewTreasure/FX", sub);
        // Unlike the new treasure, whose frame is a separate Frame child, the inventory side's
        // frame is the InventoryTreasure object itself. Its picture sits deeper, under Holder.
        ts.inventoryTreasureFrame = Add<Image>("Container/InventoryTreasure", sub).gameObject;
        // Back is created before Holder so that Holder comes second among InventoryTreasure's
        // children, the position the note below relies on.
        Obj("Container/InventoryTreasure/Back", sub);
        Add<Image>("Container/InventoryTreasure/Holder/Image", sub);   // child 1, child 0: the treasure's image
        ts.inventoryTreasureName = Label("Container/InventoryTreasure/Name", "", sub);
        ts.inventoryTreasureType = Label("Container/InventoryTreasure/Type", "", sub);
        ts.inventoryTreasureEffects = Label("Container/InventoryTreasure/Effects", "", sub);
        ts.inventoryTreasureFX = Add<SkeletonAnimation>("Container/InventoryTreasure/FX", sub);
        FillTree(sub);
        gv.TreasureSubstitutionPrefabReference = sub;

        // The rating screen, loaded by path every third treasure
        var rating = Prefab("Rating Screen");
        rating.AddComponent<RatingScreen>();
        foreach (var b in new[] { "RateButton", "NoButton", "NeverButton" }) Add<Button>("Screen/ButtonGroup/" + b, rating);
        // Both texts are set here as fixed strings, one per language, rather than taken from LM's
        // XML files.
        Label("Screen/esp_text", "¿Te gusta el juego? ¡Puntúalo!", rating);
        Label("Screen/eng_text", "Enjoying the game? Rate it!", rating);
        // This prefab is only registered under this path and is not stored on GlobalVariables, so
        // the path has to match the one used to load it.
        Resources.Register("Prefabs/UI/Rating Screen", rating);

        // The inventory: treasures, slots and the owned artifacts (each opens the sell popup)
        var sell = Prefab("SellArtifact");
        // The sell popup is built before the inventory because the inventory keeps it in
        // sellArtifactPrefab.
        var sa = sell.AddComponent<SellArtifact>();
        // Arrow is made first so that Content, below, becomes the popup's second child, the index
        // its note gives.
        sa.arrowImage = Add<Image>("Arrow", sell);
        Obj("Content", sell);                                           // child 1: what shrinks when sold
        sa.artifactImage = Add<Image>("Content/Artifact", sell);
        sa.fameImage = Obj("Content/Fame", sell);
        sa.sellNormalButton = Add<Button>("Content/SellButton", sell);
        sa.normalFameText = Label("Content/SellButton/Fame", "", sell);
        sa.sellGemsButton = Add<Button>("Content/SellGemsButton", sell);
        sa.gemsFameText = Label("Content/SellGemsButton/Fame", "", sell);
        sa.closePopUpButton = Add<Button>("Content/CloseButton", sell);
        FillTree(sell);
        // Each owned-artifact button is this prefab: a Button on the root with a single Text
        // child.
        var artifactButton = Prefab("ArtifactButton");
        artifactButton.AddComponent<Button>();
        Label("Text", "", artifactButton);

        // The inventory is a scene object, not a prefab, and it receives both prefabs built above
        // through its fields.
        var inv = Add<InventoryManager>("InventoryCanvas");
        inv.mainContainer = Obj("InventoryCanvas/Container");
        inv.closeButton = Add<Button>("InventoryCanvas/Container/CloseButton");
        inv.treasuresText = Label("InventoryCanvas/Container/Treasures");
        inv.slotsText = Label("InventoryCanvas/Container/Slots");
        inv.artifactsContent = Obj("InventoryCanvas/Container/Artifacts").transform;
        inv.artifactButtonPrefab = artifactButton;
        inv.sellArtifactPrefab = sell;
        // The inventory button is created on the artifacts layer. Its click does nothing but set
        // the inventory's SetVisible.
        var openInventory = Add<Button>(ArtifactsContent + "/InventoryButton");
        openInventory.onClick.AddListener(() => inv.SetVisible = true);

        // The artifacts merchant: three offered artifacts, their details, buy and reroll for fame
        var am = Add<ArtifactsManager>("ArtifactsMerchant");
        // As on the substitution root, a RectTransform is added on the merchant's own object.
        am.gameObject.AddComponent<RectTransform>();
        am.xmlArtifacts = Resources.Load<TextAsset>("XML/Artifacts");
        // The array is sized to match the loop's three slots, so index i holds the Artifact image
        // of Slot i.
        am.placeholdersGO = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            // The Image and the Button go on the slot object itself, while the array keeps the
            // nested Frame/Artifact image. For example, slot 2 is clicked at Slot 2 and shows its
            // artifact at Slot 2/Frame/Artifact.
            Add<Image>("ArtifactsMerchant/Slots/Slot " + i).gameObject.AddComponent<Button>();
            am.placeholdersGO[i] = Add<Image>("ArtifactsMerchant/Slots/Slot " + i + "/Frame/Artifact").gameObject;
        }
        am.buyButton = Add<Button>("ArtifactsMerchant/BuyButton");
        am.buyArtifactPrice = Label("ArtifactsMerchant/BuyButton/Price");
        am.rerollButton = Add<Button>("ArtifactsMerchant/RerollButton");
        am.rerollArtifactsPrice = Label("ArtifactsMerchant/RerollButton/Price");
        am.closeMenuButton = Add<Button>("ArtifactsMerchant/CloseButton");
        am.artifactName = Label("ArtifactsMerchant/Details/Name");
        am.artifactType = Label("ArtifactsMerchant/Details/Type");
        am.artifactStory = Label("ArtifactsMerchant/Details/Story");
        am.artifactEffects = Label("ArtifactsMerchant/Details/Effects");
        am.maxLvl = Label("ArtifactsMerchant/Details/MaxLevel");
        // Both the close button and the ArtifactsButton drive the merchant only through
        // SetVisible, with false and true.
        am.closeMenuButton.onClick.AddListener(() => am.SetVisible = false);
        // Obj plus GetComponent finds the Button that Build added on this path before calling
        // Treasures. If this ran before that line, no Button would be found and adding the
        // listener would fail.
        Obj(ArtifactsContent + "/ArtifactsButton").GetComponent<Button>().onClick.AddListener(() => am.SetVisible = true);

        // The prestige reset
        Add<Button>(ArtifactsContent + "/ResetButton").gameObject.AddComponent<ResetButton>();
    }
}
