// Scene 1, the boss arena, as the scene file would hold it: "Game" carries the arena's controllers (S_Controller
// drives the rounds), with the pause screen, timer, poster and captain the code finds under it; the prefabs the
// arena loads from "Prefabs/Shichibukai/..." are registered here. Fields left unset get blanks from Host.FillTree.
using UnityEngine;
using UnityEngine.UI;
using static Host;

public static class Scene1
{
    // Bosses the tavern offers (S_TavernController.NUMBER_BOSSES) and the armour pieces each one wears.
    const int Bosses = 3, ArmorPieces = 2;

    public static void Build()
    {
        RegisterPrefabs();

        var lm = Add<LM>("Controllers/LM");
        lm.xmlEspañol = Resources.Load<TextAsset>("XML/Spanish");
        lm.xmlIngles = Resources.Load<TextAsset>("XML/English");
        Add<AudioManager>("Controllers/AudioManager");
        Add<BuyConfirmation>("Controllers/BuyConfirmation");
        Obj("Main Camera").AddComponent<Camera>().tag = "MainCamera";

        var s = Add<S_Controller>("Game");
        Add<TimerController>("Game");
        Add<TextsManager>("Game");
        Add<S_MovingTextsPool>("Game");
        Add<SpriteRenderer>("Game/GameBackground");
        s.backgroundSprites = new Sprite[5];
        for (int i = 0; i < 9; i++) Add<SkeletonAnimation>("Game/Sea/wave " + i);
        Add<Canvas>("Game/TextCanvas");
        Add<SmokeBombAnimation>("Game/SmokeBomb");

        var captain = Add<S_CaptainAnimation>("Game/CaptainSetup/Captain");
        Add<SkeletonAnimation>("Game/CaptainSetup/Captain");
        captain.slashGO = Add<SkeletonAnimation>("Game/CaptainSetup/Slash").gameObject;
        captain.a_idle = "Idle";
        captain.a_attack_1 = "Attack1";
        captain.a_attack_2 = "Attack2";
        captain.a_attack_3 = "Attack3";
        captain.a_attack_4 = "Attack4";
        captain.a_attack_5 = "Attack5";

        const string ui = "Game/UICanvas/";
        Add<Canvas>("Game/UICanvas");
        Add<Image>(ui + "Timer/Clock");
        Label(ui + "Timer/TimeText");

        // The final poster: child 0 the picture, child 1 the five texts, and the cross drawn over it on a win.
        Add<S_FinalWantedPoster>(ui + "WantedPoster_Final");
        Add<Image>(ui + "WantedPoster_Final/Poster");
        foreach (var t in new[] { "DeadOrAlive", "Name", "Surname", "Reward", "Level" }) Label(ui + "WantedPoster_Final/Texts/" + t);
        Add<SkeletonAnimation>(ui + "WantedPoster_Final/Cross");

        // The pause screen: round banners, the tally of a win, the defeat and their buttons.
        const string p = ui + "PauseScreen/";
        s.pauseBackground = Add<Image>(p + "Background");
        s.bg1 = Add<Image>(p + "BG1");
        s.bg2 = Add<Image>(p + "BG2");
        s.pauseScreenTextImage1 = Label(p + "Title1");
        s.pauseScreenTextImage2 = Label(p + "Title2");
        s.dataText1 = Label(p + "Tally/Time");
        s.dataText2 = Label(p + "Tally/TimeUsed");
        s.dataText3 = Label(p + "Tally/EventPoints");
        s.dataText4 = Label(p + "Tally/TimeBonus");
        s.dataText5 = Label(p + "Tally/Total");
        s.dataText1_0 = Label(p + "Tally/Time/Value");
        s.dataText2_0 = Label(p + "Tally/TimeUsed/Value");
        s.dataText3_0 = Label(p + "Tally/EventPoints/Value");
        s.dataText4_0 = Label(p + "Tally/TimeBonus/Value");
        s.dataText5_0 = Label(p + "Tally/Total/Value");
        s.dataText1_Image = Add<Image>(p + "Tally/Time/Icon");
        s.dataText2_Image = Add<Image>(p + "Tally/TimeUsed/Icon");
        s.dataText3_Image = Add<Image>(p + "Tally/EventPoints/Icon");
        s.dataText4_Image = Add<Image>(p + "Tally/TimeBonus/Icon");
        s.dataText5_Image = Add<Image>(p + "Tally/Total/Icon");
        s.bossLogo = Add<SkeletonAnimation>(p + "BossLogo");
        s.continueButton = Add<Button>(p + "ContinueButton");
        s.replayButton = Add<Button>(p + "ReplayButton");
        s.twitterButton = Add<Button>(p + "TwitterButton");
        Add<S_Sharing>(p + "TwitterButton").type = "Twitter";
        s.facebookButton = Add<Button>(p + "FacebookButton");
        Add<S_Sharing>(p + "FacebookButton").type = "Facebook";
        s.videoButton = Add<Button>(p + "VideoButton");
        Add<S_WatchVideo>(p + "VideoButton").videoButton = s.videoButton;

        Add<ChangeScene>("ChangeScene");
        Add<Button>("ChangeScene/Button");
        Add<Reporter>("Reporter");
    }

