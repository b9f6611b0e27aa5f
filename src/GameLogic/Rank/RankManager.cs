/*
 * Builds requests to a remote ranking service and turns its replies into game events. Each query
 * method checks its names and fills a VarStore with the simple-service command, a rank sub-command
 * and its arguments. It then posts the VarStore through GlobalRankQuery, with OnGlobaRank as the
 * reply handler, to a URL made from the address set in global_rank_addr. OnGlobaRank strips the
 * role suffix from the rank name in a successful reply and broadcasts the reply as
 * OnReceiveRankChange. A separate table of one-shot callbacks, keyed by custom ID and rank name,
 * is served by on_rank.
 */
using Civilization.Core.Var;
using System;
using System.Collections.Generic;
using UnityEngine;
using Civilization.Launch.Event;
using Civilization.Lanuch.Utils;
using Civilization.GameLogic.Event;
using Civilization.Logic.InnerCity;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.ServerData;

namespace Civilization.GameLogic.Rank
{
    public class RankManager
    {
        public delegate void OnRank(VarStore args, int row, int col, int index, int startIndex);
        private string simple_url = string.Empty;
        /// <summary>
        /// Holds one-shot handlers keyed first by custom ID, then by rank name; on_rank removes a
        /// handler once it has run.
        /// </summary>
        private Dictionary<int, Dictionary<string, OnRank>> on_rank_callbacks = new Dictionary<int, Dictionary<string, OnRank>>();

        /// <summary>
        /// Sets the base address for every request URL. It must be set before any query, since each
        /// URL is built from it.
        /// </summary>
        public string global_rank_addr
        {
            set
            {
                this.simple_url = value;
            }
        }

        public bool QuerySelfRankNum(string rankName, string roleName)
        {
            return false;
        }

        public void RemoveAtCallBack(int customID, string rankName)
        {
            if (null == this.on_rank_callbacks)
            {
                return;
            }
            if (this.on_rank_callbacks.ContainsKey(customID) && this.on_rank_callbacks[customID].ContainsKey(rankName))
            {
                this.on_rank_callbacks[customID].Remove(rankName);
            }
        }
        public void on_rank(VarStore args)
        {
            // Reads from index 3: custom ID at 3, rank name at 4, loop index at 5, one skipped
            // value at 6, row at 7 and column at 8. This leaves argIndex at 9, which tells the
            // handler where the row data starts.
            int argIndex = 3;
            int customID = args.GetInt(argIndex++);
            string rankName = args.GetString(argIndex++);
            int loopIndex = args.GetInt(argIndex++);
            ++argIndex;
            int row = args.GetInt(argIndex++);
            int col = args.GetInt(argIndex++);
            if (this.on_rank_callbacks.ContainsKey(customID) && this.on_rank_callbacks[customID].ContainsKey(rankName))
            {
                if (this.on_rank_callbacks[customID][rankName] != null)
                {
                    this.on_rank_callbacks[customID][rankName](args, row, col, argIndex, loopIndex);
                }
                // The entry is removed even when its delegate is null, so each registration
                // answers at most one reply.
                this.on_rank_callbacks[customID].Remove(rankName);
            }

        }

        public const int GLOBALRANK_MAX_SHOW_ROWS = 50;//最大显示50条数据
        public bool GetGlobalRankTotalCount(string strRankName)
        {
            if(string.IsNullOrEmpty(strRankName))
            {
                return false;
            }
            // Posts the rank name alone under the plain rank sub-command; unlike the paged query
            // it adds no role ID.
            VarStore varStore = new VarStore();
            varStore.AddInt((int)SimpleClientHandleCMD.SCHC_SERVICE_SIMPLE);
            varStore.AddInt((int)SimpleClientServiceCMD.SCSVC_SIMPLE_RANK);
            varStore.AddString(strRankName);

            string strRankUrl = API.StringHelper.StringBuilder(simple_url, "/", strRankName, "/");
            return GlobalRankQuery.PostRequest(strRankUrl, varStore, OnGlobaRank);
        }

        public bool GetGlobalRankForKey(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return false;
            }
            VarStore varStore = new VarStore();
            varStore.AddInt((int)SimpleClientHandleCMD.SCHC_SERVICE_SIMPLE);
            varStore.AddInt((int)SimpleClientServiceCMD.SCSVC_SIMPLE_RANK_SEARCH);
            varStore.AddString(key);

            // Searches go to the shared Global path rather than a per-rank one; GetGlobalData
            // sends the same command to the same path.
            string strRankUrl = API.StringHelper.StringBuilder(simple_url, "/Global/");
            return GlobalRankQuery.PostRequest(strRankUrl, varStore, OnGlobaRank);
        }

