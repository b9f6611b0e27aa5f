// Stand-in for the game's server: the QQ game hall's gifts (the new player's, the daily one and
// those of the role's levels), each given once.
using System;
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;

namespace GameServerStandIn
{
    public partial class ServerWorld
    {
        public const string QQ_LEVEL_GIFT_REC = RecordNameDefine.RECORDNAME_BJ_NoteLevelRecForQQ;
        public const string QQ_NEW_GIFT_PROP = "BJ_IsDrawNewGiftForQQ";
        public const string QQ_DAILY_TIME_PROP = "BJ_CurDrawTimeForQQ";

        // The gifts' items, as Config/ExtendsXml/BlueJewelModule.xml and Reward.xml hold them for
        // the client: QQNewHand, QQDaily, and by the level each needs.
        public static readonly KeyValuePair<string, int> QQNewGift = new KeyValuePair<string, int>("Exp1001", 3);
        public static readonly KeyValuePair<string, int> QQDailyGift = new KeyValuePair<string, int>("Exp1001", 1);
        public static readonly Dictionary<int, KeyValuePair<string, int>> QQLevelGifts = new Dictionary<int, KeyValuePair<string, int>>
        {
            { 1, new KeyValuePair<string, int>("Exp1001", 2) },
            { 10, new KeyValuePair<string, int>("Exp1002", 1) },
        };

        partial void ServeQQWelfare()
        {
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_BJ_NEW_HAND_DRAW_FORQQ] = OnQQNewGift;
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_BJ_NEW_EVERYDAY_FORQQ] = OnQQDailyGift;
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_BJ_LEVEL_DRAW_FORQQ] = OnQQLevelGift;
        }

        /// <summary>The gifts' state: none taken, no day's gift yet, no level's.</summary>
        partial void QQWelfareEntering(ServerRole role)
        {
            if (!role.Props.ContainsKey(QQ_NEW_GIFT_PROP))
                role.SetProp(QQ_NEW_GIFT_PROP, VAR_TYPE.VAR_TYPE_INT, 0);
            if (!role.Props.ContainsKey(QQ_DAILY_TIME_PROP))
                role.SetProp(QQ_DAILY_TIME_PROP, VAR_TYPE.VAR_TYPE_INT64, 0L);
            Table(role, QQ_LEVEL_GIFT_REC, 1);
        }

        /// <summary>726: the new player's gift, once.</summary>
        private void OnQQNewGift(GameSession session, VarStore args)
        {
            if (PropInt(session.Role, QQ_NEW_GIFT_PROP) == 1)
                return;
            ChangeProp(session, QQ_NEW_GIFT_PROP, VAR_TYPE.VAR_TYPE_INT, 1);
            GiveItem(session, QQNewGift.Key, QQNewGift.Value);
        }

        /// <summary>727: the day's gift, once a day (by the server's date).</summary>
        private void OnQQDailyGift(GameSession session, VarStore args)
        {
            IVar last;
            long lastTime = session.Role.Props.TryGetValue(QQ_DAILY_TIME_PROP, out last) ? last.GetInt64() : 0;
            long now = Now();
            if (lastTime / 86400 >= now / 86400)
                return;
            ChangeProp(session, QQ_DAILY_TIME_PROP, VAR_TYPE.VAR_TYPE_INT64, now);
            GiveItem(session, QQDailyGift.Key, QQDailyGift.Value);
        }

        /// <summary>728 (level): a level's gift, once the role has reached it, once.</summary>
        private void OnQQLevelGift(GameSession session, VarStore args)
        {
            ServerRole role = session.Role;
            int level = args.GetInt(0);
            KeyValuePair<string, int> gift;
            if (!QQLevelGifts.TryGetValue(level, out gift) || PropInt(role, "Level") < level
                || Table(role, QQ_LEVEL_GIFT_REC, 1).Rows.Exists(r => r.GetInt(0) == level))
                return;
            VarStore row = VarStore.CreateVarStore();
            row.AddInt(level);
            AddRow(role, QQ_LEVEL_GIFT_REC, row);
            GiveItem(session, gift.Key, gift.Value);
        }
    }
}
