/*
 * Shows the player level-up popup: the role's portrait and frame, the new level, and a before and
 * after value for each of four stats. OnStart collects the before and after texts of each
 * PropChange child and plays the level-up sound, so the sound comes from setup rather than from
 * OnShow. OnShow refreshes the head and, only when the PlayerLvlUpPanelService state is running,
 * fetches the prop packs for the previous and current levels and passes them to ShowProp. The mask
 * button closes the panel.
 */
using System.Collections.Generic;
using UnityEngine;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using UnityEngine.Events;
using Civilization.GameLogic.Service;
using Civilization.Core.Event;
using UnityEngine.UI.Extends;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;

namespace Civilization.GameLogic.UI
{
    public class PlayerLvlUpPanel : IPanel
    {
        private Transform mPropChangeTrans;
        /// <summary>
        /// Parallel lists indexed by row: entry i belongs to child Prop(i+1). ShowProp writes rows
        /// 0 to 3 as the grid, army, part-city and extra-city counts.
        /// </summary>
        private List<CText> mPropBeforeText = new List<CText>();
        private List<CText> mPropAfterText = new List<CText>();
        private CButton mMaskClsButton;
        private CText mUpgradeText;
        private CImage mHeadIcon;
        private CImage mHeadFrame;
        public PlayerLvlUpPanel() : base("PlayerLvlUpPanel", true)
        {
        }

        public override void OnStart()
        {
            mMaskClsButton = GetChild<CButton>("Mask");
            mMaskClsButton.onClick.AddListener(OnClickClose);
            mHeadIcon = this.GetChild<CImage>("UI/PlayerHead/PlayerIcon");
            mHeadFrame = this.GetChild<CImage>("UI/imgHeadFrame");
            mUpgradeText = GetChild<CText>("UI/UpGrade");
            mPropChangeTrans = this.GetChild<Transform>("UI/PropChange");
            
            // Rows are looked up by the paths Prop1 to PropN, so each child under PropChange must
            // follow that naming and hold both value texts.
            for (int i = 1; i <= mPropChangeTrans.childCount; ++i)
            {
                mPropBeforeText.Add(this.GetChild<CText>(API.StringHelper.StringBuilder("UI/PropChange/Prop", i.ToString(), "/textBeforeValue")));
                mPropAfterText.Add(this.GetChild<CText>(API.StringHelper.StringBuilder("UI/PropChange/Prop", i.ToString(), "/textAfterValue")));
            }
           
            API.Sound.PlayUIAudio("UI_PlayerLvlUp");
        }

        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow();
            SetHeadIcon();
            if (API.UIService.StateRunning<PlayerLvlUpPanelService>())
            {
                var playerLvlService = API.UIService.Get<PlayerLvlUpPanelService>();
                // The previous level's pack is fetched with Level - 1, so at level 1 this asks for
                // level 0.
                Dictionary<string, float> beforeProp = playerLvlService.GetPropPack(API.Role.Level - 1);
                Dictionary<string, float> afterProp = playerLvlService.GetPropPack(API.Role.Level);
                ShowProp(API.Role.Level, beforeProp, afterProp);
            }
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        public override void OnDestroy()
        {
            if (mPropBeforeText != null)
            {
                mPropBeforeText.Clear();
            }
            if (mPropAfterText != null)
            {
                mPropAfterText.Clear();
            }

            if (mMaskClsButton != null)
            {
                mMaskClsButton.onClick.RemoveListener(OnClickClose);
            }
            base.OnDestroy();
        }

        void OnClickClose()
        {
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }

        //可能会动态改变
        public void SetHeadIcon()
        {
            API.UITools.SetPortrait(mHeadIcon, API.Role.RoleIconID);
            API.UITools.SetHeadFrame(mHeadFrame, API.Role.HeadFrame, 170f);
        }

        /// <summary>
        /// Overwrites only the before value of row 1 with the given count. It needs at least two
        /// rows, and a later ShowProp call replaces the value.
        /// </summary>
        public void ShowArmyMaxCount(int armyMaxCount)
        {
            if (mPropBeforeText != null && mPropBeforeText.Count > 1)
            {
                mPropBeforeText[1].text = armyMaxCount.ToString();
            }
        }

        /// <summary>
        /// Sets the level title even when a pack is missing, then fills the rows only if both text
        /// lists cover every PropChange child.
        /// </summary>
        public void ShowProp(int level, Dictionary<string, float> beforeProp, Dictionary<string, float> afterProp)
        {
           mUpgradeText.text = API.Text.GetUIString("UILevelUp", level.ToString());
            if (beforeProp == null || afterProp == null) { return; }
            if (mPropBeforeText == null || mPropAfterText == null) { return; }
            if (mPropBeforeText.Count < mPropChangeTrans.childCount || mPropAfterText.Count < mPropChangeTrans.childCount) { return; }
            float addGridAmount = 0f;
            float addCreateArmyCount = 0f;
            float addPartCityCount = 0f;
            float addExtraCityCount = 0f;

            // Each key and its Add variant share one row; if both appear, whichever is enumerated
            // last sets both the text and the increment. Keys not listed here leave their row's
            // after text as it was.
            foreach (var kv in afterProp)
            {
                float val = kv.Value;
                switch (kv.Key)
                {
                    case "GridMaxAmount":
                    case "GridMaxAmountAdd":
                        mPropAfterText[0].text = API.StringHelper.StringBuilder("+", val.ToString());
                        addGridAmount = val;
                        break;
                    case "CreateArmyMaxCounts":
                        mPropAfterText[1].text = API.StringHelper.StringBuilder("+", val.ToString());
                        addCreateArmyCount = val;
                        break;
                    case "PartCityMaxCounts":
                    case "PartCityMaxCountsAdd":
                        mPropAfterText[2].text = API.StringHelper.StringBuilder("+", val.ToString());
                        addPartCityCount = val;
                        break;
                    case "ExtraCityMaxCounts":
                    case "ExtraCityMaxCountsAdd":
                        mPropAfterText[3].text = API.StringHelper.StringBuilder("+", val.ToString());
                        addExtraCityCount = val;
                        break;
                    default:
                        break;
                }
            }

            // Before values are the role's current stat minus the increment found above. Example:
            // GridMaxAmount 120 with an increment of 20 shows 100 before and +20 after. A stat
            // with no key subtracts 0 and shows its full current value.
            mPropBeforeText[0].text = (API.Role.GridMaxAmount - addGridAmount).ToString();
            mPropBeforeText[1].text = (API.Role.CreateArmyMaxCount - addCreateArmyCount).ToString();
            mPropBeforeText[2].text = (API.Role.PartCityMaxCount - addPartCityCount).ToString();
            mPropBeforeText[3].text = (API.Role.ExtraCityMaxCount - addExtraCityCount).ToString();
        }
    }
}
