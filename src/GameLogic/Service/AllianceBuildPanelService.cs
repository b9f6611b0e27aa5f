/*
 * Runs the alliance building picker for one map data coordinate. Start shows the panel, reads the
 * coordinate, subscribes to panel and server events, and asks the server for alliance info and for
 * the alliance's city list. The replies fill in the alliance level, the alliance order and a
 * cached city list, and these are later appended to a selection before AllianceBuildUPanelSvr
 * opens. When the panel shows, build types from the XML table are filtered by whether the target
 * tile is water or land. Each remaining type is marked buildable by matching the tile's resource
 * and checking the guild build right. Stop undoes every subscription and drops the cached list,
 * and Destroy frees the panel.
 */
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Lanuch.Utils;
using Civilization.Launch.Event;
using System.Collections.Generic;
using UnityEngine;
using static Civilization.GameLogic.Manager.RolePropertyManager;

namespace Civilization.GameLogic.Service
{
    public class AllianceBuildPanelService : BaseService
    {
        private AllianceBuildPanel mPanel = null;
        /// <summary>
        /// Data coordinate of the target cell, read in Start; it is used for the terrain lookup and
        /// sent in every build request.
        /// </summary>
        private int nDataPosX = 0;
        private int nDataPosY = 0;

        /// <summary>
        /// Alliance level and order from the guild info reply; they stay 0 until that reply arrives
        /// and are forwarded to the detail panel.
        /// </summary>
        private int mnAllianceLevel = 0;
        private int mnAllianceOrder = 0;

        /// <summary>
        /// Backing field, cleared and set to null in Stop so the next access starts from an empty
        /// list.
        /// </summary>
        private List<AllianceCityInfo> mCityList = null;
        /// <summary>
        /// Creates the list on first access, so callers never see null, even after Stop.
        /// </summary>
        private List<AllianceCityInfo> CityList
        {
            get
            {
                if (mCityList == null)
                {
                    mCityList = new List<AllianceCityInfo>();
                }
                return mCityList;
            }
        }

        public AllianceBuildPanelService()
        { 
        }
      
        public override bool Create()
        {
            if (!base.Create())
                return false;

            return true;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (!base.Start(varStore))
                return false;

            mPanel = Helper.GUI.ShowPanel<AllianceBuildPanel>( varStore );
            if (null != mPanel)
            {
                // ShowPanel received this same store, so the store is rewound before the first two
                // ints are read as data X and data Y.
                varStore.Position = 0;
                nDataPosX = varStore.GetInt();
                nDataPosY = varStore.GetInt();
                // Each listener added here has a matching removal in Stop, including the selection
                // event registered under the numeric id 2001; change both places together.
                mPanel.AddEventListener(DispatchEventDefine.PANELEVENT_SHOW, OnPanelShow);
                mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                mPanel.AddEventListener(AllianceBuildPanel.CLICK_BUILD, QueryCreatBuild);
                mPanel.AddEventListener(2001, OnSelectedBuild);

                // Handlers are registered before the two requests below go out, so the replies are
                // not dispatched before this service listens.
                API.Event.Add( EventDefine.SC_GUILD_GUILD_INFO, OnAllianceInfo );
                API.Event.Add( EventDefine.SC_GUILD_REQUEST_GUILD_CITY_INFO, OnResponseCityList );

                //向服务器请求同盟信息
                QueryAllianceInfo();
                //请求服务器同盟建筑信息
                QueryCityInfos();
           }
            return true;
        }

