/*
 * Keeps the client copies of the arena and exploit shop records and rebroadcasts their row changes
 * as game events, and on entering the game decides whether to open a help panel or a welfare
 * panel. Create builds both records; Start queries them, hooks their change callbacks and listens
 * for the enter-game event; Stop clears them and removes those hooks. Start therefore relies on
 * Create having run first. The change handlers pack the change mode and the changed row into a
 * VarStore for event listeners. ShopItemCellData is a separate holder for one shop cell's display
 * values.
 */
using Civilization.GameLogic.ServerData;
using System.Collections.Generic;
/// <summary>
/// 货店服务
/// </summary>
namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// 商店数据服务
    /// </summary>
    public class ShopDataService : BaseService
    {
        /// <summary>
        /// 竞技商店记录
        /// </summary>
        private ArenaShopRecord ShopIntegralRec;

        /// <summary>
        /// Exploit shop record, created in Create and exposed through GetFeatsShop; stays null
        /// until Create runs.
        /// </summary>
        private ExploitShopRecord ShopFeatsRec;
        /// <summary>
        /// 构造函数
        /// </summary>
        public ShopDataService()
        {

        }

        /// <summary>
        /// 管理创建
        /// </summary>
        /// <returns></returns>
        public override bool Create()
        {
            if (base.Create() == false)
            {
                return false;
            }
            // Both records must exist before Start, which calls QueryData and RegistCallback on
            // them without a null check.
            ShopIntegralRec = new ArenaShopRecord();
            ShopFeatsRec = new ExploitShopRecord();
            return true;
        }
        public override bool Start(Civilization.Core.Var.VarStore varStore = null)
        {
            if (base.Start(varStore) == false)
            {
                return false;
            }
            // Each record is queried and then hooked, so later row changes reach OnIntergralChange
            // or OnFeatsChange and are rebroadcast as events.
            ShopIntegralRec.QueryData();
            ShopIntegralRec.RegistCallback(this.OnIntergralChange);

            ShopFeatsRec.QueryData();
            ShopFeatsRec.RegistCallback(this.OnFeatsChange);
            // EnterGame runs on every EnterGameSuccess event until Stop removes it with the same
            // method.
            API.Event.Add(Launch.Event.EventDefine.EnterGameSuccess, EnterGame);
            return true;
        }

        private void EnterGame(Event.ObjectEvent oEvent)
        {
            // PlayerPrefs.GetInt returns 0 for a missing key, so a device that has never stored
            // the flag counts as not yet shown.
            var show = UnityEngine.PlayerPrefs.GetInt("showHelper");
            var b = false;
            if (show != 1)
            {
                var mRuinBattleDataService = API.DataService.Get<RuinsBattleDataService>();
                if(mRuinBattleDataService != null)
                {
                    // The flag is stored as 1 only while the ruins battle status is BATTLE, so the
                    // help panel opens at most once per stored preferences. In every other case
                    // the welfare branch runs instead.
                    if(mRuinBattleDataService.mRuinStatus == RuinsBattleDataService.BATTLE_MODEL_STATUS.BATTLE)
                    {
                        UnityEngine.PlayerPrefs.SetInt("showHelper", 1);
                        b = true;
                    }
                }
            }
            if (b)
            {
                API.UIService.Open<HelpPanelService>();
            }
            else
            {
                //15级到50级弹充值信息
                if (API.Role.Level >= 50 || API.Role.Level <= 15)
                {
                    // Both bounds exit, so only levels 16 through 49 go on. For example, level 15
                    // returns here, level 16 continues, and level 50 returns.
                    return;
                }
                // With the first-pay gift, growing card and invest card all owned there is nothing
                // left to offer, so no panel opens.
                if (API.Role.IsFirstPayGift && API.Role.IsGrowingCardState && API.Role.IsInvestCardState)
                {
                    return;
                }
                // The login time and the stored RemindTime are compared by calendar day only. A
                // matching year, month and day means the reminder already fell on the login day,
                // so the method returns. A missing RemindTime reads as 0.
                var tmp = API.GameTime.ConvertSecsToServerDataTime(API.Role.RoleLoginTimeProp);
                var remindTime = UnityEngine.PlayerPrefs.GetFloat("RemindTime");
                var tmpRemind = API.GameTime.ConvertSecsToServerDataTime((long)remindTime);
                if (tmpRemind.Year == tmp.Year && tmpRemind.Month == tmp.Month && tmpRemind.Day == tmp.Day)
                {
                    return;
                }
                // The first unowned item, checked in the order first-pay, growing card, invest
                // card, chooses the single int passed to the panel. For example, first-pay owned
                // and growing card not owned adds 2.
                var varStore = Civilization.Core.Var.VarStore.CreateVarStore();
                if (API.Role.IsFirstPayGift == false)
                {
                    varStore.AddInt(0);
                }
                else if (API.Role.IsGrowingCardState == false)
                {
                    varStore.AddInt(2);
                }
                else if (API.Role.IsInvestCardState == false)
                {
                    varStore.AddInt(3);
                }
                // The config check comes after the VarStore is built. The panel opens only when
                // the value is exactly "1".
                if (API.Text.GetGameConfigString("OpenPayPanel") != "1")
                {
                    return;
                }
                API.UIService.Open<WelfarePanelService>(varStore);
            }
        }

        /// <summary>
        /// 获取建功商店数据
        /// </summary>
        public List<ExploitShopData> GetFeatsShop
        {
            get
            {
                // Null before Create. Otherwise it returns the record's current list.
                if (ShopFeatsRec != null)
                {
                    return ShopFeatsRec.Data;
                }
                return null;
            }
        }

        /// <summary>
        /// 获取竞技商店数据
        /// </summary>
        public List<ArenaShopData> GetIntegralShop
        {
            get
            {
                if (ShopIntegralRec != null)
                {
                    return ShopIntegralRec.Data;
                }
                return null;
            }
        }

        /// <summary>
        /// 建功商店记录改变
        /// </summary>
        /// <param name="mode"></param>
        /// <param name="record"></param>
        /// <param name="item"></param>
        /// <param name="row"></param>
        private void OnFeatsChange(Core.Net.RecordMode mode, Core.Net.Record<ExploitShopData> record, ExploitShopData item, int row)
        {
            // Listeners read the change mode as an int at the first position and the changed row
            // object after it; the record and row index are not forwarded.
            var varStore = Civilization.Core.Var.VarStore.CreateVarStore();
            varStore.AddInt((int)mode);
            varStore.AddObject(item);
            API.Event.Send(Launch.Event.EventDefine.OnFeatsChange, varStore);
        }

        /// <summary>
        /// 竞技商店记录改变
        /// </summary>
        /// <param name="mode"></param>
        /// <param name="record"></param>
        /// <param name="item"></param>
        /// <param name="row"></param>
        private void OnIntergralChange(Core.Net.RecordMode mode, Core.Net.Record<ArenaShopData> record, ArenaShopData item, int row)
        {
            var varStore = Civilization.Core.Var.VarStore.CreateVarStore();
            varStore.AddInt((int)mode);
            varStore.AddObject(item);
            API.Event.Send(Launch.Event.EventDefine.OnIntergralChange, varStore);
        }

        /// <summary>
        /// 管理结束
        /// </summary>
        /// <returns></returns>
        public override bool Stop()
        {
            if (base.Stop() == false)
            {
                return false;
            }
            // Unregistering uses the same method group as in Start. Delegates compare equal by
            // target and method, so the removal matches the earlier registration.
            ShopIntegralRec.Clear();
            ShopIntegralRec.UnRegistCallback(this.OnIntergralChange);

            ShopFeatsRec.Clear();
            ShopFeatsRec.UnRegistCallback(this.OnFeatsChange);
            API.Event.Remove(Launch.Event.EventDefine.EnterGameSuccess, EnterGame);
            return true;
        }

        /// <summary>
        /// 管理销毁
        /// </summary>
        /// <returns></returns>
        public override bool Destroy()
        {
            if (base.Destroy() == false)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 重置
        /// </summary>
        /// <returns></returns>
        public override bool Reset()
        {
            if (base.Reset() == false)
            {
                return false;
            }
            // Reset re-queries both records and re-registers all hooks by running Stop and then
            // Start with a null VarStore.
            Stop();
            Start();
            return true;
        }
    }
}

