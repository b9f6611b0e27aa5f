/*
 * Runs the city upgrade panel for one city, whose UID is given in the Start store. Each time the
 * panel is shown, it asks the server for that city's upgrade info. The reply fills an
 * UpgradeCityPanelData, adds the config row matching the city level, and pushes the result to the
 * panel. The upgrade button sends a cancel while an upgrade time is set and an upgrade request
 * when that time is -1. Two later server messages update or clear that time for the matching city.
 * Server callbacks and panel listeners are registered in Start and removed in Stop, and Reset runs
 * Stop and then Start.
 */
using Civilization.Core.Var;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Event;
using Civilization.Core.Helpers;
using Civilization.Launch.Delegate;

namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// Snapshot of one city's upgrade state from the server; the upgrade button reads UpgradeTime
    /// from it.
    /// </summary>
    public class UpgradeCityPanelData
    {
        public string cityID;

        public int level;

        public int CastleLevel;

        /// <summary>
        /// End time from the server, reset to -1 by a cancel reply; any value other than -1 makes
        /// the upgrade button send a cancel.
        /// </summary>
        public long UpgradeTime;

        //发起升级请求只能到配置表拿数据了
        public UpgradeCityInfo mUpgradeCityLevelData;
    }

    public class UpgradeCityPanelService : BaseService
    {
        private UpgradeCityPanel mPanel;

        //城市升级UI 当前显示的城市是哪个
        private string mCityUID = string.Empty;

        /// <summary>
        /// Stays null until the first city info reply arrives, so a click before then sends an
        /// upgrade request.
        /// </summary>
        private UpgradeCityPanelData mUpgradeCityPanelData;

        public UpgradeCityPanelService() : base()
        {

        }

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
                // The city UID is the string at index 0 of the store.
                if (varStore != null)
                {
                    mCityUID = varStore.GetString(0);
                }

                // Three server replies are handled here, and Stop must unregister the same three
                // with the same handlers.
                API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_CCG_CITYINFO, OnServerCustom);

                API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_CCG_UPLEVEL_REC, OnServerCustom2);

                API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_CCG_CANCEL_UPLEVEL, OnServerCustom3);

                mPanel = Helper.GUI.ShowPanel<UpgradeCityPanel>();

                if(mPanel != null)
                {
                    mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, CloseBtnClick);

                    mPanel.AddEventListener(DispatchEventDefine.PANELEVENT_SHOW, OnPanelShow);

                    mPanel.AddEventListener(UpgradeCityPanel.UpgradeCityPanelUpgradeEvent, UpgradeBtnClick);
                }
        

                return true;
            }

            return false;
        }

        public override bool Stop()
        {
            if(base.Stop())
            {
                API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_CCG_CITYINFO, OnServerCustom);

                API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_CCG_UPLEVEL_REC, OnServerCustom2);

                API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_CCG_CANCEL_UPLEVEL, OnServerCustom3);

                if (mPanel != null)
                {
                    mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, CloseBtnClick);

                    mPanel.RemoveEventListener(DispatchEventDefine.PANELEVENT_SHOW, OnPanelShow);

                    mPanel.RemoveEventListener(UpgradeCityPanel.UpgradeCityPanelUpgradeEvent, UpgradeBtnClick);

                    Helper.GUI.HidePanel<UpgradeCityPanel>();
                }

                return true;
            }

            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                if (mPanel != null)
                {
                    Helper.GUI.DestroyPanel<UpgradeCityPanel>();
                    mPanel = null;
                }

                return true;
            }
            return false;
        }

        public override bool Reset()
        {
            if (base.Reset())
            {
                // Start is called here without a store, so it keeps the current mCityUID.
                Stop();
                Start();
                return true;
            }
            return false;
        }

        public void CloseBtnClick(BubbleEventBase bEvent)
        {
            API.UIService.Close<UpgradeCityPanelService>();
        }

        /// <summary>
        /// Each show asks the server for fresh info, which arrives in OnServerCustom.
        /// </summary>
        public void OnPanelShow(BubbleEventBase bEvent)
        {
            //查询城市升级详情
            VarStore data = VarStore.CreateVarStore();

            data.AddString(mCityUID);

            Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_CCG_ASK_INFO, data);
        }

        /// <summary>
        /// 升级按钮点击
        /// </summary>
        public void UpgradeBtnClick(BubbleEventBase bEvent)
        {
            //升级中的话就加速
            if (mUpgradeCityPanelData != null && mUpgradeCityPanelData.UpgradeTime != -1)
            {
                // An upgrade is in progress, so the cancel message is sent for this city.
                VarStore data = VarStore.CreateVarStore();

                data.AddString(mCityUID);

                Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_CANCEL_UPLEVEL, data);
            }
            else
            {
                // No data yet, or UpgradeTime is -1: asks the server to start the upgrade.
                VarStore data = VarStore.CreateVarStore();

                data.AddString(mCityUID);

                Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_ASK_CCG_UPLEVEL, data);

                
            }
        }

        /// <summary>
        /// Reads from index 2 onward: city ID string, city level, castle level and an Int64 upgrade
        /// time. The city ID is not compared with mCityUID, so a reply for any city replaces the
        /// stored data.
        /// </summary>
        private void OnServerCustom(VarStore args)
        {
            int position = 2;

            string cityID = args.GetString(position++);

            int upCityLevel = args.GetInt(position++);

            int castleLevel = args.GetInt(position++);

            long upTime = args.GetInt64(position++);

            //获取当前升级城市的数据
            UpgradeCitySerializer xmlS = API.Serial.GetXmlSerializer<UpgradeCitySerializer>();

            // With no serializer, nothing is stored or shown.
            if(xmlS != null)
            {
                mUpgradeCityPanelData = new UpgradeCityPanelData();

                mUpgradeCityPanelData.cityID = cityID;
                mUpgradeCityPanelData.level = upCityLevel;
                mUpgradeCityPanelData.CastleLevel = castleLevel;
                mUpgradeCityPanelData.UpgradeTime = upTime;

                // The config row is looked up by city level; if none is found,
                // mUpgradeCityLevelData stays null.
                UpgradeCityInfo cityInfo = xmlS.GetUpgradeCityInfoByID(upCityLevel);
                if(cityInfo != null)
                {
                    mUpgradeCityPanelData.mUpgradeCityLevelData = cityInfo;
                }

                mPanel.FreshUIData(mUpgradeCityPanelData);

            }

        }

        /// <summary>
        /// Updates only the end time, and only when the cityID matches the city shown in this panel.
        /// </summary>
        private void OnServerCustom2(VarStore args)
        {
            int position = 2;

            //城市ID
            string cityID = args.GetString(position++);

            //新的CD时间
            long upDateEndTime = args.GetInt64(position++);

            if(mUpgradeCityPanelData != null && mUpgradeCityPanelData.cityID == cityID)
            {
                mUpgradeCityPanelData.UpgradeTime = upDateEndTime;
                if (mPanel != null)
                {
                    mPanel.FreshUIData(mUpgradeCityPanelData);
                }
            }
        }

        /// <summary>
        /// A cancel for the shown city sets UpgradeTime back to -1, so the next button click sends
        /// an upgrade request again.
        /// </summary>
        private void OnServerCustom3(VarStore args)
        {
            // Only the city ID at index 2 is read.
            int position = 2;

            string cityID = args.GetString(position++);

            if(mUpgradeCityPanelData != null && mUpgradeCityPanelData.cityID == cityID)
            {
                mUpgradeCityPanelData.UpgradeTime = -1;
                if (mPanel != null)
                {
                    mPanel.FreshUIData(mUpgradeCityPanelData);
                }
            }
        }
    }
}
