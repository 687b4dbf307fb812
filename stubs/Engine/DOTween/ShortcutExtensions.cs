// Stands in for DOTween's shortcut extensions (ShortcutExtensions and DOTweenModuleUI): tweens
// on Transform scale/position, RectTransform anchoredPosition and Graphic colour/alpha.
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
        static Tweener AxisTween(UnityEngine.Object target, float duration, Func<Vector3> get, Action<Vector3> set, int axis, float end, bool snapping)
        {
            float start = end;
            return new Tweener(target, duration, () => { Vector3 v = get(); start = axis == 0 ? v.x : v.y; },
                (e, atEnd) =>
                {
                    float x = atEnd ? end : Snap(Lerp(start, end, e), snapping);
                    Vector3 v = get();
                    if (axis == 0) v.x = x; else v.y = x;
                    set(v);
                });
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Vector3Tween(target, duration, () => target.localScale, v => target.localScale = v, endValue, false);
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Vector3Tween(target, duration, () => target.position, v => target.position = v, endValue, snapping);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Vector3Tween(target, duration, () => target.localPosition, v => target.localPosition = v, endValue, snapping);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return AxisTween(target, duration, () => target.localPosition, v => target.localPosition = v, 0, endValue, snapping);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return AxisTween(target, duration, () => target.localPosition, v => target.localPosition = v, 1, endValue, snapping);
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            Vector3 end3 = new Vector3(endValue.x, endValue.y, 0);
            return Vector3Tween(target, duration,
                () => { Vector2 a = target.anchoredPosition; return new Vector3(a.x, a.y, 0); },
                v => target.anchoredPosition = new Vector2(v.x, v.y), end3, snapping);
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

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            Color start = endValue;
            return new Tweener(target, duration, () => start = target.color,
                (e, atEnd) => target.color = atEnd ? endValue : new Color(Lerp(start.r, endValue.r, e),
                    Lerp(start.g, endValue.g, e), Lerp(start.b, endValue.b, e), Lerp(start.a, endValue.a, e)));
        }
    }
}