        /// <summary>
        /// Rebuilds the build list each time the panel shows, because terrain and buildability
        /// depend on the stored coordinate and on current rights.
        /// </summary>
        private void OnPanelShow(BubbleEventBase bEvent)
        {
            if (null == mPanel)
            {
                return;
            }

            DAllianceBuildSer allianceBuildData = API.Serial.GetXmlSerializer<DAllianceBuildSer>();
            if (null != allianceBuildData)
            {
                //判断是否为陆地，不然生成水厂，矿井等
                int nTilePosX = 0;
                int nTilePosY = 0;
                // The stored data coordinate is converted to a tile coordinate on the first tile
                // map before the tile is fetched.
                TileMap.list[0].GetTileCoordByData(nDataPosX, nDataPosY, ref nTilePosX, ref nTilePosY);
                Tile tempTile = Tile.Get(nTilePosX, nTilePosY);
                bool isShowInSea = false;

                LayerSetting.TypeEnum tempType = tempTile.GetTerrainType();
                // Lake, River and Ocean count as water; every other terrain type counts as land.
                if ((tempType == LayerSetting.TypeEnum.Lake) || (tempType == LayerSetting.TypeEnum.River) || (tempType == LayerSetting.TypeEnum.Ocean))
                {
                    isShowInSea = true;
                }

                DictionaryEx<int,DAllianceBuildInfo> buildTypeDic = allianceBuildData.GetDic();
                List<DAllianceBuildInfo> buildItems = new List<DAllianceBuildInfo>();
                DAllianceBuildInfo compareInfo = null;

                // Walks the table by index. Entries with DontShowInTheList == 1 are hidden,
                // entries with BuildInSea == 1 are kept only on water, and all others are kept
                // only on land. Example: on a River tile, an entry with BuildInSea 0 is skipped.
                for (int i=0; i<buildTypeDic.Count; i++)
                {
                    compareInfo = buildTypeDic.GetValue(i);
                    if (null != compareInfo)
                    {
                        if (compareInfo.DontShowInTheList == 1)
                        {
                            continue;
                        }
                        if (compareInfo.BuildInSea == 1)//陆地上不能生成水上建筑，海上不能生成陆地建筑
                        {
                            if (!isShowInSea)
                            {
                                continue;
                            }
                        }
                        else
                        {
                            if (isShowInSea)
                            {
                                continue;
                            }
                        }
                        // The result is written onto the table entry object itself, which is the
                        // object handed to the panel.
                        compareInfo.CanBuild = CanBuild(tempTile, compareInfo);
                        buildItems.Add(compareInfo);
                    }
                }
                //设置建筑类型
                mPanel.SetBuildList(buildItems);
            }
        }

        /// <summary>
        /// An entry is buildable only when its first LevelProp item matches the tile: ItemVaule
        /// must equal tile.resLevel and ItemName must equal tile.resId. The answer then depends on
        /// the guild build right. A null or empty LevelProp gives false, and later items are not
        /// checked.
        /// </summary>
        private bool CanBuild(Tile tile, DAllianceBuildInfo info)
        {
            if (info.LevelProp != null && info.LevelProp.Count > 0 && info.LevelProp[0].ItemVaule == tile.resLevel && info.LevelProp[0].ItemName == tile.resId)
            {
                return API.Role.HasGuildRight(EAllianceRight.GUILD_AUZ_BUILD_GUILD_BUILD);
            }

            return false;
        }

