using UnityEngine;
using UnityEngine.UI;

using VoxelBusters.NativePlugins;

/// <summary>
/// Script que controla el sharing del minion.
/// </summary>
public class S_Sharing : MonoBehaviour
{
    public string type;

    private Button btn;

    private S_Controller s_controller;
    private S_MovingTextsPool s_movingTextsPool;

    // Mensaje de sharing recuperado del TextGui.
    private string sharingMessage;

    // URLs que tienen que ser compartidas.
    private string sharingURL;
    private string sharingURL1;
    private string sharingURL2;

    private float pointsForSharing = 5;

    private void Start()
    {
        btn = gameObject.GetComponent<Button>();

        s_controller = GameObject.Find("Game").GetComponent<S_Controller>();
        s_movingTextsPool = GameObject.Find("Game").GetComponent<S_MovingTextsPool>();

        if (type == "Twitter")
        {
            btn.onClick.AddListener(() => OnClickTwitter());
        }
        else if (type == "Facebook")
        {
            btn.onClick.AddListener(() => OnClickFacebook());
        }

        SocialShareSheet shareSheet = new SocialShareSheet();
        shareSheet.Text = "Share testing from Unity";

        // Texto a compartir
        sharingMessage = LM.GetText(
            Global.GlobalConstants.T_SHARING,
            0)
            + " " + LM.GetText(Global.GlobalConstants.T_SHICHIBUKAI_NAMES, s_controller.BossID)
            + ". "
            + LM.GetText(Global.GlobalConstants.T_SHARING, 1)
            + " ";

        // URLs que compartiré.
        sharingURL1 = "https://app-link.example/android";
        sharingURL2 = "https://app-link.example/ios";

        sharingURL = sharingURL1 + " " + sharingURL2;
    }

    /// <summary>
    /// Método de sharing de Twitter.
    /// </summary>
    private void OnClickTwitter()
    {
        if (NPBinding.Sharing.IsTwitterShareServiceAvailable())
        {
            // Create composer instance.
            var shareComposer = new TwitterShareComposer();

            // Set properties.
            shareComposer.Text = sharingMessage;
            shareComposer.URL = sharingURL;

            shareComposer.AttachScreenShot();

            // Show composer.
            NPBinding.Sharing.ShowView(shareComposer, FinishedSharing);
        }
    }

    /// <summary>
    /// Método de sharing de Facebook.
    /// </summary>
    private void OnClickFacebook()
    {
        if (NPBinding.Sharing.IsFBShareServiceAvailable())
        {
            // Create composer instance.
            var shareComposer = new FBShareComposer();

            // Set properties.
            shareComposer.Text = sharingMessage;
            shareComposer.URL = sharingURL;

            shareComposer.AttachScreenShot();

            // Show composer.
            NPBinding.Sharing.ShowView(shareComposer, FinishedSharing);
        }
    }

    /// <summary>
    /// Método que se ejecuta cuando finziona el sharing de twitter o facebook.
    /// </summary>
    /// <param name="_result"></param>
    private void FinishedSharing(eShareResult _result)
    {
        btn.interactable = false;

        AddEventPointsForSharing();
    }

    /// <summary>
    /// Método para dar los puntos al usuario.
    /// </summary>
    private void AddEventPointsForSharing()
    {
        s_controller.StartCoroutine("AddPointsToTotal", pointsForSharing);
        s_movingTextsPool.MoveText(pointsForSharing.ToString(), gameObject.transform.position, new Vector3(300f, -283f, 0), 50, 1f, new Color32(59, 158, 255, 255));
    }
}
