using UnityEngine;
using UnityEngine.Events;
using HutongGames.PlayMaker;
using TelsaTor;


/// <summary>
/// Runs Initialize on every Avatar under each listed object, including inactive children. Null,
/// destroyed or missing entries in the array are skipped.
/// </summary>
[ActionCategory("MyAction/Avatar")]
public class AvatarInitData : FsmStateAction
{
    [ArrayEditor(VariableType.GameObject)]
    public FsmArray avatars;

    public override void OnEnter()
    {
        for (var i = 0; i < avatars.Length; i++)
        {
            var go = avatars.Get(i) as GameObject;
            if (go != null)
            {
                // Passing true also reaches Avatars on inactive children, so the ones enabled
                // later get initialised too.
                var childAvatars = go.GetComponentsInChildren<Avatar>(true);
                for (var j = 0; j < childAvatars.Length; j++)
                {
                    childAvatars[j].Initialize();
                }
            }
        }
        Finish();
    }
}
