// Scene 0's rewards: the missions, the warehouse and its roulette wheel prefab, the flying chest, the
// gold video button, the video ads manager, the shared popup prefab and the reward effects.
using UnityEngine;
using UnityEngine.UI;
using Global;
using static Host;

public static partial class Scene0
{
    static partial void Rewards()
    {
        var gcGo = Obj("Controllers/GameController");
        var gv = gcGo.GetComponent<GlobalVariables>();
        gv.popUpPrefabReference = PopUpPrefab();
        gv.wheelReference = WheelPrefab();

        // The missions: three slots, each laid out as Mission.Init reads its children by index
        var mm = Add<MissionManager>("MissionsManager");
        var content = Obj("MissionsManager/Canvas/Content");
        mm.missionsContent = content;
        mm.missionCanvasContent = content.transform;
        mm.missionNotificationImage = Obj("MissionsManager/Notification");
        mm.missionNotificationImage.SetActive(false); // shown once a mission is completed
        mm.missionNotificationText = Label("MissionsManager/Notification/Text", "0");
        for (int i = 0; i < 3; i++)
        {
            var m = Add<Mission>("Mission " + i, content);
            Obj("Shine", m.gameObject);
            Add<Image>("Background", m.gameObject);
            Label("Description", "", m.gameObject);
            Add<Image>("RewardInfo/Image", m.gameObject);
            Label("RewardInfo/Text", "", m.gameObject);
            var slider = Add<Slider>("Slider", m.gameObject);
            Obj("Background", slider.gameObject);
            Add<Image>("Fill Area/Fill", slider.gameObject);
            Obj("Handle Slide Area", slider.gameObject);
            Label("Text", "", slider.gameObject);
            Add<Image>("Complete", m.gameObject);
            Label("Complete/Text", "", m.gameObject);
            Add<Button>("RewardButton", m.gameObject);
        }

        // The warehouse: five box slots; its button opens the roulette with five boxes
        var wh = Add<Warehouse>(Top + "/Warehouse");
        wh.activateButton = Add<Button>(Top + "/Warehouse");
        wh.ds = gcGo.GetComponent<DamageSystem>();
        for (int i = 0; i < 5; i++) { Add<Animation>(Top + "/Warehouse/box_" + i); Obj(Top + "/Warehouse/box_" + i + "/box_halo"); }

        // The flying chest: it waits left of the screen; its flight clip takes it across to past the right edge in 6 s
        var flight = new AnimationClip { legacy = true };
        flight.SetCurve("", typeof(Transform), "localPosition.x", AnimationCurve.Linear(0f, -350f, 6f, 350f));
        var chestAnimation = Add<Animation>("Game/Events/EventChest");
        chestAnimation.clip = flight;
        chestAnimation.playAutomatically = false;
        chestAnimation.transform.localPosition = new Vector3(-350f, 300f, 0f);
        Add<BoxCollider2D>("Game/Events/EventChest");
        Add<SkeletonAnimation>("Game/Events/Smoke Effect");

        // The gold video button and the ads manager behind it
        var video = Add<GoldVideo>(Top + "/GoldVideo");
        video.videoButton = Add<Button>(Top + "/GoldVideo/VideoButton");
        video.timeLeftText = Label(Top + "/GoldVideo/VideoButton/TimeLeft");
        video.a_idle_1 = "idle_1"; video.a_idle_2 = "idle_2"; video.a_idle_3 = "idle_3"; video.a_idle_on = "idle_on"; video.a_idle_off = "idle_off";
        Add<VideoAdsManager>("Controllers/VideoAdsManager").buttonPrefab = video.videoButton.gameObject;

        var effects = Add<RewardVisualEffect>("Game/RewardVisualEffect");
        effects.gemsCounterTransform = Obj(Top + "/Gems").transform;
        effects.coinCounterTransform = Obj(Top + "/Money").transform;
    }

    static GameObject PopUpPrefab()
    {
        var p = Prefab("PopUp");
        var pop = p.AddComponent<PopUp>();
        pop.infoText = Label("Screen/InfoText", "", p);
        pop.infoText2 = Label("Screen/InfoText2", "", p);
        pop.okLeftButton = Add<Button>("Screen/OkLeftButton", p); Label("Screen/OkLeftButton/Text", "", p);
        pop.okMiddleButton = Add<Button>("Screen/OkMiddleButton", p); Label("Screen/OkMiddleButton/Text", "", p);
        pop.cancelButton = Add<Button>("Screen/CancelButton", p); Label("Screen/CancelButton/Text", "", p);
        pop.goldGO = Obj("Screen/Gold", p); Label("Screen/Gold/GoldText", "", p);
        pop.gemsGO = Obj("Screen/Gems", p); Label("Screen/Gems/GemText", "", p);
        Add<Image>("Screen/CentralSprite", p);
        Obj("Screen/Halo", p);
        FillTree(p);
        return p;
    }

    static GameObject WheelPrefab()
    {
        var p = Prefab("Wheel");
        var w = Add<Wheel>("Canvas/wheel", p);
        w.prizeTexts = new Text[8];
        for (int i = 0; i < 8; i++) w.prizeTexts[i] = Label("Canvas/wheel/Segment " + i, "", p);
        w.spinButton = Add<Button>("Canvas/SpinButton", p);
        w.prizeText = Label("Canvas/Empty/Canvas/PrizeText", "", p);
        w.replaySet = Obj("Canvas/Empty/Canvas/ReplaySet", p);
        w.acceptPrizeButton = Add<Button>("Canvas/Empty/Canvas/ReplaySet/AcceptPrizeButton", p);
        w.rerollButton = Add<Button>("Canvas/Empty/Canvas/ReplaySet/ReplayButton", p);
        w.rerollCostText = Label("Canvas/Empty/Canvas/ReplaySet/ReplayButton/Cost", "", p);
        w.curtains = new[] { Obj("Canvas/Curtain 0", p).transform, Obj("Canvas/Curtain 1", p).transform };
        FillTree(p);
        return p;
    }
}