        /// <summary>
        /// Checks the 3x3 block of data cells centred on the position. Each cell must have
        /// Adscription 0 and CityType CONF_CITY_TYPE_BLOCK, map to an existing tile in the player's
        /// or alliance's area, and have walkable terrain. The first cell that fails returns false,
        /// and a missing world map or WorldRegionService also gives false.
        /// </summary>
        private bool CanBuild(int nDataPosX, int nDataPosY)
        {
            //判断周围一圈是否还能建
            if (WorldMapManager.Instance == null || WorldMapManager.Instance.WorldTile == null)
            {
                return false;
            }


            WorldRegionService worldRegionService = null ;
            if (API.DataService.StateRunning<WorldRegionService>())
            {
                worldRegionService = API.DataService.Get<WorldRegionService>();
            }

            if (null == worldRegionService)
            {
                return false;
            }
            //判断该城堡类型是否能够建造，参考Tile8303自身位置
            if ((nDataPosX < 8192) && (nDataPosY < 8192) && (nDataPosX > 0) && (nDataPosY > 0))
            {
                for (int xDataPos = nDataPosX - 1; xDataPos < nDataPosX + 2; xDataPos++)
                {
                    for (int yDataPos = nDataPosY - 1; yDataPos < nDataPosY + 2; yDataPos++)
                    {
                        TileInfo tempTileInfo = WorldMapManager.Instance.WorldTile.GetTileInfo((ushort)xDataPos, (ushort)yDataPos) ;
                        if ((tempTileInfo.Adscription == 0) && (tempTileInfo.CityType == CityType.CONF_CITY_TYPE_BLOCK))
                        {
                            //数据位置转换地图位置，转到对应的Tile上，获取LayerType。再判断是否是有自己和同盟的区域范围内
                            int nTilePosX = 0;
                            int nTilePosY = 0;
                            TileMap.list[0].GetTileCoordByData(xDataPos, yDataPos, ref nTilePosX, ref nTilePosY);
                            Tile tempTile = Tile.Get(nTilePosX, nTilePosY);
                            if (null == tempTile)
                            {
                                return false;
                            }

                            bool ishave = worldRegionService.bHasMyOrAllianceArea(tempTile.areaID);
                            if (!ishave)
                            {
                                return false;
                            }

                            LayerSetting.TypeEnum curType = tempTile.GetTerrainType() ;
                            if (!LayerSetting.IsWalkableLayer(curType))
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
            }
            else
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// Gives no coordinate, only a yes or no. With no guild name it shows one system text and
        /// returns false, and without the build right it shows another. True comes only with both a
        /// guild and the right.
        /// </summary>
        public bool GetAllianceBuildPostion()//返回获取的坐标
        {
            //判断 1）有无同盟 2）有无同盟建设的权限
            if (string.IsNullOrEmpty(API.Role.GuildName))
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("AllianceBuildPanel7"), Civilization.Lanuch.SystemText.SystemType.Text, false);

                return false;
            }

            if (API.Role.HasGuildRight(EAllianceRight.GUILD_AUZ_BUILD_GUILD_BUILD))
            {
                return true;
            }
            else
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("AllianceBuildPanel23"), Civilization.Lanuch.SystemText.SystemType.Text, false);

                return false;
            }
        }
        /// <summary>
        /// Takes the name at index 0 and the type at index 1 from the click. It sends a FORT
        /// message laid out as int 0, name, type, data X, data Y, using the position stored in
        /// Start.
        /// </summary>
        private void QueryCreatBuild(BubbleEventBase bEvent)
        {
            UIEvent uiEvent = bEvent as UIEvent;
            if (null != uiEvent)
            {
                string name = uiEvent.data.GetWideStr(0);
                int type = uiEvent.data.GetInt(1);

                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddInt(0);
                varStore.AddWideStr(name);
                varStore.AddInt(type);
                varStore.AddInt(nDataPosX);
                varStore.AddInt(nDataPosY);

                Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_FORT, varStore);
            }
        }

        private void OnAllianceInfo(ObjectEvent oEvent)
        {
            VarStore response = oEvent.data;
            if (response == null)
                return;

            // The guild info reply is read at fixed indexes: level at 5 and order at 21. A null
            // payload keeps the previous values.
            int startPos = 5;
            mnAllianceLevel = response.GetInt(startPos);
            mnAllianceOrder = response.GetInt(startPos + 16);
        }

