/*
 * Runs a draw panel that spends the material card "Packet001". Start subscribes to material
 * changes, registers the draw-result network callback and shows the panel, and Stop undoes all
 * three and destroys the panel. A reward click asks MaterialInfoService to use one Packet001, and
 * material change events refresh the remaining count on the panel. A draw-result reply builds the
 * award list and passes it, together with the round's Angle, to the panel.
 */
using System.Collections.Generic;
using Civilization.Core.Helpers;
using Civilization.Core.Net;
using Civilization.Core.Var;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Model;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
namespace Civilization.GameLogic.Service
{
    public class DrawRollsPanelService : BaseService
    {

        public DrawRollsPanelService()
        {
        }

        /// <summary>
        /// Set in Start and cleared in Stop. Every handler that uses it checks it for null first.
        /// </summary>
        private DrawRollsPanel mDrawRollsPanel;

        public override bool Create()
        {
            if (base.Create())
            {
                return true;
            }
            return base.Create();
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                // These subscriptions last only from Start to Stop, so material changes and draw
                // results are ignored while the service is stopped.
                API.Event.Add(Launch.Event.EventDefine.MaterialInfoDataView_Change, OnMaterialInfoDataChange);
                API.Recived.RegistCustomCallback((int)CMDRetCustoms.DrawRollsCard, OnDrawRollsCustom);
                mDrawRollsPanel = Helper.GUI.ShowPanel<DrawRollsPanel>();

                if (mDrawRollsPanel != null)
                {
                    mDrawRollsPanel.AddEventListener(DrawRollsPanel.DrawRollsPanelOnClickEvent,
                        OnClickCloseBtn);
                    mDrawRollsPanel.AddEventListener(DrawRollsPanel.DrawRollsPanelOnGetRewardEvent, OnGetReward);
                }
                return true;
            }

            return base.Start(varStore);
        }

        public override bool Reset()
        {
            if (base.Reset())
            {
                return true;
            }
            return base.Reset();
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                API.Event.Remove(Launch.Event.EventDefine.MaterialInfoDataView_Change, OnMaterialInfoDataChange);
                API.Recived.UnRegistCustomCallback((int)CMDRetCustoms.DrawRollsCard, OnDrawRollsCustom);

                if (mDrawRollsPanel != null)
                {
                    mDrawRollsPanel.RemoveEventListener(DrawRollsPanel.DrawRollsPanelOnClickEvent,
                        OnClickCloseBtn);
                    mDrawRollsPanel.RemoveEventListener(DrawRollsPanel.DrawRollsPanelOnGetRewardEvent, OnGetReward);
                    // Unlike the dialogue and daily-task services, this one destroys the panel in
                    // Stop instead of only hiding it.
                    Helper.GUI.DestroyPanel<DrawRollsPanel>();
                    mDrawRollsPanel = null;
                }
                return true;
            }
            return base.Stop();
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                return true;
            }
            return base.Destroy();
        }

        private void OnMaterialInfoDataChange(ObjectEvent oEvent)
        {
            VarStore varStore = oEvent.data;
            if (varStore != null)
            {
                // Slot 0 holds the view mode and slot 1 holds the affected MaterialCard.
                ViewMode viewmode = (ViewMode)varStore.GetInt(0);
                // Adds and updates trigger a refresh only for Packet001 cards, but any removal
                // triggers one, because a removed card is not inspected.
                if (viewmode == ViewMode.UPDATEVIEWOBJ || viewmode == ViewMode.ADDVIEWOBJ)
                {
                    MaterialCard data = varStore.GetObject(1) as MaterialCard;
                    if (data != null && data.strID == "Packet001")
                    {
                        MaterialInfoService materialInfoService = API.DataService.Get<MaterialInfoService>();
                        if (materialInfoService != null)
                        {
                            // The displayed count is always read again from MaterialInfoService
                            // rather than taken from the event.
                            int leftCount = materialInfoService.GetMaterialCardCount("Packet001");
                            if (mDrawRollsPanel != null)
                            {
                                mDrawRollsPanel.FreshLeftTimes(leftCount);
                            }
                        }
                    }
                }
                else if (viewmode == ViewMode.REMOVEOBJ)
                {
                    MaterialInfoService materialInfoService = API.DataService.Get<MaterialInfoService>();
                    if (materialInfoService != null)
                    {
                        int leftCount = materialInfoService.GetMaterialCardCount("Packet001");
                        if (mDrawRollsPanel != null)
                        {
                            mDrawRollsPanel.FreshLeftTimes(leftCount);
                        }
                    }
                }
            }
        }

        public void OnDrawRollsCustom(VarStore args)
        {
            int index = 2;
            // The reply is used only when the flag in slot 2 is 1.
            int flag = args.GetInt(index++);
            if (flag != 1)
            {
                return;
            }
            int code = args.GetInt(index++);
            // Award data is read only when the code is non-zero. A code of 0 ends the handler with
            // nothing shown.
            if (code != 0)
            {
                string type = args.GetString(index++);
                string protoV = args.GetString(index++);
                int guid = args.GetInt(index++);
                int roundId = args.GetInt(index++);
                List<AwardItemData> dataModels = new List<AwardItemData>();
                // protoV and guid are passed to GetAwardItemCellData, which fills dataModels.
                // roundId selects the DDrawRollsMainInfo whose Angle goes to the panel with those
                // items.
                AwardItemCellDataModel.GetAwardItemCellData(protoV, guid, ref dataModels);
                // Nothing is shown if the panel is gone, the serializer is missing, or roundId has
                // no entry.
                if (mDrawRollsPanel != null)
                {
                    DDrawRollsMainSer drawsRoleSer =
                        API.Serial.GetXmlSerializer<DDrawRollsMainSer>(string.Empty);
                    if (drawsRoleSer != null)
                    {
                        DDrawRollsMainInfo info = drawsRoleSer.GetByID(roundId);
                        if (info != null)
                        {
                            mDrawRollsPanel.InitGetItems(dataModels, info.Angle);
                        }
                    }
                }
            }

        }
        private void OnClickCloseBtn(BubbleEventBase bEvent)
        {
            // Closing is routed through API.UIService rather than hiding the panel directly.
            API.UIService.Close<DrawRollsPanelService>();
        }

        private void OnGetReward(BubbleEventBase bEvent)
        {
            MaterialInfoService materialInfoService = API.DataService.Get<MaterialInfoService>();
            if (materialInfoService != null)
            {
                // Requests the use of one Packet001. This method does not update the panel, and
                // the remaining count changes only when a material change event arrives.
                materialInfoService.SendUseItem("Packet001", 1, string.Empty);
            }
        }
    }
}
