using UnityEngine;

/// <summary>
/// A part of the GameManager, living on its GameObject. OnModuleInit runs once for every module,
/// then OnAllModuleInitComplete once for every module.
/// </summary>
public class GameModule : MonoBehaviour
{
    public virtual void OnModuleInit(GameManager mgr)
    {
    }

    public virtual void OnAllModuleInitComplete(GameManager mgr)
    {
    }
}
