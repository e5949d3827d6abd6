/*
 * Copies the current scene's unlocked flag into the FSM's "levelPass" bool. Any exception, such as
 * a missing scene, is caught and logged.
 */
using System;
using UnityEngine;
using HutongGames.PlayMaker;

/// <summary>
/// 把场景相关信息写到PlayerMakerFsm
/// </summary>
[ActionCategory("MyAction")]
public class UpdateLevelInfo : FsmStateAction
{
  
    public override void OnEnter()
    {
        try
        {
            // The FSM must define a Bool variable named "levelPass".
            Fsm.GetFsmBool("levelPass").Value = SceneDataMgr.Current.Unlocked;
            UnityEngine.Debug.Log("isPAss="+SceneDataMgr.Current.Unlocked);
        }
        catch (Exception)
        {
            UnityEngine.Debug.Log("UpdateLevelInfo Error Not Find Scene");
        }
      
    }
}
