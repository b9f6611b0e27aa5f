/*
 * Opens a confirmation panel with ShowPanelHigher and routes its sure, cancel and close events
 * back to whoever started this service. Start takes an OK callback with its argument store and a
 * cancel callback with its argument store from the incoming VarStore, then opens the panel with
 * that same store. Either button runs its own callback with its stored arguments and then asks the
 * UI service to close this service. Stop drops both callbacks, destroys both argument stores and
 * unhooks the panel.
 */
using Civilization.Core.Var;
using Civilization.GameLogic.UI;
using UnityEngine;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Core.Helpers;

namespace Civilization.GameLogic.Service
{
    public class CommonTpsPanelService : BaseService
    {
        /// <summary>
        /// Signature shared by both button callbacks; the VarStore passed in is the one the caller
        /// packed right after the delegate.
        /// </summary>
        public delegate void MsgOkCallBack(VarStore var);

        private CommonTpsPanel mPanel;
        private MsgOkCallBack OkCallBack;
        private VarStore OkParams;
        private MsgOkCallBack CancelCallBack;
        private VarStore CancelParams;

        public CommonTpsPanelService() : base() { }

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
                //第三个存入了callback function
                varStore.Position = 3;
                // From position 3 the entries are read in a fixed order: OK delegate, OK argument
                // store, cancel delegate, cancel argument store. An entry of another type casts to
                // null, and the matching click handler then skips the call.
                OkCallBack = varStore.GetDelegate() as MsgOkCallBack;
                OkParams = varStore.GetObject() as VarStore;

                CancelCallBack = varStore.GetDelegate() as MsgOkCallBack;
                CancelParams = varStore.GetObject() as VarStore;
                // The whole store, including the entries before position 3, is handed to the
                // panel.
                mPanel = Helper.GUI.ShowPanelHigher<CommonTpsPanel>(varStore);
                mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                mPanel.AddEventListener((int)CommonTpsPanel.EventDefine.SureHandler, OnSureHanlder);
                mPanel.AddEventListener((int)CommonTpsPanel.EventDefine.CancelHandler, OnCancelHanlder);
                return true;
            }
            return false;
        }

        private void OnCancelHanlder(BubbleEventBase bEvent)
        {
            if (CancelCallBack != null) CancelCallBack(CancelParams);
            API.UIService.Close<CommonTpsPanelService>();
        }

        private void OnSureHanlder(BubbleEventBase bEvent)
        {
            if (OkCallBack != null) OkCallBack(OkParams);
            API.UIService.Close<CommonTpsPanelService>();

        }


        public override bool Stop()
        {
            if (base.Stop())
            {
                if (OkCallBack != null)
                {
                    OkCallBack = null;
                }

                // The argument stores are destroyed here, so they belong to this service once
                // Start has read them and must not be reused by callers after the panel closes.
                if (OkParams != null)
                {
                    OkParams.Destroy();
                    OkParams = null;
                }

                if (CancelCallBack != null)
                {
                    CancelCallBack = null;
                }

                if (CancelParams != null)
                {
                    CancelParams.Destroy();
                    CancelParams = null;
                }
                mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                mPanel.RemoveEventListener((int)CommonTpsPanel.EventDefine.SureHandler, OnSureHanlder);
                mPanel.RemoveEventListener((int)CommonTpsPanel.EventDefine.CancelHandler, OnCancelHanlder);
                Helper.GUI.HidePanel<CommonTpsPanel>();
                mPanel = null;
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                Helper.GUI.DestroyPanel<CommonTpsPanel>();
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
            API.UIService.Close<CommonTpsPanelService>();
        }
    }
}
