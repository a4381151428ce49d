/*
 * Base for the test buttons: OnEnable wires the Button to the overridable OnClicked and finds the
 * child Text that SetText writes, so SetText works from a subclass Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonBase : MonoBehaviour {

		private Button button;
		private Text label;
		// Use this for initialization
		void OnEnable () {
				button = GetComponent<Button> ();
				button.onClick.AddListener (OnClicked);
				label = GetComponentInChildren<Text> ();
		}

		void OnDisable ()
		{
				button.onClick.RemoveAllListeners ();
		}

		public virtual void OnClicked ()
		{

		}

		public void SetText (string s)
		{
				label.text = s;
		}

}
