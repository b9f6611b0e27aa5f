/*
 * Shows the alliance's current and next nation-building stage, lists of conditions and rewards,
 * and a palette for choosing a nation colour, and turns button presses into UI events for whoever
 * listens to the panel. OnStart looks up each widget by its hierarchy path and wires the buttons.
 * OnShow calls UpdateUI, which first dispatches AFTER_SHOW_PANEL and then fills the stage texts
 * and icons from the role's GuildState and AllianceService. The list contents come in through
 * DisplayCondtions and DisplayRewards, OnShowPalette fills the colour list, and OnChoseClr marks
 * the picked colour. Building and colour confirmation are only dispatched, as ON_CLICK_BUILD and
 * ON_CHOOSE_CONFIRM_CLR, and EnableBuildBtn lets the listener lock the build button.
 */
using Civilization.Core.Event;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Scene;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.Define;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Launch.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Civilization.Lanuch.Serializer;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class AllianceBuildNation : IPanel
    {
        /// <summary>
        /// Event ids this panel dispatches; listeners tell its requests apart by these values.
        /// </summary>
        public const int ON_CLICK_BUILD = 1001;
        public const int AFTER_SHOW_PANEL = 1003;
        public const int ON_CHOOSE_CONFIRM_CLR = 1010;
        /// <summary>
        /// Two loop scroll lists: this one holds reward cells and mRectCond holds condition cells.
        /// </summary>
        private LoopVerticalScrollRect mRectReward;
        private LoopVerticalScrollRect mRectCond;
        private Button mbtnClose;
        private Button mbtnPaletteClose;
        private Button mbtnBuildNation;
        private Button mbtnConfirm;
        private CText mtextBuildNation;
        private CText mRewardText;
        private CText mConditionText;
        private CText mCurrentStage;
        private CText mNextStage;
        private CText mAllianceName;
        private CText mNextState;
        private CText mTitle;
        private CImage mCurrentStateImage;
        private CImage mNextStateImage;
        private CImage mNationColorExampleImage;
        private RectTransform palettePanel;
        private LoopVerticalScrollRect paletteScroll;
        private RawImage mBg;
        private RawImage mBg2;

        public AllianceBuildNation() : base("AllianceBuildNation", true)
        {
        }
        public override void OnStart()
        {
			// Both backgrounds are null-checked, so either may be missing from the prefab; the
			// widgets looked up after them are used without a check.
			mBg = GetChild<RawImage>("UIFrame/Bg");
			if (mBg != null)
				API.UITools.SetRawImage(mBg, ResourceDefine.BackgroundPath, ViewData.Background_Path, "default", false, null);
			mBg2 = GetChild<RawImage>("PalettePanel/Frame/Bg");
			if (mBg2 != null)
				API.UITools.SetRawImage(mBg2, ResourceDefine.BackgroundPath, ViewData.Background_Path, "default", false, null);
			mbtnClose = GetChild<Button>("UIFrame/btnClose");
            mbtnClose.onClick.AddListener(OnClickBtnCloseHandler);
            mbtnPaletteClose = GetChild<Button>("PalettePanel/Frame/btnClose");
            mbtnPaletteClose.onClick.AddListener(OnClickPaletteBtnCloseHandler);
            mbtnBuildNation = GetChild<Button>("BuildNation/BtnBuild");
            mbtnBuildNation.onClick.AddListener(OnClickBtnBuildHandler);
            mbtnConfirm = GetChild<Button>("PalettePanel/ChooseColor/btnSure");
            mbtnConfirm.onClick.AddListener(OnConfirmClr);
            mtextBuildNation = GetChild<CText>("BuildNation/BtnBuild/Text");
            mRectCond = GetChild<LoopVerticalScrollRect>("BuildNation/Conditions/LoopVerticalScrollRect1");
            mRectReward = GetChild<LoopVerticalScrollRect>("BuildNation/Conditions/LoopVerticalScrollRect2");
            mRewardText = GetChild<CText>("BuildNation/Conditions/txtRewards");
            mConditionText = GetChild<CText>("BuildNation/Conditions/txtConditions");
            mCurrentStage = GetChild<CText>("AllianceInfo/txtNowStage");
            mNextStage = GetChild<CText>("AllianceInfo/txtNextStage");
            mAllianceName = GetChild<CText>("AllianceInfo/txtAllianceName");
            mNextState = GetChild<CText>("AllianceInfo/txtNext");
            mTitle = GetChild<CText>("UIFrame/CText");
            palettePanel = GetChild<RectTransform>("PalettePanel");
            paletteScroll = GetChild<LoopVerticalScrollRect>("PalettePanel/ChooseColor/ColorScroll");
            mCurrentStateImage = GetChild<CImage>("AllianceInfo/imgNowPic/imgState");
            mNextStateImage=GetChild<CImage>("AllianceInfo/imgNextPic/imgState");
            mNationColorExampleImage=GetChild<CImage>("PalettePanel/imgDemoBg/imgIcon");
        }
        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow();
            UpdateUI();
        }
        public void UpdateUI(VarStore varStore = null)
        {
            // Dispatched before any text is filled, so the listener can answer by pushing
            // conditions and rewards into the lists.
            DispatchEvent(new UIEvent(AFTER_SHOW_PANEL));
            // A GuildState above 1 selects the second set of strings for the title, button and
            // conditions header; states 0 and 1 share the first set.
            mTitle.text = API.Role.GuildState > 1 ? API.Text.GetUIString("AllianceNation020") : API.Text.GetUIString("AllianceNation003");
            mtextBuildNation.text = API.Role.GuildState > 1 ? API.Text.GetUIString("AllianceNation020") : API.Text.GetUIString("AllianceNation003");
            mConditionText.text = API.Role.GuildState > 1 ? API.Text.GetUIString("AllianceNation002") : API.Text.GetUIString("AllianceNation000");
            // When AllianceService is not running, the stage texts and icons keep whatever they
            // showed before.
            if (API.DataService.StateRunning<AllianceService>())
            {
                AllianceService s = API.DataService.Get<AllianceService>();
                // The reward line names stage GuildState + 1, or stage 2 when GuildState is below
                // 1.
                mRewardText.text = API.Text.GetUIString("AllianceNation009",s.GetGuildName(API.Role.GuildState < 1 ? 2 : API.Role.GuildState + 1));
                mAllianceName.text = API.StringHelper.StringBuilder(API.Role.GuildName, "[", s.GuildStateName, "]" );
                mCurrentStage.text = s.GuildStateName;
                // Next stage is GuildState + 1, held at GuildState from 6 upward and set to 2 from
                // 0. Example: 3 gives 4, 6 gives 6, 0 gives 2.
                int state = API.Role.GuildState+1;
                if(API.Role.GuildState>=6)
                {
                    state = API.Role.GuildState;
                }
                else if(API.Role.GuildState == 0)
                {
                    state = 2;
                }
                mNextStage.text = s.GetGuildName(state);
                // Only a GuildState of exactly 6 picks the other label for the next-stage caption.
                mNextState.text =API.Role.GuildState == 6?API.Text.GetUIString("AllianceNation261"):API.Text.GetUIString("AllianceNation260");
                // Both icons come from the state cast to GuildLevel, so each state value used here
                // must have an icon in AllianceBuildNationService.
                mCurrentStateImage.ChangeSprite(API.UIService.Get<AllianceBuildNationService>().GetBuildNationIcon((GuildLevel)API.Role.GuildState));
                mNextStateImage.ChangeSprite(API.UIService.Get<AllianceBuildNationService>().GetBuildNationIcon((GuildLevel)state));
            }
        }
        public override void OnHide()
        {
            base.OnHide();
        }
        public override void OnDestroy()
        {
            // The listener removal is keyed on mbtnClose alone, and that field is cleared here, so
            // a second call skips straight to base.OnDestroy.
            if (mbtnClose != null)
            {
                mbtnClose.onClick.RemoveListener(OnClickBtnCloseHandler);
                mbtnClose = null;
                mbtnBuildNation.onClick.RemoveListener(OnClickBtnBuildHandler);
                mbtnBuildNation = null;
                mbtnConfirm.onClick.RemoveListener(OnConfirmClr);
                mbtnConfirm = null;
            }
            base.OnDestroy();
        }
        /// <summary>
        /// Each call replaces the whole list: set the cell type, select the first row, clear the
        /// old cells, hand over a copy of the data and refill from index 0.
        /// </summary>
        public void DisplayCondtions(List<AllianceBuildNationService.AlliaNationCondition>  conditions)
        {
            mRectCond.SetCellClass<AllianceNationConditionCell>();
            mRectCond.SelectedIndex = 0;
            mRectCond.ClearCells(false);
            mRectCond.SetObjectsToFill(new ArrayList(conditions));
            mRectCond.RefillCells(0);
        }
        public void DisplayRewards(List<AllianceBuildNationService.RewardsData> rewards)
        {
            mRectReward.SetCellClass<AllianceNationRewardCell>();
            mRectReward.SelectedIndex = 0;
            mRectReward.ClearCells(false);
            mRectReward.SetObjectsToFill(new ArrayList(rewards));
            mRectReward.RefillCells(0);
        }

        public void OnShowPalette()
        {
            // The panel is shown before any check, so when the service is not running it opens
            // with its previous contents.
            palettePanel.gameObject.SetActive(true);
            NationColorSerializer clrTable = API.Serial.GetSerializer<NationColorSerializer>();
            var usedClr = API.DataService.Get<AllianceService>().NationUsedClr;
            List<AllianceBuildNationService.NationColorData> data = new List<AllianceBuildNationService.NationColorData>();
            if (!API.DataService.StateRunning<AllianceService>())
            {
                return;
            }
            AllianceService s = API.DataService.Get<AllianceService>();
            // Offers every colour id from 0 to clrTable.Count - 1 that is not a value in
            // NationUsedClr. Example: Count 5 with used values 1 and 3 lists ids 0, 2 and 4.
            for (int i = 0; i < clrTable.Count; i++)
            {
                if (usedClr.ContainsValue(i))
                    continue;
                AllianceBuildNationService.NationColorData clr = new AllianceBuildNationService.NationColorData();
                clr.id = i;

                clr.clr = s.GetAllianceClrByID(i);

                data.Add(clr);
            }
            paletteScroll.SetCellClass<ColorCell>();
            paletteScroll.SelectedIndex = 0;
            paletteScroll.ClearCells(false);
            paletteScroll.SetObjectsToFill(new ArrayList(data));
            paletteScroll.RefillCells(0);
        }
        private void OnClickBtnCloseHandler()
        {
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE));
        }
        public void OnClickPaletteBtnCloseHandler()
        {
            palettePanel.gameObject.SetActive(false);
        }

        private void OnClickBtnBuildHandler()
        {
            DispatchEvent(new UIEvent(ON_CLICK_BUILD));
        }

        private void OnConfirmClr()
        {
            DispatchEvent(new UIEvent(ON_CHOOSE_CONFIRM_CLR));
        }

        /// <summary>
        /// Palette cells are named by their colour id. The matching cell's "Chose" child is shown
        /// and all the others are hidden. A null choice changes nothing.
        /// </summary>
        public void OnChoseClr(AllianceBuildNationService.NationColorData d)
        {
            if (d == null)
            {
                return;
            }
            string name = d.id.ToString();
            // Each child under this content node must have a "Chose" child, or the loop fails on
            // the first one that lacks it.
            RectTransform begin = GetChild<RectTransform>("PalettePanel/ChooseColor/ColorScroll/Content");
            GameObject obj = null;
            for (int i = 0; i < begin.childCount; i++)
            {
                obj = begin.GetChild(i).gameObject;
                var chose = obj.transform.Find("Chose");
                if (obj.name.Equals(name))
                {
                    chose.gameObject.SetActive(true);
                }
                else
                {
                    chose.gameObject.SetActive(false);
                }

            }
            if (API.DataService.StateRunning<AllianceService>())
            {
                // The id is parsed back from the name string. The demo icon takes the colour the
                // service maps to that id.
                UnityEngine.Color color = API.DataService.Get<AllianceService>().GetAllianceClrByID(int.Parse(name));
                this.mNationColorExampleImage.color = color;
            }
        }
        public void EnableBuildBtn(bool enable)
        {
            // Only sets interactable. The listener decides when building is allowed.
            mbtnBuildNation.interactable = enable;
        }
    }
}
