// Options and statistics; login, display name, friends and share ID; through the host's scene 0.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static Play;
using Xunit;

public class OptionsJobs
{
    const string W = "OptionsWindow(Clone)/", I = W + "InfoContainer/", S = "SocialCanvas(Clone)/", M = S + "Container/ManageFriends/";
    const string Name = S + "NamePopup/Canvas/", Rows = S + "Container/Friendlist/Scroll View/Viewport/Content";

    static string Sprite(string path) => Host.Find(path).GetComponent<Image>().sprite.name;
    static string OpenOptions() => Run("click Menu/UI/Top/Canvas/OptionsButton", "wait 0.2");
    static string OpenFriends() => Run("click Menu/UI/Top/Canvas/FriendsButton", "wait 0.2");
    /// <summary>
    /// The player ID kept in PlayerPrefs after login.
    /// </summary>
    static string Id() => PlayerPrefs.GetString(Global.GlobalConstants.PLAYFAB_ID);

    [Fact]
    public void OptionsWindowKeepsChoices()
    {
        var save = TutorialDone();
        Start(save);
        Taps(20);
        OpenOptions();
        // The restart label stays hidden until the language is changed.
        Assert.False(Host.Find(I + "RestartLabel").activeSelf);
        // The eight buttons are clicked in one run so their output can be counted together. The
        // language, sound, music and notification buttons change choices, and the rest are links.
        var links = Run("click " + I + "LanguageButton", "click " + I + "SFXButton", "click " + I + "MusicButton", "click " + I + "NotificationsButton",
            "click " + I + "RateButton", "click " + I + "FacebookButton", "click " + I + "TwitterButton", "click " + I + "ContactButton");
        Assert.Equal("Restart the game to change the language", Text(I + "RestartLabel"));
        // Splitting on the marker gives one more piece than there are markers, so four links were
        // opened, and the contact one is a mailto link.
        Assert.Equal(4, links.Split("[OpenURL] ").Length - 1);
        Assert.Contains("[OpenURL] mailto:", links);
        Assert.Equal("SFX off", Sprite(I + "SFXButton"));
        // Both the SFX and the music buttons toggled their mute on.
        Assert.True(Global.GlobalVariables.isFXMuted && Global.GlobalVariables.isMusicMuted);
        Assert.Equal("Notifications off", Text(I + "NotificationsButton/Text"));

        // Each panel replaces the main panel while it is open, and its close button brings the
        // main panel back rather than closing the window.
        foreach (var panel in new[] { "Credits", "Help", "Statistics" })
        {
            Run("click " + I + panel + "Button");
            Assert.True(Host.Find(W + panel + "Container").activeInHierarchy && !Host.Find(W + "InfoContainer").activeSelf);
            if (panel == "Statistics")
                foreach (var s in new[] { "Damage per second", "Damage per tap", "Gold", "Resets", "Highest zone", "Enemies defeated", "Bosses defeated",
                    "Crew levels bought", "Treasures found", "Artifacts", "Critical chance", "Mimic chance", "Taps:</color> " + Utils.ParseNumber(DamageSystem.numTaps) + "\n" })
                    Assert.Contains(s.Contains("<") ? s : s + ":</color>", Text(W + "StatisticsContainer/Text"));
            Run("click " + W + "CloseButton");
            Assert.True(Host.Find(W + "InfoContainer").activeSelf);
        }
        // A close on the main panel closes the window itself.
        Run("click " + W + "CloseButton", "wait 0.1");
        Assert.Null(Host.Find("OptionsWindow(Clone)"));
        // The tap count at quit, read again after the restart under its Spanish label.
        long taps = DamageSystem.numTaps;
        Run("quit");

        Start(save);                                            // the next start: Spanish, sounds off, taps kept
        Assert.Equal(LM.LANGUAGES.SPANISH, LM.selectedLanguage);
        Assert.Equal("Cargando", LM.GetText("UI", 17));
        Assert.True(Global.GlobalVariables.isFXMuted && Global.GlobalVariables.isMusicMuted);
        OpenOptions();
        Assert.Equal("Music off", Sprite(I + "MusicButton"));
        Assert.Equal("Notificaciones desactivadas", Text(I + "NotificationsButton/Text"));
        // One SFX click turns the sound back on while the music stays muted, and the statistics
        // label for taps is now Toques.
        Run("click " + I + "SFXButton", "click " + I + "StatisticsButton");
        Assert.Equal("SFX on", Sprite(I + "SFXButton"));
        Assert.False(Global.GlobalVariables.isFXMuted);
        Assert.Contains("Toques:</color> " + Utils.ParseNumber(taps), Text(W + "StatisticsContainer/Text"));
        Run("quit");
    }

