using System;
using HutongGames.PlayMaker;
using UnityEngine;


[ActionCategory("MyAction")]
public class UpdateBattleObject : FsmStateAction 
{
    /// <summary>
    /// The index into this array is cast back to PropType, so enum values must match declaration
    /// order 0, 1, 2 and so on.
    /// </summary>
    static string[] naems = Enum.GetNames(typeof(PropType));

    [RequiredField]
    public FsmOwnerDefault gameObject;
    public string propertyType;
   
    public FsmInt saveValue;
    
    private BattleObject battleObject;

    public override void Awake()
    {

        GameObject obj = Fsm.GetOwnerDefaultTarget(gameObject);
        if (obj != null)
        {
            battleObject = obj.GetComponent<BattleObject>();

        }
        if (obj==null|| battleObject==null)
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
        int prorIndex = System.Array.IndexOf(naems, propertyType);
      
        // An unknown or empty name falls back to current HP.
        if(prorIndex==-1)
        {
            saveValue.Value = battleObject.CurHp;
        }
        else
        {
            saveValue.Value = battleObject.GetProp( (PropType) prorIndex);
        }
        Finish();
    }

   
}
