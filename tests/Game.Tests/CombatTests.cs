using System;
using System.Linq;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>
    /// Combat through the test level's FSMs (CombatLevel): control and skills, hits and the damage formula, beaten
    /// reactions, buffs, monsters and their AI.
    /// </summary>
    public class CombatTests
    {
        // Room1 with its spawned monster 1 (at -3, facing right) and the hero at x: as SceneDataMgr's player the monster
        // goes for it, otherwise the monster has no target and idles.
        static Monster Level(float heroX, bool target)
        {
            var room = CombatLevel.Spawn("huoyanshan", "room1", Vector3.zero);
            if (target) SceneDataMgr.SetGameScene(room.GetComponent<GameScene>(), new Vector3(heroX, 0, 0));
            else CombatLevel.Spawn("player", "player", new Vector3(heroX, 0, 0));
            CombatLevel.Seconds(0.1f);
            return Object.FindObjectOfType<Monster>();
        }

        static void Press(string button)
        {
            CrossPlatformInputManager.SetButtonDown(button);
            PlayerLoop.RunFrame();
            CrossPlatformInputManager.SetButtonUp(button);
        }

        static string[] HitTexts(Component role)
        {
            return role.GetComponentsInChildren<TextMesh>().Where(t => t.transform.parent.name == "HitText(Clone)").Select(t => t.text).ToArray();
        }

        static string State(Component role, string fsm) { return PlayMakerFSM.FindFsmOnGameObject(role.gameObject, fsm).Fsm.ActiveStateName; }

        [Fact]
        public void Hero_walks_by_the_joystick_axes_and_casts_a_slot_skill_once_per_cooldown()
        {
            World.Run(() =>
            {
                using var level = CombatLevel.Boot();
                GameManager.Instance.propsManager.LoadSkill(2, 101);
                var hero = CombatLevel.Spawn("player", "player", Vector3.zero).GetComponent<Player>();
                CombatLevel.Seconds(0.1f);
                Host.Run("axis Horizontal 1");
                Host.Run("wait 1");
                Host.Run("axis Horizontal 0");
                // MOVE_SPEED 100 per mille times the state's Scale 30: 3 units a second, facing right.
                Assert.InRange(hero.transform.position.x, 2.9f, 3.1f);
                Assert.True(hero.avatar.skel.Skeleton.FlipX);

                Press("Skill2");
                Assert.Equal("slash", State(hero, "main"));
                Assert.InRange(hero.GetSkillReaminCd(101), 4.9f, 5f);
                CombatLevel.Seconds(1);
                Assert.Equal("idle", State(hero, "main"));
                Press("Skill2");
                Assert.Equal("hold", State(hero, "main"));
                Assert.False(hero.CastSkill(101));
                CombatLevel.Seconds(4);
                Press("Skill2");
                Assert.Equal("slash", State(hero, "main"));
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
                var first = HitTexts(monster);
                Assert.Single(first);
                Assert.Equal(hp - int.Parse(first[0]), monster.battleObj.CurHp);
                // The hero's ATTACK against DEFENSE 4 at level 0 (a spawned monster has none): x(1 - 16 / 24 * 0.8), plus
                // up to 10 % (and its rare crit).
                var hero = Player.current.battleObj;
                float attack = hero.GetProp(PropType.ATTACK) * (1 - 16 / 24f * 0.8f), crit = 1 + hero.GetProp(PropType.CRIT_RATE) * 0.001f;
                Assert.InRange(int.Parse(first[0]), (int)attack, (int)(attack * 1.1f * crit));
                Assert.Equal(monster.battleObj.CurHp / 120f, monster.hpBar.fill.localScale.x, 3);

                CombatLevel.Seconds(1);
                hp = monster.battleObj.CurHp;
                Press("Skill2");
                CombatLevel.Seconds(0.5f);
                var texts = HitTexts(monster);
                Assert.Equal(2, texts.Length);
                // Skill 101's damageRate 1.2 and damageAdd 10 (its trigger stays in the attack box for several steps).
                Assert.InRange(int.Parse(texts[1]), (int)(attack * 1.2f + 10), (int)((attack * 1.1f * 1.2f + 10) * crit));
                Assert.True(monster.battleObj.CurHp <= hp - int.Parse(texts[1]));

                // A fixed damage above 0 is handed to the victim as it is, without the formula and without touching HP.
                var state = PlayMakerFSM.FindFsmOnGameObject(Player.current.gameObject, "main").Fsm.States.First(st => st.Name == "attack");
                state.Actions.OfType<OverlapColliderEvent>().Single().skill.attacks[0].damage = 30;
                CombatLevel.Seconds(2.5f);
                hp = monster.battleObj.CurHp;
                Press("Skill0");
                Assert.Equal("30", HitTexts(monster)[2]);
                Assert.Equal(hp, monster.battleObj.CurHp);
            });
        }

        // Sends a hit of that force from the right to the monster's "beaten" FSM, its status set first.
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
                // Knocked down, only a fly-strong hit lifts it again; while pushed back it only loses HP.
                Assert.Equal("idle KnockDown", Beat(monster, 70, BeatenStatus.KnockDown));
                Assert.Equal("fly BeatenFly", Beat(monster, 71, BeatenStatus.KnockDown));
                Assert.Equal("idle BeatenMove", Beat(monster, 71, BeatenStatus.BeatenMove));
            });
        }

        static bool Has(Component role, int buffId) { return role.GetComponent<BattleBuff>().Buffs.Any(b => b.GetBuffData().id == buffId); }

        [Fact]
        public void Sustained_buffs_stack_and_give_their_stats_back_and_interval_buffs_tick_hp_with_their_effect()
        {
            World.Run(() =>
            {
                using var level = CombatLevel.Boot();
                var monster = Level(2, false);
                var bo = monster.battleObj;
                // Rage: ATTACK +5 and +10 % per stack (Effect pile, at most 3), for 4 s.
                bo.AddBuff(205);
                var cfg = GameManager.Instance.config.GetBattleBuff(205);
                Console.WriteLine("DBG " + cfg.type + " lim " + cfg.buffData.limitPileRate + " pc " + cfg.buffData.propChanges?.Length + " buffs " + monster.GetComponent<BattleBuff>().Buffs.Count + " props " + string.Join(",", bo.Props) + " n " + monster.GetComponents<BattleBuff>().Length);
                Assert.Equal((int)(17 * 1.1f), bo.GetProp(PropType.ATTACK));
                bo.AddBuff(205);
                Assert.Equal((int)(22 * 1.2f), bo.GetProp(PropType.ATTACK));
                CombatLevel.Seconds(4.1f);
                Assert.False(Has(monster, 205));
                Assert.Equal(12, bo.GetProp(PropType.ATTACK));

                // Burn: -3 HP a stack every 0.5 s (the first tick the next frame) for 2 s, each tick a "beaten" to the
                // victim, its effect shown under the monster's HP bar while it lasts.
                int hp = bo.CurHp;
                bo.AddBuff(201);
                CombatLevel.Seconds(0.75f);
                Assert.Equal(hp - 6, bo.CurHp);
                Assert.Equal(new[] { "-3", "-3" }, HitTexts(monster));
                Assert.NotNull(monster.hpBar.transform.Find("burn(Clone)"));
                bo.AddBuff(201);
                CombatLevel.Seconds(0.5f);
                Assert.Equal(hp - 12, bo.CurHp);
                CombatLevel.Seconds(1.5f);
                Assert.False(Has(monster, 201));
                hp = bo.CurHp;
                CombatLevel.Seconds(1);
                Assert.Equal(hp, bo.CurHp);
                Assert.Null(monster.hpBar.transform.Find("burn(Clone)"));

                // Heal: +5 a second, shown as a restore number.
                bo.AddBuff(204);
                CombatLevel.Seconds(0.1f);
                Assert.Equal(hp + 5, bo.CurHp);
                Assert.Equal("5", monster.transform.Find("RestoreBloodText(Clone)").GetComponentInChildren<TextMesh>().text);
            });
        }

        [Fact]
        public void Buff_signs_block_by_immunity_and_YourDaddy_and_pile_types_restart_or_extend()
        {
            World.Run(() =>
            {
                using var level = CombatLevel.Boot();
                var monster = Level(2, false);
                var bo = monster.battleObj;
                bo.immueSign = BuffSignType.Palsy;
                bo.AddBuff(202);
                Assert.False(bo.HasSign(BuffSignType.Palsy));
                bo.immueSign = BuffSignType.None;

                // Palsy (Replace pile, 1.5 s) added again after 1 s lasts until 2.5 s.
                bo.AddBuff(202);
                CombatLevel.Seconds(1);
                bo.AddBuff(202);
                CombatLevel.Seconds(1.3f);
                Assert.True(bo.HasSign(BuffSignType.Palsy));
                CombatLevel.Seconds(0.3f);
                Assert.False(bo.HasSign(BuffSignType.Palsy));

                // Shield (YourDaddy, immune to Palsy, DEFENSE +20, Time pile, 5 s) purges the harmful burn and keeps
                // harmful buffs out, but lets a beneficial one in; added again it lasts 10 s.
                bo.AddBuff(201);
                bo.AddBuff(203);
                Assert.False(Has(monster, 201));
                Assert.Equal(24, bo.GetProp(PropType.DEFENSE));
                bo.AddBuff(202);
                bo.AddBuff(201);
                bo.AddBuff(205);
                Assert.False(Has(monster, 202) || Has(monster, 201));
                Assert.True(Has(monster, 205));
                bo.AddBuff(203);
                Assert.Equal(24, bo.GetProp(PropType.DEFENSE));
                CombatLevel.Seconds(9.8f);
                Assert.True(Has(monster, 203));
                CombatLevel.Seconds(0.4f);
                Assert.Equal(4, bo.GetProp(PropType.DEFENSE));
            });
        }

        static int[] Props(int hp, int attack, int defense = 0, int critProp = 0, int critRate = 0, int suck = 0, int killHp = 0, int addition = 0, int derate = 0)
        {
            return new[] { hp, attack, defense, 100, 100, critProp, critRate, 0, suck, killHp, addition, derate };
        }

        static BattleObject Fighter(int[] props)
        {
            var role = new GameObject("fighter").AddComponent<Role>();
            role.Init(props);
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
                var hero = Fighter(Props(200, 100));
                var victim = Fighter(Props(5000, 0));
                int damage = Hit(hero, victim);
                Assert.InRange(damage, 100, 110);
                Assert.Equal(5000 - damage, victim.CurHp);
                Assert.Equal(damage, sent);
                // Defence 30 at level 1 takes 900 / (1350 + 600) * 0.8 off.
                Assert.InRange(Hit(hero, Fighter(Props(5000, 0, 30))), 63, 69);
                // Addition 300 less derate 100 is x1.2, times coef 0.5; the product never goes under x0.1.
                Assert.InRange(Hit(Fighter(Props(200, 100, addition: 300)), Fighter(Props(5000, 0, derate: 100)), 0.5f), 60, 66);
                Assert.InRange(Hit(hero, Fighter(Props(5000, 0, derate: 2000))), 10, 11);
                Assert.InRange(Hit(Fighter(Props(200, 100, critProp: 1000, critRate: 500)), victim), 150, 165);

                var sucker = Fighter(Props(200, 100, suck: 100, killHp: 100));
                sucker.CurHp = 100;
                damage = Hit(sucker, victim);
                Assert.InRange(sucker.CurHp - 100, damage / 10, damage / 10 + 1);
                sucker.CurHp = 100;
                var weak = Fighter(Props(50, 0));
                Hit(sucker, weak);
                Assert.Equal(0, weak.CurHp);
                Assert.InRange(sucker.CurHp, 130, 131);

                var config = GameManager.Instance.propsManager.ElementConfig;
                config.GetSkillData<DynamicAttackSkill>(101).RefreshSkillAffects();
                config.GetSkillData<DynamicAttackSkill>(104).RefreshSkillAffects();
                Assert.InRange(Hit(hero, victim, skillId: 101), 130, 142);
                // A buff index outside the skill's buffs is no hit at all; skill 104 burns (buff 201) every time.
                victim = Fighter(Props(5000, 0));
                Assert.Equal(0, Hit(hero, victim, skillId: 101, index: 1));
                Assert.Equal(5000, victim.CurHp);
                Assert.False(Has(victim, 201));
                Hit(hero, victim, skillId: 104);
                Assert.True(Has(victim, 201));
            });
        }
    }
}
