/*
 * Drives a ring of ten item slots with a rotating arrow. OnStart binds up to ten DrawRollsItem
 * slots, the go button, the close button, a reward sub-panel and a reward preview list, and reads
 * the Packet001 card count to set a count label and the go button's state. OnShow fills each slot
 * from the DDrawRollsMainSer record whose ID equals the slot's enum value. Clicking the go button
 * disables it and raises an event. InitGetItems, called with the won items and a target angle,
 * spins the arrow and later opens RewardPanelSub. Clicking a slot opens a preview list of that
 * slot's items.
 */
using System.Collections;
using System.Collections.Generic;
using Civilization.GameLogic.Model;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Event;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Core.Helpers;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;

namespace Civilization.GameLogic.UI
{
    public class DrawRollsPanel : IPanel
    {
        /// <summary>
        /// The close button raises DrawRollsPanelOnClickEvent; slot clicks are handled inside the
        /// panel and raise nothing outward.
        /// </summary>
        public const int DrawRollsPanelOnClickEvent = 10001;
        public const int DrawRollsPanelOnGetRewardEvent = 10002;

        /// <summary>
        /// Closed right after creation in OnStart. It is opened only by the countdown in
        /// InitGetItems and closed by its own button.
        /// </summary>
        private RewardPanelSub mRewardPanelSub;

        private CButton mGetBtn;
        private CText mDescText;

        private CButton mCloseBtn;
        private GameObject mSubPanelObj;

        private CText mLastNumText;

        /// <summary>
        /// InitGetItems rewrites this tween's target and restarts it on each call.
        /// </summary>
        private TweenRotation mArrow;

        /// <summary>
        /// Keyed by slot position. A slot whose child object is missing is left out, so the map may
        /// hold fewer than ten entries.
        /// </summary>
        private Dictionary<DrawRollsItemPos, DrawRollsItem> mItemList = new Dictionary<DrawRollsItemPos, DrawRollsItem>();

        private GameObject mRewardReview;
        private LoopVerticalScrollRect mRewardReviewScroll;
        private List<RewardItem> mList = new List<RewardItem>();
        private CButton mRewardReviewCloseBtn;
        private CButton mCloseBg;

        public DrawRollsPanel() : base("DrawRollsPanel", true)
        {

        }

