/*
 * Builds a one-room level whose monster FSM is put together as JSON, kills the monster by sending
 * an FSM event, and checks what lands in the scene. It then checks what touching each drop does,
 * and what reaches the item manager, the HUD and the written PlayerPrefs file. Each test calls
 * Level first inside Levels.Content, which registers the room and the player, starts the host and
 * enters the level. Table, where a test uses it, replaces the drop config after the level has
 * started and before Kill. Touch and Away move the player onto a drop or off to x -15, and Saved
 * reads counts back from disk.
 */
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

using static Game.Tests.Shown;

namespace Game.Tests
{
    /// <summary>
    /// Drops and pickups: a slain monster's loot by its drop table, coins and diamonds flying into the HUD's
    /// counters and the saved assets, potions giving their buff, equipment through its compare card, bag items.
    /// Level 1 is one room (Levels) with a monster of the config; on event "dead" its FSM runs DropItem, then DestroySelf.
    /// </summary>
    public class DropTests
    {
        /// <summary>
        /// The battle HUD, and the equipment card that opens under it while the player stands on
        /// equipment.
        /// </summary>
        const string Hud = "UIRoot/BattleUI(Clone)";
        const string Card = Hud + "/EquipShowUI(Clone)";

        static void Level(int monsterId, float x = 3, float y = 0)
        {
            // The FSM starts in init with the monster id. The dead state runs DropItem, then on
            // FINISHED moves to gone, which destroys the object.
            var monster = Levels.Fsm("main", "init",
                Levels.State("init", new[] { Levels.Action("MonsterInit", "{gameObject: {}, id: {Value: " + monsterId + "}}") }),
                Levels.State("dead", new[] { Levels.Action("DropItem", "{gameObject: {}}") }, "FINISHED", "gone"), Levels.State("gone", new[] { Levels.Action("DestroySelf") }));
            monster["name"] = "monster";
            // A global transition lets the dead event reach the dead state from any state, which
            // is how Kill ends the monster.
            monster["components"][0]["Fsm"]["GlobalTransitions"] = Levels.J("{a: [{EventName: 'dead', ToState: 'dead'}]}")["a"];
            // Each AddFirst puts its entry at the front, so the final order reverses these lines:
            // Transform, SkeletonAnimation, Avatar, BattleObject, Rigidbody2D, Monster, then the
            // FSM.
            var parts = (JArray)monster["components"];
            parts.AddFirst(Levels.J("{type: 'Monster', avatar: '#monster', battleObj: '#monster'}"));
            parts.AddFirst(Levels.J("{type: 'Rigidbody2D'}"));
            parts.AddFirst(Levels.J("{type: 'BattleObject'}"));
            parts.AddFirst(Levels.J("{type: 'Avatar', skel: '#monster', autoInitialize: true}"));
            parts.AddFirst(Levels.J("{type: 'Spine.Unity.SkeletonAnimation', skeletonDataAsset: '@player/PlayerSkeletonData'}"));
            // x and y place the monster, and with it the spot its drops scatter from. The default
            // is (3, 0).
            parts.AddFirst(Levels.J("{type: 'Transform', localPosition: [" + x + ", " + y + ", 0]}"));
            // Room a holds only the monster and is stored under huoyanshan.
            Levels.Put("huoyanshan", Levels.Room("a", "", monster));
            Levels.Put("player", Levels.Player());
            Host.Start();
            Levels.Level(1, 1, "a", "a", "a");
            // Entering level 1 builds the scene that Drops searches.
            Levels.Enter(1);
        }

        /// <summary>The monster dies; its drops have landed a second later.</summary>
        static void Kill()
        {
            // The FSM is found by its name, main, on the monster inside the cloned room. The event
            // carries it through dead to gone.
            PlayMakerFSM.FindFsmOnGameObject(GameObject.Find("a(Clone)/monster"), "main").SendEvent("dead");
            Host.Run("wait 1");
        }

        static GameObject[] Drops(string prefab)
        {
            // Matches the exact clone name, so "Coin" finds Coin(Clone). Without includeInactive,
            // only active objects are found.
            return SceneDataMgr.GameScene.GetComponentsInChildren<Transform>().Where(t => t.name == prefab + "(Clone)").Select(t => t.gameObject).ToArray();
        }

        static void Touch(GameObject drop)
        {
            // Moves the player onto the drop's local position so that the pickup triggers.
            Levels.MovePlayer(drop.transform.localPosition.x, drop.transform.localPosition.y);
        }

        /// <summary>
        /// Away also closes an open equipment card, as the equipment test checks.
        /// </summary>
        static void Away() { Levels.MovePlayer(-15, 0); }


        static int Saved(int itemId)
        {
            // Reads the file on disk. Each BagItem_<id> key holds a JSON string whose m_Count is
            // the saved count.
            var prefs = JObject.Parse(File.ReadAllText(Path.Combine(Application.persistentDataPath, "PlayerPrefs.json")));
            return (int)JObject.Parse((string)prefs["BagItem_" + itemId])["m_Count"];
        }

