/*
 * Shows the war warning option list for the map cell whose X and Y are the first two ints of the
 * start store. Once the panel reports it is shown, a query with those coordinates and a leading 1
 * goes to the server. The SERVER_CUSTOMMSG_WAR_WARN reply sets the order limit, the isHuangfei
 * value, the countdown and the current selection on the panel. Picking an item sends a leading 0
 * with the chosen warning ID and the coordinates, then closes the service.
 */
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.UI;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// 战争预警选项列表
    /// </summary>
    public class WarWarnSelPanelService : BaseService
    {
        private WarWarnSelPanel mPanel;
       
        /// <summary>
        /// 战争寨X坐标
        /// </summary>
        private int mFortPosX = 0;
        /// <summary>
        /// 战争寨Y坐标
        /// </summary>
        private int mFortPosY = 0;

        public WarWarnSelPanelService() : base()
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
            // Needs a store holding X at index 0 and Y at index 1; without one Start returns false
            // and no panel is shown.
            if (base.Start(varStore)&&varStore!=null)
            {
                mFortPosX = varStore.GetInt(0);
                mFortPosY = varStore.GetInt(1);
                mPanel = Helper.GUI.ShowPanel<WarWarnSelPanel>(varStore);
                mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                mPanel.AddEventListener(WarWarnSelPanel.AFTER_SHOW_PANEL, OnAfterShow);
                mPanel.AddEventListener(WarWarnSelPanel.SEL_WAR_WARN_ITEM, OnSetlWarWarnItem);
                API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_WAR_WARN, OnRecWarWarnInfoHandler);
                return true;
            }
            return false;
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                // mPanel is used directly, so this relies on Start having succeeded; the reference
                // is dropped after hiding.
                mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                mPanel.RemoveEventListener(WarWarnSelPanel.AFTER_SHOW_PANEL, OnAfterShow);
                mPanel.RemoveEventListener(WarWarnSelPanel.SEL_WAR_WARN_ITEM, OnSetlWarWarnItem);
                API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_WAR_WARN, OnRecWarWarnInfoHandler);
                Helper.GUI.HidePanel<WarWarnSelPanel>();

                mPanel = null;
                return true;
            }
            return false;
        }

        void OnAfterShow( BubbleEventBase bEvent)
        {
            QueryEffect();
        }

        void QueryEffect()
        {
            VarStore data = VarStore.CreateVarStore();
            // A leading 1 marks the query form; selecting an item sends a leading 0 with the
            // chosen warning ID.
            data.AddInt(1);
            data.AddInt(mFortPosX);
            data.AddInt(mFortPosY);
            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_WAR_WARN_EFFECT, data);
        }

        /// <summary>
        /// 接收战争预警
        /// </summary>
        void OnRecWarWarnInfoHandler(VarStore varStore)
        {
            if (varStore==null || varStore.GetCount()==0)
            {
                return;
            }
            // Reply layout from index 2: sub-type, order limit, isHuangfei int, Int64 countdown,
            // current selection; other sub-types are ignored.
            int position = 2;

            S2CWarWarnSubMsg resultSubType = (S2CWarWarnSubMsg)varStore.GetInt(position++);
            if (resultSubType != S2CWarWarnSubMsg.S2CWW_QUERY_WAR_WARN_INFO)
            {
                return;
            }

            int maxNum = varStore.GetInt(position++);
            if (mPanel != null)
            {
                mPanel.SetOrderAmount(maxNum);
            }
            int isHuangfei = varStore.GetInt(position++);
            long lefttime = varStore.GetInt64(position++);//倒计时秒数
            int cursel = varStore.GetInt(position++);
            if (mPanel != null)
            {
                // UpdateUI takes the values in a different order from how they are read:
                // isHuangfei, then the selection, then the countdown.
                mPanel.UpdateUI(isHuangfei, cursel, lefttime);
            }
  
        }

        /// <summary>
        /// 设置战争预警信息
        /// </summary>
        void OnSetlWarWarnItem(BubbleEventBase bEvent)
        {
            UIEvent uEvent = bEvent as UIEvent;
            if (uEvent == null
                || uEvent.data == null )
            {
                return;
            }

            // The chosen warning ID is the int at index 0 of the item event's data.
            int mWarWarnId = uEvent.data.GetInt(0);
            VarStore data = VarStore.CreateVarStore();
            data.AddInt(0);
            data.AddInt(mWarWarnId);//要选择的战争预警类型
            data.AddInt(mFortPosX);
            data.AddInt(mFortPosY);
            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_WAR_WARN_EFFECT, data);

            // The service closes right after sending, without waiting for a reply.
            API.UIService.Close<WarWarnSelPanelService>();
        }


        public override bool Destroy()
        {
            if (base.Destroy())
            {
                Helper.GUI.DestroyPanel<WarWarnSelPanel>();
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
            API.UIService.Close<WarWarnSelPanelService>();
        }
    }
}
