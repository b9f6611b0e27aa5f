/*
 * Shows the free-talent panel and asks the server for the talent data that goes with it. Start
 * opens the panel, subscribes to its close and showed events and registers a network callback for
 * talent-tree replies. Once the panel reports it has been shown, a query tagged 3 is sent, and the
 * reply handler reads only replies carrying that same tag. Stop removes each subscription and
 * hides the panel, and Destroy releases it. Every lifecycle override acts only when the base class
 * call returns true.
 */
using System.Collections.Generic;
using System.Text;
using Civilization.GameLogic.UI;
using Civilization.Core.Var;
using Civilization.Core.Helpers;
using Civilization.Launch.Event;
using Civilization.Launch.Delegate;
using Civilization.GameLogic.Net;
namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// 获取自由加点面板业务
    /// </summary>
    public class ObtainFreeTalentPanelService : BaseService
    {
        private ObtainFreeTalentPanel mPanel;
        public ObtainFreeTalentPanelService()
            : base()
        { }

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
                this.mPanel = Helper.GUI.ShowPanel<ObtainFreeTalentPanel>(varStore);
                this.mPanel.AddEventListener(EventDefine.ObtainTalentPanelEventClose, OnCloseHandler);
                this.mPanel.AddEventListener(ObtainFreeTalentPanel.ShowedEventID, OnAfterShow);
                // Registered here and unregistered in Stop, so talent-tree replies are handled
                // only while the service is running.
                API.Recived.RegistCustomCallback((ushort)NetCustomCMD.SPO_C_TALENT_TREE_INFO, OnFreeTalentTreeInfoHandler);
                return true;
            }
            return false;
        }

        private void OnAfterShow(BubbleEventBase bEvent)
        {
            this.QueryLearntAmount();
        }

        private void QueryLearntAmount()
        {
            //自由加点信息
            VarStore args = VarStore.CreateVarStore();
            // Tag 3 is the value OnFreeTalentTreeInfoHandler checks for, so the reply to this
            // query is the one it accepts.
            args.AddInt(3);
            Helper.Net.SendCustom((ushort)NetCustomCMD.SPO_C_QUERY_MONARCH_FREE_TALENT, args);

        }
        //查询天赋点回调
        private void OnFreeTalentTreeInfoHandler(VarStore args)
        {
            // Reading starts at index 2, past the first two entries of the reply. The tag comes
            // next, then a count and that many name and count pairs.
            args.Position = 2;
            int type = args.GetInt();
            if (type != 3)  //这里只初始化和查询自由加点有关的型号
            {
                return;
            }
            Dictionary<string, int> dicTemp = new Dictionary<string, int>();
            int nameCount = args.GetInt();
            for (int i = 0; i < nameCount; i++)
            {
                string typeName = args.GetString();
                int typeCount = args.GetInt();
                // Dictionary.Add throws if the server sends the same name twice in one reply.
                dicTemp.Add(typeName, typeCount);
            }
        }

        public enum LearnType : int
        {
            Learn = 0,
            /// <summary>
            /// Switch takes the implicit value 1.
            /// </summary>
            Switch,
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                this.mPanel.RemoveEventListener(EventDefine.ObtainTalentPanelEventClose, OnCloseHandler);
                this.mPanel.RemoveEventListener(ObtainFreeTalentPanel.ShowedEventID, OnAfterShow);
                API.Recived.UnRegistCustomCallback((ushort)NetCustomCMD.SPO_C_TALENT_TREE_INFO, OnFreeTalentTreeInfoHandler);
                Helper.GUI.HidePanel<ObtainFreeTalentPanel>();
                this.mPanel = null;
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                Helper.GUI.DestroyPanel<ObtainFreeTalentPanel>();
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
            // The panel's close event is routed to the UI service instead of hiding the panel
            // here.
            API.UIService.Close<ObtainFreeTalentPanelService>();
        }

    }
}
