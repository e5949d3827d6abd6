/*
 * Copies one property of the owner's BattleObject into an FsmInt and then finishes; it picks the
 * property by its PropType name and falls back to current HP.
 */
using System;
using HutongGames.PlayMaker;
using UnityEngine;


[ActionCategory("MyAction")]
public class UpdateBattleObject : FsmStateAction 
{
    /// <summary>
    /// Enum names are cached once, in the order Enum.GetNames returns them (sorted by value).
    /// </summary>
    static string[] propNames = Enum.GetNames(typeof(PropType));

    [RequiredField]
    public FsmOwnerDefault gameObject;
    public string propertyType;
   
    public FsmInt saveValue;
    
    private BattleObject battleObject;

    public override void Awake()
    {

        GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
        if (go != null)
        {
            battleObject = go.GetComponent<BattleObject>();

        }
        // Finishing here covers a missing owner or a missing BattleObject component.
        if (go==null|| battleObject==null)
        {
            Finish();
        }
    }

    public override void OnEnter()
    {
        if (battleObject==null)
        {
            Finish();
            return;
        }
        // The position in the name list is cast back to PropType, so PropType's values must run 0,
        // 1, 2 and so on in that order.
        int propIndex = System.Array.IndexOf(propNames, propertyType);
      
        // An empty or unknown name, for example "", gives -1, so CurHp is stored.
        if(propIndex==-1)
        {
            saveValue.Value = battleObject.CurHp;
        }
        else
        {
            saveValue.Value = battleObject.GetProp( (PropType) propIndex);
        }
        Finish();
    }

   
}
