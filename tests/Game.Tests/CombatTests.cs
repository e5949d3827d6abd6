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
            CombatLevel.Boot();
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
                CombatLevel.Boot();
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
                var monster = Level(-2, false);
                GameManager.Instance.propsManager.LoadSkill(2, 101);
                GameManager.Instance.propsManager.ElementConfig.GetSkillData<DynamicAttackSkill>(101).RefreshSkillAffects();
                var hp = monster.battleObj.CurHp;
                Press("Skill0");
                var first = HitTexts(monster);
                Assert.Single(first);
                Assert.Equal(hp - int.Parse(first[0]), monster.battleObj.CurHp);
                // ATTACK 10 against DEFENSE 4 at level 0: 10 * (1 - 16 / 24 * 0.8), plus up to 10 %.
                Assert.InRange(int.Parse(first[0]), 4, 5);
                Assert.Equal(monster.battleObj.CurHp / 120f, monster.hpBar.fill.localScale.x, 3);

                CombatLevel.Seconds(1);
                hp = monster.battleObj.CurHp;
                Press("Skill2");
                CombatLevel.Seconds(0.5f);
                var texts = HitTexts(monster);
                Assert.Equal(2, texts.Length);
                // Skill 101's damageRate 1.2 and damageAdd 10 (its trigger stays in the attack box for several steps).
                Assert.InRange(int.Parse(texts[1]), 15, 16);
                Assert.True(monster.battleObj.CurHp <= hp - int.Parse(texts[1]));
            });
        }
    }
}
