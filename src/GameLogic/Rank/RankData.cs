/*
 * Keeps the paging state for one named ranking and asks for pages of it through
 * API.Rank.GetGlobalRank. A subclass supplies the query in QueryData, which CheckRequest calls.
 * ReQueryData restarts paging from a given position. Only when that request is accepted does it
 * reset the page map to the one page it sent. Destroy clears the fields and leaves pages null, so
 * it must be the last call on an instance.
 */
using System.Collections.Generic;
using UnityEngine;
using Civilization.Core.Var;
using Civilization.GameLogic.UI;
using ClientNet.VirtualObejct;
using Civilization.GameLogic.Event;
namespace Civilization.GameLogic.Rank
{
    public class RankData
    {
        protected OnReciveRankInfo m_onReciveRankInfo = null;
        /// <summary>
        /// Maps each request kind to its own handler. The first constructor makes it empty, and the
        /// second takes the caller's dictionary as is.
        /// </summary>
        protected Dictionary<GlobalRankREQ, OnReciveRankInfo> m_onReciveRankInfoDic = null; 
        public delegate void OnReciveRankInfo(List<object> item);

        protected int PAGE_COUNT = 10;

        protected int totalItem = 0;
        /// <summary>
        /// Holds the page numbers already requested; ReQueryData keeps only the page it last sent.
        /// </summary>
        protected Dictionary<int, bool> pages;

        public RankData(string recordname, OnReciveRankInfo recivefunc, int pageCount = 10)
        {
            PAGE_COUNT = pageCount;
            RECORDNAME = recordname;
            m_onReciveRankInfo = recivefunc;
            pages = new Dictionary<int, bool>();

            m_onReciveRankInfoDic = new Dictionary<GlobalRankREQ, OnReciveRankInfo>();
        }

        public RankData(string recordname, Dictionary<GlobalRankREQ, OnReciveRankInfo> recivefuncDic, int pageCount = 10)
        {
            PAGE_COUNT = pageCount;
            RECORDNAME = recordname;
            m_onReciveRankInfo = null;
            pages = new Dictionary<int, bool>();

            // The dictionary is kept by reference, so the Clear in Destroy also empties the one
            // the caller passed in.
            m_onReciveRankInfoDic = recivefuncDic;
           
        }

        public string RECORDNAME
        {
            get;
            protected set;
        }

        public virtual void Init()
        {
            pages.Clear();
        }

        public void CheckRequest(int index, int surplus = 3)
        {
            QueryData();
        }

        protected virtual void QueryData()
        {
        }

        public virtual void ReQueryData(int totalI = -1, int pageCount = -1)
        {
            // Both -1 values mean defaults. With no arguments totalI becomes 1 and one is
            // subtracted, so the call asks from start 0 for PAGE_COUNT rows.
            if (totalI == -1)
            {
                totalI = 1;
            }

            if (pageCount == -1)
            {
                pageCount = PAGE_COUNT;
            }
            if (API.Rank.GetGlobalRank(RECORDNAME, totalI - 1, pageCount))
            {
                pages.Clear();
                pages.Add(totalI, true);
            }
        }

        public virtual void Destroy()
        {
            m_onReciveRankInfo = null;
            totalItem = 0;
            pages.Clear();
            pages = null;
            if(m_onReciveRankInfoDic != null)
            {
                m_onReciveRankInfoDic.Clear();
                m_onReciveRankInfoDic = null;
            }
           
        }
	}
}
