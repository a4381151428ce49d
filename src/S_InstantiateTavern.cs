/*
 * Opens the tavern from the button on this object. On click it loads and instantiates the Tavern
 * prefab from Resources only when InternetChecker reports a connection and the PlayFab client is
 * logged in; otherwise it forces the connectivity popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class S_InstantiateTavern : MonoBehaviour
{
    private Button accessButton;

    private void Start()
    {
        accessButton = gameObject.GetComponent<Button>();
        accessButton.onClick.AddListener(InstantiateTavern);
    }

    private void InstantiateTavern()
    {
        // Comprobar si hay Internet y incializar la UI del error.
        if (InternetChecker.IsConnected(true) && PlayFab.PlayFabClientAPI.IsClientLoggedIn())
        {
            GameObject tavernPrefab = Resources.Load("Prefabs/Shichibukai/Tavern/Tavern") as GameObject;
            Instantiate(tavernPrefab);
        }
        else
        {
            InternetChecker.ForceShowPopup();
        }
    }
}
