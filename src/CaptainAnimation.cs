/*
 * Animates the captain's Spine skeleton from taps: each tap advances a five-step attack combo, and
 * the recent tap rate speeds up playback. AddTap records tap times. Update calls CountTaps, which
 * drops taps older than half a second and sets the time scale; once no taps remain after a tap has
 * occurred, it calls Change to queue the idle loop. The tap handlers and Change share
 * attackNumber, attacking and changeToIdle: a tap re-arms changeToIdle, and Change clears it so
 * the return to idle is queued once per burst. Spine event handlers strip two attachments whenever
 * an animation starts or completes.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Spine.Unity;
using System.Collections.Generic;

public class CaptainAnimation : MonoBehaviour
{

    /// <summary>
    /// attacking decides whether combo step 1 replaces the current animation or is queued behind
    /// it; Update clears it when the tap window empties.
    /// </summary>
    private bool attacking;
    private bool changeToIdle;
    /// <summary>
    /// Once set by a tap, alreadyTapped stays true, so Update keeps calling Change after every
    /// burst, and the changeToIdle guard stops repeats.
    /// </summary>
    private bool alreadyTapped;
    /// <summary>
    /// attackNumber cycles 1 through 5 and selects the next attack clip.
    /// </summary>
    private int attackNumber;
    /// <summary>
    /// tapsPerSecond is twice the number of taps recorded in the last 0.5 seconds.
    /// </summary>
    public float tapsPerSecond = 0;

    private SkeletonAnimation skelAnim;

    public GameObject slashGO;
    private SkeletonAnimation slashAnim;

    [SpineAnimation]
    public string a_idle;

    [SpineAnimation]
    public string a_attack_1;

    [SpineAnimation]
    public string a_attack_2;

    [SpineAnimation]
    public string a_attack_3;

    [SpineAnimation]
    public string a_attack_4;

    [SpineAnimation]
    public string a_attack_5;

    private List<float> taps = new List<float>();

    void Start()
    {
        attacking = false;
        changeToIdle = true;
        alreadyTapped = false;
        attackNumber = 1;

        skelAnim = GetComponent<SkeletonAnimation>();
        slashAnim = slashGO.GetComponent<SkeletonAnimation>();

        skelAnim.state.SetAnimation(0, a_idle, true);
        EliminateAttachments();

        // Removing the attachments on every start and completion keeps them hidden whatever
        // animation plays. Resetting to setup pose on completion clears leftovers from the
        // finished clip.
        skelAnim.state.Start += delegate
        {
            EliminateAttachments();
        };

        skelAnim.state.Complete += delegate
        {
            skelAnim.skeleton.SetToSetupPose();
            EliminateAttachments();
        };

        slashAnim.state.Complete += delegate
        {
            slashAnim.skeleton.SetToSetupPose();
        };
    }

    void Update()
    {
        CountTaps();

        // Returns to idle only after taps have happened and the half-second window has emptied.
        if (tapsPerSecond == 0 && alreadyTapped)
        {
            attacking = false;
            Change();
        }
    }

    void Change()
    {
        if (changeToIdle)
        {
            slashAnim.state.ClearTracks();
            slashAnim.skeleton.SetToSetupPose();
            // The skeleton and the slash are reset before idle is queued, so the idle loop starts
            // from a clean pose.
            skelAnim.Reset();
            EliminateAttachments();
            // Idle is queued with a 0.3 second delay rather than set directly, so the current
            // attack can finish first.
            skelAnim.state.AddAnimation(0, a_idle, true, 0.3f);
            skelAnim.enabled = true;
            changeToIdle = false;
            attackNumber = 1;
        }
    }

    void CheckMobileInput()
    {
        foreach (Touch touch in Input.touches)
        {
            // Touches over UI elements are ignored, so pressing buttons does not trigger attacks.
            if (!EventSystem.current.IsPointerOverGameObject(touch.fingerId))
            {
                if (touch.phase == TouchPhase.Began)
                {
                    changeToIdle = true;
                    alreadyTapped = true;

                    // The slash effect loop starts only if nothing is playing on its track 0, so
                    // repeated taps do not restart it.
                    if (slashAnim.state.GetCurrent(0) == null)
                    {
                        slashAnim.state.SetAnimation(0, "Idle", true);
                    }

                    // Step 1 replaces the idle animation when not attacking, but is queued with a
                    // 0.01 second delay when a combo is already running. Steps 2–5 are always
                    // queued with no delay.
                    if (attackNumber == 1)
                    {
                        if (!attacking)
                        {
                            skelAnim.state.SetAnimation(0, a_attack_1, false);
                        }
                        else
                        {
                            skelAnim.state.AddAnimation(0, a_attack_1, false, 0.01f);
                        }

                    }
                    else if (attackNumber == 2)
                    {
                        skelAnim.state.AddAnimation(0, a_attack_2, false, 0);
                    }
                    else if (attackNumber == 3)
                    {
                        skelAnim.state.AddAnimation(0, a_attack_3, false, 0);
                    }
                    else if (attackNumber == 4)
                    {
                        skelAnim.state.AddAnimation(0, a_attack_4, false, 0);
                    }
                    else if (attackNumber == 5)
                    {
                        skelAnim.state.AddAnimation(0, a_attack_5, false, 0);
                    }

                    // After step 5 the combo wraps back to 1.
                    if (attackNumber < 5)
                    {
                        attackNumber++;
                    }
                    else
                    {
                        attackNumber = 1;
                    }

                    attacking = true;
                }
            }
        }
    }

    // Way of the Mouse
    void CheckInput()
    {
        // Mouse version of the touch handler: same combo logic, triggered by a left-button press
        // outside the UI.
        if (Input.GetMouseButtonDown(0) && !EventSystem.current.IsPointerOverGameObject())
        {
            changeToIdle = true;
            alreadyTapped = true;

            if (slashAnim.state.GetCurrent(0) == null)
            {
                slashAnim.state.SetAnimation(0, "Idle", true);
            }


            if (attackNumber == 1)
            {
                if (!attacking)
                {
                    skelAnim.state.SetAnimation(0, a_attack_1, false);
                }
                else
                {
                    skelAnim.state.AddAnimation(0, a_attack_1, false, 0.01f);
                }

            }
            else if (attackNumber == 2)
            {
                skelAnim.state.AddAnimation(0, a_attack_2, false, 0);
            }
            else if (attackNumber == 3)
            {
                skelAnim.state.AddAnimation(0, a_attack_3, false, 0);
            }
            else if (attackNumber == 4)
            {
                skelAnim.state.AddAnimation(0, a_attack_4, false, 0);
            }
            else if (attackNumber == 5)
            {
                skelAnim.state.AddAnimation(0, a_attack_5, false, 0);
            }


            if (attackNumber < 5)
            {
                attackNumber++;
            }
            else
            {
                attackNumber = 1;
            }

            attacking = true;
        }
    }

    /// <summary>
    /// Same combo step as the input handlers, but it does not start the slash effect, and step 1 is
    /// queued with no delay.
    /// </summary>
    public void ChangeAttackAnim()
    {
        changeToIdle = true;
        alreadyTapped = true;

        if (attackNumber == 1)
        {
            if (!attacking)
            {
                skelAnim.state.SetAnimation(0, a_attack_1, false);
            }
            else
            {
                skelAnim.state.AddAnimation(0, a_attack_1, false, 0);
            }

        }
        else if (attackNumber == 2)
        {
            skelAnim.state.AddAnimation(0, a_attack_2, false, 0);
        }
        else if (attackNumber == 3)
        {
            skelAnim.state.AddAnimation(0, a_attack_3, false, 0);
        }
        else if (attackNumber == 4)
        {
            skelAnim.state.AddAnimation(0, a_attack_4, false, 0);
        }
        else if (attackNumber == 5)
        {
            skelAnim.state.AddAnimation(0, a_attack_5, false, 0);
        }


        if (attackNumber < 5)
        {
            attackNumber++;
        }
        else
        {
            attackNumber = 1;
        }

        attacking = true;
    }

    public void AddTap()
    {
        // Time.timeSinceLevelLoad is used so timestamps compare with the cutoff in CountTaps.
        taps.Add(Time.timeSinceLevelLoad);
    }

    void CountTaps()
    {

        // Walks backwards so RemoveAt does not shift unvisited entries.
        for (int i = taps.Count - 1; i >= 0; i--)
        {
            if (taps[i] <= Time.timeSinceLevelLoad - 0.5f)
            {
                taps.RemoveAt(i);
            }
        }

        // Example: 4 taps within half a second give 8 taps per second and a time scale of 1.6.
        tapsPerSecond = taps.Count * 2;

        if (tapsPerSecond < 6)
        {
            skelAnim.timeScale = 1;
        }
        else if (tapsPerSecond < 12)
        {
            skelAnim.timeScale = 1.6f;
        }
        else if (tapsPerSecond < 20)
        {
            skelAnim.timeScale = 2.3f;
        }
        else if (tapsPerSecond < 30)
        {
            skelAnim.timeScale = 3f;
        }
        else if (tapsPerSecond < 40)
        {
            skelAnim.timeScale = 3.5f;
        }
        else if (tapsPerSecond < 50)
        {
            // At 50 or more no branch matches, and timeScale keeps its previous value.
            skelAnim.timeScale = 4.5f;
        }
    }

    void EliminateAttachments()
    {
        // Clears the "loro" and "barba" slots so those attachments never show.
        skelAnim.skeleton.SetAttachment("loro", null);
        skelAnim.skeleton.SetAttachment("barba", null);
    }
}
