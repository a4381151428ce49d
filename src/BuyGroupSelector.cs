/*
 * Lets the player pick a purchase quantity (1, 10, 25, 100 or 1000) from one bar of flag buttons
 * shared by the captain and crew screens. Clicking either screen's base button records which
 * screen opened the bar, moves the bar onto that button and slides the flags up one after another
 * with DOTween. Clicking a flag parks the bar away again, sends the same count to both CrewManager
 * setters and writes it on both base buttons' labels, so the two screens show one shared value.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class BuyGroupSelector : MonoBehaviour, IReseteable
{
    public enum MODE
    {
        CAPTAIN,
        CREW
    }

    Button base_captain;
    Button base_crew;


    Button button_1;
    Button button_10;
    Button button_25;
    Button button_100;
    Button button_1000;

    CrewManager cm;

    /// <summary>
    /// Which base button opened the bar. ResetFlagAnimations reads it to choose where to anchor the
    /// bar, so SetMode must run before AnimateFlags.
    /// </summary>
    MODE mode;

	void Start () 
    {
        // Adds this instance to DataManager.ReseteableObjects; its Reset below puts the count back
        // to 1.
        DataManager.ReseteableObjects.Add(this);

        // These lookups use full scene paths. If an object is renamed or moved, Find returns null
        // and GetComponent throws.
        base_captain = GameObject.Find("Menu/UI/Bottom/Menu/Layers/Canvas Deck/layer 0/BuyGroupsButton").GetComponent<Button>();
        base_crew = GameObject.Find("Menu/UI/Bottom/Menu/Layers/Canvas Crew/layer 0/BuyGroupsButton").GetComponent<Button>();

        // The flags are children of this object, so button_1.transform.parent, used below, is the
        // bar itself: the Canvas whose sorting order is raised and the transform that is moved.
        button_1 = transform.FindChild("Buy1").GetComponent<Button>();
        button_10 = transform.FindChild("Buy10").GetComponent<Button>();
        button_25 = transform.FindChild("Buy25").GetComponent<Button>();
        button_100 = transform.FindChild("Buy100").GetComponent<Button>();
        button_1000 = transform.FindChild("Buy1000").GetComponent<Button>();

        cm = GameObject.Find("Controllers/GameController").GetComponent<CrewManager>();

        SetClickEvents();
    }

    public void SetMode(MODE newMode)
    {
        mode = newMode;
    }

    public void AnimateFlags()
    {
        //Reset all animations - EVEN THE ONES UNRELEVANT
        ResetFlagAnimations();

        //Bring group bar to top
        button_1.transform.parent.GetComponent<Canvas>().sortingOrder = 10;

        //Animate flags
        Sequence sequence = DOTween.Sequence();
        // Each Append waits for the previous tween, so the flags rise one at a time over 0.25 s (5
        // × 0.05 s). They end 70 units apart, at local Y 0, 70, 140, 210 and 280. The first flag
        // is already at 0 after the reset, so its tween only delays the rest.
        sequence.Append(button_1.transform.DOLocalMoveY(0f, 0.05f))
                .Append(button_10.transform.DOLocalMoveY(70f, 0.05f))
                .Append(button_25.transform.DOLocalMoveY(140f, 0.05f))
                .Append(button_100.transform.DOLocalMoveY(210f, 0.05f))
                .Append(button_1000.transform.DOLocalMoveY(280f, 0.05f));
    }

    /// <summary>
    /// Drops the bar back to sorting order 1, anchors it on the base button for the current mode
    /// and collapses every flag onto the bar's origin, so each opening starts from the same layout.
    /// </summary>
    void ResetFlagAnimations()
    {
        button_1.transform.parent.GetComponent<Canvas>().sortingOrder = 1;

        if (mode == MODE.CAPTAIN)
        {
            button_1.transform.parent.transform.position = base_captain.transform.position;
        }
        else
        {
            button_1.transform.parent.transform.position = base_crew.transform.position;
        }

        //Flags should be back at 0 - 0 - 0
        button_1.gameObject.transform.localPosition = Vector3.zero;
        button_10.gameObject.transform.localPosition = Vector3.zero;
        button_25.gameObject.transform.localPosition = Vector3.zero;
        button_100.gameObject.transform.localPosition = Vector3.zero;
        button_1000.gameObject.transform.localPosition = Vector3.zero;
    }

    public void ResetFlagPositions()
    {
        //Reset everything to original state...

        button_1.transform.parent.GetComponent<Canvas>().sortingOrder = 1;

        // Parks the bar at world Y -2000 instead of deactivating it. The next AnimateFlags moves
        // it back onto a base button.
        button_1.transform.parent.transform.position = new Vector3(0f, -2000f, 0f);

        //Flags should be back at 0 - 0 - 0
        button_1.gameObject.transform.localPosition = Vector3.zero;
        button_10.gameObject.transform.localPosition = Vector3.zero;
        button_25.gameObject.transform.localPosition = Vector3.zero;
        button_100.gameObject.transform.localPosition = Vector3.zero;
        button_1000.gameObject.transform.localPosition = Vector3.zero;
    }

    void SetClickEvents()
    {
        //On open group
        base_captain.onClick.AddListener(delegate
        {
            SetMode(MODE.CAPTAIN);
            AnimateFlags();
        });

        base_crew.onClick.AddListener(delegate
        {
            SetMode(MODE.CREW);
            AnimateFlags();
        });

        //On group selected
        button_1.onClick.AddListener(delegate
        {
            // Every flag handler does the same steps with only the number changed: park the bar,
            // set both counts, then relabel both base buttons as "x " plus the count.
            ResetFlagPositions();

            cm.SetBuyCount(1);
            cm.SetBuyCountCaptain(1);

            base_captain.transform.FindChild("numberText").GetComponent<Text>().text = "x 1";
            base_crew.transform.FindChild("numberText").GetComponent<Text>().text = "x 1";
        });

        button_10.onClick.AddListener(delegate
        {
            ResetFlagPositions();

            cm.SetBuyCount(10);
            cm.SetBuyCountCaptain(10);

            base_captain.transform.FindChild("numberText").GetComponent<Text>().text = "x 10";
            base_crew.transform.FindChild("numberText").GetComponent<Text>().text = "x 10";
        });

        button_25.onClick.AddListener(delegate
        {
            ResetFlagPositions();

            cm.SetBuyCount(25);
            cm.SetBuyCountCaptain(25);

            base_captain.transform.FindChild("numberText").GetComponent<Text>().text = "x 25";
            base_crew.transform.FindChild("numberText").GetComponent<Text>().text = "x 25";
        });

        button_100.onClick.AddListener(delegate
        {
            ResetFlagPositions();

            cm.SetBuyCount(100);
            cm.SetBuyCountCaptain(100);

            base_captain.transform.FindChild("numberText").GetComponent<Text>().text = "x 100";
            base_crew.transform.FindChild("numberText").GetComponent<Text>().text = "x 100";
        });

        button_1000.onClick.AddListener(delegate
        {
            ResetFlagPositions();

            cm.SetBuyCount(1000);
            cm.SetBuyCountCaptain(1000);

            base_captain.transform.FindChild("numberText").GetComponent<Text>().text = "x 1000";
            base_crew.transform.FindChild("numberText").GetComponent<Text>().text = "x 1000";
        });
    }

    /// <summary>
    /// Gives the same result as clicking the 1 flag: the bar is parked, both counts are 1 and both
    /// labels read "x 1".
    /// </summary>
    public void Reset()
    {
        ResetFlagPositions();

        cm.SetBuyCount(1);
        cm.SetBuyCountCaptain(1);

        base_captain.transform.FindChild("numberText").GetComponent<Text>().text = "x 1";
        base_crew.transform.FindChild("numberText").GetComponent<Text>().text = "x 1";
    }
}
