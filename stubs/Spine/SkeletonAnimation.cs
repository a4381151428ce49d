// Stand-in for the spine-unity components: SkeletonAnimation, SkeletonDataAsset, AtlasAsset and the [SpineAnimation]
// attribute live in the global namespace (as in spine-unity 2.x, which most game files use without a using), SkeletonRenderer
// in Spine.Unity. Nothing is drawn; each SkeletonAnimation's state is advanced from Engine.OnFrame.
using System.Collections.Generic;
using Spine;
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonRenderer : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
    }
}

// A blank one comes from Resources.Load for any path ending in "SkeletonData".
public class SkeletonDataAsset : ScriptableObject
{
    public float scale = 1;
    public string[] bones;
    public AtlasAsset[] atlasAssets = { new AtlasAsset() };
}

public class AtlasAsset : ScriptableObject
{
    public Material[] materials = { new Material() };
}

public class SpineAnimation : System.Attribute
{
    public SpineAnimation(string startsWith = "", string dataField = "") { }
}

public class SkeletonAnimation : Spine.Unity.SkeletonRenderer
{
    private static readonly List<SkeletonAnimation> running = new List<SkeletonAnimation>();
    private static int lastFrame = -1;

    public bool loop, valid = true;      // not valid: not advanced
    public float timeScale = 1;
    private string animationName;
    private Spine.AnimationState animState;
    private Skeleton skel;

    // Built on first use and again by Reset, as Spine builds them on Awake/Reset; a copy made by Instantiate
    // (not yet in the running list) builds its own.
    public Spine.AnimationState state { get { Init(); return animState; } }
    public Skeleton skeleton { get { Init(); return skel; } }

    private void Init() { if (animState == null || !running.Contains(this)) Build(); }

    public void Reset()
    {
        valid = true;
        Build();
    }

    private void Build()
    {
        skel = new Skeleton { boneNames = skeletonDataAsset != null ? skeletonDataAsset.bones : null };
        animState = new Spine.AnimationState();
        // Engine.Reset (between tests) clears OnFrame and the frame count: drop the old run's skeletons, hook again.
        if (Time.frameCount != lastFrame && Time.frameCount != lastFrame + 1) { running.Clear(); lastFrame = Time.frameCount; }
        Engine.OnFrame -= Tick;
        Engine.OnFrame += Tick;
        if (!running.Contains(this)) running.Add(this);
        if (!string.IsNullOrEmpty(animationName)) animState.SetAnimation(0, animationName, loop);
    }

    public string AnimationName
    {
        get { var e = state.GetCurrent(0); return e == null ? null : e.name; }
        set
        {
            if (animationName == value) return;
            animationName = value;
            if (string.IsNullOrEmpty(value)) state.ClearTrack(0);
            else state.SetAnimation(0, value, loop);
        }
    }

    private static void Tick()
    {
        lastFrame = Time.frameCount;
        running.RemoveAll(a => a == null);     // destroyed
        foreach (var a in running.ToArray())
            if (a.valid && a.isActiveAndEnabled) a.animState.Update(Engine.FrameTime * a.timeScale);
    }
}
