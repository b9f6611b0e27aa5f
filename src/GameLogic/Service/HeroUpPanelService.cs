/*
 * Shows the hero up panel with the caller's start data under the shared service lifecycle, and
 * each override acts only when its base call succeeds. Start keeps the General at index 0 of that
 * data, shows the panel and listens for its close event. Stop removes the listener, hides the
 * panel and clears it. Destroy destroys the panel and drops the general.
 */
using UnityEngine;
using Civilization.Core.Helpers;
using Civilization.Core.Var;

using Civilization.GameLogic.UI;
using Civilization.Launch.Event;
using Civilization.GameLogic.ServerData;

namespace Civilization.GameLogic.Service
{
    public class HeroUpPanelService : BaseService
    {
        private HeroUpPanel mPanel = null;
        private General mGeneral = null;

        public HeroUpPanelService()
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
                // Reads index 0 without a null check, so this service must be opened with a
                // non-null VarStore. A non-General entry leaves mGeneral null.
                mGeneral = varStore.GetObject(0) as General;
                mPanel = Helper.GUI.ShowPanel<HeroUpPanel>(varStore);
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

                Helper.GUI.HidePanel<HeroUpPanel>();
                mPanel = null;

                return true;
            }

            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy() == true)
            {
                Helper.GUI.DestroyPanel<HeroUpPanel>();
                // The general is kept across Stop and is released only here.
                mGeneral = null;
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
            API.UIService.Close<HeroUpPanelService>();
        }
    }
}
