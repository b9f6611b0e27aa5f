/*
 * Runs an activity hub window: OnStart looks up child widgets by hierarchy path, loads their
 * textures, hooks button clicks that open other UI services, subscribes to red-point change events
 * and to the MonthlyLoginCount property, and sets the first badge and button states. OnShow takes
 * an optional count for the description text and resolves the featured hero from reward record
 * 1013. That hero's item id is stored in strHeroName, which the hero photo click later uses to
 * open a hero card. Outside callers fill the scroll list and refresh single items through the
 * public methods, and item get-clicks are re-dispatched as GETARMYACTIVITYAWARD bubble events.
 * OnDestroy removes the listeners and subscriptions that OnStart added.
 */
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Model;
using Civilization.GameLogic.RedPoint;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Event;
using Civilization.Lanuch.Serializer;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class ArmyCntActivityPanel : IPanel
    {
        /// <summary>
        /// Event id that GetBtnClick uses to re-dispatch a list item's data, so listeners on this
        /// panel receive the clicked item under one id.
        /// </summary>
        public const int GETARMYACTIVITYAWARD = 10001;
        private Button mCloseBtn;
        private LoopVerticalScrollRect mScrollRect;
		private CText mCountDesc;
        private RawImage mTitle;
        private RawImage mShowHero;
        /// <summary>
        /// Hero id used by the photo click. ShowHeroImg overwrites it whenever reward record 1013
        /// exists, with an empty string if that record yields no award item.
        /// </summary>
        private string strHeroName = "Hero5020";
        private CRawImage mTips1;
        private CRawImage mTips2;
        private CRawImage msevenBG;
        private CRawImage msevenBG2;
        private CRawImage msevenBG3;
        private CRawImage msevenBG4;
        private CRawImage mleftStar;
        private CRawImage mrightStar;
        private CRawImage mHeroImage;
        private CRawImage mHeroImage2;
        private Button mHeroImageBtn;
        private CRawImage mRawImageBg;
        private CText mHeroName;

        private CButton mArmyActivityBtn;
        private CButton mSevenActivityBtn;
        private CButton mHeroActivityBtn;
		private CButton mOtherTaskBtn;

        private GameObject mArmyRedPointObj;
        private GameObject mChallengeRedPointObj;
        private GameObject mSevenLoginEffect;
		private GameObject mOtherTaskBtnRedPointObj;
        /// <summary>
        /// Login-count threshold read from game config in OnStart. At or below it the seven-day
        /// button shows, and above it the other-task button shows.
        /// </summary>
        private int SevenDayTime;
        private CRawImage mBg;



		public ArmyCntActivityPanel() : base("ArmyCntActivityPanel", true)
        {
        }

        /// <summary>
        /// Most child lookups are null-checked before use, so a node missing from the prefab leaves
        /// that feature inert instead of throwing.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();

			mTitle = GetChild<RawImage>("UIFrame/Mask/TitleRawImage");
            if (mTitle != null)
            {
				API.UITools.SetRawImage(mTitle, ResourceDefine.ChinaActivityTexPath, "ActivityTitle2");
            }
            mShowHero = GetChild<RawImage>("UIFrame/RawImage");
            mCloseBtn = GetChild<Button>("UIFrame/Close");
            if (null != mCloseBtn)
            {
                mCloseBtn.onClick.AddListener(OnCloseBtnClick);
            }
            
            //军团活动列表
            mScrollRect = GetChild<LoopVerticalScrollRect>("ArmyPart/LoopVerticalScrollRect");
            if (null != mScrollRect)
            {
                // Cells are created as ClientActivityLoopScrollItem, and their GETBUTTONCLICK
                // events reach GetBtnClick through the listener added next.
                mScrollRect.SetCellClass<ClientActivityLoopScrollItem>();
                mScrollRect.AddEventListener(ClientActivityLoopScrollItem.GETBUTTONCLICK, GetBtnClick);
            }
            
            mCountDesc = GetChild<CText>("UIFrame/CountDesc");

            msevenBG = GetChild<CRawImage>("UIFrame/CBgRawImage");
            if (msevenBG != null)
            {
				API.UITools.SetRawImage(msevenBG,  ResourceDefine.BackgroundPath, "SevenBg");
            }
         
            msevenBG2 = GetChild<CRawImage>("UIFrame1/CBgRawImage2");
            if (msevenBG2 != null)
            {
				API.UITools.SetRawImage(msevenBG2,  ResourceDefine.BackgroundPath, "SevenBg");
            }
            msevenBG3 = GetChild<CRawImage>("UIFrame/CBgRawImage3");
            if (msevenBG3 != null)
            {
				API.UITools.SetRawImage(msevenBG3,  ResourceDefine.BackgroundPath, "SevenBg");
            }
            
            msevenBG4 = GetChild<CRawImage>("UIFrame1/CBgRawImage4");
            if (msevenBG4 != null)
            {
				API.UITools.SetRawImage(msevenBG4,  ResourceDefine.BackgroundPath, "SevenBg");
            }
            mHeroImage = GetChild<CRawImage>("UIFrame1/CHeroPhotoImage");
            mHeroImage2 = GetChild<CRawImage>("UIFrame1/CHeroPhotoImage2");
            // The Button sits on the same node as mHeroImage, so tapping the hero photo itself
            // opens the hero card.
            mHeroImageBtn = GetChild<Button>("UIFrame1/CHeroPhotoImage");
            if( mHeroImageBtn != null)
            {
                mHeroImageBtn.onClick.AddListener(OnHeroPhotoImageBtnClick);
            }
            mRawImageBg = GetChild<CRawImage>("UIFrame1/RawImageBg");
            if (mRawImageBg != null)
            {
				API.UITools.SetRawImage(mRawImageBg,  ResourceDefine.BackgroundPath, "nameBg");
            }
            mHeroName = GetChild<CText>("UIFrame1/HeroName");
            
            mArmyActivityBtn = GetChild<CButton>("UIFrame/ArmyActivityBtn");
            if (null != mArmyActivityBtn)
            {
                mArmyActivityBtn.onClick.AddListener(OnArmyActivityBtnClick);
            }

            mSevenActivityBtn = GetChild<CButton>("SevenActivityBtn");
            if (null != mSevenActivityBtn)
            {
                mSevenActivityBtn.onClick.AddListener(OnSevenActivityBtnClick);
            }

            mHeroActivityBtn = GetChild<CButton>("HeroActivityBtn");
            if (null != mHeroActivityBtn)
            {
                mHeroActivityBtn.onClick.AddListener(OnHeroActivityBtnClick);
            }
            
            mOtherTaskBtn = GetChild<CButton>("OtherTaskBtn");
            if(mOtherTaskBtn != null)
            {
                mOtherTaskBtn.onClick.AddListener(OnOtherTaskBtnClick);
            }
            mArmyRedPointObj = GetChild("ArmyActivityBtn/RedPoint");
            mChallengeRedPointObj = GetChild("HeroActivityBtn/RedPoint");
            mSevenLoginEffect = GetChild("SevenActivityBtn/RedPoint");
			mOtherTaskBtnRedPointObj = GetChild("OtherTaskBtn/RedPoint");

            // The subscription keeps badges current while the panel is open. The reads below cover
            // state that was set before it opened.
            API.Event.Add(Civilization.Launch.Event.EventDefine.OnRedPointChange, OnRedPointChange);

            //更新红点状态
            bool armyResult = false;
            // The result comes back through the ref argument, and the local starts at false.
            API.RedPoint.GetRedResult(RedPointType.RED_TYPE_TROOPSREDPOINT, ref armyResult);
            if (mArmyRedPointObj != null)
            {
                mArmyRedPointObj.SetActive(armyResult);
            }
            bool challengeResult = false;
            API.RedPoint.GetRedResult(RedPointType.RED_TYPE_CHALLENGEREDPOINT, ref challengeResult);
            if (mChallengeRedPointObj != null)
            {
                mChallengeRedPointObj.SetActive(challengeResult);
            }

            bool sevenLoginResult = false;
            API.RedPoint.GetRedResult(RedPointType.RED_TYPE_SENVENLOGIN, ref sevenLoginResult);
            // The seven-day badge shows if either source says so. TaskDataService is asked only
            // when the red-point system reported false and the service is running.
            if (!sevenLoginResult && API.DataService.StateRunning<TaskDataService>())
            {
                TaskDataService taskdata = API.DataService.Get<TaskDataService>();
                if (taskdata != null)
                {
                    sevenLoginResult = taskdata.GetSevenLoginRedPoint();
                }
            }
            if (mSevenLoginEffect != null)
            {
                mSevenLoginEffect.SetActive(sevenLoginResult);
            }

            // A config value that parses to 0 is replaced by 7. With "10", a login count of 10
            // shows the seven-day button and 11 shows the other-task button.
            SevenDayTime = API.StringHelper.IntParse(API.Text.GetGameConfigString("SevenDayTime"), 0);

            if (SevenDayTime == 0)
            {
                SevenDayTime = 7;
            }
            if (mSevenActivityBtn != null)
            {
                // The two conditions are complements, so when both buttons exist exactly one is
                // visible.
                mSevenActivityBtn.gameObject.SetActive(API.Role.MonthlyLoginCount <= SevenDayTime);
            }
            if (mOtherTaskBtn != null)
            {
                mOtherTaskBtn.gameObject.SetActive(API.Role.MonthlyLoginCount > SevenDayTime);
            }
            // Re-applies the same visibility rule whenever the login count changes. OnDestroy
            // unbinds it.
            API.Role.BindProp("MonthlyLoginCount", OnLoginCountChange);
        }

        /// <summary>
        /// Looks up the hero named by strHeroName and wraps it in a General. It then packs the
        /// General first and the NPC card type int second into a VarStore and opens the hero card
        /// panel. If no hero matches, nothing opens.
        /// </summary>
        private void OnHeroPhotoImageBtnClick()
        {
            HeroSerializer hs = API.Serial.GetSerializer<HeroSerializer>();
            HeroInfo herodetailsInfo = hs.GetHeroInfoByHeroId(strHeroName);
            if(herodetailsInfo != null)
            {
                General general = new General(herodetailsInfo, true);
                VarStore context = VarStore.CreateVarStore();
                context.AddObject(general);
                context.AddInt((int)HeroCardPhoto.Type.NPCCARD);
                API.UIService.Open<NewHeroCardInfoPanelSvr>(context);
            }

        }

        /// <summary>
        /// Same rule as in OnStart. Here mSevenActivityBtn is used without a null check.
        /// </summary>
        private void OnLoginCountChange()
        {
            mSevenActivityBtn.gameObject.SetActive(API.Role.MonthlyLoginCount <= SevenDayTime);
            if (mOtherTaskBtn != null)
            {
                mOtherTaskBtn.gameObject.SetActive(API.Role.MonthlyLoginCount > SevenDayTime);
            }
        }

        /// <summary>
        /// Event data carries the red-point type as an int at index 0 and its bool state at index
        /// 1. Types not listed in the switch are ignored.
        /// </summary>
        private void OnRedPointChange(ObjectEvent oEvent)
        {
            if (oEvent != null && oEvent.data.GetCount() > 0)
            {
                RedPointType rType = (RedPointType)oEvent.data.GetInt(0);
                bool result = oEvent.data.GetBool(1);
                switch (rType)
                {
                    case RedPointType.RED_TYPE_TROOPSREDPOINT:
                        if (mArmyRedPointObj != null)
                        {
                            mArmyRedPointObj.SetActive(result);
                        }
                        break;
                    case RedPointType.RED_TYPE_CHALLENGEREDPOINT:
                        if (mChallengeRedPointObj != null)
                        {
                            mChallengeRedPointObj.SetActive(result);
                        }
                        break;
                    case RedPointType.RED_TYPE_SENVENLOGIN:
                        // Same merge as in OnStart: a false from the event can still become true
                        // if TaskDataService reports a pending seven-day badge.
                        if (!result && API.DataService.StateRunning<TaskDataService>())
                        {
                            TaskDataService taskdata = API.DataService.Get<TaskDataService>();
                            if (taskdata != null)
                            {
                                result = taskdata.GetSevenLoginRedPoint();
                            }
                        }
                        if (mSevenLoginEffect != null)
                        {
                            mSevenLoginEffect.SetActive(result);
                        }
                        break;
					case RedPointType.RED_TYPE_OTHER_TASK:
						if (mOtherTaskBtnRedPointObj != null)
						{
							mOtherTaskBtnRedPointObj.SetActive(result);
						}
						break;
                }
            }
        }

        /// <summary>
        /// Any running instance of the target service is closed before Open is called, so each
        /// click runs a close then an open. The three handlers below follow the same pattern for
        /// their own services.
        /// </summary>
        private void OnArmyActivityBtnClick()
        {
            if (API.UIService.HasRunningService(typeof(ArmyCntActivityService)))
            {
                API.UIService.Close<ArmyCntActivityService>();
            }
            API.UIService.Open<ArmyCntActivityService>(null);
        }

        private void OnSevenActivityBtnClick()
        {
            if (API.UIService.HasRunningService(typeof(SevenDayTaskPanelService)))
            {
                API.UIService.Close<SevenDayTaskPanelService>();
            }
            API.UIService.Open<SevenDayTaskPanelService>(null);
        }

        private void OnHeroActivityBtnClick()
        {
            if (API.UIService.HasRunningService(typeof(HeroChallengeRewardPanelService)))
            {
                API.UIService.Close<HeroChallengeRewardPanelService>();
            }
            API.UIService.Open<HeroChallengeRewardPanelService>(null);
        }

		private void OnOtherTaskBtnClick()
		{
			if (API.UIService.HasRunningService(typeof(OtherTaskPanelService)))
			{
				API.UIService.Close<OtherTaskPanelService>();
			}
			API.UIService.Open<OtherTaskPanelService>(null);
		}

        /// <summary>
        /// When varStore is null the description keeps its previous text. The hero image and name
        /// are resolved again on every show.
        /// </summary>
        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow(varStore);

            if (varStore != null)
            {
                // Slot 0 of the store holds the count that is formatted into the description
                // string.
                int count = varStore.GetInt(0);
				if (mCountDesc!=null)
				{
					mCountDesc.text = API.Text.GetUIString("UI_ArmyCntActivity_03",count);
				}
            }

            ShowHeroImg();
        }
        private void ShowHeroImg()
        {
            // If the serializer or record 1013 is missing, strHeroName keeps its previous value.
            DCapacityRewardSer drs = API.Serial.GetXmlSerializer<DCapacityRewardSer>(string.Empty);
            if (drs != null)
            {
                DCapacityRewardInfo dInfo = drs.GetByID(1013);
                if (dInfo != null)
                {
                    strHeroName = ShowHeroImgByRewardID(dInfo.RewardID.ToString(), mRawImageBg, mHeroName);
                }
            }
        }
        /// <summary>
        /// Wraps the reward id in a one-element list and expands it into award items, then treats
        /// the first item's ItemID as a hero id. Both hero photos get the 2048 texture for that id,
        /// and heroText gets the hero's localized name. Returns the ItemID, or an empty string when
        /// the serializer is missing or no item results.
        /// </summary>
        private string ShowHeroImgByRewardID(string reardID, CRawImage heroImg, CText heroText)
        {
            HeroSerializer hs = API.Serial.GetSerializer<HeroSerializer>();
            if (hs == null)
                return string.Empty;
            List<string> conditionList = new List<string>();
            conditionList.Add(reardID);
            List<AwardItemData> dataList = new List<AwardItemData>();
            Model.AwardItemCellDataModel.GetAwardItemCellData(conditionList, ref dataList, false);
            if (dataList.Count > 0)
            {
                AwardItemData aData = dataList[0];
                if (aData != null)
                {
                    if (heroImg != null)
                    {
                        // heroImg is only checked for null here. The textures are set on the
                        // mHeroImage and mHeroImage2 fields.
                        if (mHeroImage != null)
						{
							API.UITools.SetRawImage(mHeroImage, ResourceDefine.Hero2048PhotoPath, API.UITools.Get2048HeroPath(aData.ItemID));
						}
                        if (mHeroImage2 != null)
						{
							API.UITools.SetRawImage(mHeroImage2, ResourceDefine.Hero2048PhotoPath, API.UITools.Get2048HeroPath(aData.ItemID));
                        }
                    }
                    HeroInfo herodetailsInfo = hs.GetHeroInfoByHeroId(aData.ItemID);
                    if (heroText != null && herodetailsInfo != null)
                    {
                        heroText.text = API.Text.GetNameString(herodetailsInfo.Name);
                    }
                    // The ItemID is returned even when no HeroInfo matched, in which case the name
                    // text is left unchanged.
                    return aData.ItemID;
                }
            }
            return string.Empty;
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        /// <summary>
        /// Removes each listener and subscription that OnStart added before base teardown. The
        /// close and scroll fields are set to null, so the scroll-based public methods become
        /// no-ops afterwards.
        /// </summary>
        public override void OnDestroy()
        {
            if (mCloseBtn != null)
            {
                mCloseBtn.onClick.RemoveListener(OnCloseBtnClick);
                mCloseBtn = null;
            }
            
            if (mScrollRect != null)
            {
                // Cells are cleared before the item listener is removed.
                mScrollRect.ClearCells();
                mScrollRect.RemoveEventListener(ClientActivityLoopScrollItem.GETBUTTONCLICK, GetBtnClick);
                mScrollRect = null;
            }
            
            if (mArmyActivityBtn != null)
            {
                mArmyActivityBtn.onClick.RemoveListener(OnArmyActivityBtnClick);
            }
            if (mSevenActivityBtn != null)
            {
                mSevenActivityBtn.onClick.RemoveListener(OnSevenActivityBtnClick);
            }
            if (mHeroActivityBtn != null)
            {
                mHeroActivityBtn.onClick.RemoveListener(OnHeroActivityBtnClick);
            }
            if(mOtherTaskBtn != null)
            {
                mOtherTaskBtn.onClick.RemoveListener(OnOtherTaskBtnClick);
            }
            API.Event.Remove(Civilization.Launch.Event.EventDefine.OnRedPointChange, OnRedPointChange);
            API.Role.UnBindProp("MonthlyLoginCount", OnLoginCountChange);
            if(mHeroImageBtn != null)
            {
                mHeroImageBtn.onClick.RemoveListener(OnHeroPhotoImageBtnClick);
            }
            base.OnDestroy();
        }

        private void OnCloseBtnClick()
        {
            // Closing is requested by bubbling UIEVENT_CLOSE with no data. The panel does not hide
            // itself here.
            BubbleEvent bEvent = new BubbleEvent(DispatchEventDefine.UIEVENT_CLOSE, null);
            DispatchEvent(bEvent);
        }

        /// <summary>
        /// Forwards a cell's data under GETARMYACTIVITYAWARD. Events that are not BubbleEvent, or
        /// that carry null data, are dropped.
        /// </summary>
        private void GetBtnClick(BubbleEventBase bEvent)
        {
            BubbleEvent dataEvent = bEvent as BubbleEvent;
            if (dataEvent != null && dataEvent.data != null)
            {
                BubbleEvent bEvent1 = new BubbleEvent(GETARMYACTIVITYAWARD, dataEvent.data);
                DispatchEvent(bEvent1);
            }

        }

        /// <summary>
        /// Replaces the whole list's data, then refreshes the visible cells. Nothing happens before
        /// OnStart finds the scroll rect or after OnDestroy clears it.
        /// </summary>
        public void InitArmyActivityData(ArrayList list)
        {
            if (mScrollRect != null)
            {
                mScrollRect.SetObjectsToFill(list);
                mScrollRect.RefreshCells();
            }

        }

        /// <summary>
        /// Returns the list the scroll rect currently holds, or null once the scroll rect is gone.
        /// </summary>
        public ArrayList GetArmyActivityData()
        {
            if(mScrollRect != null)
            {
                return mScrollRect.ObjectData;
            }
            return null;
        }

        /// <summary>
        /// Updates one cell: obj is the new data for the item at index, which lets a single award
        /// status change without refilling the list.
        /// </summary>
        public void RefreshArmyActivityStatus(System.Object obj, int index)
        {
            if (mScrollRect != null)
            {
                mScrollRect.FreshSingleItem(obj, index);
            }
        }
    }
}
