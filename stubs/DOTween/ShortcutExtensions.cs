// Stand-in for DOTween's shortcut extensions (DG.Tweening): the DO* calls the game makes on transforms, UI graphics,
// sliders and materials. Each reads its start value when it starts and moves linearly to the end value.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        private static float L(float a, float b, float f) { return a + (b - a) * f; }
        private static Vector3 L(Vector3 a, Vector3 b, float f) { return new Vector3(L(a.x, b.x, f), L(a.y, b.y, f), L(a.z, b.z, f)); }
        private static Color L(Color a, Color b, float f) { return new Color(L(a.r, b.r, f), L(a.g, b.g, f), L(a.b, b.b, f), L(a.a, b.a, f)); }

        private static Tweener To(object target, float duration, Func<Action<float>> startup) { return new Tweener(target, duration, startup); }

        private static Tweener Vec(Transform t, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 to)
        {
            return To(t, duration, () => { var a = get(); return f => set(L(a, to, f)); });
        }

        // One axis only (0 x, 1 y), leaving the others to whatever else moves them.
        private static Tweener Axis(Transform t, float duration, Func<Vector3> get, Action<Vector3> set, int axis, float to)
        {
            return To(t, duration, () =>
            {
                float a = axis == 0 ? get().x : get().y;
                return f => { var v = get(); if (axis == 0) v.x = L(a, to, f); else v.y = L(a, to, f); set(v); };
            });
        }

        /// <summary>
        /// The snapping flag is ignored here and in DOMoveX, DOLocalMove, DOLocalMoveX,
        /// DOLocalMoveY and DOValue; in DOTween, true rounds the tweened values to whole numbers.
        /// </summary>
        public static Tweener DOMove(this Transform t, Vector3 to, float duration, bool snapping = false)
        { return Vec(t, duration, () => t.position, v => t.position = v, to); }
        public static Tweener DOMoveX(this Transform t, float to, float duration, bool snapping = false)
        { return Axis(t, duration, () => t.position, v => t.position = v, 0, to); }
        public static Tweener DOLocalMove(this Transform t, Vector3 to, float duration, bool snapping = false)
        { return Vec(t, duration, () => t.localPosition, v => t.localPosition = v, to); }
        public static Tweener DOLocalMoveX(this Transform t, float to, float duration, bool snapping = false)
        { return Axis(t, duration, () => t.localPosition, v => t.localPosition = v, 0, to); }
        public static Tweener DOLocalMoveY(this Transform t, float to, float duration, bool snapping = false)
        { return Axis(t, duration, () => t.localPosition, v => t.localPosition = v, 1, to); }
        public static Tweener DOScale(this Transform t, Vector3 to, float duration)
        { return Vec(t, duration, () => t.localScale, v => t.localScale = v, to); }
        public static Tweener DOScale(this Transform t, float to, float duration)
        { return DOScale(t, new Vector3(to, to, to), duration); }
        public static Tweener DOScaleX(this Transform t, float to, float duration)
        { return Axis(t, duration, () => t.localScale, v => t.localScale = v, 0, to); }
        public static Tweener DOScaleY(this Transform t, float to, float duration)
        { return Axis(t, duration, () => t.localScale, v => t.localScale = v, 1, to); }

        // Shakes end where they began; the shaking itself is not drawn, so the value is left alone.
        public static Tweener DOShakeScale(this Transform t, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool fadeOut = true)
        { return To(t, duration, () => f => { }); }
        public static Tweener DOShakePosition(this Transform t, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
        { return To(t, duration, () => f => { }); }

        public static Tweener DOFade(this Graphic g, float to, float duration)
        { return To(g, duration, () => { float a = g.color.a; return f => { var c = g.color; c.a = L(a, to, f); g.color = c; }; }); }
        public static Tweener DOColor(this Graphic g, Color to, float duration)
        { return To(g, duration, () => { var a = g.color; return f => g.color = L(a, to, f); }); }

        // The text is replaced when the tween ends (no scrambling shown in between).
        public static Tweener DOText(this Text t, string to, float duration, bool richTextEnabled = true, ScrambleMode scrambleMode = ScrambleMode.None, string scrambleChars = null)
        { return To(t, duration, () => f => { if (f >= 1) t.text = to; }); }

        public static Tweener DOValue(this Slider s, float to, float duration, bool snapping = false)
        { return To(s, duration, () => { float a = s.value; return f => s.value = L(a, to, f); }); }

        public static Tweener DOFade(this Material m, float to, float duration)
        { return To(m, duration, () => { float a = m.color.a; return f => { var c = m.color; c.a = L(a, to, f); m.color = c; }; }); }
        public static Tweener DOColor(this Material m, Color to, float duration)
        { return To(m, duration, () => { var a = m.color; return f => m.color = L(a, to, f); }); }

        public static int DOKill(this Component c, bool complete = false) { return TweenManager.Kill(c, complete); }
    }
}
