using UnityEngine;
using System.Collections;

public class CoinManager : MonoBehaviour {

	public GameObject coinPrefab;

	/// <summary>
	/// Time a coin lies where it fell before it is picked up and its gold added.
	/// </summary>
	public float timeToPickUp = 1f;

	private WaitForSeconds pickUpWait;

	void Awake () {
		pickUpWait = new WaitForSeconds (timeToPickUp);
	}

	/// <summary>
	/// Drops a coin worth value at position; source says who dropped it ("enemy", "chest"). The
	/// friends artifact multiplies the gold of enemies.
	/// </summary>
	public void CreateCoin (double value, Vector3 position, string source) {
		if (source == "enemy")
			value *= FriendsArtifact.ExtraGold;
		GameObject coin = Instantiate (coinPrefab, position, Quaternion.identity);
		coin.name = "Coin_" + source;

		StartCoroutine (PickUpCoin (coin, value));
	}

	IEnumerator PickUpCoin (GameObject coin, double value) {
		yield return pickUpWait;

		GameController.AddMoney (value);
		Destroy (coin);
	}
}
