/*
 * Drives the game's first screens through the test host. Each test runs inside World.Run and
 * starts the host, then taps objects and advances frames or seconds before checking which screens
 * exist and what they hold. OpenMap and OpenCard are the shared steps that reach the map and the
 * first level's card. Loaded probes the bundle manager without waiting, and Level picks map points
 * by their order in the hierarchy.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UniRx;
using Xunit;

using static Game.Tests.SceneKit;

namespace Game.Tests
{
    /// <summary>
    /// The first jobs a player meets: title, world map, level card, loading screen, quitting from the map.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void Boot_shows_the_title()
        {
            World.Run(() =>
            {
                Host.Start();
                Assert.NotNull(UnityEngine.Object.FindObjectOfType<InitialScreen>());
                Assert.Null(UnityEngine.Object.FindObjectOfType<LevelScreen>());
            });
        }

        [Fact]
        public void Title_tap_opens_the_map_with_the_first_level_open_and_the_second_locked()
        {
            World.Run(() =>
            {
                var map = OpenMap();
                Assert.Null(UnityEngine.Object.FindObjectOfType<InitialScreen>());
                // The first point's image index is 1 and the second's is 0, which the test name
                // reads as open and locked.
                Assert.Equal(1, Level(map, 0).GetComponent<AlterableImage>().Index);
                Assert.Equal(0, Level(map, 1).GetComponent<AlterableImage>().Index);
            });
        }

        [Fact]
        public void Tapping_the_first_level_opens_its_card_with_its_name()
        {
            World.Run(() =>
            {
                var card = OpenCard(OpenMap());
                Assert.Equal(GameManager.Instance.config.SceneConfigs[0].name, card.nameText.text);
            });
        }

        [Fact]
        public void Closing_the_card_gives_the_map_its_buttons_back()
        {
            World.Run(() =>
            {
                var map = OpenMap();
                var card = OpenCard(map);
                // While the card is open the map's details button is hidden, so closing the card
                // must bring it and the element button back.
                Assert.False(map.detailsBtn.gameObject.activeSelf);
                Click(card.closeBtn);
                Assert.Null(UnityEngine.Object.FindObjectOfType<LevelSelectUI>());
                Assert.True(map.detailsBtn.gameObject.activeSelf);
                Assert.True(map.elementBtn.gameObject.activeSelf);
            });
        }

        [Fact]
        public void Battle_shows_the_loading_screen_with_a_tip_and_loads_the_level_bundles()
        {
            World.Run(() =>
            {
                var card = OpenCard(OpenMap());
                EventSystem.SimulateClick(card.battleBtn.gameObject);
                var loading = UnityEngine.Object.FindObjectOfType<LoadingScreen>();
                Assert.Contains(loading.tipsText.text, GameManager.Instance.config.gameTips);
                // Two frames let the loading screen ask for its bundles before Loaded probes them.
                // Probing earlier would start the load from here, and the check would fail.
                Frames(2);
                Assert.All(new[] { "huoyanshan", "player", "audios" }, bundle => Assert.True(Loaded(bundle), bundle));
            });
        }

        [Fact]
        public void The_hero_walks_to_a_tapped_level_at_the_map_speed_and_then_opens_its_card()
        {
            World.Run(() =>
            {
                Host.Start();
                GameManager.Instance.config.SceneConfigs[0].Unlocked = true;
                Click(UnityEngine.Object.FindObjectOfType<InitialScreen>().bg);
                var map = UnityEngine.Object.FindObjectOfType<LevelScreen>();
                // Level 1 to level 2 is about 524 map units: 1.31 s at 400 a second.
                Click(Level(map, 1));
                // At 1.2 s the hero has not reached the 1.31 s mark, so no card may exist yet.
                Seconds(1.2f);
                Assert.Null(UnityEngine.Object.FindObjectOfType<LevelSelectUI>());
                // By 1.5 s in all, the walk is over: the hero stands on the point and the card
                // shows that level's name.
                Seconds(0.3f);
                Assert.Equal(Level(map, 1).transform.localPosition, map.player.transform.localPosition);
                Assert.Equal(GameManager.Instance.config.SceneConfigs[1].name, UnityEngine.Object.FindObjectOfType<LevelSelectUI>().nameText.text);
            });
        }

        [Fact]
        public void Escape_on_the_map_answered_no_keeps_the_map()
        {
            World.Run(() =>
            {
                OpenMap();
                var output = Shown.Output(() =>
                {
                    Input.PressKey(KeyCode.Escape);
                    Frames(1);
                    AndroidJavaClass.AnswerDialog(false);
                    Frames(1);
                });
                // The printed call name shows that Escape reached the native side.
                Assert.Contains("com.zenbevik.natives.Pay.onBackPressed", output);
                Assert.False(Application.quitRequested);
                Assert.NotNull(UnityEngine.Object.FindObjectOfType<LevelScreen>());
            });
        }

        static LevelScreen OpenMap()
        {
            Host.Start();
            Click(UnityEngine.Object.FindObjectOfType<InitialScreen>().bg);
            return UnityEngine.Object.FindObjectOfType<LevelScreen>();
        }

        static LevelSelectUI OpenCard(LevelScreen map)
        {
            Click(Level(map, 0));
            // Sixty frames give the tap time to end in an open card. FindObjectOfType returns null
            // if the card has not appeared, and later lines then fail on that null.
            Frames(60);
            return UnityEngine.Object.FindObjectOfType<LevelSelectUI>();
        }

        // A bundle already loaded is given at once; one not asked for yet would start loading now.
        static bool Loaded(string bundle)
        {
            bool given = false;
            // The callback runs before Subscribe returns only if the bundle is already loaded;
            // otherwise given stays false.
            AssetBundleMgr.LoadAssetBundleAsync(bundle).Subscribe(_ => given = true);
            return given;
        }

        static UIObject.LevelPoint Level(LevelScreen map, int index)
        {
            // Points come in hierarchy order, so index 0 is the first level. An index past the
            // last point throws.
            return map.chapters.GetComponentsInChildren<UIObject.LevelPoint>()[index];
        }
    }
}
