using System;
using System.Linq;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;
using Object = UnityEngine.Object;

using static Game.Tests.Shown;

namespace Game.Tests
{
    /// <summary>
    /// Combat on the test level (CombatLevel): control and skills, hits and the damage formula, beaten reactions, buffs,
    /// monsters and their AI.
    /// </summary>
    public class CombatTests
    {
        const string Hud = "UIRoot/BattleUI(Clone)";

        // Room1, its monster spawned at -3 facing right, the hero at x: SceneDataMgr's player (the monster goes for it)
        // or not (the monster has no target and idles).
        static Monster Level(float heroX, bool target)
        {
            var room = CombatLevel.Spawn("huoyanshan", "room1", Vector3.zero);
            if (target) SceneDataMgr.SetGameScene(room.GetComponent<GameScene>(), new Vector3(heroX, 0, 0));
            else CombatLevel.Spawn("player", "player", new Vector3(heroX, 0, 0));
            SceneKit.Seconds(0.1f);
            return Object.FindObjectOfType<Monster>();
        }

        static void Press(string button)
        {
            CrossPlatformInputManager.SetButtonDown(button);
            PlayerLoop.RunFrame();
            CrossPlatformInputManager.SetButtonUp(button);
        }

        // The floating numbers of the hits a role took (BeatenEffect); buff ticks show negative ones.
        static string[] HitTexts(Component role)
        {
            return role.GetComponentsInChildren<TextMesh>().Where(t => t.transform.parent.name == "HitText(Clone)").Select(t => t.text).ToArray();
        }

        static string State(Component role, string fsm) { return PlayMakerFSM.FindFsmOnGameObject(role.gameObject, fsm).Fsm.ActiveStateName; }

        static bool Has(Component role, int buffId) { return role.GetComponent<BattleBuff>().Buffs.Any(b => b.GetBuffData().id == buffId); }


        [Fact]
        public void Level_from_the_map_walks_by_the_joystick_casts_by_cooldown_and_fights_to_the_monster_death_for_combo_kill_and_experience()
        {
            World.Run(() =>
            {
                using var level = CombatLevel.Boot();
                GameManager.Instance.propsManager.LoadSkill(2, 101);
                Levels.Enter(1);
                var module = UIModuleMgr.GetModule<BattleUIModule>();
                var monster = Object.FindObjectOfType<Monster>();
                var hero = Player.current;
                Assert.Equal(GameManager.Instance.config.GetMonsterData(1).props, monster.battleObj.Props);
                Assert.Contains(monster.gameObject, PlayMakerGlobals.Instance.Variables.GetFsmArray("monsters").Values);
                Assert.Equal("spawned", State(Object.FindObjectOfType<GameScene>(), "room"));
                // Pushed right the joystick walks the hero 3 units a second (MOVE_SPEED 100 x Scale 30) until let go.
                Host.Run("drag " + Hud + "/joystick 80 0");
                Host.Run("wait 0.5");
                Host.Run("click " + Hud + "/joystick");
                Assert.InRange(hero.transform.position.x, 3.4f, 3.6f);
                Host.Run("drag " + Hud + "/joystick -80 0");
                Host.Run("click " + Hud + "/joystick");
                Assert.False(hero.avatar.skel.Skeleton.FlipX);
                // The monster's AI may rest (20 %) between its tries, so the hero is waited on until struck, within 30 s.
                for (int i = 0; i < 60 && Fill(Hud + "/playerHpBar") >= 1; i++) Host.Run("wait 0.5");
                Assert.True(Fill(Hud + "/playerHpBar") < 1);

                // Slot 2's skill 101 (cd 5 s), pressed on its HUD slot, is refused until its cooldown is over.
                Host.Run("click " + Hud + "/skills/skill1");
                Assert.Equal("slash", State(hero, "main"));
                Assert.InRange(hero.GetSkillReaminCd(101), 4.9f, 5f);
                Host.Run("wait 0.6");
                Host.Run("click " + Hud + "/skills/skill1");
                Assert.Equal("hold", State(hero, "main"));
                Assert.False(hero.CastSkill(101));

                int exp = GameManager.Instance.propsManager.PlayerExperience, best = 0;
                for (int i = 1; i < 60 && monster != null; i++)
                {
                    Press(i % 8 == 0 ? "Skill2" : "Skill0");
                    Host.Run("wait 0.6");
                    int.TryParse(Text(Hud + "/comboIcon/comboText"), out int combo);
                    best = Math.Max(best, combo);
                }
                Assert.True(monster == null);
                Assert.True(best > 2);
                Assert.Equal(1, module.killCount);
                Assert.Equal(30, module.expCount);
                Assert.Equal(exp + 30, GameManager.Instance.propsManager.PlayerExperience);
                Assert.Equal(GameManager.Instance.propsManager.ExpPercent, Fill(Hud + "/expBar"));
            });
        }

