using UnityEngine;
using Spine.Unity;

namespace HutongGames.PlayMaker.Actions
{
    /// <summary>
    /// Base of the actions that drive one component of type T on a target object. The component is
    /// looked up again only when the target changes or the cached one is gone. The typed accessors
    /// view the cached component as the game type the action needs.
    /// </summary>
    public abstract class ComponentAction<T> : FsmStateAction where T : Component
    {
        protected GameObject cachedGameObject;
        protected T cachedComponent;

        protected Avatar avatar { get { return cachedComponent as Avatar; } }
        protected Player player { get { return cachedComponent as Player; } }
        protected Monster monster { get { return cachedComponent as Monster; } }
        protected Role role { get { return cachedComponent as Role; } }
        protected SkeletonAnimation skeletonAnimation { get { return cachedComponent as SkeletonAnimation; } }
        protected Collider2D collider2D { get { return cachedComponent as Collider2D; } }
        protected GameScene gameScene { get { return cachedComponent as GameScene; } }
        protected BattleObject battleObject { get { return cachedComponent as BattleObject; } }

        protected bool UpdateCache(GameObject go)
        {
            if (go == null)
            {
                return false;
            }
            if (cachedComponent == null || cachedGameObject != go)
            {
                cachedComponent = go.GetComponent<T>();
                cachedGameObject = go;
                if (cachedComponent == null)
                {
                    Debug.LogWarning("Missing component: " + typeof(T).FullName + " on: " + go.name);
                }
            }
            return cachedComponent != null;
        }
    }
}
