/*
 * Makes the attached button open the social canvas prefab, loaded from Resources, but only when
 * online, logged in to PlayFab and allowed to check social. Otherwise it shows the connection
 * popup. Each valid click creates a new canvas.
 */
using UnityEngine;
using UnityEngine.UI;

public class InstantiateSocialScreen : MonoBehaviour
{
    private Button accessButton;

    // Use this for initialization
    void Start()
    {
        accessButton = this.gameObject.GetComponent<Button>();

        accessButton.onClick.AddListener(InstantiateSocial);
    }

    #region Private Functions

    private void InstantiateSocial()
    {
        if (InternetChecker.IsConnected(true) && PlayFab.PlayFabClientAPI.IsClientLoggedIn() && Global.GlobalVariables.userCanCheckSocial)
        {
            GameObject.Instantiate(Resources.Load("Prefabs/Social/SocialCanvas") as GameObject);
        }
        else
            InternetChecker.ForceShowPopup();
    }

    #endregion
}
