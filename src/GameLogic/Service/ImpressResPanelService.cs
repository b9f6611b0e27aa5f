/*
 * Drives the forced resource collection panel in the main city. Start stores a build type from the
 * first int of its VarStore and loads two serializers one after the other. The panel is shown only
 * once both have loaded, the current scene is the main city, and the main city data service is
 * running with a city object. When the panel finishes showing, it is filled from the city's
 * resource record, building records and both serializers, and role property bindings plus a record
 * callback keep it refreshed. A click sends a collect request, and a successful server reply makes
 * the panel play an effect for the returned region.
 */
using Civilization.Core;
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Net;
using Civilization.GameLogic.Model;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.UI;
using Civilization.Lanuch.SystemText;
using Civilization.Lanuch.Serializer;
using UnityEngine;
using Civilization.Core.Var;
using Civilization.Launch.Event;
using Civilization.Launch.Delegate;
using ClientNet.VirtualObejct;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Scene.World;

namespace Civilization.GameLogic.Service
{
    public class ImpressResPanelService : BaseService
    {
        /// <summary>
        /// Taken from MainCityDataService when the panel opens; its resource record feeds InitData
        /// and carries the OnRecordChange callback that UnRegister later removes.
        /// </summary>
        private VirtualCityObject mMainVirtualCityObject = null;
        private ImpressResPanel mImpressResPanel = null;
        /// <summary>
        /// Loaded first; the second serializer load starts only after this one resolves to a
        /// PercentBuildSerializer.
        /// </summary>
        private PercentBuildSerializer mPercentBuildSerializer = null;
        /// <summary>
        /// Loaded second; its arrival is what can open the panel.
        /// </summary>
        private ResPercentBuildSerializer mInnerCityBaseResAddtypeSerializer = null; //内城资源修改倍数
        /// <summary>
        /// Read from slot 0 of the Start VarStore and passed to the panel's InitData on each show.
        /// </summary>
        private int mBuildType;

        public ImpressResPanelService() : base() { }

        public override bool Create()
        {
            if (base.Create())
            {
                // Registered for the whole service lifetime in Create and removed in Destroy, so
                // results can arrive between Stop and a later Start; the handler does nothing
                // until a panel has been shown.
                API.Recived.RegistCustomCallback((ushort)Net.ENetWorkCmd.SC_RESFORCE_GET,OnUnLockRegionHandler);
                return true;
            }
            return false;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                // Start expects a VarStore whose first int is the build type.
                mBuildType = varStore.GetInt(0);
                API.Serial.GetSerializerAsync<PercentBuildSerializer>(OnPercentBuildSerializerLoad);
                return true;
            }
            return false;
        }

        public override bool Stop()
        {
            if (base.Stop())
            {

                // Only hides the panel; listeners, property bindings and the record callback stay
                // attached until Destroy runs UnRegister.
                Helper.GUI.HidePanel<ImpressResPanel>();
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                API.Recived.UnRegistCustomCallback((ushort)Net.ENetWorkCmd.SC_RESFORCE_GET, OnUnLockRegionHandler);
                // UnRegister runs before the panel is destroyed, so listeners are removed from a
                // panel that still exists.
                UnRegister();
                Helper.GUI.DestroyPanel<ImpressResPanel>();
                return true;
            }
            return false;
        }

        private void OnUnLockRegionHandler(VarStore varstore)
        {
            if (varstore == null || varstore.GetCount() == 0) { return; }
            // Reading starts at position 2; the result code, region type and region id then follow
            // in that order, each GetInt advancing the position.
            varstore.Position = 2;
            int nResult = varstore.GetInt();
            // Any code other than CE_SUCCESS ends handling without touching the panel.
            if ((ECustomErrorCode)nResult != ECustomErrorCode.CE_SUCCESS) { return; }
            int regionType = varstore.GetInt();
            int regionId = varstore.GetInt();
            //强征结果。
            if (mImpressResPanel != null)
            {
                mImpressResPanel.PlayEffect(regionType,regionId);
            }
        }

        public override bool Reset()
        {
            if (base.Reset())
            {
                return true;
            }
            return false;
        }

        #region 遣神
        private void OnPercentBuildSerializerLoad(string strSerializerName, Civilization.Lanuch.Serializer.Serializer serializer, VarStore varStore = null)
        {
            if (serializer == null) { return; }
            // The cast yields null for a serializer of another type, which stops the chain and
            // leaves the panel unopened.
            mPercentBuildSerializer = serializer as PercentBuildSerializer;
            if (mPercentBuildSerializer != null)
            {
                API.Serial.GetSerializerAsync<ResPercentBuildSerializer>(InnerCityBaseResAddtypeLoad);
            }
        }

