/*
 * Keeps one persistent scene-switch button across scene loads. In build index 0 it saves the
 * current dpt, the world level and a zero boss ID through ObscuredPrefs, then loads scene 1. In
 * any other scene it flags the back end, shows the Reporter and loads scene 0.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Global;
using CodeStage.AntiCheat.ObscuredTypes;

public class ChangeScene : MonoBehaviour 
{
    void Awake()
    {
        DontDestroyOnLoad(this);
        // When a carried-over copy already exists, the instance running this Awake destroys
        // itself, so only one remains.
        if (FindObjectsOfType(GetType()).Length > 1)
        {
            Destroy(gameObject);
        }

        this.transform.GetChild(0).GetComponent<Button>().onClick.AddListener(OnChangeScene);
    }

    void OnChangeScene()
    {
        if (SceneManager.GetActiveScene().buildIndex == 0)
        {
            ObscuredPrefs.SetDouble(GlobalConstants.S_DPT, GameController.dpt);
            ObscuredPrefs.SetInt(GlobalConstants.S_LEVEL, LevelController.worldLevel);     
            ObscuredPrefs.SetInt(GlobalConstants.S_BOSS_ID, 0);
            DataManager.SaveLocalPrefs();

            SceneManager.LoadSceneAsync(1);
        }
        else
        {
            BackEndManager.comingFromDifferentScene = true;
            GameObject.Find("Reporter").GetComponent<Reporter>().doShow();
            SceneManager.LoadSceneAsync(0);
        }
    }
}
