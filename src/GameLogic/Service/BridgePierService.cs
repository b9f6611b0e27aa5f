/*
 * Keeps the world map's bridge and pier areas in step with link data from the server. Start
 * registers OnReciveBridgePier for command 211 and then sends a link query, and the reply is
 * handled by that callback, which passes a shared read cursor to the list or single-entry handler.
 * For each entry, SetAreaSmooth is called with false when the entry matches the current role or
 * guild, and with true otherwise. Reset runs Stop and then Start, so the callback is removed
 * before it is added again and a fresh query goes out.
 */
using UnityEngine;
using Civilization.Core.Net;
using Civilization.Core.Var;
using Civilization.GameLogic.Scene;
using Civilization.Launch.Event;
using Civilization.GameLogic.Scene.World;
using Civilization.Core.Helpers;
using Civilization.GameLogic.ServerData;

namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// 大桥码头服务。
    /// </summary>
    public class BridgePierService : BaseService
    {
        // 消息号。
        private const int CMD_OPERATE_BRIDGE_PIER = 211; // 大桥码头消息。
        /// <summary>
        /// Requests go out under this shared operation command with the sub-message as their first
        /// int, and the replies arrive under CMD_OPERATE_BRIDGE_PIER.
        /// </summary>
        private const int CMD_OPERATION = 114; // 客户端操作消息。

        // 客户端消息子分类。
        private const int CS_SUB_MSG_QUERY_LINK = 0; // 查询连接。

        // 收到的消息。
        private const int SC_SUB_MSG_QUERY_LINKS = 0; // 收到的连接列表。
        private const int SC_SUB_MSG_UPDATE_LINK = 1; // 收到的单个连接。

        public BridgePierService()
            : base()
        {

        }

        #region 创建
        public override bool Create()
        {
            if (base.Create() == true)
            {
                return true;
            }
            return false;
        }
        #endregion

        #region 开始
        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore) == true)
            {
                //注册接收到的消息回调。
                API.Recived.RegistCustomCallback(CMD_OPERATE_BRIDGE_PIER, OnReciveBridgePier);
                // The query is sent only after the callback is registered, so the reply always has
                // a handler waiting for it.
                QueryLink();
                return true;
            }
            return false;
        }
        #endregion

        #region 功能
        public void QueryLink()
        {
            // 查询关卡连接。
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt(CS_SUB_MSG_QUERY_LINK);
            Helper.Net.SendCustom(CMD_OPERATION, varStore);
        }
        #endregion

        #region 停止
        public override bool Stop()
        {
            if (base.Stop() == true)
            {
                // Without this, a later Start would register the same handler a second time.
                API.Recived.UnRegistCustomCallback(CMD_OPERATE_BRIDGE_PIER, OnReciveBridgePier);
                return true;
            }
            return false;
        }
        #endregion

        #region 销毁
        public override bool Destroy()
        {
            if (base.Destroy() == true)
            {
                return true;
            }
            return false;
        }
        #endregion

        #region 重置
        public override bool Reset()
        {
            if (base.Reset() == true)
            {
                Stop();
                Start();
                return true;
            }
            return false;
        }
        #endregion

        #region 接收包
        /// <summary>
        /// Handles SC_SUB_MSG_UPDATE_LINK and SC_SUB_MSG_QUERY_LINKS and ignores any other
        /// sub-message.
        /// </summary>
        private void OnReciveBridgePier(VarStore args)
        {
            // Reading starts at index 2, where the sub-message sits. p is passed by ref so each
            // handler continues from where the previous read stopped; for example, the first entry
            // field is read at index 3.
            int p = 2;
            int subMsg = args.GetInt(p++);

            //更新连接。
            if (subMsg == SC_SUB_MSG_UPDATE_LINK)
            {
                OnReciveChange(ref p, args);
            }
            else if (subMsg == SC_SUB_MSG_QUERY_LINKS)
            {
                OnReciveBridgeConnect(ref p, args);
            }
        }

        private void OnReciveChange(ref int p, VarStore args)
        {
            // This int is read only to move p past it. Skipping the read would shift area, uid and
            // name by one slot.
            int tlevel = args.GetInt(p++);
            int area = args.GetInt(p++);
            string uid = args.GetString(p++);
            string gname = args.GetWideStr(p++);

            WorldRegionService wrs = API.DataService.Get<WorldRegionService>();
            // A single update also counts as a match when WorldRegionService exists and
            // CanPassInTheArea(area, false) returns true. An empty guild name never matches the
            // role's guild.
            if ((wrs != null && wrs.CanPassInTheArea(area, false)) || uid.Equals(API.Role.UniqueId) || (!string.IsNullOrEmpty(gname) && gname.Equals(API.Role.GuildName)))//只有公会及战队可以自已通行
            {
                // Nothing is applied while there is no WorldMapManager instance. The (ushort) cast
                // keeps only the low 16 bits, so an area of 65537 becomes 1.
                if (WorldMapManager.Instance != null)
                    WorldMapManager.Instance.SetAreaSmooth((ushort)area, false);
            }
            else
            {
                if (WorldMapManager.Instance != null)
                    WorldMapManager.Instance.SetAreaSmooth((ushort)area, true);
            }
        }

        private void OnReciveBridgeConnect(ref int p, VarStore args)
        {
            // The count comes first and is followed by num entries of four fields each. When num
            // is zero or below, nothing is read or changed.
            int num = args.GetInt(p++);

            for (int i = 0; i < num; i++)
            {
                int tlevel = args.GetInt(p++);
                int area = args.GetInt(p++);
                string uid = args.GetString(p++);
                string gname = args.GetWideStr(p++);

                // Unlike the single update, list entries never consult WorldRegionService. Only a
                // match on the role id or on a nonempty guild name selects false.
                if (uid.Equals(API.Role.UniqueId) || (!string.IsNullOrEmpty(gname) && gname.Equals(API.Role.GuildName)))//只有公会及战队可以自已通行
                {
                    if (WorldMapManager.Instance != null)
                        WorldMapManager.Instance.SetAreaSmooth((ushort)area, false);
                }
                else
                {
                    if (WorldMapManager.Instance != null)
                        WorldMapManager.Instance.SetAreaSmooth((ushort)area, true);
                }
            }
        }

        #endregion
    }
}
