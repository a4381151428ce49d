// Scene 0, the main game, as the scene file would hold it: the objects the code finds by path, its components
// and the inspector fields that point at other game components, at prefabs and at arrays the code indexes.
using UnityEngine;
using UnityEngine.UI;
using Global;
using static Host;

public static partial class Scene0
{
    /// <summary>
    /// Top is the top bar's canvas, which Tavern also uses for its button. Layers is the parent of
    /// the deck, crew and artifacts canvases and of the buy group.
    /// </summary>
    const string Top = "Menu/UI/Top/Canvas", Layers = "Menu/UI/Bottom/Menu/Layers";

    /// <summary>
    /// Builds the scene in one pass: controllers, the game controller's components, the top bar,
    /// the play field, the camera and the menu, then the parts. The parts come last because they
    /// read what this method made, such as GlobalVariables, the Menu, button3 and the
    /// ArtifactsButton's Button.
    /// </summary>
    public static void Build()
    {
        // Controllers: the language first, as every LanguageText asks it on waking
        var lm = Add<LM>("Controllers/LM");
        lm.xmlEspañol = Resources.Load<TextAsset>("XML/Spanish");
        lm.xmlIngles = Resources.Load<TextAsset>("XML/English");
        var audio = Add<AudioManager>("Controllers/AudioManager");
        Add<AudioSource>("Controllers/AudioManager/Music"); // the three sources the inspector points at
        audio.musicAS = Obj("Controllers/AudioManager/Music").GetComponent<AudioSource>();
        audio.sfxAS = Add<AudioSource>("Controllers/AudioManager/SFX");
        audio.wheelAS = Add<AudioSource>("Controllers/AudioManager/Wheel");
        Add<AssetLoader>("Controllers/AssetLoader");

        // Every controller below shares this one object, so other code reaches any of them with
        // GetComponent on it, as Treasures does for GlobalVariables.
        var gcGo = Obj("Controllers/GameController");
        var gc = gcGo.AddComponent<GameController>();
        var lc = gcGo.AddComponent<LevelController>();
        var ds = gcGo.AddComponent<DamageSystem>();
        var coins = gcGo.AddComponent<CoinManager>();
        var crew = gcGo.AddComponent<CrewManager>();
        var events = gcGo.AddComponent<EventsManager>();
        var gv = gcGo.AddComponent<GlobalVariables>();
        gcGo.AddComponent<DataManager>();
        gcGo.AddComponent<InternetChecker>().popUp = Prefabs.InternetPopup;
        gcGo.AddComponent<BackEndManager>();

        // The loading screen, gone once the data is loaded
        Add<LoadingScreen>("LoadingScreen");
        Lang(Label("LoadingScreen/Text"), "UI", 17);

        // The top bar: gold, levels, damage, the enemy's health and the boss buttons
        Label(Top + "/Money", "0");
        Label(Top + "/WorldLevel", "1");
        Label(Top + "/WorldSubLevel", "");
        gc.dpt_text = Label(Top + "/DPT");
        gc.dps_text = Label(Top + "/DPS");
        // Each UpdateDamage keeps its type string and a Label on its own object. The DPT and DPS
        // numbers themselves go to the GameController's dpt_text and dps_text.
        var dpt = Add<UpdateDamage>(Top + "/DPT Label"); dpt.type = "DPT"; dpt.text = Label(Top + "/DPT Label");
        var dps = Add<UpdateDamage>(Top + "/DPS Label"); dps.type = "DPS"; dps.text = Label(Top + "/DPS Label");
        // The gems and event-points counters each carry their component and their Text on the same
        // object, and both start at "0".
        Add<VirtualCurrencyText>(Top + "/Gems"); Label(Top + "/Gems", "0");
        Add<EventPointsText>(Top + "/EventPoints"); Label(Top + "/EventPoints", "0");
        gc.goldScreenPrefabReference = Prefabs.GoldScreen;
        // Filled is the Image type whose fillAmount is drawn, which lets the health bar shrink to
        // a fraction of its width.
        ds.healthBar = Add<Image>(Top + "/Health/Bar"); ds.healthBar.type = Image.Type.Filled;
        ds.healthText = Label(Top + "/Health/Text");
        ds.bossTimeText = Label(Top + "/Health/BossTime");
        lc.enterBossButton = Add<Button>(Top + "/BossButtons/EnterBoss");
        lc.leaveBossButton = Add<Button>(Top + "/BossButtons/LeaveBoss");
        lc.fameText = Label(Top + "/Fame/Text");

        // The ship: the game field
        Obj("Game/Barco/Crew/LevelUpEffect");
        Obj("Game/boxEffect");
        Obj("Game/background");
        // The five wave objects exist before the array below refers to them.
        for (int i = 0; i < 5; i++) Obj("Game/Sea/wave " + i);
        // The new array keeps the length wavesGO already has, and every position past 4 reuses
        // wave 4. For example, with a length of 7, indices 4, 5 and 6 all hold Game/Sea/wave 4.
        lc.wavesGO = new GameObject[lc.wavesGO.Length];
        for (int i = 0; i < lc.wavesGO.Length; i++) lc.wavesGO[i] = Obj("Game/Sea/wave " + System.Math.Min(i, 4));
        lc.backgroundToChange = Obj("Game/background");
        lc.pooledGameObject = Prefabs.Enemy;
        ds.damageTextPrefab = Prefabs.DamageText;
        ds.damageTextParent = Obj("Game/DamageTexts").transform;
        coins.coinPrefab = Prefab("Coin");
        var chest = Add<ChestEvent>("Game/Events/EventChest");
        Obj("Game/Events/Smoke Effect");
        events.chestGO = chest.gameObject;
        // The camera sees the play field, whose enemies stand at (0, 148): 540 by 960 world units
        var camera = Obj("Main Camera").AddComponent<Camera>();
        // The MainCamera tag is what Unity's Camera.main looks up.
        camera.tag = "MainCamera";
        // Orthographic size is half the view's height. A size of 480 gives a view 960 units tall,
        // and a 9:16 screen then spans 540 units wide.
        camera.orthographicSize = 480f;

        // The menu: captain (deck), crew, artifacts
        var menu = Add<Menu>("Menu/UI/Bottom/Menu");
        menu.deckCanvas = Obj(Layers + "/Canvas Deck");
        menu.crewCanvas = Obj(Layers + "/Canvas Crew");
        menu.artifactsCanvas = Obj(Layers + "/Canvas Artifacts");
        Obj(Layers + "/damageLayer").tag = "damageLayer";
        Add<BuyGroupSelector>(Layers + "/Flags_BuyGroup");
        foreach (var n in new[] { "Buy1", "Buy10", "Buy25", "Buy100", "Buy1000" }) Add<Button>(Layers + "/Flags_BuyGroup/" + n);
        // These are button0 to button3. Store later finds button3 by path and adds its open-store
        // listener to it.
        for (int i = 0; i < 4; i++) Add<Button>("Menu/UI/Bottom/Menu/ButtonCanvas/button" + i);
        crew.buyGroupButtonCaptain = Add<Button>(Layers + "/Canvas Deck/layer 0/BuyGroupsButton");
        crew.buyGroupButton = Add<Button>(Layers + "/Canvas Crew/layer 0/BuyGroupsButton");
        // Captain and CrewManager are linked both ways, through captain.crewManager and
        // crew.captain, before any part runs.
        var captain = Add<Captain>(Layers + "/Canvas Deck/layer 0/ScrollView/Content/Captain");
        captain.crewManager = crew;
        crew.captain = captain;
        // There are MAX_CREW_MEMBERS rows, and each Tripulation's id equals its index. For
        // example, Crew 3 has id 3 and sits at crewMembers[3].
        crew.crewMembers = new GameObject[CrewManager.MAX_CREW_MEMBERS];
        for (int i = 0; i < crew.crewMembers.Length; i++)
        {
            var t = Add<Tripulation>(Layers + "/Canvas Crew/layer 0/ScrollView/Content/Crew " + i);
            t.id = i;
            crew.crewMembers[i] = t.gameObject;
        }
        crew.canvas = Obj("CrewInfoCanvas");
        // Seven skill rows are kept in three parallel arrays: index i of skills, skillNames and
        // skillDescriptions all belong to Skill i.
        crew.skills = new GameObject[7];
        crew.skillNames = new Text[7];
        crew.skillDescriptions = new Text[7];
        for (int i = 0; i < 7; i++)
        {
            crew.skills[i] = Obj("CrewInfoCanvas/Skills/Skill " + i);
            crew.skillNames[i] = Add<Text>("CrewInfoCanvas/Skills/Skill " + i + "/Name");
            crew.skillDescriptions[i] = Add<Text>("CrewInfoCanvas/Skills/Skill " + i + "/Description");
        }
        // Treasures reaches this Button again by path with GetComponent to open the merchant, so
        // it must exist before the parts run.
        Add<Button>(Layers + "/Canvas Artifacts/layer 0/ScrollView/Content/ArtifactsButton");

        // Reset, scene switch, version
        Add<ChangeScene>("ChangeScene");
        Add<Button>("ChangeScene/Button");
        Add<Reporter>("Reporter");

        // The parts each job adds (Scene0.<Part>.cs)
        Combat(); Rewards(); Treasures(); Store(); Options(); Menus(); Tavern();
    }
    /// <summary>
    /// Under C# rules these void partial methods may have no implementing declaration, and one
    /// without it is removed together with its call in Build.
    /// </summary>
    static partial void Combat();
    static partial void Rewards();
    static partial void Treasures();
    static partial void Store();
    static partial void Options();
    static partial void Menus();
    static partial void Tavern();
}
