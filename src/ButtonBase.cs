/*
 * Base for the test buttons: OnEnable wires the Button to the overridable OnClicked and finds the
 * child Text that SetText writes, so SetText works from a subclass Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonBase : MonoBehaviour {

		private Button b;
		private Text t;
		// Use this for initialization
		void OnEnable () {
				b = GetComponent<Button> ();
				b.onClick.AddListener (OnClicked);
				t = GetComponentInChildren<Text> ();
		}

		void OnDisable ()
		{
				b.onClick.RemoveAllListeners ();
		}

		public virtual void OnClicked ()
		{

		}

		public void SetText (string s)
		{
				t.text = s;
		}

}
