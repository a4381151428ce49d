/*
 * The PlayFab client calls whose success LoginController reports through OnPlayfabCallbackSuccess.
 */
public enum PlayFabAPIMethods
{
	LoginWithCustomID
}
