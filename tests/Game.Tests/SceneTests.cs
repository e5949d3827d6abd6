/*
 * Tests FSM actions and trap components on small objects built from lenient JSON through SceneKit,
 * stepped one frame at a time with PlayerLoop. Timings rely on SceneKit.Seconds running 60 frames
 * per second, so 0.5 s is 30 frames. ABC and Done are string tails that close the caller's open
 * start state and add the target states its events lead to. Walker, Barrel, Stone, Story and Box
 * build the reused objects, and Player and Monster are two touch boxes that differ only in tag.
 * Tests that need the game's config, such as a skill or saved data, call Host.Start first.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Game.Tests.SceneKit;

namespace Game.Tests
{
    /// <summary>
    /// Traps, room items, story scenes, and the movement and flow actions, as a room or an FSM runs them.
    /// </summary>
    public class SceneTests
    {
        /// <summary>
        /// Begins with the rest of the start state: the caller's text leaves that state's object
        /// open, and the "}" after the transitions closes it. Events a, b and c lead to three empty
        /// states A, B and C.
        /// </summary>
        const string ABC = "Transitions: [{EventName: 'a', ToState: 'A'}, {EventName: 'b', ToState: 'B'}, {EventName: 'c', ToState: 'C'}]}, " +
            "{Name: 'A'}, {Name: 'B'}, {Name: 'C'}";

        [Fact]
        public void PriorityEvent_waits_for_a_true_branch_and_takes_the_highest()
        {
            World.Run(() =>
            {
                // Bool variables a, b and c gate branches of priority 1, 5 and 3; isUpdate makes
                // the action check them again each frame.
                var fsm = Fsm("{Name: 'start', Actions: [{'$type': 'PriorityEvent', prioritys: [1, 5, 3], isUpdate: true, " +
                    "isRuns: [{Name: 'a'}, {Name: 'b'}, {Name: 'c'}]}], " + ABC, "BoolVariables: [{Name: 'a'}, {Name: 'b'}, {Name: 'c'}]");
                Frames(3);
                // With all three bools false the action sends nothing, even after three frames.
                Assert.Equal("start", fsm.State());
                fsm.Fsm.GetFsmBool("a").Value = fsm.Fsm.GetFsmBool("c").Value = true;
                Frames(1);
                // a (priority 1) and c (priority 3) are both true, so c wins.
                Assert.Equal("C", fsm.State());
                fsm.Fsm.GetFsmBool("b").Value = true;
                fsm.SendEvent("again");
                // No frame runs after "again", so the check also happens when the state is
                // entered; b, with priority 5, now beats c.
                Assert.Equal("B", fsm.State());
            });
        }

        [Fact]
        public void RandomProbabilityEvent_follows_its_weights_waits_its_delay_and_never_repeats_with_noRepeat()
        {
            World.Run(() =>
            {
                // Weights 20, 0 and 80 with no delay, so B is never picked.
                var fsm = Fsm("{Name: 'start', Actions: [{'$type': 'RandomProbabilityEvent', probabilitys: [20, 0, 80], delay: {Value: 0}}], " + ABC);
                Frames(1);
                // Each "again" re-enters start, which picks at once, so 2000 draws take no frames.
                var counts = Enumerable.Range(0, 2000).Select(_ => { fsm.SendEvent("again"); return fsm.State(); }).ToLookup(s => s);
                Assert.Equal(2000, counts["A"].Count() + counts["C"].Count());
                // About 2000 × 20% = 400 picks of A are expected; the range allows 100 either way.
                Assert.InRange(counts["A"].Count(), 300, 500);

                fsm = Fsm("{Name: 'start', Actions: [{'$type': 'RandomProbabilityEvent', probabilitys: [50, 50], delay: {Value: 0.5}, " +
                    "noRepeat: {Value: true}}], " + ABC);
                // 0.4 s is 24 frames, still short of the 0.5 s delay.
                Seconds(0.4f);
                Assert.Equal("start", fsm.State());
                // 0.4 s + 0.2 s = 0.6 s, past the delay, so a branch has been picked.
                Seconds(0.2f);
                var last = fsm.State();
                Assert.Contains(last, new[] { "A", "B" });
                for (int i = 0; i < 20; i++)
                {
                    fsm.SendEvent("again");
                    Seconds(0.55f);
                    // With two branches and noRepeat the pick must alternate A, B, A, and so on;
                    // each wait of 0.55 s covers the delay.
                    Assert.NotEqual(last, fsm.State());
                    last = fsm.State();
                }
            });
        }

        /// <summary>
        /// Closes the start state with done → end and nav → edge, then adds the empty end and edge
        /// states.
        /// </summary>
        const string Done = "Transitions: [{EventName: 'done', ToState: 'end'}, {EventName: 'nav', ToState: 'edge'}]}, {Name: 'end'}, {Name: 'edge'}";

        [Fact]
        public void A_jump_rises_or_falls_its_height_and_its_drift_stays_on_the_nav_area()
        {
            World.Run(() =>
            {
                // A 2 × 2... rather, a 2-wide, 10-tall nav box centred on the origin, so the
                // walkable x range is -1 to 1.
                Nav(2, 10);
                // up drifts by (1, 0), which reaches exactly the nav area's right edge at x = 1.
                var up = Fsm("{Name: 'start', Actions: [{'$type': 'RoleJump', jumpType: 'Up', jumpHigh: {Value: 0.5}, jumpSpeed: {Value: 6}, " +
                    "jumpMoveValue: {Value: [1, 0]}, jumpMoveSpeed: {Value: 30}, moveScale: {Value: [1, 1]}, finishEvent: {Name: 'done'}}], " + Done);
                // down has no drift, so its x must stay 0.
                var down = Fsm("{Name: 'start', Actions: [{'$type': 'RoleJump', jumpType: 'Down', jumpHigh: {Value: 2}, jumpSpeed: {Value: 6}, " +
                    "finishEvent: {Name: 'done'}}], " + Done);
                var high = Fsm("{Name: 'start', Actions: [{'$type': 'RoleJump', jumpType: 'Up', jumpHigh: {Value: 1}, jumpSpeed: {Value: 6}, finishEvent: {Name: 'done'}}], " + Done);
                // 60 frames is one second, enough for all three jumps to finish.
                Frames(60);
                Assert.Equal("end", up.State());
                Assert.Equal(0.5f, up.transform.position.y, 4);
                // The drift ends between 0.95 and 1, at or just inside the nav edge.
                Assert.InRange(up.transform.position.x, 0.95f, 1f);
                Assert.Equal("end", down.State());
                // A Down jump ends its full height below where it started.
                Assert.Equal(-2f, down.transform.position.y, 4);
                Assert.Equal(0f, down.transform.position.x);
                Assert.Equal("end", high.State());
                Assert.Equal(0.55f, high.transform.position.y, 2);
            });
        }

        [Fact]
        public void A_parabolic_move_from_its_own_target_just_drops_for_its_extra_time()
        {
            World.Run(() =>
            {
                // The target is the object's own start position, so there is no horizontal travel.
                var thrown = Fsm("{Name: 'start', Actions: [{'$type': 'ParabolicMove', targetPos: {Value: [0, 0, 0]}, finishEvent: {Name: 'done'}}], " + Done);
                Seconds(0.5f);
                Assert.Equal("end", thrown.State());
                Assert.Equal(0f, thrown.transform.position.x);
                // After half a second the object sits about 0.5 below its start.
                Assert.InRange(thrown.transform.position.y, -0.55f, -0.45f);
            });
        }

        [Fact]
        public void A_line_move_runs_speed_times_holdTime_and_stops_at_the_nav_edge()
        {
            World.Run(() =>
            {
                // No nav map exists yet, so this move is unbounded; FaceDirection 1 is the
                // direction that ends at negative x.
                var free = Fsm("{Name: 'start', Actions: [{'$type': 'LineMove', direction: {EnumName: 'FaceDirection', IntValue: 1}, " +
                    "speed: {Value: 2}, holdTime: {Value: 1.5}, finishEvent: {Name: 'done'}}], " + Done);
                // 95 frames is about 1.58 s, past the 1.5 s hold.
                Frames(95);
                Assert.Equal("end", free.State());
                // 2 units/s × 1.5 s = 3 units travelled, ending at x = -3.
                Assert.Equal(-3f, free.transform.position.x, 1);
                Assert.Equal(0f, free.transform.position.y);

                // The new nav box spans -1 to 1 in x and y.
                Nav(2, 2);
                // FaceDirection 2 moves toward positive x; with isNav, reaching the edge at x = 1
                // sends "nav" instead of finishing after 3 units.
                var walled = Fsm("{Name: 'start', Actions: [{'$type': 'LineMove', direction: {EnumName: 'FaceDirection', IntValue: 2}, " +
                    "speed: {Value: 2}, holdTime: {Value: 1.5}, isNav: {Value: true}, NavEvent: {Name: 'nav'}}], " + Done);
                Frames(95);
                Assert.Equal("edge", walled.State());
                Assert.InRange(walled.transform.position.x, 0.95f, 1f);
            });
        }

        [Fact]
        public void A_path_move_walks_round_a_nav_trap_and_a_nav_correction_pushes_back_onto_the_area()
        {
            World.Run(() =>
            {
                // A nav box 10 wide and 6 tall: x from -5 to 5, y from -3 to 3.
                Nav(10, 6);
                // A Nav trap that names its own 1 × 4 box, blocking x -0.5 to 0.5 and y -2 to 2 in
                // the middle of the area.
                Make("{name: 'rock', components: [{type: 'BoxCollider2D', size: [1, 4]}, " +
                    "{type: 'TrapActivity', trapActivityType: 'Nav', navCollider2D: '#'}]}");
                var target = new GameObject("target");
                target.transform.position = new Vector3(3, 0);
                // NavPath fills posList and sends "go"; the walk state then follows that list with
                // PosMove under the nav check.
                var walker = Fsm("{Name: 'start', Actions: [{'$type': 'NavPath', targetObject: {Name: 'target'}, posList: {Name: 'posList'}, " +
                    "finishEvent: {Name: 'go'}}], Transitions: [{EventName: 'go', ToState: 'walk'}]}, " +
                    "{Name: 'walk', Actions: [{'$type': 'PosMove', speed: {Value: 3}, posList: {Name: 'posList'}, isNav: {Value: true}, " +
                    "finishEvent: {Name: 'done'}}], " + Done, "GameObjectVariables: [{Name: 'target'}], ArrayVariables: [{Name: 'posList'}]");
                // The start (-3, 0) and target (3, 0) lie on a straight line through the rock.
                walker.transform.position = new Vector3(-3, 0);
                walker.Fsm.GetFsmGameObject("target").Value = target;
                Frames(1);
                var path = walker.Fsm.GetFsmArray("posList").Values.Cast<Vector2>().ToArray();
                // More than two points means the path bends round the rock, and every point lies
                // on the walkable area.
                Assert.True(path.Length > 2 && path.All(p => PolyNav2D.current.PointIsValid(p)));
                for (int i = 0; i < 300 && walker.State() == "walk"; i++)
                {
                    Frames(1);
                    // Checked every frame of the walk, not only at the end.
                    Assert.True(PolyNav2D.current.PointIsValid(walker.transform.position));
                }
                Assert.Equal("end", walker.State());
                Assert.True(Vector2.Distance(walker.transform.position, target.transform.position) <= 0.1f);
                // posList is emptied to null once the walk ends.
                Assert.Null(walker.Fsm.GetFsmArray("posList").Values);

                var lost = Fsm("{Name: 'start', Actions: [{'$type': 'NavCorrection'}]}");
                // Above the top edge at y = 3.
                lost.transform.position = new Vector3(2, 5);
                Frames(2);
                // Two frames are enough to push it straight down to (2, 3), within 0.02.
                Assert.Equal(new Vector2(2, 3), (Vector2)lost.transform.position, new Near(0.02f));
            });
        }

        [Fact]
        public void With_no_nav_map_the_nav_moves_stay_put_and_send_their_nav_event()
        {
            World.Run(() =>
            {
                // Each fragment closes the action type's string, adds the fields that kind needs,
                // and ends with the name of its nav-event field. The template then binds that
                // field to event "nav". No Nav() is made, so no nav map exists.
                var moves = new[] { "LineMove', holdTime: {Value: 5}, NavEvent", "NormalizedMove', holdTime: {Value: 5}, normalizedV3: {Value: [1, 0, 0]}, NavEvent",
                    "PosMove', singlePos: {Value: [3, 0, 0]}, NavEvent", "UpDownMove', targetObject: {Value: '#'}, navEvent" }.Select(m => Fsm("{Name: 'start', Actions: "
                    + "[{'$type': '" + m + ": {Name: 'nav'}, speed: {Value: 2}, isNav: {Value: true}, isPointIsValid: {Value: true}}], " + Done)).ToArray();
                Fsm("{Name: 'start', Actions: [{'$type': 'NavCorrection'}]}");
                // Console output is captured so that a logged exception in these frames fails the
                // test.
                Assert.DoesNotContain("Exception", Shown.Output(() => Frames(2)));
                // Every move sends "nav" and leaves its object at the origin.
                Assert.All(moves, m => Assert.Equal(("edge", Vector3.zero), (m.State(), m.transform.position)));
            });
        }

        [Fact]
        public void A_path_move_walks_a_list_of_3D_points_and_a_fast_nav_move_stops_on_its_point()
        {
            World.Run(() =>
            {
                // Made before any nav box and without isNav: posList holds Vector3 points and is
                // walked in order, ending at (1, 1).
                var listed = Fsm("{Name: 'start', Actions: [{'$type': 'PosMove', speed: {Value: 3}, posList: {Vector3Values: [[1, 0, 0], [1, 1, 0]]}, "
                    + "finishEvent: {Name: 'done'}}], " + Done);
                Nav(10, 6);
                // At 15 units/s one 60 fps frame covers 0.25. 2.38 / 0.25 = 9.52 frames, so the
                // move must stop on the point rather than step past it.
                var fast = Fsm("{Name: 'start', Actions: [{'$type': 'PosMove', speed: {Value: 15}, singlePos: {Value: [2.38, 0, 0]}, isNav: {Value: true}, "
                    + "finishEvent: {Name: 'done'}}], " + Done);
                Seconds(1);
                Assert.Equal(new[] { "end", "end" }, new[] { listed.State(), fast.State() });
                Assert.Equal(new Vector2(1, 1), (Vector2)listed.transform.position, new Near(0.1f));
                Assert.Equal(new Vector2(2.38f, 0), (Vector2)fast.transform.position, new Near(0.1f));
            });
        }

        [Fact]
        public void A_move_to_a_target_arrives_whatever_the_owner_depth()
        {
            World.Run(() =>
            {
                var goal = new GameObject("goal");
                // The goal is at z = 0, one unit above in y.
                goal.transform.position = new Vector3(0, 1);
                var moves = new[] { "UpDownMove'", "TargetMove'", "TargetYMove', holdX: {Value: 0}" }.Select(m => Fsm("{Name: 'start', Actions: [{'$type': '" + m
                    + ", targetObject: {Name: 'goal'}, speed: {Value: 3}, finishEvent: {Name: 'done'}}], " + Done, "GameObjectVariables: [{Name: 'goal'}]")).ToArray();
                foreach (var m in moves)
                {
                    m.Fsm.GetFsmGameObject("goal").Value = goal;
                    // Movers start at depth z = 1, unlike the goal's z = 0, yet the x-y distance
                    // to cover is only 1.
                    m.transform.position = new Vector3(0, 0, 1);
                }
                Seconds(1);
                // At speed 3, one second is enough for all three to reach "end" despite the depth
                // difference.
                Assert.All(moves, m => Assert.Equal("end", m.State()));
            });
        }

        [Fact]
        public void A_box_collider_move_marks_the_box_corners_once_however_often_it_is_entered()
        {
            World.Run(() =>
            {
                // The action takes the child "area", a 2 × 1 box centred on the owner at the
                // origin.
                var fsm = Fsm("{Name: 'start', Actions: [{'$type': 'BoxColliderPos', BoxCollider2D: '#area'}]}", "", "",
                    "{name: 'area', components: [{type: 'BoxCollider2D', size: [2, 1]}]}");
                Frames(1);
                // "again" runs the action a second time.
                fsm.SendEvent("again");
                Frames(1);
                // Exactly one root named "test2" exists, at (1, 0.5): the top-right corner of the
                // 2 × 1 box.
                Assert.Equal(new Vector2(1, 0.5f), (Vector2)PlayerLoop.Roots().Single(g => g.name == "test2").transform.position);
            });
        }

        // The player's touch: a trigger box tagged Player on a Role (and body) of the player's camp.
        const string Player = "{name: 'player', tag: 'Player', components: [{type: 'BoxCollider2D', size: [0.4, 0.4], isTrigger: true}, " +
            "{type: 'Rigidbody2D'}, {type: 'Role', roleCamp: 'PLAYER'}]}";

        // A role of the player's camp as the game sets one up (Role.Init: its avatar's feet boxes), 100 HP, move speed 1000.
        static Role Walker(float x, float y)
        {
            // Avatar, BattleObject and Role on one object, with Role pointing at the other two on
            // the same object.
            var role = Make("{name: 'walker', components: [{type: 'Rigidbody2D'}, {type: 'Avatar'}, {type: 'BattleObject'}, " +
                "{type: 'Role', roleCamp: 'PLAYER', avatar: '#', battleObj: '#'}]}").GetComponent<Role>();
            role.Init(new[] { 100, 0, 0, 0, 1000, 0, 0, 0, 0, 0, 0, 0 });
            role.transform.position = new Vector3(x, y);
            return role;
        }

        // A hittable trap's "beaten" graph: it hands the hit to the trap's BattleObject (PlayMaker's Call Method).
        const string Beaten = "{type: 'PlayMakerFSM', Fsm: {Name: 'beaten', StartState: 'idle', Variables: {ObjectVariables: [{Name: 'damageArgs'}]}, " +
            "GlobalTransitions: [{EventName: 'beaten', ToState: 'hit'}], States: [{Name: 'idle'}, {Name: 'hit', Actions: [{'$type': 'CallMethod', " +
            "behaviour: {Value: '#'}, methodName: {Value: 'OnDamage'}, parameters: [{variableName: 'damageArgs', type: 'Object'}]}], " +
            "Transitions: [{EventName: 'FINISHED', ToState: 'idle'}]}]}}";
        /// <summary>
        /// Same touch box tagged Monsters, for checking that only the Player tag sets traps off.
        /// </summary>
        static readonly string Monster = Player.Replace("tag: 'Player'", "tag: 'Monsters'");

        // A barrel (tagged Trap, on the hit-box layer) that breaks on its maxHitNum-th hit, with its "beaten" graph.
        static GameObject Barrel(int maxHitNum)
        {
            // Hits reach the BattleObject through the Beaten graph; MaxHitNum sets how many hits
            // break it, and the trap uses the sprite and anim children.
            return Make("{name: 'barrel', tag: 'Trap', layer: 'HitBox', components: [{type: 'BoxCollider2D', isTrigger: true}, {type: 'TrapBarrels', trapActivityType: 'Hit', " +
                "MaxHitNum: " + maxHitNum + ", skeletonAnimation: '#anim', sprite: '#sprite'}, " + Beaten + "], children: [{name: 'sprite', components: [{type: 'SpriteRenderer'}]}, " +
                "{name: 'anim', components: [{type: 'Spine.Unity.SkeletonAnimation'}]}]}");
        }

        static GameObject Stone(string fields)
        {
            // The stone's visual is a child named SpriteRenderer.
            return Make("{name: 'stone', components: [{type: 'TrapRollingStone', " + fields + "}], " +
                "children: [{name: 'SpriteRenderer', components: [{type: 'SpriteRenderer'}]}]}");
        }

        [Fact]
        public void A_rolling_stone_rolls_its_distance_after_its_delay_and_is_removed_or_rolls_again()
        {
            World.Run(() =>
            {
                // Leftward at 3 units/s for 1 s, starting after a 0.5 s delay.
                var once = Stone("faceDirection: 'LEFT', moveSpeed: 3, holdTime: 1, delay: 0.5");
                // Vertical with faceDirection RIGHT moves up at 2 units/s; Loop restarts the roll
                // each second.
                var loop = Stone("faceDirection: 'RIGHT', MoveType: 'Vertical', moveSpeed: 2, holdTime: 1, TrapType: 'Loop'");
                Seconds(0.4f);
                // At 0.4 s the delay has not passed, so the stone has not moved.
                Assert.Equal(0f, once.transform.position.x);
                // 0.4 s × 2 = 0.8 up.
                Assert.Equal(0.8f, loop.transform.position.y, 0.1f);
                // z follows y, so the stone's depth tracks its height.
                Assert.Equal(loop.transform.position.y, loop.transform.position.z, 0.05f);
                Seconds(0.8f);
                // At 1.2 s it has rolled 0.7 s × 3 = 2.1 to the left.
                Assert.Equal(-2.1f, once.transform.position.x, 0.1f);
                // The loop finished its 1 s roll at y = 2 and started again from 0; 0.2 s × 2 =
                // 0.4.
                Assert.Equal(0.4f, loop.transform.position.y, 0.1f);
                Seconds(0.4f);
                // At 1.6 s, past 0.5 s delay + 1 s roll, the stone is destroyed.
                Assert.True(once == null);
                // 0.6 s into its second roll: 0.6 × 2 = 1.2.
                Assert.Equal(1.2f, loop.transform.position.y, 0.1f);
            });
        }

        [Fact]
        public void A_rolling_stone_hurts_a_player_it_rolls_over_within_its_depth_and_one_that_depends_on_its_group_waits_for_it()
        {
            World.Run(() =>
            {
                // Rolls right at 4 units/s and hurts only targets within 0.5 above or below its
                // own y.
                var stone = Stone("faceDirection: 'RIGHT', moveSpeed: 4, holdTime: 1, damage: 10, upDepth: 0.5, downDepth: 0.5");
                // Given a 1 × 2 box, so a target at y = 0.8 still overlaps it.
                stone.AddComponent<BoxCollider2D>().size = new Vector2(1, 2);
                var hit = Walker(2, 0);
                // Overlaps the box but sits 0.8 above the stone, outside the 0.5 depth.
                var behind = Walker(2, 0.8f);
                // dependTrigger keeps it still until a group triggers it.
                var waiting = Stone("dependTrigger: true, moveSpeed: 4, holdTime: 1");
                var group = Make("{name: 'group', components: [{type: 'BoxCollider2D', isTrigger: true}, {type: 'TrapGroupTrigger', trapTriggerType: 'Triger'}]}");
                group.GetComponent<TrapGroupTrigger>().traps = new[] { waiting };
                // The waiting stone and its group are 10 below the others, so the first stone's
                // walkers cannot touch the group.
                waiting.transform.position = new Vector3(0, -10);
                group.transform.position = new Vector3(10, -10);
                Seconds(0.9f);
                // The stone reaches x = 2 at 0.5 s; the hit takes 10 of 100 HP.
                Assert.Equal(90, hit.battleObj.CurHp);
                Assert.Equal(100, behind.battleObj.CurHp);
                Assert.Equal(0f, waiting.transform.position.x);
                // A player-camp role entering the group's box sets the waiting stone off.
                behind.transform.position = group.transform.position;
                Seconds(0.5f);
                // About 0.5 s × 4 = 2, allowing the 0.2 tolerance for when the trigger fires.
                Assert.Equal(1.9f, waiting.transform.position.x, 0.2f);
            });
        }

        [Fact]
        public void A_quagmire_slows_a_player_while_it_stands_in_it()
        {
            World.Run(() =>
            {
                // A 2 × 2 trigger at the origin that changes move speed by -0.4.
                Make("{name: 'mud', components: [{type: 'BoxCollider2D', size: [2, 2], isTrigger: true}, {type: 'TrapQuagmire', speed: -0.4}]}");
                // Starts outside the mud, so the change comes from entering it.
                var role = Walker(5, 0);
                Frames(2);
                role.transform.position = Vector3.zero;
                Frames(2);
                // 1000 × (1 − 0.4) = 600.
                Assert.Equal(600, role.battleObj.GetProp(PropType.MOVE_SPEED));
                role.transform.position = new Vector3(5, 0);
                Frames(2);
                // Leaving restores the full 1000.
                Assert.Equal(1000, role.battleObj.GetProp(PropType.MOVE_SPEED));
            });
        }

        [Fact]
        public void A_barrel_shakes_under_hits_and_breaks_on_its_last()
        {
            World.Run(() =>
            {
                var barrel = Barrel(3);
                var body = barrel.GetComponent<BattleObject>();
                // Two hits of -5, one short of MaxHitNum 3.
                body.SendDamage(-5);
                body.SendDamage(-5);
                Seconds(0.5f);
                // Half a second later the sprite is still shown: the barrel shakes, but is not
                // broken.
                Assert.True(barrel.transform.Find("sprite").gameObject.activeSelf);
                body.SendDamage(-5);
                Frames(1);
                // The third hit hides the sprite within one frame.
                Assert.False(barrel.transform.Find("sprite").gameObject.activeSelf);
                Seconds(1.1f);
                // The broken barrel is destroyed within the next 1.1 s.
                Assert.True(barrel == null);
            });
        }

        [Fact]
        public void A_strike_whose_buff_always_lands_counts_on_a_barrel_and_on_the_target_after_it()
        {
            World.Run(() =>
            {
                // Skill 104 burns (buff 201) every target that it hits; each barrel breaks on its first hit.
                Host.Start();
                // Run after Host.Start so skill 104's affects are read from the game's config.
                GameManager.Instance.propsManager.ElementConfig.GetSkillData<DynamicAttackSkill>(104).RefreshSkillAffects();
                var barrels = new[] { Barrel(1), Barrel(1) };
                // A 2 × 2 trigger with its own BattleObject. It finds every Trap-tagged collider
                // it overlaps, here both barrels at the origin, and hits each through its "beaten"
                // graph using skill 104.
                Fsm("{Name: 'start', Actions: [{'$type': 'OverlapColliderEvent', gameObject: {}, collideTags: [{Value: 'Trap'}], findFsmName: {Value: 'beaten'}, " +
                    "skill: {type: 'AttackSkill', id: 104, attacks: [{damage: -1, depthUp: 1, depthDown: 1, damageCoef: 1}]}}]}", "",
                    "{type: 'BoxCollider2D', size: [2, 2], isTrigger: true}, {type: 'BattleObject'}");
                Frames(1);
                foreach (var b in barrels)
                {
                    Assert.False(b.transform.Find("sprite").gameObject.activeSelf);
                    // Each barrel, though broken by the hit, carries buff 201.
                    Assert.Contains(b.GetComponent<BattleBuff>().Buffs, buff => buff.GetBuffData().id == 201);
                }
            });
        }

        [Fact]
        public void A_bomb_barrel_flashes_then_hurts_the_players_inside_its_blast_and_is_gone()
        {
            World.Run(() =>
            {
                // One hit sets it off: after 0.5 s the 4 × 2 "blast" box, spanning x -2 to 2,
                // deals 30, and "boom" is shown at offset (0, 1).
                var bomb = Make("{name: 'bomb', components: [{type: 'BoxCollider2D', isTrigger: true}, {type: 'TrapBombBarrels', trapActivityType: 'Hit', " +
                    "MaxHitNum: 1, damage: 30, time: 0.5, offset: [0, 1, 0], sprite: '#sprite', boxCollider2D: '#blast'}, " + Beaten + "], " +
                    "children: [{name: 'sprite', components: [{type: 'SpriteRenderer'}]}, {name: 'blast', components: [{type: 'BoxCollider2D', size: [4, 2], isTrigger: true}]}, " +
                    "{name: 'boom', active: false, components: [{type: 'Spine.Unity.SkeletonAnimation'}]}]}");
                // 1.5 is inside the blast's half-width of 2; 2.5 is outside it.
                var inside = Walker(1.5f, 0);
                var outside = Walker(2.5f, 0);
                bomb.GetComponent<BattleObject>().SendDamage(-5);
                Seconds(0.3f);
                // At 0.3 s the sprite is tinted, but no damage has been dealt yet.
                Assert.NotEqual(Color.white, bomb.transform.Find("sprite").GetComponent<SpriteRenderer>().color);
                Assert.Equal(100, inside.battleObj.CurHp);
                Seconds(0.3f);
                // At 0.6 s the blast has hit: 100 − 30 = 70.
                Assert.Equal(70, inside.battleObj.CurHp);
                Assert.Equal(100, outside.battleObj.CurHp);
                Assert.Equal(new Vector2(0, 1), (Vector2)bomb.transform.Find("boom").position);
                Seconds(1.1f);
                // Gone within the following 1.1 s.
                Assert.True(bomb == null);
            });
        }

        [Fact]
        public void A_trap_group_destroys_its_traps_past_an_empty_entry_and_a_rolling_one_at_the_end_of_its_roll()
        {
            World.Run(() =>
            {
                // A 40 × 40 nav area.
                Nav(40, 40);
                var traps = Make("{name: 'traps', children: [{name: 'a', components: [{type: 'TrapBase'}]}, " +
                    "{name: 'b', components: [{type: 'TrapQuagmire'}]}]}");
                var stone = Stone("moveSpeed: 2, holdTime: 1, TrapType: 'Loop'");
                var group = Make("{name: 'group', components: [{type: 'BoxCollider2D', isTrigger: true}, {type: 'TrapGroupTrigger', trapTriggerType: 'Destroy'}]}");
                // The first entry is null and is skipped; the entries after it are still handled.
                group.GetComponent<TrapGroupTrigger>().traps = new[] { null, traps, stone };
                group.transform.position = new Vector3(10, 10);
                var player = Make(Player);
                // Half a second with no player in the group, so nothing is destroyed.
                Seconds(0.5f);
                Assert.Equal(2, traps.transform.childCount);
                player.transform.position = group.transform.position;
                Frames(2);
                // Every child of traps is destroyed within two frames of the player's entry.
                Assert.Equal(0, traps.transform.childCount);
                // The looping stone survives the trigger itself.
                Assert.True(stone != null);
                Seconds(0.5f);
                // By now about 1 s has passed, the end of the stone's 1 s roll, and it is gone.
                Assert.True(stone == null);
            });
        }

        [Fact]
        public void TrapActivity_goes_on_the_player_touch_within_its_depth_and_is_hittable()
        {
            World.Run(() =>
            {
                // A 1 × 4 trigger box, so a player at y = 1.5 overlaps it, but only touches within
                // 0.5 of the trap's y count.
                const string trap = "{name: 'pickup', components: [{type: 'BoxCollider2D', size: [1, 4], isTrigger: true}, " +
                    "{type: 'TrapActivity', trapActivityType: 'Hit, TriggerDamage', upDepth: 0.5, downDepth: 0.5";
                var gone = Make(trap + "}]}");
                // keepOnTrigger deactivates the trap instead of destroying it.
                var hidden = Make(trap + ", keepOnTrigger: true}]}");
                var far = Make(trap + "}]}");
                hidden.transform.position = new Vector3(5, 0);
                far.transform.position = new Vector3(10, 0);
                var player = Make(Player);
                player.transform.position = new Vector3(0, 1.5f);
                // y = 1.5 overlaps the box but lies beyond the 0.5 depth, so the trap stays.
                Frames(2);
                Assert.True(gone != null);
                // Leaving for a frame lets the next contact count as a new entry.
                player.transform.position = new Vector3(0, 5);
                Frames(1);
                player.transform.position = new Vector3(0, 0.3f);
                Frames(2);
                // At y = 0.3, within depth, the trap goes.
                Assert.True(gone == null);
                player.transform.position = new Vector3(5, -0.3f);
                Frames(2);
                Assert.False(hidden.activeSelf);
                // The Hit type gives the trap a BattleObject, so it can be hit.
                Assert.NotNull(far.GetComponent<BattleObject>());
                var other = Make(Monster);
                other.transform.position = new Vector3(10, 0);
                Frames(2);
                // A Monsters-tagged touch does not set the trap off.
                Assert.True(far.activeSelf);
            });
        }

        [Fact]
        public void A_scene_trigger_activates_deactivates_and_destroys_its_targets_once()
        {
            World.Run(() =>
            {
                // The gate acts on siblings a to d; Create is given no target.
                var room = Make("{name: 'room', children: [{name: 'gate', components: [{type: 'BoxCollider2D', isTrigger: true}, " +
                    "{type: 'SceneTrigger', triggers: [{action: 'Activate', target: '#a'}, {action: 'Deactivate', target: '#b'}, " +
                    "{action: 'Destroy', target: '#c'}, {action: 'Animate', target: '#d'}, {action: 'Create'}]}]}, {name: 'a', active: false}, {name: 'b'}, {name: 'c'}, " +
                    "{name: 'd', components: [{type: 'Animation', playAutomatically: false, clip: {type: 'AnimationClip', name: 'open', length: 9}}]}]}");
                var player = Make(Player);
                player.transform.position = new Vector3(5, 0);
                var monster = Make(Monster);
                // Only a monster touches the gate, so a stays inactive.
                Frames(2);
                Assert.False(room.transform.Find("a").gameObject.activeSelf);
                player.transform.position = Vector3.zero;
                Frames(2);
                Assert.True(room.transform.Find("a").gameObject.activeSelf);
                Assert.False(room.transform.Find("b").gameObject.activeSelf);
                Assert.Null(room.transform.Find("c"));
                Assert.True(room.transform.Find("d").GetComponent<Animation>().isPlaying);
                // After firing once, the gate's collider is removed.
                Assert.Null(room.transform.Find("gate").GetComponent<Collider2D>());
                room.transform.Find("b").gameObject.SetActive(true);
                player.transform.position = new Vector3(5, 0);
                Frames(2);
                player.transform.position = Vector3.zero;
                Frames(2);
                // With no collider left, re-entering cannot deactivate b again.
                Assert.True(room.transform.Find("b").gameObject.activeSelf);
            });
        }

        [Fact]
        public void SpriteChanger_tints_while_the_player_stands_in_it_and_restores_after()
        {
            World.Run(() =>
            {
                // The changer tints its own renderer, whose colour at start is (1, 0.8, 0.6).
                var shade = Make("{name: 'shade', components: [{type: 'BoxCollider2D', isTrigger: true}, {type: 'SpriteRenderer', color: [1, 0.8, 0.6]}, " +
                    "{type: 'SpriteChanger', ren: '#', color: [0.5, 0.5, 0.5, 0.7]}]}").GetComponent<SpriteRenderer>();
                var monster = Make(Monster);
                Frames(2);
                // A monster alone leaves the colour as it was.
                Assert.Equal(new Color(1, 0.8f, 0.6f), shade.color);
                var player = Make(Player);
                Frames(2);
                Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 0.7f), shade.color);
                monster.transform.position = new Vector3(5, 0);
                Frames(2);
                // The monster leaving changes nothing while the player stays.
                Assert.Equal(new Color(0.5f, 0.5f, 0.5f, 0.7f), shade.color);
                player.transform.position = new Vector3(5, 0);
                Frames(2);
                // Once the player leaves, the original colour returns.
                Assert.Equal(new Color(1, 0.8f, 0.6f), shade.color);
            });
        }

        // A story of three steps: a line, a picture, a line; each step's state goes back to the story player when it finishes.
        static PlayMakerFSM Story(string name)
        {
            // Each step's entries in types, strVals, intVals and floatVals go into the str, int
            // and float variables, and the step's event leads to the line or picture state. Those
            // states return to start when they finish, and FINISHED after the last step goes to
            // end. The skip button is finishedBtn.
            return Fsm("{Name: 'start', Actions: [{'$type': 'StoryPlayer', finishedBtn: '#skip', name: '" + name + "', " +
                "types: ['CONTENT', 'IMAGECHANGE', 'CONTENT'], strVals: ['第一行', '', '第二行'], intVals: [0, 1, 0], floatVals: [0.5, 0.5, 0.5], " +
                "index: {Name: 'index'}, intVal: {Name: 'int'}, strVal: {Name: 'str'}, floatVal: {Name: 'float'}, " +
                "cmdEvents: [{Name: 'CONTENT'}, {Name: 'ANI'}, {Name: 'IMAGE'}]}], Transitions: [{EventName: 'CONTENT', ToState: 'line'}, " +
                "{EventName: 'IMAGE', ToState: 'picture'}, {EventName: 'FINISHED', ToState: 'end'}]}, " +
                "{Name: 'line', Actions: [{'$type': 'PlayContent', go: '#lines', content: {Name: 'str'}, duration: {Name: 'float'}}], " +
                "Transitions: [{EventName: 'FINISHED', ToState: 'start'}]}, " +
                "{Name: 'picture', Actions: [{'$type': 'ImageChanger', go: '#picture', index: {Name: 'int'}, duration: {Name: 'float'}}], " +
                "Transitions: [{EventName: 'FINISHED', ToState: 'start'}]}, {Name: 'end'}",
                "IntVariables: [{Name: 'index'}, {Name: 'int'}], StringVariables: [{Name: 'str'}], FloatVariables: [{Name: 'float'}]", "",
                "{name: 'skip', components: [{type: 'Image'}, {type: 'Button'}]}, {name: 'temp', active: false, components: [{type: 'Text'}]}, " +
                "{name: 'lines', components: [{type: 'Button'}, {type: 'ContentPlayer', temp: '#temp', textSpeed: 10, " +
                "infos: [{pos: [0, 40, 0], color: [1, 1, 1], scale: 1}, {pos: [0, 80, 0], color: [1, 1, 1, 0.5], scale: 0.8}]}]}, " +
                "{name: 'picture', components: [{type: 'Image'}, {type: 'AlterableImage', sprites: [{type: 'Sprite', name: 'p0'}, {type: 'Sprite', name: 'p1'}]}]}");
        }

        static string[] Lines(PlayMakerFSM story)
        {
            // GetComponentsInChildren skips inactive objects by default, so the inactive "temp"
            // template is not counted.
            return story.GetComponentsInChildren<UnityEngine.UI.Text>().Select(t => t.text).ToArray();
        }

        [Fact]
        public void A_story_types_its_lines_in_order_switches_its_picture_finishes_and_is_skipped_when_seen()
        {
            World.Run(() =>
            {
                Host.Start();
                var story = Story("intro");
                Seconds(0.2f);
                Assert.Equal("line", story.State());
                // At 0.2 s the first line is still being typed.
                Assert.NotEqual("第一行", Lines(story)[0]);
                Seconds(0.3f);
                // By 0.5 s it is complete, and it is the only shown line.
                Assert.Equal(new[] { "第一行" }, Lines(story));
                Seconds(0.5f);
                Assert.Equal("picture", story.State());
                // The picture step's int value 1 selects sprite p1.
                Assert.Equal("p1", story.transform.Find("picture").GetComponent<UnityEngine.UI.Image>().sprite.name);
                Seconds(0.65f);
                Assert.Equal(new[] { "第一行", "第二行" }, Lines(story));
                var lines = story.transform.Find("lines");
                // The first line moves to infos[1]'s height 80, and the new line takes infos[0]'s
                // height 40.
                Assert.Equal(new[] { 80f, 40f }, new[] { lines.GetChild(0).localPosition.y, lines.GetChild(1).localPosition.y });
                Seconds(0.65f);
                Assert.Equal("end", story.State());
                // Finishing stores the key "Story-intro" as true.
                Assert.True(DataManager.GetKey("Story-intro", false));

                var again = Story("intro");
                Frames(1);
                // With that key set, the same story name goes straight to end in one frame and
                // shows nothing.
                Assert.Equal("end", again.State());
                Assert.Empty(Lines(again));

                var skipped = Story("other");
                Frames(1);
                // A story not seen before is skipped with its skip button.
                UnityEngine.EventSystems.EventSystem.SimulateClick(skipped.transform.Find("skip").gameObject);
                Seconds(1);
                Assert.Equal("end", skipped.State());
                // The skip reaches end without the picture step ever setting a sprite.
                Assert.Null(skipped.transform.Find("picture").GetComponent<UnityEngine.UI.Image>().sprite);
            });
        }

        static Newtonsoft.Json.Linq.JObject Box(string name)
        {
            // An FSM named "beaten" that goes from idle to broken on "sceneDataEvent", with a
            // SceneBoxController of the Status type.
            var box = Levels.Fsm("beaten", "idle", Levels.State("idle", new Newtonsoft.Json.Linq.JObject[0], "sceneDataEvent", "broken"),
                Levels.State("broken", new Newtonsoft.Json.Linq.JObject[0]));
            box["name"] = name;
            ((Newtonsoft.Json.Linq.JArray)box["components"]).Add(Levels.J("{type: 'SceneBoxController', controllerType: 'Status'}"));
            return box;
        }

        [Fact]
        public void A_room_box_broken_before_is_restored_broken_on_a_revisit()
        {
            World.Run(() =>
            {
                using (Levels.Content())
                {
                    // Room a, with a right exit, holds both boxes; room b has a left exit.
                    Levels.Put("huoyanshan", Levels.Room("a", "right", Box("box1"), Box("box2")));
                    Levels.Put("huoyanshan", Levels.Room("b", "left"));
                    Levels.Put("player", Levels.Player());
                    Host.Start();
                    Levels.Level(1, 2, "a", "b", "a", "b");
                    Levels.Enter(1);
                    // Only box1 saves its data before the player leaves.
                    GameObject.Find("a(Clone)/box1").GetComponent<SceneBoxController>().SaveData();
                    Host.Run("wait 0.1");
                    Levels.MovePlayer(19.5f, 0);
                    // 19.5 takes the player through a's right exit; then -19.5 in b takes it
                    // through b's left exit back to a.
                    Levels.MovePlayer(-19.5f, 0);
                    Assert.Equal("a(Clone)", SceneDataMgr.GameScene.name);
                    var boxes = new[] { "box1", "box2" }.Select(b => GameObject.Find("a(Clone)/" + b).GetComponent<PlayMakerFSM>()).ToArray();
                    // On the revisit, box1 is restored broken and box2 stays idle.
                    Assert.Equal(new[] { "broken", "idle" }, boxes.Select(b => b.State()));
                    Assert.NotNull(boxes[0].GetComponent<SceneBoxController>().Data);
                    // Only the box that saved has data.
                    Assert.Null(boxes[1].GetComponent<SceneBoxController>().Data);
                }
            });
        }
    }
}
