/*
 * Runs the nobility panel and relays nobility upgrades between it and the server. Start shows the
 * panel, listens for its close and send events, binds the role's HonourNobility property, and
 * registers the nobility custom-message callback; Stop releases these before it hides the panel.
 * The panel builds the outgoing payload itself and this service forwards it unchanged. Server
 * replies are split by a sub-type, and only successful results are passed on to the panel.
 * Property changes push the current honour value from the role straight to the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.UI;
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Launch.Event;
using Civilization.Launch.Delegate;
using Civilization.Core.Var;

namespace Civilization.GameLogic.Service
{
    public class NobilityPanelService : BaseService
    {
        public enum CS_SUB_MSG
        {
            CS_NOBILITY_MSG_PROMOTE = 0,			//升级爵位
            CS_NOBILITY_MSG_HONOUR_PROMOTE,			//提升尊爵(荣耀)
        }

        /// <summary>
        /// Sub-types of server replies that OnNobilityMsgHandler tells apart; any value not listed
        /// here is ignored.
        /// </summary>
        public enum SC_SUB_MSG
        {
            SC_NOBILITY_MSG_PROMOTE = 0,
            SC_NOBILITY_MSG_HONOUR_PROMOTE,
        }

        /// <summary>
        /// Ranks in ascending order, from none at 0 up to prince.
        /// </summary>
        public enum EnumNobility
        {
            NOBILITY_NONE = 0,
            NOBLITY_KNIGHT_SPUIRE,				//侍从
            NOBLITY_TRAINEE_KNIGHT,				//见习骑士            
            NOBLITY_KNIGHT,						//骑士           
            NOBLITY_BARONET,					//准男爵            
            NOBLITY_BARON,						//男爵          
            NOBLITY_VISCOUNT,					//子爵           
            NOBLITY_EARL,						//祭祀(伯爵)            
            NOBLITY_MARQUESS,					//侯爵          
            NOBLITY_DUKE,						//公爵         
            NOBLITY_PRINCE,						//王子



        }

        private NobilityPanel mPanel;
        /// <summary>
        /// The start arguments, kept as passed to Start.
        /// </summary>
        private VarStore mVarStore;

        public NobilityPanelService()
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
            if (base.Start(varStore))
            {
                mVarStore = varStore;
                mPanel = Helper.GUI.ShowPanel<NobilityPanel>(varStore);
                mPanel.AddEventListener((int)EnumUIEventID.Close, OnCloseHandler);
                mPanel.AddEventListener(NobilityPanel.ON_SEND_NOBILITY_MSG, OnSendCustomMsgNobility);
                
                API.Role.BindProp("HonourNobility", OnHonourNobilityChange, false);
                API.Recived.RegistCustomCallback((int)NetReciveID.SC_Custom_Nobility, OnNobilityMsgHandler);
                return true;
            }
            return false;
        }
        /// <summary>
        /// The property is unbound before mPanel is cleared, because OnHonourNobilityChange uses
        /// mPanel without checking it for null.
        /// </summary>
        public override bool Stop()
        {
            if (base.Stop())
            {
                API.Role.UnBindProp("HonourNobility", OnHonourNobilityChange);
                mPanel.RemoveEventListener(NobilityPanel.ON_SEND_NOBILITY_MSG, OnSendCustomMsgNobility);
				API.Recived.UnRegistCustomCallback((int)NetReciveID.SC_Custom_Nobility, OnNobilityMsgHandler);
				mPanel.RemoveEventListener((int)EnumUIEventID.Close, OnCloseHandler);
                Helper.GUI.HidePanel<NobilityPanel>();
                mPanel = null;
                return true;
            }
            return false;
        }


        public override bool Destroy()
        {
            if (base.Destroy())
            {
                Helper.GUI.DestroyPanel<NobilityPanel>();
                return true;
            }

            if (mVarStore!=null)
            {
                mVarStore.Clear();
                mVarStore = null;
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
            API.UIService.Close<NobilityPanelService>();
        }

        /// <summary>
        /// The outgoing message is whatever store the panel attached to the event; this service
        /// adds no fields of its own.
        /// </summary>
        private void OnSendCustomMsgNobility(BubbleEventBase bEvent)
        {
            UIEvent uiEvent = bEvent as UIEvent;
            if (uiEvent !=null)
            {
                Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_NOBILITY, uiEvent.data);
            }
        }

        /// <summary>
        /// Replies that arrive after Stop are dropped, because mPanel is null by then.
        /// </summary>
        private void OnNobilityMsgHandler(VarStore args)
        {
            if (mPanel == null)
            {
                return;
            }
            
            int index = (int)EnumDataType.INT_TWO;
            // The sub-type is read from the position named INT_TWO. The result handlers read their
            // own fields starting at INT_THREE, so the incremented index is not passed on to them.
            SC_SUB_MSG subType = (SC_SUB_MSG)args.GetInt(index++);
            switch (subType)
            {
                case SC_SUB_MSG.SC_NOBILITY_MSG_PROMOTE://升级爵位
                    OnNobilityUpResult(args);
                    break;
                case SC_SUB_MSG.SC_NOBILITY_MSG_HONOUR_PROMOTE://提升荣耀值
                    OnHonourNobilityUpResult(args);
                    break;
            }
        }
        

        /// <summary>
        /// The first field is a result code. Only when it equals EnumSuccess.TRUE is the next field
        /// read as the new rank and handed to the panel; on failure the panel is left unchanged.
        /// </summary>
        private void OnNobilityUpResult(VarStore args)
        {
            int index = (int)EnumDataType.INT_THREE;
            int code = args.GetInt(index++);
            if (code == (int)EnumSuccess.TRUE)
            {
                int nobility = args.GetInt(index++);
                mPanel.OnNobilityChange(nobility);
            }
        }

        /// <summary>
        /// Uses the same layout as OnNobilityUpResult, a code followed by the value, but passes the
        /// value to the panel's honour handler.
        /// </summary>
        private void OnHonourNobilityUpResult(VarStore args)
        {
            int index = (int)EnumDataType.INT_THREE;
            int code = args.GetInt(index++);
            if (code == (int)EnumSuccess.TRUE)
            {
                int nobility = args.GetInt(index++);
                mPanel.OnHonourNobilityChange(nobility);
            }

        }

        /// <summary>
        /// Runs when the role's HonourNobility property changes. It takes no arguments and reads
        /// the current value from API.Role.
        /// </summary>
        private void OnHonourNobilityChange()
        {
            mPanel.SetCurrentHonourNobility(API.Role.HonourNobility);
        }

    }
}
