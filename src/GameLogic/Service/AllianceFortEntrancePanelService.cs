/*
 * Drives the alliance fort entrance view on the world map. Create registers an SC_FORT_OPT
 * callback that stays registered until Destroy. Start shows the panel, takes map coordinates from
 * the start arguments and hooks the close, click and show events. When the panel shows, the camera
 * is centered on the fort, panning, zooming and map clicks are locked, and the title comes from
 * the building there; OnRestMode undoes that lock in Destroy.
 */
using Civilization.Core.Var;
using Civilization.Core.Helpers;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.UI;
using Civilization.Launch.Delegate;
using EventDefine = Civilization.Launch.Event.EventDefine;
namespace Civilization.GameLogic.Service
{
    #region 联盟要塞表现
    public class AllianceFortEntrancePanelService : BaseService
    {
        private AllianceFortEntrancePanel mPanel;
        /// <summary>
        /// Fort coordinates, read from start argument slots 0 and 1 and adjusted by
        /// GetBuildPosByPos before any other use.
        /// </summary>
        private int nDatax = 0;
        private int nDatay = 0;
        /// <summary>
        /// Last tile reported through OnTileExtendClick. It stays null until one is reported and is
        /// then used by the extend button.
        /// </summary>
        private Tile mCurTile;
        public AllianceFortEntrancePanelService()
        {

        }

        public override bool Create()
        {
            if (base.Create())
            {
                API.Recived.RegistCustomCallback((int)EventDefine.SC_FORT_OPT, OnFortHandler);
                
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reading starts at CustomStartIdx itself, and that slot holds the sub-message. Only the
        /// destroy-fort sub-message is acted on; all others are ignored.
        /// </summary>
        private void OnFortHandler(VarStore args)
        {
            int index = (int)Launch.Event.Args.CustomStartIdx;
            AllianceFortMainPanelService.SC_SUB_MSG msg = (AllianceFortMainPanelService.SC_SUB_MSG)args.GetInt(index++);

            switch (msg)
            {
                case AllianceFortMainPanelService.SC_SUB_MSG.SC_SUB_MSG_DESTORY_FORT:
                    {
                        OnDelete(index, args);
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Leaves the fort view the same way the close button does: this service is closed and the
        /// main panel is opened as ground.
        /// </summary>
        private void OnDelete(int p, VarStore args)
        {
            API.UIService.Close<AllianceFortEntrancePanelService>();
            API.UIService.OpenGround<MainPanelService>(null);
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                mPanel = Helper.GUI.ShowPanel<AllianceFortEntrancePanel>(varStore);
                // Expects varStore to be non-null, with x at slot 0 and y at slot 1. The ref call
                // may rewrite both values before they are used later.
                nDatax = varStore.GetInt(0);
                nDatay = varStore.GetInt(1);
                WorldMapManager.Instance.GetBuildPosByPos(ref nDatax, ref nDatay);
            
                mPanel.AddEventListener((int)GUIEvent.Close, OnCloseHandler);
                mPanel.AddEventListener((int)GUIEvent.Click, OnBtnQueryExtendClick);
                mPanel.AddEventListener((int)GUIEvent.ShowPanel, OnShowPanel);

                return true;
            }
            return false;
        }

        private void OnShowPanel(Launch.Event.BubbleEventBase bEvent)
        {
            SetMode();
            SetFortName();
        }

        private void SetFortName()
        {
            // The coordinates are cast to ushort, so values outside 0..65535 wrap; for example,
            // 65537 becomes 1. If there is no building or no panel, the title stays unchanged.
            WorldBuildInfo bn = WorldMapManager.Instance.WorldBuild.GetBuildInfo((ushort)(nDatax), (ushort)(nDatay));
            
            if (bn != null && mPanel != null)
            {
                mPanel.SetTitle(bn.Name);
            }
        }

        private void OnBtnQueryExtendClick(Launch.Event.BubbleEventBase bEvent)
        {
            //先抑制所有的点击
            if (WorldMapManager.Instance != null)
            {
                // Map clicks are suppressed before the extension direction is computed from the
                // fort position and mCurTile.
                WorldMapManager.Instance.eCurMode = WorldMapManager.ClickMode.DontClick;

                ComponentDirection dir = WorldMapManager.Instance.GetExtendDir(nDatax, nDatay, mCurTile);

                QuerFortExtend(dir);
            }
        }

        public void OnTileExtendClick(Tile tile)
        {
            if (tile == null)
            {
                return;
            }

            mCurTile = tile;

            if (mPanel != null)
            {
                mPanel.ShowExtendInfo(tile);
            }
        }

        private void QuerFortExtend(ComponentDirection dir)
        {
        }

        private void SetMode()
        {
            if (WorldMapManager.Instance == null)
            {
                return;
            }
            // Centers the map on the fort, then locks pan and zoom at near camera distance with
            // clicks disabled; OnRestMode reverses each of these settings.
            WorldMapManager.Instance.OnWorldMapGotoPos(nDatax, nDatay, true);
            WorldMapManager.Instance.AllowMousePan(false);
            WorldMapManager.Instance.AllowZoom(false);
            WorldMapManager.Instance.SetCameraDistance(RtsCameraDistance.Near);
            WorldMapManager.Instance.eCurMode = WorldMapManager.ClickMode.DontClick;
            WorldMapManager.Instance.ResetAllTileBg();
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                // Drops every panel listener in one call before hiding the panel. The SC_FORT_OPT
                // callback stays registered until Destroy.
                mPanel.RemoveEventListeners();
                Helper.GUI.HidePanel<AllianceFortEntrancePanel>();
                mPanel = null;
                return true;
            }

            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                // Map settings are restored here rather than in Stop, before the callback is
                // unregistered and the panel is destroyed.
                OnRestMode();
                API.Recived.UnRegistCustomCallback((int)EventDefine.SC_FORT_OPT, OnFortHandler);
                Helper.GUI.DestroyPanel<AllianceFortEntrancePanel>();
                return true;
            }

            return false;
        }

        public override bool Reset()
        {
            if (base.Reset())
            {
                return true;
            }

            return false;
        }

        private void OnCloseHandler(Launch.Event.BubbleEventBase bEvent)
        {
            API.UIService.Close<AllianceFortEntrancePanelService>();
            API.UIService.OpenGround<MainPanelService>(null);
        }

        private void OnRestMode()
        {
            //打开world表现              
            if (WorldMapManager.Instance != null)
            {
                //打开所有的点击              
                if (WorldMapManager.Instance != null
                    && API.Scene.CurSceneType == SceneManager.SceneType.MainScene)
                {
                    WorldMapManager.Instance.AllowMousePan(true);
                }
                WorldMapManager.Instance.AllowZoom(true);
                WorldMapManager.Instance.SetCameraDistance(RtsCameraDistance.Normal);
                WorldMapManager.Instance.eCurMode = WorldMapManager.ClickMode.None;
                WorldMapManager.Instance.ResetAllTileBg();
            }
        }
    }
    #endregion
}
