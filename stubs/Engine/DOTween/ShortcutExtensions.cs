// Plain stand-in of DG.Tweening's shortcut extensions (DOTween): the DO* calls on Transform, renderers, Material and uGUI that the game makes.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static partial class ShortcutExtensions
    {
        /// <summary>
        /// Of the shortcuts built here, only DOLocalPath reads speedBased, so after SetSpeedBased
        /// the others still take their duration as seconds; DOTween takes it as units per second on
        /// any tweener.
        /// </summary>
        internal static Tweener To(object target, float duration, Func<Action<float>> startup)
        {
            return new Tweener(target, duration, startup);
        }

        internal static float Lerp(float a, float b, float t) { return a + (b - a) * t; }

        static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return new Vector3(Lerp(a.x, b.x, t), Lerp(a.y, b.y, t), Lerp(a.z, b.z, t));
        }

        static float Snap(float v, bool snapping) { return snapping ? (float)Math.Round(v) : v; }

        static Vector3 Snap(Vector3 v, bool snapping)
        {
            return snapping ? new Vector3(Snap(v.x, true), Snap(v.y, true), Snap(v.z, true)) : v;
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return To(target, duration, () =>
            {
                var s = target.position;
                return p => target.position = Snap(Lerp(s, endValue, p), snapping);
            });
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return To(target, duration, () =>
            {
                float s = target.position.x;
                return p => { var v = target.position; v.x = Snap(Lerp(s, endValue, p), snapping); target.position = v; };
            });
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return To(target, duration, () =>
            {
                float s = target.position.y;
                return p => { var v = target.position; v.y = Snap(Lerp(s, endValue, p), snapping); target.position = v; };
            });
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return To(target, duration, () =>
            {
                var s = target.localPosition;
                return p => target.localPosition = Snap(Lerp(s, endValue, p), snapping);
            });
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return To(target, duration, () =>
            {
                float s = target.localPosition.y;
                return p => { var v = target.localPosition; v.y = Snap(Lerp(s, endValue, p), snapping); target.localPosition = v; };
            });
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return To(target, duration, () =>
            {
                var s = target.localScale;
                return p => target.localScale = Lerp(s, new Vector3(endValue, endValue, endValue), p);
            });
        }

        // Fast turns each axis the short way round; FastBeyond360 goes through every degree asked.
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return To(target, duration, () =>
            {
                var s = target.eulerAngles;
                var e = mode == RotateMode.Fast
                    ? new Vector3(s.x + Turn(endValue.x - s.x), s.y + Turn(endValue.y - s.y), s.z + Turn(endValue.z - s.z))
                    : endValue;
                return p => target.eulerAngles = Lerp(s, e, p);
            });
        }

        static float Turn(float degrees)
        {
            degrees %= 360;
            return degrees > 180 ? degrees - 360 : degrees < -180 ? degrees + 360 : degrees;
        }

        // A straight-line path from the current local position through the points, at constant speed.
        public static Tweener DOLocalPath(this Transform target, Vector3[] path, float duration)
        {
            Tweener tween = null;
            return tween = To(target, duration, () =>
            {
                var points = new Vector3[path.Length + 1];
                points[0] = target.localPosition;
                path.CopyTo(points, 1);
                var at = new float[points.Length];
                for (int i = 1; i < points.Length; i++) at[i] = at[i - 1] + Vector3.Distance(points[i - 1], points[i]);
                if (tween.speedBased) tween.duration = at[at.Length - 1] / duration;
                return p =>
                {
                    float d = p * at[at.Length - 1];
                    int i = 1;
                    while (i < points.Length - 1 && at[i] < d) i++;
                    if (i >= points.Length) return;
                    float length = at[i] - at[i - 1];
                    target.localPosition = length > 0 ? Lerp(points[i - 1], points[i], (d - at[i - 1]) / length) : points[i];
                };
            });
        }

        // Like DOTween's Punch: vibrato * duration swings (at least 2), alternately toward punch and
        // back (scaled by elasticity), shrinking to zero, each longer than the last; each swing eases OutQuad.
        public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1, bool snapping = false)
        {
            elasticity = Math.Clamp(elasticity, 0, 1);
            float length = punch.magnitude, strength = length;
            int n = Math.Max(2, (int)(vibrato * duration));
            float decay = strength / n, sum = 0;
            var to = new Vector3[n];
            var end = new float[n];
            for (int i = 0; i < n; i++) end[i] = sum += i + 1;
            for (int i = 0; i < n; i++) end[i] /= sum;
            for (int i = 0; i < n - 1 && length > 0; i++)
            {
                float scale = i == 0 ? 1 : i % 2 == 1 ? -Math.Min(1, strength * elasticity / length) : Math.Min(1, strength / length);
                to[i] = punch * scale;
                strength -= decay;
            }
            return To(target, duration, () =>
            {
                var s = target.localPosition;
                return p =>
                {
                    int i = 0;
                    while (i < n - 1 && end[i] < p) i++;
                    float from = i == 0 ? 0 : end[i - 1];
                    float f = EaseOutQuad(Math.Clamp((p - from) / (end[i] - from), 0, 1));
                    var offset = Lerp(i == 0 ? Vector3.zero : to[i - 1], to[i], f);
                    target.localPosition = Snap(s + offset, snapping);
                };
            }).SetEase(Ease.Linear);
        }

        static float EaseOutQuad(float t) { return t * (2 - t); }

        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }

        public static Tweener DOColor(this Material target, Color endValue, float duration)
        {
            return To(target, duration, () =>
            {
                var s = target.color;
                return p => target.color = Color.LerpUnclamped(s, endValue, p);
            });
        }

        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            return To(target, duration, () =>
            {
                var s = target.color;
                return p => target.color = Color.LerpUnclamped(s, endValue, p);
            });
        }
    }
}
