using HutongGames.PlayMaker;
using Tooltip = HutongGames.PlayMaker.TooltipAttribute;
using UnityEngine;

/// <summary>
/// Moves the target vertically until it has covered jumpHigh, with an optional horizontal drift
/// clamped to the walkable area, then fires finishEvent.
/// </summary>
public class RoleJump : FsmStateAction
{
   [RequiredField]
   public FsmOwnerDefault gameObject;
   public JumpType jumpType;
   public FsmFloat jumpHigh;
   public FsmFloat jumpSpeed;
   public FsmVector2 jumpMoveValue;
   public FsmFloat jumpMoveSpeed;
   public FsmVector2 moveScale;
   float curHigh;
   GameObject go;
   public FsmBool isNav;
   float jumpLerp;
   public FsmFloat speedUpValue = 0.1f;
   public FsmFloat speedDownValue = 0.1f;
   [Tooltip("播放完成后的事件")]
   public FsmEvent finishEvent;
   public override void OnEnter()
   {
      base.OnEnter();
      go = Fsm.GetOwnerDefaultTarget(gameObject);
      curHigh = 0.0f;
      if (go == null)
      {
         Finish();
         return;
      }
      // Only true when jumpHigh is zero or negative, so such a jump finishes at once without
      // moving.
      if (curHigh >= jumpHigh.Value)
      {
         Finish();
         Fsm.Event(finishEvent);
      }
      jumpLerp = 0;
   }
   public override void OnUpdate()
   {
      base.OnUpdate();
      float speed = 0;
      // Up starts at jumpSpeed and slows toward zero; Down starts at zero and speeds up, like a
      // falling body.
      if (jumpType == JumpType.Up)
      {
         // jumpLerp is the Lerp factor and grows per frame, not per second; with 0.1 the speed
         // reaches its end value after ten frames and Lerp clamps past that.
         speed = Mathf.Lerp(jumpSpeed.Value, 0, jumpLerp);
         jumpLerp += speedUpValue.Value;
      }
      else
      {
         speed = Mathf.Lerp(0, jumpSpeed.Value, jumpLerp);
         jumpLerp += speedDownValue.Value;
      }
      float curMove = Time.deltaTime * speed;
      // Clamps the last step so the total travel equals jumpHigh exactly, e.g. 1.9 covered, 0.3
      // step, height 2 gives a 0.1 step.
      if (curHigh + curMove >= jumpHigh.Value)
      {
         curMove = jumpHigh.Value - curHigh;
         curHigh = jumpHigh.Value;
      }
      else
      {
         curHigh += curMove;
      }
      if (jumpType == JumpType.Down)
      {
         curMove = -curMove;
      }
      go.transform.localPosition += new Vector3(0, curMove, 0);
      if (jumpMoveValue.Value != Vector2.zero)
      {
         Vector2 moveValue = jumpMoveValue.Value;
         // The horizontal drift moves Owner, which may be a different object from the target moved
         // vertically above.
         Vector3 movePos = Owner.transform.position + new Vector3(moveValue.x * jumpMoveSpeed.Value * Time.deltaTime * moveScale.Value.x, moveValue.y * jumpMoveSpeed.Value * Time.deltaTime * moveScale.Value.y, 0);
         var nav = PolyNav2D.current;
         if (nav != null)
         {
            // An off-area point is pulled back to the nearest edge so the character never leaves
            // the walkable polygon.
            if (!nav.PointIsValid(movePos))
            {
               movePos = nav.GetCloserEdgePoint(Owner.transform.position, movePos);
            }
         }
         Owner.transform.position = movePos;
      }
      // Checked after moving so the frame that reaches the top still applies its final step. An
      // upward jump whose speed has run out short of jumpHigh ends there, at its top.
      if (curHigh >= jumpHigh.Value || jumpType == JumpType.Up && speed <= 0)
      {
         Finish();
         Fsm.Event(finishEvent);
      }
   }
}