    static void RegisterPrefabs()
    {
        const string dir = "Prefabs/Shichibukai/";

        // Floating damage number (TextsManager) and the text that flies to the clock (S_MovingTextsPool).
        var damage = Prefab("DamageText");
        damage.AddComponent<Text>();
        damage.AddComponent<Outline>();
        Add<Image>("IconImage", damage);
        Resources.Register(dir + "DamageText", damage);
        var moving = Prefab("MovingText");
        moving.AddComponent<Text>();
        moving.AddComponent<Outline>();
        Resources.Register(dir + "Common/MovingText", moving);

        var smoke = Prefab("SmokeAnimation");
        smoke.AddComponent<SkeletonAnimation>();
        Resources.Register(dir + "Common/SmokeAnimation", smoke);

        // The boss's bars: child 1 the time left, child 2 its hitpoints.
        var bossSlider = Prefab("BossSlider");
        Add<Image>("Frame", bossSlider);
        Add<Slider>("TimeSlider", bossSlider);
        Add<Slider>("HPSlider", bossSlider);
        Resources.Register(dir + "BossSlider", bossSlider);

        var pieceButton = Prefab("ArmorPieceButton");
        pieceButton.AddComponent<Image>();
        pieceButton.AddComponent<Button>();
        Resources.Register(dir + "ArmorPieceButton", pieceButton);

        var pieceSlider = Prefab("ArmorPieceHPSlider");
        pieceSlider.AddComponent<Slider>();
        foreach (var n in new[] { "Background", "Fill Area/Fill", "SliderBG", "ShieldImage" }) Add<Image>(n, pieceSlider);
        Resources.Register(dir + "ArmorPieceHPSlider", pieceSlider);

        for (int id = 0; id < Bosses; id++)
        {
            string boss = dir + "Boss " + id + "/";

            // Minions of rounds 1 and 2: a tap area, a hitpoints bar and a countdown.
            for (int round = 1; round <= 2; round++)
            {
                var minion = Prefab("s_" + id + "_" + round);
                minion.AddComponent<SkeletonAnimation>();
                minion.AddComponent<S_Minion>();
                Add<Canvas>("Canvas", minion);
                Add<Image>("Canvas/ActiveArea", minion);
                Add<Button>("Canvas/ActiveArea", minion);
                Add<Slider>("Canvas/MinionUI/HPSlider", minion);
                Add<Image>("Canvas/MinionUI/TimeImage", minion);
                Add<Text>("Canvas/MinionUI/TimeImage/TimeText", minion);
                Resources.Register(boss + "s_" + id + "_" + round, minion);
            }

            // The boss of round 3: Boss puts its bars, tap areas and armour pieces on its Canvas.
            var bossGO = Prefab("s_" + id);
            bossGO.AddComponent<SkeletonAnimation>().skeletonDataAsset =
                Resources.Load<SkeletonDataAsset>("Atlas/Shichibukai/Boss_" + id + "/s_" + id + "_SkeletonData");
            bossGO.GetComponent<SkeletonAnimation>().skeletonDataAsset.bones =
                new[] { "s_" + id + "_b_armor0", "s_" + id + "_b_armor1", "s_" + id + "_b_weak" };
            bossGO.AddComponent<Boss>();
            Add<Canvas>("Canvas", bossGO);
            Resources.Register(boss + "s_" + id, bossGO);

            var area = Prefab("ActiveAreaButton");
            area.AddComponent<Image>();
            area.AddComponent<Button>();
            Resources.Register(boss + "ActiveAreaButton", area);

            for (int n = 0; n < ArmorPieces; n++)
            {
                var piece = Prefab("boss_" + id + "_armor" + n + "_break");
                piece.AddComponent<SkeletonAnimation>();
                Resources.Register(boss + "boss_" + id + "_armor" + n + "_break", piece);
            }
        }
    }
}