        private void QueryAllianceInfo()
        {
            VarStore varStore = VarStore.CreateVarStore();
            // Both queries use the guild channel, and a leading int selects the request: 7 here,
            // 40 in QueryCityInfos.
            varStore.AddInt(7);
            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD, varStore);
        }

        private void QueryCityInfos()
        {
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt(40);
            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD, varStore);
        }

        /// <summary>
        /// Parses the city list only when AllianceService is running, because it supplies names and
        /// type strings, and only while the panel exists. From index 3 the reply holds a count,
        /// then six values per city: ID, wide-string name, type, X, Y, level. Example: a count of 2
        /// puts the cities at 4..9 and 10..15.
        /// </summary>
        private void OnResponseCityList(ObjectEvent oEvent)
        {
            if (oEvent == null)
            {
                return;
            }

            if (!API.DataService.StateRunning<AllianceService>())
            {
                return;
            }

            AllianceService instance = API.DataService.Get<AllianceService>();
            if (null == instance)
            {
                return;
            }

            VarStore response = oEvent.data;
            if (response == null || mPanel == null)
                return;

            int startPos = 3;
            int nVarCnt = response.GetInt(startPos++);

            // A zero or negative count returns early and leaves the cached list as it was.
            if (nVarCnt <= 0)
                return;

            for (int i = 0; i < nVarCnt; ++i)
            {
                AllianceCityInfo myCityInfo = new AllianceCityInfo();
                myCityInfo.ID = response.GetInt(startPos++); //uint32 Id;
                myCityInfo.Name = response.GetWideStr(startPos++); //uint16 WideStr Name;
                myCityInfo.Type = response.GetInt(startPos++);
                myCityInfo.CoordX = response.GetInt(startPos++);
                myCityInfo.CorrdY = response.GetInt(startPos++);
                myCityInfo.Level = response.GetInt(startPos++);
                myCityInfo.strType = instance.GetStrTypeByCityType(myCityInfo.Type);

                // Core, fortress and pass cities replace the sent name with the name
                // AllianceService resolves from the ID; other types keep the sent name.
                if (myCityInfo.Type == (int)DAllianceBuildInfo.CityTypes.CITY_CORE)
                {
                    myCityInfo.Name = instance.GetCityNameByID(myCityInfo.ID);
                }
                else if(myCityInfo.Type == (int)DAllianceBuildInfo.CityTypes.CITY_FORTRESS || myCityInfo.Type == (int)DAllianceBuildInfo.CityTypes.CITY_PASSES)
                {
                    myCityInfo.Name = instance.GetCityNameByID(myCityInfo.ID);
                }

                // Entries are appended and the list is only cleared in Stop, so every reply during
                // one run adds to what GetExistingCityCount counts.
                CityList.Add(myCityInfo);
            }


            return;
        }

        /// <summary>
        /// Counts the cached cities of one type; it gives 0 until the city list reply has been
        /// parsed.
        /// </summary>
        private int GetExistingCityCount(int cityType)
        {
            int nCnt = 0;
            foreach (AllianceCityInfo city in CityList)
            {
                if (city.Type == cityType)
                    nCnt++;
            }

            return nCnt;
        }

      


        /// <summary>
        /// The selection carries the build entry at index 6. Alliance level, alliance order and the
        /// count of existing cities of that type are appended to the same store, which is then
        /// passed when AllianceBuildUPanelSvr opens. Without an entry nothing opens.
        /// </summary>
        private void OnSelectedBuild(BubbleEventBase bEvent)
        {
            BubbleEvent eEvent = bEvent as BubbleEvent;
            if(eEvent != null && eEvent.data != null)
            {
                DAllianceBuildInfo bInfo = eEvent.data.GetObject(6) as DAllianceBuildInfo;
                if(bInfo != null)
                {
                    eEvent.data.AddInt(mnAllianceLevel);
                    eEvent.data.AddInt(mnAllianceOrder);
                    eEvent.data.AddInt(GetExistingCityCount(bInfo.Type));
                    API.UIService.Open<AllianceBuildUPanelSvr>(eEvent.data);
                }
            }
        }

        private void OnCloseHandler(BubbleEventBase bEvent)
        {
            // Closing goes through UIService instead of hiding the panel here; listener and list
            // cleanup is in Stop.
            API.UIService.Close<AllianceBuildPanelService>();
        }

        /// <summary>
        /// Removes every listener added in Start, hides the panel and drops the city list so a
        /// later start begins empty; the panel itself is only freed in Destroy.
        /// </summary>
        public override bool Stop()
        {
            if (!base.Stop())
                return false;

            mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
            mPanel.RemoveEventListener(DispatchEventDefine.PANELEVENT_SHOW, OnPanelShow);
            mPanel.RemoveEventListener(AllianceBuildPanel.CLICK_BUILD, QueryCreatBuild);
            mPanel.RemoveEventListener(2001, OnSelectedBuild);

            API.Event.Remove( EventDefine.SC_GUILD_GUILD_INFO, OnAllianceInfo );
            API.Event.Remove( EventDefine.SC_GUILD_REQUEST_GUILD_CITY_INFO, OnResponseCityList );

            Helper.GUI.HidePanel<AllianceBuildPanel>();

            if (mCityList != null)
            {
                mCityList.Clear();
                mCityList = null;
            }

            return true;
        }


        public override bool Destroy()
        {
            if (!base.Destroy())
                return false;

            Helper.GUI.DestroyPanel<AllianceBuildPanel>();

            return true;
        }


        public override bool Reset()
        {
            if (!base.Reset())
                return false;

            return true;
        }
    }
}
