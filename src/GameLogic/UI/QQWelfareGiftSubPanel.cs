/*
 * Shows the daily gift: the reward items for EverydayIdForQQ from the first DBlueJewelModuleSer
 * entry appear in a horizontal scroll, next to a claim button. The button is enabled by comparing
 * the server timestamp with the role's BJCurDrawTimeForQQ through API.Tools.CompareTime. OnStart
 * binds two role properties to UpdateUI, Open redraws on every show, and OnDestroy unbinds them. A
 * claim click bubbles QQWelfarePanel.QQDiaryRewardEvent to the parent. The drag handlers at the
 * end pass PointerEventData from slot 0 of a bubble event on to the item scroll.
 */
using Civilization.Core.Net;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Event;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Launch.Delegate;
namespace Civilization.GameLogic.UI
{
    public class QQWelfareGiftSubPanel : ISubUI
    {
        private CRawImage mBg;
        private LoopHorizontalScrollRect mNormalScroll;
        private CButton mObtainGift;
        private CText mObtainText;
        public QQWelfareGiftSubPanel(GameObject go) : base(go)
        {
		
        }
        /// <summary>
        /// Child widgets are found by path. Only the text widget is used later without a check, and
        /// ShowRewards also relies on the scroll and the button.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();
            mNormalScroll = GetChild<LoopHorizontalScrollRect>("ItemScroll");
            if (mNormalScroll != null)
            {
                mNormalScroll.SetCellClass<PropItemCellClass>();
            }
            mObtainGift = GetChild<CButton>("BtnGet");
            if (mObtainGift != null)
            {
                mObtainGift.onClick.AddListener(OnClickGetReward);
            }
            mObtainText = GetChild<CText>("BtnGet/Text");
            mBg = GetChild<CRawImage>("Bg/BgImg");
            if (mBg != null)
            {
                API.UITools.SetRawImage(mBg, ResourceDefine.ChinaActivityTexPath,
                    "ActivityBackground", "default");
            }

            // Either property change re-runs ShowRewards, so the button reflects a new claim time
            // without reopening the panel.
            API.Role.BindProp("BJ_IsDrawNewGiftForQQ", UpdateUI);
            API.Role.BindProp("BJ_CurDrawTimeForQQ", UpdateUI);
        }
        /// <summary>
        /// Re-dispatches the received event object to the parent unchanged; a null event is
        /// dropped.
        /// </summary>
        public void DispaScrollEvent(BubbleEventBase bEvent)
        {
            if (bEvent == null) return;
            DispatchEvent(bEvent);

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
        /// Unlike the novice panel, this needs only a non-empty data array and not a
        /// PlayerLevelGift value. It returns without touching the button when the serializer is
        /// missing.
        /// </summary>
        private void ShowRewards()
        {
            DBlueJewelModuleSer mSer = API.Serial.GetXmlSerializer<DBlueJewelModuleSer>();
            if (null == mSer)
                return;
            var bluejewel = mSer.GetData();
            if (null != bluejewel && bluejewel.Length > 0)
            {
                string moneySignIn = bluejewel[0].EverydayIdForQQ;
                var rewards = DSerMgr.Ins.GetRewardItemInfoList(moneySignIn);
                if (null != rewards)
                {
                    // Clearing first keeps repeated refreshes from piling up items.
                    mNormalScroll.ClearCells();
                    mNormalScroll.SetObjectsToFill(new System.Collections.ArrayList(rewards));
                    mNormalScroll.RefreshCells();
                }
            }
            // One boolean drives both the label and the button. True gives UI_BattleArena_12 on an
            // enabled button, and false gives UI_Activity_03 on a disabled one.
            bool enableReceive = API.Tools.CompareTime(API.GameTime.GetServerTimestamp, API.Role.BJCurDrawTimeForQQ);
            mObtainText.text = API.Text.GetUIString(enableReceive ? "UI_BattleArena_12" : "UI_Activity_03");
            mObtainGift.interactable = enableReceive;
        }
        
        /// <summary>
        /// Clears the item scroll, removes the click listener and drops both property bindings
        /// before base teardown, so no callback reaches this panel after it is destroyed.
        /// </summary>
        public override void OnDestroy()
        {
            if (mNormalScroll != null)
            {
                mNormalScroll.ClearCells();
                mNormalScroll = null;
            }
            if (mObtainGift != null)
            {
                mObtainGift.onClick.RemoveListener(OnClickGetReward);
            }
            if (mNormalScroll != null)
            {
                mNormalScroll.RemoveEventListener(30002, DispaScrollEvent);
                mNormalScroll.ClearCells();
                mNormalScroll = null;
            }
            API.Role.UnBindProp("BJ_IsDrawNewGiftForQQ", UpdateUI);
            API.Role.UnBindProp("BJ_CurDrawTimeForQQ", UpdateUI);
            base.OnDestroy();
        }

        void OnClickUnlockDiamond()
        {
        }
        void OnClickUnlockAnnualDiamond()
        {
        }
        void OnClickGetLuxuryReward()
        {
        }

        /// <summary>
        /// Sends no payload; the panel that receives QQDiaryRewardEvent does the actual claim.
        /// </summary>
        void OnClickGetReward ()
        {
            BubbleEvent evt = new BubbleEvent(QQWelfarePanel.QQDiaryRewardEvent, null);
            DispatchEvent(evt);
        }
        /// <summary>
        /// Forwards the pointer data only if it is a PointerEventData and the scroll still exists.
        /// The next three handlers mirror this for end-drag, drag and scroll.
        /// </summary>
        public void OnBeginDragEvent(BubbleEventBase bEvent)
        {
            var mEvent = bEvent as BubbleEvent;
            if(mEvent != null)
                if (mEvent.data != null)
                {
                    var data = mEvent.data.GetObject(0);
                    var eventData = data as PointerEventData;
                    if (eventData != null)
                        if (mNormalScroll != null)
                            mNormalScroll.OnBeginDrag(eventData);
                }
        }
        public void OnEndDragEvent(BubbleEventBase bEvent)
        {
            var mEvent = bEvent as BubbleEvent;
            if (mEvent != null)
                if (mEvent.data != null)
                {
                    var data = mEvent.data.GetObject(0);
                    var eventData = data as PointerEventData;
                    if (eventData != null)
                        if (mNormalScroll != null)
                            mNormalScroll.OnEndDrag(eventData);
                }
        }
        public void OnDragEvent(BubbleEventBase bEvent)
        {
            var mEvent = bEvent as BubbleEvent;
            if (mEvent != null)
                if (mEvent.data != null)
                {
                    var data = mEvent.data.GetObject(0);
                    var eventData = data as PointerEventData;
                    if (eventData != null)
                        if (mNormalScroll != null)
                            mNormalScroll.OnDrag(eventData);
                }
        }

        public void OnScrollEvent(BubbleEventBase bEvent)
        {
            var mEvent = bEvent as BubbleEvent;
            if (mEvent != null)
                if (mEvent.data != null)
                {
                    var data = mEvent.data.GetObject(0);
                    var eventData = data as PointerEventData;
                    if (eventData != null)
                        if (mNormalScroll != null)
                            mNormalScroll.OnScroll(eventData);
                }
        }
    }
}
