/*
 * Shows the common reward panel and closes this service through the UI service when the panel's
 * close bubble fires. Start first closes BattleDemoPanelService, then shows the panel with the
 * caller's store and subscribes the close handler. Stop removes that listener, hides the panel and
 * clears mPanel, and Destroy frees the hidden panel.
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
using System.IO;
using Civilization.Lanuch.Serializer;
using Civilization.Launch;
using UnityEngine.Networking;
using Civilization.Launch.Language;

namespace Civilization.GameLogic.Service
{
    public class CommonRewardPanelService:BaseService
    {
        private CommonRewardPanel mPanel;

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
                // The battle demo service is closed before the reward panel is shown.
                API.UIService.Close<BattleDemoPanelService>();

                mPanel = API.GUI.ShowPanel<CommonRewardPanel>(varStore);
                
                mPanel.AddEventListener(UIEventDefine.BUBBLE_OFF_COMMONSAVE01, OnCloseHandler);

                return true;
            }

            return false;
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                // Removes the single listener that Start added; the two must stay in step.
                mPanel.RemoveEventListener(UIEventDefine.BUBBLE_OFF_COMMONSAVE01, OnCloseHandler);
                API.GUI.HidePanel<CommonRewardPanel>();
                mPanel = null;

                return true;
            }

            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                API.GUI.DestroyPanel<CommonRewardPanel>();

                return true;
            }

            return false;
        }

        public override bool Reset()
        {
            // Reset only returns the base result and leaves the panel and its listener as they
            // are.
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
            API.UIService.Close<CommonRewardPanelService>();

        }


        private void OnAfterShowPanel(BubbleEventBase bEvent)
        {
            UpdateUI();
        }

        private void UpdateUI()
        {
            
        }

    }
}
