// Plain stand-in of Unity's player loop (UnityEngine): one RunFrame is one frame of 1/60 s; the other stand-ins hook its events.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        static readonly List<Component> s_Live = new List<Component>();
        static readonly List<(Object obj, float time)> s_ToDestroy = new List<(Object, float)>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        internal static readonly List<AsyncOperation> s_Operations = new List<AsyncOperation>();

        public static event Action FixedStep;
        public static event Action Update;
        public static event Action LateUpdate;
        public static event Action EndOfFrame;

        internal static void Register(Component c) { s_Live.Add(c); }
        internal static void Unregister(Component c) { s_Live.Remove(c); }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            s_ToDestroy.Add((obj, delay > 0f ? Time.time + delay : float.NegativeInfinity));
        }

        public static void RunFrame()
        {
            Time.Advance();
            foreach (var op in s_Operations.ToArray()) if (op.m_StartFrame < Time.frameCount) op.Complete();
            RunStarts();
            // FixedUpdate and FixedStep run exactly once per frame while time moves, while Unity
            // runs FixedUpdate once for each whole fixed timestep that has passed, which can be
            // zero or several times in one frame.
            if (Time.timeScale > 0f)
            {
                Send("FixedUpdate");
                Raise(FixedStep);
            }
            Send("Update");
            Raise(Update);
            RunCoroutines(false);
            Send("LateUpdate");
            Raise(LateUpdate);
            RunCoroutines(true);
            Raise(EndOfFrame);
            DestroyPending();
            Input.EndFrame();
        }

        static void Raise(Action e)
        {
            if (e == null) return;
            foreach (Action h in e.GetInvocationList())
            {
                try { h(); } catch (Exception ex) { Debug.LogException(ex); }
            }
        }

        static void RunStarts()
        {
            for (int pass = 0; pass < 100; pass++)
            {
                var pending = s_Live.Where(c => !c.m_Started && !c.m_Destroyed && c.m_EnableSent).ToArray();
                if (pending.Length == 0) return;
                foreach (var c in pending)
                {
                    if (c.m_Started || c.m_Destroyed || !c.m_EnableSent) continue;
                    c.m_Started = true;
                    Messages.Call(c, "Start");
                }
            }
        }

        static void Send(string message)
        {
            foreach (var c in s_Live.ToArray())
                if (c.m_Started && c.m_EnableSent && !c.m_Destroyed) Messages.Call(c, message);
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in s_Coroutines.ToArray())
                if (co.WaitsForEndOfFrame == endOfFrame && co.Ready) co.Advance();
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        static void DestroyPending()
        {
            var due = s_ToDestroy.Where(d => d.time <= Time.time).ToArray();
            s_ToDestroy.RemoveAll(d => d.time <= Time.time);
            foreach (var d in due) if (d.obj) d.obj.DestroyNow();
        }

        // Stand-in member: the root GameObjects of the scene, in order.
        public static GameObject[] Roots() { return GameObject.s_Roots.ToArray(); }

        // Stand-in member: what the player does on quitting: OnApplicationQuit to every live component, then PlayerPrefs.Save().
        public static void ApplicationQuit()
        {
            foreach (var c in s_Live.ToArray()) if (!c.m_Destroyed) Messages.Call(c, "OnApplicationQuit");
            PlayerPrefs.Save();
        }
    }
}