        [Fact]
        public void Overlap_and_trigger_hits_each_deliver_their_damage_and_one_beaten_to_the_victim()
        {
            World.Run(() =>
            {
                using var level = CombatLevel.Boot();
                var monster = Level(-2, false);
                GameManager.Instance.propsManager.LoadSkill(2, 101);
                GameManager.Instance.propsManager.ElementConfig.GetSkillData<DynamicAttackSkill>(101).RefreshSkillAffects();
                var hp = monster.battleObj.CurHp;
                Press("Skill0");
                var texts = HitTexts(monster);
                Assert.Single(texts);
                Assert.Equal(hp - int.Parse(texts[0]), monster.battleObj.CurHp);
                Assert.Equal(monster.battleObj.CurHp / 120f, monster.hpBar.fill.localScale.x, 3);
                // The hero's ATTACK against DEFENSE 4 at level 0 (a spawned monster has none), plus up to 10 % and a rare crit.
                var hero = Player.current.battleObj;
                float attack = hero.GetProp(PropType.ATTACK) * (1 - 16 / 24f * 0.8f), crit = 1 + hero.GetProp(PropType.CRIT_RATE) * 0.001f;
                Assert.InRange(int.Parse(texts[0]), (int)attack, (int)(attack * 1.1f * crit));

                // Skill 101 (x1.2 + 10) stays in the attack box for several physics steps; it may burn too.
                SceneKit.Seconds(1);
                hp = monster.battleObj.CurHp;
                Press("Skill2");
                SceneKit.Seconds(0.5f);
                texts = HitTexts(monster).Where(t => !t.StartsWith("-")).ToArray();
                Assert.Equal(2, texts.Length);
                Assert.InRange(int.Parse(texts[1]), (int)(attack * 1.2f + 10), (int)((attack * 1.1f * 1.2f + 10) * crit));
                Assert.True(monster.battleObj.CurHp <= hp - int.Parse(texts[1]));

                // A fixed damage above 0 goes to the victim as it is: no formula, HP untouched.
                var fsm = PlayMakerFSM.FindFsmOnGameObject(Player.current.gameObject, "main").Fsm;
                fsm.States.First(st => st.Name == "attack").Actions.OfType<OverlapColliderEvent>().Single().skill.attacks[0].damage = 30;
                SceneKit.Seconds(2.5f);
                hp = monster.battleObj.CurHp;
                Press("Skill0");
                Assert.Equal("30", HitTexts(monster).Last());
                Assert.Equal(hp, monster.battleObj.CurHp);
            });
        }

        static BattleObject Fighter(int hp, int attack, int defense = 0, int critProp = 0, int critRate = 0, int suck = 0, int killHp = 0, int add = 0, int derate = 0)
        {
            var role = new GameObject("fighter").AddComponent<Role>();
            role.Init(new[] { hp, attack, defense, 100, 100, critProp, critRate, 0, suck, killHp, add, derate });
            role.battleObj.level = 1;
            return role.battleObj;
        }

        static int Hit(BattleObject attacker, BattleObject victim, float coef = 1, int skillId = 0, int index = 0)
        {
            return BattleObject.GetDamage(index, skillId, coef, attacker, victim);
        }

