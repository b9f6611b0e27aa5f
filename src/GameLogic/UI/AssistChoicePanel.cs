/*
 * Shows the window for choosing which hero fills an office. OnShow reads the office type and a
 * taking-office flag from its VarStore, then ShowHeros lists every hero whose assist job is
 * officer and sorts them with one of three comparers chosen by the title toggles. Each row is an
 * AssistChoiceCell; hire and fire clicks from the rows are caught on the list scroll and
 * re-dispatched unchanged from this panel, so outside listeners perform the appointment. The
 * comparers and GetScore all read mChoiceOfficeType, so it has to be set in OnShow before
 * ShowHeros runs, and GetScore also relies on the skill table loaded in OnStart.
 */
using System;
using System.Collections.Generic;
using UnityEngine.UI.Extends;
using Civilization.GameLogic.Service;
using Civilization.Launch.Delegate;
using Civilization.Core.Interface;
using Civilization.Core.Event;
using Civilization.Core.Var;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Define;
using Civilization.Launch.Define;
using Civilization.GameLogic.Xml.Serializer;
using UnityEngine;
using UnityEngine.UI;

namespace Civilization.GameLogic.UI
{
    /// <summary> 选择副职界面 </summary>
    public class AssistChoicePanel : IPanel
    {
        #region 事件定义
        /// <summary>
        /// Event IDs dispatched by this panel; the two click IDs are the ones AssistChoiceCell
        /// raises and this panel listens for on its list scroll.
        /// </summary>
        public const int AFTER_SHOW_PANEL = 1000;               /// <summary> 界面显示后触发</summary>
        public const int ON_CLICK_HIRE = 2001;                  /// <summary> 点击任命 </summary>
        public const int ON_CLICK_FIRE = 2002;                  /// <summary> 点击卸任 </summary>
        #endregion
        #region 成员变量

        /// <summary> 遮罩</summary>
        private RawImage mMask;
        /// <summary> 如果在皇宫任职，需要背景</summary>
        private CRawImage mBgTex;
        /// <summary> 眼叉关闭 </summary>
        private Button mBtnClose;
        /// <summary> 英雄列表 </summary>
        private LoopVerticalScrollRect mAssistScroll;
        /// <summary> 排序 </summary>
        private CToggleGroup mSortToggleGroup;
        /// <summary> 提示文本：没有可任职的英雄</summary>
        private GameObject tipNone;
        /// <summary> 当前任职官员类型 </summary>
        private HeroAssistDef.OfficerType mChoiceOfficeType;
        /// <summary> 当前打开的窗口是否是任职窗口</summary>
        private bool mIsTakingOffice;
        /// <summary> 技能表 </summary>
        private DAJSkillSer mAjSkillSer;
        #endregion
        #region 构造,初始化

        public AssistChoicePanel() : base("AssistChoicePanel", true) { }
        public override void OnStart()
        {
            mMask = this.GetChild<RawImage>("UIFrame/Mask");
            if (mMask != null)
            {
                // The full-screen mask uses the default background texture.
                API.UITools.SetRawImage(mMask, ResourceDefine.BackgroundPath, ViewData.Background_Path, "default", false);
            }
            mBgTex = this.GetChild<CRawImage>("UIFrame/Background");
            if (mBgTex != null)
            {
                // The backdrop texture follows the player's inner city style: one texture for the
                // European style, the other for every other style.
                if (API.Role.InnerCityStyle == (int)Civilization.Logic.InnerCity.BuildStyle.EuropeStyle)
                {
                    API.UITools.SetRawImage(mBgTex, ResourceDefine.CDialoguePanel_Model_Path, "Luo_lvguan", "default", false);
                }
                else
                {
                    API.UITools.SetRawImage(mBgTex, ResourceDefine.CDialoguePanel_Model_Path, "Han_lvguan", "default", false);
                }
            }
            mSortToggleGroup = this.GetChild<CToggleGroup>("GPList/Title");
            // Picking a title toggle rebuilds the list with that toggle's index as the sort type.
            mSortToggleGroup.OnNotifyToggleOnEvent.AddListener(OnClickSort);

            tipNone = GetChild("GPList/TipNone");
            mBtnClose = this.GetChild<Button>("UIFrame/btnClose");
            mBtnClose.onClick.AddListener(OnClickCloseHandler);

            mAssistScroll = this.GetChild<LoopVerticalScrollRect>("GPList/GPScroll");
            mAssistScroll.SetCellClass<AssistChoiceCell>();
            // Row clicks reach the panel through these scroll listeners, which forward them via
            // OnClickHire and OnClickFire.
            mAssistScroll.AddEventListener(ON_CLICK_HIRE, new OnBubbleEventHandler(OnClickHire));
            mAssistScroll.AddEventListener(ON_CLICK_FIRE, new OnBubbleEventHandler(OnClickFire));

            // Loaded once here; while it is null GetScore returns 0 for every hero, so the score
            // tiebreak never separates heroes.
            mAjSkillSer = API.Serial.GetXmlSerializer<DAJSkillSer>(string.Empty);
        }

        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow();
            // OnShow needs a non-null VarStore holding the office type as an int at index 0 and
            // the taking-office flag at index 1.
            mChoiceOfficeType = (HeroAssistDef.OfficerType)(varStore.GetInt(0));
            mIsTakingOffice = varStore.GetBool(1);
            // AFTER_SHOW_PANEL goes out before the list is filled; ShowHeros then uses its default
            // sort type 3.
            DispatchEvent(new UIEvent(AFTER_SHOW_PANEL));
            ShowHeros();
        }
        void OnClickHire(BubbleEventBase bEvent)
        {
            // The bubbled event is passed on as is, so listeners still find the hero as the object
            // the cell added.
            DispatchEvent(bEvent);
        }
        void OnClickFire(BubbleEventBase bEvent)
        {
            DispatchEvent(bEvent);
        }
        public override void OnHide()
        {
            base.OnHide();
        }

