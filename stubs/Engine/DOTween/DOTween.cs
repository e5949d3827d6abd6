// Plain stand-in of DG.Tweening's core (DOTween): tweens advanced each frame by the PlayerLoop, with eases, delays, loops and callbacks.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo, InCirc, OutCirc, InOutCirc,
        InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack, InBounce, OutBounce, InOutBounce,
        Flash, InFlash, OutFlash, InOutFlash, INTERNAL_Zero, INTERNAL_Custom
    }

    public enum LoopType { Restart, Yoyo, Incremental }

    /// <summary>
    /// DOTween's RotateMode also has WorldAxisAdd and LocalAxisAdd; this stub defines only Fast and
    /// FastBeyond360.
    /// </summary>
    public enum RotateMode { Fast, FastBeyond360 }

    public static class DOTween
    {
        public static bool useSafeMode = true;

        static readonly List<Tween> s_Tweens = new List<Tween>();

        static DOTween()
        {
            PlayerLoop.Update += Update;
        }

        internal static void Add(Tween t) { s_Tweens.Add(t); }

        static void Update()
        {
            foreach (var t in s_Tweens.ToArray())
            {
                if (!t.active) continue;
                try
                {
                    t.Update(t.isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime);
                }
                catch (Exception e)
                {
                    t.active = false;
                    Debug.LogError(e);
                }
            }
            s_Tweens.RemoveAll(t => !t.active);
        }

        internal static int Kill(object target, bool complete)
        {
            int killed = 0;
            foreach (var t in s_Tweens.ToArray())
            {
                if (!t.active || !ReferenceEquals(t.target, target)) continue;
                t.Kill(complete);
                killed++;
            }
            return killed;
        }
    }

    public abstract class Tween
    {
        public TweenCallback onComplete;
        public TweenCallback onStepComplete;

        internal object target;
        internal float duration, delay;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool isIndependentUpdate, speedBased, active = true;

        // Called when the tween starts (after its delay): reads the start values and returns the
        // setter for a position along the tween (0..1, beyond 1 for incremental loops).
        readonly Func<Action<float>> m_Startup;
        Action<float> m_Apply;
        double m_Elapsed;
        int m_CompletedLoops;

        internal Tween(object target, float duration, Func<Action<float>> startup)
        {
            this.target = target;
            this.duration = duration;
            m_Startup = startup;
            DOTween.Add(this);
        }

        internal void Update(float dt)
        {
            if (DOTween.useSafeMode && target is UnityEngine.Object o && o == null)
            {
                active = false;
                return;
            }
            m_Elapsed += dt;
            if (m_Elapsed >= delay) Goto(m_Elapsed - delay);
        }

        void Goto(double time)
        {
            if (m_Apply == null) m_Apply = m_Startup();
            int last = duration <= 0 ? 1 : loops < 0 ? int.MaxValue : loops;
            int loop = duration <= 0 ? 1 : (int)Math.Min((time + 1e-5) / duration, int.MaxValue);
            bool done = loop >= last;
            if (done) Apply(last - 1, 1);
            else Apply(loop, (time - loop * (double)duration) / duration);
            if (done) active = false;
            for (; m_CompletedLoops < Math.Min(loop, last); m_CompletedLoops++)
            {
                if (onStepComplete != null) onStepComplete();
            }
            if (done && onComplete != null) onComplete();
        }

        void Apply(int loop, double fraction)
        {
            float f = (float)Math.Clamp(fraction, 0, 1);
            float e = EaseManager.Evaluate(ease, loopType == LoopType.Yoyo && loop % 2 == 1 ? 1 - f : f);
            m_Apply(loopType == LoopType.Incremental ? loop + e : e);
        }

        // Jumps to the end and fires the callbacks; tweens with infinite loops cannot complete.
        public void Complete()
        {
            if (!active || loops < 0) return;
            Goto(Math.Max(loops, 1) * (double)duration);
        }

        public void Kill(bool complete = false)
        {
            if (complete) Complete();
            active = false;
        }
    }

    public class Tweener : Tween
    {
        internal Tweener(object target, float duration, Func<Action<float>> startup) : base(target, duration, startup) { }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.isIndependentUpdate = isIndependentUpdate; return t; }
        // The duration given is a speed (units a second); a path tween turns it into its length over that speed when it starts.
        public static T SetSpeedBased<T>(this T t, bool isSpeedBased = true) where T : Tween { t.speedBased = isSpeedBased; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween { t.onStepComplete = action; return t; }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            t.loops = loops < -1 ? -1 : loops == 0 ? 1 : loops;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loopType = loopType;
            return t.SetLoops(loops);
        }
    }

    // Penner's equations on 0..1: each family's In curve, with Out and InOut mirrored from it.
    static class EaseManager
    {
        internal static float Evaluate(Ease ease, float t)
        {
            if (ease == Ease.Linear) return t;
            int i = ease - Ease.InSine;
            // Unset, the Flash eases and the internal ones take DOTween's default ease, OutQuad.
            if (i < 0 || i >= 30) i = Ease.OutQuad - Ease.InSine;
            int family = i / 3;
            switch (i % 3)
            {
                case 0: return In(family, t);
                case 1: return 1 - In(family, 1 - t);
                default: return t < 0.5f ? In(family, 2 * t) / 2 : 1 - In(family, 2 - 2 * t) / 2;
            }
        }

        static float In(int family, float t)
        {
            switch (family)
            {
                case 0: return 1 - (float)Math.Cos(t * Math.PI / 2);
                case 5: return t <= 0 ? 0 : (float)Math.Pow(2, 10 * t - 10);
                case 6: return 1 - (float)Math.Sqrt(1 - t * t);
                case 7: return t <= 0 || t >= 1 ? t : -(float)(Math.Pow(2, 10 * t - 10) * Math.Sin((10 * t - 10.75) * 2 * Math.PI / 3));
                case 8: return t * t * (2.70158f * t - 1.70158f);
                case 9: return 1 - OutBounce(1 - t);
                default: return (float)Math.Pow(t, family + 1);
            }
        }

        static float OutBounce(float t)
        {
            const float k = 7.5625f, d = 2.75f;
            if (t < 1 / d) return k * t * t;
            if (t < 2 / d) return k * (t -= 1.5f / d) * t + 0.75f;
            if (t < 2.5f / d) return k * (t -= 2.25f / d) * t + 0.9375f;
            return k * (t -= 2.625f / d) * t + 0.984375f;
        }
    }
}
