using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class InternetPopup : MonoBehaviour {


    public Button okMiddleButton;
	public Text infoText;

	// Use this for initialization
	void Start () {

        //Put it to the position needed
        this.transform.position = new Vector3(0, 0, 100);

        //Load texts
        this.transform.FindChild("Screen").FindChild("InfoText").GetComponent<Text>().text = LM.GetText(Global.GlobalConstants.T_POPUP, 3);

        okMiddleButton.onClick.AddListener(() => {
            Destroy(this.gameObject);
        });

	}

	

}
