/*
 * Shows a hero formation panel for one general and turns the panel's switch and reset actions into
 * server requests. Start reads the general from slot 1 of the start arguments and shows the panel
 * in the high layer. Switch and reset each send CS_GENERAE_OPERATION carrying a sub-operation, the
 * general's strUID and the formation index taken from the event. The general reference outlives
 * Stop and is cleared only on Destroy.
 */
using Civilization.Core.Helpers;
using Civilization.GameLogic.UI;
using Civilization.Launch;
using Civilization.Core.Var;
using Civilization.Core.Event;
using Civilization.GameLogic.Event;
using Civilization.Launch.Event;
using Civilization.Core;
using Civilization.GameLogic.ServerData;
using Civilization.Launch.Delegate;
using Civilization.GameLogic.Model;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Manager;
namespace Civilization.GameLogic.Service
{
    public class HeroFormationInfoPanelService : BaseService
    {
        #region member
        /// <summary>
        /// This is set in Start and cleared in Stop, so the panel listeners live only between those
        /// two calls.
        /// </summary>
        private HeroFormationInfoPanel mPanel = null;        
        /// <summary>
        /// The general whose formation is changed; its strUID identifies it in every request.
        /// </summary>
        private General mGeneral = null;        
        #endregion
     
        #region Public API
        public HeroFormationInfoPanelService() {}
        #endregion

        #region Private API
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
                // Slot 1 of the start arguments is expected to hold the General; the panel
                // receives the same VarStore.
                mGeneral = varStore.GetObject(1) as General;
                mPanel = Helper.GUI.ShowPanelHigh<HeroFormationInfoPanel>(varStore, true);
                mPanel.AddEventListener(EventDefine.Eventdefine_CloseWindow, OnCloseHandler);
                mPanel.AddEventListener(EventDefine.HeroFormationInfoPanel_Switch, OnSwitchFormationHandler);
                mPanel.AddEventListener(EventDefine.HeroFormationInfoPanel_Reset, OnResetFormationHandler);

                return true;
            }
            return false;
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                mPanel.RemoveEventListener(EventDefine.Eventdefine_CloseWindow, OnCloseHandler);
                mPanel.RemoveEventListener(EventDefine.HeroFormationInfoPanel_Switch, OnSwitchFormationHandler);
                mPanel.RemoveEventListener(EventDefine.HeroFormationInfoPanel_Reset, OnResetFormationHandler);
                Helper.GUI.HidePanel<HeroFormationInfoPanel>();               
                mPanel = null;

                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                // The general is dropped here rather than in Stop, so a stopped but not destroyed
                // service still holds it.
                mGeneral = null;
                Helper.GUI.DestroyPanel<HeroFormationInfoPanel>();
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

        void OnCloseHandler(BubbleEventBase bEvent)
        {
            API.UIService.Close<HeroFormationInfoPanelService>();
        }

        void OnSwitchFormationHandler(BubbleEventBase bEvent)
        {
            UIEvent uiEvent = bEvent as UIEvent;
            if (uiEvent != null && uiEvent.data != null)
            {
                // Slot 0 of the event data is the formation index. The request is sent as
                // CG_CHANGE_FORMATION, UID, index.
                int index = uiEvent.data.GetInt(0);
                if (mGeneral != null)
                {
                    VarStore newVs = VarStore.CreateVarStore();
                    newVs.AddInt((int)C2S_General.CG_CHANGE_FORMATION);
                    newVs.AddString(mGeneral.strUID);
                    newVs.AddInt(index);
                    Helper.Net.SendCustom(C2S.CS_GENERAE_OPERATION, newVs);
                }
            }

        }

        void OnResetFormationHandler(BubbleEventBase bEvent)
        {
            UIEvent uiEvent = bEvent as UIEvent;
            if (uiEvent != null && uiEvent.data != null)
            {
                // This has the same request layout as switching, but with CG_RESET_FORMATION as
                // the sub-operation.
                int index = uiEvent.data.GetInt(0);
                if (mGeneral != null)
                {
                    VarStore newVs = VarStore.CreateVarStore();
                    newVs.AddInt((int)C2S_General.CG_RESET_FORMATION);
                    newVs.AddString(mGeneral.strUID);
                    newVs.AddInt(index);
                    Helper.Net.SendCustom(C2S.CS_GENERAE_OPERATION, newVs);
                }
            }
        }
        #endregion
    }

}
