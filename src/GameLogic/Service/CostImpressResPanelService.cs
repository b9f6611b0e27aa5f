/*
 * Shows the forced resource collection panel for the main city. Start records which resource to
 * show first, binds to the role's ForceCollectCount property and to the area-unlock server
 * message, and starts an async chain: the percent-build table loads first, then the per-resource
 * table. Only then, in the main city scene with main-city data running, are the amounts computed
 * and the panel opened. For crop, wood, stone and metal the panel gets the record's previous total
 * and a forced amount, which is the configured ratio times the buffed output. Property changes
 * later refresh the panel, and collect results from the server play an effect on it.
 */
using System.Collections.Generic;
using Civilization.Core.Net;
using Civilization.Core.Var;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Model;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.UI;
using Civilization.Launch.Event;
using Civilization.Lanuch.Serializer;
using Civilization.Core.Helpers;
using Civilization.GameLogic.Manager;
using Civilization.Launch.Delegate;
using Civilization.Lanuch.SystemText;
using Civilization.GameLogic.Net;
using ClientNet.VirtualObejct;
using UnityEngine;
using Civilization.Logic.InnerCity;


namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// 征收资源面板控制器
    /// </summary>

    public class CostImpressResPanelService : BaseService
    {
        /// <summary>
        /// The city, its base resource record and its building record are cached while the panel
        /// data is built, and GetItemNums and IsHasValue read them.
        /// </summary>
        private VirtualCityObject mMainVirtualCityObject;
        private PercentBuildSerializer mPercentBuildSerializer;
        private ResPercentBuildSerializer mInnerCityBaseResAddtypeSerializer;
        private CostImpressResPanel mPanel = null;
        private CityBaseResourceRecord mCityBaseResourceRecord;
        private InnerCityBuildingRecord mMainCityBuildRecord = null;
        /// <summary>
        /// Resource type from entry 0 of the start store, passed to the panel as its first entry.
        /// </summary>
        private ResType mNowChooseType = ResType.None;
        /// <summary>
        /// Scales building buff values; a value of 2500 gives a factor of 1 + 0.25.
        /// </summary>
        private const float BuffFactor = 0.0001f;//万分之一

        public CostImpressResPanelService() : base() { }

        private void OnPercentBuildSerializerLoad(string strSerializerName, Civilization.Lanuch.Serializer.Serializer serializer, VarStore varStore = null)
        {
            if (serializer == null)
                return;
            mPercentBuildSerializer = serializer as PercentBuildSerializer;
            if (mPercentBuildSerializer != null)
            {
                // The second table is only requested once the first has loaded, so both are set
                // before any amounts are computed.
                API.Serial.GetSerializerAsync<ResPercentBuildSerializer>(InnerCityBaseResAddtypeLoad);
            }
        }

        private void InnerCityBaseResAddtypeLoad(string strSerializerName, Civilization.Lanuch.Serializer.Serializer serializer, VarStore var = null)
        {
            if (serializer == null)
                return;
            mInnerCityBaseResAddtypeSerializer = serializer as ResPercentBuildSerializer;
            if (mInnerCityBaseResAddtypeSerializer != null)
            {
                // Outside the main city scene, or without a running main-city service, nothing is
                // shown and mPanel stays null.
                if (API.Scene.CurSceneType == Manager.SceneManager.SceneType.MainCityScene)
                {
                    if (API.DataService.StateRunning<MainCityDataService>())
                    {
                        MainCityDataService mainCity = API.DataService.Get<MainCityDataService>();
                        if (mainCity != null && mainCity.GetVirtualCityObject() != null)
                        {
                            mMainVirtualCityObject = mainCity.GetVirtualCityObject();
                            mCityBaseResourceRecord = mMainVirtualCityObject.CityBaseResRecord;
                            mMainCityBuildRecord = mMainVirtualCityObject.GetBuildingRecord;
                            float fRatio = API.StringHelper.FloatParse(API.Text.GetGameConfigString("ForceCollectRatio"), 0f);
                            long foodNums = GetItemNums(ResType.RESOURCE_TYPE_CROP);
                            // Example: a ratio of 0.1 and 1234 crop give 123.4, rounded up to 124;
                            // the product is rounded in float to an int before it is widened to
                            // long.
                            long needFoodNum = (long)Mathf.CeilToInt(fRatio * foodNums);
                            long foodPreNum = GetPreTotalNum(ResType.RESOURCE_TYPE_CROP);

                            long woodNums = GetItemNums(ResType.RESOURCE_TYPE_WOOD);
                            long needWoodNum = (long)Mathf.CeilToInt(fRatio * woodNums);
                            long woodPreNum = GetPreTotalNum(ResType.RESOURCE_TYPE_WOOD);

                            long stonesNums = GetItemNums(ResType.RESOURCE_TYPE_STONE);
                            long needStoneNum = (long)Mathf.CeilToInt(fRatio * stonesNums);
                            long stonePreNum = GetPreTotalNum(ResType.RESOURCE_TYPE_STONE);

                            long metalNums = GetItemNums(ResType.RESOURCE_TYPE_METAL);
                            long needMetalNum = (long)Mathf.CeilToInt(fRatio * metalNums);
                            long metalPreNum = GetPreTotalNum(ResType.RESOURCE_TYPE_METAL);

                            // Panel data layout: the chosen type as an int, the base resource
                            // record, then two four-entry lists in crop, wood, stone, metal order,
                            // with previous totals first and forced amounts second.
                            VarStore showPanelDataStore = VarStore.CreateVarStore();
                            showPanelDataStore.AddInt((int)mNowChooseType);
                            showPanelDataStore.AddObject(mCityBaseResourceRecord);
                            List<long> perNums = new List<long>();
                            perNums.Add(foodPreNum);
                            perNums.Add(woodPreNum);
                            perNums.Add(stonePreNum);
                            perNums.Add(metalPreNum);
                            showPanelDataStore.AddObject(perNums);
                            List<long> forceNums = new List<long>();
                            forceNums.Add(needFoodNum);
                            forceNums.Add(needWoodNum);
                            forceNums.Add(needStoneNum);
                            forceNums.Add(needMetalNum);
                            showPanelDataStore.AddObject(forceNums);
                            mPanel = Helper.GUI.ShowPanel<CostImpressResPanel>(showPanelDataStore);

                            mPanel.AddEventListener((int)BaseUIPanel.PanelEventDefine.Close, OnCloseHandler);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Output of one resource: the record's base amount scaled by the buff of the building that
        /// the per-resource table maps to it, rounded up, plus the land increment when the resource
        /// info service is running. Example: base 1000 with buff 2500 gives ceil(1000 × 1.25) =
        /// 1250, and land output is added to that.
        /// </summary>
        private long GetItemNums(ResType fType)
        {
            int num = mCityBaseResourceRecord.GetNumByType(fType);
            // The per-resource table maps a resource type to the building type whose buff applies
            // to it.
            int funcType = mInnerCityBaseResAddtypeSerializer.GetFuncBuildType((int)fType);
            SBuildingInfo buildInfo = mMainCityBuildRecord.GetBuildInfoByType(funcType);
            int buffValue = GetSbuildBuffValueAdd(buildInfo);

            long totalNum = Mathf.CeilToInt((float)num * (1 + BuffFactor * buffValue));
            //玩家土地产出
            if (API.DataService.StateRunning<ResourceInfoService>())
            {
                ResourceInfoService resourceService = API.DataService.Get<ResourceInfoService>();
                if (resourceService != null)
                {
                    totalNum += resourceService.GetResource(fType).mLandIncrement;
                }
            }
            return totalNum;
        }

        /// <summary>
        /// Returns 0 when no resource record has been cached yet.
        /// </summary>
        private long GetPreTotalNum(ResType resType)
        {
            if (mCityBaseResourceRecord != null)
            {
                return mCityBaseResourceRecord.GetPreTotalNum(resType);
            }
            return 0;
        }

        /// <summary>
        /// Buff value looked up by the building's type and level in the percent-build table; when
        /// there is no building it is 0, so the base amount is used unchanged.
        /// </summary>
        private int GetSbuildBuffValueAdd(SBuildingInfo fBuildStoneInfo)
        {
            if (fBuildStoneInfo != null)
            {
                int buildType = fBuildStoneInfo.mBuildType;
                int lv = fBuildStoneInfo.mBuildLevel;
                return mPercentBuildSerializer.GetPercent(buildType, lv);
            }
            return 0;
        }



        /// <summary>
        /// Picks the resource to show first for a building type: the building's own resource if the
        /// city has any of it, otherwise the first of crop, wood, stone, metal with a positive
        /// amount, and None if all are empty. Example: a mill with no wood but some crop gives
        /// crop.
        /// </summary>
        private ResType GetFirstShowType(int mBuildType)
        {

            switch (mBuildType)
            {
                case (int)BuildType.BUILD_TYPE_FARMLAND:
                case (int)BuildType.BUILD_TYPE_SUB_FARMLAND:
                    if (IsHasValue(ResType.RESOURCE_TYPE_CROP))
                    {
                        return ResType.RESOURCE_TYPE_CROP;
                    }
                    break;
                case (int)BuildType.BUILD_TYPE_Mill:
                case (int)BuildType.BUILD_TYPE_SUB_Mill:
                    if (IsHasValue(ResType.RESOURCE_TYPE_WOOD))
                    {
                        return ResType.RESOURCE_TYPE_WOOD;
                    }
                    break;
                case (int)BuildType.BUILD_TYPE_METAL:
                case (int)BuildType.BUILD_TYPE_SUB_METAL:
                    if (IsHasValue(ResType.RESOURCE_TYPE_METAL))
                    {
                        return ResType.RESOURCE_TYPE_METAL;
                    }
                    break;
                case (int)BuildType.BUILD_TYPE_STONE:
                case (int)BuildType.BUILD_TYPE_SUB_STONE:
                    if (IsHasValue(ResType.RESOURCE_TYPE_STONE))
                    {
                        return ResType.RESOURCE_TYPE_STONE;
                    }
                    break;
            }

            //此处为默认的情况
            if (IsHasValue(ResType.RESOURCE_TYPE_CROP))
            {
                return ResType.RESOURCE_TYPE_CROP;
            }
            else if (IsHasValue(ResType.RESOURCE_TYPE_WOOD))
            {
                return ResType.RESOURCE_TYPE_WOOD;
            }
            else if (IsHasValue(ResType.RESOURCE_TYPE_STONE))
            {
                return ResType.RESOURCE_TYPE_STONE;
            }
            else if (IsHasValue(ResType.RESOURCE_TYPE_METAL))
            {
                return ResType.RESOURCE_TYPE_METAL;
            }
            else
            {
                return ResType.None;
            }
        }

        /// <summary>
        /// Only a positive amount counts; a missing record counts as empty.
        /// </summary>
        private bool IsHasValue(ResType fType)
        {
            if (mCityBaseResourceRecord == null)
                return false;
            return mCityBaseResourceRecord.GetNumByType(fType) > 0;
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
                mNowChooseType = (ResType)varStore.GetInt(0);
                API.Serial.GetSerializerAsync<PercentBuildSerializer>(OnPercentBuildSerializerLoad);

                // The property binding and the server callback are made here and released in Stop,
                // whether or not the async chain later opens the panel.
                API.Role.BindProp("ForceCollectCount", ForceSumChange, false);
                API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_AREA_UNLOCK, OnUnLockRegionHandler);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs when the role's ForceCollectCount changes: shows the success text and refreshes the
        /// panel.
        /// </summary>
        private void ForceSumChange()
        {
            API.CommonUI.ShowSystemText(API.Text.GetUIString("ui_resForce_success"), SystemType.Text);
            mPanel.Fresh();
        }

        /// <summary>
        /// Entries from position 2 are the message subtype and then, for a forced-collect result,
        /// the resource type and the amount that drive the panel effect. Other subtypes and empty
        /// stores are ignored.
        /// </summary>
        private void OnUnLockRegionHandler(VarStore varstore)
        {
            if (varstore == null || varstore.GetCount() == 0)
                return;
            varstore.Position = 2;
            int fType = varstore.GetInt();
            if (fType == (int)NetMsg_Custom.NET_CUSTOM_FORCE_COLLECT_RES)
            {
                int resType = varstore.GetInt();

                int num = varstore.GetInt();
                if (mPanel != null)
                {
                    mPanel.PlayEffect(resType, num);
                }
            }
        }


        public override bool Stop()
        {
            if (base.Stop())
            {
                API.Role.UnBindProp("ForceCollectCount", ForceSumChange);
                API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_AREA_UNLOCK, OnUnLockRegionHandler);
                if (mPanel != null)
                    mPanel.RemoveEventListener((int)BaseUIPanel.PanelEventDefine.Close, OnCloseHandler);
                Helper.GUI.HidePanel<CostImpressResPanel>();
                mPanel = null;
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                // Destroy removes the panel object itself, while Stop only hides it.
                Helper.GUI.DestroyPanel<CostImpressResPanel>();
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
            API.UIService.Close<CostImpressResPanelService>();
        }
    }
}
