using System;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// A small fighting level in the bundle format (' stands for "): bundle `player` holds a hero whose FSM walks with
    /// the joystick axes and casts skill slots 0 (overlap hit) and 2 (trigger hit); bundle `huoyanshan` holds room1,
    /// whose FSM spawns monster 1 from the config (adding an FSM from template buffEffects that shows its buffs' effects),
    /// and the monster with its AI and "beaten" FSMs. Both use one skeleton
    /// with hitBox/attackBox bounding boxes and the "release"/"interrupt" events; a role faces left unless FlipX.
    /// </summary>
    public static class CombatLevel
    {
        public static string J(string json) { return json.Replace('\'', '"'); }

        const string Skeleton = @"'roleSkeleton': {'type': 'SkeletonDataAsset', 'skeletonJSON': {
            'skeleton': {'width': 80, 'height': 160}, 'bones': [{'name': 'root'}],
            'slots': [{'name': 'hitBox', 'bone': 'root', 'attachment': 'hitBox'}, {'name': 'attackBox', 'bone': 'root'}],
            'skins': {'default': {'hitBox': {'hitBox': {'type': 'boundingbox', 'vertices': [-40, 0, 40, 0, 40, 160, -40, 160]}},
                'attackBox': {'attackBox': {'type': 'boundingbox', 'vertices': [-150, 20, -20, 20, -20, 140, -150, 140]}}}},
            'events': {'release': {}, 'interrupt': {}},
            'animations': {
                'stand': {'slots': {'hitBox': {'attachment': [{'time': 0, 'name': 'hitBox'}, {'time': 1, 'name': 'hitBox'}]}}},
                'run': {'slots': {'hitBox': {'attachment': [{'time': 0, 'name': 'hitBox'}, {'time': 0.5, 'name': 'hitBox'}]}}},
                'attack': {'slots': {'attackBox': {'attachment': [{'time': 0.1, 'name': 'attackBox'}, {'time': 0.4, 'name': null}]},
                    'hitBox': {'attachment': [{'time': 0, 'name': 'hitBox'}, {'time': 0.5, 'name': 'hitBox'}]}},
                    'events': [{'time': 0.2, 'name': 'release'}, {'time': 0.3, 'name': 'interrupt'}]},
                'hold': {'slots': {'hitBox': {'attachment': [{'time': 0, 'name': 'hitBox'}, {'time': 0.1, 'name': 'hitBox'}]}}},
                'beaten': {'slots': {'hitBox': {'attachment': [{'time': 0, 'name': 'hitBox'}, {'time': 0.3, 'name': 'hitBox'}]}}},
                'dead': {'slots': {'hitBox': {'attachment': [{'time': 0, 'name': null}, {'time': 0.5, 'name': null}]}}}}}},
            'HitText': {'name': 'HitText', 'children': [{'name': 'text', 'components': [{'type': 'TextMesh'}, {'type': 'Animation'}]}]}";

        // The parts every role has: skeleton, Avatar (initialised in its Awake) and the "beaten" FSM.
        const string Body = @"{'type': 'SkeletonAnimation', 'skeletonDataAsset': '@roleSkeleton'},
            {'type': 'Avatar', 'skel': '#', 'autoInitialize': true}, {'type': 'BattleObject'}";

        static string Play(string anim, bool loop = false, string finish = null)
        {
            return "{'$type': 'PlayAvatarSkeletonAnimation', 'animName': {'Value': '" + anim + "'}, 'loop': {'Value': " + (loop ? "true" : "false") + "}"
                + (finish == null ? "" : ", 'finishEvent': {'Name': '" + finish + "'}") + "}";
        }

        static string Box(string variable) { return "{'OwnerOption': 'SpecifyGameObject', 'GameObject': {'Name': '" + variable + "'}}"; }

        // Reacts by CheckBeaten (status starts NoBeaten); at HP 0 plays "dead" and destroys itself.
        const string BeatenFsm = @"{'type': 'PlayMakerFSM', 'Fsm': {'Name': 'beaten', 'StartState': 'idle',
            'Variables': {'ObjectVariables': [{'Name': 'damageArgs'}], 'GameObjectVariables': [{'Name': 'extrarParameter'}],
                'EnumVariables': [{'Name': 'beatenDirection', 'EnumName': 'FaceDirection'}, {'Name': 'status', 'EnumName': 'BeatenStatus', 'IntValue': 1}],
                'Vector3Variables': [{'Name': 'moveTarget'}], 'IntVariables': [{'Name': 'hp'}]},
            'GlobalTransitions': [{'EventName': 'beaten', 'ToState': 'hit'}],
            'States': [{'Name': 'idle'},
                {'Name': 'hit', 'Actions': [{'$type': 'BeatenEffect', 'hitText': {'Value': '@HitText'}},
                    {'$type': 'UpdateBattleObject', 'saveValue': {'Name': 'hp'}},
                    {'$type': 'IntCompare', 'integer1': {'Name': 'hp'}, 'integer2': {'Value': 0}, 'equal': {'Name': 'dead'}, 'lessThan': {'Name': 'dead'}},
                    {'$type': 'CheckBeaten', 'curBeatenStatus': {'Name': 'status'}, 'beatenFlyEvent': {'Name': 'fly'}, 'knockDownEvent': {'Name': 'down'},
                        'beatenMoveEvent': {'Name': 'move'}, 'ordinaryBeatenEvent': {'Name': 'ordinary'}, 'strongBeatenEvent': {'Name': 'strong'},
                        'NoBeatenEvent': {'Name': 'none'}}],
                    'Transitions': [{'EventName': 'dead', 'ToState': 'dead'}, {'EventName': 'fly', 'ToState': 'fly'}, {'EventName': 'down', 'ToState': 'down'},
                        {'EventName': 'move', 'ToState': 'move'}, {'EventName': 'ordinary', 'ToState': 'ordinary'}, {'EventName': 'strong', 'ToState': 'strong'},
                        {'EventName': 'none', 'ToState': 'idle'}]},
                {'Name': 'fly'}, {'Name': 'down'}, {'Name': 'move'}, {'Name': 'strong'},
                {'Name': 'ordinary', 'Actions': [PLAY_BEATEN], 'Transitions': [{'EventName': 'FINISHED', 'ToState': 'idle'}]},
                {'Name': 'dead', 'Actions': [PLAY_DEAD], 'Transitions': [{'EventName': 'FINISHED', 'ToState': 'gone'}]},
                {'Name': 'gone', 'Actions': [{'$type': 'DestroySelf'}]}]}}";

        static string Beaten { get { return BeatenFsm.Replace("PLAY_BEATEN", Play("beaten", false, "FINISHED")).Replace("PLAY_DEAD", Play("dead", false, "FINISHED")); } }

        static string Attack(string type, string tags, string skill, string extra = "")
        {
            return "{'$type': '" + type + "', 'gameObject': " + Box("attackBox") + ", 'collideTags': [{'Value': '" + tags + "'}], 'findFsmName': {'Value': 'beaten'}, "
                + "'faceDirection': {'EnumName': 'FaceDirection', 'IntValue': 1}, 'skill': " + skill + extra + "}";
        }

        public static string PlayerBundle
        {
            get
            {
                return J(@"{'assets': {" + Skeleton + @",
                'player': {'name': 'player', 'tag': 'Player', 'components': [" + Body + @", {'type': 'Player', 'avatar': '#', 'battleObj': '#'},
                    {'type': 'PlayMakerFSM', 'Fsm': {'Name': 'main', 'StartState': 'init',
                        'Variables': {'GameObjectVariables': [{'Name': 'attackBox'}, {'Name': 'hitBox'}], 'IntVariables': [{'Name': 'skillId'}]},
                        'States': [{'Name': 'init', 'Actions': [{'$type': 'AvatarInit'}], 'Transitions': [{'EventName': 'FINISHED', 'ToState': 'idle'}]},
                            {'Name': 'idle', 'Actions': [" + Play("stand", true) + @", {'$type': 'InputMove', 'Scale': {'Value': 30}, 'isNav': {'Value': true}},
                                {'$type': 'InputSkeletonAnimationDirection', 'isUpdate': {'Value': true}},
                                {'$type': 'GetPlayerSkill', 'slotIndexs': [0, 2], 'keyNames': [{'Value': 'Skill0'}, {'Value': 'Skill2'}], 'isUpdate': {'Value': true},
                                    'curSkillId': {'Name': 'skillId'}, 'castingSkillId': {'Value': 0}},
                                {'$type': 'GetButtonInput', 'keyName': {'Value': 'Skill0'}, 'type': 'Down', 'isUpdate': {'Value': true}, 'IsTrueEvent': {'Name': 'cast'}},
                                {'$type': 'GetButtonInput', 'keyName': {'Value': 'Skill2'}, 'type': 'Down', 'isUpdate': {'Value': true}, 'IsTrueEvent': {'Name': 'cast'}}],
                                'Transitions': [{'EventName': 'cast', 'ToState': 'cast'}]},
                            {'Name': 'cast', 'Actions': [{'$type': 'UsePlayerSkill', 'id': {'Name': 'skillId'}, 'isAutoEvent': true}],
                                'Transitions': [{'EventName': 'Skill1', 'ToState': 'attack'}, {'EventName': 'Skill101', 'ToState': 'slash'}, {'EventName': 'FINISHED', 'ToState': 'hold'}]},
                            {'Name': 'hold', 'Actions': [" + Play("hold", false, "FINISHED") + @"], 'Transitions': [{'EventName': 'FINISHED', 'ToState': 'idle'}]},
                            {'Name': 'attack', 'Actions': [" + Play("attack", false, "FINISHED") + ", "
                                + Attack("OverlapColliderEvent", "Monsters", "{'type': 'AttackSkill', 'id': 1, 'attacks': [{'damage': -1, 'force': 15, 'depthUp': 0.5, 'depthDown': 0.5, 'damageCoef': 1}]}") + @"],
                                'Transitions': [{'EventName': 'FINISHED', 'ToState': 'idle'}]},
                            {'Name': 'slash', 'Actions': [" + Play("attack", false, "FINISHED") + ", "
                                + Attack("TriggerArraydEvent", "Monsters", "{'type': 'DynamicAttackSkill', 'id': 101, 'attacks': [{'damage': -1, 'force': 25, 'depthUp': 0.6, 'depthDown': 0.6, 'damageCoef': 1}]}",
                                    ", 'trigger': 'OnTriggerStay2D'") + @"],
                                'Transitions': [{'EventName': 'FINISHED', 'ToState': 'idle'}]}]}},
                    " + Beaten + "]}}}");
            }
        }

        public static string RoomBundle
        {
            get
            {
                return J(@"{'assets': {" + Skeleton + @",
                'room1': {'name': 'room1', 'components': [{'type': 'GameScene', 'defaultPos': [2, 0], 'leftPos': [-6, 0], 'rightPos': [6, 0]},
                        {'type': 'PlayMakerFSM', 'Fsm': {'Name': 'room', 'States': [{'Name': 'spawn', 'Actions': [{'$type': 'MonsterSpawn', 'parent': {'Value': '#'},
                            'gameObjects': [{'Value': '@xiaoyao'}], 'monsters': {'Name': 'monsters'},
                            'monsterInfos': [{'initPos': [-3, 0, 0], 'faceDirection': 'RIGHT', 'id': 1, 'initEvent': {'Name': 'spawned'},
                                'templates': ['@buffEffects'], 'tempNames': [{'Value': 'buff'}]}]}]}]}}],
                    'children': [{'name': 'nav', 'components': [{'type': 'BoxCollider2D', 'isTrigger': true, 'size': [16, 6]}, {'type': 'PolyNav2D'}]}]},
                'buffEffects': {'type': 'FsmTemplate', 'Fsm': {'Variables': {'GameObjectVariables': [{'Name': 'effects'}]}, 'States': [
                    {'Name': 'init', 'Actions': [{'$type': 'GameObjectInit', 'paths': [{'Value': 'hpBar'}], 'saveNames': [{'Value': 'effects'}]}],
                        'Transitions': [{'EventName': 'FINISHED', 'ToState': 'show'}]},
                    {'Name': 'show', 'Actions': [{'$type': 'RefreshEffectBuff', 'parent': {'Name': 'effects'}}]}]}},
                'xiaoyao': {'name': 'xiaoyao', 'components': [" + Body + @", {'type': 'Monster', 'avatar': '#', 'battleObj': '#', 'hpBar': '#hpBar', 'monsterName': '小妖'},
                    {'type': 'PlayMakerFSM', 'Fsm': {'Name': 'main', 'StartState': 'wait',
                        'Variables': {'GameObjectVariables': [{'Name': 'attackBox'}, {'Name': 'hitBox'}, {'Name': 'target'}],
                            'ArrayVariables': [{'Name': 'posList'}], 'FloatVariables': [{'Name': 'speed'}, {'Name': 'lastAttack', 'Value': -9}]},
                        'States': [{'Name': 'wait', 'Transitions': [{'EventName': 'spawned', 'ToState': 'init'}]},
                            {'Name': 'init', 'Actions': [{'$type': 'AvatarInit'}], 'Transitions': [{'EventName': 'FINISHED', 'ToState': 'think'}]},
                            {'Name': 'think', 'Actions': [{'$type': 'UpdateTaget'},
                                {'$type': 'CheckingDistance', 'target': {'Name': 'target'}, 'distance': {'Value': [1.3, 0.3]}, 'finishEvent': {'Name': 'near'}, 'cancelEvent': {'Name': 'far'}}],
                                'Transitions': [{'EventName': 'near', 'ToState': 'attack'}, {'EventName': 'far', 'ToState': 'choose'}]},
                            {'Name': 'choose', 'Actions': [{'$type': 'AIReadyMove', 'probabilitys': [{'Value': 20}, {'Value': 80}, {'Value': 0}, {'Value': 0}],
                                'restEvent': {'Name': 'rest'}, 'findPathEvent': {'Name': 'path'}}],
                                'Transitions': [{'EventName': 'rest', 'ToState': 'rest'}, {'EventName': 'path', 'ToState': 'path'}]},
                            {'Name': 'path', 'Actions': [{'$type': 'FindPath', 'target': {'Name': 'target'}, 'posList': {'Name': 'posList'},
                                'distanceOffset': {'Value': [1, 0]}, 'finishEvent': {'Name': 'go'}}],
                                'Transitions': [{'EventName': 'go', 'ToState': 'walk'}, {'EventName': 'FINISHED', 'ToState': 'rest'}]},
                            {'Name': 'walk', 'Actions': [" + Play("run", true) + @", {'$type': 'PosMove', 'posList': {'Name': 'posList'}, 'speed': {'Name': 'speed'},
                                'isRoleSpeed': true, 'Scale': {'Value': 15}, 'AutoAvatarDirection': {'Value': true}, 'holdTime': {'Value': 3}, 'finishEvent': {'Name': 'arrived'}}],
                                'Transitions': [{'EventName': 'arrived', 'ToState': 'think'}]},
                            {'Name': 'rest', 'Actions': [" + Play("stand", false, "FINISHED") + @"], 'Transitions': [{'EventName': 'FINISHED', 'ToState': 'think'}]},
                            {'Name': 'attack', 'Actions': [{'$type': 'TargetSkeletonAnimationDirection', 'target': {'Name': 'target'}},
                                {'$type': 'CheckingAttack', 'target': {'Name': 'target'}, 'attackInterval': {'Value': 1.5}, 'lastAttackTime': {'Name': 'lastAttack'},
                                'attackEvent': {'Name': 'strike'}, 'cancelEvent': {'Name': 'rest'}}],
                                'Transitions': [{'EventName': 'strike', 'ToState': 'strike'}, {'EventName': 'rest', 'ToState': 'rest'}]},
                            {'Name': 'strike', 'Actions': [" + Play("attack", false, "FINISHED") + ", "
                                + Attack("OverlapColliderEvent", "Player", "{'type': 'MonsterAttackSkill', 'attacks': [{'damage': -1, 'force': 10, 'depthUp': 0.5, 'depthDown': 0.5, 'damageCoef': 1}], 'buffs': []}") + @"],
                                'Transitions': [{'EventName': 'FINISHED', 'ToState': 'think'}]}]}},
                    " + Beaten + @"],
                    'children': [{'name': 'hpBar', 'components': [{'type': 'HpBar', 'fill': '#hpBar/fill'}], 'children': [{'name': 'fill'}]}]}}}");
            }
        }

        /// <summary>
        /// The game booted (title screen) on a copy of the content folder (Levels.Content) holding this level's bundles;
        /// dispose it to point the game back at the build's content.
        /// </summary>
        public static IDisposable Boot()
        {
            var content = Levels.Content();
            foreach (var bundle in new[] { ("player", PlayerBundle), ("huoyanshan", RoomBundle) })
                foreach (var asset in ((JObject)JObject.Parse(bundle.Item2)["assets"]).Properties())
                {
                    asset.Value["name"] = asset.Name;
                    Levels.Put(bundle.Item1, (JObject)asset.Value);
                }
            Host.Start();
            return content;
        }

        public static GameObject Spawn(string bundle, string asset, Vector3 position)
        {
            var go = AssetBundleMgr.LoadAssetBundle(bundle, asset);
            go.transform.position = position;
            return go;
        }

        public static void Seconds(float s)
        {
            for (int i = Mathf.RoundToInt(s * 60); i > 0; i--) PlayerLoop.RunFrame();
        }
    }
}
