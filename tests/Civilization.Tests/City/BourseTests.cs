using System;
using System.Collections.Generic;
using System.Threading;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.Tests.Assist;
using Civilization.Tests.March;
using Civilization.Tests.Welfare;
using Civilization.Tests.Support;
using Civilization.Tests.World;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.City
{
    /// <summary>
    /// The trade houses of the world map (job 9): with an army of the role's waiting at a house,
    /// the house's tile menu opens its dialogue, which leads to its bourse, with the routes to the
    /// other houses (a route taken sends the army on to the other house, where it waits for the
    /// role to pay for the goods), or to its exchange.
    /// </summary>
    [Collection("Game")]
    public class BourseTests
    {
        private const string Menu = "UICamera/RedeployPanel(Clone)/UI/SubGo/btns";
        private const string Dialog = "UICamera/CDialogPanel(Clone)";
        private const string Bourse = "UICamera/BoursePanel(Clone)";
        private const string Repay = "UICamera/BourseRepayPanel(Clone)";
        private const string Chooser = "UICamera/ChooseArmyPanel(Clone)/UI/BigArmyList";

        private readonly RunningGame game;

        public BourseTests(RunningGame game)
        {
            this.game = game;
        }

        private static int[] House(int row)
        {
            return new[] { ServerWorld.TradeHousePlaces[row, 0], ServerWorld.TradeHousePlaces[row, 1], ServerWorld.TradeHousePlaces[row, 2] };
        }

        /// <summary>
        /// The house's tile once its building shows, tapped, and the menu's button of the style.
        /// The trade buttons read the army's status and tile as the client holds them (they come
        /// after the task's state), so with an army given the tap waits for them.
        /// </summary>
        private void MenuButton(int[] house, int style, string army = null, ARMY_DYNAMIC_STATUS status = ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_TRADE_HOME_TO_SRC)
        {
            WorldMapManager.Instance.QueryRangInfo(house[1], house[2], true);
            Assert.True(game.FramesUntil(() => WorldMapManager.Instance.WorldBuild.GetBuildInfo((ushort)house[1], (ushort)house[2]) != null, 200));
            ArmyInfo info = null;
            Assert.True(army == null || game.FramesUntil(() => (info = API.DataService.Get<ArmyInfoService>().GetArmyInfoByUID(army)) != null
                && info.GetMoveStatus() == status && info.nCurPosX == house[1] && info.nCurPosY == house[2], 200), army + " held as " + Held(army));
            TileMenuTests.TapTile(house[1], house[2]);
            string text = "\"RedeployButton" + style + "\"";
            Assert.True(game.FramesUntil(() => game.Tree(Menu).Contains(text), 100), game.Tree(Menu));
            string[] buttons = game.Tree(Menu).Split("Button(Clone)");
            int index = Array.FindIndex(buttons, b => b.Contains(text)) - 1;
            game.Click(Menu + "/Button(Clone)[" + index + "]");
        }

        /// <summary>The status of the role's army as the client holds it.</summary>
        private static ARMY_DYNAMIC_STATUS Held(string uid)
        {
            ArmyInfo info = API.DataService.Get<ArmyInfoService>().GetArmyInfoByUID(uid);
            return info == null ? ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_NULL : info.GetMoveStatus();
        }

        /// <summary>
        /// A free hero of the role's of a kind, recruited at the tavern (107) when the role has
        /// none, its pool refreshed until it offers one.
        /// </summary>
        internal static ServerViewObj FreeHero(RunningGame game, ServerRole role, string kind)
        {
            ServerTable pool = role.Tables[ServerWorld.PUB_RECRUIT_REC];
            long silver = ServerWorld.CapitalOf(role, ServerWorld.CAPITAL_SILVER);
            ServerViewObj hero = null;
            for (int i = 0; i < 50 && (hero = game.Server.World.HeroesOf(role).Heroes.Find(h => h.GetString("Config") == kind && h.GetString("ArmyUID").Length == 0)) == null; i++)
            {
                WheelTests.SetSilver(role, 1000);
                VarStore card = pool.Rows.Find(r => r.GetString(1) == kind && r.GetShort(4) == 1);
                VarStore ask = VarStore.CreateVarStore();
                ask.AddInt(card == null ? 1 : 0);
                ask.AddInt(card == null ? 0 : card.GetShort(0));
                ask.AddInt(2);
                Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_PUB, ask);
                game.Frames(20);
            }
            // The role's silver as it was, for the tests after.
            WheelTests.SetSilver(role, silver);
            Assert.NotNull(hero);
            return hero;
        }

        /// <summary>
        /// The role's army of five heroes of five kinds, one a merchant: a hero whose policy
        /// reaches the merchant's learns the career from its card, and the heroes join the army
        /// formed at home, each in its slot (201, 1).
        /// </summary>
        private ServerViewObj MerchantArmy()
        {
            ServerViewObj army = MarchTests.ArmyAtHome(game);
            ServerRole role = MarchTests.Role(game);
            string uid = army.GetString("UniqueID");
            List<ServerViewObj> heroes = game.Server.World.HeroesOf(role).Heroes;
            Predicate<ServerViewObj> merchant = h => h.GetInt("AssistJob") == (int)HeroAssistDef.AssistJobType.AJT_MERCHANT;
            CareerTests.Merchant(game);
            for (int slot = 2; slot <= ServerWorld.ARMY_SLOTS; slot++)
            {
                List<ServerViewObj> inArmy = heroes.FindAll(h => h.GetString("ArmyUID") == uid);
                if (inArmy.Exists(h => h.GetInt("ArmyPos") == slot))
                    continue;
                string kind = Array.Find(new[] { "Hero1001", "Hero1002", "Hero1003", "Hero1004" }, k => !inArmy.Exists(h => h.GetString("Config") == k));
                ServerViewObj hero = inArmy.Exists(merchant) ? FreeHero(game, role, kind) : heroes.Find(merchant);
                MarchTests.AddHero(army.GetString("CityUID"), army, slot, hero);
                Assert.True(game.FramesUntil(() => hero.GetString("ArmyUID") == uid, 60), game.Log);
            }
            Assert.True(game.FramesUntil(() => API.DataService.Get<GeneralInfoService>().GetGeneralByArmyUID(uid).Count == ServerWorld.ARMY_SLOTS, 60));
            return army;
        }

        /// <summary>
        /// The role's merchant army waiting at the first trade house: the house's menu sends it
        /// (button 62) through the army chooser, which offers it for trade, and its confirmation.
        /// </summary>
        private ServerViewObj ArmyAtHouse()
        {
            ServerViewObj army = MerchantArmy();
            string uid = army.GetString("UniqueID");
            int[] house = House(0);
            MenuButton(house, 62);
            Assert.True(game.FramesUntil(() => game.Tree(Chooser).Contains("Cell(Clone)"), 100), game.Tree("UICamera"));
            int cell = Array.FindIndex(game.Tree(Chooser).Split("Cell(Clone)"), c => c.Contains("Click [button]\n")) - 1;
            game.Click(Chooser + "/Cell(Clone)[" + cell + "]/Click");
            Assert.True(game.FramesUntil(() => game.Tree(MarchTests.Sure).Contains("BtnSureChuZheng"), 100), game.Tree("UICamera"));
            game.Click(MarchTests.Sure + "/UI/SurePanel/BtnSureChuZheng2");
            Assert.True(game.FramesUntil(() => !game.Tree("UICamera").Contains("ChooseArmy"), 60), game.Tree("UICamera"));
            ArmyInfo info = null;
            Assert.True(game.FramesUntil(() => (info = API.DataService.Get<ArmyInfoService>().GetArmyInfoByUID(uid)) != null && info.nCurPosX == house[1] && info.nCurPosY == house[2]
                && info.GetMoveStatus() == ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_TRADE_HOME_TO_SRC, 6000));
            return army;
        }

        /// <summary>
        /// The house's exchange from its dialogue: crop for an item, within what is left of it
        /// today; the army is called home after.
        /// </summary>
        [Fact]
        public void TheTradeHousesExchangeGivesItsItemForCrop()
        {
            ServerViewObj army = ArmyAtHouse();
            ServerRole role = MarchTests.Role(game);
            int[] house = House(0);
            MenuButton(house, 63);
            Assert.True(game.FramesUntil(() => game.Tree(Dialog).Contains("UI_CDialog_TradeHouse_01"), 60), game.Tree("UICamera"));
            game.Click(Dialog + "/Mask");
            Assert.True(game.FramesUntil(() => game.Tree(Dialog).Contains("Cell(Clone)"), 60), game.Tree(Dialog));
            game.Click(Dialog + "/FF/DialogArea/Dialog/ChosenScroll/Cell(Clone)[1]/Button");
            string cell = "UICamera/TradeExchangePanel(Clone)/FF/Scroll/Cell(Clone)";
            Assert.True(game.FramesUntil(() => game.Tree(cell).Contains("BtnBuy [button]"), 100), game.Tree("UICamera"));
            long crop = ServerWorld.ResourceOf(role, 1);
            int count = role.Props.ContainsKey("TradeHouseExchangeCount") ? role.Props["TradeHouseExchangeCount"].GetInt() : 0;
            game.Click(cell + "/BtnBuy");
            Assert.True(game.FramesUntil(() => ServerWorld.ResourceOf(role, 1) == crop - 100, 60));
            Assert.True(game.FramesUntil(() => API.Role.TradeHouseExchangeCount == count + 1, 60));
            game.Click("UICamera/TradeExchangePanel(Clone)/Close");
            API.UIService.Close<CDialogPanelService>();
            API.UIService.Close<RedeployPanelService>();

            VarStore home = VarStore.CreateVarStore();
            home.AddInt(WorldSceneService.CS_SUB_MSG_GROUP_ARMY_RECRUIT);
            home.AddString(army.GetString("UniqueID"));
            home.AddInt(1);
            home.AddInt(house[1]);
            home.AddInt(house[2]);
            home.AddInt(house[1]);
            home.AddInt(house[2]);
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_MAP, home);
            Assert.True(game.FramesUntil(() => army.GetInt("MoveStatus") == ServerWorld.ARMY_IDLE, 2400));
        }

        [Fact]
        public void AnArmyAtATradeHouseTakesARouteOfItsBourse()
        {
            ServerViewObj army = ArmyAtHouse();
            string uid = army.GetString("UniqueID");
            int[] house = House(0);

            MenuButton(house, 63);
            Assert.True(game.FramesUntil(() => game.Tree(Dialog).Contains("UI_CDialog_TradeHouse_01"), 60), game.Tree("UICamera"));
            game.Click(Dialog + "/Mask");
            game.Click(Dialog + "/FF/DialogArea/Dialog/ChosenScroll/Cell(Clone)[0]/Button");
            Assert.True(game.FramesUntil(() => game.Tree(Bourse).Contains("TakeBtn"), 60), game.Tree("UICamera"));
            string bourse = game.Tree(Bourse);
            Assert.Contains("(" + ServerWorld.TradeHousePlaces[1, 1] + "," + ServerWorld.TradeHousePlaces[1, 2] + ")", bourse);
            game.Click(Bourse + "/FF/GPList/GPScroll/Cell(Clone)/TakeBtn");
            Assert.True(game.FramesUntil(() => game.Tree(MarchTests.Sure).Contains("BtnSureChuZheng2 [button]"), 100), game.Tree("UICamera"));
            game.Click(MarchTests.Sure + "/UI/SurePanel/BtnSureChuZheng2");
            Assert.True(game.FramesUntil(() => army.GetInt("MoveStatus") == (int)ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_TRADE_SRC_TO_DST, 100), game.Tree("UICamera"));

            // At the other house its goods wait for money: the fleet's goods at that house's price
            // come to more copper than the role holds, so the repay panel offers no payment, and
            // the task given up brings the army home.
            ServerTable tasks = MarchTests.Role(game).Tables[ServerWorld.TRADE_TASK_REC];
            Assert.True(game.FramesUntil(() => tasks.Rows.Count == 1 && tasks.Rows[0].GetInt(4) == (int)SearborneTradeDataService.TaskState.TH_TASK_STATE_NO_MONEY, 6000));
            Assert.True(game.FramesUntil(() => API.DataService.Get<SearborneTradeDataService>().tradeHouseTaskRecord.GetDataByArmyUID(uid).TaskState == SearborneTradeDataService.TaskState.TH_TASK_STATE_NO_MONEY, 30));
            MenuButton(House(1), 64, uid, ARMY_DYNAMIC_STATUS.ARMY_DYNAMIC_STATUS_TRADE_SRC_TO_DST);
            Assert.True(game.FramesUntil(() => game.Tree(Repay).Contains("GiveupBtn"), 60), game.Tree("UICamera"));
            Assert.Contains("PayBtn [button disabled]", game.Tree(Repay));
            game.Click(Repay + "/SubPanel/GiveupBtn");
            Assert.True(game.FramesUntil(() => tasks.Rows.Count == 0 && army.GetInt("MoveStatus") == ServerWorld.ARMY_IDLE, 6000));
            Assert.DoesNotContain("BourseRepayPanel(Clone)", game.Tree("UICamera"));
            API.UIService.Close<RedeployPanelService>();
        }

        /// <summary>
        /// A task whose fleet is back at its house is handed in from the bourse, which opens the
        /// equipment lottery, whose preview lists its items: a box opened for free gives an item,
        /// an opened box takes no second click, and the lottery closed ends the task while the army
        /// comes home.
        /// </summary>
        [Fact]
        public void AHandedInTaskOpensItsLotteryToItsReward()
        {
            ServerViewObj army = ArmyAtHouse();
            string uid = army.GetString("UniqueID");
            ServerRole role = MarchTests.Role(game);
            ServerTable tasks = role.Tables[ServerWorld.TRADE_TASK_REC];
            int[] house = House(0);
            VarStore take = VarStore.CreateVarStore();
            take.AddInt(1);
            take.AddInt(house[0]);
            take.AddString("route-" + house[0] + "-" + House(1)[0]);
            take.AddString(uid);
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_TRADE_HOUSE, take);
            // The task's fleet is back before the client, at its next frame, reads the route's
            // answer and sends the army on: that march then finds the task back and is refused, so
            // the army waits at its house. Hence a wait that runs no frames.
            Assert.True(SpinWait.SpinUntil(() => tasks.Rows.Count == 1, 5000));
            game.Server.World.TradeTaskBack(role, uid);
            SearborneTradeDataService trade = API.DataService.Get<SearborneTradeDataService>();
            Assert.True(game.FramesUntil(() => trade.tradeHouseTaskRecord.GetDataByArmyUID(uid)?.TaskState == SearborneTradeDataService.TaskState.TH_TASK_STATE_CAN_SUBMIT, 100));

            MenuButton(house, 63, uid);
            Assert.True(game.FramesUntil(() => game.Tree(Dialog).Contains("UI_CDialog_TradeHouse_01"), 60), game.Tree("UICamera"));
            game.Click(Dialog + "/Mask");
            game.Click(Dialog + "/FF/DialogArea/Dialog/ChosenScroll/Cell(Clone)[0]/Button");
            Assert.True(game.FramesUntil(() => game.Tree(Bourse).Contains("UI_Trade19"), 60), game.Tree("UICamera"));
            game.Click(Bourse + "/FF/GPList/GPScroll/Cell(Clone)/TakeBtn");
            string box = "UICamera/EquipLotteryPanel(Clone)/ItemScroll/Cell(Clone)[2]/Box";
            Assert.True(game.FramesUntil(() => game.Tree(box).Contains("Box") && tasks.Rows[0].GetInt(4) == (int)SearborneTradeDataService.TaskState.TH_TASK_STATE_CAN_GET_REWARD, 100), game.Tree("UICamera"));
            Assert.True(game.FramesUntil(() => game.Tree("UICamera/EquipLotteryPanel(Clone)/Tip").Contains("UI_Trade22"), 60));
            // Its preview lists the items of the house's drop group with their chances.
            game.Click("UICamera/EquipLotteryPanel(Clone)/btnTip");
            Assert.True(game.FramesUntil(() => game.Tree("UICamera/HeroDropCardsPanel(Clone)/PreviewScroll").Contains("Exp1001 [button]"), 60), game.Tree("UICamera"));
            Assert.Contains("Exp1002 [button]", game.Tree("UICamera/HeroDropCardsPanel(Clone)/PreviewScroll"));
            game.Click("UICamera/HeroDropCardsPanel(Clone)/UIFrame/btnClose");
            Assert.True(game.FramesUntil(() => !game.Tree("UICamera").Contains("HeroDropCardsPanel(Clone)"), 60), game.Tree("UICamera"));

            game.Click(box);
            Assert.True(game.FramesUntil(() => trade.tradeHouseTaskRecord.GetDataByArmyUID(uid).TaskIndexList.Contains(2), 100));
            Assert.Equal(1, tasks.Rows[0].GetInt(11));
            Assert.Contains(",1", tasks.Rows[0].GetString(16));
            long silver = ServerWorld.CapitalOf(role, 2);
            game.Frames(30);
            game.Click(box);
            game.Frames(30);
            Assert.Equal(new long[] { 1, silver }, new long[] { tasks.Rows[0].GetInt(11), ServerWorld.CapitalOf(role, 2) });

            game.Click("UICamera/EquipLotteryPanel(Clone)/Area/Close");
            Assert.True(game.FramesUntil(() => tasks.Rows.Count == 0 && army.GetInt("MoveStatus") == ServerWorld.ARMY_IDLE, 6000));
            Assert.DoesNotContain("EquipLotteryPanel(Clone)", game.Tree("UICamera"));
            API.UIService.Close<BoursePanelService>();
            API.UIService.Close<CDialogPanelService>();
            API.UIService.Close<RedeployPanelService>();
        }
    }
}