/// <summary>
/// Display values for one shop cell, fixed at construction; only State can change afterwards,
/// through SetState.
/// </summary>
public class ShopItemCellData
{
    public ShopItemCellData(int row, ShopType type, bool state, string resPath, string itemName, string itemDesc, string itemResPath, int count, int itemType, int price, int discount)
    {
        Row = row;
        this.shopType = type;
        State = state;
        GetResPath = resPath;
        ItemName = itemName;
        ItemDesc = itemDesc;
        ItemResPath = itemResPath;
        ItemCount = count;
        ItemType = itemType;
        Price = price;
        Discount = discount; 

    }
    public int Row { get; private set; }
    /// <summary>
    /// 物品类型
    /// </summary>
    public ShopType shopType { get; private set; }

    /// <summary>
    /// 领取资源名
    /// </summary>
    public string GetResPath { get; private set; }
    /// <summary>
    /// 礼包名字
    /// </summary>
    public string ItemName { get; private set; }
    /// <summary>
    /// 礼包描述
    /// </summary>
    public string ItemDesc { get; private set; }
    /// <summary>
    /// 礼包资源名
    /// </summary>
    public string ItemResPath { get; private set; }

    /// <summary>
    /// 物品数量
    /// </summary>
    public int ItemCount { get; private set; }
    /// <summary>
    /// 物品类型
    /// </summary>
    public int ItemType { get; private set; }

    /// <summary>
    /// 价格
    /// </summary>
    public int Price { get; private set; }

    public int Discount { get; private set; }

    public bool State { get; private set; }
    public void SetState(bool state)
    {
        State = state;
    }
}