    [Fact]
    public void CloudUploadAndDownloadRoundTrip()
    {
        Start(TutorialDone());
        // The money shown after 60 taps is what the upload stores.
        Taps(60);
        string money = Text("Menu/UI/Top/Canvas/Money");
        OpenOptions();
        var up = Run("click " + I + "CloudUploadButton", "wait 0.1");
        Assert.Contains("User data was successfully updated", up);
        Assert.Equal("Your game was saved in the cloud.", Text("CloudSync(Clone)/Window/InfoText"));
        Run("click CloudSync(Clone)/Window/CloseButton");
        Assert.False(Host.Find("CloudSync(Clone)").activeSelf);
        // More taps change the money, so an unchanged amount after the download shows the cloud
        // data was loaded back.
        Taps(30);
        Assert.NotEqual(money, Text("Menu/UI/Top/Canvas/Money"));
        Run("click " + I + "CloudDownloadButton", "wait 0.1");
        Assert.Equal("Your game was loaded from the cloud.", Text("CloudSync(Clone)/Window/InfoText"));
        Assert.Equal(money, Text("Menu/UI/Top/Canvas/Money"));

        // With the network off, an upload only raises the no-internet popup, and the sync window,
        // closed before, stays inactive.
        Run("net off", "wait 0.1", "click CloudSync(Clone)/Window/CloseButton", "click " + I + "CloudUploadButton", "wait 0.1");
        Assert.NotNull(Object.FindObjectOfType<InternetPopup>());  // offline: no upload, the no-internet popup
        Assert.False(Host.Find("CloudSync(Clone)").activeSelf);
        Run("quit");
    }

    [Fact]
    public void CloudDownloadKeepsEveryArtifact()
    {
        const string Merchant = "ArtifactsMerchant/";
        Start(TutorialDone());
        // Enough fame for every artifact.
        GameController.AddObtainedFame(1000000000);
        Run("click Menu/UI/Bottom/Menu/Layers/Canvas Artifacts/layer 0/ScrollView/Content/ArtifactsButton", "wait 0.5");
        // Each round buys the artifact in slot 0 and waits 4 seconds for the purchase. One round
        // per artifact gives all of them.
        for (int i = 0; i < ArtifactsManager.NUM_TOTAL_ARTIFACTS; i++) Run("click " + Merchant + "Slots/Slot 0", "click " + Merchant + "BuyButton", "wait 4");
        Assert.Equal(ArtifactsManager.NUM_TOTAL_ARTIFACTS, InventoryManager.allArtifacts.Count);
        Run("click " + Merchant + "CloseButton");
        OpenOptions();
        Run("click " + I + "CloudUploadButton", "wait 0.1", "click CloudSync(Clone)/Window/CloseButton", "click " + I + "CloudDownloadButton", "wait 0.1");
        Assert.Equal("Your game was loaded from the cloud.", Text("CloudSync(Clone)/Window/InfoText"));
        // The download keeps every artifact, with none dropped.
        Assert.Equal(ArtifactsManager.NUM_TOTAL_ARTIFACTS, InventoryManager.allArtifacts.Count);
        Run("quit");
    }

