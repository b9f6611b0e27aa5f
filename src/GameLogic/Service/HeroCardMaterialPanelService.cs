/*
 * Shows the hero card material panel when the service starts and passes the start arguments on to
 * it. The panel is hidden on Stop and destroyed on Destroy. The panel's close-window event asks
 * the UI service to close this service. Each lifecycle override does its own work only after the
 * base call returns true.
 */
using UnityEngine;
using Civilization.Core;
using Civilization.Core.Var;
using Civilization.Core.Helpers;
using Civilization.GameLogic;
using Civilization.GameLogic.UI;
using Civilization.Launch.Event;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.ServerData;
using Civilization.Launch.Delegate;
using Civilization.GameLogic.Delegate;

namespace Civilization.GameLogic.Service
{
    public class HeroCardMaterialPanelService : BaseService
    {
        #region member

        private HeroCardMaterialPanel mPanel = null;

        #endregion

        #region Public API
        public HeroCardMaterialPanelService() { }
        #endregion

        #region Private API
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
                // The panel reference is kept so that Stop can remove the same close listener it
                // adds here.
                mPanel = Helper.GUI.ShowPanel<HeroCardMaterialPanel>(varStore);
                mPanel.AddEventListener(EventDefine.Eventdefine_CloseWindow, OnCloseHandler);
                return true;
            }
            return false;
        }


        public override bool Stop()
        {
            if (base.Stop())
            {

                // The listener is removed before the panel is hidden. mPanel is then cleared, and
                // the next Start assigns the panel again.
                mPanel.RemoveEventListener(EventDefine.Eventdefine_CloseWindow, OnCloseHandler);
                Helper.GUI.HidePanel<HeroCardMaterialPanel>();
                mPanel = null;
                return true;
            }
            return false;
        }
        public override bool Destroy()
        {
            if (base.Destroy())
            {
                Helper.GUI.DestroyPanel<HeroCardMaterialPanel>();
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

        /// <summary>
        /// This closes the service through the UI service rather than hiding the panel directly, so
        /// the service lifecycle stays the one path that removes listeners.
        /// </summary>
        void OnCloseHandler(BubbleEventBase bEvent)
        {
            API.UIService.Close<HeroCardMaterialPanelService>();
        }
        #endregion


    }
}