        static DropData.DropItem Drop(int id, int min, int max, float prop)
        {
            // prop is the item's chance to drop: 1 drops, and 0 drops nothing in the tests below.
            // The count runs from min up to max exclusive, so 7..8 gives 7 and 2..3 gives 2.
            return new DropData.DropItem { dropId = id, min = min, max = max, prop = prop };
        }

        /// <summary>Monster 1 (drop id 1) drops package 2 of group 1 whose props are {0, 1}.</summary>
        static void Table(params DropData.DropItem[] drops)
        {
            // Group 1 gives package 1 weight 0 and package 2 weight 1, so package 2 is rolled.
            // Package 1's 50 coins would show up only if the roll picked the wrong package.
            GameManager.Instance.config.dropData = new DropData
            {
                groups = new[] { new DropData.DropGroup { id = 1, props = new[] { 0f, 1f }, packages = new[] { 1, 2 } } },
                packages = new[] { new DropData.DropPackage { id = 1, drops = new[] { Drop(1, 50, 51, 1) } }, new DropData.DropPackage { id = 2, drops = drops } },
            };
        }

        [Fact]
        public void DropTableRollsItsPackageAndDoDropPlacesEachItemInsideTheNavMap()
        {
            World.Run(() =>
            {
                using (Levels.Content())
                {
                    // At the room's corner, so the drops' random spots fall outside the nav area and are pulled back in.
                    Level(1, 19.8f, -4.8f);
                    // This table gives 7 coins as one Coin drop, two potion Item drops, and no
                    // 3001 at chance 0.
                    Table(Drop(1, 7, 8, 1), Drop(101, 2, 3, 1), Drop(3001, 1, 2, 0));
                    Kill();
                    // The gone state has destroyed the monster within Kill's one-second wait.
                    Assert.Null(GameObject.Find("a(Clone)/monster"));
                    var coins = Drops("Coin");
                    var potions = Drops("Item");
                    Assert.Single(coins);
                    Assert.Equal(2, potions.Length);
                    Assert.All(potions, p => Assert.Equal("potionRage", p.GetComponent<SpriteRenderer>().sprite.name));
                    foreach (var drop in coins.Concat(potions))
                    {
                        // The position is printed on failure, to show where a drop landed off the
                        // nav area.
                        Assert.True(PolyNav2D.current.PointIsValid(drop.transform.position), drop.transform.position.ToString());
                        // A landed drop shows its shadow. Touching it hides the shadow and shows
                        // the amount.
                        Assert.True(drop.transform.Find("shadow").gameObject.activeSelf);
                    }

                    Touch(coins[0]);
                    // The picked coin shows +7, the amount set by the table.
                    Assert.Equal("+7", coins[0].GetComponentInChildren<TextMeshPro>().text);
                    Assert.False(coins[0].transform.Find("shadow").gameObject.activeSelf);
                }
            });
        }

        [Fact]
        public void CoinsOfASlainMonsterFlyIntoTheHudCounterAndTheSavedAssetsAndUntouchedOnesComeByThemselves()
        {
            World.Run(() =>
            {
                using (Levels.Content())
                {
                    // Monster 2 keeps the config's own drop table rather than Table: one coin
                    // worth 20 to 30 and one diamond.
                    Level(2);
                    var items = GameManager.Instance.itemManager;
                    int coins = items.GetAsset(AssetType.COIN), diamonds = items.GetAsset(AssetType.DIAMOND);
                    Kill();
                    // The diamond is set apart, so that touching the coin leaves it alone.
                    Drops("Diamond").Single().transform.localPosition = new Vector3(-5, 0, 0);
                    var coin = Drops("Coin").Single();
                    Touch(coin);
                    // The amount is read from the +n label by dropping the plus sign.
                    int n = int.Parse(coin.GetComponentInChildren<TextMeshPro>().text.Substring(1));
                    Assert.InRange(n, 20, 30);
                    // Touching does not credit the coin yet. The amount lands only when the flying
                    // coin arrives.
                    Assert.Equal(coins, items.GetAsset(AssetType.COIN));
                    Away();
                    // 1.5 s lets the coin fly to the HUD and be destroyed. A destroyed Unity
                    // object compares equal to null.
                    Host.Run("wait 1.5");
                    Assert.True(coin == null);
                    Assert.Equal(coins + n, items.GetAsset(AssetType.COIN));
                    Assert.Equal((coins + n).ToString(), Text(Hud + "/coin/num"));
                    Assert.Equal(coins + n, Saved(1));
                    var hud = UIModuleMgr.GetModule<BattleUIModule>();
                    // collectAssets counts this battle's pickups per asset, indexed by the
                    // AssetType value.
                    Assert.Equal(n, hud.collectAssets[(int)AssetType.COIN]);

                    // The diamond was never touched: it goes to its counter once its stay time is over.
                    Assert.Single(Drops("Diamond"));
                    // With Kill's 1 s and the 1.5 s above, this wait ends COIN_STAY_TIME + 1.3 s
                    // after the dead event, past the diamond's stay time.
                    Host.Run("wait " + (CustomVars.Instance.COIN_STAY_TIME - 1.2f));
                    Assert.Empty(Drops("Diamond"));
                    Assert.Equal(diamonds + 1, items.GetAsset(AssetType.DIAMOND));
                    Assert.Equal((diamonds + 1).ToString(), Text(Hud + "/diamond/num"));
                    Assert.Equal(diamonds + 1, Saved(2));
                    Assert.Equal(1, hud.collectAssets[(int)AssetType.DIAMOND]);
                }
            });
        }

