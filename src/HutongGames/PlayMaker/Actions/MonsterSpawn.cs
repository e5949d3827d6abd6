/*
 * Instantiates each prefab in gameObjects and applies the monsterInfos entry with the same index,
 * if there is one. That entry sets the position, adds one FSM per template, sets the facing and,
 * for a non-zero id, loads config props and exp. Each instance is then activated, optionally
 * parented, appended to monsters and sent its initEvent. All of this happens within OnEnter, which
 * then finishes.
 */
using UnityEngine;

namespace HutongGames.PlayMaker.Actions {
    /// <summary>
    /// Per-prefab spawn settings, matched to gameObjects by array index.
    /// </summary>
    [System.Serializable]
    public class MonsterInfo {
        public Vector3 initPos;
        public FaceDirection faceDirection;
        public int id;
        public FsmTemplate[] templates;
        public FsmString[] tempNames;
        public FsmEvent initEvent;
    }

    [ActionCategory("MyAction/Monster")]
    public class MonsterSpawn : FsmStateAction {
        public FsmGameObject parent;
        public FsmGameObject[] gameObjects;
        public MonsterInfo[] monsterInfos;
        [ArrayEditor(VariableType.GameObject)]
        public FsmArray monsters;

        public override void OnEnter() {
            base.OnEnter();
            // With no prefabs the action finishes at once, otherwise once every prefab is spawned.
            if(gameObjects.Length <= 0) {
                Finish();
                return;
            }
            for (int k = 0; k < gameObjects.Length; k++) {
                var go = GameObject.Instantiate(gameObjects[k].Value);
                // Prefabs past the end of monsterInfos keep their prefab position and get none of
                // this setup.
                if (monsterInfos.Length > 0 && k <= monsterInfos.Length - 1) {
                    go.transform.position = monsterInfos[k].initPos;
                    if (monsterInfos[k].templates != null && monsterInfos[k].templates.Length > 0) {
                        for (int i = 0; i < monsterInfos[k].templates.Length; i++) {
                            var fsm = go.AddComponent<PlayMakerFSM>();
                            // A template gets a name only when tempNames has a non-None entry at
                            // the same index. Otherwise the FSM keeps its default name.
                            if (monsterInfos[k].tempNames.Length > 0 && i <= monsterInfos[k].tempNames.Length - 1 && !monsterInfos[k].tempNames[i].IsNone) {
                                fsm.FsmName = monsterInfos[k].tempNames[i].Value;
                            }
                            fsm.SetFsmTemplate(monsterInfos[k].templates[i]);
                        }
                    }

                    var monster = go.GetComponent<Monster>();
                    if(monster != null)
                        monster.avatar.faceDirection = monsterInfos[k].faceDirection;
                    if(monster != null && monsterInfos[k].id != 0) {
                        var data = GameManager.Instance.config.GetMonsterData(monsterInfos[k].id);
                        monster.Init(data.props);
                        monster.exp = data.exp;
                    }
                }
                go.gameObject.SetActive(true);
                if(!parent.IsNone && parent.Value != null) {
                    // worldPositionStays is false, so the initPos written above becomes the local
                    // offset under the parent.
                    go.transform.SetParent(parent.Value.transform, false);
                }
                if(!monsters.IsNone) {
                    monsters.Resize(monsters.Length + 1);
                    monsters.Set(monsters.Length - 1, go);
                }
                if (k >= monsterInfos.Length)
                    continue;
                // Runs after activation and parenting. Every PlayMakerFSM on the instance gets the
                // event, both the prefab's own and the ones added from templates.
                var fsms = go.GetComponents<PlayMakerFSM>();
                for (int i = 0; i < fsms.Length; i++) {
                    if(monsterInfos[k].initEvent != null)
                        fsms[i].SendEvent(monsterInfos[k].initEvent.Name);
                }
            }
            Finish();
        }
    }
}