    [Fact]
    public void LoginNameFriendsAndShare()
    {
        var saveA = TutorialDone();
        Start(saveA);
        // Login stores the player ID both in PlayerPrefs and as the user ID.
        string a = Id();
        Assert.Equal(a, Global.GlobalVariables.UserID);
        OpenFriends();
        Assert.Equal("Write your name", Text(Name + "Popup/InputField/Placeholder"));
        Run("click " + Name + "OkButton", "wait 1.1");               // empty: refused
        Assert.Equal("That name is not valid.", Text(Name + "Popup/InfoText"));
        // A name unique to this player, built from its ID. It is typed in upper case and stored in
        // lower case.
        string name = "a" + a.Substring(0, 8).ToLower();
        Run("type " + Name + "Popup/InputField " + name.ToUpper(), "click " + Name + "OkButton", "wait 0.5");
        Assert.False(Host.Find(S + "NamePopup").activeSelf);
        Assert.Equal(name, Global.GlobalVariables.UserName);
        Assert.Equal(name, Text(Rows + "/Friend(Clone)/Texts/UserName"));
        Run("click " + S + "Container/ExitButton", "quit");

        Start(saveA);                                                // the same device logs in as the same player, named
        Assert.Equal(a, Id());
        Assert.Equal(name, Global.GlobalVariables.UserName);
        Run("quit");

        // A second save logs in as another player, B.
        var saveB = TutorialDone();
        Start(saveB);                                                // player B, with crew 0 hired
        GameController.AddMoney(50);
        Run("click Menu/UI/Bottom/Menu/Layers/Canvas Crew/layer 0/ScrollView/Content/Crew 0/BuyButton", "wait 0.1");
        double dps = GameController.dps;
        string b = Id();
        Assert.NotEqual(a, b);
        OpenFriends();
        Run("type " + Name + "Popup/InputField " + name, "click " + Name + "OkButton", "wait 0.1");
        Assert.True(Host.Find(S + "NamePopup").activeSelf);          // a name taken by A is refused
        Assert.Equal("Name not available", Text(Name + "Popup/InfoText"));
        // B takes a name built from its own ID, so the friend list later shows two distinct rows.
        Run("type " + Name + "Popup/InputField b" + b.Substring(0, 8), "click " + Name + "OkButton", "wait 0.5");

        // An unknown ID is refused with a popup, which is dismissed before A's ID is added.
        Run("type " + M + "IdInputField NOSUCHID", "click " + M + "AddFriendButton", "wait 0.6");
        Assert.Equal("No player has that ID.", Text(S + "InfoPopup/Canvas/Popup/InfoText"));
        Run("click " + S + "InfoPopup/Canvas/OkButton", "wait 0.5", "type " + M + "IdInputField " + a, "click " + M + "AddFriendButton", "wait 1.1");
        Assert.Equal("1/10", Text(M + "FriendsCounter/FriendsCounterText"));
        // One friend gives the friends artifact level 1.
        Assert.Equal(1, (int)FriendsArtifact.Level);
        Assert.Equal("Level: 1", Text(S + "Container/ArtifactContainer/DescriptionBackground/LevelText"));
        Assert.Equal(System.Math.Round(dps * 1.1), GameController.dps);              // the artifact's +10% crew damage, also at the next start
        var gc = Host.Find("Controllers/GameController");
        // The game is stopped so that only the two coins below change the money during the wait.
        gc.GetComponent<DamageSystem>().StopGame(true);
        double money = GameController.money;
        gc.GetComponent<CoinManager>().CreateCoin(10, Vector3.zero, "enemy");     // and +10% gold from enemies alone
        gc.GetComponent<CoinManager>().CreateCoin(10, Vector3.zero, "chest");
        Run("wait 1.1");
        Assert.InRange(GameController.money - money, 21, 22);      // 10 + 11, money is rounded up
        Run("quit");
        Start(saveB);
        Assert.Equal(System.Math.Round(dps * 1.1), GameController.dps);
        OpenFriends();
        // Finds A's row among the two: the index of A's ID among the UserID texts, plus one,
        // follows the # in the path.
        string row = Rows + "/Friend(Clone)#" + (Host.Find(Rows).GetComponentsInChildren<Text>().Where(t => t.name == "UserID").Select(t => t.text).ToList().IndexOf(a) + 1);
        Assert.Equal(name, Text(row + "/Texts/UserName"));                                   // A's row of the two
        // Both players are ranked, 1 and 2, and the texts are sorted so the rows' order does not
        // matter.
        Assert.Equal(new[] { "1", "2" }, Host.Find(Rows).GetComponentsInChildren<Text>().Where(t => t.name == "Position").Select(t => t.text).OrderBy(t => t));
        Run("type " + M + "IdInputField " + a, "click " + M + "AddFriendButton", "wait 0.6");     // twice: already friends
        Assert.Equal("That player is already your friend.", Text(S + "InfoPopup/Canvas/Popup/InfoText"));
        Run("click " + S + "InfoPopup/Canvas/OkButton", "wait 0.5");

        // Removing A asks for confirmation with A's name. Yes drops the artifact to level 0 and
        // the DPS back to what crew 0 gave alone.
        Run("click " + row + "/RemoveButton", "wait 1");
        Assert.Equal(name, Text(M + "RemoveFriendConfirmation/Popup/NameText"));
        Run("click " + M + "RemoveFriendConfirmation/Popup/YesButton", "wait 1");
        Assert.Equal(0, (int)FriendsArtifact.Level);
        Assert.Equal(dps, GameController.dps);
        Assert.Equal("0/10", Text(M + "FriendsCounter/FriendsCounterText"));
        Assert.False(Host.Find(M + "RemoveFriendConfirmation").activeSelf);

        // Each of the share screen's buttons sends B's ID: the message button logs it, the
        // clipboard button copies it, and the share screen then closes.
        Run("click " + M + "ShareIdButton", "wait 0.3");
        Assert.Contains("[Share] Add me as a friend! My ID: " + b, Run("click " + S + "Container/ShareScreen/ShareContainer/WhatsappButton", "wait 0.6"));
        Run("click " + M + "ShareIdButton", "wait 0.3", "click " + S + "Container/ShareScreen/ShareContainer/ClipboardButton", "wait 0.6");
        Assert.Equal(b, UniPasteBoard.GetClipBoardString());
        Assert.False(Host.Find(S + "Container/ShareScreen").activeSelf);
        // Leaving the friends screen destroys the social canvas, so the offline check below starts
        // without one.
        Run("click " + S + "Container/ExitButton", "wait 0.1");
        Assert.Null(Host.Find("SocialCanvas(Clone)"));

        Run("net off", "wait 0.1");                                  // offline: the no-internet popup, no friends screen
        OpenFriends();
        Assert.Null(Host.Find("SocialCanvas(Clone)"));
        Assert.NotNull(Object.FindObjectOfType<InternetPopup>());
        Run("quit");
    }
}
