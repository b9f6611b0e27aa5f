/*
 * Drives the captured-general training panel. Start shows the panel and subscribes to its close,
 * general-selected, shown, single-button and continue-button events. It also registers a callback
 * for HERO server messages and listens for resource and general-view changes; Stop removes each of
 * these. Selecting a general stores it in mGeneral, picks a barracks type from its soldier type,
 * and reads the training cost for that building's highest level; the panel then shows that cost
 * beside current holdings. Both train buttons check crop, wood and metal against the cost before
 * sending a HERO request with the training sub-message, the card data and an operation code of 1
 * or 2.
 */
using System;
using UnityEngine;
using Civilization.Core;
using Civilization.Core.Net;
using Civilization.Core.Var;
using Civilization.Lanuch.Serializer;
using Civilization.Lanuch.SystemText;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Net;
using Civilization.Logic.InnerCity;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.ServerData;
using Civilization.Core.Helpers;
using Civilization.GameLogic.Scene;
namespace Civilization.GameLogic.Service
{
    public class TrainGeneralPanelService : BaseService
	{

        /// <summary>
        /// Client-to-server sub-message codes, written as the first value of the HERO request
        /// payload.
        /// </summary>
        public enum CS_SUB_MSG
        {
            CS_SUB_MSG_HERO_TRAIN = 7,             //被俘英雄训练
        }


        /// <summary>
        /// Server-to-client sub-message codes, read from HERO replies in OnHeroCardInfoHandler.
        /// </summary>
        public enum SC_SUB_MSG
        {
            SC_SUB_MSG_HERO_TRAIN = 7,             //被俘英雄训练
        }
        /// <summary>
        /// Set in Start from ShowPanel and may be null, so each use is guarded. Only Destroy clears
        /// it.
        /// </summary>
        private TrainGeneralPanel mTrainGeneralPanel = null;
        /// <summary>
        /// General last chosen in the panel; it is null until a selection arrives or after the
        /// selection is cleared. Cost checks and resource refreshes read it through GetConvetData.
        /// </summary>
        private General mGeneral = null;
        #region override
        public override bool Create()
		{
			if (base.Create())
			{
                return true;
			}
			return base.Create();
		}

		public override bool Start(Civilization.Core.Var.VarStore varStore=null)
		{
			if (base.Start(varStore))
			{
                // No VarStore is passed, so start arguments do not reach this panel.
                mTrainGeneralPanel = Helper.GUI.ShowPanel<TrainGeneralPanel>();
                if (mTrainGeneralPanel != null)
                {
                    mTrainGeneralPanel.AddEventListener(UIEventDefine.CLOSE_VIEW, OnPanelClose);//关闭面板监听
                    mTrainGeneralPanel.AddEventListener(UIEventDefine.SelectGeneralBack, OnSelectGeneralBack);
                    mTrainGeneralPanel.AddEventListener(UIEventDefine.OnTrainGeneralPanelOnShow, OnTrainGeneralPanelOnShow);
                    mTrainGeneralPanel.AddEventListener(UIEventDefine.OnSingleBtnClick, OnSingleBtnClick);
                    mTrainGeneralPanel.AddEventListener(UIEventDefine.OnContinueBtnClick, ContinueBtnClick);
                }
                // The network callback and the two event listeners are registered whether or not
                // the panel showed. Stop removes them outside its panel check, so registration and
                // removal stay paired.
                API.Recived.RegistCustomCallback((int)SC_MSG.HERO, OnHeroCardInfoHandler);
                API.Event.Add(EventDefine.ResourceRecord_Change, OnResourceRecordChange);
                API.Event.Add(EventDefine.GeneralInfoDataView_Change, OnChangeGeneral);
				return true;
			}
			return base.Start(varStore);
		}

