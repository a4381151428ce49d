using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class S_WatchVideo : MonoBehaviour
{
    public Button videoButton;

    private ShowOptions showOptions;

        private S_Controller s_controller;
        private S_MovingTextsPool s_movingTextsPool;

    private float rewardPoints = 10;

    private void Start()
    {
        s_controller = GameObject.Find("Game").GetComponent<S_Controller>();
        s_movingTextsPool = GameObject.Find("Game").GetComponent<S_MovingTextsPool>();

        videoButton.onClick.AddListener(ShowVideoAd);

        showOptions = new ShowOptions();
        showOptions.resultCallback = ShowAdResult;
    }

    /// <summary>
    /// Método que muestra un vídeo y da los puntos al usuario. Se ejecuta cuando 
    /// el usuario pulsa el botón para ver el vídeo.
    /// </summary>
    private void ShowVideoAd()
    {
        DataManager.shouldShowGoldScreen = false;

        if (Advertisement.IsReady("rewardedVideo")) // El vídeo está cargado
        {
            Advertisement.Show("rewardedVideo", showOptions);
        }
        else
        {
            Vector3 startPos = new Vector3(0, gameObject.transform.position.y - 50, 0);
            Vector3 endPos = new Vector3(0, gameObject.transform.position.y + 100, 0);
            s_movingTextsPool.MoveText(LM.GetText(Global.GlobalConstants.T_SHICHIBUKAI, 13), startPos, endPos, 25, 2f, new Color32(255, 255, 255, 255));
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Ads:UnityAds:NotShowed");
        }
    }

    /// <summary>
    /// Método que realiza la acción del callback cuando termina la reproducción del vídeo.
    /// </summary>
    /// <param name="result">Resultado de la ejecución del vídeo.</param>
    private void ShowAdResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("UNITY_ADS The ad was successfully shown.");
                GiveReward();
                break;
            case ShowResult.Skipped:
            case ShowResult.Failed:
                Vector3 startPos = new Vector3(0, gameObject.transform.position.y - 50, 0);
                Vector3 endPos = new Vector3(0, gameObject.transform.position.y + 100, 0);
                s_movingTextsPool.MoveText(LM.GetText(Global.GlobalConstants.T_SHICHIBUKAI, 13), startPos, endPos, 25, 2f, new Color32(255, 255, 255, 255));
                GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Ads:UnityAds:NotShowed");

                break;
        }
    }

    /// <summary>
    /// Da los puntos al usuario tras ver el vídeo.
    /// </summary>
    private void GiveReward()
    {
        // Un usuario puede ver un vídeo por boss.
        videoButton.enabled = false;

        s_controller.StartCoroutine("AddPointsToTotal", rewardPoints);
        s_movingTextsPool.MoveText(rewardPoints.ToString(), gameObject.transform.position, new Vector3(300f, -283f, 0), 50, 1f, new Color32(59, 158, 255, 255));
    }
}