        public override void OnStart()
        {
            base.OnStart();

            // Each block below repeats for one slot: find UI/Circle/ItemN, wrap it, listen for its
            // click, and store it under the matching key. Dictionary.Add throws on a repeated key,
            // so each position may be used only once.
            DrawRollsItem item = null;
            GameObject obj = GetChild("UI/Circle/Item1");
            if (obj != null)
            {
                item = new DrawRollsItem(obj);
                item.AddEventListener(DrawRollsItem.DrawRollsItemClick, OnDrawRollsItemClick);
                mItemList.Add(DrawRollsItemPos.Item1, item);
            }

            obj = GetChild("UI/Circle/Item2");
            if (obj != null)
            {
                item = new DrawRollsItem(obj);
                item.AddEventListener(DrawRollsItem.DrawRollsItemClick, OnDrawRollsItemClick);
                mItemList.Add(DrawRollsItemPos.Item2, item);
            }

            obj = GetChild("UI/Circle/Item3");
            if (obj != null)
            {
                item = new DrawRollsItem(obj);
                item.AddEventListener(DrawRollsItem.DrawRollsItemClick, OnDrawRollsItemClick);
                mItemList.Add(DrawRollsItemPos.Item3, item);
            }

            obj = GetChild("UI/Circle/Item4");
            if (obj != null)
            {
                item = new DrawRollsItem(obj);
                item.AddEventListener(DrawRollsItem.DrawRollsItemClick, OnDrawRollsItemClick);
                mItemList.Add(DrawRollsItemPos.Item4, item);
            }

            obj = GetChild("UI/Circle/Item5");
            if (obj != null)
            {
                item = new DrawRollsItem(obj);
                item.AddEventListener(DrawRollsItem.DrawRollsItemClick, OnDrawRollsItemClick);
                mItemList.Add(DrawRollsItemPos.Item5, item);
            }

            obj = GetChild("UI/Circle/Item6");
            if (obj != null)
            {
                item = new DrawRollsItem(obj);
                item.AddEventListener(DrawRollsItem.DrawRollsItemClick, OnDrawRollsItemClick);
                mItemList.Add(DrawRollsItemPos.Item6, item);
            }

            obj = GetChild("UI/Circle/Item7");
            if (obj != null)
            {
                item = new DrawRollsItem(obj);
                item.AddEventListener(DrawRollsItem.DrawRollsItemClick, OnDrawRollsItemClick);
                mItemList.Add(DrawRollsItemPos.Item7, item);
            }

            obj = GetChild("UI/Circle/Item8");
            if (obj != null)
            {
                item = new DrawRollsItem(obj);
                item.AddEventListener(DrawRollsItem.DrawRollsItemClick, OnDrawRollsItemClick);
                mItemList.Add(DrawRollsItemPos.Item8, item);
            }

            obj = GetChild("UI/Circle/Item9");
            if (obj != null)
            {
                item = new DrawRollsItem(obj);
                item.AddEventListener(DrawRollsItem.DrawRollsItemClick, OnDrawRollsItemClick);
                mItemList.Add(DrawRollsItemPos.Item9, item);
            }

            obj = GetChild("UI/Circle/Item10");
            if (obj != null)
            {
                item = new DrawRollsItem(obj);
                item.AddEventListener(DrawRollsItem.DrawRollsItemClick, OnDrawRollsItemClick);
                mItemList.Add(DrawRollsItemPos.Item10, item);
            }

            mGetBtn = this.GetChild<CButton>("UI/BtnGo");
            if (mGetBtn != null)
            {
                mGetBtn.onClick.AddListener(GetBtnClick);
            }

            mDescText = this.GetChild<CText>("UI/BtnGo/Text");

            mCloseBtn = this.GetChild<CButton>("UI/Bg/BtnClose");
            if (mCloseBtn != null)
            {
                mCloseBtn.onClick.AddListener(OnCloseBtnClick);
            }

            mSubPanelObj = GetChild("RewardPanel");
            if (mSubPanelObj != null)
            {
                mRewardPanelSub = new RewardPanelSub(mSubPanelObj);
                // Closed at once so the reward view stays hidden until a spin's countdown opens
                // it.
                mRewardPanelSub.Close();
            }

            mLastNumText = this.GetChild<CText>("UI/Bg/LastNum");
            // The Packet001 card count sets both the label and whether the go button starts
            // clickable. A count of 0 or below disables it; a count of 3 shows 3 and enables it.
            // If the service is absent, neither is touched.
            MaterialInfoService materialService = API.DataService.Get<MaterialInfoService>();
            if (materialService != null)
            {
                var count = materialService.GetMaterialCardCount("Packet001");
                FreshLeftTimes(count);

                if (mGetBtn != null)
                {
                    if (count <= 0)
                    {
                        mGetBtn.interactable = false;
                    }
                    else
                    {
                        mGetBtn.interactable = true;
                    }
                }
            }

            mArrow = this.GetChild<TweenRotation>("UI/Circle/Arrow");


            mRewardReview = GetChild("UI/RewardReview");
            mRewardReviewScroll = this.GetChild<LoopVerticalScrollRect>("UI/RewardReview/Scroll");
            if (mRewardReviewScroll != null)
            {
                // Preview cells use ActivityAwardLoopScrollItem, the same cell class
                // RewardPanelSub sets for its own list.
                mRewardReviewScroll.SetCellClass<ActivityAwardLoopScrollItem>();
            }
            mRewardReviewCloseBtn = this.GetChild<CButton>("UI/RewardReview/btnClose");
            if (mRewardReviewCloseBtn != null)
            {
                // The close button and the background both hide the preview through one handler,
                // and OnDestroy removes that handler from each.
                mRewardReviewCloseBtn.onClick.AddListener(OnRewardReviewCloseClick);
            }
            mCloseBg = this.GetChild<CButton>("UI/RewardReview/Bg");
            if (mCloseBg != null)
            {
                mCloseBg.onClick.AddListener(OnRewardReviewCloseClick);
            }
        }

        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow(varStore);
            // Item1 casts to 0 and Item10 to 9, so the slots look up records with IDs 0 through 9.
            // A slot with no record is not opened.
            foreach (var item in mItemList)
            {
                int ID = (int)item.Key;
                // The serializer is fetched again on every iteration. If it is null, no slot is
                // filled.
                DDrawRollsMainSer ser = API.Serial.GetXmlSerializer<DDrawRollsMainSer>();
                if (ser != null)
                {
                    DDrawRollsMainInfo info = ser.GetByID(ID);
                    if (info != null && item.Value != null)
                    {
                        VarStore store = VarStore.CreateVarStore();
                        store.AddObject(info);
                        item.Value.Open(store);
                    }
                }
            }

        }