        /// <summary> 显示英雄列表 </summary>
        void ShowHeros(int sortType = 3)
        {
            #region 刷新英雄列表
            // Cleared first, so the early return below leaves an empty list without changing the
            // empty-list tip.
            mAssistScroll.ClearCells(false);

            if (!API.DataService.StateRunning<GeneralInfoService>())
            {
                return;
            }

            List<General> generals = API.DataService.Get<GeneralInfoService>().GetGenerals;
            List<General> tempGenerals = new List<General>();
            // Only heroes whose assist job is officer are listed; heroes with other assist jobs
            // never appear here.
            for (int i = 0; i < generals.Count; i++)
            {
                if (generals[i].AssistJob == HeroAssistDef.AssistJobType.AJT_OFFICER)
                {
                    tempGenerals.Add(generals[i]);
                }
            }

            // With no officer heroes the tip is shown and the list stays empty.
            if (tempGenerals.Count == 0)
            {
                tipNone.gameObject.SetActive(true);
                return;
            }
            tipNone.gameObject.SetActive(false);

            // 1 sorts by assist level, 2 by policy, 3 by hire order; any other value keeps the
            // service's order. List.Sort is not stable, so heroes that compare equal may change
            // places between refreshes.
            switch (sortType)
            {
                case 1: tempGenerals.Sort(SortByAssistLv); break;
                case 2: tempGenerals.Sort(SortByScoreAndPolicy); break;
                case 3: tempGenerals.Sort(SortHeroByHireAssist); break;
            }
            List<AssistChoiceCellData> datas = new List<AssistChoiceCellData>();
            for (int i = 0; i < tempGenerals.Count; i++)
            {
                // Every row gets the same taking-office flag and office type, which the cell uses
                // to pick its button state.
                datas.Add(new AssistChoiceCellData(tempGenerals[i], mIsTakingOffice, mChoiceOfficeType));
            }
            mAssistScroll.SetObjectsToFill(new System.Collections.ArrayList(datas));
            #endregion
        }

        /// <summary>
        /// A null row scores 0; otherwise the hero's score is computed as below.
        /// </summary>
        int GetScore(AssistChoiceCellData d)
        {
            if (d == null)
                return 0;

            return GetScore(d.General);
        }

        /// <summary>
        /// Adds, over each assist skill of the hero, ItemVaule times skill level for every
        /// suitable-officer entry whose ItemName equals the office being chosen. For example, a
        /// level 3 skill with a matching value of 5 and a level 2 skill with a matching value of 4
        /// score 15 + 8 = 23; skills with no matching entry add nothing.
        /// </summary>
        int GetScore(General d)
        {
            HeroAssistDataService service = API.DataService.Get<HeroAssistDataService>();//辅助技能数据
            if (d == null || mAjSkillSer == null || service == null)
                return 0;

            int score = 0;
            List<AssistSkillRecordInfo> ajInfo = service.GetAssistSkillData(d.objIndex);
            for (int j = 0; j < ajInfo.Count; j++)
            {
                DAJSkillInfo skillInfo = mAjSkillSer.Get(ajInfo[j].skillId.ToString(), d.AssistJob);
                if (skillInfo != null && skillInfo.SuitableOfficer != null)
                {
                    for (int m = 0; m < skillInfo.SuitableOfficer.Count; m++)
                    {
                        if (skillInfo.SuitableOfficer[m] != null && skillInfo.SuitableOfficer[m].ItemName == (int)mChoiceOfficeType)
                        {
                            score += skillInfo.SuitableOfficer[m].ItemVaule * ajInfo[j].level;
                        }
                    }
                }
            }

            return score;
        }

