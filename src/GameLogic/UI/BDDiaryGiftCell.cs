/*
 * Shows one row of a reward list: an icon picked by required level, a horizontal strip of reward
 * items, a claim button and a warning text. Init looks up the child widgets and subscribes to the
 * inner strip's events, SetData fills them from a BDDiaryGiftCellData and role state, and Destroy
 * undoes the subscriptions. Drag and scroll events from the inner strip are re-sent under the
 * cell's own event IDs, so a parent can pass them on to the outer list. A button click sends
 * BDWelfarePanel.ObtainDiaryReward carrying this row's data.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using UnityEngine.EventSystems;
using Civilization.Lanuch.Serializer;
using Civilization.Launch.Event;
using Civilization.Core.Var;
using Civilization.GameLogic.Xml.Serializer;
using System.Collections.Generic;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Holds one row's input: the reward ID that is looked up to get the item list, and the role
    /// level the row requires.
    /// </summary>
    public class BDDiaryGiftCellData
    {
        public string rewardID;
        public int needBJLv;
        public BDDiaryGiftCellData(string r, int bjLv)
        {
            rewardID = r;
            needBJLv = bjLv;
        }
    }
    public class BDDiaryGiftCell : ScrollCellBase
    {
        /// <summary>
        /// IDs under which this cell re-sends inner-strip events; the parent panel listens for the
        /// drag and scroll IDs on its vertical list.
        /// </summary>
        public const int GetRewardBtnClickEvent = 20001;
        public const int OnBeginDragEventID = 20003;
        public const int OnEndDragEventID = 20004;
        public const int OnDragEventID = 20005;
        public const int OnScrollEventID = 20006;
        private BDDiaryGiftCellData mData;
        private CImage mIconImg;
        private CButton mGetBtn;
        private CText mGetBtnTxt;
        private CText mWarningTxt;
        /// <summary>
        /// Inner horizontal list of PropItemCellClass cells showing the items behind
        /// mData.rewardID.
        /// </summary>
        private LoopHorizontalScrollRect mNormalScrollRect;
        public BDDiaryGiftCell()
        {
        }
        /// <summary>
        /// Must run before SetData, because SetData uses every widget found here without null
        /// checks; each listener added here is removed again in Destroy.
        /// </summary>
        public override void Init()
        {
            mGetBtnTxt = GetChild<CText>("BtnGet/Text");
            mGetBtn = GetChild<CButton>("BtnGet");
            mGetBtn.onClick.AddListener(OnClickGet);
            mNormalScrollRect = GetChild<LoopHorizontalScrollRect>("ItemScroll");
            mNormalScrollRect.SetCellClass<PropItemCellClass>();
            mNormalScrollRect.AddEventListener(LoopScrollRect.BEGIN_DRAG_EVENT, OnBeginDragEvent);
            mNormalScrollRect.AddEventListener(LoopScrollRect.END_DRAG_EVENT, OnEndDragEvent);
            mNormalScrollRect.AddEventListener(LoopScrollRect.DRAG_EVENT, OnDragEvent);
            mNormalScrollRect.AddEventListener(LoopScrollRect.SCROLL_EVENT, OnScrollEvent);
            mNormalScrollRect.AddEventListener(20002, OnObtainDiaryReward);
            mIconImg = GetChild<CImage>("Diamond");
            mWarningTxt = GetChild<CText>("Text");
        }
        public override void SetData(object value)
        {
            base.SetData(value);
            // Any value that is not a BDDiaryGiftCellData returns early and leaves the widgets
            // showing whatever they showed before.
            mData = value as BDDiaryGiftCellData;
            if(mData == null)
            {
                return;
            }
            // Cleared first, so that when the lookup returns null the strip is empty instead of
            // showing the previous row's items.
            mNormalScrollRect.ClearCells();
            List<ItemInfo> mRewardList = DSerMgr.Ins.GetRewardItemInfoList(mData.rewardID);
            if (mRewardList != null )
            {
                mNormalScrollRect.SetObjectsToFill(new System.Collections.ArrayList(mRewardList));
                mNormalScrollRect.RefreshCells();
            }
            // The sprite name is "Normal" plus the required level, so needBJLv 3 selects
            // "Normal3".
            mIconImg.ChangeSprite(API.StringHelper.StringBuilder("Normal", mData.needBJLv.ToString()));
            // Only when the role has both a positive level and a positive type does the row depend
            // on level and time. For example, role level 2 on a row needing 4 hides the button and
            // shows the warning, while level 5 shows the button and hides the warning. The
            // CompareTime result alone sets the button's text and whether it can be clicked.
            // Otherwise the button stays visible but cannot be clicked, and the warning is hidden.
            if (API.Role.BJLevel > 0 && API.Role.BjType > 0)
            {
                mGetBtn.gameObject.SetActive(API.Role.BJLevel >= mData.needBJLv);
                var result = API.Tools.CompareTime(API.GameTime.GetServerTimestamp, API.Role.BJCurDrawTime);
                mGetBtnTxt.text =  API.Text.GetUIString(result ? "UI_BattleArena_12" : "UI_Activity_03");
                mGetBtn.interactable = result;
                mWarningTxt.gameObject.SetActive(API.Role.BJLevel < mData.needBJLv);
                mWarningTxt.text = API.Text.GetUIString("BlueDia_2");
            }
            else
            {
                mGetBtn.interactable = false;
                mGetBtnTxt.text = API.Text.GetUIString("UI_BattleArena_12");
                mWarningTxt.gameObject.SetActive(false);
                mGetBtn.gameObject.SetActive(true);
            }
        }
        /// <summary>
        /// Event 20002 from the inner strip is passed up unchanged.
        /// </summary>
        public void OnObtainDiaryReward(BubbleEventBase bEvent)
        {
            DispatchEvent(bEvent);
        }

        /// <summary>
        /// The same pattern is used by all four drag and scroll handlers. The payload is kept, only
        /// the event ID is replaced, and events without a BubbleEvent payload are dropped.
        /// </summary>
        public void OnBeginDragEvent(BubbleEventBase bEvent)
        {
            BubbleEvent bubble = bEvent as BubbleEvent;
            if (bubble != null && bubble.data != null)
            {
                BubbleEvent disbubble = new BubbleEvent(OnBeginDragEventID, bubble.data);
                DispatchEvent(disbubble);
            }
        }
        public void OnEndDragEvent(BubbleEventBase bEvent)
        {
            BubbleEvent bubble = bEvent as BubbleEvent;
            if (bubble != null && bubble.data != null)
            {
                BubbleEvent disbubble = new BubbleEvent(OnEndDragEventID, bubble.data);
                DispatchEvent(disbubble);
            }
        }

        public void OnDragEvent(BubbleEventBase bEvent)
        {
            BubbleEvent bubble = bEvent as BubbleEvent;
            if (bubble != null && bubble.data != null)
            {
                BubbleEvent disbubble = new BubbleEvent(OnDragEventID, bubble.data);
                DispatchEvent(disbubble);
            }
        }

        public void OnScrollEvent(BubbleEventBase bEvent)
        {
            BubbleEvent bubble = bEvent as BubbleEvent;
            if (bubble != null && bubble.data != null)
            {
                BubbleEvent disbubble = new BubbleEvent(OnScrollEventID, bubble.data);
                DispatchEvent(disbubble);
            }
        }
        /// <summary>
        /// Mirrors Init: the button and strip listeners come off with the same delegates and the
        /// references are cleared before base teardown.
        /// </summary>
        public override void Destroy()
        {
            if (mGetBtn != null)
            {
                mGetBtn.onClick.RemoveListener(OnClickGet);
                mGetBtn = null;
            }
            if (mNormalScrollRect!=null)
            {
                mNormalScrollRect.ClearCells();
                mNormalScrollRect.RemoveEventListener(LoopScrollRect.BEGIN_DRAG_EVENT, OnBeginDragEvent);
                mNormalScrollRect.RemoveEventListener(LoopScrollRect.END_DRAG_EVENT, OnEndDragEvent);
                mNormalScrollRect.RemoveEventListener(LoopScrollRect.DRAG_EVENT, OnDragEvent);
                mNormalScrollRect.RemoveEventListener(LoopScrollRect.SCROLL_EVENT, OnScrollEvent);
                mNormalScrollRect.RemoveEventListener(20002, OnObtainDiaryReward);
                mNormalScrollRect = null;
            }
            base.Destroy();
        }
        /// <summary>
        /// Packs the current row data into a VarStore so that a listener higher up can tell which
        /// row was claimed.
        /// </summary>
        private void OnClickGet()
        {
            VarStore vs = VarStore.CreateVarStore();
            vs.AddObject(mData);
            var bEvent = new BubbleEvent(BDWelfarePanel.ObtainDiaryReward, vs);
            DispatchEvent(bEvent);
        }
    }
}
