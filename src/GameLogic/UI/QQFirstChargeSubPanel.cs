/*
 * Shows the first-recharge novice reward for the first DBlueJewelModuleSer entry as a horizontal
 * row of item cells, plus a claim button whose state follows the role property
 * BJIsDrawNewGiftForQQ. OnStart resolves the child widgets and binds two role properties to
 * UpdateUI, so the panel redraws whenever either property changes; Open redraws it again each time
 * the panel is shown. The claim button grants nothing here: it bubbles
 * QQWelfarePanel.QQNewHandDrawEvent up to the parent panel. OnDestroy removes the click listener
 * and the property bindings that OnStart added.
 */
using Civilization.Core.Event;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Launch.Event;
namespace Civilization.GameLogic.UI
{
    public class QQFirstChargeSubPanel:ISubUI
    {
        CRawImage mBgRawImage;
        LoopHorizontalScrollRect itemRewardScroll;
        CButton mObtainRewardBtn;
        CText mObtainRewardTxt;
        /// <summary>
        /// The GameObject goes straight to the ISubUI base; all child lookups wait until OnStart.
        /// </summary>
        public QQFirstChargeSubPanel(GameObject go):base(go)
        {
		
        }
        public override void OnStart()
        {
            base.OnStart();
            // Widgets are found by hierarchy path, and each null check below lets the panel run on
            // a prefab that lacks that child.
            mBgRawImage = GetChild<CRawImage>("FrameBg/CRightFireRawImage");
            if (mBgRawImage != null)
            {
                API.UITools.SetRawImage(mBgRawImage, ResourceDefine.ChinaActivityTexPath,
                    "ActivityBackground", "default");
            }
            itemRewardScroll = GetChild<LoopHorizontalScrollRect>("ItemScroll");
            if (itemRewardScroll != null)
            {
                // Every reward item in the scroll is drawn by a PropItemCellClass cell.
                itemRewardScroll.SetCellClass<PropItemCellClass>();
            }
            mObtainRewardBtn = GetChild<CButton>("BtnGet");
            if (mObtainRewardBtn != null){
                mObtainRewardBtn.onClick.AddListener(OnClickObtainReward);
            }
            mObtainRewardTxt = GetChild<CText>("BtnGet/Text");
            // Both properties trigger a full redraw, so the button text and state change as soon
            // as the claim is recorded, with no need to reopen the panel.
            API.Role.BindProp("BJ_IsDrawNewGiftForQQ", UpdateUI);
            API.Role.BindProp("BJ_CurDrawTimeForQQ", UpdateUI);
        }
        
        public override void Open(VarStore store)
        {
            base.Open(store);
            UpdateUI();
        }
        public void UpdateUI()
        {
            ShowRewards();
        }

        /// <summary>
        /// Returns with nothing changed when the serializer is missing. The reward row is filled
        /// only if the first entry exists and its PlayerLevelGift is non-null, but the row itself
        /// comes from NewHandAwardIdForQQ.
        /// </summary>
        private void ShowRewards()
        {
            DBlueJewelModuleSer mSer = API.Serial.GetXmlSerializer<DBlueJewelModuleSer>();
            if (null == mSer)
                return;
            var _data = new System.Collections.Generic.List<BDPlayerLvCellData>();
            var bluejewel = mSer.GetData();
            if (null != bluejewel && bluejewel.Length > 0 && null != bluejewel[0].PlayerLevelGift)
            {
                string noviceReward = bluejewel[0].NewHandAwardIdForQQ;
                // If the id resolves to no list, the scroll keeps whatever cells it already
                // showed.
                var rewards = DSerMgr.Ins.GetRewardItemInfoList(noviceReward);
                if (null != rewards)
                {
                    // Clearing before the fill stops repeated refreshes from stacking old items
                    // under new ones.
                    itemRewardScroll.ClearCells();
                    itemRewardScroll.SetObjectsToFill(new System.Collections.ArrayList(rewards));
                    itemRewardScroll.RefreshCells();
                }
            }
            // Only the value 1 disables the button. For example, 0 gives an enabled button
            // labelled UI_BattleArena_12, and 1 gives a disabled one labelled UI_Activity_03.
            var Interactable = (1 == API.Role.BJIsDrawNewGiftForQQ ? false : true);
            mObtainRewardBtn.interactable = Interactable;
            mObtainRewardTxt.text = API.Text.GetUIString(Interactable? "UI_BattleArena_12": "UI_Activity_03");
        }

        /// <summary>
        /// Each unbind must pass the same UpdateUI delegate that OnStart bound, or the role
        /// properties would keep calling into a destroyed panel.
        /// </summary>
        public override void OnDestroy()
        {
            if (itemRewardScroll != null)
            {
                itemRewardScroll.ClearCells();
                itemRewardScroll.RemoveEventListeners();
                itemRewardScroll = null;
            }
            if (mObtainRewardBtn != null)
            {
                mObtainRewardBtn.onClick.RemoveListener(OnClickObtainReward);
            }
            API.Role.UnBindProp("BJ_IsDrawNewGiftForQQ", UpdateUI);
            API.Role.UnBindProp("BJ_CurDrawTimeForQQ", UpdateUI);
            base.OnDestroy();
        }

        /// <summary>
        /// Resolves the same novice reward list that ShowRewards uses, shows it in the common award
        /// panel, then sends OnCommitTaskSuccess with no payload.
        /// </summary>
        void AwardGiftForQQ()
        {
            DBlueJewelModuleSer mSer = API.Serial.GetXmlSerializer<DBlueJewelModuleSer>();
            var bluejewel = mSer.GetData();
            if (null != bluejewel && bluejewel.Length > 0 && null != bluejewel[0].PlayerLevelGift)
            {
                string noviceReward = bluejewel[0].NewHandAwardIdForQQ;
                var rewards = DSerMgr.Ins.GetRewardItemInfoList(noviceReward);
                API.CommonUI.ShowAwardPanel(rewards);
                API.Event.Send(Launch.Event.EventDefine.OnCommitTaskSuccess, null);
            }
        }
        /// <summary>
        /// Sends a null payload; the parent that receives QQNewHandDrawEvent decides what to do
        /// with it.
        /// </summary>
        void OnClickObtainReward()
        {
            DispatchEvent(new BubbleEvent(QQWelfarePanel.QQNewHandDrawEvent, null));
        }
    }
}
