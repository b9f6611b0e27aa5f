/*
 * Shows the sub-panel for saving a position and handles its two buttons. Start shows the panel
 * with the caller's VarStore and subscribes the close and collect bubbles. Stop removes exactly
 * those two listeners before it hides the panel and clears mPanel. A collect click sends the
 * panel's data to the server as the save request and then closes this service through the UI
 * service.
 */
using Civilization;
using Civilization.Core;
using Civilization.Core.Event;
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
using Civilization.Lanuch.Serializer;
using Civilization.Launch;
using UnityEngine.Networking;
using Civilization.Launch.Language;
using Civilization.GameLogic.Xml.Serializer;

namespace Civilization.GameLogic.Service
{
    public class CollectPosSubPanelService:BaseService
    {
        private CollectPosSubPanel mPanel;

        private const int Share2Guild = 0;
        private const int Share2Area = 1;
        private const int Share2World = 2;
        List<string> ShareList = new List<string>();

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
                // The caller's store goes to the panel as it is. This service reads nothing from
                // it.
                mPanel = API.GUI.ShowPanel<CollectPosSubPanel>(varStore);

                mPanel.AddEventListener(UIEventDefine.BUBBLE_OFF_COMMONSAVE01, OnCloseHandler);
                mPanel.AddEventListener(UIEventDefine.BUBBLE_OFF_COLLECT_SUB, OnClickCollect);

                return true;
            }

            return false;
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                // Listeners are removed one by one, so each AddEventListener added to Start needs
                // a matching removal here.
                mPanel.RemoveEventListener(UIEventDefine.BUBBLE_OFF_COMMONSAVE01, OnCloseHandler);
                mPanel.RemoveEventListener(UIEventDefine.BUBBLE_OFF_COLLECT_SUB, OnClickCollect);
                API.GUI.HidePanel<CollectPosSubPanel>();
                mPanel = null;

                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                API.GUI.DestroyPanel<CollectPosSubPanel>();
                return true;
            }

            return false;
        }

        public override bool Reset()
        {
            // Reset only returns the base result. Unlike Stop, it leaves the panel and its
            // listeners in place.
            if (base.Reset())
            {

                return true;
            }
            return false;
        }


        /// <summary>
        /// 关闭面板
        /// </summary>
        /// <param name="bEvent"></param>
        private void OnCloseHandler(BubbleEventBase bEvent)
        {
            API.UIService.Close<CollectPosSubPanelService>();

        }


        /// <summary>
        /// 收藏
        /// </summary>
        /// <param name="bEvent"></param>
        private void OnClickCollect(BubbleEventBase bEvent)
        {
            UIEvent event_ui = bEvent as UIEvent;
            if (event_ui != null)
            {
                // The panel's event data is forwarded unchanged as the request body, and then the
                // sub-panel is closed.
                Civilization.Core.Helpers.Helper.Net.SendCustom((int)NetCommand.CS_SEND_MSG_UED_HAND_COMMONSAVE_POINT, event_ui.data);
                API.UIService.Close<CollectPosSubPanelService>();
            }
        }
    }
}
