/*
 * Lists repair options for the player's current world type in a vertical looping scroll of
 * RepairPanelCell rows. OnShow loads the options from the DAutoRepairSer table and refills the
 * list from its first row. A row's confirm button bubbles RepairPanelCellEvent carrying its
 * DAutoRepairInfo, and the handler acts by ID. ID 0 asks for confirmation, then deletes the local
 * region version folder and returns to login. ID 1 asks for confirmation, then sends a
 * redeploy-all custom message to the server, and after either case the panel is closed through
 * RepairPanelService.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.GameLogic.Service;
using Civilization.Launch.Event;
using Civilization.GameLogic.Xml.Serializer;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.GameLogic.Define;

namespace Civilization.GameLogic.UI
{
    public class RepairPanel : IPanel
    {
        private Button mCloseBtn;
        LoopVerticalScrollRect mLoopVerticalScrollRect;
        

        public RepairPanel() : base("RepairPanel", true)
        {
        }

        public override void OnStart()
        {
            mLoopVerticalScrollRect = this.GetChild<LoopVerticalScrollRect>("CondScroll");
            if (mLoopVerticalScrollRect != null)
            {
                mLoopVerticalScrollRect.SetCellClass<RepairPanelCell>();
                // Receives the confirm clicks that RepairPanelCell bubbles up with its own data.
                mLoopVerticalScrollRect.AddEventListener(RepairPanelCell.RepairPanelCellEvent, OnBubbleEventHandler);
            }
            mCloseBtn = this.GetChild<Button>("UIFrame/btnClose");
            if (mCloseBtn != null)
            {
                mCloseBtn.onClick.AddListener(ClosePanel);
            }
        }

        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow();

            // The serializer is requested with an empty key, and the options are then chosen by
            // the role's world type.
            DAutoRepairSer autoRepairSer = API.Serial.GetXmlSerializer<DAutoRepairSer>(string.Empty);
            if (autoRepairSer != null)
            {
                var repairInfo = autoRepairSer.GetData(API.Role.WorldType);
                if (repairInfo != null && mLoopVerticalScrollRect != null)
                {
                    mLoopVerticalScrollRect.ClearCells();
                    mLoopVerticalScrollRect.SetObjectsToFill(new System.Collections.ArrayList(repairInfo));
                    // After the data is replaced, the list is rebuilt starting at index 0, so it
                    // opens at the first option.
                    mLoopVerticalScrollRect.RefillCells(0);
                }
            }
        }
        public override void OnHide()
        {
            base.OnHide();
        }

        public override void OnDestroy()
        {
            if (mLoopVerticalScrollRect != null)
            {
                mLoopVerticalScrollRect.RemoveEventListener(RepairPanelCell.RepairPanelCellEvent, OnBubbleEventHandler);
                mLoopVerticalScrollRect.ClearCells();
                mLoopVerticalScrollRect = null;
            }

            if (mCloseBtn != null)
            {
                mCloseBtn.onClick.RemoveListener(ClosePanel);
                mCloseBtn = null;
            }

            base.OnDestroy();
        }

        private void OnBubbleEventHandler(BubbleEventBase bEvent)
        {
            var realEvent = bEvent as BubbleEvent;
            if (realEvent != null && realEvent.data != null)
            {
                // RepairPanelCell stores its data as the first object in the VarStore, so
                // GetObject(0) returns the clicked row's DAutoRepairInfo.
                DAutoRepairInfo info = realEvent.data.GetObject(0) as DAutoRepairInfo;
                if (info != null)
                {

                    if (info.ID == 0)
                    {
                        API.CommonUI.ShowMsgBox(API.Text.GetUIString("UI_SystemSetting_34"), MessageBoxType.OK_CANCEL, (VarStore val) =>
                        {
                            // The directory is deleted recursively before returning to login.
                            QFileUtils.DeleteDir(LocalPathDefine.mLocalRegionVersionPath, true);
                            API.Setting.BackToLogin();

                        });
                    }
                    else if(info.ID == 1)
                    {
                        API.CommonUI.ShowMsgBox(API.Text.GetUIString("UI_SystemSetting_35"), MessageBoxType.OK_CANCEL, (VarStore val) =>
                        {
                            VarStore store = VarStore.CreateVarStore();
                            // The request type is sent as an int inside a custom army-management
                            // message.
                            store.AddInt((int)NetProtolType.RedeployAll);
                            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_ARMY_MGT, store);
                        });
                    }
                    // Runs right after the message box is opened, without waiting for an answer,
                    // and also for IDs with no action of their own.
                    API.UIService.Close<RepairPanelService>();
                }
            }
        }

        /// <summary>
        /// Closes by bubbling UIEVENT_CLOSE to whatever owns the panel, not by calling the service
        /// directly.
        /// </summary>
        private void ClosePanel()
        {
            var e = new BubbleEvent(DispatchEventDefine.UIEVENT_CLOSE, null);
            this.DispatchEvent(e);
        }
    }
}
