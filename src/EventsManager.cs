/*
 * Schedules chest appearances. The chest and its starting position are kept in statics, and Load
 * fires OnLoaded only when GetTutorialCompleted(17) holds. After a random delay, each appearance
 * plays the chest's Animation. ResetChestPosition undoes this.
 */
using UnityEngine;
using Global;

public class EventsManager : MonoBehaviour {

    public GameObject chestGO;

    private static GameObject chestStatic;
    private static Vector3 originalPosition;

    public delegate void OnLoadedEvent();

    public static event OnLoadedEvent OnLoaded;

    DamageSystem ds;

    void Awake()
    {
        chestStatic = chestGO;
        OnLoaded += InvokeChest;
        ds = GameObject.Find("Controllers/GameController").GetComponent<DamageSystem>();
    }

    public static void Load()
    {
        originalPosition = chestStatic.transform.position;

        if (OnLoaded != null && GlobalVariables.GetTutorialCompleted(17))
        {
            OnLoaded();
        }
    }

    void InvokeChest()
    {
        // Unsubscribes itself so the first appearance is scheduled once; the int overload gives
        // 45..89 seconds.
        OnLoaded -= InvokeChest;
        float time = Random.Range(45, 90);
        Invoke("InstantiateEventObject", time);
    }

    public void LaunchEvent()
    {
        // 50..89 seconds.
        float time = Random.Range(50, 90);
        Invoke("InstantiateEventObject", time);
    }

    void InstantiateEventObject()
    {
        // Without an enemy target it retries every 5 seconds; during a boss the appearance is
        // pushed back by a fresh delay.
        if(ds.enemyTarget == null)
        {
            Invoke("InstantiateEventObject", 5f);
            return;
        }

        if (ds.enemyTarget.IsBoss)
        {
            LaunchEvent();
        }
        else
        {
            chestStatic.GetComponent<Animation>().Play();
        }
    }

    public void ResetChestPosition()
    {
        chestStatic.GetComponent<Animation>().Stop();
        chestStatic.transform.position = originalPosition;
        chestStatic.GetComponent<BoxCollider2D>().enabled = true;
    }
}
