/*
 * Hides a renderer, canvas or Spine skeleton when it cannot be seen, using one of two checks
 * chosen by the flags. The frustum check runs unless useAlternativeMethod is set, or whenever
 * useBoth is set. It polls every timeToCheck seconds, turns rectTransform into world-space bounds
 * and tests them against the main camera's frustum. The event check subscribes to every shared
 * visibility item and hides this renderer when a canvas with a higher sortingOrder reports itself
 * visible. UpdateVisibilityItems rewires those subscriptions when the shared list changes, and
 * OnDestroy removes both checks.
 */
using UnityEngine;
using System;

public class CheckForVisibility : MonoBehaviour 
{
    public RectTransform rectTransform;
    /// <summary>
    /// Poll interval in seconds, read once when InvokeRepeating starts.
    /// </summary>
    public float timeToCheck = 0.25f;
    public bool useAlternativeMethod;
    public bool useBoth;

    Camera cameraToTest;
    /// <summary>
    /// Computed once in Start from the main camera; CheckVisibility reuses them on every poll.
    /// </summary>
    Plane[] planes;

    float fUiUnitToWorldUnit;
    Bounds buttonBounds;

    SkeletonAnimation skeletonAnim;
    Renderer renderer;
    Canvas canvas;

	// Use this for initialization
	void Start () 
    {
        skeletonAnim = this.gameObject.GetComponent<SkeletonAnimation>();
        canvas = this.gameObject.GetComponent<Canvas>();
        if ((useAlternativeMethod) || (useBoth))
        {
            // The renderer is only fetched in event mode, so frustum-only mode toggles just the
            // skeleton and the canvas.
            renderer = this.gameObject.GetComponent<Renderer>();
            Global.GlobalVariables.OnUpdateVisibilityItems += UpdateVisibilityItems;
            for (var i = 0; i < Global.GlobalVariables.visibilityItems.Count; i ++)
            {
                Global.GlobalVariables.visibilityItems[i].OnVisibilityChanged += ChangeVisibility;
            }
        }

        if (rectTransform != null)
        {
            cameraToTest = GameObject.Find("Main Camera").GetComponent<Camera>();
            planes = GeometryUtility.CalculateFrustumPlanes(cameraToTest);
            // Pixels per world unit for an orthographic camera; for example, a 1920-pixel-high
            // screen with orthographicSize 5 gives 192, so a 384 by 192 rect becomes 2 by 1 units.
            fUiUnitToWorldUnit = Screen.height / (cameraToTest.orthographicSize * 2);
            buttonBounds = new Bounds(new Vector3(rectTransform.position.x, rectTransform.position.y, rectTransform.position.z), new Vector3(rectTransform.sizeDelta.x / fUiUnitToWorldUnit, rectTransform.sizeDelta.y / fUiUnitToWorldUnit, 1));
        }

        if (!useAlternativeMethod || useBoth)
        {
            if (rectTransform != null)
            {
                InvokeRepeating("CheckVisibility", 0f, timeToCheck);
            }
        }

    }  

    // Checks the visibility of the current object
    void CheckVisibility()
    {        
        // Rebuilt on every poll so that moving or resizing the rect is picked up.
        buttonBounds.center = new Vector3(rectTransform.position.x, rectTransform.position.y, rectTransform.position.z);
        buttonBounds.size = new Vector3(rectTransform.sizeDelta.x / fUiUnitToWorldUnit, rectTransform.sizeDelta.y / fUiUnitToWorldUnit, 1);

        bool isVisible = GeometryUtility.TestPlanesAABB(planes, buttonBounds);

        if (skeletonAnim != null)
        {
            skeletonAnim.valid = isVisible;
        }
        if (renderer != null)
        {
            renderer.enabled = isVisible;
        }
        if (canvas != null)
        {
            canvas.enabled = isVisible;
        }
    }    

    // React when notified of an update in visibility of another canvas
    void ChangeVisibility(object source, VisibilityArgs e)
    {   
        if (renderer != null)
        {
            // Only canvases drawn above this renderer, meaning a higher sortingOrder, can cover
            // it.
            if (renderer.sortingOrder < e.canvas.sortingOrder)
            {
                if (skeletonAnim != null)
                {
                    skeletonAnim.valid = !e.isVisible;
                    // Convert.ToInt32 of a bool yields 1 or 0, so the skeleton pauses while
                    // covered and resumes at normal speed once the covering canvas hides.
                    skeletonAnim.timeScale = Convert.ToInt32(!e.isVisible);
                }
                renderer.enabled = !e.isVisible;
            }
        }
    }

    // Updates the items
    void UpdateVisibilityItems()
    {
        // This handler is detached from each item first, then attached again to every item in the
        // current list; other instances keep theirs.
        for (var i = 0; i < Global.GlobalVariables.visibilityItems.Count; i ++)
        {
            Global.GlobalVariables.visibilityItems[i].OnVisibilityChanged -= ChangeVisibility;
        }
        for (var i = 0; i < Global.GlobalVariables.visibilityItems.Count; i ++)
        {
            Global.GlobalVariables.visibilityItems[i].OnVisibilityChanged += ChangeVisibility;
        }
    }

    public void OnDestroy()
    {
        CancelInvoke("CheckVisibility");
        if ((useAlternativeMethod) || (useBoth))
        {
            for (var i = 0; i < Global.GlobalVariables.visibilityItems.Count; i ++)
            {
                Global.GlobalVariables.visibilityItems[i].OnVisibilityChanged -= ChangeVisibility;
            }
        }
        Global.GlobalVariables.OnUpdateVisibilityItems -= UpdateVisibilityItems;
    }
}
