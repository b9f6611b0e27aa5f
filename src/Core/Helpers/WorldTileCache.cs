/*
 * Keeps a client-side cache of tile detail records, keyed by a uint built from a tile's X and Y,
 * and throttles server queries for them. Callers read through GetTileDetailInfo, which returns the
 * cached record and calls RequestTileDedailInfo when the record is stale. RequestTileDedailInfo
 * acts only for the clicked tile: it sends at once for an uncached tile, or otherwise schedules a
 * named, de-duplicated timer whose handler stamps mTileQueryDic and sends the map query. Server
 * data comes back through UpdateTileDetailInfo, and Update drops old, distant entries.
 */
using static Civilization.GameLogic.API;
using Civilization.GameLogic.Model;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Service;
using System.Collections.Generic;
using System.Text;
using Civilization.Core.Var;
using Civilization.Core.Timer;
using Civilization.Launch.Tools;
using Civilization.Core.Interface;
using API = Civilization.GameLogic.API;


namespace Civilization.Core.Helpers
{
    public class WorldTileCache : BaseHelper,IUpdate
    {
        /// <summary>
        /// Age in seconds after which Update may evict a cached record.
        /// </summary>
        public const int updateCDSecond = 60;
        /// <summary>
        /// Minimum record age in seconds before a re-query is sent promptly; it is also the timer
        /// delay used when the record is still fresh.
        /// </summary>
        public const int requesetCDSecond = 2;
        /// <summary>
        /// key=tileId
        /// </summary>
        Dictionary<uint, TileDetailInfo> defailInfos;
        //tileServerId列表 保存行军路线对应的tileId
        List<uint> mMarchTileIdList;
        /// <summary>
        /// key=tileServerId
        /// value=起始时间戳
        /// </summary>
        public Dictionary<uint, long> mTileQueryDic{get; private set;}

        public WorldTileCache()
        {
            Init();
        }

        ~WorldTileCache()
        {
			Clear();
        }

		public override void OnSystemLoad()
		{
			// Recreates the collections after OnSystemUnload's Clear, because Init only allocates
			// fields that are null.
			Init();
		}

		public override void OnSystemUnload()
		{
			Clear();
		}

		public override void OnSystemDestroy()
		{
			Clear();
			base.OnSystemDestroy();
		}
		
		/// <summary>
		/// Allocates only missing collections, so calling it again keeps any data already cached.
		/// </summary>
		void Init()
        {
            if (defailInfos == null)
            {
                defailInfos = new Dictionary<uint, TileDetailInfo>();
            }

            if (mMarchTileIdList == null)
            {
                mMarchTileIdList = new List<uint>();
            }
            if (mTileQueryDic == null)
            {
                mTileQueryDic = new Dictionary<uint, long>();
            }

        }

        /// <summary>
        /// Nulls every collection; afterwards the null-guarded methods return null, false or 0, or
        /// do nothing.
        /// </summary>
        void Clear()
        {
            if (defailInfos != null)
            {
                defailInfos.Clear();
                defailInfos = null;
            }

            if (mMarchTileIdList != null)
            {
                mMarchTileIdList.Clear();
                mMarchTileIdList = null;
            }

            if (mTileQueryDic != null)
            {
                mTileQueryDic.Clear();
                mTileQueryDic = null;

            }
        }

        public void Update()
        {
			// Keys are collected first because removing from a Dictionary while enumerating it
			// throws InvalidOperationException.
			List<uint> cachead = new List<uint>();
			foreach (var item in defailInfos)
            {
                // Example: with fresh time 1000 and server time 1060, the age is 60, which meets
                // updateCDSecond, so the record goes on to the distance test.
                if (API.GameTime.GetServerTimestamp - item.Value.lDataFreshTime >= updateCDSecond)//超过cd清除
                {
                    if (item.Value != null)
                    {
						// The record is evicted only when its X or Y is more than 20 greater than
						// the current data coordinate.
						if(item.Value.ServerX - WorldMapManager.Instance.CurDataCoord.x > 20 || item.Value.ServerY - WorldMapManager.Instance.CurDataCoord.y > 20)
						{
							cachead.Add(item.Key);
						}
                    }
                }
            }

			foreach(var item in cachead)
            {
                defailInfos.Remove(item);
            }
        }