        [Fact]
        public void PotionsGiveTheirBuffAndPlainItemsGoIntoTheBagOnePerTouch()
        {
            World.Run(() =>
            {
                using (Levels.Content())
                {
                    Level(1);
                    // One potion and two of item 3001, three Item drops in all.
                    Table(Drop(101, 1, 2, 1), Drop(3001, 2, 3, 1));
                    var hero = Player.current.battleObj;
                    int attack = hero.GetProp(PropType.ATTACK);
                    Kill();
                    Assert.Equal(3, Drops("Item").Length);
                    foreach (var drop in Drops("Item"))
                    {
                        // A drop may already be gone by its turn. A destroyed object compares
                        // equal to null, so the check skips it.
                        if (drop != null) Touch(drop);
                    }
                    Assert.Empty(Drops("Item"));
                    var buff = Assert.Single(Player.current.battleBuff.Buffs);
                    // Buff 205 is the one the potion gives, and attack rises above its value from
                    // before the kill.
                    Assert.Equal(205, buff.GetBuffData().id);
                    Assert.True(hero.GetProp(PropType.ATTACK) > attack);
                    // Each touch puts one 3001 into the bag: 2 in memory and 2 on disk.
                    Assert.Equal(2, GameManager.Instance.itemManager.GetItemEntity(3001).Count);
                    Assert.Equal(2, Saved(3001));
                }
            });
        }

        [Fact]
        public void EquipmentOpensItsCompareCardAndPickupDressesItAndDropsTheOldPiece()
        {
            World.Run(() =>
            {
                using (Levels.Content())
                {
                    Level(2);
                    var items = GameManager.Instance.itemManager;
                    // The worn HEAD is 2001, upgraded once here so that its level can be checked
                    // after it is dropped and picked back up.
                    Assert.Equal(2001, items.GetBodyEquip(EquipType.HEAD).id);
                    items.ImproveEquip(items.GetBodyEquip(EquipType.HEAD));
                    Kill();
                    // Monster 2's config drop includes one equipment Item, 2004.
                    var equip = Drops("Item").Single();
                    Touch(equip);
                    Assert.Equal("玄铁头盔", Text(Card + "/equipName"));
                    Assert.Equal("限制等级: 1", Text(Card + "/limitLevel"));
                    // The worn 火焰头盔 (HP 20, DEFENSE 3) against the new one (HP 30, ATTACK 2), per stat with its arrow.
                    var rows = GameObject.Find(Card + "/propsView").GetComponentsInChildren<Text>()
                        .Select(t => t.text.Replace("<color=#81c0bd>", "").Replace("<color=white>", "").Replace("</color>", "") + " "
                            + t.GetComponentInChildren<Image>().sprite.name).ToArray();
                    // Each row is stripped of its colour tags and joined with its arrow sprite's
                    // name, reading old -> new, with arrowUp on a gain and arrowDown on a loss.
                    Assert.Equal(new[] { "体力: 20-> 30 arrowUp", "攻击: 0-> 2 arrowUp", "防御: 3-> 0 arrowDown" }, rows);

                    Away();
                    // Leaving the drop closes the card without picking anything up.
                    Assert.Null(GameObject.Find(Card));
                    Touch(equip);
                    // Pickup happens through the card's button, not through the touch itself.
                    Host.Run("click " + Card + "/pickupBtn");
                    Assert.Null(GameObject.Find(Card));
                    Assert.Equal(2004, items.GetBodyEquip(EquipType.HEAD).id);
                    Assert.Equal(1, items.GetItemEntity(2004).Count);
                    Assert.Equal(1, Saved(2004));
                    // The worn pieces' ids are saved as one comma list, with the new helmet first.
                    Assert.Equal("2004,2002,2003", PlayerPrefs.GetString("BodyEquip"));

                    // The old piece falls by the player (touched only on a new entry), and touching it shows its own card.
                    Host.Run("wait 1");
                    // A second later, the picked-up drop has been destroyed.
                    Assert.True(equip == null);
                    Away();
                    // Moving Away and back gives the new entry that the old piece needs before its
                    // card opens.
                    Touch(Drops("Item").Single());
                    Assert.Equal("火焰头盔", Text(Card + "/equipName"));
                    // Picked up again, it is the one 火焰头盔 of the bag, at its upgrade level, and the dropped 2004 has left it.
                    Host.Run("click " + Card + "/pickupBtn");
                    Assert.Equal(1, Saved(2001));
                    Assert.Equal(1, items.GetItemEntity<EquipEntity>(2001).Level);
                    // The dropped 2004 stays in the saved prefs with a count of 0.
                    Assert.Equal(0, Saved(2004));
                }
            });
        }
    }
}
