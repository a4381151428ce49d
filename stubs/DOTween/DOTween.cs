// Stand-in for the DOTween plug-in (DG.Tweening): tweens and sequences move their value linearly (eases are
// ignored) over game time, driven by Engine.OnFrame, then run their callbacks. Only what the game calls.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { Linear, InBack, OutBack, InCubic, OutCubic, InOutCubic, OutQuint, OutElastic, OutBounce, Flash, InOutFlash }
    public enum LoopType { Restart, Yoyo }
    public enum ScrambleMode { None, All, Numerals }
    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal object target;
        internal float delay, elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal bool active = true, started, complete;
        internal Sequence parent;
        internal TweenCallback onComplete;

        internal Tween() { TweenManager.Add(this); }

        internal abstract float Duration { get; }                // one loop
        internal abstract void Render(float time, bool end);     // time since the start, delay excluded
        internal virtual void Startup() { }
        internal float FullDuration { get { return loops < 0 ? float.PositiveInfinity : delay + Duration * loops; } }
        internal bool TargetGone { get { var o = target as UnityEngine.Object; return target != null && o == null; } }

        // Moves to `time` since the tween was started (delay included); on reaching the end runs OnComplete.
        internal void Goto(float time)
        {
            if (!active || complete || time < delay) return;
            if (!started) { started = true; Startup(); }
            bool end = time + 0.001f >= FullDuration;     // frame times summed as floats
            Render(time - delay, end);
            if (end && active && !complete)
            {
                complete = true;
                TweenManager.Call(onComplete);
            }
        }
    }

    public class Tweener : Tween
    {
        private readonly float duration;
        private readonly Func<Action<float>> startup;    // reads the start value, gives the setter by fraction
        private Action<float> set;

        internal Tweener(object target, float duration, Func<Action<float>> startup)
        {
            this.target = target;
            this.duration = duration;
            this.startup = startup;
        }

        internal override float Duration { get { return duration; } }
        internal override void Startup() { if (!TargetGone) set = startup(); }

        internal override void Render(float time, bool end)
        {
            if (set == null || TargetGone) return;
            float f = 1;
            if (end) f = loopType == LoopType.Yoyo && loops % 2 == 0 ? 0 : 1;
            else if (duration > 0)
            {
                int k = (int)(time / duration);
                f = (time - k * duration) / duration;
                if (loopType == LoopType.Yoyo && k % 2 == 1) f = 1 - f;
            }
            set(f);
        }
    }

    internal sealed class Interval : Tween
    {
        private readonly float duration;
        internal Interval(float duration) { this.duration = duration; }
        internal override float Duration { get { return duration; } }
        internal override void Render(float time, bool end) { }
    }

    public sealed class Sequence : Tween
    {
        private readonly List<KeyValuePair<float, Tween>> items = new List<KeyValuePair<float, Tween>>();
        private float duration, lastInsert;

        internal override float Duration { get { return duration; } }

        private Sequence Insert(float at, Tween t)
        {
            at += t.delay;      // as DOTween: a nested tween's delay moves its place in the sequence
            t.delay = 0;
            t.parent = this;
            if (t.loops < 0) t.loops = 1;
            items.Add(new KeyValuePair<float, Tween>(at, t));
            lastInsert = at;
            duration = Math.Max(duration, at + t.FullDuration);
            return this;
        }

        public Sequence Append(Tween t) { return Insert(duration, t); }
        public Sequence Join(Tween t) { return Insert(lastInsert, t); }
        public Sequence AppendCallback(TweenCallback callback) { return Insert(duration, new Interval(0) { onComplete = callback }); }
        internal Sequence AppendInterval(float interval) { return Insert(duration, new Interval(interval)); }

        internal override void Render(float time, bool end)
        {
            for (int i = 0; i < items.Count && active; i++)
                if (end || time >= items[i].Key)
                    items[i].Value.Goto(end ? float.PositiveInfinity : time - items[i].Key);
        }
    }

    // Runs the root tweens once a frame from Engine.OnFrame.
    internal static class TweenManager
    {
        private static readonly List<Tween> tweens = new List<Tween>();
        private static int lastFrame = -1;

        internal static void Add(Tween t)
        {
            // Engine.Reset (between tests) clears OnFrame and the frame count: drop the old run's tweens, hook again.
            if (Time.frameCount != lastFrame && Time.frameCount != lastFrame + 1) tweens.Clear();
            Engine.OnFrame -= Update;
            Engine.OnFrame += Update;
            tweens.Add(t);
        }

        private static void Update()
        {
            lastFrame = Time.frameCount;
            foreach (var t in tweens.ToArray())
            {
                if (!t.active || t.parent != null) continue;
                if (t.TargetGone) { t.active = false; continue; }
                t.elapsed += Engine.FrameTime;
                t.Goto(t.elapsed);
                if (t.complete) t.active = false;
            }
            tweens.RemoveAll(t => !t.active || t.parent != null);
        }

        internal static int Kill(object target, bool complete)
        {
            int n = 0;
            foreach (var t in tweens.ToArray())
            {
                if (!t.active || t.parent != null || t.target != target) continue;
                if (complete && t.loops >= 0) t.Goto(float.PositiveInfinity);
                t.active = false;
                n++;
            }
            return n;
        }

        // Callbacks that throw are logged and skipped, as DOTween's safe mode does.
        internal static void Call(TweenCallback callback)
        {
            if (callback == null) return;
            try { callback(); }
            catch (Exception e) { Debug.LogWarning("DOTween callback error: " + e); }
        }
    }

    public interface IDOTweenInit
    {
        IDOTweenInit SetCapacity(int tweenersCapacity, int sequencesCapacity);
    }

    public static class DOTween
    {
        private class Init_ : IDOTweenInit
        {
            public IDOTweenInit SetCapacity(int tweenersCapacity, int sequencesCapacity) { return this; }
        }

        /// <summary>
        /// The object returned here does nothing, and its SetCapacity ignores both capacities; in
        /// DOTween, Init sets up the engine and SetCapacity reserves room for that many tweeners
        /// and sequences.
        /// </summary>
        public static IDOTweenInit Init() { return new Init_(); }
        public static Sequence Sequence() { return new Sequence(); }
    }

    public static class DOVirtual
    {
        /// <summary>
        /// The ignoreTimeScale argument is unused: the delay runs on the same frame time as every
        /// other tween here. DOTween, with its default of true, counts the delay in unscaled time.
        /// </summary>
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            return DOTween.Sequence().AppendInterval(delay).AppendCallback(callback);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }

        // A yield instruction for coroutines: done when the tween completes or is killed.
        public static CustomYieldInstruction WaitForCompletion(this Tween t) { return new WaitForCompletion_ { t = t }; }

        private class WaitForCompletion_ : CustomYieldInstruction
        {
            internal Tween t;
            public override bool keepWaiting { get { return t.active && !t.complete; } }
        }
    }
}
