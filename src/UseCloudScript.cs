/*
 * Gets the server time through PlayFab Cloud Script. LoadCloudscript first requests the script
 * URL, and on success CallCloudScript runs the "getServerTime" action. The result is parsed into a
 * static date that ReturnDate exposes, and outcomes reach listeners only through the static
 * events.
 */
using UnityEngine;
using UnityEngine.UI;

using PlayFab;
using PlayFab.ClientModels;

public class UseCloudScript : MonoBehaviour {

	public enum CS_TYPE
	{
		DATE
	}
	private static CS_TYPE cs_type;
	private static RunCloudScriptRequest request;

	private static System.DateTime date;

	public delegate void OnDataRetrieved();
	public static event OnDataRetrieved onDataRetrieved;

	public delegate void OnDataFailed();
	public static event OnDataFailed onDataFailed;

	public static void CallCloudScript(CS_TYPE _type)
	{
		cs_type = _type;
		switch (cs_type)
		{
		case CS_TYPE.DATE:
		{
			request = new RunCloudScriptRequest()
			{
				ActionId = "getServerTime"
			};
			PlayFabClientAPI.RunCloudScript(request,
			                                DateRetrievedSuccessfully,
			                                DateRetrievedFailed);
			break;
		}
		default:
			break;
		}
	}

	private static void DateRetrievedSuccessfully(RunCloudScriptResult result)
	{
		// The string form of Results must parse with DateTime.Parse under the current culture; if
		// it doesn't, this throws and onDataRetrieved is not raised.
		date = System.DateTime.Parse(result.Results.ToString());
		if (onDataRetrieved != null)
			onDataRetrieved();
	}

	private static void DateRetrievedFailed(PlayFabError error) {
		Debug.Log("[CS GetDate] Error calling getServerTime in Cloud Script:");
		Debug.Log(error.ErrorMessage);
		if (onDataFailed != null)
			onDataFailed();
	}

	/// <summary>
	/// Returns default(DateTime) until a fetch succeeds, and the latest fetched value after that.
	/// </summary>
	public static System.DateTime ReturnDate()
	{
		return date;
	}

	public static void LoadCloudscript()
	{
		var csGetURLrequest = new GetCloudScriptUrlRequest();
		csGetURLrequest.Testing = false;
		PlayFabClientAPI.GetCloudScriptUrl(csGetURLrequest,
		                                   result => {
											CallCloudScript(CS_TYPE.DATE);
		},
		                                   error => {
											Debug.Log("[CS GetDate] Failed to retrieve Cloud Script URL");
											if (onDataFailed != null)
												onDataFailed();
		});
	}
}
