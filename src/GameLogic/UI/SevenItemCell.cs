/*
 * Shows one seven-day task entry in a scrolling list: its target text, a claim button, and a
 * horizontal strip of award cells built from the entry's single award ID. SetData fills in the
 * text, asks API.CommonUI for the award cells, feeds them to the inner LoopHorizontalScrollRect
 * and sets the button's look from AwardState. ClearData removes the listener that SetData adds.
 * Button clicks, hero-head clicks from the inner TaskAwardItem cells, and the strip's drag and
 * scroll events are all re-dispatched under this cell's own event IDs. Init must run before
 * SetData, because SetData uses the children that Init looks up.
 */
using UnityEngine.UI.Extends;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.Events;

using Civilization.GameLogic.Task;
using Civilization.Core.Var;
using Civilization.GameLogic.Model;
using Civilization.Launch.Event;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Delegate;
using Civilization.Core.Event;
using Civilization.Launch.Helpers;

namespace Civilization.GameLogic.UI
{
    public class SevenItemCell : ScrollCellBase
    {
        /// <summary>
        /// These are the event IDs this cell dispatches. 10001 is a UIEvent carrying the
        /// SenvenDayInfo, 10002 passes on a clicked hero head's payload, and the 2000x IDs pass on
        /// the inner strip's drag and scroll data.
        /// </summary>
        public const int OnClickTaskItem = 10001;
        public const int ShowHeoItem = 10002;
        public const int OnBeginDragEventID = 20003;
        public const int OnEndDragEventID = 20004;
        public const int OnDragEventID = 20005;
        public const int OnScrollEventID = 20006;

