// Plain stand-in of UniRx's main-thread dispatcher and Scheduler.MainThread (UniRx): frame-stepped routines and timers driven by the PlayerLoop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using UnityEngine;

namespace UniRx
{
    public enum FrameCountType { Update, FixedUpdate, EndOfFrame }

    public static class MainThreadDispatcher
    {
        public static void Initialize() { FrameClock.Hook(); }
    }

    public static class Scheduler
    {
        public static readonly IScheduler MainThread = new FrameScheduler();
    }

    // Routines play the part of UniRx's micro coroutines: stepped once when started, then once per
    // frame (from the frame after the one they started in) until they end.
    static class FrameClock
    {
        sealed class Routine { public IEnumerator body; public int frame; public FrameCountType type; public bool dead; }

        static readonly List<Routine> s_Routines = new List<Routine>();
        internal static double time;

        static FrameClock()
        {
            PlayerLoop.Update += () => Step(FrameCountType.Update);
            PlayerLoop.FixedStep += () => Step(FrameCountType.FixedUpdate);
            PlayerLoop.EndOfFrame += () => Step(FrameCountType.EndOfFrame);
        }

        internal static void Hook() { }

        internal static void Start(IEnumerator body, FrameCountType type = FrameCountType.Update)
        {
            var r = new Routine { body = body, frame = Time.frameCount, type = type };
            if (Move(r)) s_Routines.Add(r);
        }

        static bool Move(Routine r)
        {
            try
            {
                if (r.body.MoveNext()) return true;
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
            r.dead = true;
            return false;
        }

        static void Step(FrameCountType type)
        {
            if (type == FrameCountType.Update) time += Time.deltaTime;
            foreach (var r in s_Routines.ToArray())
            {
                if (r.dead || r.type != type || r.frame == Time.frameCount) continue;
                if (!Move(r)) s_Routines.Remove(r);
            }
        }
    }

    // Scaled game time, counted per item like UniRx's MainThreadScheduler: an action due in t seconds
    // runs in the first frame whose deltaTimes, summed from the next frame on, reach t.
    sealed class FrameScheduler : IScheduler
    {
        static readonly DateTimeOffset s_Epoch = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero);

        public DateTimeOffset Now { get { return s_Epoch.AddSeconds(FrameClock.time); } }

        public IDisposable Schedule<TState>(TState state, Func<IScheduler, TState, IDisposable> action)
        {
            return Schedule(state, TimeSpan.Zero, action);
        }

        public IDisposable Schedule<TState>(TState state, DateTimeOffset dueTime, Func<IScheduler, TState, IDisposable> action)
        {
            return Schedule(state, dueTime - Now, action);
        }

        public IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action)
        {
            var d = new SingleAssignmentDisposable();
            FrameClock.Start(Wait(dueTime.TotalSeconds, d, () => d.Disposable = action(this, state)));
            return d;
        }

        static IEnumerator Wait(double seconds, SingleAssignmentDisposable d, Action run)
        {
            double t = 0;
            do
            {
                yield return null;
                if (d.IsDisposed) yield break;
                t += Time.deltaTime;
            } while (t < seconds - 1e-5);
            run();
        }
    }
}
