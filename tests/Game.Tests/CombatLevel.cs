/*
 * Builds the JSON prefab entries of a small fighting level: a hero and a monster, each a role
 * carrying its main FSM plus a shared beaten FSM, a room whose FSM spawns the monster, a hit-text
 * prefab and a buff-effect FSM template. The private helpers put together PlayMaker FSM JSON from
 * Levels' J, State and Action builders; Role adds the same component list to every role and
 * appends a beaten FSM to each. Boot writes every entry into a content copy with Put and only then
 * starts the game, so the game loads these entries. Spawn loads one asset from a bundle and places
 * it.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using static Game.Tests.Levels;

namespace Game.Tests
{
    /// <summary>
    /// A small fighting level for Levels.Content, its roles on the shipped player skeleton (stand, attack; a role faces
    /// left unless FlipX). The hero walks by the joystick axes and casts slot 0 (skill 1, an overlap hit) and slot 2
    /// (skill 101, a trigger hit) on virtual buttons Skill0/Skill2 (the HUD's slot skill1 holds button Skill2; the HUD
    /// has none for slot 0). Room1's FSM spawns monster 1 from the config with an
    /// FSM from template buffEffects (its buffs' effects under the HP bar); the monster walks to the hero and strikes.
    /// Both have a "beaten" FSM: CheckBeaten from status NoBeaten, at HP 0 death and DestroySelf.
    /// </summary>
    public static class CombatLevel
    {
        /// <summary>
        /// Short form of Levels.Action, used for every action in this file.
        /// </summary>
        static JObject A(string type, string fields = "{}") { return Action(type, fields); }

        static JObject Play(string anim, bool loop = false, string finish = "FINISHED")
        {
            // C# prints booleans as True or False, so the value is lowercased to give a JSON
            // literal. finish defaults to FINISHED, the event that each state's transitions listen
            // for.
            return A("PlayAvatarSkeletonAnimation", "{animName: {Value: '" + anim + "'}, loop: {Value: " + loop.ToString().ToLower() + "}, finishEvent: {Name: '" + finish + "'}}");
        }

        static JObject Fsm(string name, string start, string variables, params JObject[] states)
        {
            // variables is spliced inside the Variables braces, so it must be bare "Kind: [...]"
            // entries; the states are attached afterwards as a JArray, which avoids building their
            // JSON as text.
            return J("{type: 'PlayMakerFSM', Fsm: {Name: '" + name + "', StartState: '" + start + "', Variables: {" + variables + "}}}")
                .Also(f => f["Fsm"]["States"] = new JArray(states));
        }

        /// <summary>
        /// Runs the change on the object and returns that same object, so a JObject can be adjusted
        /// inside one expression.
        /// </summary>
        static JObject Also(this JObject o, Action<JObject> change) { change(o); return o; }

        static JObject Strike(string type, string tags, string skill, string extra = "")
        {
            // The hit is made with the FSM's attackBox object, limited to objects tagged tags, and
            // is passed to each target's FSM named beaten. skill is raw JSON, and extra is pasted
            // in after it, so it must start with a comma.
            return A(type, "{gameObject: {OwnerOption: 'SpecifyGameObject', GameObject: {Name: 'attackBox'}}, collideTags: [{Value: '" + tags + "'}], "
                + "findFsmName: {Value: 'beaten'}, faceDirection: {EnumName: 'FaceDirection', IntValue: 1}, skill: " + skill + extra + "}");
        }

        static JObject Role(string name, string type, params JObject[] fsms)
        {
            // The components are always in this order: SkeletonAnimation, Avatar, BattleObject,
            // the role component, Rigidbody2D. Monster relies on the role component being at index
            // 3.
            var role = J("{name: '" + name + "', components: [{type: 'Spine.Unity.SkeletonAnimation', skeletonDataAsset: '@player/PlayerSkeletonData'}, "
                + "{type: 'Avatar', skel: '#', autoInitialize: true}, {type: 'BattleObject'}, {type: '" + type + "', avatar: '#', battleObj: '#'}, {type: 'Rigidbody2D'}]}");
            // Beaten() is appended last, so every role gets its own beaten FSM after its given
            // FSMs.
            foreach (var fsm in fsms.Append(Beaten())) ((JArray)role["components"]).Add(fsm);
            return role;
        }

        static JObject Beaten()
        {
            // Each reaction event of CheckBeaten leads to an empty state of the same name, where
            // the FSM rests until the next 'beaten'.
            var reactions = new[] { "fly", "down", "move", "ordinary", "strong" };
            var check = A("CheckBeaten", "{curBeatenStatus: {Name: 'status'}, beatenFlyEvent: {Name: 'fly'}, knockDownEvent: {Name: 'down'}, beatenMoveEvent: "
                + "{Name: 'move'}, ordinaryBeatenEvent: {Name: 'ordinary'}, strongBeatenEvent: {Name: 'strong'}, NoBeatenEvent: {Name: 'none'}}");
            // status is the BeatenStatus that CheckBeaten reads. In hit, IntCompare sends dead
            // when hp is 0 or below. The transition list pairs each reaction with itself, then
            // dead with the dead state and none with idle.
            var fsm = Fsm("beaten", "idle", "ObjectVariables: [{Name: 'damageArgs'}], GameObjectVariables: [{Name: 'extrarParameter'}], IntVariables: [{Name: 'hp'}], "
                + "EnumVariables: [{Name: 'beatenDirection', EnumName: 'FaceDirection'}, {Name: 'status', EnumName: 'BeatenStatus', IntValue: 1}], Vector3Variables: [{Name: 'moveTarget'}]",
                new[] { State("idle", new JObject[0]),
                    State("hit", new[] { A("BeatenEffect", "{hitText: {Value: '@player/HitText'}}"), A("UpdateBattleObject", "{saveValue: {Name: 'hp'}}"),
                        A("IntCompare", "{integer1: {Name: 'hp'}, integer2: {Value: 0}, equal: {Name: 'dead'}, lessThan: {Name: 'dead'}}"), check },
                        reactions.SelectMany(r => new[] { r, r }).Concat(new[] { "dead", "dead", "none", "idle" }).ToArray()),
                    State("dead", new[] { Play("stand") }, "FINISHED", "gone"), State("gone", new[] { A("DestroySelf") }) }
                .Concat(reactions.Select(r => State(r, new JObject[0]))).ToArray());
            // J parses objects only, so the array is wrapped under key 'a' and read back out. The
            // global 'beaten' transition lets a hit enter hit from any state, including a reaction
            // state.
            fsm["Fsm"]["GlobalTransitions"] = J("{a: [{EventName: 'beaten', ToState: 'hit'}]}")["a"];
            return fsm;
        }

        public static JObject Hero()
        {
            // Main goes from init to idle. Idle plays the looping stand animation, moves and faces
            // by input, and turns the Skill0 and Skill2 buttons into skillId, sending cast when
            // either goes down.
            return Role("player", "Player", Fsm("main", "init", "GameObjectVariables: [{Name: 'attackBox'}], IntVariables: [{Name: 'skillId'}]",
                State("init", new[] { A("AvatarInit") }, "FINISHED", "idle"),
                State("idle", new[] { Play("stand", true), A("InputMove", "{Scale: {Value: 30}, isNav: {Value: true}}"),
                    A("InputSkeletonAnimationDirection", "{isUpdate: {Value: true}}"),
                    A("GetPlayerSkill", "{slotIndexs: [0, 2], keyNames: [{Value: 'Skill0'}, {Value: 'Skill2'}], isUpdate: {Value: true}, curSkillId: {Name: 'skillId'}, castingSkillId: {Value: 0}}"),
                    A("GetButtonInput", "{keyName: {Value: 'Skill0'}, type: 'Down', isUpdate: {Value: true}, IsTrueEvent: {Name: 'cast'}}"),
                    A("GetButtonInput", "{keyName: {Value: 'Skill2'}, type: 'Down', isUpdate: {Value: true}, IsTrueEvent: {Name: 'cast'}}") }, "cast", "cast"),
                // A refused cast waits a moment, so the button still down this frame does not cast again and again.
                State("cast", new[] { A("UsePlayerSkill", "{id: {Name: 'skillId'}, isAutoEvent: true}") }, "Skill1", "attack", "Skill101", "slash", "FINISHED", "hold"),
                State("hold", new[] { Play("stand") }, "FINISHED", "idle"),
                State("attack", new[] { Play("attack"), Strike("OverlapColliderEvent", "Monsters",
                    "{type: 'AttackSkill', id: 1, attacks: [{damage: -1, force: 15, depthUp: 0.5, depthDown: 0.5, damageCoef: 1}]}") }, "FINISHED", "idle"),
                State("slash", new[] { Play("attack"), Strike("TriggerArraydEvent", "Monsters",
                    "{type: 'DynamicAttackSkill', id: 101, attacks: [{damage: -1, force: 25, depthUp: 0.6, depthDown: 0.6, damageCoef: 1}]}", ", trigger: 'OnTriggerStay2D'") },
                    "FINISHED", "idle")));
        }

        public static JObject Monster()
        {
            // lastAttack starts at -9, well over one 1.5 s attack interval before time 0, so the
            // first CheckingAttack can strike at once.
            var monster = Role("xiaoyao", "Monster", Fsm("main", "wait", "GameObjectVariables: [{Name: 'attackBox'}, {Name: 'target'}], ArrayVariables: [{Name: 'posList'}], "
                + "FloatVariables: [{Name: 'speed'}, {Name: 'lastAttack', Value: -9}]",
                State("wait", new JObject[0], "spawned", "init"),
                State("init", new[] { A("AvatarInit") }, "FINISHED", "think"),
                State("think", new[] { A("UpdateTaget"), A("CheckingDistance", "{target: {Name: 'target'}, distance: {Value: [1.3, 0.3]}, finishEvent: {Name: 'near'}, cancelEvent: {Name: 'far'}}") },
                    "near", "attack", "far", "choose"),
                State("choose", new[] { A("AIReadyMove", "{probabilitys: [{Value: 20}, {Value: 80}, {Value: 0}, {Value: 0}], restEvent: {Name: 'rest'}, findPathEvent: {Name: 'path'}}") },
                    "rest", "rest", "path", "path"),
                State("path", new[] { A("FindPath", "{target: {Name: 'target'}, posList: {Name: 'posList'}, distanceOffset: {Value: [1, 0]}, finishEvent: {Name: 'go'}}") },
                    "go", "walk", "FINISHED", "rest"),
                State("walk", new[] { A("PosMove", "{posList: {Name: 'posList'}, speed: {Name: 'speed'}, isRoleSpeed: true, Scale: {Value: 15}, AutoAvatarDirection: {Value: true}, "
                    + "holdTime: {Value: 3}, finishEvent: {Name: 'arrived'}, isNav: {Value: true}, isPointIsValid: {Value: true}}") }, "arrived", "think"),
                State("rest", new[] { Play("stand") }, "FINISHED", "think"),
                State("attack", new[] { A("TargetSkeletonAnimationDirection", "{target: {Name: 'target'}}"), A("CheckingAttack", "{target: {Name: 'target'}, "
                    + "attackInterval: {Value: 1.5}, lastAttackTime: {Name: 'lastAttack'}, attackEvent: {Name: 'strike'}, cancelEvent: {Name: 'rest'}}") },
                    "strike", "strike", "rest", "rest"),
                State("strike", new[] { Play("attack"), Strike("OverlapColliderEvent", "Player",
                    "{type: 'MonsterAttackSkill', attacks: [{damage: -1, force: 10, depthUp: 0.5, depthDown: 0.5, damageCoef: 1}], buffs: []}") }, "FINISHED", "think")));
            // Index 3 is the Monster component from Role's fixed order; it is given the hpBar
            // child and the MONSTER camp.
            monster["components"][3]["hpBar"] = "#hpBar";
            monster["components"][3]["roleCamp"] = "MONSTER";
            // The bar's fill is a child of hpBar, and '#hpBar/fill' points the HpBar component at
            // it.
            monster["children"] = J("{a: [{name: 'hpBar', components: [{type: 'HpBar', fill: '#hpBar/fill'}], children: [{name: 'fill'}]}]}")["a"];
            return monster;
        }

        public static JObject Room()
        {
            // The player lands at defaultPos (2, 0); the nav child's 16 by 6 collider is the
            // walkable PolyNav2D area.
            return J("{name: 'room1', components: [{type: 'GameScene', defaultPos: [2, 0]}], children: [{name: 'nav', components: [{type: 'PolyNav2D'}, "
                + "{type: 'BoxCollider2D', size: [16, 6]}]}]}").Also(r => ((JArray)r["components"]).Add(Fsm("room", "spawn", "", State("spawn", new[] {
                A("MonsterSpawn", "{parent: {Value: '#'}, gameObjects: [{Value: '@xiaoyao'}], monsters: {Name: 'monsters'}, monsterInfos: [{initPos: [-3, 0, 0], faceDirection: 'RIGHT', "
                + "id: 1, initEvent: {Name: 'spawned'}, templates: ['@buffEffects'], tempNames: [{Value: 'buff'}]}]}") }, "FINISHED", "spawned"), State("spawned", new JObject[0]))));
        }

        /// <summary>
        /// The game booted (title screen) on a copy of the content folder holding this level; dispose it to point the
        /// game back at the build's content.
        /// </summary>
        public static IDisposable Boot()
        {
            // Everything is written under this content copy; the caller disposes the returned
            // value.
            var content = Content();
            Put("player", Hero());
            // The '@player/HitText' prefab that the beaten FSM's BeatenEffect shows.
            Put("player", J("{name: 'HitText', children: [{name: 'text', components: [{type: 'TextMesh'}, {type: 'Animation'}]}]}"));
            Put("huoyanshan", Room());
            Put("huoyanshan", Monster());
            // The template's init finds the role's hpBar and stores it in effects; show refreshes
            // the buff effects under it, and a global 'again' runs show again.
            Put("huoyanshan", J("{name: 'buffEffects', type: 'FsmTemplate', Fsm: {Variables: {GameObjectVariables: [{Name: 'effects'}]}, GlobalTransitions: [{EventName: 'again', ToState: 'show'}]}}").Also(t => t["Fsm"]["States"] = new JArray(
                State("init", new[] { A("GameObjectInit", "{paths: [{Value: 'hpBar'}], saveNames: [{Value: 'effects'}]}") }, "FINISHED", "show"),
                State("show", new[] { A("RefreshEffectBuff", "{parent: {Name: 'effects'}}") }))));
            // The game starts after all the Put calls, so it loads these entries.
            Host.Start();
            return content;
        }

        public static GameObject Spawn(string bundle, string asset, Vector3 position)
        {
            // The returned object is moved to position before the caller uses it.
            var go = AssetBundleMgr.LoadAssetBundle(bundle, asset);
            go.transform.position = position;
            return go;
        }
    }
}
