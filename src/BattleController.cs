using UnityEngine;

/// <summary>
/// Base for battle logic; every hook is an empty virtual, so subclasses override only what they
/// need.
/// </summary>
public class BattleController : MonoBehaviour
{
    // Use this for initialization
    public virtual void OnInit(GameScene s)
    {
    }

    public virtual void OnDeinit(GameScene s)
    {
    }
    // Update is called once per frame

    public virtual void OnUpdate(GameScene s)
    {
    }

    public virtual void OnComplete(GameScene s)
    {
    }

    public virtual void OnGround(GameObject go)
    {
    }
}
