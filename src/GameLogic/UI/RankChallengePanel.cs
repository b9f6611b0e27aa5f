/*
 * Drives the ranked challenge screen from the first RankChallengeData entry in
 * ChallengeDataService: the current enemy army and its generals, remaining enemy and challenge
 * counts, forbidden soldier and formation rules, the next difficulty reward, a paged leaderboard
 * and the player's own rank row with its rank reward. OnStart binds every control by hierarchy
 * path and creates the rank query object, so it must run before OnShow, which fills the view and
 * registers record callbacks. Each record change redraws the view and schedules a leaderboard
 * re-query five seconds later. The Attack button sends the forbidden rules, troop count and hero
 * level stored by the last redraw. OnDestroy removes the listeners and callbacks again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Interface;
using Civilization.Core.Net;
using Civilization.Core.Timer;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Rank;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Lanuch.Serializer;
using Civilization.Lanuch.SystemText;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// 副本界面
    /// </summary>
    public class RankChallengePanel : IPanel
    {
        /// <summary>
        /// Event id dispatched from OnShow right after base.OnShow; of the ids below, only Attack
        /// is dispatched by this class.
        /// </summary>
        public const int AFTER_SHOW_PANEL = 1002;
        /// <summary>
        /// 出击
        /// </summary>
        public const int Attack = 10001;

        /// <summary>
        /// 点击阵型
        /// </summary>
        public const int ClickFormation = 10002;

        /// <summary>
        /// 点击英雄卡片
        /// </summary>
        public const int ClickHero = 10003;

        /// <summary>
        /// 领取全境攻破排名奖励
        /// </summary>
        public const int ClickReward = 10005;

        private const string NormalStar = "UI_CardInfo_FullStar";
        private const string RedStar = "UI_CardInfo_UpgradeStar";

        private CButton mBtnClose;

        private CText mTile;

        private CText mProcessTxtTile;

        private CText mProcessTxt;

        private CText mArmyCountTxt;

        private CText mSoldierCountTxt;

        private CText mFormationName;

        private CText mChallengeCountTxt;

        private CText mRewardTipTxt;

        private CButton mAttack;

        private CPhotoImage mHeroPhoto;

        private CText mHeroNameTxt;

        private List<ChooseArmySureItem> mArmyGeneralInfo;

        /// <summary>
        /// Full troop count set in ShowArmyInfo as soldierCount times the difficulty multiplier and
        /// sent with the Attack event; it keeps its last value, 0 before any army is shown, when
        /// ShowArmyInfo returns early.
        /// </summary>
        private int mnTroops;
        /// <summary>
        /// Level of the first general of the shown army, also sent with the Attack event.
        /// </summary>
        private int mLevel;

        private CText mSoldierRuleTxt;
        private CText mFormationRuleTxt;
        private CText mBuffRuleTxt;
        /// <summary>
        /// Container for both rule texts; ShowForbidden shows it only when at least one rule string
        /// is non-empty.
        /// </summary>
        private GameObject mSpecialRuleGo;

        private LoopScrollRect mRewardScroll;
        private HorizontalLayoutGroup layoutGroup;
        private CImage mMaskImage;

        /// <summary>
        /// Raw image whose texture ShowArmyInfo switches according to the first general's soldier
        /// type.
        /// </summary>
        private CRawImage Terrian;
        /// <summary>
        /// Shown together with the hero details when the army has generals; mDefeatAllGo is toggled
        /// to the opposite state.
        /// </summary>
        private GameObject mHeroDescGo;
        private GameObject mDefeatAllGo;

        #region 全境攻破奖励相关
        protected GridLayoutGroup mStarsLayOut;
        /// <summary>
        /// PropItemBase component added at runtime in OnStart, only if the PropItem child exists;
        /// ShowRankReward puts the first item of the rank reward into it.
        /// </summary>
        private PropItemBase mGeneralChallengRewardItem;
        private CText mGeneralChallengGetStateTxt;
        /// <summary>
        /// 全境攻破结束时间
        /// </summary>
        private CText mEndTimeTxt;
        #endregion

        #region 排行榜
        private LoopVerticalScrollRect mRankScroll;
        private CText mSelfRankTxt;
        private CText mSelfNameTxt;
        private CText mSelfConquerTxt;
        private CImage mSelfHeadFrame;
        private CImage mSelfHeadIcon;
        /// <summary>
        /// Starts with null lists so the Attack event always carries an object, even before
        /// ShowForbidden replaces it with the real rules.
        /// </summary>
        private ArmyForbidden mArmyForbidden = new ArmyForbidden(null, null);
        public RankChallengePanel() : base("RankChallengePanel", true)
        {

        }
        #region 全境攻破排行
        /// <summary>
        /// Last leaderboard page requested by scrolling; it starts at 0 and
        /// DragNewEndItemRankBySort raises it by one at a time, up to 99.
        /// </summary>
        private int mQueryPage_Rank;
        private RankChaRankData mRankChaRankData;
        /// <summary>
        /// Record name given to RankChaRankData; ShowRankData reads it back through
        /// mRankChaRankData.RECORDNAME.
        /// </summary>
        private const string ChallengeRankName = "rank_challenge_list";
        /// <summary>
        /// Leaderboard rows collected from all received pages, with no repeated Name, and handed in
        /// full to mRankScroll on every update; the record-change timer clears it before
        /// re-querying so new pages replace old rows.
        /// </summary>
        private List<object> mDataList_Challenge;
        /// <summary>
        /// Page size for leaderboard queries, used both to build the query object and to decide in
        /// DragNewEndItemRankBySort when the next page is due.
        /// </summary>
        private const int QUERY_AMOUNT = 10;
        private const int UPPER_LIMIT = 100;
        private CButton mBtnRankRwd;
        /// <summary>
        /// One leaderboard row. Init binds its texts, images and button, SetData fills them from a
        /// RankChallengeInfo_Rank, and a click opens the role info panel for that player.
        /// </summary>
        public class ChaRankCell : ScrollCellBase
        {
            private RankChallengeInfo_Rank mData;
            private CText mRankTxt;
            private CText mNameTxt;
            private CText mConquerTxt;
            private CButton mBtn;
            private CImage mHeadIconImg;
            private CImage mHeadFrameImg;
            public override void Init()
            {
                mRankTxt = this.GetChild<CText>("Rank/Text");
                mNameTxt = this.GetChild<CText>("Name/Text");
                mConquerTxt = this.GetChild<CText>("Conquer/Text");
                mBtn = this.GetChild<CButton>("Btn");
                mBtn.onClick.AddListener(OnClickItem);
                mHeadIconImg = this.GetChild<CImage>("Head/HeadMask/Hero");
                mHeadFrameImg = this.GetChild<CImage>("Head/imgHeadBg");
            }
            public override void SetData(object value)
            {
                base.SetData(value);
                // Any other value type gives null here, so the row keeps whatever text it had and
                // clicks do nothing.
                mData = value as RankChallengeInfo_Rank;
                if (mData != null)
                {
                    mRankTxt.text = mData.nRankID.ToString();
                    mNameTxt.text = mData.Name;
                    mConquerTxt.text = API.Text.GetUIString("UIRankCha11", mData.RankChallengeVecNum.ToString());
                    API.UITools.SetPortrait(mHeadIconImg, mData.HeadIcon);
                    API.UITools.SetHeadFrame(mHeadFrameImg, mData.HeadFrame);
                }
            }
            private void OnClickItem()
            {
                if (mData == null) return;
                // Values go in as source type first, then player name; the opened panel receives
                // them in that order.
                VarStore store = VarStore.CreateVarStore();
                store.AddInt((int)RoleInfoPanelService.SourceType.FromRank);
                store.AddString(mData.Name);
                API.UIService.Open<RoleInfoPanelService>(store);
            }
            public override void Destroy()
            {
                // The timer name is the one created in OnRankChaRecordChange, so destroying any
                // row also cancels a pending leaderboard re-query.
                if (Helper.Timer.IsHaveTimer("QueryRankChaRankAgain"))
                {
                    Helper.Timer.DestroyTimer("QueryRankChaRankAgain");
                }
                if (mBtn != null)
                {
                    mBtn.onClick.RemoveListener(OnClickItem);
                    mBtn = null;
                }
                base.Destroy();
            }
        }
        #endregion

        #endregion

        /// <summary>
        /// Looks up every control by hierarchy path, hooks the button listeners, sets the cell
        /// classes of both scrolls and builds the rank query object; OnShow relies on
        /// mRankChaRankData existing by then.
        /// </summary>
        public override void OnStart()
        {
            mBtnClose = GetChild<CButton>("UIFrame/btnClose");
            mBtnClose.onClick.AddListener(OnCloseHandler);
            mTile = GetChild<CText>("Tile");

            mProcessTxtTile = GetChild<CText>("BottomInfo/BottomRightFrame/TopInfo/Process");

            mProcessTxt = GetChild<CText>("BottomInfo/BottomRightFrame/TopInfo/Process");
            mRewardTipTxt = GetChild<CText>("BottomInfo/BottomRightFrame/imgRewardBg/CText");
            mChallengeCountTxt = GetChild<CText>("BottomInfo/BottomRightFrame/ChallengeCount/CText");
            mArmyCountTxt = GetChild<CText>("BottomInfo/BottomRightFrame/TopInfo/ArmyCount");
            mAttack = GetChild<CButton>("BottomInfo/BottomRightFrame/Buttons/Attack");
            mAttack.onClick.AddListener(OnClickAttackHandler);

            #region 全境攻破排名相关
            // The reward item and its surrounding button both call OnClickRankReward, so a tap
            // anywhere on the rank reward opens the reward panel.
            mGeneralChallengGetStateTxt = GetChild<CText>("BottomInfo/BottomRightFrame/BtnCountRwd/StateTxt");
            GameObject generalChallengeReward = GetChild("BottomInfo/BottomRightFrame/BtnCountRwd/PropItem");
            if (generalChallengeReward != null)
            {
                mGeneralChallengRewardItem = generalChallengeReward.AddComponent<PropItemBase>();
                mGeneralChallengRewardItem.Init(OnClickRankReward);
            }
            mBtnRankRwd = this.GetChild<CButton>("BottomInfo/BottomRightFrame/BtnCountRwd");
            mBtnRankRwd.onClick.AddListener(OnClickRankReward);
            #endregion

            mRewardScroll = GetChild<LoopScrollRect>("BottomInfo/BottomRightFrame/LoopHorizontalScrollRect");
            // Reward cells are ChallAwardItem and are filled with AwardItemCellData lists in
            // ShowAward.
            mRewardScroll.SetCellClass<ChallAwardItem>();

            #region 排行榜
            mRankScroll = GetChild<LoopVerticalScrollRect>("BottomInfo/BottomLeftFrame/RankScroll");
            mRankScroll.SetCellClass<ChaRankCell>();
            // Called as new rows come into view at the end of the list; DragNewEndItem uses it to
            // request the next page.
            mRankScroll.SetNewEndDelegate(DragNewEndItem);
            mRankScroll.SelectedIndex = 0;
            #endregion
            layoutGroup = GetChild<HorizontalLayoutGroup>("BottomInfo/BottomRightFrame/LoopHorizontalScrollRect/Content");

            Terrian = GetChild<CRawImage>("BottomInfo/BottomRightFrame/Frame/UpArea");

            mStarsLayOut = GetChild<GridLayoutGroup>("BottomInfo/BottomRightFrame/TopInfo/Hero/Head/stars");
            mHeroPhoto = GetChild<CPhotoImage>("BottomInfo/BottomRightFrame/TopInfo/Hero/Head/HeadBg/HeroHead");//根据图片所在的位置，分多级路径查找。
            mHeroNameTxt = GetChild<CText>("BottomInfo/BottomRightFrame/TopInfo/Hero/HeroName/Name");

            mSoldierCountTxt = GetChild<CText>("BottomInfo/BottomRightFrame/TopInfo/Hero/SoldierCount/Value");
            mFormationName = GetChild<CText>("BottomInfo/BottomRightFrame/TopInfo/Hero/FormationName/FormationName");
            mHeroDescGo = GetChild("BottomInfo/BottomRightFrame/TopInfo/Hero");
            mDefeatAllGo = GetChild("BottomInfo/BottomRightFrame/TopInfo/DefeatAll");

            mSoldierRuleTxt = GetChild<CText>("BottomInfo/BottomRightFrame/TopInfo/SpecialRule/Soldier");
            mFormationRuleTxt = GetChild<CText>("BottomInfo/BottomRightFrame/TopInfo/SpecialRule/Formation");
            mBuffRuleTxt = GetChild<CText>("BottomInfo/BottomRightFrame/TopInfo/SpecialRule/Buff");
            mSpecialRuleGo = GetChild("BottomInfo/BottomRightFrame/TopInfo/SpecialRule");

            mEndTimeTxt = GetChild<CText>("BottomInfo/BottomRightFrame/Time");
            mSelfRankTxt = GetChild<CText>("BottomInfo/BottomLeftFrame/MySelfRankItem/Rank/Text");
            mSelfNameTxt = GetChild<CText>("BottomInfo/BottomLeftFrame/MySelfRankItem/Name/Text");
            mSelfConquerTxt = GetChild<CText>("BottomInfo/BottomLeftFrame/MySelfRankItem/Conquer/Text");
            mSelfHeadFrame = GetChild<CImage>("BottomInfo/BottomLeftFrame/MySelfRankItem/Head/imgHeadBg");
            mSelfHeadIcon = GetChild<CImage>("BottomInfo/BottomLeftFrame/MySelfRankItem/Head/HeadMask/Hero");

            // Must happen here because OnShow calls ShowRankData, which calls Init on the object
            // created by this step.
            InitRankData();

            // The same background texture goes on both the Bg and Mask images; each one is
            // optional and skipped if missing.
            CRawImage RankBackBg = GetChild<CRawImage>("Bg");
            if (RankBackBg != null)
            {
                API.UITools.SetRawImage(RankBackBg, ResourceDefine.BackgroundPath, ViewData.Background_Path);
            }
            RankBackBg = GetChild<CRawImage>("Mask");
            if (RankBackBg != null)
            {
                API.UITools.SetRawImage(RankBackBg, ResourceDefine.BackgroundPath, ViewData.Background_Path);
            }
        }
        public override void OnHide()
        {
            base.OnHide();
        }
        /// <summary>
        /// Removes the button listeners, empties both scrolls, unregisters the record callbacks
        /// added in OnShow so the service no longer calls into this panel, then destroys the rank
        /// data.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            if (mBtnClose != null)
            {
                mBtnClose.onClick.RemoveListener(OnCloseHandler);
            }
            if (mBtnRankRwd != null)
            {
                mBtnRankRwd.onClick.RemoveListener(OnClickRankReward);
                mBtnRankRwd = null;
            }
            if (mRewardScroll != null)
            {
                mRewardScroll.ClearCells();
                mRewardScroll.RemoveEventListeners();
                mRewardScroll = null;
            }
            if (mRankScroll != null)
            {
                mRankScroll.ClearCells();
                mRankScroll.RemoveEventListeners();
                mRankScroll = null;
            }
            ChallengeDataService challengeService = API.DataService.Get<ChallengeDataService>();
            if (challengeService != null)
            {
                if (challengeService.rankChallengeRecord != null)
                {
                    challengeService.rankChallengeRecord.UnRegistCallback(OnRankChaRecordChange);
                }
                if (challengeService.rankChaRewardRecord != null)
                {
                    challengeService.rankChaRewardRecord.UnRegistCallback(OnRankChaRewardRecordChange);
                }
            }
            DestroyRankData();
        }

        /// <summary>
        /// The varStore argument is ignored and base.OnShow gets null. Without any challenge data
        /// it shows a system text, closes the panel and returns before callbacks are registered or
        /// ranks queried.
        /// </summary>
        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow(null);
            DispatchEvent(new UIEvent(AFTER_SHOW_PANEL));//不能做为通用事件统一派发，需要在打开之后才能监听到。
            ChallengeDataService challengeService = API.DataService.Get<ChallengeDataService>();
            if (challengeService != null)
            {
                List<RankChallengeData> dataList = challengeService.rankChallengeData;
                if (dataList != null && dataList.Count > 0)
                {
                    // Only the first entry of the list is displayed.
                    ShowByRecordData(dataList[0]);
                    ShowReward(dataList[0]);
                }
                else
                {
                    #region 未开启提示
                    API.CommonUI.ShowSystemText(API.Text.GetSysString("RankChallengeUnopened"), SystemType.Text);
                    DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE));
                    return;
                    #endregion
                }

                ///注册记录变化事件
                if (challengeService.rankChallengeRecord != null)
                {
                    // Callbacks are registered only after the first draw, so later record changes
                    // redraw through OnRankChaRecordChange.
                    challengeService.rankChallengeRecord.RegistCallback(OnRankChaRecordChange);
                }
                if (challengeService.rankChaRewardRecord != null)
                {
                    challengeService.rankChaRewardRecord.RegistCallback(OnRankChaRewardRecordChange);
                }
            }

            // ShowSelfRank runs with its default 0, so the own row shows rank 0 until a server
            // reply arrives through OnReciveTargetRankDataInfo or OnReciveRankDataInfo.
            ShowRankData();
            ShowSelfRank();

            #region 显示活动结束时间
            DRankChallengeTimeSer rankChaTime = API.Serial.GetXmlSerializer<DRankChallengeTimeSer>();
            // Row id 1 of the time table holds the end time; if that row is missing, the end time
            // text is left unchanged.
            DRankChallengeTimeInfo rankChallengeTimeInfo = rankChaTime.GetByID(1);
            if (rankChallengeTimeInfo != null)//U32 RankChallengetimeID = 1;
            {
                mEndTimeTxt.text = API.Text.GetUIString("UIRankCha10", rankChallengeTimeInfo.EndTime);
            }
            #endregion
        }

        /// <summary>
        /// 记录表数据变化回调
        /// </summary>
        /// <param name="mode"></param>
        /// <param name="record"></param>
        /// <param name="item"></param>
        /// <param name="row"></param>
        void OnRankChaRecordChange(RecordMode mode, Record<RankChallengeData> record, RankChallengeData item, int row)
        {
            // A change with an item redraws army, counts, rules and reward. With or without an
            // item, the five-second re-query timer is restarted, so several changes within five
            // seconds lead to a single leaderboard query.
            if (item != null)
            {
                ShowByRecordData(item);
                ShowReward(item);
            }
            if (Helper.Timer.IsHaveTimer("QueryRankChaRankAgain"))
            {
                Helper.Timer.DestroyTimer("QueryRankChaRankAgain");
            }
            Helper.Timer.CreateNormalTimer("QueryRankChaRankAgain", 5f, (p) =>
            {
                if (mRankChaRankData != null)
                {
                    if (mDataList_Challenge != null)
                    {
                        // The collected rows are cleared first so the reply repopulates the list
                        // instead of only adding to the old one.
                        mDataList_Challenge.Clear();
                    }
                    mRankChaRankData.ReQueryData(1, -1);
                }
            }, null);
        }
        /// <summary>
        /// Registered in OnShow and removed in OnDestroy; reward record changes cause no redraw.
        /// </summary>
        void OnRankChaRewardRecordChange(RecordMode mode, Record<RankChalRewardData> record, RankChalRewardData item, int row)
        {
        }

        /// <summary>
        /// 显示军团信息
        /// </summary>
        /// <param name="armyGeneralInfo"></param>
        /// <param name="soldierCountMulti"></param>
        void ShowArmyInfo(HeroManager.NpcArmyGeneralInfo armyGeneralInfo, float soldierCountMulti)
        {
            // 首先获取英雄兵种显示静态表关系
            var soldierSubTypeLevelSerializer = API.Serial.GetSerializer<SoldierSubTypeLvSerializer>();
            DSubSoldierTypeInfoSer SubSoldierTypeInfoSer = API.Serial.GetXmlSerializer<DSubSoldierTypeInfoSer>();

            // With no generals or a missing serializer, the panel shows the defeat-all state and
            // returns without changing mnTroops or mLevel.
            if (armyGeneralInfo == null || armyGeneralInfo.generals == null || armyGeneralInfo.generals.Count < 1 || SubSoldierTypeInfoSer == null || soldierSubTypeLevelSerializer == null)
            {
                if (mHeroDescGo != null)
                {
                    mHeroDescGo.SetActive(false);
                }

                if (mDefeatAllGo != null)
                {
                    mDefeatAllGo.SetActive(true);
                }
                return;
            }
            else
            {
                if (mHeroDescGo != null)
                {
                    mHeroDescGo.SetActive(true);
                }

                if (mDefeatAllGo != null)
                {
                    mDefeatAllGo.SetActive(false);
                }
            }


            // 显示兵种满编数量
            mnTroops = (int)((float)armyGeneralInfo.soldierCount * soldierCountMulti);
            mSoldierCountTxt.text = mnTroops.ToString();
            if (armyGeneralInfo.formation != null)
            {
                mFormationName.text = API.Text.GetUIString(armyGeneralInfo.formation.Name);
            }

            // 显示英雄卡牌信息
            General generalInfo = armyGeneralInfo.generals[0];

            mLevel = generalInfo.nLevel;

            mHeroPhoto.SetTexture(API.UITools.GetHeroPath(generalInfo.strID));
            HeroManager.Instance.SetHereStar(mStarsLayOut, generalInfo.nColor, generalInfo.nStage, generalInfo.nCardType);
            string heroName = string.Empty;
            // GetEvoCardName fills heroName through the ref parameter, and the name is shown
            // followed by the localized level.
            string cardEvoCardCfgID = HeroManager.Instance.GetEvoCardName(generalInfo.strID, ref heroName);
            mHeroNameTxt.text = API.StringHelper.StringBuilder(heroName, " ",
                                API.Text.GetUIString("Global_Level", ((int)generalInfo.nLevel).ToString()));


            // 通过卡牌子兵种求得具体兵种类型
            // 先获取兵种类型，一般通过兵种类型修正兵
            General.SoldierType srcSoldierType = (General.SoldierType)generalInfo.nSoldier;
            SoldierLvTypeInfo soldierInfo = soldierSubTypeLevelSerializer.GetSoldierInfoByType(generalInfo.nSoldierLvType);
            if (soldierInfo != null)
            {
                srcSoldierType = (General.SoldierType)SubSoldierTypeInfoSer.GetSoldierType(soldierInfo.SubType);
            }

            string soldierDestorySystemName = string.Empty;
            // SoldierType0 and SoldierType2 select "Footman", SoldierType1 selects "Calvary"; any
            // other type leaves the name empty, and Terrian keeps its previous texture.
            switch (srcSoldierType)
            {
                case General.SoldierType.SoldierType0:
                case General.SoldierType.SoldierType2:
                    {
                        // 步兵破坏系统
                        soldierDestorySystemName = "Footman";
                        break;
                    }
                case General.SoldierType.SoldierType1:
                    {
                        // 骑兵破坏系统
                        soldierDestorySystemName = "Calvary";
                        break;
                    }
            }
            if (!string.IsNullOrEmpty(soldierDestorySystemName))
            {
                API.UITools.SetRawImage(Terrian, ResourceDefine.BattleTexture, soldierDestorySystemName);
            }
        }

        //==========
        // 全境攻破
        //==========
        /// <summary>
        /// 根据记录数据，显示相关信息
        /// </summary>
        /// <param name="recordData"></param>
        void ShowByRecordData(RankChallengeData recordData)
        {
            // Each early return leaves the previously shown values in place, including
            // mArmyForbidden and the troop count.
            DFormationChallengeConfSer challengeConfSer = API.Serial.GetXmlSerializer<DFormationChallengeConfSer>();
            if (recordData == null || challengeConfSer == null)
            {
                return;
            }

            DFormationChallengeConfInfo challengeConfInfo = challengeConfSer.GetByDifficultID(recordData.Difficult);
            if (challengeConfInfo == null)
            {
                return;
            }
            if (mArmyCountTxt == null)
            {
                return;
            }

            mArmyCountTxt.text = API.Text.GetUIString("UI_TroopsOfEnemy", recordData.ArmyCount, recordData.TotalArmyCount);
            // The first value is the remaining tries: with TotalChallengeCount 5 and
            // ChallengeCount 2, the values 3 and 5 are passed to the text.
            mChallengeCountTxt.text = API.Text.GetUIString("UIRankCha12", recordData.TotalChallengeCount - recordData.ChallengeCount, recordData.TotalChallengeCount);

            // 显示军团信息

            HeroManager.NpcArmyGeneralInfo armyGeneralInfo = HeroManager.Instance.GetGeneralsByNpcArmyId(recordData.NPCArmyID);
            // Turns the configured percentage into a factor: SoldierAddPercent 20 gives 1.2, and 0
            // gives 1.0.
            float soldierMulti = 1.0f + (float)challengeConfInfo.SoldierAddPercent / 100.0f;
            ShowArmyInfo(armyGeneralInfo, soldierMulti);


            // Runs last and replaces mArmyForbidden with the rules of this record's NPC group.
            ShowForbidden(recordData);
        }
        /// <summary>
        /// 显示对应难度的奖励
        /// </summary>
        /// <param name="recordData"></param>
        void ShowReward(RankChallengeData recordData)
        {
            // Nothing is updated while ChallengeDataService is not in its running state.
            if (API.DataService.StateRunning<ChallengeDataService>())
            {
                if (recordData != null)
                {
                    // The next reward row is looked up by the record's difficulty and the role's
                    // RankChallengeVecNum.
                    DRankChallengeRewardInfo rewardInfo = DSerMgr.Ins.DRankChaRewardSer.GetNextData(recordData.Difficult, API.Role.RankChallengeVecNum, 2);
                    if (rewardInfo != null)
                    {
                        mRewardTipTxt.text = API.Text.GetUIString("UIChallenge009", rewardInfo.ConditionNum);
                        ShowAward(rewardInfo.RewardID.ToString());
                    }
                    else
                    {
                        // Without a next reward only the tip text changes; the reward scroll keeps
                        // its previous cells.
                        mRewardTipTxt.text = API.Text.GetUIString("UIRankCha13");
                    }
                }
            }

        }

        #region 全境攻破排名奖励
        /// <summary>
        /// 显示新的排行榜奖励
        /// </summary>
        /// <param name="rank"></param>
        /// <param name="conqueArmyCount"></param>
        void ShowRankReward(int rank, int conqueArmyCount)
        {
            // Row chosen by rank and conquered count; with rank 0, before the server reply, it is
            // looked up with 0 as well.
            DRankChallengeRewardInfo info = DSerMgr.Ins.DRankChaRewardSer.GetRankData(rank, conqueArmyCount);
            if (info != null)
            {
                List<AwardItemCellData> awardInfoList = GetRewardList(info.RewardID.ToString());

                if (awardInfoList != null && awardInfoList.Count > 0)
                {
                    // Only the first item of the reward list is shown in the single reward slot.
                    mGeneralChallengRewardItem.SetData(awardInfoList[0].strID, awardInfoList[0].ItemCount);
                }
            }
        }
        void OnClickRankReward()
        {
            API.UIService.Open<RankChaRewardPanelService>();
        }
        #endregion

        /// <summary>
        /// Wraps the single reward id in a list for API.CommonUI.GetAward, which fills
        /// rewardCellList through ref; an empty or null id returns null, and both callers check for
        /// null.
        /// </summary>
        List<AwardItemCellData> GetRewardList(string strAward)
        {
            if (!string.IsNullOrEmpty(strAward))
            {
                List<string> awardlist = new List<string>();
                awardlist.Add(strAward);

                List<AwardItemCellData> rewardCellList = new List<AwardItemCellData>();
                API.CommonUI.GetAward(awardlist, ref rewardCellList);

                return rewardCellList;
            }

            return null;
        }
        /// <summary>
        /// 显示奖励信息
        /// </summary>
        /// <param name="strArard">20007300_1|10000,20007305_1|7000,20007304_1|8000,172_1|1000,502_1|2000</param>
        void ShowAward(string strArard)
        {
            if (mRewardScroll == null)
            {
                return;
            }
            // Cleared first so an empty or null reward id leaves the scroll empty instead of
            // showing the previous difficulty's items.
            mRewardScroll.ClearCells();

            int rewardCount = 0;
            RectTransform parent = mRewardScroll.GetComponent<RectTransform>();
            int nRow = (int)(parent.sizeDelta.x / 100);//计算多少列可以填充满布局。所有行和列要设置得一致
            List<AwardItemCellData> list = GetRewardList(strArard);
            if (list != null)
            {
                rewardCount = list.Count;
                mRewardScroll.SetObjectsToFill(new ArrayList(list));
            }
            // Refilled even when the list is null so the scroll always matches the data it was
            // last given.
            mRewardScroll.RefillCells();

            float width = 0;
            width = 0;
            // The left padding of the reward content is set to zero after every fill.
            layoutGroup.padding.left = (int)width;
        }
        /// <summary>
        /// 显示限制
        /// </summary>
        /// <param name="recordData"></param>
        private void ShowForbidden(RankChallengeData recordData)
        {
            // Rules are looked up by the record's RankChaLv and NPCGroupID; if no row matches,
            // texts, rules and mArmyForbidden stay as they were.
            DRankChallengeInfo dRankChallengeInfo = DSerMgr.Ins.GetByNpcGroupID(recordData.RankChaLv, recordData.NPCGroupID);
            if (dRankChallengeInfo == null)
            {
                return;
            }
            string soldierRuleStr = string.Empty;
            // Builds a list of localized sub-class names joined by "、", with no separator before
            // the first: SoldierNo [3, 5] looks up keys SoldierSubClass3 and then
            // SoldierSubClass5.
            for (int i = 0; i < dRankChallengeInfo.SoldierNo.Count; i++)
            {
                var v = dRankChallengeInfo.SoldierNo[i];
                var parentIndex = 0;
                if (i == parentIndex)
                    soldierRuleStr += API.Text.GetUIString("SoldierSubClass" + ((int)v).ToString());
                else
                    soldierRuleStr += "、" + API.Text.GetUIString("SoldierSubClass" + ((int)v).ToString());
            }
            // The text is hidden when there are no soldier rules, but it is still assigned so it
            // stays consistent for the next show.
            mSoldierRuleTxt.gameObject.SetActive(!string.IsNullOrEmpty(soldierRuleStr));
            mSoldierRuleTxt.text = API.Text.GetUIString("UIRankCha03", soldierRuleStr);
            string formationRuleStr = string.Empty;
            // Same join as the soldier rules, using FormationName keys built from the formation
            // numbers.
            for (int i = 0; i < dRankChallengeInfo.FormationNo.Count; i++)
            {
                var v = dRankChallengeInfo.FormationNo[i];
                var parentIndex = 0;
                if (i == parentIndex)
                    formationRuleStr += API.Text.GetUIString("FormationName" + v.ToString());
                else
                    formationRuleStr += "、" + API.Text.GetUIString("FormationName" + v.ToString());
            }
            mFormationRuleTxt.gameObject.SetActive(!string.IsNullOrEmpty(formationRuleStr));
            mFormationRuleTxt.text = API.Text.GetUIString("UIRankCha08", formationRuleStr);

            // The same lists that fed the texts become the rules sent with the Attack event.
            mArmyForbidden = new ArmyForbidden(dRankChallengeInfo.SoldierNo, dRankChallengeInfo.FormationNo);
            mSpecialRuleGo.gameObject.SetActive(!string.IsNullOrEmpty(formationRuleStr) || !string.IsNullOrEmpty(soldierRuleStr));
        }

        private void OnCloseHandler()
        {
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE));
        }

        /// <summary>
        /// 挑战出击
        /// </summary>
        private void OnClickAttackHandler()
        {
            // Values go in as forbidden rules, troop count, then hero level, and the Attack
            // listener receives them in that order.
            VarStore store = VarStore.CreateVarStore();
            store.AddObject(mArmyForbidden);
            store.AddInt(mnTroops);
            store.AddInt(mLevel);
            DispatchEvent(new UIEvent(Attack, store));
        }

        /// <summary>
        /// 摧毁排行数据
        /// </summary>
        void DestroyRankData()
        {
            // Clears and drops the collected rows, then destroys the query object; InitRankData
            // has to run again before ShowRankData can be used.
            if (mDataList_Challenge != null)
            {
                mDataList_Challenge.Clear();
                mDataList_Challenge = null;
            }

            if (mRankChaRankData != null)
            {
                mRankChaRankData.Destroy();
                mRankChaRankData = null;
            }
        }
        /// <summary>
        /// 初始化排行
        /// </summary>
        void InitRankData()
        {
            mDataList_Challenge = new List<object>();

            // REQ_GET_RANK replies, the player's own rank, go to OnReciveTargetRankDataInfo, and
            // REQ_GET_RANGE replies, pages of others, go to OnReciveRankDataInfo.
            Dictionary<GlobalRankREQ, RankData.OnReciveRankInfo> ReceCallbackDict = new Dictionary<GlobalRankREQ, RankData.OnReciveRankInfo>();
            ReceCallbackDict.Add(GlobalRankREQ.REQ_GET_RANK, OnReciveTargetRankDataInfo);
            ReceCallbackDict.Add(GlobalRankREQ.REQ_GET_RANGE, OnReciveRankDataInfo);
            mRankChaRankData = new RankChaRankData(ChallengeRankName, ReceCallbackDict, QUERY_AMOUNT);
        }

        void ShowRankData()
        {
            // Init runs on every show before the player's own rank is requested by UniqueId; later
            // pages are requested by scrolling or by the record-change timer.
            mRankChaRankData.Init();

            API.Rank.GetGlobalRank(mRankChaRankData.RECORDNAME, API.Role.UniqueId);
        }
        /// <summary>
        /// 接收范围排名消息（别人的，有可能为空）
        /// </summary>
        /// <param name="item"></param>
        void OnReciveRankDataInfo(List<object> item)
        {
            // Entries with zero conquered count are skipped. The others are added only if no
            // collected row has the same Name, checked by a linear scan, so a page repeating a
            // player already shown adds nothing. The player's own entry updates the self row even
            // when it was already collected.
            if (mRankScroll != null)
            {
                for (int i = 0; i < item.Count; i++)
                {
                    RankChallengeInfo_Rank newInfo = item[i] as RankChallengeInfo_Rank;

                    if (newInfo != null && newInfo.RankChallengeVecNum > 0)
                    {
                        bool isExist = false;
                        for (int j = 0; j < mDataList_Challenge.Count; j++)
                        {
                            RankChallengeInfo_Rank existingInfo = mDataList_Challenge[j] as RankChallengeInfo_Rank;

                            if (existingInfo != null)
                            {
                                if (existingInfo.Name == newInfo.Name)
                                {
                                    isExist = true;
                                    break;
                                }
                            }
                        }
                        if (!isExist)
                        {
                            mDataList_Challenge.Add(item[i]);
                        }

                        if (newInfo.Name == API.Role.Name)//是自己
                        {
                            ShowSelfRank(newInfo.nRankID);
                        }
                    }
                }

                // The scroll is rebuilt from the whole collected list, not just the new page, so
                // it always shows the full list in received order.
                mRankScroll.ClearCells();
                mRankScroll.SetObjectsToFill(new ArrayList(mDataList_Challenge));
                mRankScroll.RefreshCells();
            }
        }
        /// <summary>
        /// 接收自己个人的排名数据
        /// </summary>
        /// <param name="item">需要判空</param>
        void OnReciveTargetRankDataInfo(List<object> item)
        {
            // Only the first entry whose Name equals the role name is used; entries of other types
            // are skipped.
            if (item == null)
            {
                return;
            }
            for (int i = 0; i < item.Count; i++)
            {
                RankChallengeInfo_Rank info = item[i] as RankChallengeInfo_Rank;
                if (info == null)
                {
                    continue;
                }
                if (API.Role.Name == info.Name)
                {
                    ShowSelfRank(info.nRankID);
                    break;
                }
            }
        }
        private void DragNewEndItem(int newItemIndex)
        {
            DragNewEndItemRankBySort(newItemIndex, ref mQueryPage_Rank, ref mRankChaRankData);
        }
        /// <summary>
        /// 
        /// </summary>
        /// <param name="newItemIndex">从0开始</param>
        /// <param name="page">从-1开始</param>
        /// <param name="rankData"></param>
        private void DragNewEndItemRankBySort(int newItemIndex, ref int page, ref RankChaRankData rankData)
        {
            // With page 0 and size 10, reaching index 10 raises page to 1 and requests page 1;
            // index 20 then requests page 2. Page never passes 99.
            if (newItemIndex >= QUERY_AMOUNT * (page + 1) && page < (UPPER_LIMIT - 1))
            {
                page += 1;
                rankData.CheckRequest(page, QUERY_AMOUNT);
            }
        }

        /// <summary>
        /// 展示自身的排名信息
        /// </summary>

        /// <param name="rankId">0表示未上榜</param>
        private void ShowSelfRank(int rankId = 0)
        {
            // rankId 0 is shown when no server rank is known yet. Each call also refreshes the
            // rank reward for that rank and the role's conquered count.
            mSelfRankTxt.text = rankId.ToString();
            mSelfNameTxt.text = API.Role.Name;
            API.UITools.SetPortrait(mSelfHeadIcon, API.Role.RoleIconID);
            API.UITools.SetHeadFrame(mSelfHeadFrame, API.Role.HeadFrame);
            mSelfConquerTxt.text = API.Text.GetUIString("UIRankCha11", API.Role.RankChallengeVecNum.ToString());
            ShowRankReward(rankId, API.Role.RankChallengeVecNum);
        }

    }
}
