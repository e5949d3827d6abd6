/*
 * Builds small PlayMaker FSMs from prefab-format JSON through SceneKit's Fsm helper, runs them
 * inside World.Run, steps the world with Frames or Seconds, and asserts on the active state name,
 * FSM variables and the components the actions changed. Input is driven from outside through
 * CrossPlatformInputManager buttons and axes and through EventSystem drags and clicks. Each test
 * builds its own FSM and objects inside its World.Run lambda. Most tests follow the same order:
 * build, step once so the start state's actions run, change an input or variable, step again, then
 * assert.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;
using static Game.Tests.SceneKit;

namespace Game.Tests
{
    /// <summary>
    /// The game's custom PlayMaker actions, one family at a time, as an FSM built in the prefab format runs them.
    /// The flow, movement and story families are in SceneTests; the room, camera, hit, skill and monster actions in
    /// BattleTests and CombatTests, as their levels run them.
    /// </summary>
    public class ActionTests
    {
        [Fact]
        public void AIReadyMove_chooses_a_move_by_weight()
        {
            // Each 'again' event sent below is read back at once with State(), so the counts
            // record which state AIReadyMove's chosen event led to on each of the 2000 draws.
            World.Run(() =>
            {
                // The four weights sum to 100, so over 2000 draws the expected counts are rest
                // 800, path 200, around 1000 and side 0.
                var fsm = Fsm("{Name: 'start', Actions: [{'$type': 'AIReadyMove', restEvent: {Name: 'rest'}, findPathEvent: {Name: 'path'}, " +
                    "aroundForTargetEvent: {Name: 'around'}, aroundForTargetAnotherSideEvent: {Name: 'side'}, " +
                    "probabilitys: [{Value: 40}, {Value: 10}, {Value: 50}, {Value: 0}]}], " +
                    "Transitions: [{EventName: 'rest', ToState: 'rest'}, {EventName: 'path', ToState: 'path'}, " +
                    "{EventName: 'around', ToState: 'around'}, {EventName: 'side', ToState: 'side'}]}, " +
                    "{Name: 'rest'}, {Name: 'path'}, {Name: 'around'}, {Name: 'side'}");
                // One frame lets the start state run before the sampling loop begins.
                Frames(1);
                var counts = Enumerable.Range(0, 2000).Select(_ => { fsm.SendEvent("again"); return fsm.State(); })
                    .GroupBy(s => s).ToDictionary(g => g.Key, g => g.Count());
                // The side weight is 0, so that state must never appear; only three keys remain.
                Assert.Equal(new[] { "around", "path", "rest" }, counts.Keys.OrderBy(k => k));
                // Expected 800 (40% of 2000), allowed to vary by 100 either way.
                Assert.InRange(counts["rest"], 700, 900);
                // Expected 200 (10% of 2000), allowed to vary by 60 either way.
                Assert.InRange(counts["path"], 140, 260);
                // Expected 1000 (50% of 2000), allowed to vary by 100 either way.
                Assert.InRange(counts["around"], 900, 1100);
            });
        }

        [Fact]
        public void The_joystick_axes_and_the_buttons_drive_the_input_actions()
        {
            World.Run(() =>
            {
                // A canvas holding a 400-wide joystick whose bg is 120 wide, with the circle knob
                // inside bg; the '#joystick/bg' paths wire the Joystick component to those
                // children.
                var ui = Make("{name: 'ui', components: [{type: 'RectTransform'}, {type: 'Canvas'}, {type: 'CanvasScaler'}], " +
                    "children: [{name: 'joystick', components: [{type: 'RectTransform', sizeDelta: [400, 400]}, {type: 'Image'}, " +
                    "{type: 'Joystick', bg: '#joystick/bg', circle: '#joystick/bg/circle'}], children: [{name: 'bg', " +
                    "components: [{type: 'RectTransform', sizeDelta: [120, 120]}, {type: 'Image'}], " +
                    "children: [{name: 'circle', components: [{type: 'RectTransform'}, {type: 'Image'}]}]}]}]}");
                // The same two axis names are used by both GetAxisInput actions and by
                // SetAxisInput, so all three read the values the joystick writes.
                const string axes = "keyNames: [{Value: 'Horizontal'}, {Value: 'Vertical'}]";
                // Start watches three inputs at once: Attack (writing down and hold), Jump
                // (checked every frame, writing jumped and sending jump) and the axes (sending
                // move). The move state writes the axes into dir and returns to start once the
                // axes read false. The second argument declares the FSM's variables.
                var fsm = Fsm("{Name: 'start', Actions: [{'$type': 'ContinuousInput', keyName: {Value: 'Attack'}, dwonSaveValue: {Name: 'down'}, " +
                    "holdSaveValue: {Name: 'hold'}}, {'$type': 'GetButtonInput', keyName: {Value: 'Jump'}, isUpdate: {Value: true}, " +
                    "saveValue: {Name: 'jumped'}, IsTrueEvent: {Name: 'jump'}}, {'$type': 'GetAxisInput', " + axes + ", IsTrueEvent: {Name: 'move'}}], " +
                    "Transitions: [{EventName: 'move', ToState: 'move'}, {EventName: 'jump', ToState: 'jump'}]}, " +
                    "{Name: 'move', Actions: [{'$type': 'SetAxisInput', " + axes + ", saveVector2: {Name: 'dir'}}, " +
                    "{'$type': 'GetAxisInput', " + axes + ", IsFalseFsmEvent: {Name: 'stop'}}], Transitions: [{EventName: 'stop', ToState: 'start'}]}, " +
                    "{Name: 'jump'}", "BoolVariables: [{Name: 'down'}, {Name: 'hold'}, {Name: 'jumped'}], Vector2Variables: [{Name: 'dir'}]");
                // Two frames let the canvas, the joystick and the FSM's start actions set
                // themselves up before any input arrives.
                Frames(2);
                var stick = ui.transform.Find("joystick").gameObject;
                // A straight downward drag of 90 points should produce a unit vector and move the
                // FSM from start into move.
                EventSystem.SimulateDrag(stick, new Vector2(0, -90));
                Frames(1);
                Assert.Equal("move", fsm.State());
                // The 90-point drag is normalized to length 1 in dir.
                Assert.Equal(new Vector2(0, -1), fsm.Fsm.Variables.Vector2Variables[0].Value);
                // The knob stops at 60, which is half of bg's 120-point size, even though the drag
                // went 90.
                Assert.Equal(new Vector3(0, -60), stick.transform.Find("bg/circle").localPosition);
                // The click ends with the pointer released, the axes fall back to zero, and the
                // move state's false event returns the FSM to start.
                EventSystem.SimulateClick(stick);
                Frames(1);
                Assert.Equal("start", fsm.State());

                CrossPlatformInputManager.SetButtonDown("Attack");
                Frames(1);
                // While Attack is held, both down and hold read true.
                Assert.True(fsm.Fsm.GetFsmBool("down").Value && fsm.Fsm.GetFsmBool("hold").Value);
                CrossPlatformInputManager.SetButtonUp("Attack");
                Frames(1);
                // After release, down keeps its true value while hold follows the button back to
                // false.
                Assert.True(fsm.Fsm.GetFsmBool("down").Value);
                Assert.False(fsm.Fsm.GetFsmBool("hold").Value);
                // Jump is checked every frame because isUpdate is true, so one frame is enough for
                // IsTrueEvent to move the FSM into the jump state.
                CrossPlatformInputManager.SetButtonDown("Jump");
                Frames(1);
                Assert.Equal("jump", fsm.State());
                Assert.True(fsm.Fsm.GetFsmBool("jumped").Value);
            });
        }

        [Fact]
        public void The_spine_actions_face_and_play_on_a_placeholder_skeleton()
        {
            World.Run(() =>
            {
                // LEFT (1) leaves the skeleton unflipped (facing left), as read into face; isReverse then turns it away from LEFT.
                var fsm = Fsm("{Name: 'start', Actions: [{'$type': 'SetSkeletonAnimationDirection', setDirectionValue: {IntValue: 1}}, " +
                    "{'$type': 'GetSkeletonAnimationDirection', setDirectionValue: {Name: 'face'}}, {'$type': 'SetAvatarDirection', setDirectionValue: {IntValue: 1}, isReverse: {Value: true}}, " +
                    "{'$type': 'PlaySkeletonAnimation', animName: {Value: 'open'}, timeScale: {Value: 2}, finishEvent: {Name: 'done'}}], " +
                    "Transitions: [{EventName: 'done', ToState: 'turn'}]}, {Name: 'turn', Actions: [{'$type': 'TargetSkeletonAnimationDirection', " +
                    "target: {Name: 'target'}}, {'$type': 'InputSkeletonAnimationDirection', isUpdate: {Value: true}}]}",
                    "EnumVariables: [{Name: 'face', EnumName: 'FaceDirection'}], GameObjectVariables: [{Name: 'target'}]",
                    "{type: 'SkeletonAnimation'}, {type: 'Avatar', skel: '#'}, ");
                var target = new GameObject("target");
                // The target is placed at x = -2, to the left of the FSM's object, so the turn
                // state's TargetSkeletonAnimationDirection must face left.
                target.transform.position = new Vector3(-2, 0);
                fsm.Fsm.GetFsmGameObject("target").Value = target;
                var skeleton = fsm.GetComponent<Spine.Unity.SkeletonAnimation>().skeleton;
                var avatar = fsm.GetComponent<Avatar>();
                Frames(1);
                // FlipX reads true after the first frame because SetAvatarDirection with isReverse
                // runs after the FaceDirection was read, turning the skeleton to the right.
                Assert.True(skeleton.FlipX);
                Assert.Equal(FaceDirection.LEFT, fsm.Fsm.GetFsmEnum("face").Value);
                Assert.Equal(FaceDirection.RIGHT, avatar.faceDirection);
                // PlaySkeletonAnimation has started 'open' at time scale 2.
                Assert.Equal("open", fsm.GetComponent<Spine.Unity.SkeletonAnimation>().AnimationName);
                // The finish event has not fired at 0.45 s but has fired by 0.55 s, which brackets
                // the clip's length once time scale 2 is applied.
                Seconds(0.45f);
                Assert.Equal("start", fsm.State());
                Seconds(0.1f);
                Assert.Equal("turn", fsm.State());
                // Facing the target at x = -2 clears FlipX, and the avatar reads LEFT.
                Assert.False(skeleton.FlipX);
                Assert.Equal(FaceDirection.LEFT, avatar.faceDirection);
                // A positive horizontal axis turns the skeleton right again, because
                // InputSkeletonAnimationDirection runs every frame (isUpdate).
                CrossPlatformInputManager.SetAxis("Horizontal", 0.5f);
                Frames(1);
                Assert.True(skeleton.FlipX);
            });
        }

        [Fact]
        public void The_direction_actions_look_at_pos_without_a_target()
        {
            World.Run(() =>
            {
                // Neither action is given a target for facing: TargetSkeletonAnimationDirection
                // gets only pos p = (3, 0, 0), while GetDirection gets both the target variable
                // and p and rewrites dir every frame.
                var fsm = Fsm("{Name: 'start', Actions: [{'$type': 'TargetSkeletonAnimationDirection', pos: {Name: 'p'}}, {'$type': 'GetDirection', " +
                    "target: {Name: 'target'}, pos: {Name: 'p'}, directionValue: {Name: 'dir'}, isUpdate: {Value: true}}]}",
                    "Vector3Variables: [{Name: 'p', Value: [3, 0, 0]}], EnumVariables: [{Name: 'dir', EnumName: 'FaceDirection'}], GameObjectVariables: [{Name: 'target'}]",
                    "{type: 'SkeletonAnimation'}, {type: 'Avatar', skel: '#'}, ");
                fsm.Fsm.GetFsmGameObject("target").Value = new GameObject("target");
                Frames(1);
                // Facing p at x = 3 from the origin turns the skeleton right, so FlipX is true.
                Assert.True(fsm.GetComponent<Spine.Unity.SkeletonAnimation>().skeleton.FlipX);
                Assert.Equal(FaceDirection.RIGHT, fsm.Fsm.GetFsmEnum("dir").Value);
                // Clearing the target leaves GetDirection working from p alone; p at x = 3 then
                // reads LEFT and p at x = -3 reads RIGHT, as the next asserts check.
                fsm.Fsm.GetFsmGameObject("target").Value = null;
                Frames(1);
                Assert.Equal(FaceDirection.LEFT, fsm.Fsm.GetFsmEnum("dir").Value);
                fsm.Fsm.GetFsmVector3("p").Value = new Vector3(-3, 0);
                Frames(1);
                Assert.Equal(FaceDirection.RIGHT, fsm.Fsm.GetFsmEnum("dir").Value);
            });
        }

        [Fact]
        public void PlaySkeletonAnimations_waits_on_the_last_object_with_a_skeleton()
        {
            World.Run(() =>
            {
                // Only a carries a SkeletonAnimation, so the action waits on a's clip; b has none.
                // The fourth argument adds the objects that '#a' and '#b' refer to.
                var fsm = Fsm("{Name: 'start', Actions: [{'$type': 'PlaySkeletonAnimations', gameObjects: [{Value: '#a'}, {Value: '#b'}], animName: {Value: 'open'}, " +
                    "timeScale: {Value: 2}, finishEvent: {Name: 'done'}}], Transitions: [{EventName: 'done', ToState: 'end'}]}, {Name: 'end'}",
                    "", "", "{name: 'a', components: [{type: 'SkeletonAnimation'}]}, {name: 'b'}");
                // At time scale 2 the clip ends within 0.55 s, the same window as in the
                // single-object test.
                Seconds(0.55f);
                Assert.Equal("end", fsm.State());
            });
        }

        [Fact]
        public void The_avatar_actions_end_on_an_object_without_their_component_and_their_state_is_left()
        {
            World.Run(() =>
            {
                // The FSM's object has no Avatar and no SkeletonAnimation. The state reaches 'end'
                // only through FINISHED, which fires once all four actions have ended.
                var fsm = Fsm("{Name: 'start', Actions: [{'$type': 'AvatarInterruptEvent'}, {'$type': 'AvatarMove'}, {'$type': 'PlayAvatarSkeletonAnimation', " +
                    "finishEvent: {Name: 'done'}}, {'$type': 'PlaySkeletonAnimation', finishEvent: {Name: 'done'}}], Transitions: [{EventName: 'FINISHED', ToState: 'end'}]}, {Name: 'end'}");
                // Shown.Output captures what the frame logs, so an exception thrown by any of the
                // four actions would make this assert fail.
                Assert.DoesNotContain("Exception", Shown.Output(() => Frames(1)));
                Assert.Equal("end", fsm.State());
            });
        }

        [Fact]
        public void PlayAudio_plays_music_once_at_its_volume()
        {
            World.Run(() =>
            {
                // Host.Start boots the game, so GameManager.Instance and its AudioSource exist
                // before PlayAudio runs.
                Host.Start();
                Fsm("{Name: 'start', Actions: [{'$type': 'PlayAudio', audioName: {Value: 'zhujiemianbeijing'}, isBGM: true, volume: 0.5}]}");
                Frames(1);
                var music = GameManager.Instance.GetComponent<AudioSource>();
                Assert.Equal("zhujiemianbeijing", music.clip.name);
                Assert.Equal(0.5f, music.volume);
                // Music played through PlayAudio does not loop.
                Assert.False(music.loop);
            });
        }

        [Fact]
        public void DOColor_tweens_the_sprite_and_sends_its_event_after_holdTime()
        {
            World.Run(() =>
            {
                // Tweens the object's SpriteRenderer to red over durationTime 0.5 s, but sends
                // 'done' only after holdTime 1 s.
                var fsm = Fsm("{Name: 'start', Actions: [{'$type': 'DOColor', spriteRenderer: '#', color: {Value: [1, 0, 0]}, " +
                    "durationTime: {Value: 0.5}, holdTime: {Value: 1}, loopNum: {Value: 1}, sendEvent: {Name: 'done'}}], " +
                    "Transitions: [{EventName: 'done', ToState: 'end'}]}, {Name: 'end'}", "", "{type: 'SpriteRenderer'}, ");
                var sprite = fsm.GetComponent<SpriteRenderer>();
                Seconds(0.25f);
                // Halfway through the tween (0.25 of 0.5 s), green has moved from white's 1 toward
                // red's 0 and should be near 0.5.
                Assert.InRange(sprite.color.g, 0.4f, 0.6f);
                Seconds(0.5f);
                // At 0.75 s the 0.5 s tween has finished, but the 1 s hold has not, so the state
                // is still start.
                Assert.Equal(Color.red, sprite.color);
                Assert.Equal("start", fsm.State());
                Seconds(0.3f);
                // By 1.05 s holdTime has passed and 'done' has moved the FSM to end.
                Assert.Equal("end", fsm.State());
            });
        }

        [Fact]
        public void RemoveGlobalEvent_takes_the_named_global_transitions_off_the_fsm()
        {
            World.Run(() =>
            {
                // 'none' names no existing transition; the action still finishes and FINISHED
                // moves the state to end.
                var fsm = Fsm("{Name: 'start', Actions: [{'$type': 'RemoveGlobalEvent', GlobalName: [{Value: 'again'}, {Value: 'none'}]}], " +
                    "Transitions: [{EventName: 'FINISHED', ToState: 'end'}]}, {Name: 'end'}");
                Frames(1);
                Assert.Equal("end", fsm.State());
                // Removing 'again' leaves no global transitions on this FSM.
                Assert.Empty(fsm.Fsm.GlobalTransitions);
                fsm.SendEvent("again");
                // Without its global transition, 'again' no longer brings the FSM back from end.
                Assert.Equal("end", fsm.State());
            });
        }

        [Fact]
        public void The_path_actions_write_waypoints_by_their_rules()
        {
            World.Run(() =>
            {
                // The target sits at (4, 2), so the paths start from the FSM's object at the
                // origin and end at the target.
                var target = new GameObject("target");
                target.transform.position = new Vector3(4, 2);
                // The path actions choose randomly, so each rule is checked on 20 freshly built
                // FSMs.
                for (int i = 0; i < 20; i++)
                {
                    // MoveAroundForTarget is given no posList, so it writes to the FSM's variable
                    // named posList, which is declared with the other arrays.
                    var fsm = Fsm("{Name: 'start', Actions: [{'$type': 'FindPath', target: {Name: 'target'}, posList: {Name: 'stairs'}}, " +
                        "{'$type': 'BackPath', target: {Name: 'target'}, posList: {Name: 'back'}, minY: {Value: 0.5}, maxY: {Value: 1}}, " +
                        "{'$type': 'MoveAroundForTarget', target: {Name: 'target'}}]}",
                        "GameObjectVariables: [{Name: 'target'}], ArrayVariables: [{Name: 'stairs'}, {Name: 'back'}, {Name: 'posList'}]");
                    fsm.Fsm.GetFsmGameObject("target").Value = target;
                    Frames(1);
                    // The origin is put at the front so that every step, including the first, can
                    // be checked as a difference between neighbouring points.
                    var stairs = new[] { Vector2.zero }.Concat(fsm.Fsm.GetFsmArray("stairs").Values.Cast<Vector2>()).ToArray();
                    // 3 or 5 points including the origin means FindPath wrote 2 or 4 waypoints.
                    Assert.Contains(stairs.Length, new[] { 3, 5 });
                    Assert.Equal(new Vector2(4, 2), stairs.Last());
                    // XOR: on each step exactly one of x and y changes, so there are no diagonal
                    // steps and no zero-length steps.
                    Assert.All(stairs.Skip(1).Select((p, k) => p - stairs[k]), d => Assert.True(d.x == 0 ^ d.y == 0));
                    var back = (Vector2)fsm.Fsm.GetFsmArray("back").Values.Single();
                    // BackPath writes one point at x = -3, with its y size kept within minY 0.5
                    // and maxY 1.
                    Assert.Equal(-3f, back.x);
                    Assert.InRange(Mathf.Abs(back.y), 0.5f, 1f);
                    var around = (Vector2)fsm.Fsm.GetFsmArray("posList").Values.Single() - new Vector2(4, 2);
                    // The point around the target lies between 1.5 and 3 away from it and within a
                    // slope of 0.6 of horizontal.
                    Assert.InRange(around.magnitude, 1.5f, 3f);
                    Assert.InRange(Mathf.Abs(around.y / around.x), 0, 0.6f);
                }
            });
        }

        [Fact]
        public void RoleTalk_shows_a_bubble_over_the_role_for_its_duration()
        {
            World.Run(() =>
            {
                // The third argument adds a Role component for RoleTalk to speak from.
                var fsm = Fsm("{Name: 'start', Actions: [{'$type': 'RoleTalk', content: {Value: '站住！'}, duration: {Value: 1}}]}", "", "{type: 'Role'}, ");
                fsm.transform.position = new Vector3(2, 1);
                Frames(1);
                var bubble = fsm.transform.Find("Talk");
                Assert.Equal("站住！", bubble.GetComponent<TextMesh>().text);
                // The bubble is a child named Talk, placed 1 unit above the role at (2, 1).
                Assert.Equal(new Vector3(2, 2), bubble.position);
                Seconds(1.1f);
                // After the 1 s duration the bubble is destroyed; the action adds no transition,
                // so the FSM stays in start.
                Assert.Null(fsm.transform.Find("Talk"));
                Assert.Equal("start", fsm.State());
            });
        }
    }
}
