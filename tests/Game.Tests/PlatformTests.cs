/*
 * Tests the platform layer: asset bundles loaded through AssetBundleMgr, statistics and payment
 * calls that reach the device log, and the test runners, dev menu and skin tester. The bundle
 * tests build their own content folder with Content() and point UNITY_STREAMING_ASSETS_PATH at it.
 * They reset the variable to null in a finally block so later tests read the build's folder again.
 * The level test uses Levels.Content for the same purpose, and captures console output with
 * Shown.Output so the device calls can be checked in order. Each test runs inside World.Run.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class PlatformTests
    {
        // A content folder of its own: a.u3d and x.u3d depend on b.u3d (a's view points at b's Thing); c.u3d is there but
        // unlisted; d.u3d is listed but missing.
        static string Content()
        {
            var dir = Path.Combine(World.NewDataFolder(), "AssetBundles");
            Directory.CreateDirectory(dir);
            // The manifest is a file named AssetBundles inside the AssetBundles folder. It lists
            // a, b, x and d, and gives a and x a dependency on b; c is absent from it, so the
            // manager must refuse c although the file exists.
            File.WriteAllText(Path.Combine(dir, "AssetBundles"), @"{""assets"": {""AssetBundleManifest"": {""type"": ""AssetBundleManifest"",
                ""bundles"": [{""name"": ""a.u3d"", ""dependencies"": [""b.u3d""]}, {""name"": ""b.u3d""}, {""name"": ""x.u3d"", ""dependencies"": [""b.u3d""]}, {""name"": ""d.u3d""}]}}}");
            // "@b/Thing" is a reference into bundle b, so loading a's View only resolves if b is
            // loaded as a's dependency.
            File.WriteAllText(Path.Combine(dir, "a.u3d"), @"{""assets"": {""View"": {""components"": [{""type"": ""MainScreen"", ""StoryBtn"": ""@b/Thing""}]}}}");
            File.WriteAllText(Path.Combine(dir, "x.u3d"), @"{""assets"": {}}");
            File.WriteAllText(Path.Combine(dir, "b.u3d"), @"{""assets"": {""Thing"": {""components"": [{""type"": ""Button""}]}}}");
            File.WriteAllText(Path.Combine(dir, "c.u3d"), @"{""assets"": {""Thing"": {""components"": []}}}");
            // The folder above AssetBundles is returned, since that is the root the environment
            // variable names.
            return Path.GetDirectoryName(dir);
        }

        [Fact]
        public void BundlesLoadTheirDependenciesRefuseUnlistedOnesAndUnloadByDestroyType()
        {
            World.Run(() =>
            {
                // The variable is set before the first load, so every AssetBundleMgr read in this
                // test comes from the folder Content just wrote.
                Environment.SetEnvironmentVariable("UNITY_STREAMING_ASSETS_PATH", Content());
                try
                {
                    var view = AssetBundleMgr.LoadAssetBundle(new UIModuleAttribute("a", "View"));
                    GameObject thing = AssetBundleMgr.LoadAssetBundle<GameObject>("b", "Thing");
                    // Same instance, not merely equal: b's Thing, reached through a's dependency,
                    // is the object later asked for by name, so b was loaded once and shared.
                    Assert.Same(thing.GetComponent<Button>(), view.GetComponent<MainScreen>().StoryBtn);

                    // The synchronous load throws, and the message contains the missing file's
                    // name.
                    var refused = Assert.Throws<Exception>(() => AssetBundleMgr.LoadAssetBundle("c"));
                    Assert.Contains("资源不存在c.u3d", refused.Message);
                    Exception asyncError = null;
                    // The asynchronous form does not throw; it reports the failure through the
                    // observer's error callback.
                    AssetBundleMgr.LoadAssetBundlesAsync("c").Subscribe(_ => { }, e => asyncError = e);
                    // No frames run between Subscribe and this check, so the error arrives during
                    // the Subscribe call.
                    Assert.NotNull(asyncError);

                    // IdleDestroy keeps the bundle; None drops it and leaves what it loaded; CloseUIAllDestroy destroys that too.
                    AssetBundleMgr.UnLoadAssetBundle(new UIModuleAttribute("b", "Thing", UIModuleDestroyType.IdleDestroy));
                    // IdleDestroy leaves the cached bundle in place, so a second load returns the
                    // very same object.
                    Assert.Same(thing, AssetBundleMgr.LoadAssetBundle<GameObject>("b", "Thing"));
                    AssetBundleMgr.UnLoadAssetBundle(new UIModuleAttribute("b", "Thing", UIModuleDestroyType.None));
                    GameObject again = AssetBundleMgr.LoadAssetBundle<GameObject>("b", "Thing");
                    // The earlier object still exists, but the reload yields a new one, so None
                    // dropped the bundle and left what it had loaded.
                    Assert.True(thing != null && again != thing);
                    AssetBundleMgr.UnLoadAssetBundle(new UIModuleAttribute("b", "Thing", UIModuleDestroyType.CloseUIAllDestroy));
                    // Unity's overloaded null test: CloseUIAllDestroy destroyed the object loaded
                    // from b, while a's View, from another bundle, survives.
                    Assert.True(again == null && view != null);
                }
                finally { Environment.SetEnvironmentVariable("UNITY_STREAMING_ASSETS_PATH", null); }
            });
        }

        [Fact]
        public void AsyncBundlesWaitForADependencyStillLoadingAndAFailedLoadReachesItsWaiters()
        {
            World.Run(() =>
            {
                Environment.SetEnvironmentVariable("UNITY_STREAMING_ASSETS_PATH", Content());
                try
                {
                    // x is asked for while a's request still loads their dependency b: x comes once b is there too.
                    var a = AssetBundleMgr.LoadAssetBundleAsync("a");
                    // x's callback loads Thing synchronously, so it only succeeds once b really is
                    // in the cache.
                    GameObject thing = null;
                    AssetBundleMgr.LoadAssetBundleAsync("x").Subscribe(_ => thing = AssetBundleMgr.LoadAssetBundle<GameObject>("b", "Thing"));
                    // a is subscribed after x's request has already been made, and two frames are
                    // enough for x to arrive.
                    a.Subscribe(_ => { });
                    SceneKit.Frames(2);
                    Assert.NotNull(thing);

                    // A load that fails tells the caller waiting on the same bundle too, and a later load tries again.
                    Exception first = null, waiter = null, again = null;
                    AssetBundleMgr.LoadAssetBundleAsync("d").Subscribe(_ => { }, e => first = e);
                    // Both requests for d are made before any frame runs, so the second waits on
                    // the first and must receive the same failure.
                    AssetBundleMgr.LoadAssetBundleAsync("d").Subscribe(_ => { }, e => waiter = e);
                    SceneKit.Frames(2);
                    Assert.True(first != null && waiter != null);
                    // Had the failed entry stayed recorded as loading, this third request would
                    // wait forever and again would still be null after two frames.
                    AssetBundleMgr.LoadAssetBundleAsync("d").Subscribe(_ => { }, e => again = e);
                    SceneKit.Frames(2);
                    Assert.NotNull(again);
                }
                finally { Environment.SetEnvironmentVariable("UNITY_STREAMING_ASSETS_PATH", null); }
            });
        }

        // The action a level's FSM reports its start and end with.
        static JObject Report(string status)
        {
            // The device log shows these reports as Statistics.onBegin(1-1) and
            // Statistics.onCompleted(1-1).
            return Levels.Action("SendPlatforEvent", "{eventName: {Value: 'leveluse'}, args: {StringValues: ['1-1', '" + status + "']}}");
        }

        [Fact]
        public void LevelStartEndAndAssetChangesReachTheDeviceAndPaymentsAreUnpaid()
        {
            World.Run(() =>
            {
                // Nullable, so the asserts tell a callback that reported false apart from one
                // never called.
                bool? paid = null;
                string answer = null;
                // Shown.Output returns everything the block printed; the device calls are picked
                // out of it below.
                var device = Shown.Output(() =>
                {
                    using (Levels.Content())
                    {
                        // Level 1's room has a flow FSM: it reports the start, and the end on "win".
                        Levels.Put("huoyanshan", Levels.Room("a", "", Levels.Fsm("flow", "start",
                            Levels.State("start", new[] { Report("begin") }, "win", "end"), Levels.State("end", new[] { Report("completed") }))));
                        Host.Start();
                        // A one-by-one grid: the single room a is both start and end.
                        Levels.Level(1, 1, "a", "a", "a");
                        Levels.Enter(1);
                        // A pickup of item 1 worth 12 inside level 1-1; it shows up as CoinAdd
                        // with number=12 and status=1-1.
                        GameMessageBroker.Publish(GameEventType.Pickuped, new PickupInfo(GameManager.Instance.itemManager.GetItemEntity(1), 12, Vector2.one / 2));
                        Host.Run("wait 2");
                        // The flow FSM is a child object of the running room; "win" moves it to
                        // "end", which sends the completed report.
                        PlayMakerFSM.FindFsmOnGameObject(SceneDataMgr.GameScene.transform.Find("flow").gameObject, "flow").SendEvent("win");
                        Host.Run("wait 0.1");
                    }
                    // Sent after the level content is disposed; the log shows DiamondUse with
                    // number 5 (the sign of -5 dropped) and status 2.
                    GameManager.Instance.platformGateway.SendEvent("asset_changed", AssetType.DIAMOND, -5, Stastics.UpgradeTalent, 2);
                    GameManager.Instance.platformGateway.Pay("alipay", 3, (ok, code) => { paid = ok; answer = code; });
                });
                Assert.Equal(new[] {
                    "Pay.javaInit()", "Statistics.onBegin(1-1)", "Statistics.onCompleted(1-1)",
                    "Statistics.onEvent(CoinAdd, {number=12, status=1-1})", "Statistics.onEvent(DiamondAdd, {number=0, status=1-1})",
                    "Statistics.onEvent(EnegyAdd, {number=0, status=1-1})", "Statistics.onEvent(DiamondUse, {number=5, status=2})",
                    "Pay.doPay(alipay, com.zenbevik.natives.NativeCbListener, 3)" },
                    device.Split('\n').Where(l => l.StartsWith("[android] ")).Select(l => l.Substring(31).TrimEnd()).ToArray());
                Assert.False(paid);
                // The payment callback is answered with false and the code "unpaid".
                Assert.Equal("unpaid", answer);
            });
        }

        // What the player does around a scene placed by hand: the game's [RuntimeInitializeOnLoadMethod]s.
        static void Initialize()
        {
            // Both flag values are run, so every initializer the host groups under either one has
            // run before the scene is built by hand.
            Host.RunInitializers(true);
            Host.RunInitializers(false);
        }

        [Fact]
        public void UITestRunnerOpensTheSceneUIWhoseModuleButtonsOpenTheirScreens()
        {
            World.Run(() =>
            {
                Initialize();
                var menu = UnityEngine.Object.Instantiate(AssetBundleMgr.LoadAssetBundle<GameObject>("mainscreen", "MainScreen"));
                new GameObject("runner").AddComponent<UITestRunner>();
                PlayerLoop.RunFrame();
                Assert.Equal("UIRoot", menu.transform.parent.name);

                EventSystem.SimulateClick(menu.transform.Find("modules/LevelScreen").gameObject);
                var map = menu.GetComponentInChildren<LevelScreen>();
                // The level map opens as a child of the menu that owns the module button, not
                // under UIRoot.
                Assert.Same(menu.transform, map.transform.parent);
                Assert.Equal("levelOpen", map.transform.Find("chapters/level1").GetComponent<Image>().sprite.name);
            });
        }

        [Fact]
        public void SkinChangeTesterDressesTheNamedSlotsOrTheOthersFromTheSkin()
        {
            World.Run(() =>
            {
                // Two slots, weapon and body, and two skins that both hold attachments of the same
                // names, so only which skin's attachment a slot holds tells the outcome.
                const string skeleton = @"{""bones"": [{""name"": ""root""}],
                    ""slots"": [{""name"": ""weapon"", ""bone"": ""root"", ""attachment"": ""sword""}, {""name"": ""body"", ""bone"": ""root"", ""attachment"": ""body""}],
                    ""skins"": {""default"": {""weapon"": {""sword"": {}}, ""body"": {""body"": {}}}, ""fire"": {""weapon"": {""sword"": {}}, ""body"": {""body"": {}}}}}";
                // Runs the same prefab with reverse off and then on.
                foreach (var reverse in new[] { false, true })
                {
                    // JsonConvert.ToString turns the skeleton JSON into an escaped string value
                    // for the skeletonJSON field.
                    var prefab = (GameObject)AssetLoader.Load(@"{""name"": ""hero"", ""components"": [
                        {""type"": ""Spine.Unity.SkeletonAnimation"", ""skeletonDataAsset"": {""type"": ""Spine.Unity.SkeletonDataAsset"", ""skeletonJSON"": " + Newtonsoft.Json.JsonConvert.ToString(skeleton) + @"}},
                        {""type"": ""SkinChangeTester"", ""reverse"": " + (reverse ? "true" : "false") + @", ""slotNames"": [""weapon""], ""targetSkin"": ""fire""}]}");
                    var sk = UnityEngine.Object.Instantiate(prefab).GetComponent<SkeletonAnimation>().Skeleton;
                    var fire = sk.Data.FindSkin("fire");
                    // Slot 0 is weapon, the slot named in slotNames: it wears fire's sword only
                    // when reverse is off.
                    Assert.Equal(!reverse, sk.Slots.Items[0].Attachment == fire.GetAttachment(0, "sword"));
                    // Slot 1 is body, the slot not named: it wears fire's body only when reverse
                    // is on.
                    Assert.Equal(reverse, sk.Slots.Items[1].Attachment == fire.GetAttachment(1, "body"));
                }
            });
        }

        [Fact]
        public void SceneTestRunnerStartsTheBattleModuleOnTheRoomPlacedInItsScene()
        {
            World.Run(() =>
            {
                Initialize();
                // A tagged main camera is created before the runner's first frame.
                new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
                var room = AssetBundleMgr.LoadAssetBundle("huoyanshan", "room1");
                new GameObject("runner").AddComponent<SceneTestRunner>();
                PlayerLoop.RunFrame();
                Assert.NotNull(UIModuleMgr.GetModule<BattleUIModule>());
                // The runner adopts the room object already present rather than making a new one.
                Assert.Same(room, SceneDataMgr.GameScene.gameObject);
                Assert.Same(room.transform, SceneDataMgr.Player.transform.parent);
                // The player is placed as a child of that room and ends at world position (-6, 0,
                // 0).
                Assert.Equal(new Vector3(-6, 0, 0), SceneDataMgr.Player.transform.position);
            });
        }

        [Fact]
        public void DevMenuStoryButtonLoadsTheRoomNamedByTheDropdownAndOpensTheBattle()
        {
            World.Run(() =>
            {
                Host.Start();
                // Dropdown value 1 leads to room2, as the name check below shows.
                UIModuleMgr.OpenUIModule<MainScreenModule>().ui.levels.value = 1;
                Host.Run("click UIRoot/MainScreen(Clone)/StoryBtn");
                Host.Run("wait 0.5");
                var room = GameManager.Instance.GameSceneManager.current;
                Assert.Equal("room2(Clone)", room.name);
                // The room is put under GameManager/Root.
                Assert.Equal("GameManager/Root", room.transform.parent.parent.name + "/" + room.transform.parent.name);
                Assert.NotNull(UIModuleMgr.GetModule<BattleUIModule>());
                Assert.Null(UIModuleMgr.GetModule<MainScreenModule>());
                // After half a second the main screen module is closed and no loading screen
                // remains under UIRoot.
                Assert.Null(GameObject.Find("UIRoot/LoadingScreen(Clone)"));
            });
        }
    }
}
