using System;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic;
using Civilization.GameLogic.Service;
using Civilization.Tests.Support;
using GameServerStandIn;
using Xunit;

namespace Civilization.Tests.City
{
    /// <summary>
    /// What the city's buildings sell and buy: taxation at once for silver, forced collection,
    /// the district unlock, the trade houses and the pub, as the player taps them.
    /// </summary>
    [Collection("Game")]
    public class CityTradeTests : CityTestsBase
    {
        public CityTradeTests(RunningGame game)
            : base(game)
        {
        }

        private const string Taxation = "UICamera/FreeTaxationPanel(Clone)/";
        private const string Yes = "UICamera/MessagePanel(Clone)/hideNode/Bg/Yes";

        private const string Impress = "UICamera/ImpressResPanel(Clone)/";

        /// <summary>
        /// The taxation office's forced collection: the panel shows the quarter of the city's crop
        /// yield that the server gives; the free one starts its wait, and the next one costs silver.
        /// </summary>
        [Fact]
        public void ForcedCollectionFromTheTaxationOffice()
        {
            EnterCity();
            ServerCity city = game.Server.World.CityOf(Role);
            string menu = TapBuilding("Build_12_1");
            game.Run("click " + BuildFunc + FuncPath(menu, 16) + "/Bg");
            Assert.True(game.FramesUntil(() => game.Tree(Impress + "FF").Contains("txtGainNum"), 30), game.Tree("UICamera"));
            long gain = (ServerWorld.Yield(city, 1) + ServerWorld.FORCE_DIVISOR - 1) / ServerWorld.FORCE_DIVISOR;
            string food = Impress + "FF/ResChoose/Ali/TabFood";
            Assert.Contains("txtGainNum \"" + gain + "\"", game.Tree(food));
            Assert.Contains("txtYieldNum \"" + ServerWorld.BaseYield[0] + "\"", game.Tree(food));

            int count = Role.Props["ForceCollectCount"].GetInt();
            int cost = ServerWorld.ForceCost(Role);
            long crop = ServerWorld.ResourceOf(Role, 1);
            long silver = ServerWorld.CapitalOf(Role, ServerWorld.CAPITAL_SILVER);
            string button = cost == 0 ? "SureButton" : count < ServerWorld.FORCE_FREE ? "NowButton" : "ImportButton";
            Assert.Contains(button, game.Tree(Impress + "FF"));
            game.Run("click " + Impress + "FF/" + button);
            if (cost > 0)
            {
                Assert.True(game.FramesUntil(() => game.Tree("UICamera/MessagePanel(Clone)").Contains("Yes"), 30));
                game.Run("click " + Yes);
            }
            Assert.True(game.FramesUntil(() => Role.Props["ForceCollectCount"].GetInt() == count + 1, 60), game.Log.Substring(Math.Max(0, game.Log.Length - 3000)));
            Assert.Equal(crop + gain, ServerWorld.ResourceOf(Role, 1));
            Assert.Equal(silver - cost, ServerWorld.CapitalOf(Role, ServerWorld.CAPITAL_SILVER));
            Assert.True(Role.Props["NextForceCollectTime"].GetInt64() > ServerWorld.Now());
            // Within the wait, the next one is offered for silver.
            Assert.True(game.FramesUntil(() => !game.Tree(Impress + "FF").Contains("SureButton"), 30));
            game.Run("click " + Impress + "Frame/btnClose");
            game.Frames(2);
            Assert.DoesNotContain("ImpressResPanel", game.Tree("UICamera"));
        }

