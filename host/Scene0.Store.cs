// Scene 0's store part: the store canvas (gem store built from the catalog, event store with its three
// chests and opened-chest screen, the ship skins list), its button prefabs, the purchase confirmation screen, the
// ship's skin on Game and the try-skin screen prefab.
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using static Host;

public static partial class Scene0
{
    const string StoreRoot = "StoreCanvas/InfoContainer", EventStore = StoreRoot + "/EventStore";

    static partial void Store()
    {
        // The ship's three parts and the skin that dresses them
        var ship = Add<ShipSkinController>("Game");
        ship.bottomImage = Add<SpriteRenderer>("Game/Barco/Bottom");
        ship.deckImage = Add<SpriteRenderer>("Game/Barco/Deck");
        ship.middleImage = Add<SpriteRenderer>("Game/Barco/Middle");
        Resources.Register("Prefabs/EventsStore/SkinItemContainer", SkinItemPrefab());
        Resources.Register("Prefabs/EventsStore/TrySkinScreen", TrySkinPrefab());

        // The gem store: the shop tab opens it, its close button hides it
        var store = Add<StorefrontData>(StoreRoot);
        Add<RectTransform>(StoreRoot);
        store.storeScrollerContent = Obj(StoreRoot + "/Store/StoreScroller/Content");
        store.offlineLabel = Label(StoreRoot + "/Store/OfflineLabel", "Offline").gameObject;
        store.openStoreButton = Obj("Menu/UI/Bottom/Menu/ButtonCanvas/button3").GetComponent<Button>();
        store.openStoreButton.onClick.AddListener(() => store.SetVisible = true);
        var menu = Obj("Menu/UI/Bottom/Menu").GetComponent<Menu>();
        Add<Button>(StoreRoot + "/CloseButton").onClick.AddListener(() => { store.SetVisible = false; menu.ClickButton(30); });
        var gems = new GameObject[6];
        for (int i = 0; i < 6; i++) gems[i] = StoreButton("GemsButton" + (i + 1), "GemsTexts/GemsQuantityText", "PriceTexts/NormalPrice",
            "Rewards/PrizeText", "Rewards/ArtifactType", "PlusSign", "BandaPorcentaje/Text");
        (store.storeGreenButton_1, store.storeGreenButton_2, store.storeGreenButton_3) = (gems[0], gems[1], gems[2]);
        (store.storeGreenButton_4, store.storeGreenButton_5, store.storeGreenButton_6) = (gems[3], gems[4], gems[5]);
        foreach (var g in gems) for (int n = 1; n <= 4; n++) Obj("Rewards/" + n + "treasure", g);
        store.storePackButton = StoreButton("StarterPackButton", "TitleText", "GemsTexts/GemsQuantityText", "RewardTexts/PrizeText",
            "RewardTexts/ArtifactType", "PriceTexts/RealValueText", "PriceTexts/DiscountText");
        store.storeIdolButton = StoreButton("PowerIdolButton", "PriceTexts/NormalPrice");
        store.storePotionButton = StoreButton("RejuvPotionButton", "PriceTexts/NormalPrice");
        store.storeFameButton = StoreButton("FameButton", "DescriptionTexts/2xText", "PriceTexts/NormalPrice");
        store.storeChestButton = StoreButton("MoctezumaChestButton", "DescriptionTexts/2xText", "PriceTexts/NormalPrice");

        // The confirmation screen of gem purchases and the loading overlay
        var confirm = Add<BuyConfirmation>("BuyConfirmation");
        confirm.confirmationScreen = Obj("BuyConfirmation/ConfirmationScreen");
        confirm.acceptButton = Add<Button>("BuyConfirmation/ConfirmationScreen/AcceptButton");
        confirm.cancelButton = Add<Button>("BuyConfirmation/ConfirmationScreen/CancelButton");
        confirm.loadingScreen = Obj("BuyConfirmation/Loading");

        // The event store: three chests (price text at child 3), their popup and the opened-chest screen
        var ev = Add<EventStoreController>(EventStore);
        Button Chest(string name)
        {
            var b = Add<Button>(EventStore + "/Chests/" + name);
            Add<Image>("Image", b.gameObject); Obj("Name", b.gameObject); Obj("Currency", b.gameObject); Label("Price", "", b.gameObject);
            return b;
        }
        ev.smallChestButton = Chest("SmallChest"); ev.mediumChestButton = Chest("MediumChest"); ev.bigChestButton = Chest("BigChest");
        const string pop = EventStore + "/ChestPopUp";
        ev.chestPopUpGO = Obj(pop);
        Add<Image>(pop + "/Background"); Obj(pop + "/Window");
        ev.closePopUpButton = Add<Button>(pop + "/Window/CloseButton");
        ev.buyChestButton = Add<Button>(pop + "/Window/BuyButton"); Label(pop + "/Window/BuyButton/Price");
        ev.popUpInfoText = Obj(pop + "/Window/Info");
        foreach (var n in new[] { "Title", "Fame", "Treasure", "SkinPieces", "Gold" }) Label(pop + "/Window/Info/" + n);
        ev.smallChestForPopUpGO = Add<SkeletonAnimation>(pop + "/Window/SmallChest").gameObject;
        ev.mediumChestForPopUpGO = Add<SkeletonAnimation>(pop + "/Window/MediumChest").gameObject;
        ev.bigChestForPopUpGO = Add<SkeletonAnimation>(pop + "/Window/BigChest").gameObject;
        ev.chestPopUpGO.SetActive(false);
        const string open = EventStore + "/OpenChestScreen";
        ev.openChestScreen = Obj(open);
        Add<Image>(open + "/Background"); Add<Image>(open + "/FXBackground"); Obj(open + "/Content");
        ev.showPrizeButton = Add<Button>(open + "/Content/ShowPrizeButton");
        ev.lightsBeam = Add<Image>(open + "/Content/LightsBeam");
        ev.itemToGive = Add<Image>(open + "/Content/ItemToGive").gameObject;
        ev.itemNameText = Label(open + "/Content/ItemName");
        ev.itemNumberText = Label(open + "/Content/ItemNumber/Text");
        ev.numItemsToGiveText = Label(open + "/Content/ItemsLeft/Text");
        ev.skinProgressBar = ProgressBar(Obj(open + "/Content"), "SkinProgressBar");
        ev.upgradeAvailableGO = Obj(open + "/Content/UpgradeAvailable");
        ev.skinIcon = Obj(open + "/Content/SkinIcon");
        var t = ev.treasureObjects = Obj(open + "/Content/Treasure");
        Label("Name", "", t);
        Add<SkeletonAnimation>("Card/FX", t); Add<Image>("Card/Frame/Image", t); Add<Image>("Card/Treasure/Image", t);
        Obj("Shine", t); Label("Effects", "", t); Label("Type", "", t);
        foreach (var g in new[] { ev.itemToGive, ev.itemNameText.gameObject, ev.itemNumberText.transform.parent.gameObject,
            ev.numItemsToGiveText.transform.parent.gameObject, ev.skinProgressBar, ev.upgradeAvailableGO, t, ev.openChestScreen }) g.SetActive(false);

        // The skins list: SkinsManager fills it with a SkinItemContainer a skin; this button puts the ship's own look back
        Obj(EventStore + "/SkinsAccordionElement/SkinsStoreScroller/Content");
        Add<Button>(EventStore + "/SkinsAccordionElement/DefaultSkinButton");
        Add<DefaultSkinButtonStateController>(EventStore + "/SkinsAccordionElement/DefaultSkinButton");
    }

