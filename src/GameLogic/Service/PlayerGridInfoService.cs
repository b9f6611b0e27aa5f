/*
 * Serves the player's occupied map grids from a server-synced PlayerGridRecord. It answers lookups
 * by coordinate, counts and lowest levels by resource type, and whether a resource tile of a given
 * level may still be taken. The record is built in Create, hooked and queried in Start, unhooked
 * and cleared in Stop, and destroyed in Destroy, so the getters can rely on it only in that
 * window. Every record change goes through OnGridRecordChange, which broadcasts the new grid count
 * on add or remove and refreshes nearby world-map tiles.
 */
using System;
using System.Collections.Generic;
using Civilization.Core.Helpers;
using Civilization.Core.Net;
using Civilization.Core.Var;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;

using UnityEngine;
using Civilization.GameLogic.Scene.World;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.Service
{
    public class PlayerGridInfoService : BaseService
    {
        public PlayerGridRecord mPlayerGridRecord { get;private set; }

        /// <summary>
        /// Linear scan that returns the first grid whose coordinates match (x, y), or null when
        /// none matches or the record does not exist.
        /// </summary>
        public PlayerGridInfo GetGridInfoByPos(int x, int y)
        {
            for(int i = 0;i < PlayerGridList.Count;++i)
            {
                if (PlayerGridList [i].EqualCoord (x, y)) {
                    return PlayerGridList[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the live list owned by the record, so record changes show up in it. When the
        /// record is null a fresh empty list is returned on each call, and anything added to that
        /// list is lost.
        /// </summary>
        public List<PlayerGridInfo> PlayerGridList
        {
            get
            {
                if (null != mPlayerGridRecord)
                {
                    return mPlayerGridRecord.Data;
                }
                return new List<PlayerGridInfo>();
            }
        }

        public int GridAmount
        {
            get
            {
                return PlayerGridList.Count;
            }
        }

        /// <summary>
        /// Counts grids whose resource type equals resType; an unknown type or a missing record
        /// gives 0.
        /// </summary>
        public int GetGridAmountByRestype(int resType)
        {
            int count = 0;
            List<PlayerGridInfo> gridInfosList = PlayerGridList;
            if (null != gridInfosList)
            {
                for(int i=0;i< gridInfosList.Count;++i)
                {
                    if(gridInfosList[i].mResType==resType)
                    {
                        ++count;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// 判断某资源是否可以攻占
        /// </summary>
        /// <param name="resType">资源类型</param>
        /// <param name="targetResLv">目标资源等级</param>
        /// <returns>是否攻占</returns>
        public bool CouldOccupyRes(ResType resType,int targetResLv)
        {
            #region 判断是否占领 `个人资源建筑`
            // A personal building of the special-resource kind vetoes the occupation outright,
            // before any level check, when its resource type at its current build level equals
            // resType. A missing service, serializer, record or build config skips this check or
            // that entry.
            PersonalBuildDataService personalBuildDataSvr = API.DataService.Get<PersonalBuildDataService>();
            DPersonalBuildInfoSer personalBuildSer = API.Serial.GetXmlSerializer<DPersonalBuildInfoSer>(string.Empty);
            if(null!=personalBuildSer && null!=personalBuildDataSvr && null != personalBuildDataSvr.perBuildRecord
                && null!=personalBuildDataSvr.perBuildRecord.Data)
            {
                List<PersonalBuildRecordData> personalBuildDataList = personalBuildDataSvr.perBuildRecord.Data;
                for(int i=0;i< personalBuildDataList.Count;++i)
                {
                    DPersonalBuildInfo buildInfo = personalBuildSer.GetBuildConfig(personalBuildDataList[i].Type);
                    if (null == buildInfo)
                        continue;
                    if (DPersonalBuildInfo.PersonalBuildingType.PBT_SPECIAL_RES == buildInfo.BuildingType && buildInfo.GetResType(personalBuildDataList[i].BuildLevel) == (int)resType)
                    {
                        return false;
                    }
                }
            }
            #endregion
            // Otherwise occupation needs a target level strictly above the lowest level held of
            // that type. Example: held levels 3 and 5 give minLv 3, so target 4 is allowed and
            // target 3 is not. Holding none gives 0, so any target above 0 passes.
            int minLv = this.GetMinLVByRestype(resType);
            if (minLv == int.MaxValue)
            {
                minLv = 0;
            }
            return minLv < targetResLv;
        }

        /// <summary>
        /// 拥有资源中，最低等级多少
        /// </summary>
		/// <param name="resType">资源类型</param>
        /// <returns>最低资源等级</returns>
        public int GetMinLVByRestype(ResType resType)
        {
            // Starts at int.MaxValue so the first matching grid always lowers it. If nothing
            // matches it stays there and is turned into 0 below, so callers cannot tell "no grid
            // of this type" from "lowest level 0".
            int minLv = int.MaxValue;
            int resTypeInt = (int)resType;
            List<PlayerGridInfo> gridInfosList = PlayerGridList;
            if (null != gridInfosList)
            {
                for (int i = 0; i < gridInfosList.Count; ++i)
                {
                    if (gridInfosList[i].mResType == resTypeInt)
                    {
                        if (gridInfosList[i].mLevel < minLv)
                        {
                            minLv = gridInfosList[i].mLevel;
                        }
                    }
                }
            }
            if(minLv == int.MaxValue)
            {
                minLv = 0;
            }
            return minLv;
        }

        public override bool Create()
        {
            if (base.Create())
            {
                mPlayerGridRecord = new PlayerGridRecord();
                return true;
            }

            return false;
        }


        /// <summary>
        /// Dereferences mPlayerGridRecord without a null check, so Create must have succeeded
        /// first.
        /// </summary>
        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                mPlayerGridRecord.RegistCallback(OnGridRecordChange);
                mPlayerGridRecord.QueryData();
                return true;
            }
            return false;
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                mPlayerGridRecord.UnRegistCallback(OnGridRecordChange);
                mPlayerGridRecord.Clear();
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                mPlayerGridRecord.Destory();
                mPlayerGridRecord = null;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Stop then Start unhooks and clears the record, then hooks the callback again and
        /// re-queries, leaving one registration and fresh data.
        /// </summary>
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

        /// <summary>
        /// Runs on every record change with the changed row. When item is null, only the count
        /// event for add or remove is sent.
        /// </summary>
        void OnGridRecordChange(RecordMode mode, Record<PlayerGridInfo> record, PlayerGridInfo item, int row)
        {
            switch (mode)
            {
                case RecordMode.ADD:
                case RecordMode.REMOVE:
                    {
                        // The event payload is just the grid count after the change.
                        VarStore v1 = VarStore.CreateVarStore();
                        v1.AddObject(PlayerGridList.Count);
                        API.Event.Send(EventDefine.PlayerGridRecord_Change, v1);
                    }
                    break;
            }

            // 资源变化需要刷新世界
            if ( item != null
                && WorldMapManager.Instance != null
                && Mathf.Abs(item.mX - WorldMapManager.Instance.CurDataCoord.x) < 20
                && Mathf.Abs(item.mY - WorldMapManager.Instance.CurDataCoord.y) < 20)
            {
                #region 资源更新
                // Only changes within 19 tiles of the map's current data coordinate on both axes
                // reach here. Example: with the view at (100,100), a grid at (119,85) qualifies
                // and one at (120,100) does not. An UPDATE patches the tile's abandon time, rest
                // time and level in place and refreshes its name label; any other mode takes the
                // block after #endregion.
                if (mode == RecordMode.UPDATE)
                {
                    // Coordinates are cast to ushort for the tile lookup; a null result means
                    // nothing is patched.
                    TileInfo tileInfo = WorldMapManager.Instance.WorldTile.GetTileInfo((ushort) (item.mX), (ushort) (item.mY));
                    if(tileInfo!=null)
                    {
                        tileInfo.AbandonTime = item.mAbandonTime;
                        tileInfo.OccupiedRestTime = item.mDelayedTime;
                        tileInfo.Level = item.mLevel;
                        API.CommonUI.InsertTileNameCoord(tileInfo.Coord);
                        API.CommonUI.UpdateTileName();
                    }
                }
                else
                #endregion
                {
                    // Add, remove and other modes redraw through RefreshGridsInfo around the
                    // grid's coordinates instead of patching a single tile.
                    WorldMapManager.Instance.RefreshGridsInfo(item.mX, item.mY, 3, 3, true);
                }
            }
        }
    }
}