        public override void OnHide()
        {
            base.OnHide();
        }

        public override void OnDestroy()
        {
            if (mItemList != null)
            {
                // Each slot removes its own button listener in OnDestroy. The map is then cleared
                // so no destroyed slot stays reachable.
                foreach (var item in mItemList)
                {
                    var value = item.Value;
                    if (value != null)
                    {
                        value.OnDestroy();
                    }
                }
                mItemList.Clear();
            }

            if (mGetBtn != null)
            {
                mGetBtn.onClick.RemoveListener(GetBtnClick);
                mGetBtn = null;
            }

            mDescText = null;
            if (mCloseBtn != null)
            {
                mCloseBtn.onClick.RemoveListener(OnCloseBtnClick);
                mCloseBtn = null;
            }

            mSubPanelObj = null;
            if (mRewardPanelSub != null)
            {
                mRewardPanelSub.OnDestroy();
                mRewardPanelSub = null;
            }

            if (mRewardReviewCloseBtn != null)
            {
                mRewardReviewCloseBtn.onClick.RemoveListener(OnRewardReviewCloseClick);
                mRewardReviewCloseBtn = null;
            }
            mRewardReview = null;
            mRewardReviewScroll = null;

            if (mCloseBg != null)
            {
                mCloseBg.onClick.RemoveListener(OnRewardReviewCloseClick);
                mCloseBg = null;
            }
            // base.OnDestroy runs last, after every listener this panel added has been removed.
            base.OnDestroy();
        }

        private void OnDrawRollsItemClick(BubbleEventBase bEvent)
        {
            var psobj = bEvent as BubbleEvent;
            if (psobj != null)
            {
                // The slot sends its DDrawRollsMainInfo as object 0 of the event data. Any other
                // payload is ignored.
                var dInfo = psobj.data.GetObject(0) as DDrawRollsMainInfo;

                if (dInfo != null)
                {
                    // Items is a comma-separated list. Empty pieces are dropped, so "a,,b" yields
                    // two entries, and each entry is expanded with the slot's Num into awardItems.
                    var strArr = API.StringHelper.Split(dInfo.Items, ',', System.StringSplitOptions.RemoveEmptyEntries);
                    var awardItems = new List<AwardItemData>();

                    for (int i = 0; i < strArr.Length; i++)
                    {
                        var singleItem = strArr[i];
                        AwardItemCellDataModel.GetAwardItemCellData(singleItem, dInfo.Num,ref awardItems);
                    }

                    if (mRewardReview != null)
                    {
                        mRewardReview.gameObject.SetActive(true);
                    }
                    

                    if (mRewardReviewScroll != null)
                    {
                        // The list is copied into an ArrayList for the scroll, and RefillCells(0)
                        // rebuilds the cells from the first entry.
                        mRewardReviewScroll.SetObjectsToFill(new ArrayList(awardItems));
                        mRewardReviewScroll.RefillCells(0);
                    }
                }
            }
        }

