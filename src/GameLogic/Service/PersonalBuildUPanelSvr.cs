/*
 * Handles the build or upgrade confirmation panel opened from PersonalBuildPanelSvr. A build or
 * upgrade click sends the panel's data as a CLIENT_CUSTOMMSG_PERSONAL_BUILDING custom message,
 * then closes both this service and PersonalBuildPanelSvr. Create loads the DPersonalBuildInfoSer
 * XML serializer, and Start adds panel listeners only when both the panel and that serializer
 * exist. CanBuild checks a 3 by 3 block of world tiles around a data position against the world
 * map and WorldRegionService.
 */
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;

using Civilization.GameLogic.Scene.World;
namespace Civilization.GameLogic.Service
{
    public class PersonalBuildUPanelSvr : BaseService
    {
        /// <summary>
        /// Values run 0, 1, 2 in declaration order; PersonalBuildPanelSvr prefixes new-build
        /// requests with 0, which is NewBuild.
        /// </summary>
        public enum UIType
        {
            NewBuild,               //建造
            UpgradeBuild,           //升级
            UpgradeBuildFromResPanel, //升级从资源点
        }

        private DPersonalBuildInfoSer mBuildSer;
        private PersonalBuildUPanel mPanel;

        public PersonalBuildUPanelSvr()
        {
        }

        public override bool Create()
        {
            if (base.Create() == false)
            {
                return false;
            }
            // Loaded in Create and dropped in Destroy. If it is null, Start still shows the panel
            // but adds no listeners.
            mBuildSer = API.Serial.GetXmlSerializer<DPersonalBuildInfoSer>(string.Empty);
            return true;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore) == false)
            {
                return false;
            }

            mPanel = Helper.GUI.ShowPanel<PersonalBuildUPanel>(varStore);
            if (mPanel != null && mBuildSer != null)
            {
                mPanel.AddEventListener(DispatchEventDefine.PANELEVENT_SHOW, OnPanelShow);
                mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                mPanel.AddEventListener(PersonalBuildUPanel.CLICK_BUILDINGPEROSNAL, OnClickBuild);
                mPanel.AddEventListener(PersonalBuildUPanel.CLICK_UPGRADE, OnClickUpgrade);
            }
            return true;
        }

        private void OnPanelShow(BubbleEventBase bEvent)
        {
            if (mPanel == null)
                return;
        }

        private void OnClickBuild(BubbleEventBase bEvent)
        {
            if (bEvent == null)
                return;

            UIEvent evt = bEvent as UIEvent;
            if (evt == null || evt.data == null)
                return;
            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_PERSONAL_BUILDING, evt.data);
            // Both services are closed after sending, so the chooser does not stay open behind the
            // confirmation.
            API.UIService.Close<PersonalBuildUPanelSvr>();
            API.UIService.Close<PersonalBuildPanelSvr>();
        }

        private void OnClickUpgrade(BubbleEventBase bEvent)
        {
            if (bEvent == null)
                return;

            // Upgrade events are accepted as any BubbleEvent that carries data, not only a
            // UIEvent.
            BubbleEvent evt = bEvent as BubbleEvent;
            if (evt == null || evt.data == null)
                return;
            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_PERSONAL_BUILDING, evt.data);
            API.UIService.Close<PersonalBuildUPanelSvr>();
            API.UIService.Close<PersonalBuildPanelSvr>();
        }



        /// <summary>
        /// Returns true only when all nine tiles from (x-1, y-1) to (x+1, y+1) pass. Each must have
        /// Adscription 0 and city type BLOCK, map to an existing Tile in the player's or alliance's
        /// area, and have a walkable terrain layer. For (100, 200), it checks x 99 to 101 and y 199
        /// to 201 and returns false at the first tile that fails.
        /// </summary>
        private bool CanBuild(int nDataPosX, int nDataPosY)
        {
            if (WorldMapManager.Instance == null || WorldMapManager.Instance.WorldTile == null)
                return false;
            WorldRegionService svr = null;
            // Without a running WorldRegionService the area check cannot run, so the result is
            // false.
            if (API.DataService.StateRunning<WorldRegionService>())
            {
                svr = API.DataService.Get<WorldRegionService>();
            }
            if (svr == null)
                return false;


            // Both coordinates must be from 1 to 8191, so neighbours stay within 0 to 8192 and the
            // ushort casts below keep their values.
            if (nDataPosX < 8192 && nDataPosY < 8192 && nDataPosX > 0 && nDataPosY > 0)
            {
                for (int i = nDataPosX - 1; i < nDataPosX + 2; i++)
                {
                    for (int j = nDataPosY - 1; j < nDataPosY + 2; j++)
                    {
                        TileInfo info = WorldMapManager.Instance.WorldTile.GetTileInfo((ushort)i, (ushort)j);
                        if (info.Adscription == 0 && info.CityType == CityType.CONF_CITY_TYPE_BLOCK)
                        {
                            int originalX = 0;
                            int originalY = 0;
                            // Converts data coordinates to tile coordinates through the first
                            // TileMap before the Tile lookup.
                            TileMap.list[0].GetTileCoordByData(i, j, ref originalX, ref originalY);
                            Tile tile = Tile.Get(originalX, originalY);
                            if (tile == null)
                                return false;

                            //2.当前领地是否在，我的领地或，联盟领地内，否，返回false
                            var bInArea = svr.bHasMyOrAllianceArea(tile.areaID);
                            if (bInArea == false)
                                return false;

                            LayerSetting.TypeEnum type = tile.GetTerrainType();
                            //3.地块是否特殊地块，是，返回false;
                            if (!LayerSetting.IsWalkableLayer(type))
                                return false;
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

        private void OnCloseHandler(BubbleEventBase bEvent = null)
        {
            API.UIService.Close<PersonalBuildUPanelSvr>();
        }

        public override bool Stop()
        {
            if (base.Stop() == false)
            {
                return false;
            }

            mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
            mPanel.RemoveEventListener(DispatchEventDefine.PANELEVENT_SHOW, OnPanelShow);
            mPanel.RemoveEventListener(PersonalBuildUPanel.CLICK_BUILDINGPEROSNAL, OnClickBuild);
            mPanel.RemoveEventListener(PersonalBuildUPanel.CLICK_UPGRADE, OnClickUpgrade);
            Helper.GUI.HidePanel<PersonalBuildUPanel>();

            return true;
        }
        public override bool Destroy()
        {
            if (base.Destroy() == false)
            {
                return false;
            }

            Helper.GUI.DestroyPanel<PersonalBuildUPanel>();
            // The serializer is released here, so a later Create loads it again.
            mBuildSer = null;

            return true;
        }
        public override bool Reset()
        {
            if (base.Reset() == false)
            {
                return false;
            }

            return true;
        }
    }
}
