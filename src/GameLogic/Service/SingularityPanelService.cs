/*
 * Shows the singularity panel for a map building and asks SingularityDataService for that spot's
 * data. Start takes the building from object 0 of the store, keeps its server coordinates in mPosX
 * and mPosY, sends the query and opens the panel with the same store. Later results arrive through
 * the public Update and UpdateTileDetail, which pass them on only while a panel exists. Closing
 * the panel closes the service.
 */
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Event;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.Scene.World;
using Civilization.Launch.Helpers;
using Civilization.GameLogic.Xml.Serializer;
namespace Civilization.GameLogic.Service
{
    public class SingularityPanelService : BaseService
    {
        public const int SC_SUB_MSG_GRID_INFO = 3;
        private SingularityPanel mPanel = null;
        /// <summary>
        /// Server coordinates of the last building opened. Stop doesn't reset them, so they carry
        /// over to the next Start.
        /// </summary>
        protected int mPosX = 0;
        protected int mPosY = 0;

        public SingularityPanelService()
        {

        }
        public override bool Create()
        {
            if (base.Create())
            {
                return true;
            }

            return false;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                SingularityDataService singularityService = API.DataService.Get<SingularityDataService>();
                // Queries are sent only when the store has values. If object 0 is not a
                // WorldBuildInfo, the coordinates stay as they were.
                if (varStore != null && varStore.GetCount() > 0)
                {
                    singularityService.SendQuerySingularity(mPosX, mPosY);
                    WorldBuildInfo worldBuildInfo = varStore.GetObject(0) as WorldBuildInfo;
                    if (worldBuildInfo != null)
                    {
                        mPosX = worldBuildInfo.ServerX;
                        mPosY = worldBuildInfo.ServerY;
                        singularityService.SendQuerySingularity(mPosX, mPosY);
                    }
                }

                mPanel = Helper.GUI.ShowPanel<SingularityPanel>(varStore);
                mPanel.AddEventListener(EventDefine.Close, OnCloseHandler);
                return true;
            }
            return false;
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                mPanel.RemoveEventListener(EventDefine.Close, OnCloseHandler);

                Helper.GUI.HidePanel<SingularityPanel>();
                mPanel = null;
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                Helper.GUI.DestroyPanel<SingularityPanel>();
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

        private void OnCloseHandler(BubbleEventBase bEvent)
        {
            API.UIService.Close<SingularityPanelService>();
        }

        public void UpdateTileDetail(TileDetailInfo tileDetailInfo)
        {
            // Tile details reach the panel only when it exists and IsShow reports it visible.
            if (mPanel != null && mPanel.IsShow())
            {
                mPanel.UpdateTileDetail(tileDetailInfo);
            }
        }

        public void Update(SingularityDataService.SingularityInfo singularityInfo)
        {
            // A null result or a missing panel is ignored; unlike UpdateTileDetail, visibility is
            // not checked.
            if (singularityInfo == null || mPanel == null)
                return;
            mPanel.UpdateUI(singularityInfo);
        }
    }
}
