/*
 * Works like the equip panel service but for HeroEquipSubPanel, and runs no data query. Start
 * shows the panel through ShowPanelHigh, passing the caller's VarStore and true, and subscribes to
 * its close event. Stop removes the subscription, hides the panel and clears the reference, and
 * Destroy destroys it. Each override acts only when its base call returns true.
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
    public class HeroEquipSubPanelService : BaseService
    {
        private HeroEquipSubPanel mPanel = null;

        public HeroEquipSubPanelService()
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
                // Uses ShowPanelHigh rather than ShowPanel, which is the one difference from how
                // the other panel services here display their panels.
                mPanel = Helper.GUI.ShowPanelHigh<HeroEquipSubPanel>(varStore, true);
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

                Helper.GUI.HidePanel<HeroEquipSubPanel>();
                mPanel = null;
                return true;
            }

            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy() == true)
            {
                Helper.GUI.DestroyPanel<HeroEquipSubPanel>();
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
            // The panel's close event closes this service by its type through the UI service,
            // rather than hiding the panel directly.
            API.UIService.Close<HeroEquipSubPanelService>();
        }
    }
}
