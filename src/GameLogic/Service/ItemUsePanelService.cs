/*
 * Shows the item use panel, or, for a material card whose hero can be chosen, redirects to the
 * item choice panel instead. Start checks the card at index 0 of the start data against
 * HeroSerializer. On a match, it opens ItemChoicePanelService with the card id and closes itself
 * without showing a panel. Otherwise it shows the panel and listens for close and use events. A
 * use event sends the use request through MaterialInfoService and then closes the service.
 */
using UnityEngine;
using Civilization.Core.Helpers;
using Civilization.Core.Var;

using Civilization.GameLogic.UI;
using Civilization.Core.Event;
using Civilization.Launch.Event;
using Civilization.Launch.Delegate;
using Civilization.GameLogic.ServerData;
using Civilization.Lanuch.Serializer;

namespace Civilization.GameLogic.Service
{
    // 道具使用界面

    public class ItemUsePanelService : BaseService
    {
        private ItemUsePanel mPanel = null;

        public ItemUsePanelService()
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
                // 如果是指定武将卡
                if (varStore != null)
                {
                    MaterialCard card = varStore.GetObject(0) as MaterialCard;
                    HeroSerializer serializer = API.Serial.GetSerializer<HeroSerializer>();
                    if (serializer != null && card != null)
                    {
                        HeroInfo info = serializer.GetHeroInfoByHeroId(card.strID);
                        if (info != null)
                        {
                            // The redirect happens when the hero info has CanSelect equal to 1 or
                            // the GM_CanSelect setting is on. A missing serializer, card or hero
                            // info falls back to the normal panel.
                            if (info.CanSelect == 1 || API.Setting.GM_CanSelect)
                            {
                                VarStore item = VarStore.CreateVarStore();
                                item.AddString(card.strID);
                                API.UIService.Open<ItemChoicePanelService>(item);
                                // Returns true with mPanel still null, which is why Stop checks
                                // mPanel before removing listeners and hiding.
                                API.UIService.Close<ItemUsePanelService>();
                                return true;
                            }
                        }
                    }
                }

                mPanel = Helper.GUI.ShowPanel<ItemUsePanel>(varStore);
                mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                mPanel.AddEventListener((int)E_ButtonEvents.Use, OnUseItem);

                return true;
            }

            return false;
        }

        public override bool Stop()
        {
            if (base.Stop() == true)
            {
                if (mPanel != null)
                {
                    mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                    mPanel.RemoveEventListener((int)E_ButtonEvents.Use, OnUseItem);

                    Helper.GUI.HidePanel<ItemUsePanel>();
                    mPanel = null;
                }


                return true;
            }

            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy() == true)
            {
                Helper.GUI.DestroyPanel<ItemUsePanel>();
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
            API.UIService.Close<ItemUsePanelService>();
        }

        private void OnUseItem(BubbleEventBase bEvent)
        {
            UIEvent uEvent = bEvent as UIEvent;
            if (uEvent != null && uEvent.data != null)
            {
                // 发送协议
                MaterialInfoService materialInfoService = API.DataService.Get<MaterialInfoService>();
                if (materialInfoService != null)
                {
                    // Sends the string at index 0 and the int at index 1 of the event data, with
                    // an empty string as the third argument.
                    materialInfoService.SendUseItem(uEvent.data.GetString(0), uEvent.data.GetInt(1), string.Empty);
                }
            }

            // Closes even when the event had no data or MaterialInfoService was not found, and in
            // those cases nothing is sent.
            API.UIService.Close<ItemUsePanelService>();
        }
    }
}
