/*
 * Runs the confirmation panel for one building picked in the alliance build picker. Start hands
 * the given store to the panel and subscribes to show, close, build and upgrade clicks. A build
 * click forwards the panel's data on the FORT channel and an upgrade click on the personal
 * building channel. Either click then closes both this service and AllianceBuildPanelService. Stop
 * removes the same four listeners and hides the panel, and Destroy frees it.
 */
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.UI;
using Civilization.Launch.Event;
using UnityEngine;

namespace Civilization.GameLogic.Service
{
    public class AllianceBuildUPanelSvr: BaseService
    {
        public enum UIType
        {
            /// <summary>
            /// Numeric modes: NewBuild is 0 and UpgradeBuild is 1.
            /// </summary>
            NewBuild = 0,
            UpgradeBuild = 1
        }

        private AllianceBuildUPanel mPanel = null;

        public AllianceBuildUPanelSvr()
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

            // The store is passed to the panel unchanged, and listeners are added only when a
            // panel came back.
            mPanel = Helper.GUI.ShowPanel<AllianceBuildUPanel>( varStore );
            if (null != mPanel)
            {
                mPanel.AddEventListener(DispatchEventDefine.PANELEVENT_SHOW, OnPanelShow);
                mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                mPanel.AddEventListener(AllianceBuildUPanel.CLICK_BUILDING_ALLIANCE, OnClickBuild);
                mPanel.AddEventListener(AllianceBuildUPanel.CLICK_UPGRADE, OnClickUpgrade);
            }

            return true;
        }

        private void OnPanelShow(BubbleEventBase bEvent)
        {
            if (null == mPanel)
            {
                return;
            }
        }

        /// <summary>
        /// Sends the click data as it stands, so the panel must build the full FORT message itself.
        /// This service is closed first, then the picker.
        /// </summary>
        private void OnClickBuild(BubbleEventBase bEvent)
        {
            if(bEvent == null)
            {
                return;
            }

            // A build click must arrive as a UIEvent, while an upgrade click must be a
            // BubbleEvent; any other type ends the handler without effect.
            UIEvent data = bEvent as UIEvent;
            if(data == null || data.data == null)
            {
                return;
            }

            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_FORT, data.data);
            API.UIService.Close<AllianceBuildUPanelSvr>();
            API.UIService.Close<AllianceBuildPanelService>(); 
        }

        private void OnClickUpgrade(BubbleEventBase bEvent)
        {
            if(bEvent == null)
            {
                return;
            }
            BubbleEvent data = bEvent as BubbleEvent;
            if(data == null || data.data == null)
            {
                return;
            }

            // Upgrades use the personal building channel instead of FORT, with the same close
            // sequence afterwards.
            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_PERSONAL_BUILDING, data.data);
            API.UIService.Close<AllianceBuildUPanelSvr>();
            API.UIService.Close<AllianceBuildPanelService>();

        }

        /// <summary>
        /// Uses the same 3x3 rule as the picker. It returns true only when each cell from (x-1,
        /// y-1) to (x+1, y+1) is an unowned block tile, lies in the player's or alliance's area and
        /// has walkable terrain. Positions outside 1..8191 or a missing world map or region service
        /// give false.
        /// </summary>
        private bool CanBuild(int nDataPosX, int nDataPosY)
        {
            //判断周围一圈是否还能建
            if (WorldMapManager.Instance == null || WorldMapManager.Instance.WorldTile == null)
            {
                return false;
            }


            WorldRegionService worldRegionService = null;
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
                        TileInfo tempTileInfo = WorldMapManager.Instance.WorldTile.GetTileInfo((ushort)xDataPos, (ushort)yDataPos);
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

                            LayerSetting.TypeEnum curType = tempTile.GetTerrainType();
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


        private void OnCloseHandler(BubbleEventBase bEvent)
        {
            // Closes only this service and leaves the picker open, unlike the build and upgrade
            // clicks.
            API.UIService.Close<AllianceBuildUPanelSvr>();
        }

        /// <summary>
        /// Removes exactly the four listeners that Start adds; keep the two lists in step when
        /// adding events.
        /// </summary>
        public override bool Stop()
        {
            if (!base.Stop())
                return false;

            mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
            mPanel.RemoveEventListener(DispatchEventDefine.PANELEVENT_SHOW, OnPanelShow);
            mPanel.RemoveEventListener(AllianceBuildUPanel.CLICK_BUILDING_ALLIANCE, OnClickBuild);
            mPanel.RemoveEventListener(AllianceBuildUPanel.CLICK_UPGRADE, OnClickUpgrade);

            Helper.GUI.HidePanel<AllianceBuildUPanel>();

            return true;
        }


        public override bool Destroy()
        {
            if (!base.Destroy())
                return false;

            // Destroy frees the panel, while Stop only hides it.
            Helper.GUI.DestroyPanel<AllianceBuildUPanel>();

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
