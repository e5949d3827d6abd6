/*
 * Takes a base value, divides it by one plus the owner's chosen BattleObject property counted in
 * thousandths, and writes the result to saveValue.
 */
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
   
  
  [ActionCategory("MyAction")]
   
  public class UpdatePropBattleObject : ComponentAction<BattleObject>
  {
      
      
      [RequiredField]
      public FsmOwnerDefault gameObject;
      
     public FsmFloat initValue;
     
     public PropType propType;
     public FsmFloat saveValue;

      public override void OnEnter()
      {
      
        
          GameObject go = Fsm.GetOwnerDefaultTarget(this.gameObject);

          
          // If UpdateCache fails, the action finishes, logs an error and writes nothing.
          if (!UpdateCache(go))
          {
              Finish();
              UnityEngine.Debug.LogError("UpdateBattleObject 参数错误");
              return;
          }
          //获取属性
          int add = battleObject.GetProp(propType);
          // For example, initValue 30 with add 500 gives 30 / 1.5 = 20; add 0 leaves the value
          // unchanged.
          float value=  initValue.Value/(1 + add * 0.001f);
          saveValue.Value = value;
          Finish();
      }
      
      public override void OnExit() {
          base.OnExit();
        
      }
  }