		public override bool Stop()
		{
			if (base.Stop())
			{
                if (mTrainGeneralPanel != null)
                {
                    mTrainGeneralPanel.RemoveEventListener(UIEventDefine.CLOSE_VIEW, OnPanelClose);//关闭面板监听
                    mTrainGeneralPanel.RemoveEventListener(UIEventDefine.SelectGeneralBack, OnSelectGeneralBack);
                    mTrainGeneralPanel.RemoveEventListener(UIEventDefine.OnTrainGeneralPanelOnShow, OnTrainGeneralPanelOnShow);
                    mTrainGeneralPanel.RemoveEventListener(UIEventDefine.OnSingleBtnClick, OnSingleBtnClick);
                    mTrainGeneralPanel.RemoveEventListener(UIEventDefine.OnContinueBtnClick, ContinueBtnClick);
                    // Hiding happens only when a panel reference exists; the reference itself is
                    // kept until Destroy.
                    Helper.GUI.HidePanel<TrainGeneralPanel>();
                }  
                API.Recived.UnRegistCustomCallback((int)SC_MSG.HERO, OnHeroCardInfoHandler);
                API.Event.Remove(EventDefine.ResourceRecord_Change, OnResourceRecordChange);
                API.Event.Remove(EventDefine.GeneralInfoDataView_Change, OnChangeGeneral);
				return true;
			}
			return base.Stop();
		}

		public override bool Reset()
		{
			if(base.Reset())
			{
                // Re-runs Stop and then Start, removing and re-adding every listener and callback.
                // Because Start receives null, the start VarStore is not reused.
                Stop();
                Start(null);
				return true;
			}
			return base.Reset();
		}

		public override bool Destroy()
		{
			if (base.Destroy())
			{
                if (mTrainGeneralPanel != null)
                {
                    Helper.GUI.DestroyPanel<TrainGeneralPanel>();
                    mTrainGeneralPanel = null;
                }
				return true;
			}
			return base.Destroy();
		}
        #endregion
        #region function
        /// <summary>
        /// Slot 0 of the event data holds the view mode and slot 1 the general. Only UPDATEVIEWOBJ
        /// with a General object refreshes that general's item in the panel; other modes, or a
        /// missing general or panel, are ignored.
        /// </summary>
        private void OnChangeGeneral(ObjectEvent oEvent)
        {
            VarStore vs = oEvent.data;
            if (vs != null)
            {
                ViewMode vm =(ViewMode) vs.GetInt(0);
                if (vm == ViewMode.UPDATEVIEWOBJ)
                {
                    General general = vs.GetObject(1) as General;
                    if (general != null)
                    {
                        if (mTrainGeneralPanel != null)
                        {
                            mTrainGeneralPanel.UpdateGeneralItem(general);
                        }
                    }
                }
            }
        }

        private void OnHeroCardInfoHandler(VarStore args)
        {
             //开始解析解包
            args.Position = 2;
            // Position was set to 2 just above, so this read takes the value after the first two
            // entries as the sub-message code.
            SC_SUB_MSG subMsgType = (SC_SUB_MSG)args.GetInt();   //子协议
            switch (subMsgType)
            {
                case SC_SUB_MSG.SC_SUB_MSG_HERO_TRAIN:      //训练武将
                    break;
            }
        }

        /// <summary>
        /// Cyclic training request with operation 2. With no selected general, or when any step of
        /// the cost lookup fails, convertData is null and the request is sent without a resource
        /// check.
        /// </summary>
        public void ContinueBtnClick(BubbleEventBase bEvent)
        {
            string tips = string.Empty;
            BubbleEvent bv = bEvent as BubbleEvent;
            if (bv != null && bv.data != null)
            {
                ConvetData convertData = GetConvetData(mGeneral);
                if (convertData != null)   //验证资源数量
                {
                    // If the resource service is missing, the checks are skipped and the request
                    // still goes out.
                    ResourceInfoService rifees = API.DataService.Get<ResourceInfoService>();
                    if (rifees != null)
                    {
                        // The checks run in crop, wood, metal order and stop at the first
                        // shortfall, so only one message shows. Example: with a cost of 500 crop
                        // and 300 wood while holding 400 crop and 100 wood, only the crop message
                        // appears and nothing is sent.
                        if (rifees.Crop < convertData.Crop)  //粮食不足
                        {
                            tips = API.Text.GetUIString("TrainGeneralPanel002");
                            //粮食不足
                            API.CommonUI.ShowSystemText(tips, Civilization.Lanuch.SystemText.SystemType.Text, false);
                            return;
                        }
                        if (rifees.Wood < convertData.Wood)  //木材不足
                        {
                            tips = API.Text.GetUIString("TrainGeneralPanel003");
                            //木材不足
                            API.CommonUI.ShowSystemText(tips, Civilization.Lanuch.SystemText.SystemType.Text, false);
                            return;
                        }
                        if (rifees.Metal < convertData.Metal)  //金属不足
                        {
                            tips = API.Text.GetUIString("TrainGeneralPanel004");
                            //金属不足
                            API.CommonUI.ShowSystemText(tips, Civilization.Lanuch.SystemText.SystemType.Text, false);
                            return;
                        }
                    }
                }
                // The card data string comes from slot 0 of the button event's data and is sent
                // unchanged after the sub-message code.
                string DataCode = bv.data.GetString(0);
                VarStore Data = VarStore.CreateVarStore();  //保存 发包的数据信息
                Data.AddInt((int)CS_SUB_MSG.CS_SUB_MSG_HERO_TRAIN);    //子协议
                Data.AddString(DataCode);    //卡牌数据
                Data.AddInt(2);             //操作 1 批量训练(1/10/20/30/40/50)  2 循环训练一次
                Helper.Net.SendCustom((int)CS_MSG.HERO, Data);
            }
        }