        /// <summary>
        /// 关闭回报预览
        /// </summary>
        void OnRewardReviewCloseClick()
        {
            // Only hides the preview. The list contents stay until the next slot click refills
            // them.
            if (mRewardReview != null)
            {
                mRewardReview.gameObject.SetActive(false);
            }
        }

        private void GetBtnClick()
        {
            if (mGetBtn != null)
            {
                // The button is disabled at once. A countdown named DrawRollsPanel001 enables it
                // again when it reaches zero, but only if the Packet001 count is still above zero.
                mGetBtn.interactable = false;
                // Any timer of this name is destroyed first, so a click restarts the countdown
                // instead of adding a second one.
                Helper.Timer.DestroyTimer("DrawRollsPanel001");
                Helper.Timer.CreateCountTimer("DrawRollsPanel001", 4, (count, varStore) =>
                {
                    // mGetBtn is checked again because OnDestroy clears it, and the panel may be
                    // destroyed before the countdown ends.
                    if (count == 0 && mGetBtn != null)
                    {
                        MaterialInfoService materialService = API.DataService.Get<MaterialInfoService>();
                        if (materialService != null)
                        {
                            var count2 = materialService.GetMaterialCardCount("Packet001");
                            if (count2 <= 0)
                            {
                                mGetBtn.interactable = false;
                            }
                            else
                            {
                                mGetBtn.interactable = true;
                            }
                        }
                    }
                });
            }


            // The reward event is raised even when the go button is missing.
            var bEvent = new BubbleEvent(DrawRollsPanelOnGetRewardEvent);
            DispatchEvent(bEvent);
        }

        private void OnCloseBtnClick()
        {
            var bEvent = new BubbleEvent(DrawRollsPanelOnClickEvent);
            DispatchEvent(bEvent);
        }

        /// <summary>
        /// 轮盘转动展示
        /// </summary>
        public void InitGetItems(List<AwardItemData> data, int angle)
        {
            if (mArrow != null)
            {
                // ResetToBeginning puts the arrow back at the tween's start, so each spin begins
                // from the same place.
                mArrow.ResetToBeginning();
                mArrow.duration = 3.5f;
                // The target is seven full turns in the negative direction plus angle. For angle
                // 72 that is -2520 + 72 = -2448 degrees about z.
                mArrow.to = new Vector3(0, 0, -360 * 7 + angle);
                // EaseOut slows the arrow toward the end of its 3.5-second run.
                mArrow.method = UITweener.Method.EaseOut;
                mArrow.AddOnFinished(() =>
                {
                    
                });
                mArrow.PlayForward();

            }

            // A separate countdown, DrawRollsPanel002, opens the reward sub-panel with the won
            // list when it reaches zero. The list is passed as object 0, which is where
            // RewardPanelSub.Open looks for it.
            Helper.Timer.DestroyTimer("DrawRollsPanel002");
            Helper.Timer.CreateCountTimer("DrawRollsPanel002", 4, (count, varStore) =>
            {
                if (count == 0)
                {
                    if (mRewardPanelSub != null)
                    {
                        VarStore store = VarStore.CreateVarStore();
                        store.AddObject(data);
                        mRewardPanelSub.Open(store);
                    }
                }
            });
        }

        public void FreshLeftTimes(int times)
        {
            if (mLastNumText != null)
            {
                // The UI_DeawRolls_03 text is formatted with the given count, for example 0 when
                // no Packet001 cards remain.
                mLastNumText.text = API.Text.GetUIString("UI_DeawRolls_03", times);
            }
        }

        /// <summary>
        /// One wheel slot. Open reads a DDrawRollsMainInfo from the store and shows either a hero
        /// picture or an item icon, together with the item's count, name and an effect chosen by
        /// RewardType. Clicking the slot's background raises DrawRollsItemClick with that record.
        /// </summary>
        public class DrawRollsItem : ISubUI
        {
            public const int DrawRollsItemClick = 20001;

