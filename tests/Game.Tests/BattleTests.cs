/*
 * Drives the booted game through the battle flow: Host.Start, Levels.Enter to open a level, then
 * Host.Run scripts of clicks and waits, checking the HUD, mini-map, skill and item slots, pause,
 * room changes, camera, results and relive through object paths under UIRoot. Tests that need
 * their own rooms write them with Levels.Put inside a using block on Levels.Content(), which puts
 * the shipped content back on dispose. The private helpers read the hero's BattleObject and the
 * diamond count, compare the mini-map marker with a cell box, and kill the hero through its main
 * FSM. One test runs the world twice on the same data folder to check that progress is saved.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;
using Object = UnityEngine.Object;

using static Game.Tests.Shown;

namespace Game.Tests
{
    /// <summary>
    /// The battle screen and the level flow: HUD, rooms and mini-map, pause, level end, relive, camera.
    /// The shipped level 1 is two blank rooms, room1 and room2; the other tests play small levels made by Levels.
    /// </summary>
    public class BattleTests
    {
        /// <summary>
        /// Paths used with Go, Text, Fill and Sprite; the HUD is an instantiated BattleUI prefab,
        /// hence "(Clone)".
        /// </summary>
        const string Hud = "UIRoot/BattleUI(Clone)";
        /// <summary>
        /// The mini-map cell boxes, named MapBox followed by two numbers, plus the thisPos marker
        /// that follows the player.
        /// </summary>
        const string Boxes = Hud + "/MiniMap/bg/boxes";
        const string Results = Hud + "/ClearingUI(Clone)";

        static int Diamonds() { return GameManager.Instance.itemManager.GetAsset(AssetType.DIAMOND); }
        /// <summary>
        /// The hero's BattleObject, where CurHp and the HP prop live.
        /// </summary>
        static BattleObject Hero() { return SceneDataMgr.Player.GetComponent<Player>().battleObj; }

        /// <summary>
        /// The marker counts as being on a cell when its world position equals that box's position.
        /// </summary>
        static void AssertMarkerOn(string box)
        {
            Assert.Equal(Go(Boxes + "/" + box).transform.position, Go(Boxes + "/thisPos").transform.position);
        }

        /// <summary>
        /// Sends 'dead' to the player's main FSM and waits 0.1 s so the death UI can appear; it
        /// does not change HP, so callers that need HP 0 set it first.
        /// </summary>
        static void Die()
        {
            PlayMakerFSM.FindFsmOnGameObject(SceneDataMgr.Player, "main").SendEvent("dead");
            Host.Run("wait 0.1");
        }

        [Fact]
        public void BattleButtonOpensTheHudWithTheLevelFullHpAndTheStartRoom()
        {
            World.Run(() =>
            {
                Host.Start();
                Levels.Enter(1);
                // SceneConfigs[0] is level 1's config; its name must appear both in the HUD title
                // and in the mini-map tips.
                var level = GameManager.Instance.config.SceneConfigs[0];
                Assert.Equal(level.name, Text(Hud + "/level"));
                Assert.Equal(level.name, Text(Hud + "/MiniMap/tips"));
                Assert.Equal("room1(Clone)", SceneDataMgr.GameScene.name);
                Assert.Equal(1f, Fill(Hud + "/playerHpBar"));
                Assert.Equal(Hero().GetProp(PropType.HP), Hero().CurHp);
                // In the shipped level 1 the end room is cell MapBox1_0, and the player starts on
                // MapBox0_0.
                Assert.Equal("mapBoxEnd", Sprite(Boxes + "/MapBox1_0"));
                AssertMarkerOn("MapBox0_0");
                Assert.Equal(Diamonds().ToString(), Text(Hud + "/diamond/num"));

                // Halving HP should halve the bar after the HUD refreshes; the fill is compared to
                // 2 decimals.
                Hero().CurHp = Hero().GetProp(PropType.HP) / 2;
                Host.Run("wait 0.1");
                Assert.Equal(0.5f, Fill(Hud + "/playerHpBar"), 2);
            });
        }

        [Fact]
        public void PauseStopsTimeGoOnResumesAndBackLeavesToTheMap()
        {
            World.Run(() =>
            {
                Host.Start();
                Levels.Enter(1);
                Host.Run("click " + Hud + "/PauseBtn");
                // Pausing stops game time by setting timeScale to 0.
                Assert.Equal(0f, Time.timeScale);
                Go(Hud + "/pauseLayer");
                Host.Run("click " + Hud + "/pauseLayer/GoOnBtn");
                Assert.Equal(1f, Time.timeScale);
                Assert.Null(GameObject.Find(Hud + "/pauseLayer"));

                Host.Run("click " + Hud + "/PauseBtn");
                var output = Output(() => Host.Run("click " + Hud + "/pauseLayer/BackBtn"));
                // Leaving through Back is logged as a failed level 1-1 with reason cancel.
                Assert.Contains("Statistics.onFailed(1-1, cancel)", output);
                Assert.Equal(1f, Time.timeScale);
                Host.Run("wait 0.1");
                Go("UIRoot/LevelScreen(Clone)/chapters/level1");
                Assert.Null(GameObject.Find(Hud));
                Assert.Null(GameObject.Find("room1(Clone)"));
                // Unity's overloaded == reports a destroyed object as null, which Assert.Null
                // would not, so the check is written with ==.
                Assert.True(SceneDataMgr.Player == null);
            });
        }

        [Fact]
        public void SkillSlotsShowTheLoadedSkillsTheirCooldownsAndUnlocks()
        {
            World.Run(() =>
            {
                Host.Start();
                // ELEMENT_SLOT_INDEXS gives the skill slot indexes; skill 101 goes into the first
                // of them before the level starts, so the HUD shows it on entry.
                int[] slots = CustomVars.Instance.ELEMENT_SLOT_INDEXS;
                GameManager.Instance.propsManager.LoadSkill(slots[0], 101);
                Levels.Enter(1);
                Assert.Equal("skillIcon101", Sprite(Hud + "/skills/skill1/SignIcon"));
                // Only loaded slots get a HUD button, and no Mask is shown before the first cast.
                Assert.Null(GameObject.Find(Hud + "/skills/skill2"));
                Assert.Null(GameObject.Find(Hud + "/skills/skill1/Mask"));

                // CastSkill returns true on a successful cast; that cast starts the cooldown shown
                // below.
                Assert.True(Player.current.CastSkill(101));
                Host.Run("wait 1");
                // One second after the cast the slot shows 4 whole seconds left, and the mask fill
                // reads 0.2 to one decimal.
                Assert.Equal("4", Text(Hud + "/skills/skill1/Text"));
                Assert.Equal(0.2f, Fill(Hud + "/skills/skill1/Mask"), 1);
                // By 5.1 s after the cast the cooldown is over and the mask is gone.
                Host.Run("wait 4.1");
                Assert.Null(GameObject.Find(Hud + "/skills/skill1/Mask"));

                // 103 unlocks with 50 of item 3 into the next empty slot.
                GameManager.Instance.itemManager.AddItem(3, 50);
                // The unlock shows up without a wait: the new skill's icon and the slot assignment
                // are both in place as soon as AddItem returns.
                Assert.Equal("skillIcon103", Sprite(Hud + "/skills/skill2/SignIcon"));
                Assert.Equal(103, GameManager.Instance.propsManager.GetSkillLoaded(slots[1]));
            });
        }

        [Fact]
        public void ItemButtonsPressTheirInputAndOfferMoreWhenUsedUp()
        {
            World.Run(() =>
            {
                Host.Start();
                Levels.Enter(1);
                const string item = Hud + "/items/item0";
                Assert.Equal("bomb", Sprite(item + "/icon"));
                // The bomb item starts at 0.
                Assert.Equal("0", Text(item + "/num"));

                // Clicking an empty item pauses the game and opens a ConfirmBox offering more.
                Host.Run("click " + item);
                Assert.Equal(0f, Time.timeScale);
                Host.Run("click UIRoot/ConfirmBox(Clone)/confirm");
                Assert.Equal(1f, Time.timeScale);
                // Confirming resumes time and raises the item's count to 4.
                Assert.Equal("4", Text(item + "/num"));
                Assert.Null(GameObject.Find("UIRoot/ConfirmBox(Clone)"));

                var data = new PointerEventData(null);
                // ExecuteHierarchy sends the pointer event to the first handler found at or above
                // the item, just as a touch would; the button must stay down until the matching
                // pointer up.
                ExecuteEvents.ExecuteHierarchy<IPointerDownHandler>(Go(item), data, (h, d) => h.OnPointerDown(data));
                Assert.True(CrossPlatformInputManager.GetButton("UseItem0"));
                ExecuteEvents.ExecuteHierarchy<IPointerUpHandler>(Go(item), data, (h, d) => h.OnPointerUp(data));
                Assert.False(CrossPlatformInputManager.GetButton("UseItem0"));
            });
        }

        [Fact]
        public void RoomExitsLeadToTheNeighbourRoomsWhichKeepTheirState()
        {
            World.Run(() =>
            {
                using (Levels.Content())
                {
                    // Room a can be left only to the right and holds a jar that the test destroys,
                    // to check that rooms keep their state; b opens both ways, c only to the left.
                    Levels.Put("huoyanshan", Levels.Room("a", "right", Levels.J("{name: 'jar', components: [{type: 'SceneItemController', controllerType: 'Destroy'}]}")));
                    Levels.Put("huoyanshan", Levels.Room("b", "left right"));
                    Levels.Put("huoyanshan", Levels.Room("c", "left"));
                    Levels.Put("player", Levels.Player());
                    Host.Start();
                    // Level 1, with three room names given after the size arguments; the line
                    // below overrides the start cell's room choice.
                    var level = Levels.Level(1, 3, "a", "c", "a", "b", "c");
                    // The start cell's room is rolled by the weights: "c" never, "a" always.
                    level.SceneMap[0].mapNames = new[] { "c", "a" };
                    // Weights 0 and 100 line up with c and a, so the start room is always a.
                    level.SceneMap[0].probabilitys = new[] { 0, 100 };
                    Levels.Enter(1);
                    Assert.Equal("a(Clone)", SceneDataMgr.GameScene.name);
                    Assert.Equal("mapBox0", Sprite(Boxes + "/MapBox0_0"));
                    // An unvisited cell shows as unknown, while the end cell is marked from the
                    // start.
                    Assert.Equal("mapBoxUnknown", Sprite(Boxes + "/MapBox1_0"));
                    Assert.Equal("mapBoxEnd", Sprite(Boxes + "/MapBox2_0"));
                    AssertMarkerOn("MapBox0_0");

                    // The jar is destroyed before leaving, so its absence on return shows that
                    // room a's state was kept.
                    Object.Destroy(Go("a(Clone)/jar"));
                    Host.Run("wait 0.1");
                    // Walking to x = 19.5 crosses the right exit; the player enters b at x = -17,
                    // on the side it came in from.
                    Levels.MovePlayer(19.5f, 0);
                    Assert.Equal("b(Clone)", SceneDataMgr.GameScene.name);
                    Assert.Equal(new ScenePos { x = 2, y = 1 }, SceneDataMgr.curPlayerMapPos);
                    Assert.Equal(new Vector3(-17, 0, 0), SceneDataMgr.Player.transform.localPosition);
                    // Only the current room is in the scene; a's instance is gone while the player
                    // is in b.
                    Assert.Null(GameObject.Find("a(Clone)"));
                    Assert.Equal("mapBox2", Sprite(Boxes + "/MapBox1_0"));
                    AssertMarkerOn("MapBox1_0");

                    Levels.MovePlayer(-19.5f, 0);
                    Assert.Equal("a(Clone)", SceneDataMgr.GameScene.name);
                    // Coming back through b's left exit puts the player at x = 17, the side of a
                    // that faces b.
                    Assert.Equal(new Vector3(17, 0, 0), SceneDataMgr.Player.transform.localPosition);
                    Assert.Null(GameObject.Find("a(Clone)/jar"));
                    AssertMarkerOn("MapBox0_0");
                }
            });
        }

        [Fact]
        public void ExitsPastTheGridOrToACellWithoutARoomKeepThePlayerInItsRoom()
        {
            World.Run(() =>
            {
                using (Levels.Content())
                {
                    Levels.Put("huoyanshan", Levels.Room("a", "left right"));
                    Levels.Put("player", Levels.Player());
                    Host.Start();
                    // The last null leaves a grid cell with no room, so one exit of a leads off
                    // the grid and the other to a cell without a room.
                    Levels.Level(1, 2, "a", "a", "a", null);
                    Levels.Enter(1);
                    foreach (var exit in new[] { -19.5f, 19.5f })
                    {
                        Levels.MovePlayer(exit, 0);
                        Assert.Equal("a(Clone)", SceneDataMgr.GameScene.name);
                        // The player stays parented to the room, and no loading screen is opened
                        // for a refused exit.
                        Assert.Same(SceneDataMgr.GameScene.transform, SceneDataMgr.Player.transform.parent);
                        Assert.Null(GameObject.Find("UIRoot/LoadingScreen(Clone)"));
                    }
                }
            });
        }

        [Fact]
        public void CameraFollowsThePlayerInsideTheRoomAndItsLockedArea()
        {
            World.Run(() =>
            {
                using (Levels.Content())
                {
                    // Room a has no exits. lockArea spans x from 0 to 20 (centre 10, width 20),
                    // and focus sits at x = 18.
                    Levels.Put("huoyanshan", Levels.Room("a", "", Levels.J("{name: 'lockArea', components: [{type: 'Transform', localPosition: [10, 0, 0]}, {type: 'BoxCollider2D', size: [20, 10]}]}"),
                        Levels.J("{name: 'focus', components: [{type: 'Transform', localPosition: [18, 0, 0]}]}")));
                    Host.Start();
                    Levels.Level(1, 1, "a", "a", "a");
                    Levels.Enter(1);
                    var cam = Camera.main;
                    // Half the visible width in world units; the camera's centre is kept at least
                    // this far from the edge of any area it is bound to.
                    float halfWidth = cam.aspect * cam.orthographicSize;
                    // At the start the camera sits against the room's left edge at x = -20, so its
                    // centre is at -20 + halfWidth.
                    Assert.Equal(-20 + halfWidth, cam.transform.position.x, 3);
                    Levels.MovePlayer(0, 0);
                    // With the player at the centre the camera follows it to (0, 0), inside the
                    // room's bounds.
                    Assert.Equal(0, cam.transform.position.x, 3);
                    Assert.Equal(0, cam.transform.position.y, 3);

                    SceneDataMgr.GameScene.GetComponent<PlayMakerFSM>().SendEvent("lock");
                    Host.Run("wait 0.1");
                    // 'lock' binds the camera to the locked area: player x 0 is the area's left
                    // edge, so the camera stops at 0 + halfWidth. Navigation outside the area,
                    // such as (-5, 0), becomes invalid.
                    Assert.Equal(halfWidth, cam.transform.position.x, 3);
                    Assert.False(PolyNav2D.current.PointIsValid(new Vector2(-5, 0)));

                    SceneDataMgr.GameScene.GetComponent<PlayMakerFSM>().SendEvent("focus");
                    Host.Run("wait 0.1");
                    // focus at x = 18 would push the view past the right edge at 20, so the camera
                    // stops at 20 - halfWidth.
                    Assert.Equal(20 - halfWidth, cam.transform.position.x, 3);
                }
            });
        }

        [Fact]
        public void WonLevelShowsItsResultsAndOpensTheNextLevelForGood()
        {
            // Both World.Run calls share this data folder, so the second run sees what the first
            // one saved.
            var data = World.NewDataFolder();
            World.Run(() =>
            {
                using (Levels.Content())
                {
                    Levels.Put("huoyanshan", Levels.Room("a", "", Levels.Goal(5, 0)));
                    Levels.Put("player", Levels.Player());
                    Host.Start();
                    Levels.Level(1, 1, "a", "a", "a");
                    Levels.Enter(1);
                    // The time counts on after a relive.
                    Die();
                    Host.Run("click " + Hud + "/reliveLayer/confirm");
                    // The relive costs time while the game is paused, and the clock keeps running
                    // after it; the results screen below reads 00:03.
                    Host.Run("wait 2.5");
                    Levels.MovePlayer(5, 0);
                    // Stepping onto the goal at (5, 0) ends the level, pauses the game and shows
                    // the results.
                    Assert.Equal(0f, Time.timeScale);
                    Assert.Equal("levelCleared", Sprite(Results + "/sign"));
                    Assert.Equal("通关时间: 00:03", Text(Results + "/completeTime"));
                    Assert.Equal("探索房间: 1", Text(Results + "/foundRoomCount"));

                    Host.Run("click " + Results + "/exitBtn");
                    Assert.Equal(1f, Time.timeScale);
                    Host.Run("wait 0.1");
                    Assert.Null(GameObject.Find(Hud));
                    // Winning level 1 opens level 2 on the level screen.
                    Assert.Equal("levelOpen", Sprite("UIRoot/LevelScreen(Clone)/chapters/level2"));
                }
            }, data);
            World.Run(() =>
            {
                Host.Start();
                Host.Run("click UIRoot/Initialscreen(Clone)/bg");
                // After a fresh boot on the same data, reached through the title screen, level 2
                // is still open, so the unlock was saved.
                Assert.Equal("levelOpen", Sprite("UIRoot/LevelScreen(Clone)/chapters/level2"));
            }, data);
        }

        [Fact]
        public void RechallengeAndRebootStartTheLevelAgain()
        {
            World.Run(() =>
            {
                using (Levels.Content())
                {
                    // Level 1 of the config: start room1, end room2.
                    Levels.Put("huoyanshan", Levels.Room("room1", "right", Levels.Goal(5, 0)));
                    Levels.Put("huoyanshan", Levels.Room("room2", "left"));
                    Levels.Put("player", Levels.Player());
                    Host.Start();
                    Levels.Enter(1);
                    // Room1's right exit leads into room2; coming back and walking onto the goal
                    // lets the results count both rooms.
                    Levels.MovePlayer(19.5f, 0);
                    Assert.Equal("room2(Clone)", SceneDataMgr.GameScene.name);
                    Levels.MovePlayer(-19.5f, 0);
                    Levels.MovePlayer(5, 0);
                    Assert.Equal("探索房间: 2", Text(Results + "/foundRoomCount"));
                    Host.Run("click " + Results + "/rechallengeBtn");
                    Host.Run("wait 0.5");
                    Assert.Equal(1f, Time.timeScale);
                    Assert.Equal("room1(Clone)", SceneDataMgr.GameScene.name);
                    // Rechallenge starts the level over in room1 at x = -15, on the start cell,
                    // with one HUD and no results.
                    Assert.Equal(new Vector3(-15, 0, 0), SceneDataMgr.Player.transform.localPosition);
                    AssertMarkerOn("MapBox0_0");
                    Assert.Single(Object.FindObjectsOfType<BattleUI>());
                    Assert.Null(GameObject.Find(Results));

                    // The player is in room2 when the reboot is asked for, so the reboot has to go
                    // back to room1 and not reuse the current room.
                    Levels.MovePlayer(19.5f, 0);
                    Host.Run("click " + Hud + "/PauseBtn");
                    Host.Run("click " + Hud + "/pauseLayer/RebootBtn");
                    Host.Run("wait 0.5");
                    Assert.Equal(1f, Time.timeScale);
                    Assert.Equal("room1(Clone)", SceneDataMgr.GameScene.name);
                    // A reboot leaves exactly one Player and one BattleUI.
                    Assert.Single(Object.FindObjectsOfType<Player>());
                    Assert.Single(Object.FindObjectsOfType<BattleUI>());
                    Assert.Null(GameObject.Find(Hud + "/pauseLayer"));
                }
            });
        }

        [Fact]
        public void LostLevelOffersReliveForDiamondsAndFailsOnTimeout()
        {
            World.Run(() =>
            {
                using (Levels.Content())
                {
                    Levels.Put("huoyanshan", Levels.Room("a", ""));
                    Levels.Put("player", Levels.Player());
                    Host.Start();
                    Levels.Level(1, 1, "a", "a", "a");
                    Levels.Enter(1);
                    int cost = CustomVars.Instance.RELIVE_COST_DIAMOND;
                    // Adds the difference so the count is exactly cost + 1 whatever it was before:
                    // one relive can be paid, and 1 diamond is left.
                    GameManager.Instance.itemManager.AddAsset(AssetType.DIAMOND, cost + 1 - Diamonds());

                    // HP is set to 0 before Die, since Die only sends the event.
                    Hero().CurHp = 0;
                    Die();
                    Assert.Equal(0f, Time.timeScale);
                    Assert.Equal("X" + cost, Text(Hud + "/reliveLayer/confirm/diamond"));
                    Host.Run("wait 1");
                    // The relive countdown shows 00:18 after one second.
                    Assert.Equal("00:18", Text(Hud + "/reliveLayer/timeText"));
                    Host.Run("click " + Hud + "/reliveLayer/confirm");
                    // Paying for the relive leaves 1 diamond, restores full HP and resumes time.
                    Assert.Equal(1, Diamonds());
                    Assert.Equal(Hero().GetProp(PropType.HP), Hero().CurHp);
                    Assert.Equal(1f, Fill(Hud + "/playerHpBar"));
                    Assert.Equal(1f, Time.timeScale);
                    Assert.Null(GameObject.Find(Hud + "/reliveLayer"));

                    Die();
                    // Only 1 diamond is left and the relive is not paid for: the count is
                    // unchanged, a message is shown and the layer stays open.
                    Host.Run("click " + Hud + "/reliveLayer/confirm");
                    Assert.Equal(1, Diamonds());
                    Assert.Contains("钻石不足,无法逃离死神的镰刀.", Host.Screen());
                    Go(Hud + "/reliveLayer");

                    // If the countdown runs out, the layer closes and the results show a failed
                    // level with 2 deaths.
                    Host.Run("wait 20");
                    Assert.Null(GameObject.Find(Hud + "/reliveLayer"));
                    Assert.Equal("levelFailed", Sprite(Results + "/sign"));
                    Assert.Equal("未完成关卡", Text(Results + "/completeTime"));
                    Assert.Equal("死亡次数: 2", Text(Results + "/deadCount"));
                }
            });
        }
    }
}
