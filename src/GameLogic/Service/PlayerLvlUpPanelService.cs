/*
 * Shows the level-up panel and reports the role's level to the SDK channel tracker. If the guide
 * is running, the service instead asks to be closed at once. The panel's close event routes back
 * through the UI service, and Stop tolerates a panel that was never shown. GetPropPack is a
 * standalone lookup that turns a level into the property values of its property pack.
 */
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.Core.Helpers;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.GameLogic.UI;
using Civilization.Lanuch.Serializer;
using Civilization.Lanuch;
using UnityEngine;
using Civilization.Launch.Utils;

namespace Civilization.GameLogic.Service
{
    public class PlayerLvlUpPanelService : BaseService
    {
        private PlayerLvlUpPanel mPanel;
        public PlayerLvlUpPanelService()
            :base()
        { }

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
                // While GuidePanelService runs, the service asks to be closed and returns false
                // before any tracking call or panel. mPanel is still null then, which the null
                // check in Stop covers.
                if (API.UIService.StateRunning<GuidePanelService>())
                {
                    API.UIService.Close<PlayerLvlUpPanelService>();
                    return false;
                }
                // Tracks the role's level, name and unique id together with the server id and
                // name. The last argument is an empty string.
                Helper.Sdk.TrackChannel.ChannelTrackRoleLevelUp(API.Role.Level, API.Role.Name, API.Role.UniqueId,
                    Config.serverId, Config.serverName, string.Empty);
                this.mPanel = Helper.GUI.ShowPanel<PlayerLvlUpPanel>(varStore);
                this.mPanel.AddEventListener(EventDefine.PlayerLvlUpPanelEventClose, OnCloseHandler);
                return true;
            }
            return false;
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                if (mPanel != null)
                {
                    this.mPanel.RemoveEventListener(EventDefine.PlayerLvlUpPanelEventClose, OnCloseHandler);
                    Helper.GUI.HidePanel<PlayerLvlUpPanel>();
                    this.mPanel = null;
                }

                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                Helper.GUI.DestroyPanel<PlayerLvlUpPanel>();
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

        private void OnCloseHandler(BubbleEventBase bEvent)
        {
            // The close event is routed to the UI service rather than hiding the panel here.
            API.UIService.Close<PlayerLvlUpPanelService>();
        }

        //获取属性包
        public Dictionary<string, float> GetPropPack(int level)
        {
            Dictionary<string, float> dicProp = new Dictionary<string, float>();
            CityPropPackSerializer ser = API.Serial.GetSerializer<CityPropPackSerializer>();
            PrestigeLevelSerializer lser = API.Serial.GetSerializer<PrestigeLevelSerializer>();
            if (lser != null && ser != null)
            {
                string packid = lser.GetPropPackID(level);
                if (!string.IsNullOrEmpty(packid))
                {
                    CityPropPackInfo info = ser.GetPackInfo(API.Tools.IntParse(packid, 0));
                    if (info != null)
                    {
                        for (int i = 0; i < info.PropList.Count; i++)
                        {
                            dicProp.Add(info.PropList[i].PropName, info.PropList[i].PropVaule);
                        }

                    }
                }
            }
            return dicProp;
        }
    }
}
