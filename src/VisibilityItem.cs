/*
 * A canvas that tells others when it is shown or hidden: it joins the shared list
 * GlobalVariables.visibilityItems while it exists (through Add/RemoveVisibilityItem), and raises OnVisibilityChanged with its canvas
 * when it is enabled or disabled, so CheckForVisibility can hide what it covers.
 */
using UnityEngine;

public class VisibilityItem : MonoBehaviour
{
	public delegate void VisibilityChangedEvent (object source, VisibilityArgs e);
	public event VisibilityChangedEvent OnVisibilityChanged;

	Canvas canvas;

	void Awake ()
	{
		canvas = GetComponent<Canvas> ();
		Global.GlobalVariables.AddVisibilityItem (this);
	}

	void OnEnable ()
	{
		RaiseVisibility (true);
	}

	void OnDisable ()
	{
		RaiseVisibility (false);
	}

	void OnDestroy ()
	{
		Global.GlobalVariables.RemoveVisibilityItem (this);
	}

	void RaiseVisibility (bool isVisible)
	{
		if (OnVisibilityChanged != null)
		{
			OnVisibilityChanged (this, new VisibilityArgs { isVisible = isVisible, canvas = canvas });
		}
	}

	public void UnsuscribeFromAllDelegates ()
	{
		OnVisibilityChanged = null;
	}
}
