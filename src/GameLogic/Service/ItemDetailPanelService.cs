/*
 * Shows the item detail panel with the caller's start data and closes itself when the panel raises
 * its close event. Start shows the panel and subscribes to that event. Stop removes the
 * subscription, hides the panel and clears the reference, and Destroy destroys the panel. Each
 * override acts only when its base call returns true, and it reports that result.
 */
using UnityEngine;
using Civilization.Core.Helpers;
using Civilization.Core.Var;

using Civilization.GameLogic.UI;
using Civilization.Core.Event;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.Service
{
    // 道具详情界面
    public class ItemDetailPanelService : BaseService
    {
        /// <summary>
        /// Non-null only between Start and Stop. Stop uses it without a null check.
        /// </summary>
        private ItemDetailPanel mPanel = null;

        public ItemDetailPanelService()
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
                mPanel = Helper.GUI.ShowPanel<ItemDetailPanel>(varStore);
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

                Helper.GUI.HidePanel<ItemDetailPanel>();
                mPanel = null;

                return true;
            }

            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy() == true)
            {
                Helper.GUI.DestroyPanel<ItemDetailPanel>();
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
            // Closing goes through the UI service by service type rather than hiding the panel
            // here.
            API.UIService.Close<ItemDetailPanelService>();
        }
    }
}
