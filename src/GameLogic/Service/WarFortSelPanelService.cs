/*
 * Shows the war fort option list for a map cell whose X and Y are the first two ints of the start
 * store. Once the panel reports it is shown, a query with those coordinates and a leading 1 goes
 * to the server. The SERVER_CUSTOMMSG_WAR_FORT reply sets the order limit and, for fort ID 1, also
 * the deployed count, the countdown and the selectable type. Picking an item sends the same client
 * message with a leading 0, the chosen ID and the coordinates, then closes the service.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.UI;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Core.Event;

namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// 战争要塞选项列表
    /// </summary>
    public class WarFortSelPanelService : BaseService
    {
        private WarFortSelPanel mPanel;
      
        /// <summary>
        /// 战争寨X坐标
        /// </summary>
        private int mFortPosX = 0;
        /// <summary>
        /// 战争寨Y坐标
        /// </summary>
        private int mFortPosY = 0;

        public WarFortSelPanelService() : base()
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
            // Start returns false when no store is given, even if the base start succeeded, so the
            // panel is never shown without coordinates.
            if (base.Start(varStore) && varStore != null)
            {
                mFortPosX = varStore.GetInt(0);
                mFortPosY = varStore.GetInt(1);
                mPanel = Helper.GUI.ShowPanel<WarFortSelPanel>(varStore);
                mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                mPanel.AddEventListener(WarFortSelPanel.AFTER_SHOW_PANEL, OnAfterShow);
                mPanel.AddEventListener(WarFortSelPanel.SEL_WAR_WARN_ITEM, OnSetlWarWarnItem);
                API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_WAR_FORT, OnRecWarFortInfoHandler);
                return true;
            }
            return false;
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                // mPanel is used directly here, so this relies on Start having succeeded; the
                // reference is dropped after hiding.
                mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                mPanel.RemoveEventListener(WarFortSelPanel.AFTER_SHOW_PANEL, OnAfterShow);
                mPanel.RemoveEventListener(WarFortSelPanel.SEL_WAR_WARN_ITEM, OnSetlWarWarnItem);
                API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_WAR_FORT, OnRecWarFortInfoHandler); 
                Helper.GUI.HidePanel<WarFortSelPanel>();

                mPanel = null;
                return true;
            }
            return false;
        }

        void OnAfterShow(BubbleEventBase bEvent)
        {
            QueryEffect();
        }

        void QueryEffect()
        {

            VarStore data = VarStore.CreateVarStore();
            // A leading 1 marks the query form of the message; OnSetlWarWarnItem sends a leading 0
            // with an extra ID.
            data.AddInt(1);
            data.AddInt(mFortPosX);
            data.AddInt(mFortPosY);
            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_WAR_FORT_EFFECT, data);
        }

        /// <summary>
        /// 设置战争要塞信息
        /// </summary>
        void OnSetlWarWarnItem(BubbleEventBase bEvent)
        {
            UIEvent uEvent = bEvent as UIEvent;
            if (uEvent == null
                || uEvent.data == null)
            {
                return;
            }

            // The chosen ID is the int at index 0 of the item event's data.
            int mWarFortId = uEvent.data.GetInt(0);
            //1.请求部署
            VarStore data = VarStore.CreateVarStore();
            data.AddInt(0);
            data.AddInt(mWarFortId);//战争要塞id
            data.AddInt(mFortPosX);
            data.AddInt(mFortPosY);
            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_WAR_FORT_EFFECT, data);

            // The service closes right after sending, without waiting for a reply.
            API.UIService.Close<WarFortSelPanelService>();
        }

        /// <summary>
        /// 接收战争要塞选项列表
        /// </summary>
        void OnRecWarFortInfoHandler(VarStore varStore)
        {
            // Empty stores are ignored; fields start at index 2 with a sub-type, and any sub-type
            // other than the info query is dropped.
            if (varStore == null || varStore.GetCount() == 0)
            {
                return;
            }
            int position = 2;
            S2CWarFortSubMsg resultSubType = (S2CWarFortSubMsg)varStore.GetInt(position++);
            if (resultSubType != S2CWarFortSubMsg.S2CWF_QUERY_WAR_FORT_INFO)
            {

                return;
            }
            int maxNum = varStore.GetInt(position++);//部署的订单上限
            if (mPanel != null)
            {
                mPanel.SetOrderAmount(maxNum);
            }
            int warFortId = varStore.GetInt(position++);
            // Deployed count, countdown and type follow only when the ID is 1; for other IDs only
            // the order limit reaches the panel.
            if (warFortId==1)
            {
                int deployNum = varStore.GetInt(position++);//已部署订单数量
                long lefttime = varStore.GetInt64(position++);//倒计时秒数
                int warFortType = varStore.GetInt(position++);//当前战争要塞可选的类型
                if (mPanel != null)
                {
                    mPanel.UpdateUI(deployNum, warFortType, lefttime);
                }
            }

        }


        public override bool Destroy()
        {
            if (base.Destroy())
            {
                // Only the panel is destroyed here; listeners and callbacks are removed in Stop.
                Helper.GUI.DestroyPanel<WarFortSelPanel>();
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
            API.UIService.Close<WarFortSelPanelService>();
        }
    }
}