    // A store button prefab: a Button and the texts the storefront fills.
    static GameObject StoreButton(string name, params string[] texts)
    {
        var p = Prefab(name);
        p.AddComponent<Button>();
        foreach (var t in texts) Label(t, "", p);
        return p;
    }

    // A progress bar as the skins' are laid out: background, fill area (its fill at child 0), handle, "n / max" text.
    static GameObject ProgressBar(GameObject under, string name)
    {
        var s = Add<Slider>(name, under);
        Add<Image>("Background", s.gameObject); Add<Image>("Fill Area/Fill", s.gameObject); Obj("Handle Slide Area", s.gameObject);
        Label("Text", "", s.gameObject);
        return s.gameObject;
    }

    // One skin's row, its children in the order SkinsManager reads them by index.
    static GameObject SkinItemPrefab()
    {
        var p = Prefab("SkinItemContainer");
        Add<Image>("Preview", p);
        Obj("PremiumPrice", p).SetActive(false); Label("PremiumPrice/Text", "", p);
        ProgressBar(p, "Pieces");
        Obj("Frame", p);
        Label("Effects", "", p);
        Label("Name", "", p);
        foreach (var b in new[] { "Preview", "Equip", "Equipped", "LevelUp" }) Add<Button>("Buttons/" + b, p);
        for (int i = 0; i < 5; i++) Obj("Stars/Star " + i, p).SetActive(false);
        Label("PiecesText", "", p);
        FillTree(p);
        return p;
    }

    // The try-skin screen: the whole ship in the skin, its name and effects, buy (premium skins) and back.
    static GameObject TrySkinPrefab()
    {
        var p = Prefab("TrySkinScreen");
        var t = p.AddComponent<TrySkin>();
        t.buyButton = Add<Button>("Canvas/BuyButton", p); Label("Canvas/BuyButton/Price", "", p);
        t.buyButton.gameObject.SetActive(false);
        t.backButton = Add<Button>("Canvas/BackButton", p);
        t.skinNameText = Label("Canvas/Name", "", p);
        t.skinEffectText = Label("Canvas/Effects", "", p);
        t.bottomImage = Add<SpriteRenderer>("Ship/Bottom", p);
        t.deckImage = Add<SpriteRenderer>("Ship/Deck", p);
        t.middleImage = Add<SpriteRenderer>("Ship/Middle", p);
        FillTree(p);
        return p;
    }
}
