/*
 * Drives a panel that lists challenge rewards in a looping scroll list, shows a featured hero
 * portrait and name, and offers four buttons that open related activity panels, each with its own
 * red-point marker. OnStart looks up child widgets, loads textures, wires click handlers,
 * subscribes to red-point change events and binds the monthly login count, and OnDestroy undoes
 * those subscriptions. OnShow expects a VarStore holding a level at index 0 and a reward list at
 * index 1, and from these sets the level text, fills the list and looks up the hero to show. The
 * hero ID found there is kept in a field so a click on the portrait can open a hero card for it.
 * Reward claim events raised by list cells are re-dispatched from the panel, and the close button
 * only dispatches a close event.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Core.Var;
using Civilization.Core.Event;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.Model;
using Civilization.GameLogic.RedPoint;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Lanuch.Serializer;
using Civilization.Core.Interface;


namespace Civilization.GameLogic.UI
{
    public class HeroChallengeRewardPanel : IPanel
    {
        private CText mNowDesc;
        private Button mClose;
        private LoopVerticalScrollRect mLoopVerticalScrollRect;
        private RawImage mTitle;
        private RawImage mShowHero;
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
        /// <summary>
        /// Hero opened by a portrait click; it starts with this fixed ID and is replaced by
        /// whatever ShowHeroImgByRewardID returns once OnShow runs with data, which is an empty
        /// string when the reward or hero lookup fails.
        /// </summary>
        private string mChallengeHeroID = "Hero5019";

        private CButton mArmyActivityBtn;
        private CButton mSevenActivityBtn;
        private CButton mOtherTaskBtn;
        private CButton mHeroActivityBtn;

        private GameObject mArmyRedPointObj;
        private GameObject mChallengeRedPointObj;
        /// <summary>
        /// Red-point object under the seven-day button, driven both by the red-point system and by
        /// TaskDataService.
        /// </summary>
        private GameObject mSevenLoginEffect;
        private GameObject mOtherTaskBtnRedPointObj;
        /// <summary>
        /// Last login-count value at which the seven-day button is still shown; read once in
        /// OnStart from game config.
        /// </summary>
        private int SevenDayTime;
        private CRawImage mBg;

        public HeroChallengeRewardPanel() : base("HeroChallengeRewardPanel", true)
        { }

        /// <summary>
        /// Each listener and subscription added here is removed again in OnDestroy, so adding a new
        /// one needs a matching removal there.
        /// </summary>
        public override void OnStart()
        {

            mTitle = GetChild<RawImage>("UIFrame/Mask/TitleRawImage");
            if (mTitle != null)
            {
                API.UITools.SetRawImage(mTitle, ResourceDefine.ChinaActivityTexPath, "ActivityTitle2", "default", false);
            }


            mShowHero = GetChild<RawImage>("UIFrame/RawImage");
            if (mShowHero != null)
            {
                API.UITools.SetRawImage(mShowHero, ResourceDefine.ChinaActivityTexPath, "HeroChallenngeActivity");

            }

            mNowDesc = GetChild<CText>("UIFrame/NowDesc");
            mClose = GetChild<Button>("UIFrame/Close");
            mClose.onClick.AddListener(OnClickCloseHandler);
            mLoopVerticalScrollRect = GetChild<LoopVerticalScrollRect>("RewardPart/LoopVerticalScrollRect");
            // Cells are created as GernalRewardItemCell, and their GETREWARD events reach the
            // scroll rect, where OnGetRewardHandler passes them on.
            mLoopVerticalScrollRect.SetCellClass<GernalRewardItemCell>();
            mLoopVerticalScrollRect.AddEventListener(GernalRewardItemCell.GETREWARD, OnGetRewardHandler);

            msevenBG = GetChild<CRawImage>("UIFrame/CBgRawImage");
            if (msevenBG != null)
            {
                API.UITools.SetRawImage(msevenBG, ResourceDefine.BackgroundPath, "SevenBg");
            }

            msevenBG2 = GetChild<CRawImage>("UIFrame1/CBgRawImage2");
            if (msevenBG2 != null)
            {
                API.UITools.SetRawImage(msevenBG2, ResourceDefine.BackgroundPath, "SevenBg");
            }

            msevenBG3 = GetChild<CRawImage>("UIFrame/CBgRawImage3");
            if (msevenBG3 != null)
            {
                API.UITools.SetRawImage(msevenBG3, ResourceDefine.BackgroundPath, "SevenBg");
            }

            msevenBG4 = GetChild<CRawImage>("UIFrame/CBgRawImage4");
            if (msevenBG4 != null)
            {
                API.UITools.SetRawImage(msevenBG4, ResourceDefine.BackgroundPath, "SevenBg");
            }

            // The portrait image and its button come from the same child, so the picture set by
            // ShowHeroImgByRewardID is also the click target for OnHeroPhotoImageBtnClick.
            mHeroImage = GetChild<CRawImage>("UIFrame1/CHeroPhotoImage");
            mHeroImage2 = GetChild<CRawImage>("UIFrame1/CHeroPhotoImage2");
            mHeroImageBtn = GetChild<Button>("UIFrame1/CHeroPhotoImage");
            if (mHeroImageBtn != null)
            {
                mHeroImageBtn.onClick.AddListener(OnHeroPhotoImageBtnClick);
            }

            mRawImageBg = GetChild<CRawImage>("UIFrame1/RawImageBg");
            if (mRawImageBg != null)
            {
                API.UITools.SetRawImage(mRawImageBg, ResourceDefine.BackgroundPath, "nameBg");
            }
            mHeroName = GetChild<CText>("UIFrame1/HeroName");

            mArmyActivityBtn = GetChild<CButton>("ArmyActivityBtn");
            if (mArmyActivityBtn != null)
            {
                mArmyActivityBtn.onClick.AddListener(OnArmyActivityBtnClick);
            }
            mSevenActivityBtn = GetChild<CButton>("SevenActivityBtn");
            if (mSevenActivityBtn != null)
            {
                mSevenActivityBtn.onClick.AddListener(OnSevenActivityBtnClick);
            }
            mOtherTaskBtn = GetChild<CButton>("OtherTaskBtn");
            if (mOtherTaskBtn != null)
            {
                mOtherTaskBtn.onClick.AddListener(OnOtherTaskBtnClick);
            }
            mHeroActivityBtn = GetChild<CButton>("HeroActivityBtn");
            if (mHeroActivityBtn != null)
            {
                mHeroActivityBtn.onClick.AddListener(OnHeroActivityBtnClick);
            }

            mArmyRedPointObj = GetChild("ArmyActivityBtn/RedPoint");
            mChallengeRedPointObj = GetChild("HeroActivityBtn/RedPoint");
            mSevenLoginEffect = GetChild("SevenActivityBtn/RedPoint");
            mOtherTaskBtnRedPointObj = GetChild("OtherTaskBtn/RedPoint");
            // Subscribed before the initial reads below, so the markers are seeded with current
            // values here and then kept current by OnRedPointChange.
            API.Event.Add(EventDefine.OnRedPointChange, OnRedPointChange);

            bool result = false;
            API.RedPoint.GetRedResult(RedPointType.RED_TYPE_TROOPSREDPOINT, ref result);
            if (mArmyRedPointObj != null)
            {
                mArmyRedPointObj.SetActive(result);
            }
            bool challengeResult = false;
            API.RedPoint.GetRedResult(RedPointType.RED_TYPE_CHALLENGEREDPOINT, ref challengeResult);
            if (mChallengeRedPointObj != null)
            {
                mChallengeRedPointObj.SetActive(challengeResult);
            }

            // The seven-day marker is the OR of the red-point system and TaskDataService: the
            // service is asked only when the system reports false and the service is running, so a
            // stopped service leaves the marker off unless the system says otherwise.
            bool sevenLoginResult = false;
            API.RedPoint.GetRedResult(RedPointType.RED_TYPE_SENVENLOGIN, ref sevenLoginResult);
            if (sevenLoginResult == false)
            {
                if (API.DataService.StateRunning<TaskDataService>())
                {
                    TaskDataService taskDataService = API.DataService.Get<TaskDataService>();
                    if (taskDataService != null)
                    {
                        sevenLoginResult = taskDataService.GetSevenLoginRedPoint();
                    }
                }
            }
            if (mSevenLoginEffect != null)
            {
                mSevenLoginEffect.SetActive(sevenLoginResult);
            }


            bool otherTaskResult = false;
            API.RedPoint.GetRedResult(RedPointType.RED_TYPE_OTHER_TASK, ref otherTaskResult);
            if (mOtherTaskBtnRedPointObj != null)
            {
                mOtherTaskBtnRedPointObj.SetActive(otherTaskResult);
            }

            SevenDayTime = API.StringHelper.IntParse(API.Text.GetGameConfigString("SevenDayTime"));
            // When the parsed config value is 0 the limit falls back to 7.
            if (SevenDayTime == 0)
            {
                SevenDayTime = 7;
            }
            // The two buttons use complementary tests, so one of the two is visible at a time:
            // with a limit of 7, a count of 7 shows the seven-day button and a count of 8 shows
            // the other-task button.
            if (mSevenActivityBtn != null)
            {
                mSevenActivityBtn.gameObject.SetActive(API.Role.MonthlyLoginCount <= SevenDayTime);
            }
            if (mOtherTaskBtn != null)
            {
                mOtherTaskBtn.gameObject.SetActive(API.Role.MonthlyLoginCount > SevenDayTime);
            }

            // Keeps the two buttons in step when the count changes while the panel exists;
            // OnLoginCountChange repeats the same tests.
            API.Role.BindProp("MonthlyLoginCount", OnLoginCountChange);
        }

        /// <summary>
        /// Builds a General from the stored hero ID and opens the hero card panel with a VarStore
        /// holding that General followed by the int 3; nothing opens if the ID maps to no hero
        /// info.
        /// </summary>
        void OnHeroPhotoImageBtnClick()
        {
            HeroSerializer heroSerializer = API.Serial.GetSerializer<HeroSerializer>();
            HeroInfo heroInfo = heroSerializer.GetHeroInfoByHeroId(mChallengeHeroID);
            if (heroInfo != null)
            {
                General general = new General(heroInfo, true);

                VarStore callVarStore = VarStore.CreateVarStore();
                callVarStore.AddObject(general);
                callVarStore.AddInt(3);
                API.UIService.Open<NewHeroCardInfoPanelSvr>(callVarStore);
            }
        }


        /// <summary>
        /// Uses the SevenDayTime read in OnStart, so the config value is only re-read when OnStart
        /// runs again.
        /// </summary>
        void OnLoginCountChange()
        {
            if (mSevenActivityBtn != null)
            {
                mSevenActivityBtn.gameObject.SetActive(API.Role.MonthlyLoginCount <= SevenDayTime);
            }
            if (mOtherTaskBtn != null)
            {
                mOtherTaskBtn.gameObject.SetActive(API.Role.MonthlyLoginCount > SevenDayTime);
            }

        }

        /// <summary>
        /// Event data carries the red-point type as an int at index 0 and its new state as a bool
        /// at index 1; types not listed in the switch are ignored.
        /// </summary>
        void OnRedPointChange(ObjectEvent oEvent)
        {
            if (oEvent != null && oEvent.data.GetCount() > 0)
            {
                RedPointType redType = (RedPointType)oEvent.data.GetInt(0);
                bool redResult = oEvent.data.GetBool(1);
                switch (redType)
                {
                    case RedPointType.RED_TYPE_TROOPSREDPOINT:
                        //军团活动红点
                        if (mArmyRedPointObj != null)
                        {
                            mArmyRedPointObj.SetActive(redResult);
                        }
                        break;
                    case RedPointType.RED_TYPE_CHALLENGEREDPOINT:
                        //挑战活动红点
                        if (mChallengeRedPointObj != null)
                        {
                            mChallengeRedPointObj.SetActive(redResult);
                        }
                        break;
                    case RedPointType.RED_TYPE_SENVENLOGIN:
                        //七日登录红点
                        if (redResult == false)
                        {
                            if (API.DataService.StateRunning<TaskDataService>())
                            {
                                TaskDataService taskDataService = API.DataService.Get<TaskDataService>();
                                if (taskDataService != null)
                                {
                                    redResult = taskDataService.GetSevenLoginRedPoint();
                                }
                            }
                        }
                        if (mSevenLoginEffect != null)
                        {
                            mSevenLoginEffect.SetActive(redResult);
                        }
                        break;
                    case RedPointType.RED_TYPE_OTHER_TASK:
                        //获取其他任务红点
                        if (mOtherTaskBtnRedPointObj != null)
                        {
                            mOtherTaskBtnRedPointObj.SetActive(redResult);
                        }
                        break;
                }
            }

        }

        /// <summary>
        /// Each of the four activity buttons closes its panel service if it is already running and
        /// then opens it again, so the panel is opened afresh on every click.
        /// </summary>
        void OnArmyActivityBtnClick()
        {
            if (API.UIService.HasRunningService(typeof(ArmyCntActivityService)))
            {
                API.UIService.Close<ArmyCntActivityService>();
            }
            API.UIService.Open<ArmyCntActivityService>();
        }

        void OnSevenActivityBtnClick()
        {
            if (API.UIService.HasRunningService(typeof(SevenDayTaskPanelService)))
            {
                API.UIService.Close<SevenDayTaskPanelService>();
            }
            API.UIService.Open<SevenDayTaskPanelService>();
        }

        void OnOtherTaskBtnClick()
        {
            if (API.UIService.HasRunningService(typeof(OtherTaskPanelService)))
            {
                API.UIService.Close<OtherTaskPanelService>();
            }
            API.UIService.Open<OtherTaskPanelService>();
        }

        void OnHeroActivityBtnClick()
        {
            if (API.UIService.HasRunningService(typeof(HeroChallengeRewardPanelService)))
            {
                API.UIService.Close<HeroChallengeRewardPanelService>();
            }
            API.UIService.Open<HeroChallengeRewardPanelService>();
        }

        /// <summary>
        /// Forwards the cell's claim event unchanged to this panel's own listeners.
        /// </summary>
        void OnGetRewardHandler(BubbleEventBase bEvent)
        {
            DispatchEvent(bEvent);
        }

        /// <summary>
        /// base.OnShow always receives null; the caller's VarStore is read only here. A null or
        /// empty store leaves the level text, the list and the hero display as they were.
        /// </summary>
        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow(null);

            if (varStore != null && varStore.GetCount() > 0)
            {
                int level = varStore.GetInt(0);
                // The cast yields null if index 1 is not that list type, and SetReward then clears
                // the list without refilling it.
                List<GernalRewardItemData> dataList = varStore.GetObject(1) as List<GernalRewardItemData>;

                SetLevel(level);
                SetReward(dataList);
                ShowHeroImg();
            }
        }

        /// <summary>
        /// Looks up the reward entry for the fixed round value 200, turns its RewardID into a
        /// reward ID string and stores the hero ID that ShowHeroImgByRewardID resolves from it.
        /// </summary>
        void ShowHeroImg()
        {
            DGeneralRewardSer serializer = API.Serial.GetXmlSerializer<DGeneralRewardSer>();
            if (serializer != null)
            {
                DGeneralRewardInfo info = serializer.GetByRoundLimit(200);
                if (info != null)
                {
                    string heroID = info.RewardID.ToString();
                    mChallengeHeroID = ShowHeroImgByRewardID(heroID, mRawImageBg, mHeroName);
                }
            }
        }



        /// <summary>
        /// Resolves one reward ID through AwardItemCellDataModel and uses the first resulting
        /// item's ItemID both as the portrait texture key and as the hero ID for the name lookup.
        /// heroImg is only checked for null: when it is non-null, mHeroImage and mHeroImage2 both
        /// get the same texture. The name is set only if heroText exists and the hero is found, but
        /// the ItemID is returned either way; every other failure returns an empty string.
        /// </summary>
        string ShowHeroImgByRewardID(string reardID, CRawImage heroImg, CText heroText)
        {
            HeroSerializer serializer = API.Serial.GetSerializer<HeroSerializer>();
            if (serializer == null)
            {
                return string.Empty;
            }

            List<string> reardIDList = new List<string> { reardID };
            List<AwardItemData> reardItemDataList = new List<AwardItemData>();
            AwardItemCellDataModel.GetAwardItemCellData(reardIDList, ref reardItemDataList);

            if (reardItemDataList.Count > 0)
            {
                AwardItemData awardItemData = reardItemDataList[0];
                if (awardItemData != null)
                {

                    if (heroImg != null)
                    {
                        if (mHeroImage != null)
                        {
                            API.UITools.SetRawImage(mHeroImage, ResourceDefine.Hero2048PhotoPath, API.UITools.Get2048HeroPath(awardItemData.ItemID));
                        }
                        if (mHeroImage2 != null)
                        {
                            API.UITools.SetRawImage(mHeroImage2, ResourceDefine.Hero2048PhotoPath, API.UITools.Get2048HeroPath(awardItemData.ItemID));
                        }
                    }

                    HeroInfo heroInfo = serializer.GetHeroInfoByHeroId(awardItemData.ItemID);
                    if (heroText != null && heroInfo != null)
                    {
                        heroText.text = API.Text.GetNameString(heroInfo.Name);
                    }
                    return awardItemData.ItemID;
                }

            }
            return string.Empty;
        }


        /// <summary>
        /// Clears the list, then scrolls it to the start of the first block of seven entries that
        /// holds an unfinished reward. Example: entries 0 to 8 done and entry 9 not done gives 9 /
        /// 7 = 1, so toIndex is 7; if every entry is done, or the list is empty, toIndex stays 0.
        /// </summary>
        public void SetReward(List<GernalRewardItemData> list)
        {
            if (mLoopVerticalScrollRect != null)
            {
                int toIndex = 0;
                mLoopVerticalScrollRect.ClearCells(false);

                if (list != null)
                {
                    for (int i = 0; i < list.Count; ++i)
                    {
                        if (list[i].State == GernaerRewardStatus.GENERAL_REWARD_STATUS_DONE)
                        {
                            continue;
                        }
                        toIndex = (i / 7) * 7;
                        break;
                    }

                    // The scroll rect receives a new ArrayList built from the list, so items later
                    // added to or removed from the caller's list are not reflected in it.
                    mLoopVerticalScrollRect.SetObjectsToFill(new ArrayList(list));
                    mLoopVerticalScrollRect.RefillCells(toIndex);
                }
            }
        }

        public void SetLevel(int level)
        {
            if (mNowDesc != null)
            {
                mNowDesc.text = API.Text.GetUIString("UI_HeroChallenge_05", level);
            }
        }


        public override void OnHide()
        {
            base.OnHide();
        }

        /// <summary>
        /// The event removal and the property unbind run unconditionally, unlike the widget
        /// listener removals, which are skipped for widgets that were never found.
        /// </summary>
        public override void OnDestroy()
        {
            if (mClose != null)
            {
                mClose.onClick.RemoveListener(OnClickCloseHandler);
                mClose = null;
            }

            if (mLoopVerticalScrollRect != null)
            {
                mLoopVerticalScrollRect.RemoveEventListener(GernalRewardItemCell.GETREWARD, OnGetRewardHandler);
                // Cells are cleared before the reference is dropped; only mClose and the scroll
                // rect are set to null, while the other widget fields keep their references.
                mLoopVerticalScrollRect.ClearCells(false);
                mLoopVerticalScrollRect = null;
            }

            if (mArmyActivityBtn != null)
            {
                mArmyActivityBtn.onClick.RemoveListener(OnArmyActivityBtnClick);
            }
            if (mSevenActivityBtn != null)
            {
                mSevenActivityBtn.onClick.RemoveListener(OnSevenActivityBtnClick);
            }
            if (mOtherTaskBtn != null)
            {
                mOtherTaskBtn.onClick.RemoveListener(OnOtherTaskBtnClick);
            }
            if (mHeroActivityBtn != null)
            {
                mHeroActivityBtn.onClick.RemoveListener(OnHeroActivityBtnClick);
            }

            API.Event.Remove(EventDefine.OnRedPointChange, OnRedPointChange);
            API.Role.UnBindProp("MonthlyLoginCount", OnLoginCountChange);

            if (mHeroImageBtn != null)
            {
                mHeroImageBtn.onClick.RemoveListener(OnHeroPhotoImageBtnClick);
            }

            base.OnDestroy();
        }

        /// <summary>
        /// Closing is left to whoever listens for UIEVENT_CLOSE on this panel; the handler does not
        /// hide or destroy anything itself.
        /// </summary>
        void OnClickCloseHandler()
        {
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE));
        }

    }
}
