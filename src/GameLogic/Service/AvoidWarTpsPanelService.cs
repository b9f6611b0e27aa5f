/*
 * Shows a confirmation panel with three choices: confirm one, confirm all and cancel. Each choice
 * runs a caller-supplied callback with its own parameter store and then closes the service. Start
 * reads three callback/parameter pairs from the start store and then hands the same store to the
 * panel. Each choice runs at most its one callback before asking the UI service to close. Stop
 * clears the callbacks, destroys the three parameter stores and unsubscribes the four handlers.
 */
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.UI;
using Civilization.Launch.Event;
using UnityEngine;


namespace Civilization.GameLogic.Service
{
    public class AvoidWarTpsPanelService : BaseService
    {
        /// <summary>
        /// This signature is shared by all three callbacks; each one receives the parameter store
        /// read right after it in Start.
        /// </summary>
        public delegate void MsgOkCallBack(VarStore var);

        private const int EventClose = 99001;
        private const int EventOneSure = 10001;
        private const int EventOneCancel = 10002;
        private const int EventAllSure = 10003;

        private AvoidWarTpsPanel mPanel = null;
        /// <summary>
        /// From Start on, the service owns the three parameter stores, because Stop destroys each
        /// of them; callers must not reuse them after handing them over.
        /// </summary>
        private AvoidWarTpsPanelService.MsgOkCallBack OkCallBack;
        private VarStore OkParams;
        private AvoidWarTpsPanelService.MsgOkCallBack AllOkCallBack;
        private VarStore AllOkParams;
        private AvoidWarTpsPanelService.MsgOkCallBack CancelCallBack;
        private VarStore CancelParams;

        public AvoidWarTpsPanelService()
        {

        }

        public override bool Create()
        {
            if (!base.Create())
            {
                return false;
            }
            return true;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (!base.Start(varStore))
            {
                return false;
            }

            // Reading starts at position 3 and goes in order: confirm-one callback and params,
            // confirm-all callback and params, then cancel callback and params. The caller must
            // add them in that order after the first three entries. A slot of the wrong type
            // leaves that field null, and the matching button then only closes the service.
            varStore.Position = 3;
            this.OkCallBack = (varStore.GetDelegate() as AvoidWarTpsPanelService.MsgOkCallBack);
            this.OkParams = (varStore.GetObject() as VarStore);
            this.AllOkCallBack = (varStore.GetDelegate() as AvoidWarTpsPanelService.MsgOkCallBack);
            this.AllOkParams = (varStore.GetObject() as VarStore);
            this.CancelCallBack = (varStore.GetDelegate() as AvoidWarTpsPanelService.MsgOkCallBack);
            this.CancelParams = (varStore.GetObject() as VarStore);
            //给UI层穿 varStore -- 打开UI
            mPanel = Helper.GUI.ShowPanelHigher<AvoidWarTpsPanel>(varStore, true, string.Empty);
            // 关闭界面
            mPanel.AddEventListener(EventClose, OnCloseHandler);

            mPanel.AddEventListener(EventOneSure, OnSureHanlder);

            mPanel.AddEventListener(EventOneCancel, OnCancelHanlder);

            mPanel.AddEventListener(EventAllSure, AllSureHanlder);
            return true;
        }

        /// <summary>
        /// A null callback is skipped, so a caller may leave any choice without an action; the
        /// close happens either way.
        /// </summary>
        private void OnCancelHanlder(BubbleEventBase bEvent)
        {
            if (CancelCallBack != null)
            {
                CancelCallBack(CancelParams);
            }
            API.UIService.Close<AvoidWarTpsPanelService>();
        }

        private void OnSureHanlder(BubbleEventBase bEvent)
        {

            if (OkCallBack != null)
            {
                OkCallBack(OkParams);
            }
            API.UIService.Close<AvoidWarTpsPanelService>();
        }

        private void AllSureHanlder(BubbleEventBase bEvent)
        {
          
            if (AllOkCallBack != null)
            {
                AllOkCallBack(AllOkParams);
            }
            API.UIService.Close<AvoidWarTpsPanelService>();
        }

        public override bool Stop()
        {
            if (!base.Stop())
            {
                return false;
            }
            // Each parameter store is destroyed and nulled here, but only after base.Stop
            // succeeds; if base.Stop fails, none of them is released.
            this.OkCallBack = null;
            if (this.OkParams != null)
            {
                this.OkParams.Destroy();
                this.OkParams = null;
            }
            this.AllOkCallBack = null;
            if (this.AllOkParams != null)
            {
                this.AllOkParams.Destroy();
                this.AllOkParams = null;
            }
            this.CancelCallBack = null;
            if (this.CancelParams != null)
            {
                this.CancelParams.Destroy();
                this.CancelParams = null;
            }
            mPanel.RemoveEventListener(EventClose, OnCloseHandler);

            mPanel.RemoveEventListener(EventOneSure, OnSureHanlder);
            mPanel.RemoveEventListener(EventOneCancel, OnCancelHanlder);
            mPanel.RemoveEventListener(EventAllSure, AllSureHanlder);

            Helper.GUI.HidePanel<AvoidWarTpsPanel>();
            mPanel = null;
            return true;
        }
        public override bool Destroy()
        {
            if (!base.Destroy())
            {
                return false;
            }

            Helper.GUI.DestroyPanel<AvoidWarTpsPanel>();

            return true;
        }

        public override bool Reset()
        {
            if (!base.Reset())
            {
                return false;
            }
            return true;
        }

        #region MyRegion
        /// <summary>
        /// Closing without making a choice runs none of the callbacks, not even the cancel one.
        /// </summary>
        private void OnCloseHandler(BubbleEventBase bEvent)
        {
            API.UIService.Close<AvoidWarTpsPanelService>();
        }
        #endregion
    }
}
