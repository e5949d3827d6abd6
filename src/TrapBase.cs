/*
 * Shared base for traps. It filters targets by a camp bitmask, checks the feet layer depending on
 * isJump, checks a depth band, and offers a Destroy that acts only once. It also has an empty
 * Trigger for subclasses to override, and TrapGroupTrigger calls Trigger or Destroy on every trap
 * in a group.
 */
using DG.Tweening;
using UnityEngine;

    public class TrapBase : MonoBehaviour, ITrap
    {
        [Tooltip( "是否依靠触发器，如果依赖(true)本身不能触发" ), SerializeField]
        public bool dependTrigger;

        /// <summary>
        /// 操作是否不可逆
        /// </summary>
        public bool keepOnTrigger;
        /// <summary>
        /// The upper and lower limits of the depth band that CheckDepth passes to
        /// UnityExtend.CheckDepth.
        /// </summary>
        public float upDepth;
        public float downDepth;

        protected bool isRun;
        private bool isDestroy;

        [SerializeField]
        public bool isJump;

        [BitMask( typeof( CampType ) )]
        [SerializeField]
        public CampType targatType = CampType.PLAYER | CampType.FRIENDLYARMY;

        public virtual void Destroy()
        {
            // A second call does not destroy the object again.
            if( !isDestroy )
                GameObject.Destroy( gameObject );
            isDestroy = true;
        }

        public virtual bool IsRoleTarget( Role role )
        {
            // A role counts only if its camp shares a bit with targatType. With the default PLAYER
            // | FRIENDLYARMY, a PLAYER role passes. A null role never passes.
            if( role == null || ( targatType & role.roleCamp ) == 0 ) return false;
            return true;
        }

        public virtual bool CheckJumpLayer( GameObject go )
        {
            // A ground trap accepts only RoleFeetLayer, and a jump trap accepts only
            // RoleJumpFeetLayer. Any other layer fails.
            if( !isJump && go.layer == LayersMgr.RoleFeetLayer )
            {
                return true;
            }
            else if( isJump && go.layer == LayersMgr.RoleJumpFeetLayer )
            {
                return true;
            }

            return false;
        }

        public virtual bool CheckDepth( Transform target )
        {
            return UnityExtend.CheckDepth( transform, target.transform, upDepth, downDepth );
        }

        public virtual void Trigger()
        {

        }

        /// <summary>
        /// Takes damage from the role's HP and shows the hit through its "beaten" FSM, as buff
        /// damage does.
        /// </summary>
        protected void Hurt( Role role, int damage )
        {
            role.battleObj.CurHp -= damage;
            role.battleObj.SendDamage( -damage );
        }
    }
