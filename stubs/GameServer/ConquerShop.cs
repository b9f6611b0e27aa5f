// Stand-in for the game's server: the conquer shop (custom message 333, answered on 316), see
// Program.cs.
using System;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.UI;

namespace GameServerStandIn
{
    public class ServerConquerWare
    {
        public int ID;
        public string Item;
        public int Amount;
        public int Most;
        public CSType Price;
        public int Cost;
    }

    /// <summary>
    /// A role buys the wares of the conquer shop for exploit or copper: a ware once a day and up to
    /// its most in all, a few purchases a day (CS_CurBuyCount). Each ware bought is a row of the
    /// role's CSShopRec: ware, times bought, when last.
    /// </summary>
    public partial class ServerWorld
    {
        public const string CONQUER_SHOP_REC = RecordNameDefine.CSSHOPREC;
        // Config/Xml/GameConfig.json's ConquerShopTimes.
        public const int CONQUER_BUYS_A_DAY = 3;

        // The wares of Config/ExtendsXml/ConquerShop.xml and their awards of Reward.xml.
        public static readonly ServerConquerWare[] ConquerWares =
        {
            new ServerConquerWare { ID = 1, Item = "Exp1001", Amount = 3, Most = 5, Price = CSType.CST_EXPLOIT, Cost = 50 },
            new ServerConquerWare { ID = 2, Item = "Exp1002", Amount = 1, Most = 2, Price = CSType.CST_COPPRE, Cost = 500 },
        };

        private readonly System.Collections.Generic.Dictionary<ServerRole, DateTime> mConquerDay = new System.Collections.Generic.Dictionary<ServerRole, DateTime>();

        private void ServeConquerShop()
        {
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_ASK_CSSHOP_BUY] = OnConquerBuy;
        }

        /// <summary>Sets how many days of this month the role has logged in on.</summary>
        public void SetMonthlyLogins(ServerRole role, int days)
        {
            lock (mLock)
                SetRoleProp(role, "MonthlyLoginCount", VAR_TYPE.VAR_TYPE_INT, days);
        }

        /// <summary>A new day gives the role its purchases of the day again.</summary>
        private void NewConquerDay(ServerRole role)
        {
            DateTime day;
            if (mConquerDay.TryGetValue(role, out day) && day == DateTime.UtcNow.Date)
                return;
            mConquerDay[role] = DateTime.UtcNow.Date;
            SetRoleProp(role, "CS_CurBuyCount", VAR_TYPE.VAR_TYPE_INT, 0);
        }

        private static int ConquerRow(ServerTable bought, int id)
        {
            return bought.Rows.FindIndex(r => r.GetInt(0) == id);
        }

        /// <summary>
        /// 333 (ware): bought when the role has not bought it today nor its most in all, has
        /// purchases left today and pays its price; 316 then.
        /// </summary>
        private void OnConquerBuy(GameSession session, VarStore args)
        {
            ServerRole role = session.Role;
            ServerConquerWare ware = Array.Find(ConquerWares, w => w.ID == args.GetInt(0));
            lock (mLock)
            {
                ServerTable bought = Table(role, CONQUER_SHOP_REC, 3);
                NewConquerDay(role);
                int row = ware == null ? -1 : ConquerRow(bought, ware.ID);
                if (ware == null || PropInt(role, "CS_CurBuyCount") >= CONQUER_BUYS_A_DAY
                    || (row >= 0 && (bought.Rows[row].GetInt(1) >= ware.Most || DateTimeOffset.FromUnixTimeSeconds(bought.Rows[row].GetInt64(2)).UtcDateTime.Date == DateTime.UtcNow.Date)))
                    return;
                if (ware.Price == CSType.CST_EXPLOIT)
                {
                    int exploit = PropInt(role, "ExploitCur");
                    if (exploit < ware.Cost)
                        return;
                    SetRoleProp(role, "ExploitCur", VAR_TYPE.VAR_TYPE_INT, exploit - ware.Cost);
                }
                else if (!PayCapital(role, (int)CapitalType.CAPITAL_COPPRE, ware.Cost))
                    return;
                if (row < 0)
                {
                    VarStore cells = VarStore.CreateVarStore();
                    cells.AddInt(ware.ID);
                    cells.AddInt(1);
                    cells.AddInt64(Now());
                    AddRow(role, CONQUER_SHOP_REC, cells);
                }
                else
                {
                    SetCell(role, CONQUER_SHOP_REC, row, 1, VAR_TYPE.VAR_TYPE_INT, bought.Rows[row].GetInt(1) + 1);
                    SetCell(role, CONQUER_SHOP_REC, row, 2, VAR_TYPE.VAR_TYPE_INT64, Now());
                }
                SetRoleProp(role, "CS_CurBuyCount", VAR_TYPE.VAR_TYPE_INT, PropInt(role, "CS_CurBuyCount") + 1);
                GiveItem(session, ware.Item, ware.Amount);
            }
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt(ware.ID);
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_CSSHOP_BUY_SUCCEED, answer);
        }
    }
}
