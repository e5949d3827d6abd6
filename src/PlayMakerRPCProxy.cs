using UnityEngine;

[UnityEngine.AddComponentMenu("PlayMaker/Misc/RPC Proxy")]
public class PlayMakerRPCProxy : UnityEngine.MonoBehaviour
{
    public PlayMakerFSM[] fsms;

    public PlayMakerRPCProxy()
    {

    }
    
    /// <summary>
    /// Runs when the component is added or reset in the editor. FSMs added later are not included
    /// until Reset runs again.
    /// </summary>
    public void Reset()
    {
        this.fsms = base.GetComponents<PlayMakerFSM>();
    }

    public void ForwardEvent(string eventName)
    {
        foreach (PlayMakerFSM fsm in this.fsms)
        {
           fsm.SendEvent(eventName);
        }
    }
}
