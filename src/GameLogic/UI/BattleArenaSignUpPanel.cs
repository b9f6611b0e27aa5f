/*
 * A battle arena sign-up panel that shows the player's grade, rank and score above a scrolling
 * list of armies. It does not act on its buttons itself; each click becomes a bubbling event for
 * an outer handler. OnStart finds the widgets and attaches listeners. OnShow reads grade, rank,
 * score and the army list from a VarStore in that fixed order, and OnDestroy detaches what OnStart
 * attached. Army cell clicks are passed upward unchanged. RefreshArmyUI and RefreshArmyData let
 * the owner redraw or replace the list after the panel is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using System.Collections;
using System.Collections.Generic;
using Civilization;
using Civilization.GameLogic;
using Civilization.Core.Interface;
using Civilization.Launch.Event;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Model;
using Civilization.Core.Var;
using Civilization.GameLogic.Delegate;

namespace Civilization.GameLogic.UI
{
    public class BattleArenaSignUpPanel : IPanel
    {
        /// <summary>
        /// Raised by the confirm button with no payload.
        /// </summary>
        public const int CONFIRM_SIGN_UP = 10001;//点击确认报名按钮
        /// <summary>
        /// Raised by the BtnAdjust button with no payload.
        /// </summary>
        public const int BtnAdjustOnClickEvent = 10002;

        private CButton mClose;

        private CText mTxtStage;
        private CText mTxtRank;
        private CText mTxtScore;
        private CButton mAdjustBtn;
        private CButton mSureBtn;
        private CButton mBtnAdjustBtn;
        private LoopVerticalScrollRect mArmyScrollRect;
        private RawImage mBgTex;
        private RawImage mBgMask;

        public BattleArenaSignUpPanel()
            : base("BattleArenaSignUpPanel", true)
        {
        }

        public override void OnStart()
        {
            base.OnStart();

            mBgTex = GetChild<RawImage>("BG");
            if (mBgTex != null)
            {
                // The backdrop and its mask are both loaded from the same background path and
                // name.
                API.UITools.SetRawImage(mBgTex, ResourceDefine.BackgroundPath, ViewData.Background_Path, "default", false, null);
            }
            mBgMask = GetChild<RawImage>("Mask");
            if (mBgMask != null)
            {
                API.UITools.SetRawImage(mBgMask, ResourceDefine.BackgroundPath, ViewData.Background_Path, "default", false, null);
            }

            mClose = GetChild<CButton>("Close");
            if (mClose != null)
            {
                mClose.onClick.AddListener(CloseBtnClick);
            }

            mTxtStage = GetChild<CText>("TopInfo/txtStage");
            mTxtRank = GetChild<CText>("TopInfo/txtRank");
            mTxtScore = GetChild<CText>("TopInfo/txtScore");
            mAdjustBtn = GetChild<CButton>("BtnAdjust");
            mSureBtn = GetChild<CButton>("BtnSure");

            if (mSureBtn != null)
            {
                mSureBtn.onClick.AddListener(ConfirmSignUp);
            }

            mArmyScrollRect = GetChild<LoopVerticalScrollRect>("LoopVerticalScrollRect");

            if (mArmyScrollRect != null)
            {
                // Cells are created as ArenaSignArmyItemCell. Their ARMYCLICKEVENT is caught on
                // the scroll rect and sent on by OnChooseArmyHandler.
                mArmyScrollRect.SetCellClass<ArenaSignArmyItemCell>();
                mArmyScrollRect.AddEventListener(ArenaSignArmyItemCell.ARMYCLICKEVENT, OnChooseArmyHandler);
            }

            // Resolves the same BtnAdjust child as mAdjustBtn. This field is the one that holds
            // the click listener and is unhooked in OnDestroy.
            mBtnAdjustBtn = GetChild<CButton>("BtnAdjust");
            if (mBtnAdjustBtn != null)
            {
                mBtnAdjustBtn.onClick.AddListener(BtnAdjustOnClick);
            }
        }

        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow(varStore);

            // With no VarStore, the labels and the list keep what they showed before.
            if (varStore != null)
            {
                // Rewinds the store so the reads start at the front: grade, rank and score as
                // ints, then the army list as an object. Callers must write the values in exactly
                // that order.
                varStore.Position = 0;
                Grade grade = (Grade)varStore.GetInt();
                int rank = varStore.GetInt();
                int score = varStore.GetInt();
                var datas = varStore.GetObject() as List<ArenaArmyItemCellData>;
                if (mTxtStage != null)
                {
                    // The grade key is built from the prefix and the grade value minus one, so
                    // grade 1 gives index 0. That key's text is then placed into
                    // UI_BattleArena_35.
                    string ss = API.StringHelper.StringBuilder("UI_BattleArena_Rank_", ((int)grade - 1));
                    string stage = API.Text.GetUIString(ss);
                    mTxtStage.text = API.Text.GetUIString("UI_BattleArena_35", stage);
                }

                if (mTxtRank != null)
                {
                    // -1 is a sentinel value: the BattleArenaPanel003 text is shown in place of a
                    // number.
                    if (rank == -1)
                    {
                        string noStage = API.Text.GetUIString("BattleArenaPanel003");
                        mTxtRank.text = API.Text.GetUIString("UI_BattleArena_36", noStage);
                    }
                    else
                    {
                        mTxtRank.text = API.Text.GetUIString("UI_BattleArena_36", rank);
                    }
                }

                if (mTxtScore != null)
                {
                    mTxtScore.text = API.Text.GetUIString("UI_BattleArena_37", score);
                }

                if (mArmyScrollRect != null)
                {
                    // The army list must be non-null here, because the ArrayList constructor
                    // rejects null. The list is copied before it is handed to the scroll rect.
                    mArmyScrollRect.SetObjectsToFill(new System.Collections.ArrayList(datas));
                    mArmyScrollRect.RefillCells();
                }
            }
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        /// <summary>
        /// Removes each listener OnStart added before the base teardown runs. mBgTex and mBgMask
        /// are left as they are.
        /// </summary>
        public override void OnDestroy()
        {
            if (mClose != null)
            {
                mClose.onClick.RemoveListener(CloseBtnClick);
                mClose = null;
            }

            mTxtStage = null;
            mTxtRank = null;
            mTxtScore = null;
            mAdjustBtn = null;
            if (mSureBtn != null)
            {
                mSureBtn.onClick.RemoveListener(ConfirmSignUp);
                mSureBtn = null;
            }

            mSureBtn = null;

            if (mArmyScrollRect != null)
            {
                mArmyScrollRect.RemoveEventListener(ArenaSignArmyItemCell.ARMYCLICKEVENT, OnChooseArmyHandler);
                mArmyScrollRect = null;
            }

            if (mBtnAdjustBtn != null)
            {
                mBtnAdjustBtn.onClick.RemoveListener(BtnAdjustOnClick);
                mBtnAdjustBtn = null;
            }

            base.OnDestroy();
        }

        /// <summary>
        /// Redraws the current cells using the data they already hold.
        /// </summary>
        public void RefreshArmyUI()
        {
            if (mArmyScrollRect != null)
            {
                mArmyScrollRect.RefreshCells();
            }
        }

        /// <summary>
        /// Replaces the whole list: the cells are cleared first, then the new objects are set and
        /// the cells rebuilt. The list is passed to the scroll rect without a null check.
        /// </summary>
        public void RefreshArmyData(System.Collections.ArrayList list)
        {
            if (mArmyScrollRect != null)
            {
                mArmyScrollRect.ClearCells();
                mArmyScrollRect.SetObjectsToFill(list);
                mArmyScrollRect.RefillCells();
            }
        }

        private void BtnAdjustOnClick()
        {
            BubbleEvent evt = new BubbleEvent(BtnAdjustOnClickEvent, null);
            DispatchEvent(evt);
        }

        /// <summary>
        /// Sends the army cell's event upward untouched, so its id and payload are the ones set by
        /// ArenaSignArmyItemCell.
        /// </summary>
        private void OnChooseArmyHandler(BubbleEventBase bEvent)
        {
            DispatchEvent(bEvent);
        }
        /// <summary>
        /// 参见按钮的点击事件
        /// </summary>
        private void ConfirmSignUp()
        {
            BubbleEvent evt = new BubbleEvent(CONFIRM_SIGN_UP, null);
            DispatchEvent(evt);
        }
        /// <summary>
        /// 关闭按钮
        /// </summary>
        private void CloseBtnClick()
        {
            // Closing is left to whoever handles UIEVENT_CLOSE; the panel does not hide itself.
            BubbleEvent evt = new BubbleEvent(DispatchEventDefine.UIEVENT_CLOSE, null);
            DispatchEvent(evt);
        }
    }
}
