// Stands in for DOTween's shortcut extensions (ShortcutExtensions and DOTweenModuleUI): tweens
// on Transform scale and local position and on Graphic alpha.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static float Lerp(float a, float b, float e) { return a + (b - a) * e; }

        static float Snap(float v, bool snapping) { return snapping ? (float)Math.Round(v) : v; }

        static Vector3 Lerp(Vector3 a, Vector3 b, float e, bool snapping)
        {
            return new Vector3(Snap(Lerp(a.x, b.x, e), snapping), Snap(Lerp(a.y, b.y, e), snapping), Snap(Lerp(a.z, b.z, e), snapping));
        }

        // A tween of a Vector3 property from the value it has when the tween starts to end.
        static Tweener Vector3Tween(UnityEngine.Object target, float duration, Func<Vector3> get, Action<Vector3> set, Vector3 end, bool snapping)
        {
            Vector3 start = end;
            return new Tweener(target, duration, () => start = get(),
                (e, atEnd) => set(atEnd ? end : Lerp(start, end, e, snapping)));
        }

        // A tween of one axis (0 x, 1 y) of a Vector3 property; the other axes keep their current values.
        static Tweener AxisTween(UnityEngine.Object target, float duration, Func<Vector3> get, Action<Vector3> set, int axis, float end)
        {
            float start = end;
            return new Tweener(target, duration, () => { Vector3 v = get(); start = axis == 0 ? v.x : v.y; },
                (e, atEnd) =>
                {
                    float x = atEnd ? end : Lerp(start, end, e);
                    Vector3 v = get();
                    if (axis == 0) v.x = x; else v.y = x;
                    set(v);
                });
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return Vector3Tween(target, duration, () => target.localScale, v => target.localScale = v, new Vector3(endValue, endValue, endValue), false);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Vector3Tween(target, duration, () => target.localPosition, v => target.localPosition = v, endValue, snapping);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return AxisTween(target, duration, () => target.localPosition, v => target.localPosition = v, 0, endValue);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return AxisTween(target, duration, () => target.localPosition, v => target.localPosition = v, 1, endValue);
        }

        // Only the alpha moves; the colour's other channels keep their current values.
        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            float start = endValue;
            return new Tweener(target, duration, () => start = target.color.a,
                (e, atEnd) =>
                {
                    Color c = target.color;
                    c.a = atEnd ? endValue : Lerp(start, endValue, e);
                    target.color = c;
                });
        }
    }
}
