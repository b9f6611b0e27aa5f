/*
 * Shows the BigTreasurePanel only when started with arguments, after first reading two ints from
 * them that it keeps for later. It closes its own service through the UI service when the panel
 * raises its close event. Stop unhooks that listener, hides the panel, drops the reference and
 * resets the selected tile state on the world map. Destroy sends the two saved ints in an event
 * before destroying the panel. UpdateTileDetail passes tile detail to the panel only while the
 * panel exists and is showing.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.UI;
using Civilization.Launch.Define;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.GameLogic.Scene.World;

namespace Civilization.GameLogic.Service
{
    public class BigTreasurePanelService:BaseService
    {
        public const int SC_SUB_MSG_GRID_INFO = 3;
        //UI
        private BigTreasurePanel mPanel;
        
        /// <summary>
        /// Together with mnDatay, set in Start and left alone by Stop, so Destroy can still send
        /// both values after the panel is gone.
        /// </summary>
        private int mnDatax;
        private int mnDatay;

        public BigTreasurePanelService()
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
        

        /// <summary>
        /// A null varStore makes Start return false and shows no panel, even when base.Start
        /// succeeded. The two GetInt calls read in sequence, so the caller must put these two ints
        /// first; the same store then goes on to the panel.
        /// </summary>
        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore) && varStore != null)
            {
                mnDatax = varStore.GetInt();
                mnDatay = varStore.GetInt();

                mPanel = Helper.GUI.ShowPanel<BigTreasurePanel>(varStore);
                mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE,OnCloseHandler);

                return true;
            }
            return false;
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                // The listener is removed before mPanel is cleared, because the reference is
                // needed to unhook it.
                mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                Helper.GUI.HidePanel<BigTreasurePanel>();
                mPanel = null;

                // Runs on every successful Stop, so closing this panel always resets the selected
                // tile state on the world map.
                GameLogic.Scene.World.WorldMapManager.Instance.ResetSelectedTileMapAdscrip();

                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                // A fresh store carries the two ints in the order Start read them, so handlers of
                // Reserved_Message_Define_30 receive them in that order.
                VarStore vars = VarStore.CreateVarStore();
                vars.AddInt(mnDatax);
                vars.AddInt(mnDatay);
                API.Event.Send(EventDefine.Reserved_Message_Define_30, vars);


                Helper.GUI.DestroyPanel<BigTreasurePanel>();
   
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
            // Closing goes through the UI service by type rather than hiding the panel here.
            API.UIService.Close<BigTreasurePanelService>();
        }

        public void UpdateTileDetail(Civilization.GameLogic.Scene.World.TileDetailInfo tileDetailInfo)
        {
            // Ignored before Start, after Stop (mPanel is null) or while the panel is hidden.
            if (mPanel != null && mPanel.IsShow())
            {
                mPanel.UpdateTileDetail(tileDetailInfo);
            }
        }
    }

}
