/*
 * Runs a draw-rolls lottery panel for one item. Start takes the item's config from the first
 * object in the VarStore, listens for material-count changes and for the server's lottery result,
 * and shows the panel with its close and get-reward bubbles. A get-reward click sends a request
 * that carries the item ID. The reply is parsed into award items and paired with an angle from the
 * draw-rolls table before it is handed to the panel. Material changes for that item refresh the
 * panel's remaining-times display. Stop removes every subscription and destroys the panel instead
 * of hiding it.
 */
using Civilization;
using Civilization.Core;
using Civilization.Core.Net;
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Model;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.UI;

using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Lanuch.SystemText;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Civilization.Lanuch.Serializer;
using Civilization.Launch;
using UnityEngine.Networking;
using Civilization.Launch.Language;
using Civilization.GameLogic.Xml.Serializer;

namespace Civilization.GameLogic.Service
{
    public class CommonDrawRollsPanelService : BaseService
    {
        private CommonDrawRollsPanel mDrawRollsPanel = null;

        /// <summary>
        /// Config of the item this panel draws with. Its ID is used both to match material-card
        /// changes and in the outgoing request.
        /// </summary>
        private DSuperItemInfo mItemConfigInfo = null;

        private enum CLIENT_CUSTOMMSG_LOTTERY
        {
            /// <summary>
            /// Sub-command value written first in the get-reward request. OnGetReward writes the
            /// same 0 as a literal.
            /// </summary>
            CS_CHALLENGE_MSG_LOTTERY_BUY = 0,
        }

        public CommonDrawRollsPanelService()
        { 
            
        }

        public override bool Create()
        {
            if(base.Create())
            { 

                return true;
            }

            return base.Create();
        }

        public override bool Start(VarStore varStore = null)
        {
            if(base.Start(varStore))
            {
                // Start needs a store whose first object is the item config. With the default null
                // store this call throws a NullReferenceException. An object of another type
                // leaves mItemConfigInfo null, and then reward clicks send nothing.
                mItemConfigInfo = varStore.GetObject(0) as DSuperItemInfo;

                API.Event.Add(EventDefine.MaterialInfoDataView_Change, OnMaterialInfoDataChange);


                // Both subscriptions are made before the panel is shown. The handlers check
                // mDrawRollsPanel for null, so a message that arrives first is ignored.
                API.Recived.RegistCustomCallback((int)NetCommand.SC_SUB_MSG_NEW_RECV_CHALLENGE_MSG_LOTTERY_GET_REWARD, OnDrawRollsCustom);
               mDrawRollsPanel = API.GUI.ShowPanel<CommonDrawRollsPanel>(varStore);
                if (mDrawRollsPanel != null)
                {
                    mDrawRollsPanel.AddEventListener(UIEventDefine.BUBBLE_OFF_COMMONTITLEFUNC01, OnClickCloseBtn);
                    mDrawRollsPanel.AddEventListener(UIEventDefine.DRAWROLLS_EVENT_GETREWARD, OnGetReward);
                }

                return true;
            }

            return base.Start(varStore);
        }

        public override bool Reset()
        {
            if(base.Reset())
            { 

                return true;
            }

            return base.Reset();
        }

        public override bool Stop()
        {
            if(base.Stop())
            {
                API.Event.Remove(EventDefine.MaterialInfoDataView_Change, OnMaterialInfoDataChange);
                API.Recived.UnRegistCustomCallback((int)NetCommand.SC_SUB_MSG_NEW_RECV_CHALLENGE_MSG_LOTTERY_GET_REWARD, OnDrawRollsCustom);

                if (mDrawRollsPanel != null)
                {
                    mDrawRollsPanel.RemoveEventListener(UIEventDefine.BUBBLE_OFF_COMMONTITLEFUNC01, OnClickCloseBtn);
                    mDrawRollsPanel.RemoveEventListener(UIEventDefine.DRAWROLLS_EVENT_GETREWARD, OnGetReward);
                    // The panel is destroyed here rather than hidden, and mPanel is cleared with
                    // it.
                    API.GUI.DestroyPanel<CommonDrawRollsPanel>();
                    mDrawRollsPanel = null;
                }

                return true;
            }

            return base.Stop();
        }

        public override bool Destroy()
        {
            if(base.Destroy())
            {

                return true;
            }

            return base.Destroy();
        }