        private CText mTaskDes;
        private CButton mGetAwardBtn;
        /// <summary>
        /// Inner strip of TaskAwardItem cells. Init registers four drag and scroll listeners on it,
        /// which Destroy removes. The hero-head listener is added in each SetData and removed in
        /// ClearData.
        /// </summary>
        private LoopHorizontalScrollRect loopHorizontal;
        /// <summary>
        /// This is the same GameObject as mGetAwardBtn. SetData enables or disables the button by
        /// graying this image and toggling its raycastTarget.
        /// </summary>
        private CImage cImage;
        private CText BtnTex;
        public override void Init()
        {
            mTaskDes = GetChild<CText>("imgTitleBg/Title");
            mGetAwardBtn = GetChild<CButton>("BtnGo");
            cImage = GetChild<CImage>("BtnGo");
            mGetAwardBtn.onClick.AddListener(OnSubmitTask);
            loopHorizontal = GetChild<LoopHorizontalScrollRect>("AwardScroll");
            loopHorizontal.SetCellClass<TaskAwardItem>();
            loopHorizontal.AddEventListener(LoopScrollRect.BEGIN_DRAG_EVENT, OnBeginDragEvent);
            loopHorizontal.AddEventListener(LoopScrollRect.END_DRAG_EVENT, OnEndDragEvent);
            loopHorizontal.AddEventListener(LoopScrollRect.DRAG_EVENT, OnDragEvent);
            loopHorizontal.AddEventListener(LoopScrollRect.SCROLL_EVENT, OnScrollEvent);
            BtnTex = GetChild<CText>("BtnGo/Text");
        }
        /// <summary>
        /// Re-tags a TaskAwardItem.ClickHeroHead event as ShowHeoItem and passes its VarStore
        /// through unchanged (kind flag first, then the HeroInfo).
        /// </summary>
        private void OnClickHandler(BubbleEventBase bEvent)
        {
            if (bEvent != null)
            {
                BubbleEvent evt = bEvent as BubbleEvent;
                if (evt != null)
                {
                    DispatchEvent(new BubbleEvent(ShowHeoItem, evt.data));
                }
            }
        }
        /// <summary>
        /// AwardState is checked again here, so a click sends no claim event unless the state is
        /// ACT_AWARD_STATE_CAN.
        /// </summary>
        private void OnSubmitTask()
        {
            SenvenDayInfo senvenDayInfo = GetData() as SenvenDayInfo;
            if (senvenDayInfo != null && senvenDayInfo.AwardState == GetAwardState.ACT_AWARD_STATE_CAN)
            {
                VarStore store = VarStore.CreateVarStore();
                store.AddObject(senvenDayInfo);
                DispatchEvent(new UIEvent(OnClickTaskItem, store));
            }

        }
        /// <summary>
        /// Clears the strip before filling it so no cells from the previous entry remain. A null
        /// list still reaches RefillCells, which leaves the strip empty.
        /// </summary>
        private void SetTaskAward(List<AwardItemCellData> list)
        {
            int nHeroCnt = 0;

            loopHorizontal.ClearCells();
            if (list != null)
            {
                nHeroCnt = list.Count;
                loopHorizontal.SetObjectsToFill(new ArrayList(list));
            }
            loopHorizontal.RefillCells();
        }
        /// <summary>
        /// Removes the hero-head listener that SetData adds, so a reused cell does not build up one
        /// listener per SetData call. The null check covers a cell cleared before Init ran.
        /// </summary>
        public override void ClearData()
        {
            if (loopHorizontal != null)
            {
                loopHorizontal.RemoveEventListener(TaskAwardItem.ClickHeroHead, OnClickHandler);
                loopHorizontal.ClearCells();
            }
            base.ClearData();
        }
        public override void SetData(object value)
        {
            base.SetData(value);
            // This is paired with the removal in ClearData.
            loopHorizontal.AddEventListener(TaskAwardItem.ClickHeroHead, OnClickHandler);
            SenvenDayInfo data = value as SenvenDayInfo;
            if (data != null)
            {
                mTaskDes.text = data.TaskTarget;
                // An empty AwardID skips the strip and the button, so both keep whatever the
                // previous data set.
                if (!string.IsNullOrEmpty(data.AwardID))
                {
                    List<string> ids = new List<string>();
                    ids.Add(data.AwardID);
                    List<AwardItemCellData> nlist = new List<AwardItemCellData>();
                    // GetAward takes a list of IDs, so the single award ID is wrapped in a
                    // one-element list and the resulting cells are read back from nlist.
                    API.CommonUI.GetAward(ids, ref nlist);
                    // The button state is updated only when at least one award cell came back.
                    if (nlist != null && nlist.Count > 0)
                    {
                        SetTaskAward(nlist);
                        if (cImage != null)
                        {
                            // CAN gives a colored, clickable button labeled UI_Activity_02. GOT
                            // gives a gray, unclickable button labeled UI_Activity_03. Any other
                            // state gives a gray, unclickable button labeled UI_Activity_02.
                            if (data.AwardState == GetAwardState.ACT_AWARD_STATE_CAN)
                            {
                                cImage.SetGray(false);
                                BtnTex.text = API.Text.GetUIString("UI_Activity_02");
                                cImage.raycastTarget = true;
                            }
                            else if (data.AwardState == GetAwardState.ACT_AWARD_STATE_GOT)
                            {
                                cImage.SetGray(true);
                                BtnTex.text = API.Text.GetUIString("UI_Activity_03");
                                cImage.raycastTarget = false;
                            }
                            else
                            {
                                cImage.SetGray(true);
                                BtnTex.text = API.Text.GetUIString("UI_Activity_02");
                                cImage.raycastTarget = false;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Unhooks the button and the four drag and scroll listeners that Init added. The hero-head
        /// listener is handled by ClearData.
        /// </summary>
        public override void Destroy()
        {
            if (mGetAwardBtn != null)
            {
                mGetAwardBtn.onClick.RemoveListener(OnSubmitTask);
                mGetAwardBtn = null;
            }
            if (loopHorizontal != null)
            {
                loopHorizontal.RemoveEventListener(LoopScrollRect.BEGIN_DRAG_EVENT, OnBeginDragEvent);
                loopHorizontal.RemoveEventListener(LoopScrollRect.END_DRAG_EVENT, OnEndDragEvent);
                loopHorizontal.RemoveEventListener(LoopScrollRect.DRAG_EVENT, OnDragEvent);
                loopHorizontal.RemoveEventListener(LoopScrollRect.SCROLL_EVENT, OnScrollEvent);
            }
            base.Destroy();
        }
        /// <summary>
        /// Each of these four handlers re-dispatches the inner strip's event data under this cell's
        /// own ID, and drops events whose data is null.
        /// </summary>
        public void OnBeginDragEvent(BubbleEventBase bEvent)
        {
            BubbleEvent evt = bEvent as BubbleEvent;
            if (evt != null && evt.data != null)
            {
                BubbleEvent ev = new BubbleEvent(OnBeginDragEventID, evt.data);
                DispatchEvent(ev);
            }
        }
        public void OnEndDragEvent(BubbleEventBase bEvent)
        {
            BubbleEvent evt = bEvent as BubbleEvent;
            if (evt != null && evt.data != null)
            {
                BubbleEvent ev = new BubbleEvent(OnEndDragEventID, evt.data);
                DispatchEvent(ev);
            }
        }
        public void OnDragEvent(BubbleEventBase bEvent)
        {
            BubbleEvent evt = bEvent as BubbleEvent;
            if (evt != null && evt.data != null)
            {
                BubbleEvent ev = new BubbleEvent(OnDragEventID, evt.data);
                DispatchEvent(ev);
            }
        }
        public void OnScrollEvent(BubbleEventBase bEvent)
        {
            BubbleEvent evt = bEvent as BubbleEvent;
            if (evt != null && evt.data != null)
            {
                BubbleEvent ev = new BubbleEvent(OnScrollEventID, evt.data);
                DispatchEvent(ev);
            }
        }
    }
}