        public bool GetGlobalRank(string rankName, int rank_start, int rows = 50)
        {
            if (string.IsNullOrEmpty(rankName))
            {
                return false;
            }

            // rows is clamped to 0..50. The range sent is one-based and inclusive. For example,
            // rank_start 0 with 10 rows asks for 1 to 10, and rank_start 20 with 80 rows is
            // clamped to 50 and becomes 21 to 70.
            if (rows < 0)
                rows = 0;

            if (rows > GLOBALRANK_MAX_SHOW_ROWS)
                rows = GLOBALRANK_MAX_SHOW_ROWS;

            VarStore varStore = new VarStore();
            varStore.AddInt((int)SimpleClientHandleCMD.SCHC_SERVICE_SIMPLE);
            varStore.AddInt((int)SimpleClientServiceCMD.SCSVC_SIMPLE_GET_GLOBAL_RANK);
            // The rank name is joined to the player's RankID with a colon; OnGlobaRank later keeps
            // only the part before the first colon.
            string roleID = API.StringHelper.StringBuilder(rankName, ":", API.Role.RankID);
            varStore.AddString(roleID);
            varStore.AddInt(rank_start + 1);
            varStore.AddInt(rank_start + rows);
            string strRankUrl = API.StringHelper.StringBuilder(simple_url, "/", rankName, "/");
            return GlobalRankQuery.PostRequest(strRankUrl, varStore, this.OnGlobaRank);
        }

        public bool GetGlobalData(string uid)
        {
            VarStore varStore = new VarStore();
            varStore.AddInt((int)SimpleClientHandleCMD.SCHC_SERVICE_SIMPLE);
            varStore.AddInt((int)SimpleClientServiceCMD.SCSVC_SIMPLE_RANK_SEARCH);
            varStore.AddString(uid);

            string strRankUrl = API.StringHelper.StringBuilder(simple_url, "/Global/");
            return GlobalRankQuery.PostRequest(strRankUrl, varStore, OnGlobaRank);
        }

        public bool GetGlobalRank(string rankName, string uid)
        {
            if (string.IsNullOrEmpty(rankName) || string.IsNullOrEmpty(uid))
            {
                return false;
            }

            VarStore varStore = new VarStore();
            varStore.AddInt((int)SimpleClientHandleCMD.SCHC_SERVICE_SIMPLE);
            varStore.AddInt((int)SimpleClientServiceCMD.SCSVC_SIMPLE_GET_RANK);
            string roleID = API.StringHelper.StringBuilder(rankName, ":", API.Role.RankID);
            varStore.AddString(roleID);
            varStore.AddString(uid);

            string strRankUrl = API.StringHelper.StringBuilder(simple_url, "/", rankName, "/");

            return GlobalRankQuery.PostRequest(strRankUrl, varStore, OnGlobaRank);
        }

        public bool GetGlobalScore(string rankName, string uid)
        {
            if (string.IsNullOrEmpty(rankName) || string.IsNullOrEmpty(uid))
            {
                return false;
            }

            VarStore varStore = new VarStore();
            varStore.AddInt((int)SimpleClientHandleCMD.SCHC_SERVICE_SIMPLE);
            varStore.AddInt((int)SimpleClientServiceCMD.SCSVC_SIMPLE_GET_SCORE);

            string roleID = API.StringHelper.StringBuilder(rankName, ":", API.Role.RankID);
            varStore.AddString(roleID);
            varStore.AddString(uid);

            string strRankUrl = API.StringHelper.StringBuilder(simple_url, "/", rankName, "/");
            return GlobalRankQuery.PostRequest(strRankUrl, varStore, OnGlobaRank);
        }

        public bool GetGlobalExtra(string rankName, string uid)
        {
            if (string.IsNullOrEmpty(rankName) || string.IsNullOrEmpty(uid))
            {
                return false;
            }
            VarStore varStore = new VarStore();
            varStore.AddInt((int)SimpleClientHandleCMD.SCHC_SERVICE_SIMPLE);
            varStore.AddInt((int)SimpleClientServiceCMD.SCSVC_SIMPLE_GET_EXTRA_DATA);
            // Unlike the rank and score queries, this sends the bare rank name with no role ID
            // attached.
            varStore.AddString(rankName);
            varStore.AddString(uid);

            string strRankUrl = API.StringHelper.StringBuilder(simple_url, "/", rankName, "/");
            return GlobalRankQuery.PostRequest(strRankUrl, varStore, OnGlobaRank);
        }

        public void OnGlobaRank(VarStore args, WebLoadStatus state)
        {
            // Replies with any status other than WLS_SUCCESS are dropped without an event.
            if (state == WebLoadStatus.WLS_SUCCESS)
            {
                int cmd = args.GetInt(1);
                string rankName = args.GetString(2);
                // Split always yields at least one element for a non-null string. So index 2 is
                // replaced by its text before the first colon before the reply is broadcast; for
                // example, "Power:123" becomes "Power".
                string[] rankSplitArr = rankName.Split(new char[] { ':' });
                if (rankSplitArr != null && rankSplitArr.Length > 0)
                {
                    args.SetString(2, rankSplitArr[0]);
                    API.Event.Send(EventDefine.OnReceiveRankChange, args);
                }
            }
        }

    }
}