        private void  OnMaterialInfoDataChange(ObjectEvent oEvent)
        {
            VarStore varStore = oEvent.data;
            if (varStore != null )
            {
                if (mItemConfigInfo != null)
                {
                    // Entry 0 of the event data is the view mode and entry 1 is the card.
                    ViewMode viewMode = (ViewMode)varStore.GetInt(0);
                    if (viewMode == ViewMode.UPDATEVIEWOBJ || viewMode == ViewMode.ADDVIEWOBJ)
                    {
                        MaterialCard materialCard = varStore.GetObject(1) as MaterialCard;
                        if (materialCard != null)
                        {
                            // Add and update events count only when the card is this item. For
                            // removals, the count is read again whatever card was removed, because
                            // the removed card is not inspected.
                            if (materialCard.strID == mItemConfigInfo.ID)
                            {
                                MaterialInfoService materialInfoService = API.DataService.Get<MaterialInfoService>();
                                if (materialInfoService != null)
                                {
                                    // The panel receives the current total from
                                    // MaterialInfoService, not a difference. If the count drops
                                    // from 3 to 2, FreshLeftTimes gets 2.
                                    int count = materialInfoService.GetMaterialCardCount(mItemConfigInfo.ID);
                                    if (mDrawRollsPanel != null)
                                    {
                                        mDrawRollsPanel.FreshLeftTimes(count);
                                    }
                                }
                            }
                        }
                    }
                    else if (viewMode == ViewMode.REMOVEOBJ)
                    {
                        MaterialInfoService materialInfoService = API.DataService.Get<MaterialInfoService>();
                        if (materialInfoService != null)
                        {
                            int count = materialInfoService.GetMaterialCardCount(mItemConfigInfo.ID);
                            if (mDrawRollsPanel != null)
                            {
                                mDrawRollsPanel.FreshLeftTimes(count);
                            }
                        }
                    }
                }
            }
        }

        public void OnDrawRollsCustom(VarStore args)
        {
            // Reads use post-increment from index 2: the result is at 2 and the item count at 3,
            // then the append-info ID at 4, the award list at 5, the multiplier at 6 and the angle
            // position at 7.
            int position = 2;

            int bResult = args.GetInt(position++);
            // Only a result of 1 continues. Any other result, or an item count of 0, leaves the
            // panel unchanged.
            if (bResult != 1)
            { 
            
            }
            else
            {
                int countItem = args.GetInt(position++);
                if (countItem == 0)
                { 
                
                }
                else
                {
                    //给奖励
                    string strAppendInfoID = args.GetString(position++);
                    string strAwardIdlist = args.GetString(position++);
                    int nMulitiple = args.GetInt(position++);
                    int angelPos = args.GetInt(position++);

                    List<AwardItemData> tempNormalGetItems = new List<AwardItemData>();
                    // Turns the award ID list string and the multiplier into AwardItemData entries
                    // in tempNormalGetItems.
                    AwardItemCellDataModel.GetAwardItemCellData(strAwardIdlist, nMulitiple, ref tempNormalGetItems);

                    if (mDrawRollsPanel != null)
                    {
                        //自己定制表
                        DDrawRollsMainSer DrawRollSer = API.Serial.GetXmlSerializer<DDrawRollsMainSer>("");
                        if (DrawRollSer != null)
                        {
                            // The angle position from the reply is a row ID in the draw-rolls
                            // table. If no row has that ID, the panel gets nothing, even though
                            // the awards were parsed.
                            DDrawRollsMainInfo DrawRollSerInfo = DrawRollSer.GetByID(angelPos);
                            if (null != DrawRollSerInfo)
                            {
                                mDrawRollsPanel.InitGetItems(tempNormalGetItems, DrawRollSerInfo.Angle);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 关闭面板
        /// </summary>
        /// <param name="bEvent"></param>
        private void OnClickCloseBtn(BubbleEventBase bEvent)
        {
            API.UIService.Close<CommonDrawRollsPanelService>();
        }

        private void OnGetReward(BubbleEventBase bEvent)
        {
            
            if (mItemConfigInfo != null)
            {
                // The request body is sub-command 0 followed by the item ID. Nothing is sent when
                // the item config is missing.
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddInt(0);
                varStore.AddString(mItemConfigInfo.ID);

                Civilization.Core.Helpers.Helper.Net.SendCustom((int)NetCommand.CS_SEND_MSG_NEW_CHALLENGE_LOTTERY_GET_LOTTERY, varStore);
            }
        }

    }
}
