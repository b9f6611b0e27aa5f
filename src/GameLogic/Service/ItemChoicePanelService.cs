/*
 * Shows the item choice panel under the shared service lifecycle, acting only when each base call
 * returns true. ItemUsePanelService opens it with a VarStore that holds a card's string id when
 * the card's hero allows selection. Start first has HeroEquipDataService, if one is registered,
 * query all hero equip record data, then shows the panel with the given data and listens for its
 * close event. Stop removes that listener, hides the panel and clears the reference, and Destroy
 * destroys the panel.
 */
using UnityEngine;
using Civilization.Core.Helpers;
using Civilization.Core.Var;

using Civilization.GameLogic.UI;
using Civilization.Launch.Event;
using Civilization.GameLogic.ServerData;

namespace Civilization.GameLogic.Service
{
    // 武将卡选择界面

    public class ItemChoicePanelService : BaseService
    {
        private ItemChoicePanel mPanel = null;

        public ItemChoicePanelService()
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
                    // Runs before ShowPanel, so the query is requested before the panel receives
                    // its start data.
                    heroEquipData.QueryAllHeroEquipRecordData();
                }

                mPanel = Helper.GUI.ShowPanel<ItemChoicePanel>(varStore);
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

                Helper.GUI.HidePanel<ItemChoicePanel>();
                mPanel = null;

                return true;
            }

            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy() == true)
            {
                Helper.GUI.DestroyPanel<ItemChoicePanel>();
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
            API.UIService.Close<ItemChoicePanelService>();
        }
    }
}
