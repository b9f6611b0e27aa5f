/*
 * Shows the buff list for the player's role or for one of the player's cities, in three
 * asynchronous steps. Start reads the target and requests the BufferSerializer, the load callback
 * sends the buff query, and the query callback shows PlayerBuffPanel. Start's VarStore holds the
 * info type at entry 0 and, for cities, the data X, Y and show type at entries 1 to 3. The loaded
 * serializer is kept in tempSerializer so that both buff callbacks can pass it to the panel along
 * with the buff list.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Buff;
using Civilization.GameLogic.UI;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using Civilization.Lanuch.Serializer;
namespace Civilization.GameLogic.Service
{

    public class PlayerBuffPanelService : BaseService
    {
        /// <summary>
        /// Filled when the config load completes and passed to the panel by both buff callbacks.
        /// </summary>
        private BufferSerializer tempSerializer = null;
        private PlayerBuffPanel mPlayerBuffPanel = null;
        private PlayerInfoHelper.InfoType mInfoType;
        private int mDataX;
        private int mDataY;
        /// <summary>
        /// Read only for City; it chooses how QueryCityInfo finds the city UID.
        /// </summary>
        private RedeployPanel.ShowButtonType mCurrentShowType;

        public PlayerBuffPanelService()
        {
        }

        public override bool Create()
        {
            if (base.Create() == false)
            {
                return false;
            }

            return true;
        }

        public override bool Start(VarStore varStore = null)
        {
            // A null store fails Start, because every later step depends on the info type it
            // carries.
            if (base.Start(varStore) == false || varStore == null)
            {
                return false;
            }
            // The panel is not shown here; it appears only after this load and the buff query have
            // both called back.
            API.Serial.GetSerializerAsync<BufferSerializer>(OnConfigLoadHanlder, null);
            mInfoType = (PlayerInfoHelper.InfoType)varStore.GetInt(0);
            if (mInfoType == PlayerInfoHelper.InfoType.City)
            {
                mDataX = varStore.GetInt(1);
                mDataY = varStore.GetInt(2);
                mCurrentShowType = (RedeployPanel.ShowButtonType)varStore.GetInt(3);
            }
            return true;
        }

        public override bool Stop()
        {
            if (base.Stop() == false)
            {
                return false;
            }
            if (mPlayerBuffPanel != null)
            {
                mPlayerBuffPanel.RemoveEventListener(DispatchEventDefine.PANELEVENT_SHOW, OnShowPanel);
            }
            Helper.GUI.HidePanel<PlayerBuffPanel>();
            return true;
        }

        public override bool Destroy()
        {
            if (base.Destroy() == false)
            {
                return false;
            }

            Helper.GUI.DestroyPanel<PlayerBuffPanel>();

            return true;
        }

        public override bool Reset()
        {
            if (base.Reset() == false)
            {
                return false;
            }

            return true;
        }

        private void OnConfigLoadHanlder(string strSerializerName, Serializer serializer, VarStore varStore)
        {
            // A null serializer is ignored without a log, while a serializer of another type is
            // logged. In both cases no query is sent and no panel is shown.
            if (serializer != null)
            {
                tempSerializer = serializer as BufferSerializer;
                if (tempSerializer != null)
                {
                    switch (mInfoType)
                    {
                        case PlayerInfoHelper.InfoType.Role:
                            // Role buffs are queried for the player's own UniqueId.
                            API.Buff.QueryRoleBuff(API.Role.UniqueId, QUERYTYPE.BUFF, RoleBuffInfoCallBack);
                            break;
                        case PlayerInfoHelper.InfoType.City:
                            QueryCityInfo();
                            break;
                        default:
                            LogHelper.LogError("OnConfigLoadHanlder PlayerInfoHelper.InfoType is error!!!");
                            break;
                    }
                }
                else
                {
                    LogHelper.LogError("OnConfigLoadHanlder error!!!");
                }
            }
        }

        /// <summary>
        /// 主堡子城
        /// </summary>
        private void QueryCityInfo()
        {
            // Stays empty for show types not listed below, and for sub or extra cities when
            // CityInfoService is missing or returns an empty value. An empty UID logs an error and
            // no query is sent.
            string cityUID = string.Empty;
            switch (mCurrentShowType)
            {
                case RedeployPanel.ShowButtonType.MainCity_Mine:
                    cityUID = API.Role.MainCityUID;
                    break;
                case RedeployPanel.ShowButtonType.SubCity_Mine:
                    CityInfoService mCityInfoService = API.DataService.Get<CityInfoService>();
                    if (mCityInfoService != null)
                    {
                        // Sub and extra cities are found by the data position read in Start; the
                        // main city needs no position.
                        cityUID = mCityInfoService.GetCityUidByPos(mDataX, mDataY);
                    }
                    else
                    {
                        LogHelper.LogError("CityInfoService not open!!!");
                    }
                    break;
                case RedeployPanel.ShowButtonType.FuShuCity_Mine:
                    CityInfoService mCityInfoService1 = API.DataService.Get<CityInfoService>();
                    if (mCityInfoService1 != null)
                    {
                        cityUID = mCityInfoService1.GetExtraCityUidByPos(mDataX, mDataY);
                    }
                    else
                    {
                        LogHelper.LogError("CityInfoService not open!!!");
                    }
                    break;
            }

            //城池UID
            if (!string.IsNullOrEmpty(cityUID))
                API.Buff.QueryCityBuff(cityUID, QUERYTYPE.BUFF, CityBuffInfoCallBack);
            else
                LogHelper.LogError("cityUID is empty!!!!!!");
        }

        private void CityBuffInfoCallBack(string strUID, BuffObject obj)
        {
            // ShowPanel gets null because the list data is pushed through InitListData. The show
            // listener is added only once the panel exists, which is why Stop removes it only when
            // mPlayerBuffPanel is set.
            mPlayerBuffPanel = Helper.GUI.ShowPanel<PlayerBuffPanel>(null);
            mPlayerBuffPanel.InitListData(obj.mBuffList, tempSerializer);
            mPlayerBuffPanel.AddEventListener(DispatchEventDefine.PANELEVENT_SHOW, OnShowPanel);
        }

        private void RoleBuffInfoCallBack(string strUID, BuffObject obj)
        {
            // Same steps as CityBuffInfoCallBack; the two differ only in which query registered
            // them.
            mPlayerBuffPanel = Helper.GUI.ShowPanel<PlayerBuffPanel>(null);
            mPlayerBuffPanel.InitListData(obj.mBuffList, tempSerializer);
            mPlayerBuffPanel.AddEventListener(DispatchEventDefine.PANELEVENT_SHOW, OnShowPanel);
        }

        private void OnShowPanel(BubbleEventBase bEvent)
        {
            // Role uses the title key playerBuffState and City uses UICityState; any other type
            // logs an error and passes an empty name.
            string buttonName = string.Empty;
            switch (mInfoType)
            {
                case PlayerInfoHelper.InfoType.Role:
                    buttonName = "playerBuffState";
                    break;
                case PlayerInfoHelper.InfoType.City:
                    buttonName = "UICityState";
                    break;
                default:
                    LogHelper.LogError("OnConfigLoadHanlder PlayerInfoHelper.InfoType is error!!!");
                    break;
            }
            mPlayerBuffPanel.ShowTitleInfo(buttonName);
        }

    }
}
