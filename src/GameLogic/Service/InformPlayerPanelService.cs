/*
 * Runs the player report dialog. Start reads the reported player's name and a base text from
 * wide-string slots 0 and 1, shows the panel with the same store, and listens for click and close
 * events. A click with data builds a report message from the stored name, the click's type and
 * text, and the base text, then asks for confirmation in an OK/Cancel box. The confirm callback
 * sends the message and closes the service only if the send returns true.
 */
using Civilization.Core;
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Net;
using Civilization.GameLogic.Model;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.UI;
using Civilization.Lanuch.SystemText;
using UnityEngine;
using Civilization.Core.Var;
using Civilization.Launch.Event;
using Civilization.Launch.Delegate;
using Civilization.GameLogic.Manager;

namespace Civilization.GameLogic.Service
{
    public class InformPlayerPanelService : BaseService
    {
        /// <summary>
        /// Only overwritten when Start receives a non-empty store.
        /// </summary>
        private string StrPalyerName = string.Empty;
        private InformPlayerPanel mPanel = null;
        private string BaseInform = string.Empty;

        public InformPlayerPanelService() : base() { }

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
                if(varStore != null && varStore.GetCount() > 0)
                {
                    StrPalyerName = varStore.GetWideStr(0);
                    BaseInform = varStore.GetWideStr(1);
                }
                mPanel = Helper.GUI.ShowPanel<InformPlayerPanel>(varStore);
                mPanel.AddEventListener(EventType.CE_CLICK, OnInformPlayer);
                mPanel.AddEventListener(UIEventType.UI_CLOSE, OnCloseHandler);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 点击举报按钮
        /// </summary>
        /// <param name="bEvent"></param>
        private void OnInformPlayer(BubbleEventBase bEvent)
        {
            // The name check comes before any event check, so a missing name is reported to the
            // user even for an empty click event.
            if (string.IsNullOrEmpty(StrPalyerName))
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("InformPlayer009"), SystemType.Text,false);
                return;
            }
            if (bEvent == null) { return; }
            BubbleEvent uI = bEvent as BubbleEvent;
            if (uI == null || uI.data == null) { return; }
            // Click data must carry an int report type at slot 0 and a wide string at slot 1; an
            // empty store sends nothing and opens no box.
            if(uI.data.GetCount() > 0 )
            {
                int nType = uI.data.GetInt(0);
                string info = uI.data.GetWideStr(1);
                // Field order is: CUTSOM_REPORT sub-type, player name, report type, click text,
                // base text.
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddInt((int)CustomReport.ECustomReport.CUTSOM_REPORT);
                varStore.AddWideStr(StrPalyerName);
                varStore.AddInt(nType);
                varStore.AddWideStr(info);
                varStore.AddWideStr(BaseInform);
                // The prepared store is handed to the message box along with OnSuerInForm as its
                // callback; the localized prompt includes the player name.
                API.CommonUI.ShowMsgBox(API.Text.GetUIString("InformPlayer010", StrPalyerName), MessageBoxType.OK_CANCEL, OnSuerInForm, varStore);
            }
        }

        private void OnSuerInForm(VarStore var)
        {
            // When SendCustom returns false, the dialog stays open.
            bool ret = Helper.Net.SendCustom((ushort)ENetWorkCmd.C2G_CUSTOM, var);
            if(ret)
            {
                API.UIService.Close<InformPlayerPanelService>();
            }
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                mPanel.RemoveEventListener(UIEventType.UI_CLOSE, OnCloseHandler);
                mPanel.RemoveEventListener(EventType.CE_CLICK, OnInformPlayer);
                Helper.GUI.HidePanel<InformPlayerPanel>();
                // Cleared so that a later Start attaches its listeners to whichever panel
                // ShowPanel returns then.
                mPanel = null;
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                Helper.GUI.DestroyPanel<InformPlayerPanel>();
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
            API.UIService.Close<InformPlayerPanelService>();
        }

    }
}