        /// <summary>
        /// Same checks and payload as ContinueBtnClick, differing only in operation code 1, batch
        /// training.
        /// </summary>
        public void OnSingleBtnClick(BubbleEventBase bEvent)
        {
            string tips = string.Empty;
            BubbleEvent bv = bEvent as BubbleEvent;
            if (bv != null && bv.data != null)
            {
                ConvetData convertData = GetConvetData(mGeneral);
                if (convertData != null)   //验证资源数量
                {
                    ResourceInfoService rifees = API.DataService.Get<ResourceInfoService>();
                    if (rifees != null)
                    {
                        if (rifees.Crop < convertData.Crop)  //粮食不足
                        {
                            tips = API.Text.GetUIString("TrainGeneralPanel002");
                            //粮食不足
                            API.CommonUI.ShowSystemText(tips, Civilization.Lanuch.SystemText.SystemType.Text, false);
                            return;
                        }
                        if (rifees.Wood < convertData.Wood)  //木材不足
                        {
                            tips = API.Text.GetUIString("TrainGeneralPanel003");
                            //木材不足
                            API.CommonUI.ShowSystemText(tips, Civilization.Lanuch.SystemText.SystemType.Text, false);
                            return;
                        }
                        if (rifees.Metal < convertData.Metal)  //金属不足
                        {
                            tips = API.Text.GetUIString("TrainGeneralPanel004");
                            //金属不足
                            API.CommonUI.ShowSystemText(tips, Civilization.Lanuch.SystemText.SystemType.Text, false);
                            return;
                        }
                    }
                }
                string DataCode = bv.data.GetString(0);
                VarStore Data = VarStore.CreateVarStore();  //保存 发包的数据信息
                Data.AddInt((int)CS_SUB_MSG.CS_SUB_MSG_HERO_TRAIN);    //子协议
                Data.AddString(DataCode);    //卡牌数据
                Data.AddInt(1);             //操作 1 批量训练(1/10/20/30/40/50)  2 循环训练一次
                Helper.Net.SendCustom((int)CS_MSG.HERO, Data);
            }
        }

		//界面显示
        private void OnTrainGeneralPanelOnShow(BubbleEventBase bEvent)
        {
            // Each cost shows as zero until a general is chosen; the panel still receives current
            // resource amounts.
            FreshResConvertData(0L, 0L, 0L, 0L, 0);
        }

