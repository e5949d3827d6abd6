/*
 * Looks up child objects by path under the target and stores each one found in the FSM GameObject
 * variable named at the same index, then finishes.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using TelsaTor;
using TMPro;

[ActionCategory("MyAction/Avatar")]
public class GameObjectInit : FsmStateAction
{
    [RequiredField]
    public FsmOwnerDefault gameObject;
    public FsmString[] paths;
    public FsmString[] saveNames;

    public override void OnEnter()
    {
        var go = Fsm.GetOwnerDefaultTarget(gameObject);

        // Paths and names are paired by index, so a length mismatch aborts without storing
        // anything.
        if (go == null || paths.Length != saveNames.Length){
            Finish();
            return;
        }

        for (var i = 0; i < paths.Length; i++){
            var t = go.transform.Find(paths[i].Value);
            if (t != null){
                Fsm.GetFsmGameObject(saveNames[i].Value).Value = t.gameObject;
            }
        }
        
        Finish();
    }
}
