// The tutorial; the menu tabs, back-key exit and no-internet popup; the banner buttons; through the host's scene.
using UnityEngine;
using UnityEngine.UI;
using static Play;
using Xunit;

public class MenusJobs
{
    const string Tabs = "Menu/UI/Bottom/Menu/ButtonCanvas/button", Layers = "Menu/UI/Bottom/Menu/Layers";
    const string CaptainBuy = Layers + "/Canvas Deck/layer 0/ScrollView/Content/Captain/BuyButton";
    const string CrewBuy = Layers + "/Canvas Crew/layer 0/ScrollView/Content/Crew 0/BuyButton";
    const string TutText = "Tutorial(Clone)/Tutorial Popup/Popup Canvas/Text";
    /// <summary>
    /// A tab counts as open when its button is interactable.
    /// </summary>
    static bool Open(int tab) => Host.Find(Tabs + tab).GetComponent<Button>().interactable;

    [Fact]
    public void TutorialStepsUnlockTabsAndAreKept()
    {
        var save = NewSave();
        Start(save);
        Assert.NotNull(Host.Find("Tutorial(Clone)"));
        // A new save starts the tutorial with every tab locked.
        Assert.False(Open(0) || Open(1) || Open(2) || Open(3));
        Assert.Contains("not interactable", Run("click " + Tabs + "0"));   // locked until its step
        Taps(200);                                                        // kill an enemy, earn the captain's price
        Assert.Equal("Tap the enemy to attack it!", Text(TutText));
        // That step unlocks tab 0 only.
        Assert.True(Open(0) && !Open(1));
        Run("click " + Tabs + "0", "wait 0.5");
        Assert.NotNull(Host.Find(CaptainBuy + "/ContainerForHandAnimation")); // the hand points at the buy button
        Run("click " + CaptainBuy, "wait 0.5");
        Assert.StartsWith("Spend gold", Text(TutText));
        // Buying the captain moves the tutorial on and unlocks tab 1.
        Assert.True(Open(1));
        Run("click " + Tabs + "1", "wait 0.5", "click " + CrewBuy, "wait 0.5");
        Assert.StartsWith("Hire a crew", Text(TutText));
        Assert.Equal(100f, GameController.GetBoxDropChance());            // next: the first cargo box
        Run("quit");

        // The restart resumes at the step reached: tabs 0 and 1 are open, 2 and 3 are still
        // locked, step 3 is stored as done, and the box drop chance is still 100.
        Fresh();
        Start(save);
        Assert.NotNull(Host.Find("Tutorial(Clone)"));
        Assert.True(Open(0) && Open(1) && !Open(2) && !Open(3));
        Assert.Equal(1, PlayerPrefs.GetInt("TUTORIAL_STATUS_3"));
        Assert.Equal(100f, GameController.GetBoxDropChance());
        Run("quit");
    }

    [Fact]
    public void TabsBackKeyAndNoInternetPopup()
    {
        Start(TutorialDone());
        Assert.Null(Host.Find("Tutorial(Clone)"));                         // a finished tutorial leaves all open
        Assert.True(Open(0) && Open(1) && Open(2) && Open(3));
        var deck = Host.Find(Layers + "/Canvas Deck").transform;
        var crew = Host.Find(Layers + "/Canvas Crew").transform;
        Run("click " + Tabs + "0", "wait 0.5");
        // An open tab's canvas sits at y 972 and a closed one at 300, and opening tab 1 moves tab
        // 0's canvas back down.
        Assert.Equal(972f, deck.localPosition.y, 1);
        Run("click " + Tabs + "1", "wait 0.5");
        Assert.Equal(972f, crew.localPosition.y, 1);
        Assert.Equal(300f, deck.localPosition.y, 1);
        Run("click " + Tabs + "1", "wait 0.5");                            // tapped again: closed
        Assert.Equal(300f, crew.localPosition.y, 1);

        // With the network off, the friends button shows the no-internet popup instead of the
        // friends screen.
        Run("net off", "wait 0.1", "click Menu/UI/Top/Canvas/FriendsButton", "wait 0.1");
        Assert.Equal("No internet connection. Check your connection and try again.", Text("InternetPopup(Clone)/Screen/InfoText"));
        Run("click InternetPopup(Clone)/Screen/OkButton", "wait 0.1");
        Assert.Null(Host.Find("InternetPopup(Clone)"));

        Run("back", "wait 0.1");
        Assert.NotNull(Host.Find("ExitWindow(Clone)"));
        Run("wait 1.5");                                                   // one press only: the window goes
        Assert.Null(Host.Find("ExitWindow(Clone)"));
        Assert.False(Host.Quitted);
        Run("back", "wait 0.3", "back", "wait 0.1");                       // twice within a second: quits
        Assert.True(Host.Quitted);
    }

    [Fact]
    public void BannerButtons()
    {
        Start(TutorialDone());
        // The ad buttons log through the host as the banner is shown and then hidden.
        Assert.Equal("Show Banner", Text("Ads/ShowBanner/Text"));
        Assert.Contains("[Ads] banner shown", Run("click Ads/ShowBanner"));
        Assert.Contains("[Ads] banner hidden", Run("click Ads/DestroyBanner"));
        Run("quit");
    }
}
