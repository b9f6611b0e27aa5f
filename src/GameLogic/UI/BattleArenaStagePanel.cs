/*
 * A battle arena grade panel. The right list shows the grades, the left list shows a paged ranking
 * of players, and a strip shows the selected grade's icon, name and rewards. The panel loads no
 * data itself. It raises bubbling events when a grade is chosen, a new page is needed, the panel
 * has shown or close is pressed. An outer handler answers by calling SelectGrade, FreshAwardUIData
 * and FreshArenaRankUIData. mQueryPage is the state shared between the ranking refresh and the
 * drag callback. OnShow fills the grade list, then announces itself one frame later.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using System.Collections;
using System.Collections.Generic;
using Civilization;
using Civilization.Core.Interface;
using Civilization.Launch.Event;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Model;
using Civilization.Core.Var;
using Civilization.GameLogic.Delegate;

namespace Civilization.GameLogic.UI
{
    public class BattleArenaStagePanel : IPanel
    {
        /// <summary>
        /// Carries the chosen ArenaGrade as object 0 of its VarStore.
        /// </summary>
        public const int ChooseSelectedArenaGradeEvent = 10001;
        /// <summary>
        /// Raised by the close button with no payload; the panel does not close itself.
        /// </summary>
        public const int OnClickBtnEvent = 10002;
        /// <summary>
        /// Raised one frame after OnShow, with no payload.
        /// </summary>
        public const int BattleArenaStagePanelOnShow = 10003;
        /// <summary>
        /// Carries the zero-based index of the page to fetch, as an int.
        /// </summary>
        public const int RequestNewPageDataEvent = 10004;

        /// <summary>
        /// Zero-based index of the last full page of 10 rows held by the ranking list.
        /// DragNewEndItem asks for the page after it.
        /// </summary>
        private int mQueryPage = 0;
        private CImage mImgStage;
        private CText mImgStageTxt;
        private LoopHorizontalScrollRect mAwardScrollRect;
        private LoopVerticalScrollRect mBattleArenaStageScrollRect;
        private LoopVerticalScrollRect mStageInfoScrollRect;
        private CButton mMyStageBtn;
        private CButton mCloseBtn;
        private RawImage mBgTex;
        private RawImage mBgMask;

        public BattleArenaStagePanel()
            : base("BattleArenaStagePanel", true)
        {
        }

        public override void OnStart()
        {
            base.OnStart();

            mBgTex = GetChild<RawImage>("Bg");
            if (mBgTex != null)
            {
                // The backdrop and its mask are both loaded from the same background resource.
                API.UITools.SetRawImage(mBgTex, ResourceDefine.BackgroundPath, ViewData.Background_Path, "default", false, null);
            }
            mBgMask = GetChild<RawImage>("Mask");
            if (mBgMask != null)
            {
                API.UITools.SetRawImage(mBgMask, ResourceDefine.BackgroundPath, ViewData.Background_Path, "default", false, null);
            }
            mImgStage = GetChild<CImage>("BottomInfo/BottomLeftFrame/SelectedStage/imgStage");
            mImgStageTxt = GetChild<CText>("BottomInfo/BottomLeftFrame/SelectedStage/imgStageName/Text");
            mAwardScrollRect = GetChild<LoopHorizontalScrollRect>("BottomInfo/BottomLeftFrame/txtReward/AwardScroll");
            if (mAwardScrollRect != null)
            {
                mAwardScrollRect.SetCellClass<ActivityAwardLoopScrollItem>();
            }

            mBattleArenaStageScrollRect = GetChild<LoopVerticalScrollRect>("BottomInfo/BottomLeftFrame/Scroll");
            if (mBattleArenaStageScrollRect != null)
            {
                mBattleArenaStageScrollRect.SetCellClass<BattleArenaStageScrollItem>();
                // Ten rows per page. The same 10 is written into FreshArenaRankUIData and
                // DragNewEndItem, so all three must change together.
                mBattleArenaStageScrollRect.SetPageItemNum(10);
                // The scroll rect reports an item index through DragNewEndItem, which decides
                // whether to request another page.
                mBattleArenaStageScrollRect.SetNewEndDelegate(DragNewEndItem);
                mBattleArenaStageScrollRect.AddEventListener(BattleArenaStageScrollItem.BattleArenaStageScrollItemHeadClickEvent, ItemHeadClick);
            }

            mStageInfoScrollRect = GetChild<LoopVerticalScrollRect>("BottomInfo/BottomRightFrame/Scroll");
            if (mStageInfoScrollRect != null)
            {
                // Grade cell clicks arrive through BattleArenaGradeScrollItemOnClick and end in
                // ChooseSelectedArenaGrade, the same path SelectGrade uses.
                mStageInfoScrollRect.SetCellClass<BattleArenaGradeScrollItem>();
                mStageInfoScrollRect.AddEventListener(BattleArenaGradeScrollItem.BattleArenaGradeScrollItemOnClick, BattleArenaGradeScrollItemOnClick);
            }
            mMyStageBtn = GetChild<CButton>("BottomInfo/BottomRightFrame/btnMyStage");

            if (mMyStageBtn != null)
            {
                mMyStageBtn.onClick.AddListener(OnMyStageBtn);
            }

            mCloseBtn = GetChild<CButton>("UIFrame/btnClose");
            if (mCloseBtn != null)
            {
                mCloseBtn.onClick.AddListener(OnCloseBtnClick);
            }
        }

        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow(varStore);

            if (varStore != null)
            {
                varStore.Position = 0;
                // If the object is missing or of another type, the grade list is left unchanged.
                var grades = varStore.GetObject() as List<ArenaGrade>;

                if (mStageInfoScrollRect != null)
                {
                    if (grades != null)
                    {
                        mStageInfoScrollRect.SetObjectsToFill(new System.Collections.ArrayList(grades));
                        mStageInfoScrollRect.RefillCells();
                    }
                }
            }

            // The shown event is put off by one frame through API.NextFrame instead of being
            // dispatched inside OnShow.
            API.NextFrame.Add(1, OnNextFrame);
        }

        private void OnNextFrame(VarStore varStore)
        {
            BubbleEvent evt = new BubbleEvent(BattleArenaStagePanelOnShow);
            DispatchEvent(evt);
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        public override void OnDestroy()
        {
            // Removes the listeners added in OnStart. The delegate set by SetNewEndDelegate is not
            // cleared here.
            if (mMyStageBtn != null)
            {
                mMyStageBtn.onClick.RemoveListener(OnMyStageBtn);
                mMyStageBtn = null;
            }

            mImgStage = null;
            mImgStageTxt = null;
            mAwardScrollRect = null;

            if (mBattleArenaStageScrollRect != null)
            {
                mBattleArenaStageScrollRect.RemoveEventListener(BattleArenaStageScrollItem.BattleArenaStageScrollItemHeadClickEvent, ItemHeadClick);
                mBattleArenaStageScrollRect = null;
            }

            if (mStageInfoScrollRect != null)
            {
                mStageInfoScrollRect.RemoveEventListener(BattleArenaGradeScrollItem.BattleArenaGradeScrollItemOnClick, BattleArenaGradeScrollItemOnClick);
                mStageInfoScrollRect = null;
            }

            if (mCloseBtn != null)
            {
                mCloseBtn.onClick.RemoveListener(OnCloseBtnClick);
                mCloseBtn = null;
            }

            mMyStageBtn = null;

            base.OnDestroy();
        }
        /// <summary>
        /// 客户端点击领奖按钮出发选中段位消息
        /// </summary>
        public void SelectGrade(Grade curGrade)
        {
            // Selects the grade list entry whose AGrade equals curGrade, as if it had been
            // clicked. If there is no data or no match, nothing happens.
            if (mStageInfoScrollRect != null)
            {
                System.Collections.ArrayList objs = mStageInfoScrollRect.ObjectData;
                if (objs != null)
                {
                    for (int i = 0; i < objs.Count; i++)
                    {
                        ArenaGrade tmpAGrade = objs[i] as ArenaGrade;
                        if (tmpAGrade != null)
                        {
                            if (tmpAGrade.AGrade == curGrade)
                            {
                                ChooseSelectedArenaGrade(tmpAGrade);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 刷新段位奖励数据
        /// </summary>
        public void FreshAwardUIData(Grade curGrade, List<AwardItemData> awards)
        {
            // The icon sprite and the label use one key: the prefix plus the grade value minus
            // one, so grade 3 uses index 2.
            string ss = API.StringHelper.StringBuilder("UI_BattleArena_Rank_", ((int)curGrade - 1));
            if (mImgStage != null)
            {
                mImgStage.ChangeSprite(ss);
            }
            
            if (mImgStageTxt != null)
            {
                mImgStageTxt.text = API.Text.GetUIString(ss);
            }
            
            // A null award list leaves the previous rewards on screen, while the icon and name
            // still change.
            if (mAwardScrollRect != null && awards != null)
            {
                mAwardScrollRect.SetObjectsToFill(new System.Collections.ArrayList(awards));
                mAwardScrollRect.RefillCells();
            }
        }
        /// <summary>
        /// 刷新界面列表数据
        /// </summary>
        public void FreshArenaRankUIData(List<ArenaPlayerData> playerData, int offset)
        {
            // A null list is ignored completely, including the state of the my-stage button.
            if (playerData == null)
            {
                return;
            }
            // Resets the page counter from the rows now held. 25 rows gives 25 / 10 - 1 = 1, so
            // page 2 is requested once index 20 is reported. Fewer than 10 rows gives -1, so any
            // index triggers a request for page 0.
            mQueryPage = playerData.Count / 10 - 1;
            string roleName = API.Role.Name;
            if (mBattleArenaStageScrollRect != null)
            {
                // A positive offset sets the new data and refreshes the existing cells. Otherwise
                // the cells are cleared and refilled.
                if (offset > 0)
                {
                    mBattleArenaStageScrollRect.SetObjectsToFill(new System.Collections.ArrayList(playerData));
                    mBattleArenaStageScrollRect.RefreshCells();
                }
                else
                {
                    mBattleArenaStageScrollRect.ClearCells();
                    mBattleArenaStageScrollRect.SetObjectsToFill(new System.Collections.ArrayList(playerData));
                    mBattleArenaStageScrollRect.RefillCells();
                }
                // Searches for the local player by name; if several rows match, the last one wins.
                // With no match the my-stage button is disabled, so OnMyStageBtn cannot be
                // pressed.
                int selfIndex = -1;
                for (int i = 0; i < playerData.Count; i++)
                {
                    ArenaPlayerData tmpData = playerData[i];

                    if (tmpData != null)
                    {
                        if (tmpData.PlayerName.Equals(roleName))
                        {
                            selfIndex = i;
                        }
                    }
                }
                if (mMyStageBtn != null)
                {
                    if (selfIndex != -1)
                    {
                        mMyStageBtn.interactable = true;
                    }
                    else
                    {
                        mMyStageBtn.interactable = false;
                    }
                }
            }
        }
        /// <summary>
        /// 点击头像查看文本
        /// </summary>
        private void ItemHeadClick(BubbleEventBase bEvent)
        {
            // Head clicks from ranking cells are passed upward unchanged.
            DispatchEvent(bEvent);
        }
        /// <summary>
        /// 滑动自动请求更多数据
        /// </summary>
        private void DragNewEndItem(int newItemIndex)
        {
            // Fires only when the reported index reaches the first row of the page after
            // mQueryPage: with mQueryPage at 0, index 10 requests page 1. The counter is raised
            // before dispatch, so later reports wait for the next threshold, 20, instead of
            // repeating the request.
            if (newItemIndex >= (10 * (mQueryPage + 1)))
            {
                mQueryPage++;
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddInt(mQueryPage);
                BubbleEvent evt = new BubbleEvent(RequestNewPageDataEvent, varStore);
                    
                DispatchEvent(evt);
            }
        }

        private void OnMyStageBtn()
        {
            // Stays 0 if the local player's name is not found. Otherwise the last matching row
            // wins.
            int selfIndex = 0;
            string roleName = API.Role.Name;
            if (mBattleArenaStageScrollRect != null)
            {
                System.Collections.ArrayList objs = mBattleArenaStageScrollRect.ObjectData;
                if (objs != null)
                {
                    for (int i = 0; i < objs.Count; i++)
                    {
                        ArenaPlayerData tmpData = objs[i] as ArenaPlayerData;

                        if (tmpData != null)
                        {
                            if (tmpData.PlayerName.Equals(roleName))
                            {
                                selfIndex = i;
                            }
                        }
                    }
                    // For example, 30 rows with the player at index 12 gives 30 - 12 - 3 = 15 for
                    // RefillCellsFromEnd. The value is negative when the player is in one of the
                    // last two rows.
                    int offset = objs.Count - selfIndex - 3;
                    mBattleArenaStageScrollRect.RefillCellsFromEnd(offset);
                }
            }
        }

        private void BattleArenaGradeScrollItemOnClick(BubbleEventBase bEvent)
        {
            BubbleEvent evt = bEvent as BubbleEvent;
            if (evt != null)
            {
                if (evt.data != null)
                {
                    // The grade cell's payload holds the ArenaGrade as object 0. Any other payload
                    // is ignored.
                    ArenaGrade tmpAGrade = evt.data.GetObject(0) as ArenaGrade;
                    if (tmpAGrade != null)
                    {
                        ChooseSelectedArenaGrade(tmpAGrade);
                    }
                }
            }
        }

        private void ChooseSelectedArenaGrade(ArenaGrade aGrade)
        {
            // Choosing the grade that is already selected does nothing, so the event is not raised
            // twice.
            if (mStageInfoScrollRect.SelectedIndex != aGrade.Index)
            {
                if (mBattleArenaStageScrollRect != null)
                {
                    // The ranking cells are cleared before the event is raised, so rows from the
                    // old grade are gone until new rows are supplied.
                    mBattleArenaStageScrollRect.ClearCells();
                }

                mStageInfoScrollRect.SelectedIndex = aGrade.Index;
                // Redraws the grade cells so they can show the new SelectedIndex.
                mStageInfoScrollRect.RefreshCells();
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddObject(aGrade);
                BubbleEvent evt = new BubbleEvent(ChooseSelectedArenaGradeEvent, varStore);
                DispatchEvent(evt);
            }
        }
        /// <summary>
        /// 关闭按钮事件
        /// </summary>
        private void OnCloseBtnClick()
        {
            BubbleEvent evt = new BubbleEvent(OnClickBtnEvent);
            DispatchEvent(evt);
        }
    }
}