        [Fact]
        public void Damage_formula_takes_defence_spread_bonuses_crits_life_steal_kill_heal_and_the_dynamic_skill_buff()
        {
            World.Run(() =>
            {
                using var level = CombatLevel.Boot();
                int sent = -1;
                EventBus.SubscribeEvent<Role, RoleDamegeEventArgs>(EventType.OnRoleDamaged, (role, args) => sent = args.damage);
                BattleObject hero = Fighter(200, 100), victim = Fighter(5000, 0);
                int damage = Hit(hero, victim);
                Assert.InRange(damage, 100, 110);
                Assert.Equal(5000 - damage, victim.CurHp);
                Assert.Equal(damage, sent);
                // DEFENSE 30 at level 1 takes 900 / (1350 + 600) x 0.8 off; ADDITION 300 - DERATE 100 is x1.2, by coef, at least x0.1.
                Assert.InRange(Hit(hero, Fighter(5000, 0, 30)), 63, 69);
                // The hero (DEFENSE 13) at its level 1: 169 / (253.5 + 600) x 0.8 off.
                Assert.InRange(Hit(hero, CombatLevel.Spawn("player", "player", Vector3.zero).GetComponent<Player>().battleObj), 84, 92);
                Assert.InRange(Hit(Fighter(200, 100, add: 300), Fighter(5000, 0, derate: 100), 0.5f), 60, 66);
                Assert.InRange(Hit(hero, Fighter(5000, 0, derate: 2000)), 10, 11);
                Assert.InRange(Hit(Fighter(200, 100, critProp: 1000, critRate: 500), victim), 150, 165);

                var sucker = Fighter(200, 100, suck: 100, killHp: 100);
                sucker.CurHp = 100;
                damage = Hit(sucker, victim);
                Assert.InRange(sucker.CurHp - 100, damage / 10, damage / 10 + 1);
                sucker.CurHp = 100;
                var weak = Fighter(50, 0);
                Hit(sucker, weak);
                Assert.Equal(0, weak.CurHp);
                Assert.InRange(sucker.CurHp, 130, 131);

                var config = GameManager.Instance.propsManager.ElementConfig;
                config.GetSkillData<DynamicAttackSkill>(101).RefreshSkillAffects();
                config.GetSkillData<DynamicAttackSkill>(104).RefreshSkillAffects();
                Assert.InRange(Hit(hero, victim, skillId: 101), 130, 142);
                // A buff index past the skill's buffs is no hit at all; skill 104 always burns (buff 201).
                victim = Fighter(5000, 0);
                Assert.Equal(0, Hit(hero, victim, skillId: 101, index: 1));
                Assert.Equal(5000, victim.CurHp);
                Assert.False(Has(victim, 201));
                Hit(hero, victim, skillId: 104);
                Assert.True(Has(victim, 201));

                // A percent HP bonus raises max HP and HP with it; flat HP on top moves HP by the max's change.
                var tough = Fighter(100, 0);
                tough.AddProp(PropType.HP, 0, 0.5f);
                Assert.Equal(150, tough.CurHp);
                tough.CurHp = 100;
                tough.AddProp(PropType.HP, 10, 0);
                Assert.Equal(115, tough.CurHp);
            });
        }

        // A hit of that force from the right to the monster's "beaten" FSM, its status set first.
        static string Beat(Monster monster, int force, BeatenStatus status)
        {
            var fsm = PlayMakerFSM.FindFsmOnGameObject(monster.gameObject, "beaten");
            fsm.Fsm.GetFsmEnum("status").Value = status;
            fsm.Fsm.GetFsmObject("damageArgs").Value = new DamageArgs(1, force, Vector3.zero, Vector3.zero, FaceDirection.RIGHT);
            fsm.SendEvent("beaten");
            return fsm.Fsm.ActiveStateName + " " + fsm.Fsm.GetFsmEnum("status").Value;
        }

        [Fact]
        public void Beaten_reaction_follows_the_force_above_the_weight()
        {
            World.Run(() =>
            {
                using var level = CombatLevel.Boot();
                var monster = Level(2, false);
                var fsm = PlayMakerFSM.FindFsmOnGameObject(monster.gameObject, "beaten").Fsm;
                // Monster 1 weighs 20.
                Assert.Equal("fly BeatenFly", Beat(monster, 71, BeatenStatus.NoBeaten));
                Assert.Equal(FaceDirection.RIGHT, fsm.GetFsmEnum("beatenDirection").Value);
                Assert.Equal("down KnockDown", Beat(monster, 70, BeatenStatus.Beaten));
                Assert.Equal("move BeatenMove", Beat(monster, 50, BeatenStatus.Beaten));
                Assert.Equal(-1f, fsm.GetFsmVector3("moveTarget").Value.x, 3);
                Assert.Equal("ordinary Beaten", Beat(monster, 20, BeatenStatus.BeatenFly));
                Assert.Equal("idle NoBeaten", Beat(monster, 19, BeatenStatus.Beaten));
                // Knocked down only a flying hit lifts it; pushed back it only loses HP.
                Assert.Equal("idle KnockDown", Beat(monster, 70, BeatenStatus.KnockDown));
                Assert.Equal("fly BeatenFly", Beat(monster, 71, BeatenStatus.KnockDown));
                Assert.Equal("idle BeatenMove", Beat(monster, 71, BeatenStatus.BeatenMove));

                // Destroyed alive (its room left), it is no kill: no experience.
                int exp = GameManager.Instance.propsManager.PlayerExperience;
                Object.Destroy(monster.gameObject);
                SceneKit.Frames(1);
                Assert.Equal(exp, GameManager.Instance.propsManager.PlayerExperience);
            });
        }