        private void InnerCityBaseResAddtypeLoad(string strSerializerName, Civilization.Lanuch.Serializer.Serializer serializer, VarStore varStore = null)
        {
            if (serializer == null) { return; }
            mInnerCityBaseResAddtypeSerializer = serializer as ResPercentBuildSerializer;
            if (mInnerCityBaseResAddtypeSerializer != null)
            {
                // If the scene is not the main city or the city object is missing, both
                // serializers stay loaded but nothing is shown.
                SceneManager.SceneType sceneType = API.Scene.CurSceneType;
                if (sceneType == SceneManager.SceneType.MainCityScene && API.DataService.StateRunning<MainCityDataService>())
                {
                    MainCityDataService service = API.DataService.Get<MainCityDataService>();
                    if (service != null && service.GetVirtualCityObject() != null)
                    {
                        mMainVirtualCityObject = service.GetVirtualCityObject();
                        mImpressResPanel = Helper.GUI.ShowPanel<ImpressResPanel>();
                        // Removing before adding keeps one subscription of each handler when the
                        // returned panel already carries them from an earlier Start.
                        mImpressResPanel.RemoveEventListener(UIEventType.CE_ShowEnd, OnShowPanel);
                        mImpressResPanel.RemoveEventListener(2, OnClickGet);

                        mImpressResPanel.AddEventListener(UIEventType.CE_ShowEnd, OnShowPanel); //当打开界面成功显示的时候
                        mImpressResPanel.AddEventListener(2, OnClickGet);
                    }
                }
            }
        }

        private void OnShowPanel(BubbleEventBase bEvent)
        {
            // Runs on every CE_ShowEnd, so the data is re-read from the city object each time the
            // panel is shown.
            mImpressResPanel.InitData(mBuildType, mMainVirtualCityObject.CityBaseResRecord, mMainVirtualCityObject.GetBuildingRecord, mPercentBuildSerializer, mInnerCityBaseResAddtypeSerializer);
            // Unbinding first keeps one binding per property across repeated shows.
            API.Role.UnBindProp("ForceCollectCount", ForceSumChange);
            API.Role.UnBindProp("NextForceCollectTime", ForceCDChange);
            API.Role.BindProp("ForceCollectCount", ForceSumChange, false);
            API.Role.BindProp("NextForceCollectTime", ForceCDChange,false);

            mMainVirtualCityObject.CityBaseResRecord.RegistCallback(OnRecordChange);
        }

        private void OnRecordChange(RecordMode mode, VirtualObjectRecord<CitybaseResInfo> record, CitybaseResInfo item, int row)
        {
            if (mImpressResPanel != null)
            {
                mImpressResPanel.Fresh();
            }
        }

        private void OnClickGet(BubbleEventBase bEvent)
        {
            if (bEvent == null) { return; }
            BubbleEvent uI = bEvent as BubbleEvent;
            if (uI == null || uI.data == null) { return; }
            // The message holds the CS_RESFORCE_GET sub-type followed by the first int of the
            // click data, sent under C2S_JOIN_EVENT; the panel only changes later, through the
            // server reply and property changes.
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt((int)ECustomResForceType.CS_RESFORCE_GET);
            varStore.AddInt(uI.data.GetInt(0));          //设施地块位置
            Helper.Net.SendCustom((ushort)ENetWorkCmd.C2S_JOIN_EVENT, varStore);
        }

        private void ForceSumChange()
        {
            // Runs when ForceCollectCount changes: the localized success text is shown first, then
            // the panel refreshes.
            API.CommonUI.ShowSystemText(API.Text.GetUIString("ui_resForce_success"),SystemType.Text,false);
            mImpressResPanel.Fresh();
        }

        private void ForceCDChange()
        {
            mImpressResPanel.Fresh();
        }

        /// <summary>
        /// Teardown used by Destroy; the panel and record steps check for null because the panel or
        /// city object may never have been obtained if a serializer or scene check failed.
        /// </summary>
        private void UnRegister()
        {
            API.Role.UnBindProp("NextForceCollectTime", ForceCDChange);
            API.Role.UnBindProp("ForceCollectCount", ForceSumChange);

            if (mImpressResPanel != null)
            {
                mImpressResPanel.RemoveEventListener(UIEventType.CE_ShowEnd, OnShowPanel);
                mImpressResPanel.RemoveEventListener(2, OnClickGet);
            }

            if (mMainVirtualCityObject != null && mMainVirtualCityObject.CityBaseResRecord != null)
            {
                mMainVirtualCityObject.CityBaseResRecord.UnRegistCallback(OnRecordChange);
            } 
        }
        #endregion
    }
}