            /// <summary>
            /// Holds the last record passed to Open. Clicks are ignored until one is set.
            /// </summary>
            DDrawRollsMainInfo awardItem;
            CRawImage cRawImage;
            CPhotoImage heroImage;
            CText numText;
            CText nameText;

            GameObject mEffectFour;
            GameObject mEffectFive;
            CButton mImgBgBtn;

            public DrawRollsItem(GameObject go) : base(go)
            {

            }

            public override void OnStart()
            {
                base.OnStart();

                cRawImage = this.GetChild<CRawImage>("ResIcon");
                numText = this.GetChild<CText>("ResNum");
                nameText = this.GetChild<CText>("ResName");
                heroImage = this.GetChild<CPhotoImage>("HeroImage");
                mEffectFour = GetChild("Effect/4");
                mEffectFive = GetChild("Effect/5");
                mImgBgBtn = this.GetChild<CButton>("imgBg");
                if (mImgBgBtn != null)
                {
                    mImgBgBtn.onClick.AddListener(OnImgBgBtnClick);
                }
            }


            public override void Open(VarStore store)
            {
                base.Open(store);

                if (store != null)
                {
                    if (store.GetCount() > 0)
                    {
                        // Only object 0 is read. If the first object is some other type, the slot
                        // stays as it was.
                        awardItem = store.GetObject(0) as DDrawRollsMainInfo;
                        if (awardItem != null)
                        {
                            // A non-empty Hero replaces the icon with a hero texture. Otherwise
                            // the icon path is ItemIcon followed by Icon.
                            if (!string.IsNullOrEmpty(awardItem.Hero))
                            {
                                if (cRawImage != null)
                                {
                                    cRawImage.gameObject.SetActive(false);
                                }
                                if (heroImage != null)
                                {
                                    heroImage.gameObject.SetActive(true);
                                    heroImage.SetTexture(API.UITools.GetHeroPath(awardItem.Hero));
                                }
                            }
                            else
                            {
                                if (cRawImage != null)
                                {
                                    cRawImage.gameObject.SetActive(true);
                                    API.UITools.SetRawImage(cRawImage, API.StringHelper.StringBuilder(ResourceDefine.ItemIcon, awardItem.Icon));
                                }
                                if (heroImage != null)
                                {
                                    heroImage.gameObject.SetActive(false);
                                }
                            }
                            if (numText != null)
                            {
                                numText.text = awardItem.Num.ToString();
                            }

                            if(nameText.text != null)
                            {
                                nameText.text = API.Text.GetNameString(awardItem.Name);
                            }

                            // RewardType picks which effect object is shown.
                            ShowHeroEffect(awardItem.RewardType);

                        }
                    }
                }
            }

            private void ShowHeroEffect(int color)
            {
                // Both effect objects must exist, otherwise neither is changed. A value of 3 shows
                // Effect/4, 2 shows Effect/5, and any other value hides both; each case turns the
                // other object off, so at most one is visible.
                if (mEffectFour != null && mEffectFive != null)
                {
                    switch (color)
                    {
                        case 3:
                            mEffectFive.SetActive(false);
                            mEffectFour.SetActive(true);
                            break;
                        case 2:
                            mEffectFour.SetActive(false);
                            mEffectFive.SetActive(true);
                            break;
                        default:
                            mEffectFour.SetActive(false);
                            mEffectFive.SetActive(false);
                            break;
                    }
                }
            }

            public override void Close()
            {
                base.Close();
            }

            /// <summary>
            /// Only the button listener needs removing. The other fields are cleared so the slot
            /// keeps no references to its child objects.
            /// </summary>
            public override void OnDestroy()
            {
                cRawImage = null;
                heroImage = null;
                numText = null;
                nameText = null;
                mEffectFour = null;
                mEffectFive = null;
                if (mImgBgBtn != null)
                {
                    mImgBgBtn.onClick.RemoveListener(OnImgBgBtnClick);
                    mImgBgBtn = null;
                }

                base.OnDestroy();

            }

