/*
 * Sets the owner GameScene's MapArea to the BoxCollider2D on BoxCollider2. If no object is given,
 * MapArea is set to null. The action then finishes.
 */
using UnityEngine;
namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("MyAction/scene")]
    public class SceneLock : ComponentAction<GameScene>
    {
        [RequiredField]
        [CheckForComponent(typeof(GameScene))]
        public FsmOwnerDefault gameObject;
        [CheckForComponent(typeof(BoxCollider2D))]
        [Tooltip("为空则是默认范围")]
        public FsmGameObject BoxCollider2;
        public override void OnEnter()
        {
            var go = Fsm.GetOwnerDefaultTarget(gameObject);
            if (!UpdateCache(go))
            {
                Finish();
                return;
            }
            if (BoxCollider2.Value != null)
            {
                // If the object has no BoxCollider2D, GetComponent gives null and MapArea ends up
                // null, as in the empty case.
                var bc = BoxCollider2.Value.GetComponent<BoxCollider2D>();
                gameScene.MapArea = bc;
            }
            else
            {
                gameScene.MapArea = null;
            }
            Finish();
        }
    }
}
