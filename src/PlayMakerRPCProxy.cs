/*
 * Relays one event name to each FSM in a list; Reset fills that list with the PlayMakerFSM
 * components on this object.
 */
using UnityEngine;

[AddComponentMenu("PlayMaker/Misc/RPC Proxy")]
public class PlayMakerRPCProxy : MonoBehaviour
{
    public PlayMakerFSM[] fsms;

    public void Reset()
    {
        // Unity calls Reset when the component is added or reset in the editor.
        fsms = GetComponents<PlayMakerFSM>();
    }

    public void ForwardEvent(string eventName)
    {
        foreach (PlayMakerFSM fsm in fsms)
        {
           fsm.SendEvent(eventName);
        }
    }
}