        //资源数据改变
        private void OnResourceRecordChange(ObjectEvent oEvent)
        {
            // Refreshes only the resource that changed, and only while a general is selected and
            // its cost can be found.
            if (mTrainGeneralPanel != null)
            {
                // Rewound to 0 so the ResourceInfo is read from the first entry, wherever earlier
                // reads left the position.
                oEvent.data.Position = 0;
                long needDataNum = 0L;
                if(mGeneral != null)
                {
                    ConvetData convertData = GetConvetData(mGeneral);
                    if (convertData != null)
                    {
                        ResourceInfo rifo = oEvent.data.GetObject() as ResourceInfo;
                        if (rifo != null)
                        {
                            // Picks the requirement for the changed type only. Stone and other
                            // types leave needDataNum at 0, but SetResourceInfo is still called
                            // with it.
                            switch (rifo.sType)
                            {
                                case ResType.RESOURCE_TYPE_CROP: needDataNum = convertData.Crop;
                                    break;
                                case ResType.RESOURCE_TYPE_WOOD: needDataNum = convertData.Wood;
                                    break;
                                case ResType.RESOURCE_TYPE_METAL: needDataNum = convertData.Metal;
                                    break;
                                case ResType.RESOURCE_TYPE_STONE:
                                    break;
                                default:
                                    break;
                            }                         
                            mTrainGeneralPanel.SetResourceInfo(needDataNum, rifo);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Closes through the UI service, keyed by this service type, rather than hiding the panel
        /// directly.
        /// </summary>
        private void OnPanelClose(BubbleEventBase bEvent)
        {
            API.UIService.Close<TrainGeneralPanelService>();
        }
        private void OnSelectGeneralBack(BubbleEventBase bEvent)
        {
            // Slot 0 of the event data holds the chosen General, or null when the selection is
            // cleared; mGeneral takes that value either way.
            BubbleEvent bv = bEvent as BubbleEvent;
            if (bv != null && bv.data != null)
            {
                General general = bv.data.GetObject(0) as General;
                mGeneral = general;
                // Fallback building when no general is chosen, so the condition text still names a
                // barracks.
                BuildType btp = BuildType.BUILD_TYPE_REDIF_INFANTRY;
                //刷新消耗
                if (general != null)
                {
                    btp =GetGeneralBuildType(general);
                    ConvetData cData = GetConvetData(mGeneral);
                    if (cData != null)
                    {
                        // The stone requirement is always 0 here, because ConvetData has no stone
                        // field.
                        FreshResConvertData(cData.Crop,cData.Wood,cData.Metal,0L,cData.Exp);
                    }
                }
                else
                {
                    FreshResConvertData(0L, 0L, 0L, 0L, 0);
                }
                MainCityDataService mainCityDataService = API.DataService.Get<MainCityDataService>();
                if (mainCityDataService != null)
                {
                    if (mTrainGeneralPanel != null)
                    {
                        string buildName = string.Empty;
                        // These defaults stay an empty name and level 0 when the build info or its
                        // max-level data is missing.
                        int buildLv = 0;
                        InnerCityBuildInfo buildInfo = mainCityDataService.GetBuildInfo((int)btp);
                        if (buildInfo != null)
                        {
                            buildName = buildInfo.BuildName;
                        }
                        SBuildingInfo sBuildingInfo = mainCityDataService.GetBuildMaxLevelDataByType((int)btp);
                        if(sBuildingInfo != null)
                        {
                            buildLv = sBuildingInfo.mBuildLevel;
                        }
                        mTrainGeneralPanel.FreshConditionUIData(buildName, buildLv);

                    }
                }
            }
        }
        //武将对应的建筑类型
        private BuildType GetGeneralBuildType(General general)
        {
            // Soldier type 0 maps to infantry, 1 to cavalry and 2 to archer barracks; any other
            // value or a null general gives infantry.
            BuildType _btp = BuildType.BUILD_TYPE_REDIF_INFANTRY;
            if (general != null)
            {
                //步兵
                if (general.nSoldier == 0)
                {
                    _btp = BuildType.BUILD_TYPE_REDIF_INFANTRY;
                }
                //骑兵
                else if (general.nSoldier == 1)
                {
                    _btp = BuildType.BUILD_TYPE_REDIF_CAVALRY;
                }
                //弓兵
                else if (general.nSoldier == 2)
                {
                    _btp = BuildType.BUILD_TYPE_REDIF_ARCHER;
                }
            }
            return _btp;
        }
        //获取 兑换资源
        private ConvetData GetConvetData(General general)
        {
            // Returns null unless a general is given and the main-city service, the max-level
            // building data, the training serializer and a training row for that level all exist.
            // The cost depends only on the level of the general's barracks type, not on the
            // general itself.
            ConvetData cData = null;
            if (general != null)
            {
                BuildType buildType = GetGeneralBuildType(general);
                MainCityDataService mainCityDataService = API.DataService.Get<MainCityDataService>();
                if (mainCityDataService != null)
                {
                    SBuildingInfo buildingInfo = mainCityDataService.GetBuildMaxLevelDataByType((int)buildType);
                    if (buildingInfo != null)
                    {
                        int currentBuildLevel = buildingInfo.mBuildLevel;
                        HeroTrainingSerializer hrS = API.Serial.GetSerializer<HeroTrainingSerializer>();
                        if (hrS != null)
                        {
                            HeroTrainingInfo hrInfo = hrS.GetHeroTrainingInfo(currentBuildLevel);
                            if (hrInfo != null)
                            {
                                cData = new ConvetData();
                                cData.Coin = hrInfo.CostCoin;
                                cData.Exp = hrInfo.GetExpNew;
                                // CostRes is a comma-separated list of type:amount pairs. Entries
                                // without exactly one colon are skipped, unparsable amounts become
                                // 0, types other than crop, wood and metal are ignored, and a
                                // repeated type keeps its last amount.
                                string resInfo = hrInfo.CostRes;
                                if (!string.IsNullOrEmpty(resInfo))
                                {
                                    string[] resInfoArr = resInfo.Split(',');
                                    foreach (string perResource in resInfoArr)
                                    {
                                        if (!string.IsNullOrEmpty(perResource))
                                        {
                                            string[] restype = perResource.Split(':');
                                            if (restype != null && restype.Length == 2)
                                            {
                                                // The type text is parsed as an int and cast, so a
                                                // non-numeric type reads as 0.
                                                ResType type = (ResType)API.StringHelper.IntParse(restype[0], 0);
                                                if (type == ResType.RESOURCE_TYPE_CROP)
                                                {
                                                    cData.Crop = API.StringHelper.LongParse(restype[1], 0L);
                                                }
                                                else if (type == ResType.RESOURCE_TYPE_WOOD)
                                                {
                                                    cData.Wood = API.StringHelper.LongParse(restype[1], 0L);
                                                }
                                                else if (type == ResType.RESOURCE_TYPE_METAL)
                                                {
                                                    cData.Metal = API.StringHelper.LongParse(restype[1], 0L);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return cData;
        }

        /// <summary>
        /// Training cost and reward for one barracks level: coin, crop, wood and metal costs plus
        /// the experience gained. Any resource absent from CostRes stays 0.
        /// </summary>
        public class ConvetData
        {
            public long Coin;    //铜币
            public long Crop;    //粮食
            public long Wood;     //木材
            public long Metal;    //金属
            public int Exp;       //经验
        }

        /// <summary>
        /// Sends the required amounts for crop, wood, metal and stone to the panel, each paired
        /// with current holdings from the resource service, then sets the experience. A resource
        /// the service returns as null is skipped. The experience is set even when the resource
        /// service is missing.
        /// </summary>
        private void FreshResConvertData(long crop, long wood, long metal, long stone, int exp)
        {
            if (mTrainGeneralPanel != null)
            {
                ResourceInfoService resInfoService = API.DataService.Get<ResourceInfoService>();
                if (resInfoService != null)
                {
                    ResourceInfo rifo = resInfoService.GetResource(ResType.RESOURCE_TYPE_CROP);
                    if (rifo != null)
                    {
                        mTrainGeneralPanel.SetResourceInfo(crop, rifo);
                    }
                    rifo = resInfoService.GetResource(ResType.RESOURCE_TYPE_WOOD);
                    if (rifo != null)
                    {
                        mTrainGeneralPanel.SetResourceInfo(wood, rifo);
                    }
                    rifo = resInfoService.GetResource(ResType.RESOURCE_TYPE_METAL);
                    if (rifo != null)
                    {
                        mTrainGeneralPanel.SetResourceInfo(metal, rifo);
                    }
                    rifo = resInfoService.GetResource(ResType.RESOURCE_TYPE_STONE);
                    if (rifo != null)
                    {
                        mTrainGeneralPanel.SetResourceInfo(stone, rifo);
                    }
                }
                mTrainGeneralPanel.SetExpInfo(exp);
            }
        }
        #endregion
    }
}
