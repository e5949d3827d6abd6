/*
 * Base platform gateway whose defaults succeed at once. Pay reports success with an empty error
 * code, Quit reports true, ShowMoreGame runs its callback, and SendEvent does nothing. Create
 * always attaches the Android subclass. SendEvent with a name and arguments reuses a single
 * CommonEvent instance, so an event object is only valid until the next call.
 */
using System;
using UnityEngine;

public class PlatformGateway : GameModule
{
    public virtual bool hasMoreGame { get { return false; } }

    public virtual bool hasQuit { get { return false; } }

    public abstract class Event
    {
        public string name;

        public Event(string name)
        {
            this.name = name;
        }
    }

    public sealed class CommonEvent : Event
    {
        public object[] args;

        public CommonEvent(string name, object[] args) :
            base(name)
        {
            this.args = args;
        }
    }

    public static PlatformGateway Create(GameObject go)
    {
        return go.AddComponent<AndroidPlatformGateway>();
    }

    private CommonEvent commonEvt = new CommonEvent(null, null);

    /// <summary>
    /// Fills the shared event and sends it. A SendEvent call made during handling replaces both
    /// name and args.
    /// </summary>
    public void SendEvent(string evt, params object[] args)
    {
        commonEvt.name = evt;
        commonEvt.args = args;
        SendEvent(commonEvt);
    }

    public virtual void SendEvent(Event evt)
    {
    }

    public virtual void Pay(string channel, int id, Action<bool, string> cb)
    {
        if (cb != null)
            cb(true, string.Empty);
    }

    public virtual void ShowMoreGame(Action cb)
    {
        if (cb != null)
            cb();
    }

    public virtual void Quit(Action<bool> cb)
    {
        if (cb != null)
            cb(true);
    }
}
