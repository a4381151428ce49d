// Scene 0's options part: the options button and window (language, sounds, notifications, links,
// credits, statistics, help, cloud save), the statistics keeper, the friends button and its social canvas
// (name popup, friends list, remove confirmation, info popup, share panel) and the friends artifact.
using UnityEngine;
using UnityEngine.UI;
using static Host;

public static partial class Scene0
{
    static partial void Options()
    {
        // The statistics kept in the save (the window's own StatisticsManager writes its text)
        Add<StatisticsManager>("Controllers/StatisticsManager");
        Add<FriendsArtifact>("Controllers/FriendsArtifact");

        Add<Button>(Top + "/OptionsButton");
        Add<OpenInstantiateGO>(Top + "/OptionsButton").PrefabToInstantiate = OptionsWindow();
        Add<Button>(Top + "/FriendsButton");
        Add<InstantiateSocialScreen>(Top + "/FriendsButton");
        Resources.Register("Prefabs/Social/SocialCanvas", SocialCanvas());
        Resources.Register("Prefabs/Social/Friend", FriendRow());
    }

    static Button Toggle(string path, GameObject under, string on, string off)
    {
        var b = Add<Button>(path, under);
        Add<Image>(path, under);
        b.spriteState = new SpriteState { disabledSprite = new Sprite { name = on }, pressedSprite = new Sprite { name = off } };
        return b;
    }

    static GameObject OptionsWindow()
    {
        var p = Prefab("OptionsWindow");
        var o = p.AddComponent<OptionsController>();
        const string info = "InfoContainer/";
        o.InfoContainer = Obj("InfoContainer", p);
        o.LanguageButton = Add<Button>(info + "LanguageButton", p);
        o.PlaceHolderFlag = Add<Image>(info + "LanguageButton/Flag", p);
        o.SpanishFlag = new Sprite { name = "SpanishFlag" };
        o.EnglishFlag = new Sprite { name = "EnglishFlag" };
        o.RestartGameLabel = Label(info + "RestartLabel", "", p);
        o.RestartGameLabel.gameObject.SetActive(false);
        o.NotificationsButton = Toggle(info + "NotificationsButton", p, "Notifications on", "Notifications off");
        Label(info + "NotificationsButton/Text", "", p);
        o.SFXButton = Toggle(info + "SFXButton", p, "SFX on", "SFX off");
        o.MusicButton = Toggle(info + "MusicButton", p, "Music on", "Music off");
        o.RateButton = Add<Button>(info + "RateButton", p);
        o.FacebookButton = Add<Button>(info + "FacebookButton", p);
        o.TwitterButton = Add<Button>(info + "TwitterButton", p);
        o.ContactButton = Add<Button>(info + "ContactButton", p);
        o.CreditsButton = Add<Button>(info + "CreditsButton", p);
        o.StatisticsButton = Add<Button>(info + "StatisticsButton", p);
        o.HelpButton = Add<Button>(info + "HelpButton", p);
        Add<Button>(info + "CloudUploadButton", p);
        Add<Button>(info + "CloudDownloadButton", p);
        o.userID = Label(info + "UserID", "", p);
        o.CloseWindowButton = Add<Button>("CloseButton", p);
        o.CreditsContainer = Obj("CreditsContainer", p);
        Label("CreditsContainer/Text", "Credits", p);
        o.HelpContainer = Obj("HelpContainer", p);
        Label("HelpContainer/Text", "Help", p);
        o.StatisticsContainer = Obj("StatisticsContainer", p);
        p.AddComponent<StatisticsManager>().statisticsText = Label("StatisticsContainer/Text", "", p);
        foreach (var c in new[] { o.CreditsContainer, o.HelpContainer, o.StatisticsContainer }) c.SetActive(false);

        var cloud = Prefab("CloudSync");
        var cs = cloud.AddComponent<CloudSync>();
        cs.infoText = Label("Window/InfoText", "", cloud);
        cs.closeButton = Add<Button>("Window/CloseButton", cloud);
        o.CloudDataWindowPrefab = cloud;
        FillTree(cloud);
        FillTree(p);
        return p;
    }

    // A popup as SocialPopup and SetPlayfabName find it: Canvas/Background, Canvas/Popup/InfoText, Canvas/OkButton.
    static GameObject Popup(string name, GameObject under)
    {
        var g = Obj(name, under);
        Add<Image>("Canvas/Background", g);
        Label("Canvas/Popup/InfoText", "", g);
        Add<Button>("Canvas/OkButton", g);
        return g;
    }

    static GameObject SocialCanvas()
    {
        var p = Prefab("SocialCanvas");
        // SocialScreen starts first: it listens for the name popup's dismissal, which refreshes the list
        var s = p.AddComponent<SocialScreen>();
        p.AddComponent<SocialPopup>().baseObject = Popup("InfoPopup", p);
        p.AddComponent<ShareID>();
        var name = p.AddComponent<SetPlayfabName>();
        name.parentGO = Popup("NamePopup", p);
        Add<InputField>("NamePopup/Canvas/Popup/InputField", p);
        Label("NamePopup/Canvas/Popup/InputField/Placeholder", "", p);

        const string c = "Container/";
        Add<Button>(c + "ExitButton", p);
        Add<Button>(c + "ManageFriends/AddFriendButton", p);
        s.idInputField = Add<InputField>(c + "ManageFriends/IdInputField", p);
        Label(c + "ManageFriends/FriendsCounter/FriendsCounterText", "", p);
        Add<Button>(c + "ManageFriends/FriendsCounter/InfoButton", p);
        Add<Button>(c + "ManageFriends/ShareIdButton", p);
        Add<Image>(c + "ManageFriends/RemoveFriendConfirmation/Background", p);
        Label(c + "ManageFriends/RemoveFriendConfirmation/Popup/NameText", "", p);
        Add<Button>(c + "ManageFriends/RemoveFriendConfirmation/Popup/YesButton", p);
        Add<Button>(c + "ManageFriends/RemoveFriendConfirmation/Popup/NoButton", p);
        Add<RectTransform>(c + "Friendlist/Scroll View/Viewport/Content", p);
        Add<Button>(c + "Friendlist/RefreshFriendlistButton", p);
        foreach (var t in new[] { "NameText", "LevelText", "Value1Text", "Value2Text", "Value3Text", "UpgradeText" })
            Label(c + "ArtifactContainer/DescriptionBackground/" + t, "", p);
        const string share = c + "ShareScreen/";
        Add<Image>(share + "Background", p);
        Add<Button>(share + "Background", p);
        foreach (var b in new[] { "TwitterButton", "FacebookButton", "WhatsappButton", "ClipboardButton" }) Add<Button>(share + "ShareContainer/" + b, p);
        FillTree(p);
        return p;
    }

    static GameObject FriendRow()
    {
        var p = Prefab("Friend");
        foreach (var t in new[] { "UserName", "UserID", "Value", "Position", "ValueHelper" }) Label("Texts/" + t, "", p);
        Add<Image>("CrownImage", p);
        Add<Image>("Background", p);
        Add<RectTransform>("Background", p).sizeDelta = new Vector2(600, 80);
        Add<Button>("RemoveButton", p);
        return p;
    }
}