        /// <summary>
        /// 计算行军路线对应的tileId
        /// </summary>
        void FigureMarchs()
        {
            if (!API.SceneService.StateRunning<WorldSceneService>())
            {
                return;
            }
            // Returns early unless the world scene service is running and reports a march list.
            List<MarchObject> marchObjects = API.SceneService.Get<WorldSceneService>().GetMovingMarchObjects();
            if (marchObjects == null)
                return;

            //删除无用的行军tileId
            if (mMarchTileIdList != null && mMarchTileIdList.Count > 0)
            {
                // For each tracked march tileId that no moving march still carries, the cached
                // detail under that key is dropped.
                foreach (var item in mMarchTileIdList)
                {
                    bool bHave = false;
                    foreach (var marchObj in marchObjects)
                    {
                        if (marchObj.tileId == item)
                        {
                            bHave = true;
                            break;
                        }
                    }
                    if (!bHave)//如果行军列表不存在当前列表的行军数据，则删除该行军数据
                    {
                        List<uint> removeList = new List<uint>();
                        foreach (var info in defailInfos)
                        {
                            if (info.Key == item)
                            {
                                removeList.Add(info.Key);
                            }
                        }

                        foreach (var remove in removeList)
                        {
                            defailInfos.Remove(remove);
                        }
                    }
                }
            }

            //增加新的行军tileId
            foreach (var marchObj in marchObjects)
            {
                // Contains keeps each march tileId in the list once.
                if (!mMarchTileIdList.Contains(marchObj.tileId))
                {
                    mMarchTileIdList.Add(marchObj.tileId);
                }
            }
        }

        /// <summary>
        /// 更新tileID对应城池
        /// </summary>
        /// <param name="tileDetailInfo">城池信息</param>
        public void UpdateTileDetailInfo(TileDetailInfo tileDetailInfo)
        {
            if (defailInfos == null || tileDetailInfo == null)
                return;

            // Stores the record under its Coord field, while the lookup methods key by SpellInt of
            // X and Y.
            if (defailInfos.ContainsKey(tileDetailInfo.Coord))
            {
                TileDetailInfo oldInfo = defailInfos[tileDetailInfo.Coord];
                defailInfos[tileDetailInfo.Coord] = tileDetailInfo;

                //如果有变化 更新城墙信息
                if (oldInfo != null
                    && WorldMapManager.Instance != null
                    && WorldMapManager.Instance.CurClickCoord.x == tileDetailInfo.ServerX
                    && WorldMapManager.Instance.CurClickCoord.y == tileDetailInfo.ServerY
                    && oldInfo.nGuardLeaveCount != tileDetailInfo.nGuardLeaveCount
                    || oldInfo.nBuildCurValue != tileDetailInfo.nBuildCurValue)
                {
                    RequestTileDedailInfo((ushort)tileDetailInfo.ServerX, (ushort)tileDetailInfo.ServerY);
                }

            }
            else
            {
                defailInfos.Add(tileDetailInfo.Coord, tileDetailInfo);
            }
        }

        void UpdateQueryTileTime(ushort posX, ushort posY)
        {
            if (mTileQueryDic == null)
                return;

            // Records when a query was last sent for this tile, overwriting any earlier time.
            uint tileServerId = MathTools.SpellInt(posX, posY);
            if (mTileQueryDic.ContainsKey(tileServerId))
            {
                mTileQueryDic[tileServerId] = API.GameTime.GetServerTimestamp;
            }
            else
            {
                mTileQueryDic.Add(tileServerId,API.GameTime.GetServerTimestamp);
            }

        }


        /// <summary>
        /// 查询tile详细数据
        /// </summary>
        public TileDetailInfo GetTileDetailInfo(ushort posX, ushort posY,bool bRequestDetailInfo = true)
        {
            if (defailInfos == null)
                return null;

            uint tileServerId = MathTools.SpellInt(posX, posY);
            if (defailInfos.ContainsKey(tileServerId))
            {
                TileDetailInfo detail = defailInfos[tileServerId];
                // Example: fresh time 500 and server time 502 give an age of 2, which meets
                // requesetCDSecond, so a refresh is requested while the cached record is still
                // returned.
                if (bRequestDetailInfo && API.GameTime.GetServerTimestamp - detail.lDataFreshTime >= requesetCDSecond)
                {
                    RequestTileDedailInfo(posX, posY);
                }
                return defailInfos[tileServerId];
            }
            return null;
        }

