/*
 * Sends PalsyEvent or NoEvent depending on whether the owner's BattleObject carries the Palsy buff
 * sign. It checks once on entry, or once per frame when isUpdate is set.
 */
using HutongGames.PlayMaker;
using UnityEngine;


[ActionCategory("MyAction")]
public class UpdateBattleStatus : FsmStateAction 
{
    [RequiredField]
    public FsmOwnerDefault gameObject;
    private BattleObject battleObject;
    public FsmEvent PalsyEvent;
    public FsmEvent NoEvent;
    /// <summary>
    /// When false the action finishes after the first check; when true OnUpdate keeps checking each
    /// frame.
    /// </summary>
    public bool isUpdate;
    public override void Awake()
    {

        GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
        if (go != null)
        {
            battleObject = go.GetComponent<BattleObject>();
        }
        if (go == null || battleObject == null)
        {
            // Finishing here covers a missing owner or a missing BattleObject; OnEnter checks
            // again because battleObject stays null.
            Finish();
        }
    }

    public override void OnEnter()
    {
        if (battleObject == null)
        {
            Finish();
            return;
        }
        Call();
        if (!isUpdate)
        {
            Finish();
        }
    }

   

    public override void OnUpdate()
    {
        Call();
    }

    private void Call()
    {
        bool isPalsy = battleObject.HasSign(BuffSignType.Palsy);
        if (isPalsy)
        {
            Fsm.Event(PalsyEvent);
        }
        else
        {
            Fsm.Event(NoEvent);
        }
    }

    public override void OnExit()
    {
        base.OnExit();
    }
}