        [Fact]
        public void Sustained_buffs_stack_and_give_their_stats_back_and_interval_buffs_tick_hp_with_their_effect()
        {
            World.Run(() =>
            {
                using var level = CombatLevel.Boot();
                var monster = Level(2, false);
                var bo = monster.battleObj;
                // Rage: ATTACK +5 and +10 % a stack (Effect pile, up to 3) for 4 s.
                bo.AddBuff(205);
                Assert.Equal((int)(17 * 1.1f), bo.GetProp(PropType.ATTACK));
                bo.AddBuff(205);
                Assert.Equal((int)(22 * 1.2f), bo.GetProp(PropType.ATTACK));
                SceneKit.Seconds(4.1f);
                Assert.False(Has(monster, 205));
                Assert.Equal(12, bo.GetProp(PropType.ATTACK));

                // Burn: -3 HP a stack every 0.5 s (first the next frame) for 2 s, each tick a "beaten", its effect shown.
                int hp = bo.CurHp;
                bo.AddBuff(201);
                SceneKit.Seconds(0.75f);
                Assert.Equal(hp - 6, bo.CurHp);
                Assert.Equal(new[] { "-3", "-3" }, HitTexts(monster));
                Assert.NotNull(monster.hpBar.transform.Find("burn(Clone)"));
                bo.AddBuff(201);
                SceneKit.Seconds(0.5f);
                Assert.Equal(hp - 12, bo.CurHp);
                SceneKit.Seconds(1.5f);
                Assert.False(Has(monster, 201));
                hp = bo.CurHp;
                SceneKit.Seconds(1);
                Assert.Equal(hp, bo.CurHp);
                Assert.Null(monster.hpBar.transform.Find("burn(Clone)"));

                // Heal: +5 a second, shown as a restore number.
                bo.AddBuff(204);
                SceneKit.Seconds(0.1f);
                Assert.Equal(hp + 5, bo.CurHp);
                Assert.Equal("5", monster.transform.Find("RestoreBloodText(Clone)").GetComponentInChildren<TextMesh>().text);

                // Its effects' state left and entered again shows a new buff's effect; a buff gone while its effect loads leaves none.
                PlayMakerFSM.FindFsmOnGameObject(monster.gameObject, "buff").SendEvent("again");
                bo.AddBuff(201);
                SceneKit.Seconds(0.1f);
                Assert.NotNull(monster.hpBar.transform.Find("burn(Clone)"));
                var buffs = monster.GetComponent<BattleBuff>();
                buffs.RemoveBuff(201);
                SceneKit.Frames(1);
                bo.AddBuff(201);
                SceneKit.Frames(1);
                buffs.RemoveBuff(201);
                SceneKit.Seconds(0.5f);
                Assert.Null(monster.hpBar.transform.Find("burn(Clone)"));
            });
        }

        [Fact]
        public void Buff_signs_block_by_immunity_and_YourDaddy_and_pile_types_restart_or_extend()
        {
            World.Run(() =>
            {
                using var level = CombatLevel.Boot();
                var monster = Level(2, false);
                // MonsterInit makes it monster 2, immune to Palsy.
                monster.gameObject.AddComponent<PlayMakerFSM>().SetFsmTemplate((FsmTemplate)AssetLoader.Load(
                    "{type: 'FsmTemplate', Fsm: {States: [{Name: 'a', Actions: [{'$type': 'MonsterInit', id: {Value: 2}}]}]}}"));
                SceneKit.Seconds(0.1f);
                var bo = monster.battleObj;
                Assert.Equal(400, bo.CurHp);
                bo.AddBuff(202);
                Assert.False(bo.HasSign(BuffSignType.Palsy));
                bo.immueSign = BuffSignType.None;

                // Palsy (Replace pile, 1.5 s) added again after 1 s lasts until 2.5 s.
                bo.AddBuff(202);
                SceneKit.Seconds(1);
                bo.AddBuff(202);
                SceneKit.Seconds(1.3f);
                Assert.True(bo.HasSign(BuffSignType.Palsy));
                SceneKit.Seconds(0.3f);
                Assert.False(bo.HasSign(BuffSignType.Palsy));

                // Shield (YourDaddy, immune to Palsy, DEFENSE +20, Time pile, 5 s) purges the harmful burn, keeps harmful
                // buffs out and lets a beneficial one in; added again it lasts 10 s.
                bo.AddBuff(201);
                bo.AddBuff(203);
                Assert.False(Has(monster, 201));
                Assert.Equal(30, bo.GetProp(PropType.DEFENSE));
                bo.AddBuff(202);
                bo.AddBuff(201);
                bo.AddBuff(205);
                Assert.False(Has(monster, 202) || Has(monster, 201));
                Assert.True(Has(monster, 205));
                bo.AddBuff(203);
                Assert.Equal(30, bo.GetProp(PropType.DEFENSE));
                SceneKit.Seconds(9.8f);
                Assert.True(Has(monster, 203));
                SceneKit.Seconds(0.4f);
                Assert.Equal(10, bo.GetProp(PropType.DEFENSE));
            });
        }

