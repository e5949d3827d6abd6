/*
 * Drives the running game through Host commands that click UI object paths, then checks the
 * details screen's texts, sprites and sliders and the managers' state behind them. Each test runs
 * inside World.Run and calls OpenDetails first. OpenDetails starts the host and clicks through the
 * first screen to the map's details button, and the path constants below only resolve after that.
 * OpenEquipPage switches to the equipment tab and waits for it. The last test passes one data
 * folder to two World.Run calls, so the second start reads what the first one saved.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

using static Game.Tests.Shown;

namespace Game.Tests
{
    /// <summary>
    /// The hero's details screen from the map: numbers, stat points and their reset, equipment and suit cards,
    /// and the saved progress behind them. First start: level 1, 5 points, 500 coins, the Huoyan suit worn.
    /// </summary>
    public class DetailsTests
    {
        /// <summary>
        /// Object paths as GameObject.Find sees them. Each later constant extends the one before,
        /// so a renamed screen needs changing only once, here.
        /// </summary>
        const string Map = "UIRoot/LevelScreen(Clone)";
        const string Details = Map + "/DetailsUI(Clone)";
        const string Props = Details + "/Pages/PropUI(Clone)";
        const string Equips = Details + "/Pages/EquipUI(Clone)";
        /// <summary>
        /// The suit entry under the equipment page's content. It only resolves after OpenEquipPage
        /// has shown that page.
        /// </summary>
        const string Suit = Equips + "/content/EquipItem(Clone)";

        /// <summary>
        /// Order matters here. Start boots the game, the first click leaves the initial screen for
        /// the map, and only then does the map's details button exist to be clicked.
        /// </summary>
        static void OpenDetails()
        {
            Host.Start();
            Host.Run("click UIRoot/Initialscreen(Clone)/bg");
            Host.Run("click " + Map + "/detailsBtn");
        }

        static void OpenEquipPage()
        {
            Host.Run("click " + Details + "/toggleGroup/equipToggle");
            // Waits 1.2 seconds so the equipment page has appeared before callers look up its
            // children.
            Host.Run("wait 1.2");
        }

        /// <summary>
        /// A stat's bar value equals the points spent on it, as the tests read it: 1 after one Plus
        /// and 2 after two.
        /// </summary>
        static float Bar(string stat) { return Go(Props + "/mainView/" + stat + "/ProgressBar").GetComponent<Slider>().value; }
        static void Plus(string stat) { Host.Run("click " + Props + "/mainView/" + stat + "/Btn"); }
        /// <summary>
        /// Coin count read straight from the item manager. The reset test checks the assets panel's
        /// text separately.
        /// </summary>
        static int Coins() { return GameManager.Instance.itemManager.GetAsset(AssetType.COIN); }

        [Fact]
        public void FirstStartShowsLevelHpAndTheDefaultEquipment()
        {
            World.Run(() =>
            {
                OpenDetails();
                Assert.Equal("等级: 1", Text(Details + "/levelText"));
                // 100 from the first heroProps row, 20 from the helmet, 30 from the armour.
                Assert.Equal("150/150", Text(Details + "/hpText"));
                // Attack shows 15 at first start. The plus test expects 17 after one point, so
                // each attack point adds 2 here.
                Assert.Contains("<color=white>15</color>", Text(Details + "/propsView/ATTACK/text"));
                Assert.Equal("huoyanHead", Sprite(Details + "/equipsView/HEAD/icon"));
                Assert.Equal("huoyanWeapon", Sprite(Details + "/equipsView/WEAPON/icon"));
                Assert.Equal("huoyanBody", Sprite(Details + "/equipsView/BODY/icon"));
                // Five unspent points at first start, the count that the plus and reset tests
                // spend from.
                Assert.Equal("5", Text(Props + "/pointBtn/pointText"));
            });
        }

        [Fact]
        public void PlusSpendsAPointUpToTheTableTopAndNothingWithoutPoints()
        {
            World.Run(() =>
            {
                OpenDetails();
                // One point in ATTACK moves the bar to 1, the point count from 5 to 4, and the
                // attack text from 15 to 17.
                Plus("ATTACK");
                Assert.Equal(1f, Bar("ATTACK"));
                Assert.Equal("4", Text(Props + "/pointBtn/pointText"));
                Assert.Contains("<color=white>17</color>", Text(Details + "/propsView/ATTACK/text"));

                // heroProps has 3 rows, so a stat takes 2 points at most: the third is refused and costs nothing.
                Plus("HP"); Plus("HP"); Plus("HP");
                // Two HP points take HP from 150 to 190, so each HP point adds 20 here.
                Assert.Equal(2f, Bar("HP"));
                Assert.Equal("190/190", Text(Details + "/hpText"));
                // 5 - 1 - 2 leaves 2 points, so the refused third HP click was not charged.
                Assert.Equal("2", Text(Props + "/pointBtn/pointText"));

                Plus("DEFENSE"); Plus("DEFENSE");
                Assert.Equal("0", Text(Props + "/pointBtn/pointText"));
                // With 0 points left the click is refused, and the bar, the count and the
                // manager's ATTACK value all stay where they were.
                Plus("ATTACK");
                Assert.Equal(1f, Bar("ATTACK"));
                Assert.Equal("0", Text(Props + "/pointBtn/pointText"));
                // propsManager keeps the spent count per stat, and it holds the same 1 that the
                // bar shows.
                Assert.Equal(1, GameManager.Instance.propsManager.GetProp(PropType.ATTACK));
            });
        }

        [Fact]
        public void ResetNeedsSpentPointsAndMoneyThenAConfirm()
        {
            World.Run(() =>
            {
                OpenDetails();
                // With nothing spent, reset opens no confirm box at all, even with 500 coins in
                // hand.
                Host.Run("click " + Props + "/resetBtn");
                Assert.Null(GameObject.Find("UIRoot/ConfirmBox(Clone)"));

                Plus("ATTACK"); Plus("HP");
                // 500 - 400 leaves 100 coins, below the 200 that the confirm text asks for.
                GameManager.Instance.itemManager.AddAsset(AssetType.COIN, -400);
                Host.Run("click " + Props + "/resetBtn");
                // Host.Screen holds the shown text. Too few coins gives a tip and no box, and
                // coins and points stay at 100 and 3.
                Assert.Contains("货币不足,无法重置属性点.", Host.Screen());
                Assert.Null(GameObject.Find("UIRoot/ConfirmBox(Clone)"));
                Assert.Equal(100, Coins());
                Assert.Equal("3", Text(Props + "/pointBtn/pointText"));

                // Back to 500 coins, so this time the confirm box opens and asks for 200.
                GameManager.Instance.itemManager.AddAsset(AssetType.COIN, 400);
                Host.Run("click " + Props + "/resetBtn");
                Assert.Contains("是否花费 200金币.重置所有属性点?", Host.Screen());
                // Cancel charges nothing and keeps the spent points.
                Host.Run("click UIRoot/ConfirmBox(Clone)/cancel");
                Assert.Equal(500, Coins());
                Assert.Equal(1f, Bar("ATTACK"));

                Host.Run("click " + Props + "/resetBtn");
                // Confirm charges 500 - 200 = 300 coins and returns all 5 points. Both bars go to
                // 0 and HP falls back to the 150 base.
                Host.Run("click UIRoot/ConfirmBox(Clone)/confirm");
                Assert.Equal(300, Coins());
                Assert.Equal("5", Text(Props + "/pointBtn/pointText"));
                Assert.Equal(0f, Bar("ATTACK"));
                Assert.Equal(0f, Bar("HP"));
                Assert.Equal("150/150", Text(Details + "/hpText"));
                // Map.Replace gives the assets panel, a sibling of the map under UIRoot. It also
                // shows 300, so the spend reaches that panel and not only the item manager.
                Assert.Equal("300", Text(Map.Replace("LevelScreen", "AssetsPanel") + "/coin"));
            });
        }

        [Fact]
        public void HoldingAStatShowsItsNameAtThePointerUntilReleased()
        {
            World.Run(() =>
            {
                OpenDetails();
                // Detail receives the pointer events directly through ExecuteEvents, with no real
                // input involved.
                var detail = Go(Props + "/mainView/DEFENSE/Detail");
                // The event has a null EventSystem. Only its position matters to the checks.
                var data = new PointerEventData(null) { position = new Vector2(700, 100) };
                ExecuteEvents.Execute<IPointerDownHandler>(detail, data, (h, d) => h.OnPointerDown((PointerEventData)d));
                // A short wait lets the popup build and size itself before it is read.
                Host.Run("wait 0.1");
                Assert.Equal("防御", Text("UIRoot/DetailsView(Clone)/bg/text"));
                var bg = (RectTransform)Go("UIRoot/DetailsView(Clone)/bg").transform;
                // bg is placed at the press position (700, 100) and sized to the text plus 10 on
                // each side, which is 20 per axis.
                Assert.Equal(new Vector3(700, 100, 0), bg.position);
                Assert.Equal(bg.sizeDelta, ((RectTransform)Go("UIRoot/DetailsView(Clone)/bg/text").transform).sizeDelta + new Vector2(20, 20));

                // Releasing with the same event data removes the popup.
                ExecuteEvents.Execute<IPointerUpHandler>(detail, data, (h, d) => h.OnPointerUp((PointerEventData)d));
                Host.Run("wait 0.1");
                Assert.Null(GameObject.Find("UIRoot/DetailsView(Clone)"));
            });
        }

        [Fact]
        public void PieceCardsShowTheirNameAndProps()
        {
            World.Run(() =>
            {
                OpenDetails();
                // Clicking a worn piece's icon opens its card on the map, outside the details
                // pages.
                Host.Run("click " + Details + "/equipsView/HEAD/icon");
                Assert.Equal("火焰头盔", Text(Map + "/EquipIntroUI(Clone)/equipName"));
                // The map card is closed first, so the card found next is the equipment page's
                // own.
                Host.Run("click " + Map + "/EquipIntroUI(Clone)/exitBtn");

                OpenEquipPage();
                Assert.Equal("火焰", Text(Suit + "/NameText"));
                // 3/3 means all three pieces of the suit are worn.
                Assert.Equal("3/3", Text(Suit + "/UnitText"));
                // A piece clicked in the suit row opens its card under Pages, a different path
                // from the map card above.
                Host.Run("click " + Suit + "/Equips/WEAPON");
                var card = Details + "/Pages/EquipIntroUI(Clone)";
                Assert.Equal("火焰之剑", Text(card + "/equipName"));
                Assert.Equal("武器", Text(card + "/equipType"));
                // GetComponentsInChildren returns the rows in hierarchy order, one Text per prop.
                // Each row ends with a space after its value.
                var rows = Go(card + "/propsView").GetComponentsInChildren<Text>();
                Assert.Equal(2, rows.Length);
                Assert.Equal("<color=#81c0bd>攻击</color>: <color=white>5</color> ", rows[0].text);
                Assert.Equal("<color=#81c0bd>暴击</color>: <color=white>10</color> ", rows[1].text);
            });
        }

        [Fact]
        public void SuitCardSaysWhetherTheSuitIsWornAndTheScreenFollowsUndressing()
        {
            World.Run(() =>
            {
                OpenDetails();
                OpenEquipPage();
                Host.Run("click " + Suit + "/IntroBtn");
                // With all three pieces worn, the suit card reports the suit as active.
                Assert.Equal("已激活", Text(Details + "/Pages/SuitUI(Clone)/introText"));
                Host.Run("click " + Details + "/Pages/SuitUI(Clone)/closeBtn");

                // Undressing 2001 through the item manager, without a click, still refreshes the
                // open screen. HP drops by the helmet's 20 to 130, and the HEAD icon shrinks to
                // zero size.
                GameManager.Instance.itemManager.SetEquipDressed(false, 2001);
                Assert.Equal("130/130", Text(Details + "/hpText"));
                Assert.Equal(Vector2.zero, ((RectTransform)Go(Details + "/equipsView/HEAD/icon").transform).sizeDelta);
                // Reopened, the suit card now shows the text asking for all 3 pieces.
                Host.Run("click " + Suit + "/IntroBtn");
                Assert.Equal("穿着全部3件火焰套装后激活", Text(Details + "/Pages/SuitUI(Clone)/introText"));
            });
        }

        [Fact]
        public void ProgressIsReadBackByTheNextStart()
        {
            // One folder serves both runs, so the second start loads what the first one saved.
            var dir = World.NewDataFolder();
            World.Run(() =>
            {
                OpenDetails();
                Plus("ATTACK");
                var props = GameManager.Instance.propsManager;
                // 100 to reach level 2, 50 more of its 200: one point per level gained.
                props.AddPlayerExperience(150);
                // 2003 is the armour. The second run shows no BODY sprite and 120 HP.
                GameManager.Instance.itemManager.SetEquipDressed(false, 2003);
                // 5 diamonds go on top of the 10 held at start, so 15 is read back.
                GameManager.Instance.itemManager.AddAsset(AssetType.DIAMOND, 5);
                // Battle items bought before any battle read their list.
                GameManager.Instance.itemManager.SetBattleItemNum(1002, 4);
            }, dir);
            World.Run(() =>
            {
                OpenDetails();
                Assert.Equal("等级: 2", Text(Details + "/levelText"));
                // The experience bar shows progress within level 2: 50 of 200 is 0.25.
                Assert.Equal(0.25f, Go(Details + "/expBar").GetComponent<Slider>().value);
                // 5 at start, minus 1 spent, plus 1 gained with level 2, leaves 5 shown.
                Assert.Equal("5", Text(Props + "/pointBtn/pointText"));
                Assert.Equal(1f, Bar("ATTACK"));
                // 100 + the helmet's 20: the armour was taken off.
                Assert.Equal("120/120", Text(Details + "/hpText"));
                // An empty BODY slot has a null sprite.
                Assert.Null(Go(Details + "/equipsView/BODY/icon").GetComponent<Image>().sprite);
                Assert.Equal("huoyanHead", Sprite(Details + "/equipsView/HEAD/icon"));
                Assert.Equal(15, GameManager.Instance.itemManager.GetAsset(AssetType.DIAMOND));
                // The armour that was taken off stays in the bag with a count of 1.
                Assert.Equal(1, GameManager.Instance.itemManager.GetItemEntity(2003).Count);
                // The worn helmet is the bag's one: its upgrade is the worn piece's.
                var items = GameManager.Instance.itemManager;
                items.ImproveEquip(items.GetItemEntity<EquipEntity>(2001));
                Assert.Equal(1, items.GetBodyEquip(EquipType.HEAD).Level);
                // Battle item 1002 keeps the count of 4, set before any battle, across the
                // restart.
                Assert.Equal(4, items.GetBattleItemNum(1002));
            }, dir);
        }
    }
}
