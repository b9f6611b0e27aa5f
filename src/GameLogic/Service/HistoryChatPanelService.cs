/*
 * Shows the chat history panel for one channel. Start reads an optional channel type from index 0
 * of the incoming VarStore and passes the panel a VarStore that holds the channel's display name
 * and its message list from ChatDataService. With no input the panel gets an empty VarStore. The
 * panel's close event closes this service; its Stop hides the panel and Destroy removes it.
 */
using Civilization.GameLogic.Chat;
using Civilization.Core.Var;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using UnityEngine;
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Xml.Serializer;
using System.Collections.Generic;
namespace Civilization.GameLogic.Service
{
    public class HistoryChatPanelService : BaseService
    {
        HistoryChatPanel mPanel;

        /// <summary>
        /// Channel types accepted by Start; each maps to one display name in GetChatType and one
        /// chat room type in GetList.
        /// </summary>
        public const int CHAT_WORLD = 0;//世界
        public const int CHAT_GROUP = 1;//分组
        public const int CHAT_GUILD = 2;//帮会
        public const int CHAT_SYS = 3;//系统
        public const int CHAT_AREA = 4;//区域

        public HistoryChatPanelService()
        {
        }

        public override bool Create()
        {
            if (!base.Create())
            {
                return false;
            }
            return true;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (!base.Start(varStore))
            {
                return false;
            }
            VarStore vars = VarStore.CreateVarStore();
            // Without a type the panel is shown with no channel name or message list.
            if (varStore != null && varStore.GetCount() > 0)
            {
                int type = varStore.GetInt(0);
                vars.AddString(GetChatType(type));
                vars.AddObject(GetList(type));
            }
             
            mPanel = Helper.GUI.ShowPanel<HistoryChatPanel>(vars);
            mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
            return true;
        }

        /// <summary>
        /// Returns the display name for a channel constant; any other value gives an empty string.
        /// </summary>
        string GetChatType(int type)
        {
            string str = string.Empty;
            switch(type)
            {
                case CHAT_WORLD:
                    str = "世界频道";
                    break;
                case CHAT_GROUP:
                    str = "分组频道";
                    break;
                case CHAT_GUILD:
                    str = "帮会频道";
                    break;
                case CHAT_SYS:
                    str = "系统频道";
                    break;
                case CHAT_AREA:
                    str = "区域频道";
                    break;
            }
            return str;
        }

        /// <summary>
        /// Returns the stored messages for a channel, or a new empty list when ChatDataService is
        /// not running, cannot be fetched, or the type is unknown. CHAT_SYS maps to the system room
        /// and CHAT_AREA to the region room. In the other cases the result is the list the data
        /// service returns.
        /// </summary>
        public List<ChatData> GetList(int type)
        {
            List<ChatData> list = new List<ChatData>();
            if (API.DataService.StateRunning<ChatDataService>())
            {
                ChatDataService dataService = API.DataService.Get<ChatDataService>();
                if(dataService != null)
                {
                    switch(type)
                    {
                        case CHAT_WORLD:
                            list = dataService.GetChatDataList(ChatTypeData.CHATROOMTYPE_WORLD);
                            break;
                        case CHAT_GROUP:
                            list = dataService.GetChatDataList(ChatTypeData.CHATROOMTYPE_GROUP);
                            break;
                        case CHAT_GUILD:
                            list = dataService.GetChatDataList(ChatTypeData.CHATROOMTYPE_GUILD);
                            break;
                        case CHAT_SYS:
                            list = dataService.GetChatDataList(ChatTypeData.CHATROOMTYPE_SYSTEM);
                            break;
                        case CHAT_AREA:
                            list = dataService.GetChatDataList(ChatTypeData.CHATROOMTYPE_REGION);
                            break;
                    }
                }
            }
            return list;
        }

        public override bool Stop()
        {
            if (!base.Stop())
            {
                return false;
            }

            // The close listener is removed before the panel is hidden and the reference cleared.
            mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);

            Helper.GUI.HidePanel<HistoryChatPanel>();
            mPanel = null;
            return true;
        }

        public override bool Destroy()
        {
            if (!base.Destroy())
            {
                return false;
            }
            Helper.GUI.DestroyPanel<HistoryChatPanel>();
            return true;
        }

        public override bool Reset()
        {
            if (!base.Reset())
            {
                return false;
            }
            return true;
        }

        void OnCloseHandler(BubbleEventBase bEvent)
        {
            API.UIService.Close<HistoryChatPanelService>();
        }
    }
}
