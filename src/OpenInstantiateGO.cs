/*
 * Each click of the required Button spawns a new copy of the prefab at the world origin;
 * goInstance holds only the latest copy.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class OpenInstantiateGO : MonoBehaviour {

	public GameObject PrefabToInstantiate;

	private GameObject goInstance;

	// Use this for initialization
	void Start () {
		this.GetComponent<Button>().onClick.AddListener(() => { OnClickButton();});
	}

	private void OnClickButton() {
		goInstance = Instantiate(PrefabToInstantiate, new Vector3(0,0,0), Quaternion.identity);
	}
}
