/*
 * Writes the scene's player object into the FSM's "target" GameObject variable, and logs any
 * exception.
 */
using System;
using UnityEngine;
using HutongGames.PlayMaker;
/// <summary>
/// 赋值玩家
/// </summary>
[ActionCategory("MyAction")]
public class UpdateTaget : FsmStateAction
{
    public override void OnEnter()
    {
        try
        {
            // The FSM must define a GameObject variable named "target".
            Fsm.GetFsmGameObject("target").Value= SceneDataMgr.Player;

        }
        catch (Exception)
        {
            UnityEngine.Debug.Log("UpdateTaget Error Not Find Player");
        }
      
    }

   
}
