// Scene 0's combat part: the boss banner and world transition screen, the captain's and crew's
// menu details, the crew info panel, and the five active skills (their rows in the captain's menu and SkillCanvas).
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using static Host;

public static partial class Scene0
{
    static partial void Combat()
    {
        // Levels: the boss banner and the screen shown when a world is completed
        var lc = Obj("Controllers/GameController").GetComponent<LevelController>();
        lc.bossTextImage1 = Label(Top + "/BossBanner/Text1");
        lc.bossTextImage2 = Label(Top + "/BossBanner/Text2");
        lc.bg1 = Add<Image>(Top + "/BossBanner/Background1");
        lc.bg2 = Add<Image>(Top + "/BossBanner/Background2");
        var transition = Prefab("TransitionScreen");
        Label("Canvas/t_WorldCompleted", "", transition);
        Label("Canvas/t_NewLevelText", "", transition);
        Add<Image>("Canvas/BackgroundImage", transition);
        lc.transitionScreenPrefab = transition;

        // Captain and crew menus: the buy-amount labels, the crew rows' info buttons
        Label(Layers + "/Canvas Deck/layer 0/BuyGroupsButton/numberText", "x 1");
        Label(Layers + "/Canvas Crew/layer 0/BuyGroupsButton/numberText", "x 1");
        var crew = Obj("Controllers/GameController").GetComponent<CrewManager>();
        foreach (var m in crew.crewMembers) Add<Button>("InfoButton", m);
        crew.newCrewMemberButton = Add<Button>(Layers + "/Canvas Crew/layer 0/NewCrewMemberButton");

        // The crew info panel: portrait, name, description, level and the skill slots
        var al = Obj("Controllers/AssetLoader").GetComponent<AssetLoader>();
        al.portraitImages = new Sprite[CrewManager.MAX_CREW_MEMBERS];
        al.crewSkillsImages = new Sprite[9];
        crew.portraitImage = Add<Image>("CrewInfoCanvas/Portrait");
        crew.crewName = Label("CrewInfoCanvas/Name");
        crew.crewDescription = Label("CrewInfoCanvas/Description");
        crew.crewLevel = Label("CrewInfoCanvas/Level");
        crew.closeInfoButton = Add<Button>("CrewInfoCanvas/CloseButton");
        for (int i = 0; i < crew.skills.Length; i++)
        {
            crew.skills[i].AddComponent<Image>();
            Label("t_level_requirement", "Lv " + new[] { 10, 25, 50, 100, 200, 400, 800 }[i], crew.skills[i]);
        }

        // Active skills: a row each in the captain's menu, and their timers, cooldown fills, activation and
        // cooldown-reset buttons on SkillCanvas (in its order: auto-tap, DPS, crit chance, crit damage, tap damage)
        var types = new[] { SkillController.SKILLTYPE.AUTOTAP, SkillController.SKILLTYPE.DPS_INCREASE,
            SkillController.SKILLTYPE.CRITICAL_CHANCE_INCREASE, SkillController.SKILLTYPE.CRITICAL_DAMAGE_INCREASE,
            SkillController.SKILLTYPE.TAP_DAMAGE_INCREASE };
        var slash = Add<SkeletonAnimation>("Game/Barco/SkillSlash");
        var captainSkeleton = Add<SkeletonAnimation>("Game/Barco/CaptainSkeleton");
        var captain = Add<CaptainAnimation>("Game/Barco/CaptainSkeleton");
        captain.slashGO = Add<SkeletonAnimation>("Game/Barco/Slash").gameObject;
        captain.a_idle = "Idle";
        captain.a_attack_1 = "Attack1"; captain.a_attack_2 = "Attack2"; captain.a_attack_3 = "Attack3";
        captain.a_attack_4 = "Attack4"; captain.a_attack_5 = "Attack5";
        Obj("Controllers/GameController").GetComponent<DamageSystem>().captainAnimation = captain;
        for (int i = 0; i < types.Length; i++)
        {
            string row = Layers + "/Canvas Deck/layer 0/ScrollView/Content/Skill " + i, s = "SkillCanvas/";
            var sc = Add<SkillController>(row);
            sc.skillType = types[i];
            sc.slashAnimation = slash; sc.cptSkel = captainSkeleton;
            Add<Button>(row + "/BuyButton");
            Label(row + "/BuyButton/coste"); Label(row + "/BuyButton/upgrade_text");
            Label(row + "/level scroll/nivel"); Label(row + "/status_text");
            sc.skillButton = Obj(row + "/SkillIcon"); sc.skillButton.SetActive(false);
            Label(s + "SkillTimes/Skill" + i + "Time");
            var fill = Add<Image>(s + "SkillImages/Skill" + i + "Image"); fill.type = Image.Type.Filled;
            Add<Image>(s + "SkillImages/Skill" + i + "ImageBackground");
            Add<Button>(s + "SkillActivationButtons/Skill" + i + "Button");
            sc.buyCooldownButton = Add<Button>(s + "SkillResetButtons/Skill" + i + "Reset");
            Label("PriceText", "", sc.buyCooldownButton.gameObject);
            foreach (var hidden in new[] { "SkillImages/Skill" + i + "Image", "SkillImages/Skill" + i + "ImageBackground",
                "SkillActivationButtons/Skill" + i + "Button", "SkillResetButtons/Skill" + i + "Reset" }) Obj(s + hidden).SetActive(false);
        }
    }
}
