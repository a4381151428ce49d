/*
 * Runs one minion enemy. On Start it links to the components on "Game", sets its countdown and
 * hitpoints by round, loads the skeleton for the boss and round, and faces a random side. Update
 * runs the countdown while the timer is unpaused, and each tap subtracts TapDamage. A minion dies
 * when its time runs out or its hitpoints reach zero; a tap kill also flies its leftover seconds
 * to the timer and adds them there. Each death lowers the controller's MinionCount, and the last
 * death shows the pause screen, clears the list and pauses the timer.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Script en el prefab Minion.
/// </summary>
public class S_Minion : MonoBehaviour
{
    /// <summary>
    /// Keeps Update from counting down until SetUpMinion has filled in the time, text and
    /// references.
    /// </summary>
    private bool instantiated;

    private double hitpoints;
    private double maxHitpoints;

    private GameObject minionUI;

    private float time;

    private Text timeText;

    private Image timeImage;

    private GameObject activeAreaGO;
    private Canvas canvas;

    private Slider hpSlider;

    private TimerController timeController;
    private S_Controller s_controller;
    private TextsManager tm;
    private TimerController tc;
    private S_MovingTextsPool s_movingText;

    private SkeletonAnimation skelAnim;

    public double Hitpoints
    {
        get
        {
            return hitpoints;
        }
        set
        {
            hitpoints = value;
        }
    }

    public double MaxHitpoints
    {
        get
        {
            return maxHitpoints;
        }
        set
        {
            maxHitpoints = value;
        }
    }

    public float Time
    {
        get
        {
            return time;
        }
        set
        {
            time = value;
        }
    }

    public Slider HpSlider
    {
        get
        {
            return hpSlider;
        }
        set
        {
            hpSlider = value;
        }
    }

    public TextsManager TextManager
    {
        get
        {
            return tm;
        }
        set
        {
            tm = value;
        }
    }

    private void Start()
    {
        SetUpMinion();
    }

    private void SetUpMinion()
    {
        GameObject game = GameObject.Find("Game"); // Obtengo el GameObject principal
        s_controller = game.GetComponent<S_Controller>(); // Del GameObject principal, obtengo el MonoBehaviour
        s_movingText = game.GetComponent<S_MovingTextsPool>();
        timeController = game.GetComponent<TimerController>();

        canvas = transform.FindChild("Canvas").GetComponent<Canvas>();

        tm = game.GetComponent<TextsManager>();

        tc = game.GetComponent<TimerController>();

        activeAreaGO = transform.FindChild("Canvas/ActiveArea").gameObject;
        activeAreaGO.GetComponent<Button>().onClick.AddListener(() => OnClickArea());

        minionUI = transform.FindChild("Canvas/MinionUI").gameObject;

        // A new minion unpauses the timer, which MinionDeath pauses after the last minion dies.
        if(tc.Pause)
        {
            tc.Pause = false;
        }

        // Round 1 gets 9 to 12 seconds and round 2 gets 13 to 15. Any other round leaves Time at
        // 0, so the first unpaused Update kills the minion.
        if(s_controller.Round == 1)
        {
            Time = Random.Range(9f, 12f);
        }
        else if(s_controller.Round == 2)
        {
            Time = Random.Range(13f, 15f);
        }

        HpSlider = minionUI.transform.FindChild("HPSlider").GetComponent<Slider>();
        timeText = minionUI.transform.FindChild("TimeImage/TimeText").GetComponent<Text>();

        HpSlider.maxValue = HpSlider.value = 1; // hpSlider.value = 1 -> Slider Full con valores 0 .. 1
        timeText.text = Time.ToString("F01");

        if(s_controller.Round == 1)
        {
            double startHitpoints = s_controller.CalculateHitpoints();
            MaxHitpoints = startHitpoints;
            Hitpoints = startHitpoints;
        }
        else if(s_controller.Round == 2)
        {
            // Round 2 minions get 1.5 times the computed hitpoints, so 200 becomes 300.
            double startHitpoints = s_controller.CalculateHitpoints() * 1.5;
            MaxHitpoints = startHitpoints;
            Hitpoints = startHitpoints;
        }

        skelAnim = gameObject.GetComponent<SkeletonAnimation>();
        // The path is built from BossID and Round; boss 3 in round 2 loads
        // "Atlas/Shichibukai/Boss_3/s_3_2_SkeletonData".
        skelAnim.skeletonDataAsset = Resources.Load("Atlas/Shichibukai/Boss_" 
            + s_controller.BossID
            + "/s_"
            + s_controller.BossID
            + "_"
            + s_controller.Round 
            + "_SkeletonData") as SkeletonDataAsset;
        skelAnim.state.SetAnimation(0, "Idle", true);

        FaceRandomDirection();

        instantiated = true;
    }

    private void Update()
    {
        if(!timeController.Pause && instantiated)
        {
            // UnityEngine.Time is written out in full because the Time property hides the engine
            // class here.
            Time -= UnityEngine.Time.deltaTime;
            timeText.text = Time.ToString("F01");

            if (Time <= 0)
            {
                MinionDeath();
            }
        }
    }

    private void OnClickArea()
    {
        double damage = s_controller.TapDamage;

        TextManager.InstantiateText(damage, gameObject.transform.position, TextsManager.TYPE.NORMAL_HIT);

        Hitpoints -= damage;
        // The slider shows the remaining fraction: with MaxHitpoints 300 and Hitpoints 120 it is
        // set to 0.4.
        HpSlider.value = (float)(Hitpoints / MaxHitpoints);
        // Hurt plays once, and Idle is queued to loop right after it on the same track.
        skelAnim.state.SetAnimation(0, "Hurt", false);
        skelAnim.state.AddAnimation(0, "Idle", true, 0f);

        if (Hitpoints <= 0)
        {
            // The target point sits 50 units below the timer text, so the "+ seconds" label flies
            // from the minion's time display toward the timer.
            Vector3 endPos = new Vector3(tc.TextTimer.gameObject.transform.position.x, tc.TextTimer.gameObject.transform.position.y - 50, tc.TextTimer.gameObject.transform.position.z);
            s_movingText.MoveText("+ " + Time.ToString("F01"), timeText.gameObject.transform.position, endPos, 50, 2f, new Color32(255, 255, 255, 255));

            // The remaining seconds are passed by name to the timer's coroutine before the object
            // is deactivated and destroyed.
            tc.StartCoroutine("AddMinionTime", time);
            gameObject.SetActive(false);
            MinionDeath();
        }
    }

    /// <summary>
    /// Método que realiza las acciones de eliminación del minion.
    /// </summary>
    private void MinionDeath()
    {
        s_controller.MinionCount--; // Quito 1 del contador principal

        if (s_controller.MinionCount == 0) // Si es el último Minion
        {
            s_controller.StartCoroutine("ShowPauseScreen", true);
            s_controller.ClearMinionList();
            tc.Pause = true;
        }

        AudioManager.instance.PlaySFX(AudioManager.SFX.EnemyDies);
        SmokeBombAnimation.PlaySmoke(gameObject.transform.position);

        Destroy(gameObject);
    }

    private void FaceRandomDirection()
    {
        // With int arguments Random.Range returns 0 to 99, so below 50 is an even chance of
        // flipping.
        float num = Random.Range(0, 100);

        if (num < 50)
        {
            skelAnim.skeleton.flipX = true;
        }
        else
        {
            skelAnim.skeleton.flipX = false;
        }
    }
}
