/*
 * Holds the player's medal record for lookups and sends medal commands to the server. Lookups read
 * the record built in Create and filled by QueryData in Start. Each of the three Send methods puts
 * a sub-command int first and then its arguments into a VarStore sent on the single
 * CLIENT_CUSTOMMSG_MEDAL channel, so the leading int alone tells the commands apart.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.ServerData;
using System.Collections.Generic;

namespace Civilization.GameLogic.Service
{
    public class PlayerMedalDataService : BaseService
    {
        /// <summary>
        /// 客户端发给服务端的事件定义
        /// </summary>
        public enum PlayerMedalC2S
        {
            /// <summary>
            /// These values are the leading int of the medal message: 0 show, 1 cancel, 2 give.
            /// Renumbering them changes what the server receives.
            /// </summary>
            CS_SUB_MSG_MEDAL_SHOW = 0, // show medal
            CS_SUB_MSG_MEDAL_CANCEL,   // dis show medal
            CS_SUB_MSG_MEDAL_GIVE,     // 赠送勋章
        };

        public PlayerMedalRecord playerMedalRecord { get; private set; }

        /// <summary>
        /// Returns the first medal whose ConfigID equals configID by ordinal string comparison, or
        /// null when nothing matches or the record is absent.
        /// </summary>
        public PlayerMedalData GetMedalDataByConfigID(string configID)
        {
            if(playerMedalRecord != null && playerMedalRecord.Data != null)
            {
                List<PlayerMedalData> medalList = playerMedalRecord.Data;
                for (int i=0;i< medalList.Count;i++)
                {
                    if(medalList[i].ConfigID == configID)
                    {
                        return medalList[i];
                    }
                }
            }
            return null;
        }

        #region Service
        public override bool Create()
        {
            if (base.Create())
            {
                // The null check keeps an existing record if Create runs again.
                if (null == playerMedalRecord)
                {
                    playerMedalRecord = new PlayerMedalRecord();
                }
                return true;
            }
            return false;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                if (null != playerMedalRecord)
                {
                    // Only queries; this service registers no change callback, so callers read the
                    // record directly.
                    playerMedalRecord.QueryData();
                }
                return true;
            }
            return false;
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                if (null != playerMedalRecord)
                {
                    playerMedalRecord.Clear();
                }
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                if (null != playerMedalRecord)
                {
                    playerMedalRecord.Destory();
                    // Nulling the record makes later Start, Stop and lookups skip it through their
                    // null checks.
                    playerMedalRecord = null;
                }
                return true;
            }
            return false;
        }

        public override bool Reset()
        {
            if (base.Reset())
            {
                Stop();
                Start();
                return true;
            }
            return false;
        }

        public void SendShowMedal(string medalID)
        {
            VarStore store = VarStore.CreateVarStore();
            // Literal 0 is the value of CS_SUB_MSG_MEDAL_SHOW.
            store.AddInt(0);
            store.AddString(medalID);
            Core.Helpers.Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_MEDAL, store);
        }

        public void SendDisshowMedal(string medalID)
        {
            VarStore store = VarStore.CreateVarStore();
            // Literal 1 is the value of CS_SUB_MSG_MEDAL_CANCEL.
            store.AddInt(1);
            store.AddString(medalID);
            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_MEDAL, store);
        }

        /// <summary>
        /// 赠送勋章
        /// </summary>
        /// <param name="playerUID">玩家的UID</param>
        /// <param name="medalID">勋章ID</param>
        /// <param name="amount">赠送数量</param>
        public void SendGiveMedal(string playerUID, string medalID, int amount = 1)
        {
            VarStore store = VarStore.CreateVarStore();
            store.AddInt((int)PlayerMedalC2S.CS_SUB_MSG_MEDAL_GIVE);
            // The medal id goes in before the player UID, the reverse of the parameter order; keep
            // this order when changing the payload.
            store.AddString(medalID);
            store.AddString(playerUID);
            store.AddInt(amount);
            Core.Helpers.Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_MEDAL, store);
        }
        #endregion
    }
}
