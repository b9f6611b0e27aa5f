/*
 * Shows the hero equipment panel as a service with the shared Create/Start/Stop/Destroy/Reset
 * lifecycle, and each override does its own work only when the base call returns true. Start first
 * asks HeroEquipDataService, if one is registered, to query all hero equip record data. It then
 * shows the panel with the caller's VarStore and listens for the panel's close event. Stop removes
 * that listener, hides the panel and drops the reference, and Destroy destroys the panel. The
 * close handler routes back through the UI service.
 */
using UnityEngine;
using Civilization.Core.Helpers;
using Civilization.Core.Var;

using Civilization.GameLogic.UI;
using Civilization.Core.Event;
using Civilization.Launch.Event;
using Civilization.GameLogic.Event;
using Civilization.Launch.Delegate;

namespace Civilization.GameLogic.Service
{
    // 英雄装备面板
    public class HeroEquipPanelService : BaseService
    {
        /// <summary>
        /// Holds the panel between Start and Stop. Stop reads it without a null check, so Stop
        /// relies on a Start that succeeded.
        /// </summary>
        private HeroEquipPanel mPanel = null;

        public HeroEquipPanelService()
        { }

        public override bool Create()
        {
            if (base.Create() == true)
            {
                return true;
            }


            return false;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore) == true)
            {
                HeroEquipDataService heroEquipData = API.DataService.Get<HeroEquipDataService>();
                if (heroEquipData != null)
                {
                    heroEquipData.QueryAllHeroEquipRecordData();
                }

                mPanel = Helper.GUI.ShowPanel<HeroEquipPanel>(varStore);
                mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);


                return true;
            }

            return false;
        }

        public override bool Stop()
        {
            if (base.Stop() == true)
            {
                mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);

                Helper.GUI.HidePanel<HeroEquipPanel>();
                mPanel = null;

                return true;
            }

            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy() == true)
            {
                Helper.GUI.DestroyPanel<HeroEquipPanel>();
                return true;
            }

            return false;
        }

        public override bool Reset()
        {
            if (base.Reset() == true)
            {
                return true;
            }

            return false;
        }

        private void OnCloseHandler(BubbleEventBase bEvent)
        {
            API.UIService.Close<HeroEquipPanelService>();
        }
    }
}