        void RequestTileDedailInfoTimerHandler(VarStore var)
        {
            if (var == null)
                return;

            // Reads the X and Y in the order RequestTileDedailInfo added them.
            int posX = var.GetInt(0);
            int posY = var.GetInt(1);

            UpdateQueryTileTime((ushort)posX, (ushort)posY);

            VarStore varDetail = VarStore.CreateVarStore();
            // Payload order is the sub-message id, then X, then Y, sent as a custom map client
            // message.
            varDetail.AddInt(WorldSceneService.CS_SUB_MSG_QUERY_GRID);
            varDetail.AddInt(posX);
            varDetail.AddInt(posY);
            Helper.Net.SendCustom(Civilization.GameLogic.Define.ClientMsgDefine.CLIENT_CUSTOMMSG_MAP, varDetail);
        }

        /// <summary>
        /// 获取当前tile查询的时间戳
        /// </summary>
        long GetQueryTileTime(ushort posX, ushort posY)
        {
            // Returns 0 when the dictionary is cleared or the tile has never been queried.
            if (mTileQueryDic == null)
                return 0;

            uint tileServerId = MathTools.SpellInt(posX, posY);
            if (mTileQueryDic.ContainsKey(tileServerId))
            {
               return mTileQueryDic[tileServerId];
            }

            return 0;
        }

        /// <summary>
        /// 判断是否拥有此tileID对应的城池
        /// </summary>
        public bool ContainsTileDetailInfo(ushort posX, ushort posY)
        {
            if (defailInfos == null)
                return false;

            uint tileServerId = MathTools.SpellInt(posX, posY);
            return defailInfos.ContainsKey(tileServerId);
        }

        /// <summary>
        /// 请求地格详细信息
        /// </summary>
        public void RequestTileDedailInfo(int posX, int posY)
        {
            if (defailInfos == null)
                return;

            if (WorldMapManager.Instance != null)
            {
                // While a map manager exists, requests for any tile other than the clicked one are
                // ignored.
                if (WorldMapManager.Instance.CurClickCoord.x != posX ||
                    WorldMapManager.Instance.CurClickCoord.y != posY)
                    return;
            }

            uint tileServerId = MathTools.SpellInt((ushort)posX, (ushort)posY);
            if (defailInfos.ContainsKey(tileServerId))
            {
                var detail = defailInfos[tileServerId];
                // The timer name contains the coordinates, so IsHaveTimer allows only one pending
                // request per tile.
                string timerName = API.StringHelper.StringBuilder("RequestTileDedailInfo", posX, "-", posY);
                if (!Helper.Timer.IsHaveTimer(timerName))
                {
                    VarStore var = VarStore.CreateVarStore();
                    var.AddInt(posX);
                    var.AddInt(posY);

                    // A record at least requesetCDSecond old is queried after 0.3 seconds.
                    // Otherwise the query waits the full requesetCDSecond. Example: an age of 1
                    // gives a 2-second timer, and an age of 3 gives 0.3 seconds.
                    if (API.GameTime.GetServerTimestamp - detail.lDataFreshTime >= requesetCDSecond && Helper.worldTileCache != null)
                    {
                        Helper.Timer.CreateNormalTimer(timerName, 0.3f, RequestTileDedailInfoTimerHandler, var);
                    }
                    else
                    {
                        Helper.Timer.CreateNormalTimer(timerName, requesetCDSecond, RequestTileDedailInfoTimerHandler, var);
                    }
                }
            }
            else
            {
                // An uncached tile skips the timer and is queried immediately.
                VarStore var = VarStore.CreateVarStore();
                var.AddInt(posX);
                var.AddInt(posY);
                RequestTileDedailInfoTimerHandler(var);
            }
        }
    }
}
