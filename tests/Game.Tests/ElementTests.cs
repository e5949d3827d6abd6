/*
 * Opens the element screen from the map through Host clicks, then drives its buttons with
 * SceneKit's Click. It checks the element config, the item manager's coins and diamonds, the tip
 * text and the statistics event line written to output. Each test starts through OpenElements.
 * OpenSkillPage builds on it by selecting the group's second toggle, and Slot and Drag work on the
 * page it returns. The loadout test shares a data folder between two starts, and the stone and
 * tips tests each build or drive a single component directly.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Xunit;
using Object = UnityEngine.Object;

using static Game.Tests.SceneKit;

namespace Game.Tests
{
    /// <summary>
    /// The element screen: element level upgrade, the talent tree and its window, the skill loadout page.
    /// </summary>
    public class ElementTests
    {
        [Fact]
        public void Element_upgrade_pays_and_raises_the_level_and_refuses_when_short_or_at_the_top()
        {
            World.Run(() =>
            {
                var ui = OpenElements();
                var items = GameManager.Instance.itemManager;
                var config = GameManager.Instance.propsManager.ElementConfig;
                // At level 0 the first cost row reads 100, and the attack row shows 0 with a gain
                // of 2 from the upgrade.
                Assert.Equal("100", Row(ui.costGo, 0));
                Assert.Equal("<color=#82bfbc>攻击 </color>0<color=#00ff00>↑2</color>", Row(ui.propGo, 1));

                // Output captures what the click logs, so the coin-spend event can be matched.
                var log = Shown.Output(() => Click(ui.upgradeBtn));
                Assert.Equal(1, config.elementLevel);
                // 500 - 100 leaves 400 coins.
                Assert.Equal(400, items.GetAsset(AssetType.COIN));
                Assert.EndsWith(" 1/3", ui.elementLevel.text);
                // At level 1 the second cost row's icon is diamond, so the next upgrade also costs
                // diamonds.
                Assert.Equal("diamond", ui.costGo.transform.GetChild(1).Find("Image").GetComponent<Image>().sprite.name);
                Assert.Contains("[android] com.zenbevik.natives.Statistics.onEvent(CoinUse, {number=100,", log);
                // Level 1 cost only coins, so no diamond event is logged.
                Assert.DoesNotContain("DiamondUse", log);

                // Adds the difference to reach exactly 50: 400 + (50 - 400) = 50.
                items.AddAsset(AssetType.COIN, 50 - items.GetAsset(AssetType.COIN));
                Click(ui.upgradeBtn);
                // Too short to pay, so the level, the 50 coins and the 10 diamonds all stay
                // unchanged and nothing is partly charged.
                Assert.Equal(1, config.elementLevel);
                Assert.Equal(50, items.GetAsset(AssetType.COIN));
                Assert.Equal(10, items.GetAsset(AssetType.DIAMOND));
                Assert.Equal("升级失败,消耗不足", Tip());

                // A second passes before the next click, so the tip read afterwards is the new
                // one.
                Host.Run("wait 1");
                // The last index of elementIncreases is the top level.
                config.elementLevel = config.elementIncreases.Length - 1;
                Click(ui.upgradeBtn);
                Assert.Equal(config.elementIncreases.Length - 1, config.elementLevel);
                Assert.Equal(50, items.GetAsset(AssetType.COIN));
                Assert.Equal("已经到顶级啦.", Tip());
                // Asked for at the top all the same, the upgrade changes nothing.
                GameManager.Instance.propsManager.IncreaseElement(null);
                Assert.Equal(config.elementIncreases.Length - 1, config.elementLevel);
            });
        }

        [Fact]
        public void Talent_window_upgrades_the_talent_and_opens_its_child_talent()
        {
            World.Run(() =>
            {
                var ui = OpenElements();
                var config = GameManager.Instance.propsManager.ElementConfig;
                // levels[i].transes[j] is talent j on tier i. Here that is the root talent, its
                // child, and a second tier-1 talent gated by element level.
                Transform root = ui.levels[0].transes[0], child = ui.levels[1].transes[0], gated = ui.levels[1].transes[1];
                // A locked talent's icon uses the material named grey.
                Assert.Equal("grey", child.Find("Icon").GetComponent<Image>().material.name);
                Click(child.GetComponent<Button>());
                // A locked child opens no window and tips that its parent talent is not unlocked.
                Assert.Null(Object.FindObjectOfType<ElementTalentWin>());
                Assert.Equal("前置天赋未解锁", Tip());

                Click(root.GetComponent<Button>());
                var win = Object.FindObjectOfType<ElementTalentWin>();
                Assert.Equal("烈焰之心", win.name.text);
                Assert.Equal("0/2", win.level.text);
                // Talent 1's first upgrade costs 50 coins, taking 500 to 450.
                Assert.Contains("onEvent(CoinUse, {number=50,", Shown.Output(() => Click(win.upgradeBtn)));
                Assert.Equal(1, config.GetElementTalent(1).talentLevel);
                Assert.Equal(450, GameManager.Instance.itemManager.GetAsset(AssetType.COIN));
                Assert.Equal("1/2", win.level.text);
                // The tree node's text follows the window without the screen being reopened.
                Assert.Equal("1/2", root.Find("Text").GetComponent<Text>().text);
                Assert.NotEqual("grey", child.Find("Icon").GetComponent<Image>().material.name);
                // Once upgraded, the root's line renderer turns magenta.
                Assert.Equal(Color.magenta, root.GetComponentInChildren<UILineRenderer>().color);
                Click(win.closeBtn);

                Host.Run("wait 1");
                Click(gated.GetComponent<Button>());
                Assert.Null(Object.FindObjectOfType<ElementTalentWin>());
                // The gated talent waits on element level 1, and the element level is still 0 in
                // this test.
                Assert.Equal("元素魔力达到1级后可解锁", Tip());
                Host.Run("wait 1");

                Click(child.GetComponent<Button>());
                win = Object.FindObjectOfType<ElementTalentWin>();
                Assert.Equal("炎爆", win.name.text);
                Click(win.upgradeBtn);
                Assert.Equal(1, config.GetElementTalent(2).talentLevel);
                Click(win.upgradeBtn);
                // Talent 2 stops at 1, and the second click is not charged. 450 - 370 = 80, so its
                // single upgrade cost 80.
                Assert.Equal(1, config.GetElementTalent(2).talentLevel);
                Assert.Equal(370, GameManager.Instance.itemManager.GetAsset(AssetType.COIN));
                Assert.Equal("升满啦,不能再升啦", Tip());
                // Asked for at the top all the same, the upgrade changes nothing.
                GameManager.Instance.propsManager.IncreaseElementTalent(2, null);
                Assert.Equal(1, config.GetElementTalent(2).talentLevel);
            });
        }

        [Fact]
        public void A_skill_dragged_onto_a_loaded_slot_stays_there_at_the_next_start()
        {
            var data = World.NewDataFolder();
            World.Run(() =>
            {
                var page = OpenSkillPage();
                // Drag's slot argument is a child position. The checks map it to the stored index
                // slots[i].
                var slots = CustomVars.Instance.ELEMENT_SLOT_INDEXS;
                // Dragging the third skill icon onto slot 1 loads nothing, so slot 1 stays 0.
                Drag(page, 2, 1);
                Assert.Equal(0, GameManager.Instance.propsManager.GetSkillLoaded(slots[1]));
                Drag(page, 0, 0);
                Assert.Equal(101, GameManager.Instance.propsManager.GetSkillLoaded(slots[0]));
                Drag(page, 1, 1);
                // Dropping 101, loaded in slot 0, onto slot 2 moves it there and empties slot 0,
                // so one skill sits in only one slot.
                Drag(page, 0, 2);
                Assert.Equal(0, GameManager.Instance.propsManager.GetSkillLoaded(slots[0]));
                Assert.Equal(102, GameManager.Instance.propsManager.GetSkillLoaded(slots[1]));
                Assert.Equal(101, GameManager.Instance.propsManager.GetSkillLoaded(slots[2]));
                // An empty slot's SkillItem is inactive, which is why Slot searches inactive
                // children too.
                Assert.False(Slot(page, 0).gameObject.activeSelf);
            }, data);
            World.Run(() =>
            {
                var page = OpenSkillPage();
                Assert.False(Slot(page, 0).gameObject.activeSelf);
                // After the restart, slot 1 still holds 102, slot 2 shows 101's icon, and slot 0
                // stays empty.
                Assert.Equal(102, Slot(page, 1).data.id);
                Assert.Equal("skillIcon101", Slot(page, 2).icon.sprite.name);
            }, data);
        }

        [Fact]
        public void A_slot_whose_skill_is_locked_again_opens_empty_and_the_other_slots_still_load()
        {
            World.Run(() =>
            {
                Host.Start();
                var slots = CustomVars.Instance.ELEMENT_SLOT_INDEXS;
                // 103 needs 50 of item 3, which the player no longer holds.
                GameManager.Instance.propsManager.LoadSkill(slots[0], 103);
                GameManager.Instance.propsManager.LoadSkill(slots[1], 102);
                var page = OpenSkillPage();
                // The slot holding the locked skill opens with no data, while slot 1 still loads
                // 102.
                Assert.Null(Slot(page, 0).data);
                Assert.Equal(102, Slot(page, 1).data.id);
            });
        }

        [Fact]
        public void Picking_a_stone_saves_it_for_the_skill_shown_and_not_for_one_shown_before()
        {
            World.Run(() =>
            {
                const string stone = "{name: 's', components: [{type: 'Image'}, {type: 'Toggle'}], children: [{name: 'Text', components: [{type: 'Text'}]}]}";
                var ui = Make("{name: 'StoneSelectUI', components: [{type: 'StoneSelectUI', stones: '#stones', selectImg: '#mark', closeBtn: '#close'}], " +
                    "children: [{name: 'stones', children: [" + stone + ", " + stone + "]}, {name: 'mark'}, {name: 'close', components: [{type: 'Button'}]}]}").GetComponent<StoneSelectUI>();
                // Both SkillInfo objects share one data object with two stones.
                var data = new SkillDataObsolete { stones = new[] { new StoneData(), new StoneData() } };
                SkillInfo first = new SkillInfo(1, data), second = new SkillInfo(2, data);
                // Two null sprites, one per stone.
                ui.Sprites = new Sprite[2];
                ui.Skill = first;
                // Showing second after first must retarget the toggles, so the click below reaches
                // second only.
                ui.Skill = second;
                // The click on stone index 1 stores 1 on second, and first keeps 0.
                Click(ui.transform.Find("stones").GetChild(1).GetComponent<Toggle>());
                Assert.Equal(1, second.SelectStone);
                Assert.Equal(0, first.SelectStone);
            });
        }

        [Fact]
        public void Tips_asked_for_after_the_last_one_started_all_show_in_turn()
        {
            World.Run(() =>
            {
                Host.Start();
                // a shows first. b and c, asked for half a second later, queue up behind it.
                UIMgr.LoadUI<TipsUI>().ShowTips("a");
                Seconds(0.5f);
                UIMgr.LoadUI<TipsUI>().ShowTips("b");
                UIMgr.LoadUI<TipsUI>().ShowTips("c");
                Seconds(0.5f);
                // At 1.0 s after a, b is on screen. At 1.4 s, c has replaced it.
                Assert.Equal("b", Tip());
                Seconds(0.4f);
                Assert.Equal("c", Tip());
            });
        }

        static ElementUI OpenElements()
        {
            Host.Start();
            Host.Run("click UIRoot/Initialscreen(Clone)/bg");
            // Reaches the element screen the same way the details tests reach the map, then uses
            // the map's element button.
            Host.Run("click UIRoot/LevelScreen(Clone)/elementBtn");
            return Object.FindObjectOfType<ElementUI>();
        }

        static ElementSkillUI OpenSkillPage()
        {
            // Toggle 1 of the group is the skill page.
            Click(OpenElements().toggleGroup.GetChild(1).GetComponent<Toggle>());
            return Object.FindObjectOfType<ElementSkillUI>();
        }

        static SkillItem Slot(ElementSkillUI page, int i)
        {
            // true includes inactive SkillItems, which empty slots have.
            return page.loadedGo.transform.GetChild(i).GetComponentInChildren<SkillItem>(true);
        }

        // Drags the icon of skill `skill` onto loaded slot `slot`, by their screen positions.
        static void Drag(ElementSkillUI page, int skill, int slot)
        {
            var icon = page.skillGo.transform.GetChild(skill).GetChild(0);
            // The drag vector is the slot's position minus the icon's, so the icon ends on the
            // slot. A frame is then run so the drop gets handled.
            EventSystem.SimulateDrag(icon.gameObject, page.loadedGo.transform.GetChild(slot).position - icon.position);
            PlayerLoop.RunFrame();
        }

        static string Row(GameObject rows, int i)
        {
            return rows.transform.GetChild(i).Find("Text").GetComponent<Text>().text;
        }

        // The newest tip on screen.
        static string Tip()
        {
            var tips = Object.FindObjectOfType<TipsUI>();
            // The last Text child is taken as the newest tip. The result is null when no TipsUI
            // exists.
            return tips == null ? null : tips.GetComponentsInChildren<Text>().Last().text;
        }
    }
}