        /// <summary>
        /// A new role's two free forced collections, the second taken at once for silver within the
        /// first one's wait: the next one is an import, and stays one when that wait has run out.
        /// </summary>
        [Fact]
        public void AfterTheLastFreeCollectionTheWaitsEndOffersNoFreeOne()
        {
            game.EnterGame("collector", "collector-pw", "Collector");
            Assert.True(game.FramesUntil(() => game.Tree("UICamera/MainPanel(Clone)/RightBottomPart").Contains("CityButton") && !game.Tree("UICamera").Contains("LoadingPanel(Clone)"), 600));
            game.Run("click UICamera/MainPanel(Clone)/RightBottomPart/CityButton");
            Assert.True(game.FramesUntil(() => game.Tree("BuildRoot").Contains("Build_12_"), 300), game.Tree(""));
            ServerRole role = game.Server.World.FindAccount("collector").Roles[0];
            string menu = TapBuilding("Build_12_1");
            game.Run("click " + BuildFunc + FuncPath(menu, 16) + "/Bg");
            Assert.True(game.FramesUntil(() => game.Tree(Impress + "FF").Contains("SureButton"), 30), game.Tree("UICamera"));

            game.Run("click " + Impress + "FF/SureButton");
            Assert.True(game.FramesUntil(() => role.Props["ForceCollectCount"].GetInt() == 1 && game.Tree(Impress + "FF").Contains("NowButton"), 60));
            game.Run("click " + Impress + "FF/NowButton");
            Assert.True(game.FramesUntil(() => game.Tree("UICamera/MessagePanel(Clone)").Contains("Yes"), 30));
            game.Run("click " + Yes);
            Assert.True(game.FramesUntil(() => role.Props["ForceCollectCount"].GetInt() == ServerWorld.FORCE_FREE && game.Tree(Impress + "FF").Contains("ImportButton"), 60));

            // The first one's wait runs out, its countdown ticking once a second.
            for (int i = 0; i < ServerWorld.FORCE_WAIT_SECONDS + 5; i++)
                game.Host.Frame(1.5f);
            game.Frames(2);
            string buttons = game.Tree(Impress + "FF");
            Assert.Contains("ImportButton", buttons);
            Assert.DoesNotContain("SureButton", buttons);
            game.Run("click " + Impress + "Frame/btnClose");
            game.Frames(2);
        }

        [Fact]
        public void TaxationAtOnceForSilverWhileTheFreeOneWaits()
        {
            EnterCity();
            ServerTable taken = Role.Tables[ServerWorld.TAXATION_REC];
            string menu = TapBuilding("Build_12_1");
            game.Run("click " + BuildFunc + FuncPath(menu, 8) + "/Bg");
            Assert.True(game.FramesUntil(() => game.Tree(Taxation + "FF").Contains("Button"), 30), game.Tree(Taxation.TrimEnd('/')));
            if (game.Tree(Taxation + "FF").Contains("FreeButton"))
            {
                int before = taken.Rows.Count;
                game.Run("click " + Taxation + "FF/Free/FreeButton");
                Assert.True(game.FramesUntil(() => taken.Rows.Count == before + 1, 60));
            }
            Assert.True(game.FramesUntil(() => game.Tree(Taxation + "FF").Contains("CostButton"), 30));
            int count = taken.Rows.Count;
            long silver = ServerWorld.CapitalOf(Role, ServerWorld.CAPITAL_SILVER);
            long next = Role.Props["NextTaxationTime"].GetInt64();

            game.Run("click " + Taxation + "FF/Cost/CostButton");
            Assert.True(game.FramesUntil(() => game.Tree("UICamera/MessagePanel(Clone)").Contains("Yes"), 30));
            game.Run("click " + Yes);
            Assert.True(game.FramesUntil(() => taken.Rows.Count == count + 1, 60));
            Assert.Equal(silver - ServerWorld.TAX_NOW_COST, ServerWorld.CapitalOf(Role, ServerWorld.CAPITAL_SILVER));
            Assert.Equal(next, Role.Props["NextTaxationTime"].GetInt64());
            int amount = taken.Rows[count].GetInt(0);
            Assert.True(game.FramesUntil(() => game.Tree(Taxation.TrimEnd('/')).Contains("\"" + amount + "\""), 30), game.Tree(Taxation.TrimEnd('/')));
            game.Run("click " + Taxation + "Close");
        }

        private const string ResTrade = "UICamera/ResTradePanel(Clone)/FF/";

        /// <summary>
        /// The market's resource exchange: crop given for wood at the role's rate.
        /// </summary>
        [Fact]
        public void ExchangeCropForWoodAtTheMarket()
        {
            EnterCity();
            long crop = ServerWorld.ResourceOf(Role, 1);
            long wood = ServerWorld.ResourceOf(Role, 2);
            string menu = TapBuilding("Build_13_1");
            game.Run("click " + BuildFunc + FuncPath(menu, 15) + "/Bg");
            Assert.True(game.FramesUntil(() => game.Tree(ResTrade + "ResSelecetion").Contains("TabFood"), 30), game.Tree("UICamera"));
            Assert.Contains("txtResNum \"" + crop + "\"", game.Tree(ResTrade + "ResSelecetion/OriTab/TabFood"));
            game.Run("click " + ResTrade + "ResSelecetion/OriTab/TabFood");
            game.Run("click " + ResTrade + "ResSelecetion/DesTab/TabWood");
            game.Run("type " + ResTrade + "DownArea/InputField 100");
            game.Frames(2);
            long gain = 100 * ServerWorld.MARKET_RATIO / 100;
            Assert.Contains("txtGetResNum \"" + gain + "\"", game.Tree(ResTrade + "DownArea"));
            game.Run("click " + ResTrade + "DownArea/SureButton");
            Assert.True(game.FramesUntil(() => ServerWorld.ResourceOf(Role, 2) == wood + gain, 60), game.Tree("UICamera"));
            Assert.Equal(crop - 100, ServerWorld.ResourceOf(Role, 1));
            Assert.True(game.FramesUntil(() => game.Tree(ResTrade + "ResSelecetion/OriTab/TabWood").Contains("\"" + (wood + gain) + "\""), 30));
            game.Run("click UICamera/ResTradePanel(Clone)/btnClose");
            game.Frames(2);
            Assert.DoesNotContain("ResTradePanel", game.Tree("UICamera"));
        }