        [Fact]
        public void Monster_chooses_a_path_walks_it_on_the_nav_map_to_the_hero_and_strikes()
        {
            World.Run(() =>
            {
                using var level = CombatLevel.Boot();
                var monster = Level(2, true);
                var hero = Player.current;
                int hp = hero.battleObj.CurHp;
                var path = PlayMakerFSM.FindFsmOnGameObject(monster.gameObject, "main").Fsm.GetFsmArray("posList");
                object[] walked = null;
                for (int i = 0; i < 600 && walked == null; i++)
                {
                    PlayerLoop.RunFrame();
                    if (path.Length > 0) walked = path.Values;
                }
                // One or two steps to 1 unit short of the hero; PosMove arrives within 0.1 of it.
                Assert.Equal(new Vector2(1, 0), (Vector2)walked.Last());
                SceneKit.Seconds(4);
                Assert.InRange(monster.transform.position.x, 0.89f, 1.1f);
                Assert.Equal(0f, monster.transform.position.y, 3);
                Assert.True(monster.avatar.skel.Skeleton.FlipX);
                Assert.True(hero.battleObj.CurHp < hp);
                Assert.Equal((hp - hero.battleObj.CurHp).ToString(), HitTexts(hero).First());

                // A hit whose trigger aims at all enemies buffs the victim's camp, not the hitter's.
                hero.battleObj.triggers = new[] { new AffectTrigger { triggerType = AffectTriggerType.ON_ATTACK_ENEMY, target = TargetType.ENEMYS, buffId = 205, prop = 1000 } };
                BattleObject.GetDamage(0, 0, 1, hero.battleObj, monster.battleObj);
                Assert.True(Has(monster, 205));
                Assert.False(Has(hero, 205));
            });
        }

        [Fact]
        public void Avatar_release_and_interrupt_events_spawn_the_release_and_cut_the_skill()
        {
            World.Run(() =>
            {
                using var level = CombatLevel.Boot();
                var monster = Level(2, false);
                // An FSM of the monster runs SetFsmTemplate, which adds FSM "skill" from the template.
                monster.gameObject.AddComponent<PlayMakerFSM>().SetFsmTemplate((FsmTemplate)AssetLoader.Load(@"{type: 'FsmTemplate', Fsm: {States: [{Name: 'a',
                    Actions: [{'$type': 'SetFsmTemplate', tempName: {Value: 'skill'}, template: {type: 'FsmTemplate', Fsm: {Variables: {IntVariables: [{Name: 'next', Value: 1}]},
                    States: [{Name: 'cast', Transitions: [{EventName: 'combo', ToState: 'combo'}], Actions: [
                        {'$type': 'PlayAvatarSkeletonAnimation', animName: {Value: 'attack'}},
                        {'$type': 'AvatarReleaseEvent', offectPos: {Value: [2, 1, 0]}, direction: {EnumName: 'FaceDirection', IntValue: 1}, fsmName: {Value: 'fly'},
                            gameObject: {name: 'fireball', components: [{type: 'PlayMakerFSM', Fsm: {Name: 'fly', Variables: {ObjectVariables: [{Name: 'battleObj'}],
                                Vector3Variables: [{Name: 'initPos'}], EnumVariables: [{Name: 'direction', EnumName: 'FaceDirection'}], FloatVariables: [{Name: 'groundY'}]}}}]}},
                        {'$type': 'AvatarInterruptEvent', skillId: {Name: 'next'}, skillEvent: {Name: 'combo'}}]}, {Name: 'combo'}]}}}]}]}}"));
                SceneKit.Seconds(0.25f);
                var fsm = PlayMakerFSM.FindFsmOnGameObject(monster.gameObject, "skill");
                var fly = GameObject.Find("fireball(Clone)").GetComponent<PlayMakerFSM>().Fsm;
                Assert.Equal(monster.battleObj, fly.GetFsmObject("battleObj").Value);
                // Released facing LEFT: the offset is mirrored.
                Assert.Equal(new Vector3(-5, 1, 0), fly.GetFsmVector3("initPos").Value);
                Assert.Equal("cast", fsm.Fsm.ActiveStateName);
                SceneKit.Seconds(0.1f);
                Assert.Equal("combo", fsm.Fsm.ActiveStateName);
            });
        }
    }
}