            void OnImgBgBtnClick()
            {
                if (awardItem != null)
                {
                    VarStore varStore = VarStore.CreateVarStore();
                    // The record is sent as object 0, which is what the panel's
                    // OnDrawRollsItemClick reads.
                    varStore.AddObject(awardItem);
                    BubbleEvent bEvent = new BubbleEvent(DrawRollsItemClick, varStore);
                    DispatchEvent(bEvent);
                }
            }
        }
        /// <summary>
        /// Result view opened after a spin. It lists the won items in a horizontal scroll and also
        /// passes them to the common award panel; BtnSure closes it.
        /// </summary>
        public class RewardPanelSub : ISubUI
        {
            private LoopHorizontalScrollRect mItemScrollView;
            private Button mHideBtn;

            public RewardPanelSub(GameObject go) : base(go)
            {

            }

            public override void OnStart()
            {
                base.OnStart();

                mItemScrollView = this.GetChild<LoopHorizontalScrollRect>("RewardArea/RewardScroll/");
                if (mItemScrollView != null)
                {
                    mItemScrollView.SetCellClass<ActivityAwardLoopScrollItem>();
                }

                mHideBtn = this.GetChild<Button>("BtnSure");
                if (mHideBtn != null)
                {
                    mHideBtn.onClick.AddListener(OnHideBtnClick);
                }
            }

            public override void Open(VarStore store)
            {
                base.Open(store);
                if (store != null)
                {
                    if (store.GetCount() > 0)
                    {
                        // Object 0 must be a List<AwardItemData>. A null, empty or differently
                        // typed value does nothing.
                        List<AwardItemData> datas = store.GetObject(0) as List<AwardItemData>;

                        if (datas != null && datas.Count > 0)
                        {
                            if (mItemScrollView != null)
                            {
                                mItemScrollView.SetObjectsToFill(new ArrayList(datas));
                                mItemScrollView.RefillCells(0);
                            }

                            // Each non-null entry is copied into an AwardItemCellData, with its
                            // itemType cast to the cell's ItemType enum. Null entries are left out
                            // here, though they still reach the scroll.
                            List<AwardItemCellData> getItems = new List<AwardItemCellData>();
                            for (int i = 0; i < datas.Count; i++)
                            {
                                AwardItemData item = datas[i];
                                if (item != null)
                                {
                                    AwardItemCellData data = new AwardItemCellData(
                                    item.ItemID,
                                    (AwardItemCellData.ItemType)item.itemType,
                                     item.ItemResPath,
                                     item.ItemDesc,
                                     item.ItemCount);

                                    getItems.Add(data);
                                }


                            }
                            // The award panel is shown with the converted list every time Open
                            // receives a non-empty list.
                            API.CommonUI.ShowAwardPanel(getItems);
                        }
                    }
                }
            }

            public override void Close()
            {
                base.Close();
            }

            public override void OnDestroy()
            {
                if (mItemScrollView != null)
                {
                    // The scroll is emptied before the reference is dropped.
                    mItemScrollView.ClearCells();
                    mItemScrollView = null;
                }
                if (mHideBtn != null)
                {
                    mHideBtn.onClick.RemoveListener(OnHideBtnClick);
                    mHideBtn = null;
                }

                base.OnDestroy();
            }

            private void OnHideBtnClick()
            {
                Close();
            }

        }

        /// <summary>
        /// Slot keys. Their numeric values 0 to 9 are also the record IDs looked up in OnShow, so
        /// reordering them changes which record each slot shows.
        /// </summary>
        enum DrawRollsItemPos
        {
            Item1,
            Item2,
            Item3,
            Item4,
            Item5,
            Item6,
            Item7,
            Item8,
            Item9,
            Item10,
        }
    }
}
