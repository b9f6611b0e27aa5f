/*
 * Runs the skin-change panel. Create builds an OuterStyleRecord. Start shows ChangeSkinPanel and
 * wires its close, buy, use and inner-city events. It also asks the record to query its data and
 * subscribes to record changes, so the panel refreshes its selection. Buy and use requests go to
 * the server unchanged as CS_DRESSUP messages. Stop removes the listeners and the subscription and
 * clears the record but keeps it; Destroy destroys the panel and the record. CanUse and
 * GetOuterStyle read through to the record, so they need Create to have run and Destroy not yet.
 */
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Net;
using Civilization.Core.Var;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.UI;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using UnityEngine;

namespace Civilization.GameLogic.Service
{
    public class ChangeSkinPanelService : BaseService
    {
        public const int CS_SUB_MSG_CHANGE_STYLE = 1;//请求修改皮肤
        public const int CS_SUB_MSG_BUY_OUTER_STYLE = 2;//购买皮肤
        public const int CS_SUB_MSG_BUY_WARFLAG_STYLE = 3;//购买战旗
        public const int CS_SUB_MSG_STYLE_UPDATE = 4;//心跳更新一个
        public const int CS_SUB_MSG_BUY_BOAT_STYLE = 5;//购买船
        public const int CS_SUB_MSG_BUY_MARCH_STYLE = 6;//购买战报
        public const int CS_SUB_MSG_STYLE_RESET = 7;//重置参数

        private ChangeSkinPanel mPanel;

        /// <summary>
        /// Created in Create and kept across Stop and Start cycles; Stop only clears its contents,
        /// and only Destroy releases it and sets the field to null.
        /// </summary>
        private OuterStyleRecord mOuterStyleRecord;

        public override bool Create()
        {
            if (base.Create())
            {
                mOuterStyleRecord = new OuterStyleRecord();
                return true;
            }
            return false;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                mPanel = Helper.GUI.ShowPanel<ChangeSkinPanel>(varStore);
                mPanel.AddEventListener((int)InnerUIEvent.CLOSE, OnCloseHandler);
                mPanel.AddEventListener(ChangeSkinPanel.BUY_EVENT, OnBuyItem);
                mPanel.AddEventListener(ChangeSkinPanel.USE_EVENT, OnUseItem);
                mPanel.AddEventListener(ChangeSkinPanel.CLICK_INNER_CITY, ClickInnerCity);
                mOuterStyleRecord.QueryData();
                mOuterStyleRecord.RegistCallback(OnOuterStyleRecordUpdate);
                return true;
            }
            return false;
        }


        /// <summary>
        /// Record change callback: a change with a non-null item makes the panel re-evaluate its
        /// selection. It is ignored while no panel is shown, since Stop sets mPanel back to
        /// default.
        /// </summary>
        public void OnOuterStyleRecordUpdate(RecordMode mode, Record<OuterStyle> record, OuterStyle item, int row)
        {
            if (item ==null)
            {
                return;
            }
            if (mPanel ==null)
            {
                return;
            }
            mPanel.UpdateSel();
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                mPanel.RemoveEventListener(ChangeSkinPanel.BUY_EVENT, OnBuyItem);
                mPanel.RemoveEventListener(ChangeSkinPanel.USE_EVENT, OnUseItem);
                mPanel.RemoveEventListener((int)InnerUIEvent.CLOSE, OnCloseHandler);
                mPanel.RemoveEventListener(ChangeSkinPanel.CLICK_INNER_CITY, ClickInnerCity);
                if (mOuterStyleRecord!=null)
                {
                    mOuterStyleRecord.UnRegistCallback(OnOuterStyleRecordUpdate);
                    // Clear empties the record but keeps the instance, so a later Start can query
                    // again on the same object.
                    mOuterStyleRecord.Clear();
                }
                
                Helper.GUI.HidePanel<ChangeSkinPanel>();
                mPanel = default;
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                Helper.GUI.DestroyPanel<ChangeSkinPanel>();
                if (mOuterStyleRecord !=null)
                {
                    mOuterStyleRecord.Destory();
                    mOuterStyleRecord = null;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reads through to the record, which exists only between Create and Destroy.
        /// </summary>
        public bool CanUse(int id)
        {
            return mOuterStyleRecord.CanUse(id);
        }

        public OuterStyle GetOuterStyle(int  id)
        {
            return mOuterStyleRecord.GetOuterStyle(id);
        }

        public override bool Reset()
        {
            if (base.Reset())
            {
                return true;
            }
            return false;
        }

        void OnCloseHandler(BubbleEventBase bEvent)
        {
            API.UIService.Close<ChangeSkinPanelService>();
        }

        /// <summary>
        /// Use and buy both forward the panel's event data unchanged as a CS_DRESSUP message, so
        /// the store the panel builds alone decides which request is sent. An event without data
        /// sends nothing.
        /// </summary>
        void OnUseItem(BubbleEventBase bEvent)
        {
        
            UIEvent uiEvent = bEvent as UIEvent;
            if (uiEvent != null && uiEvent.data != null)
            {
                Helper.Net.SendCustom(NetCProtoType.CS_DRESSUP, uiEvent.data);
            }
          
          
        }

        void OnBuyItem(BubbleEventBase bEvent)
        {
           
            UIEvent uiEvent = bEvent as UIEvent;
            if (uiEvent != null && uiEvent.data != null)
            {
                Helper.Net.SendCustom(NetCProtoType.CS_DRESSUP, uiEvent.data);
            }
        }

        /// <summary>
        /// With a known main city UID, parses the castle position from game config into a Vector3
        /// and moves to that city's scene at that position. Otherwise it opens the city panel
        /// instead and logs a warning.
        /// </summary>
        void ClickInnerCity(BubbleEventBase eve)
        {
            if (!string.IsNullOrEmpty(API.Role.MainCityUID))
            {
                Vector3 pos = API.StringHelper.ParseVector3(API.Text.GetGameConfigString(Define.GameConfigDefine.MainCityCastlePos));
                API.CommonUI.GotoCityScene(API.Role.MainCityUID, true, pos, null, null);
            }
            else
            {
                API.UIService.Open<CityPanleService>();
                LogHelper.LogWarning("API.Role.MainCityUID is null ");
            }
        }


        /// <summary>
        /// Returns null unless CityInfoService is running and can be fetched; otherwise it looks
        /// the city up by its UID.
        /// </summary>
        Civilization.GameLogic.ServerData.City GetCity(string strUID)
        {
            if (API.DataService.StateRunning<CityInfoService>())
            {
                CityInfoService cSvr = API.DataService.Get<CityInfoService>();
                if (cSvr != null)
                {
                    return cSvr.GetCityByUID(strUID);
                }
            }
            return null;
        }
    }


}
