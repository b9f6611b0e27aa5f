/*
 * Opens the assist learning panel, keeps the General passed in at start, and turns two panel
 * actions into network messages. Start shows the panel, subscribes four panel events and captures
 * the General. Stop removes the same four subscriptions before hiding the panel and dropping the
 * reference, so Stop relies on an earlier successful Start. Learning and switching both send the
 * General's objIndex followed by the index chosen in the panel, each under its own message code.
 */
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.UI;
using Civilization.Launch.Event;
using System.Collections.Generic;

namespace Civilization.GameLogic.Service
{
    public class AssistLearnPanelService : BaseService
    {
        public enum PropDetailType
        {
            Atk = 0,
            Def = 1,
            Develop = 2,
            Policy = 3,
        }

        /// <summary>
        /// These are the panel event ids this service listens for and the custom message codes it
        /// sends; the close id 99001 is the same one the other panel services here listen for.
        /// </summary>
        private const int EventClose = 99001;
        private const int EventAfterShowPanel = 1000;
        private const int EventLearnAssist = 2002;
        private const int EventSwitchProfession = 2003;
        private const int MsgStudyAssist = 705;
        private const int MsgSwitchProfession = 710;

        /// <summary>
        /// Set in Start and cleared in Stop; Stop calls into it without a null check.
        /// </summary>
        private GameLogic.UI.AssistLearnPanel mPanel = null;

        //ui 展示使用的数据引用
        private General mGeneral = null;
        private PropDetailType mDetailType = PropDetailType.Atk;
        private Dictionary<string, float> mTalentProps = null;

        public AssistLearnPanelService()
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

            // The start store is forwarded to the panel unchanged, so the panel can read the same
            // slots this service reads.
            mPanel = Helper.GUI.ShowPanel<AssistLearnPanel>(varStore);

            // 关闭界面
            mPanel.AddEventListener(EventClose, OnCloseHandler);
            mPanel.AddEventListener(EventAfterShowPanel, OnAfterShowPanel);
            mPanel.AddEventListener(EventLearnAssist, OnLearnAssist);
            mPanel.AddEventListener(EventSwitchProfession, OnSwitchProffesion);

            // The General comes from slot 1. If the store is missing or that slot is not a
            // General, mGeneral keeps its current value, and while it is null the learn and switch
            // handlers return without sending.
            if (varStore != null && varStore.GetCount() >= 1)
            {
                mGeneral = varStore.GetObject(1) as General;
            }
            return true;
        }
        public override bool Stop()
        {
            if (!base.Stop())
            {
                return false;
            }

            // Unsubscribes exactly the four handlers added in Start, before the panel is hidden
            // and released.
            mPanel.RemoveEventListener(EventLearnAssist, OnLearnAssist);
            mPanel.RemoveEventListener(EventAfterShowPanel, OnAfterShowPanel);
            mPanel.RemoveEventListener(EventSwitchProfession, OnSwitchProffesion);
            mPanel.RemoveEventListener(EventClose, OnCloseHandler);

            Helper.GUI.HidePanel<AssistLearnPanel>();
            mPanel = null;
            return true;
        }
        public override bool Destroy()
        {
            if (!base.Destroy())
            {
                return false;
            }

            Helper.GUI.DestroyPanel<AssistLearnPanel>();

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
        private void OnCloseHandler(BubbleEventBase bEvent)
        {

            API.UIService.Close<AssistLearnPanelService>();
        }

        private void OnAfterShowPanel(BubbleEventBase bEvent)
        {
            UpdateUI();
        }

        /// <summary>
        /// Slot 0 of the event data holds the chosen index. For example, index 2 on a General with
        /// objIndex 15 sends message 705 with the ints 15 and 2, in that order.
        /// </summary>
        private void OnLearnAssist(BubbleEventBase bEvent)
        {
            UIEvent uiEvt = bEvent as UIEvent;

            if (uiEvt == null || uiEvt.data == null || mGeneral == null)
            {
                return;
            }

            int index = uiEvt.data.GetInt(0);

            VarStore msgVar = VarStore.CreateVarStore();
            msgVar.AddInt(mGeneral.objIndex);
            msgVar.AddInt(index);

            Helper.Net.SendCustom(MsgStudyAssist, msgVar);
        }

        /// <summary>
        /// Packs the same two ints as OnLearnAssist but sends them under message code 710.
        /// </summary>
        private void OnSwitchProffesion(BubbleEventBase bEvent)
        {
            UIEvent uiEvt = bEvent as UIEvent;

            if (uiEvt == null || uiEvt.data == null || mGeneral == null)
            {
                return;
            }

            int index = uiEvt.data.GetInt(0);
            VarStore msgVar = VarStore.CreateVarStore();
            msgVar.AddInt(mGeneral.objIndex);
            msgVar.AddInt(index);

            Helper.Net.SendCustom(MsgSwitchProfession, msgVar);
        }
        #endregion

        private void UpdateUI()
        {
        }
    }
}
