/*
 * Exposes one smoke object through a static property so that PlaySmoke can move it to a position
 * and play its Idle animation once on track 0. Start must have run before PlaySmoke is called.
 */
using UnityEngine;

public class SmokeBombAnimation : MonoBehaviour 
{
    public GameObject publicSmokeGO;
    private static GameObject smokeGO;
    public static GameObject SmokeGO
    {
        get {return smokeGO;}
        set {smokeGO = value;}
    }

    // Use this for initialization
    void Start () 
    {
        SmokeGO = publicSmokeGO;
    }

    public static void PlaySmoke(Vector3 _position)
    {
        SmokeGO.transform.position = _position;
        SmokeGO.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "Idle", false);
    }
}