        /// <summary>
        /// The market's resource exchange: the crop chosen to give cannot be chosen to take as
        /// well; the player is told so and nothing is chosen to take.
        /// </summary>
        [Fact]
        public void TheResourceGivenCannotBeTakenAsWell()
        {
            EnterCity();
            string menu = TapBuilding("Build_13_1");
            game.Run("click " + BuildFunc + FuncPath(menu, 15) + "/Bg");
            Assert.True(game.FramesUntil(() => game.Tree(ResTrade + "ResSelecetion").Contains("TabFood"), 30), game.Tree("UICamera"));
            game.Run("click " + ResTrade + "ResSelecetion/OriTab/TabFood");
            Assert.Contains("imgSelected", game.Tree(ResTrade + "ResSelecetion/OriTab/TabFood"));
            game.Run("click " + ResTrade + "ResSelecetion/DesTab/TabFood");
            Assert.True(game.FramesUntil(() => game.Tree("UICamera").Contains("ui_resTrade_cannotSame"), 30), game.Tree("UICamera"));
            Assert.DoesNotContain("imgSelected", game.Tree(ResTrade + "ResSelecetion/DesTab"));
            game.Run("click UICamera/ResTradePanel(Clone)/btnClose");
            game.Frames(2);
            Assert.DoesNotContain("ResTradePanel", game.Tree("UICamera"));
        }

        private const string Market = "UICamera/MarketPanel(Clone)/";

        /// <summary>
        /// The black market: goods bought from the market's menu, then a free refresh of the goods.
        /// </summary>
        [Fact]
        public void BuyGoodsAtTheBlackMarketThenRefreshThem()
        {
            EnterCity();
            ServerCity city = game.Server.World.CityOf(Role);
            string menu = TapBuilding("Build_13_1");
            game.Run("click " + BuildFunc + FuncPath(menu, 9) + "/Bg");
            Assert.True(game.FramesUntil(() => game.Tree(Market + "FF/OpenPart").Contains("BuyBtn"), 30), game.Tree("UICamera"));
            int slot = city.Market.FindIndex(m => m[1] == 0);
            int goods = 0;
            while (ServerWorld.MarketGoods[goods, 0] != city.Market[slot][0])
                goods++;
            int got = ServerWorld.MarketGoods[goods, 2], paid = ServerWorld.MarketGoods[goods, 4];
            long gotBefore = ServerWorld.ResourceOf(Role, got);
            long paidBefore = paid == 0 ? ServerWorld.CapitalOf(Role, ServerWorld.CAPITAL_SILVER) : ServerWorld.ResourceOf(Role, paid);
            string cell = Market + "FF/OpenPart/LoopVerticalScrollRect/Cell(Clone)[" + slot + "]";
            Assert.Contains("CostNum \"" + ServerWorld.MarketGoods[goods, 5] + "\"", game.Tree(cell));
            game.Run("click " + cell + "/BuyBtn");
            game.Run("click " + Market + "ConfirmPurchasePanel/Info/CButton");
            Assert.True(game.FramesUntil(() => city.Market[slot][1] == 1, 60), game.Tree(Market.TrimEnd('/')));
            Assert.Equal(gotBefore + ServerWorld.MarketGoods[goods, 3] - (got == paid ? ServerWorld.MarketGoods[goods, 5] : 0), ServerWorld.ResourceOf(Role, got));
            long paidAfter = paid == 0 ? ServerWorld.CapitalOf(Role, ServerWorld.CAPITAL_SILVER) : ServerWorld.ResourceOf(Role, paid);
            Assert.Equal(paidBefore - ServerWorld.MarketGoods[goods, 5], paidAfter);
            Assert.True(game.FramesUntil(() => game.Tree(cell).Contains("CostNum \"UIMarketPanel001\""), 30), game.Tree(cell));

            // The first refresh is free; the next one's price shows.
            int refresh = city.MarketRefresh;
            game.Run("click " + Market + "FF/OpenPart/CButton");
            Assert.True(game.FramesUntil(() => city.MarketRefresh == refresh + 1, 60));
            Assert.DoesNotContain(city.Market, m => m[1] == 1);
            Assert.True(game.FramesUntil(() => !game.Tree(Market + "FF/OpenPart").Contains("UIMarketPanel001"), 30));
            game.Run("click " + Market + "Close");
            game.Frames(2);
            Assert.DoesNotContain("MarketPanel", game.Tree("UICamera"));
        }

