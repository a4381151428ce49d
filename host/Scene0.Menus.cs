// Scene 0, Menus part: the bottom tabs, the tutorial prefab and the GlobalVariables tutorial
// references, the exit window (back key), the no-internet popup's content, the banner buttons, the version label.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Global;
using static Host;

public static partial class Scene0
{
    static partial void Menus()
    {
        var gv = Obj("Controllers/GameController").GetComponent<GlobalVariables>();
        var menu = Obj("Menu/UI/Bottom/Menu").GetComponent<Menu>();

        // The bottom tabs: captain, crew, artifacts (inventory), shop. Each carries a collider, so the touch that
        // presses it also reaches OnMouseDown (the tutorial's TUT_* steps) before the button's onClick.
        var tabs = new Button[4];
        for (int i = 0; i < 4; i++)
        {
            int n = i;
            var b = tabs[i] = Obj("Menu/UI/Bottom/Menu/ButtonCanvas/button" + i).GetComponent<Button>();
            b.gameObject.AddComponent<BoxCollider2D>();
            b.onClick.AddListener(() => Engine.TapObject(b.gameObject));
            b.onClick.AddListener(() => menu.ClickButton(n));
        }
        tabs[0].gameObject.AddComponent<TUT_BUY_CAPTAIN2>();
        tabs[1].gameObject.AddComponent<TUT_BUY_CREW2>();
        tabs[2].gameObject.AddComponent<TUT_ARTIFACTS1>();
        var store = Found<StorefrontData>();
        if (store != null && store.openStoreButton != tabs[3]) tabs[3].onClick.AddListener(() => store.SetVisible = true);

        // The tutorial: popup (child 0, its text and close button) and the hand that points the way
        var tut = Prefab("Tutorial");
        tut.AddComponent<TutorialManager>();
        Label("Tutorial Popup/Popup Canvas/Text", "", tut);
        Add<Button>("Tutorial Popup/TutorialCanvas/CloseButton", tut);
        tut.transform.GetChild(0).localPosition = new Vector3(0, -3000, 0);
        Add<Image>("ContainerForHandAnimation/Hand", tut);
        FillTree(tut);
        gv.TutorialPrefabReference = tut;
        gv.captainMenuButtonReference = tabs[0].gameObject;
        gv.crewMenuButtonReference = tabs[1].gameObject;
        gv.inventoryMenuButtonReference = tabs[2].gameObject;
        gv.shopMenuButtonReference = tabs[3].gameObject;
        gv.menuReference = menu;
        const string deck = Layers + "/Canvas Deck/layer 0/ScrollView", crew = Layers + "/Canvas Crew/layer 0/ScrollView";
        gv.captainScrollviewReference = Obj(deck).GetComponent<ScrollRect>();
        gv.crewScrollviewReference = Obj(crew).GetComponent<ScrollRect>();
        gv.captainBuyButtonReference = Obj(deck + "/Content/Captain/BuyButton");
        gv.crewMemberBuyButtonReference = Obj(crew + "/Content/Crew 0/BuyButton");
        const string artifacts = Layers + "/Canvas Artifacts/layer 0/ScrollView/Content";
        gv.artifactsMerchantButtonReference = Obj(artifacts + "/ArtifactsButton");
        gv.artifactsInventoryButtonReference = Obj(artifacts + "/InventoryButton");
        var video = Found<GoldVideo>();
        if (video != null && video.videoButton != null) gv.videoButtonReference = video.videoButton.gameObject;

        // The missions panel slides in from its button
        var missions = Found<MissionManager>();
        if (missions != null)
        {
            var move = Add<MoveMissionMenu>("Canvas", missions.gameObject);
            move.isMissionCanvas = true;
            var open = Add<Button>("Menu/UI/Top/Canvas/MissionsButton");
            open.onClick.AddListener(() => move.SetVisible = !move.SetVisible);
            gv.missionsButtonReference = open.gameObject;
        }

        // The back key's exit window
        gv.ExitWindowPrefab = Prefab("ExitWindow");
        Add<Image>("Image", gv.ExitWindowPrefab);

        // The no-internet popup: its text and OK button
        var popup = Prefabs.InternetPopup.GetComponent<InternetPopup>();
        popup.infoText = Label("Screen/InfoText", "", popup.gameObject);
        popup.okMiddleButton = Add<Button>("Screen/OkButton", popup.gameObject);
        Lang(Label("Screen/OkButton/Text", "", popup.gameObject), GlobalConstants.T_POPUP, 1);

        // The banner test buttons and the ads manager they call
        Add<TalroDor.Ads.AdsManager>("Ads");
        Label("Ads/ShowBanner/Text"); Add<Button>("Ads/ShowBanner"); Add<ButtonShowBanner>("Ads/ShowBanner");
        Label("Ads/DestroyBanner/Text"); Add<Button>("Ads/DestroyBanner"); Add<ButtonDestroyBanner>("Ads/DestroyBanner");

        // The version label from the manifest
        Add<VersionUpdater>("Menu/UI/Top/Canvas/Version").androidManifestXML = Resources.Load<TextAsset>("XML/AndroidManifest");
    }

    // A game component another part placed in the scene (null when it isn't there).
    static T Found<T>() where T : Component =>
        Engine.AllRoots.Select(r => r.GetComponentInChildren<T>(true)).FirstOrDefault(c => c != null);
}
