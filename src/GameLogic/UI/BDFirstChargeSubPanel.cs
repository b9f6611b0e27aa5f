/*
 * Shows the first-charge reward page. OnStart finds its background, reward strip, three action
 * buttons and claim button. It wires their clicks and binds UpdateUI to seven BJ_ role properties.
 * Open and every change to a bound property rerun ShowRewards. ShowRewards fills the strip from
 * the first DBlueJewelModuleSer entry and sets the claim button's state and label. The button
 * handlers only bubble BDWelfarePanel event IDs with no payload, and OnDestroy removes the
 * listeners and bindings that OnStart added.
 */
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Lanuch.Serializer;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// The widgets that ShowRewards uses are looked up only in OnStart, so OnStart has to run
    /// before Open or UpdateUI touch them.
    /// </summary>
    public class BDFirstChargeSubPanel : ISubUI
    {
        private CRawImage mBgRawImage;
        private LoopHorizontalScrollRect itemRewardScroll;
        //按钮
        private CButton mUnlockDiamondBtn;
        private CButton mUnlockAnnualDiamondBtn;
        private CButton mOpenBJWebBtn;
        private CButton mObtainRewardBtn;
        private CText mObtainRewardTxt;

        public BDFirstChargeSubPanel(GameObject go) : base(go)
        {

        }

        public override void OnStart()
        {
            base.OnStart();
            // Each widget lookup in this method is null-checked before use, so a prefab missing
            // that child skips its wiring instead of stopping OnStart partway.
            mBgRawImage = GetChild<CRawImage>("FrameBg/CRightFireRawImage");
            if (mBgRawImage != null)
            {
                API.UITools.SetRawImage(mBgRawImage, ResourceDefine.BackgroundPath, "SevenBg", "default", false, null);
            }

            //首赠奖励
            itemRewardScroll = GetChild<LoopHorizontalScrollRect>("LoopHorizontalScrollRect");
            if (itemRewardScroll != null)
            {
                // ShowRewards fills the strip with one ItemInfo per cell, and each cell is a
                // PropItemCellClass.
                itemRewardScroll.SetCellClass<PropItemCellClass>();
            }

            //按钮
            mUnlockDiamondBtn = GetChild<CButton>("UnlockDiamond");
            if (mUnlockDiamondBtn != null)
            {
                mUnlockDiamondBtn.onClick.AddListener(OnClickUnlockDiamond);
            }
            mUnlockAnnualDiamondBtn = GetChild<CButton>("UnlockAnnualDiamond");
            if (mUnlockAnnualDiamondBtn != null)
            {
                mUnlockAnnualDiamondBtn.onClick.AddListener(OnClickUnlockAnnualDiamond);
            }
            mOpenBJWebBtn = GetChild<CButton>("OpenWeb");
            if (mOpenBJWebBtn != null)
            {
                mOpenBJWebBtn.onClick.AddListener(OnOpenBlueDiamondWeb);
            }
            mObtainRewardBtn = GetChild<CButton>("BtnGet");
            if (mObtainRewardBtn != null)
            {
                mObtainRewardBtn.onClick.AddListener(OnClickObtainReward);
            }
            // Child text of the claim button; ShowRewards changes its string whenever it changes
            // the button's interactable state.
            mObtainRewardTxt = GetChild<CText>("BtnGet/Text");

            // Any change to these seven role properties reruns UpdateUI. OnDestroy unbinds the
            // same names with the same handler, so the two lists must stay in step or a binding
            // outlives the panel.
            API.Role.BindProp("BJ_IsDrawNewGift", UpdateUI);
            API.Role.BindProp("BJ_Type", UpdateUI);
            API.Role.BindProp("BJ_Level", UpdateUI);
            API.Role.BindProp("BJ_IsYear", UpdateUI);
            API.Role.BindProp("BJ_CurDrawTime", UpdateUI);
            API.Role.BindProp("BJ_CurDrawTime1", UpdateUI);
            API.Role.BindProp("BJ_CurDrawTime2", UpdateUI);

        }
        public override void Open(VarStore store)
        {
            base.Open(store);
            // Refreshes at once instead of waiting for a bound property to change.
            UpdateUI();
        }

        public void UpdateUI()
        {
            ShowRewards();
        }

        private void ShowRewards()
        {
            //新手奖励
            var ser = API.Serial.GetXmlSerializer<DBlueJewelModuleSer>();
            // Without the serializer the method returns before the button section too, so the
            // claim button keeps whatever state it had.
            if (ser == null)
                return;
            DBlueJewelModuleInfo[] infolist = ser.GetData();
            if (infolist != null && infolist.Length > 0)
            {
                // Only the first config entry is read. The strip is refilled only when that
                // entry's PlayerLevelGift is non-null and the lookup for its NewHandAwardId
                // returns a list.
                if (infolist[0].PlayerLevelGift != null)
                {
                    string newGiftID = infolist[0].NewHandAwardId;

                    List<ItemInfo> newbieItemList = DSerMgr.Ins.GetRewardItemInfoList(newGiftID);
                    if (newbieItemList != null)
                    {
                        // Clears existing cells before the new list is set, so each refresh starts
                        // from an empty strip.
                        itemRewardScroll.ClearCells(false);
                        itemRewardScroll.SetObjectsToFill(new ArrayList(newbieItemList));
                        itemRewardScroll.RefreshCells();
                    }

                }

            }

            // Claiming needs both BjType and BJLevel above zero. Example: BjType 1, BJLevel 2 and
            // BJIsDrawNewGift 0 give an enabled button labelled UI_BattleArena_12. With
            // BJIsDrawNewGift 1 the button is disabled and shows UI_Activity_03.
            if (API.Role.BjType > 0 && API.Role.BJLevel > 0)
            {
                bool isBtnActive = API.Role.BJIsDrawNewGift == 1 ? false : true;
                mObtainRewardBtn.interactable = isBtnActive;
                mObtainRewardTxt.text = API.Text.GetUIString(isBtnActive ? "UI_BattleArena_12" : "UI_Activity_03");
            }
            else
            {
                // With either value at zero or below, the button is disabled whatever
                // BJIsDrawNewGift holds, and it keeps the UI_BattleArena_12 label.
                mObtainRewardBtn.interactable = false;
                mObtainRewardTxt.text = API.Text.GetUIString("UI_BattleArena_12");
            }
        }

        public override void OnDestroy()
        {
            if (itemRewardScroll != null)
            {
                // Clears the cells and removes the strip's listeners before dropping the
                // reference.
                itemRewardScroll.ClearCells(false);
                itemRewardScroll.RemoveEventListeners();
                itemRewardScroll = null;
            }

            if (mUnlockDiamondBtn != null)
            {
                mUnlockDiamondBtn.onClick.RemoveListener(OnClickUnlockDiamond);
            }
            if (mUnlockAnnualDiamondBtn != null)
            {
                mUnlockAnnualDiamondBtn.onClick.RemoveListener(OnClickUnlockAnnualDiamond);
            }
            if (mOpenBJWebBtn != null)
            {
                mOpenBJWebBtn.onClick.RemoveListener(OnOpenBlueDiamondWeb);
            }
            if (mObtainRewardBtn != null)
            {
                mObtainRewardBtn.onClick.RemoveListener(OnClickObtainReward);
            }
            API.Role.UnBindProp("BJ_IsDrawNewGift", UpdateUI);
            API.Role.UnBindProp("BJ_Type", UpdateUI);
            API.Role.UnBindProp("BJ_Level", UpdateUI);
            API.Role.UnBindProp("BJ_IsYear", UpdateUI);
            API.Role.UnBindProp("BJ_CurDrawTime", UpdateUI);
            API.Role.UnBindProp("BJ_CurDrawTime1", UpdateUI);
            API.Role.UnBindProp("BJ_CurDrawTime2", UpdateUI);
            base.OnDestroy();
        }

        private void OnClickUnlockDiamond()
        {
            // Every button handler here bubbles a BDWelfarePanel event ID with a null payload and
            // does nothing else itself.
            DispatchEvent(new Launch.Event.BubbleEvent(BDWelfarePanel.UnlockNormalBlueDiamond, null));
        }
        private void OnClickUnlockAnnualDiamond()
        {
            DispatchEvent(new Launch.Event.BubbleEvent(BDWelfarePanel.UnlockAnnualBlueDiamond, null));
        }

        private void OnOpenBlueDiamondWeb()
        {
            DispatchEvent(new Launch.Event.BubbleEvent(BDWelfarePanel.OpenBlueDiamondWeb, null));
        }

        private void OnClickObtainReward()
        {
            DispatchEvent(new Launch.Event.BubbleEvent(BDWelfarePanel.ObtainNewPlayerReward, null));
        }
    }
}