        private const string SeaTrade = "UICamera/SeaborneTradePanel(Clone)/";

        /// <summary>
        /// The shipyard's sea trade: the trade houses' routes with the tasks they offer; a route's
        /// button sets off for its trade house and closes the panel.
        /// </summary>
        [Fact]
        public void SeaTradeRoutesFromTheShipyard()
        {
            EnterCity();
            string menu = TapBuilding("Build_55_1");
            game.Run("click " + BuildFunc + FuncPath(menu, 20) + "/Bg");
            string list = SeaTrade + "FF/GPList/GPScroll";
            Assert.True(game.FramesUntil(() => game.Tree(list).Contains("BtnFun"), 60), game.Tree("UICamera"));
            Assert.Equal(ServerWorld.TradeHouses.GetLength(0), game.Tree(list).Split("Cell(Clone)").Length - 1);
            SearborneTradeDataService data = API.DataService.Get<SearborneTradeDataService>();
            Assert.Equal(ServerWorld.SEA_TRADE_DAILY, data.mInnerTradeData.maxCount);
            Assert.Equal(ServerWorld.TradeHouses[0, 1], data.mInnerTradeData.perDataList[0].remainCount);
            game.Run("click " + list + "/Cell(Clone)/BtnFun");
            Assert.True(game.FramesUntil(() => !game.Tree("UICamera").Contains("SeaborneTradePanel(Clone)"), 30));
        }

        private static void Send(int msg, params object[] values)
        {
            VarStore args = VarStore.CreateVarStore();
            foreach (object value in values)
            {
                if (value is long)
                    args.AddInt64((long)value);
                else
                    args.AddInt((int)value);
            }
            Helper.Net.SendCustom(msg, args);
        }

        /// <summary>
        /// What the role can't pay for, sent as the panels send it: more crop than it holds for
        /// the exchange, and, with no silver, taxation at once and a forced collection that costs.
        /// </summary>
        [Fact]
        public void NoTradeTheRoleCannotPayFor()
        {
            EnterCity();
            long crop = ServerWorld.ResourceOf(Role, 1);
            long wood = ServerWorld.ResourceOf(Role, 2);
            game.Refused(ServerWorld.ERROR_RESOURCE_LACK, () => Send(ClientMsgDefine.CLIENT_CUSTOMMSG_MARKET, 3, 1, crop + 1, 2));
            Assert.Equal(crop, ServerWorld.ResourceOf(Role, 1));
            Assert.Equal(wood, ServerWorld.ResourceOf(Role, 2));

            ServerTable capital = Role.Tables[ServerWorld.CAPITAL_REC];
            int row = capital.Rows.FindIndex(r => r.GetInt(0) == ServerWorld.CAPITAL_SILVER);
            VarStore silver = capital.Rows[row];
            VarStore none = VarStore.CreateVarStore();
            none.AddInt(ServerWorld.CAPITAL_SILVER);
            none.AddString(silver.GetString(1));
            none.AddInt64(0L);
            capital.Rows[row] = none;
            try
            {
                int taxes = Role.Tables[ServerWorld.TAXATION_REC].Rows.Count;
                game.Refused(ServerWorld.ERROR_RESOURCE_LACK, () => Send(ClientMsgDefine.CLIENT_CUSTOMMSG_TAXATION, 1, 2));
                Assert.Equal(taxes, Role.Tables[ServerWorld.TAXATION_REC].Rows.Count);

                // Within the free one's wait, the forced collection costs silver.
                IVar wait = Role.Props["NextForceCollectTime"];
                Role.SetProp("NextForceCollectTime", VAR_TYPE.VAR_TYPE_INT64, ServerWorld.Now() + 600);
                try
                {
                    int forced = Role.Props["ForceCollectCount"].GetInt();
                    Assert.NotEqual(0, ServerWorld.ForceCost(Role));
                    game.Refused(ServerWorld.ERROR_RESOURCE_LACK, () => Send(ClientMsgDefine.CLIENT_CUSTOMMSG_AREA_UNLOCK, 2, 1));
                    Assert.Equal(forced, Role.Props["ForceCollectCount"].GetInt());
                    Assert.Equal(crop, ServerWorld.ResourceOf(Role, 1));
                }
                finally
                {
                    Role.Props["NextForceCollectTime"] = wait;
                }
            }
            finally
            {
                capital.Rows[row] = silver;
            }
        }
    }
}