        /// <summary>
        /// 选择副职界面的自定义排序
        /// </summary>
        /// <param name="general1">我方武将</param>
        /// <param name="general2">对方武将</param>
        /// <returns></returns>
        public int SortHeroByHireAssist(General general1, General general2)
        {
            // A null entry is logged and treated as equal to the other.
            if (general1 == null || general2 == null)
            {
                LogHelper.LogError("list has null data !!!");
                return 0;
            }

            // Resulting order: heroes already in the chosen office first, then heroes with no
            // office ranked by SortByScoreAndPolicy, then heroes in other offices ranked by
            // SortByAssistLv. For example, a hero in the chosen office sorts before a free hero
            // (-1), and a free hero sorts before one holding another office.
            if (general1.CurOfficer == mChoiceOfficeType && general2.CurOfficer == mChoiceOfficeType)
            {
                return 0;
            }
            else if (general2.CurOfficer == mChoiceOfficeType)
            {
                return 1;
            }
            else if (general1.CurOfficer == mChoiceOfficeType)
            {
                return -1;
            }
            else if (general2.CurOfficer == HeroAssistDef.OfficerType.OT_NONE && general1.CurOfficer == HeroAssistDef.OfficerType.OT_NONE)
            {
                return SortByScoreAndPolicy(general1, general2);
            }
            else if (general2.CurOfficer == HeroAssistDef.OfficerType.OT_NONE)
            {
                return 1;
            }
            else if (general1.CurOfficer == HeroAssistDef.OfficerType.OT_NONE)
            {
                return -1;
            }
            else
            {
                return SortByAssistLv(general1, general2);
            }
        }
        /// <summary> 按忠贞>副职等级 降序排列 </summary>
        int SortByScoreAndPolicy(General general1, General general2)
        {
            // Arguments are compared in reverse so higher policy sorts first: policy 80 as
            // general1 against 60 as general2 gives 60.CompareTo(80) = -1, putting general1
            // earlier.
            int result = general2.Policy.CompareTo(general1.Policy);
            if (result == 0)
            {
                // Equal policy falls back to the assist-level comparison in HeroManager.
                result = HeroManager.Instance.SortHeroByAssistLevel(general1, general2);
            }

            return result;
        }
        /// <summary> 按等级>分数>忠贞 降序排列 </summary> 
        int SortByAssistLv(General general1, General general2)
        {
            int result = HeroManager.Instance.SortHeroByAssistLevel(general1, general2);
            if (result == 0)
            {
                // Both scores are recomputed on every comparison; general2 is compared first so
                // the higher score sorts earlier, with policy deciding remaining ties the same
                // way.
                result = GetScore(general2).CompareTo(GetScore(general1));
                if (result == 0)
                {
                    result = general2.Policy.CompareTo(general1.Policy);
                }
            }

            return result;
        }
        public override void OnDestroy()
        {
            if (mBtnClose != null)
            {
                mBtnClose.onClick.RemoveListener(OnClickCloseHandler);
                mBtnClose = null;
            }

            if (mAssistScroll != null)
            {
                mAssistScroll.ClearCells(false);
                // Removes the hire and fire listeners added in OnStart, after the rows are
                // cleared.
                mAssistScroll.RemoveEventListeners();
                mAssistScroll = null;
            }
            if (mSortToggleGroup != null)
            {
                mSortToggleGroup.OnNotifyToggleOnEvent.RemoveListener(OnClickSort);
                mSortToggleGroup = null;
            }
            mAjSkillSer = null;
            base.OnDestroy();
        }
        void OnClickSort(CToggle toggle)
        {
            // The toggle index is the sort type, so toggle indices 1 to 3 select the three
            // comparers and any other index leaves the list unsorted.
            ShowHeros(toggle.ToggleIndex);
        }
        /// <summary> 关闭按钮被点击 </summary>
        void OnClickCloseHandler()
        {
            // Closing is requested by event; this panel does not hide itself.
            DispatchEvent(new UIEvent(UIEventType.UserClose));
        }
        #endregion
    }
}
