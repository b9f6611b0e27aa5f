/*
 * Lists level-gated rewards in a vertical loop scroll, with one QQLvCell row per
 * PlayerLevelGiftForQQ entry of the first DBlueJewelModuleSer record. Each row holds its own
 * horizontal item scroll. The row re-emits drag and scroll input under the QQLvCell event ids, and
 * this panel passes the PointerEventData on to the outer vertical scroll, so a drag that starts on
 * a row still moves the list. Claim clicks come up from the rows as QQPlayerLevelRewardEvent and
 * are sent further up unchanged. A callback on the welfare service's mQQNoteLvRecord redraws only
 * the rows whose level changed, while the two bound role properties rebuild the whole list.
 * OnDestroy removes every listener, binding and callback that OnStart registered.
 */
using Civilization.Core.Net;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Event;
using Civilization.Lanuch.Serializer;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Launch.Delegate;
namespace Civilization.GameLogic.UI
{
    public class QQPlayerLvSubPanel : ISubUI
    {
        private CRawImage mBg;
        private LoopVerticalScrollRect mScroll;
        public QQPlayerLvSubPanel(GameObject go) : base(go)
        {
		
        }
        /// <summary>
        /// All scroll listeners attach only when the "LvGift/Scroll" child exists. Without it,
        /// ShowRewards would dereference a null mScroll.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();
            mScroll = GetChild<LoopVerticalScrollRect>("LvGift/Scroll");
            if (mScroll != null)
            {
                mScroll.SetCellClass<QQLvCell>();
                // These four ids carry the inner item scroll's input from a row to this panel,
                // which hands it to mScroll.
                mScroll.AddEventListener(QQLvCell.OnBeginDragEventID, OnBeginDragEvent);
                mScroll.AddEventListener(QQLvCell.OnEndDragEventID, OnEndDragEvent);
                mScroll.AddEventListener(QQLvCell.OnDragEventID, OnDragEvent);
                mScroll.AddEventListener(QQLvCell.OnScrollEventID, OnScrollEvent);
                // The claim event from a row is caught here and re-dispatched upward by
                // DispaScrollEvent.
                mScroll.AddEventListener(QQWelfarePanel.QQPlayerLevelRewardEvent, DispaScrollEvent);
            }
            mBg = GetChild<CRawImage>("Bg/BgImg");
            if (mBg != null)
            {
                API.UITools.SetRawImage(mBg, ResourceDefine.ChinaActivityTexPath,
                    "ActivityBackground", "default");
            }
            API.Role.BindProp("BJ_IsDrawNewGiftForQQ", UpdateUI);
            API.Role.BindProp("BJ_CurDrawTimeForQQ", UpdateUI);
            // If the service or its record is missing at start, no callback is registered, and
            // claimed rows update only through the role property bindings.
            var welfareData = API.DataService.Get<NWelfareDataService>();
            if (welfareData != null && welfareData.mQQNoteLvRecord != null)
            {
                welfareData.mQQNoteLvRecord.RegistCallback(OnQQNoteLVDataRecordChange);
            }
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
        /// Each gift entry becomes QQLvCellData(ItemName, ItemVaule). ItemName is the required
        /// level and ItemVaule is the reward id. For example, an entry with ItemName 10 and
        /// ItemVaule 5001 gives the row for level 10, with reward list 5001. If the list is absent,
        /// the scroll is left untouched.
        /// </summary>
        private void ShowRewards()
        {
            DBlueJewelModuleSer mSer = API.Serial.GetXmlSerializer<DBlueJewelModuleSer>();
            if (null == mSer)
                return;
            var _data = new System.Collections.Generic.List<QQLvCellData>();
            var bluejewel = mSer.GetData();
            if (null != bluejewel && bluejewel.Length > 0 && null != bluejewel[0].PlayerLevelGiftForQQ)
            {
                var noviceReward = bluejewel[0].PlayerLevelGiftForQQ;
                for (int i = 0; i < noviceReward.Count; i++)
                {
                    _data.Add(new QQLvCellData(noviceReward[i].ItemName, noviceReward[i].ItemVaule));
                }
                mScroll.SetObjectsToFill(new System.Collections.ArrayList(_data));
                mScroll.RefreshCells();
            }
        }
        /// <summary>
        /// Passes the same event object on to this panel's parent and ignores null, so the level
        /// stored in the event's VarStore reaches the handler unchanged.
        /// </summary>
        public void DispaScrollEvent(BubbleEventBase bEvent)
        {
            if (bEvent == null) return;
            DispatchEvent(bEvent);

        }
        public override void OnDestroy()
        {
            if (mScroll != null)
            {
                mScroll.ClearCells();
                mScroll.RemoveEventListener(QQLvCell.OnBeginDragEventID, OnBeginDragEvent);
                mScroll.RemoveEventListener(QQLvCell.OnEndDragEventID, OnEndDragEvent);
                mScroll.RemoveEventListener(QQLvCell.OnDragEventID, OnDragEvent);
                mScroll.RemoveEventListener(QQLvCell.OnScrollEventID, OnScrollEvent);
                mScroll.RemoveEventListener(QQWelfarePanel.QQPlayerLevelRewardEvent, DispaScrollEvent);
                mScroll = null;
            }
            var welfareData = API.DataService.Get<NWelfareDataService>();
            if (welfareData != null && welfareData.mQQNoteLvRecord != null)
            {
                welfareData.mQQNoteLvRecord.UnRegistCallback(OnQQNoteLVDataRecordChange);
            }
            API.Role.UnBindProp("BJ_IsDrawNewGiftForQQ", UpdateUI);
            API.Role.UnBindProp("BJ_CurDrawTimeForQQ", UpdateUI);
            base.OnDestroy();
        }

        /// <summary>
        /// The mode and row arguments are ignored. Every loaded row whose playerLv equals the
        /// changed item's ObtainedLv is refreshed in place with FreshSingleItem, instead of
        /// refilling the whole list.
        /// </summary>
        private void OnQQNoteLVDataRecordChange(RecordMode mode, Record<QQNoteLVData> record, QQNoteLVData item, int row)
        {
            if (mScroll != null && mScroll.ObjectData != null && item != null)
            {
                for (int i = 0; i < mScroll.ObjectData.Count; ++i)
                {
                    var data = mScroll.ObjectData[i] as QQLvCellData;
                    if (data != null && data.playerLv == item.ObtainedLv)
                        mScroll.FreshSingleItem(data, i);
                }
            }
        }

        /// <summary>
        /// Takes the PointerEventData from slot 0 of the event's VarStore. Any other payload, or a
        /// destroyed scroll, is silently ignored. The three handlers below follow the same pattern
        /// for end-drag, drag and scroll.
        /// </summary>
        public void OnBeginDragEvent(BubbleEventBase bEvent)
        {
            var mEvent = bEvent as BubbleEvent;
            if (mEvent != null)
                if (mEvent.data != null)
                {
                    var data = mEvent.data.GetObject(0);
                    var eventData = data as PointerEventData;
                    if (eventData != null)
                        if (mScroll != null)
                            mScroll.OnBeginDrag(eventData);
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
                        if (mScroll != null)
                            mScroll.OnEndDrag(eventData);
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
                        if (mScroll != null)
                            mScroll.OnDrag(eventData);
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
                        if (mScroll != null)
                            mScroll.OnScroll(eventData);
                }
        }
    }
}
