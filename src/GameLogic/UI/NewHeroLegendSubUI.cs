/*
 * Shows a hero's legend text next to a handbook of the hero's bonds, with one scroll cell per bond
 * and buttons to activate or upgrade each bond. Open passes a VarStore holding the General and the
 * source type into UpdateUI. UpdateUI fills the legend text, builds one IllustraCellData per bond
 * ID, sizes and places the handbook, and decides whether the handbook and its button show. Each
 * IllustraCell asks the bond service for its bond's state and levels, then fills nested horizontal
 * scrolls of IllustraPropCell bonus rows and IllustraHeroCell hero icons. Drag and scroll events
 * from a cell's hero scroll are sent upward so the outer vertical list still moves, and a
 * bond-change event refreshes the panel when it concerns the shown hero.
 */
using System;
using Civilization.Core.Var;
using Civilization.Core.Net;
using System.Collections.Generic;
using Civilization.GameLogic.Delegate;
using Civilization.GameLogic.Event;
using UnityEngine;
using UnityEngine.UI.Extends;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.Lanuch.Serializer;
using Civilization.Launch.Event;
using Civilization.Launch.Delegate;
using Civilization.Core.Event;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Helpers;
using System.Collections;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Shared state is mGeneral and mFromType, set by UpdateUI(VarStore) and read by the refresh,
    /// the fade logic and the bond-change handler, so UpdateUI(VarStore) has to run before the
    /// other members act on a hero.
    /// </summary>
    public class NewHeroLegendSubUI : ISubUI
    {
        /// <summary>
        /// Combined with the bond ID and the _Name suffix to form the localisation key of a bond's
        /// title.
        /// </summary>
        const string BondNamePrefix = "BondID";
        CText mLegendTxt;
        LoopVerticalScrollRect mIllustraScroll;
        /// <summary>
        /// UpdateUI gives HandBook, HandBookFrom and HandBookTo the same Y offset, so the three
        /// stay level with each other whatever height the handbook gets.
        /// </summary>
        RectTransform mHandBookRectTrans;
        RectTransform mHandBookRectTransFrom;
        RectTransform mHandBookRectTransTo;
        CButton mHandBookBtn;
        Button mCloseBtn;
        GameObject mHandBookRedpoint;
        TweenTransform mLegendContentTransTween;
        TweenTransform mHandBookTransTween;
        TweenAlpha mPanelAlphaTween;
        TweenAlpha mHandBookAlphaTween;

        /// <summary>
        /// Recomputed on every UpdateUI. It is true only when the hero has bonds and the panel came
        /// from the hero list, and FadeIn reads it to choose whether the handbook opens.
        /// </summary>
        bool mbCanShowHandBook;
        /// <summary>
        /// Direction for the next FadeHandBook call: false plays forward and shows the handbook,
        /// true plays reverse and hides it. FadeHandBook flips it after each call, so repeated
        /// handbook-button clicks alternate between showing and hiding.
        /// </summary>
        bool mbHandBookFadeState;
        /// <summary>
        /// Direction for the next FadeLegendContent call, with the same meaning and the same
        /// flip-after-use rule as the handbook flag.
        /// </summary>
        bool mbLegendContentFadeState;

        readonly Color HERO_INACTIVE_COLOR = Color.grey;
        readonly Color HERO_ACTIVE_COLOR = Color.green;

        General mGeneral;

        /// <summary>
        /// Source the panel was opened from, read from slot 1 of the VarStore. Only HERO_LIST
        /// enables the handbook and its slide.
        /// </summary>
        HeroCardPhoto.Type mFromType;

        public NewHeroLegendSubUI(UnityEngine.GameObject go, int deep)
           : base(go, deep, true)
        {

        }

        /// <summary>
        /// Looks up children once by path. A missing vertical scroll or close button is tolerated,
        /// but the handbook button is used without a check, so it must exist under LegendContent.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();
            mLegendTxt = GetChild<CText>("LegendContent/Viewport/Content/Legend/TxTScrollView/Viewport/Content");

            mIllustraScroll = GetChild<LoopVerticalScrollRect>("HandBook/LoopScrollRect");
            if (mIllustraScroll != null)
            {
                // Cells of the vertical list are IllustraCell. The four listeners receive the drag
                // events that each cell passes on from its inner horizontal hero scroll, so
                // dragging over the hero icons still scrolls the bond list.
                mIllustraScroll.SetCellClass<IllustraCell>();
                mIllustraScroll.AddEventListener(IllustraCell.OnBeginDragEventID, OnBeginDragEvent);
                mIllustraScroll.AddEventListener(IllustraCell.OnEndDragEventID, OnEndDragEvent);
                mIllustraScroll.AddEventListener(IllustraCell.OnDragEventID, OnDragEvent);
                mIllustraScroll.AddEventListener(IllustraCell.OnScrollEventID, OnScrollEvent);
            }

            mHandBookBtn = GetChild<CButton>("LegendContent/HandBookBtn");
            mHandBookBtn.onClick.AddListener(OnClickHandBookHandler);

            mHandBookRedpoint = GetChild("LegendContent/HandBookBtn/redpoint");
            mLegendContentTransTween = GetChild<TweenTransform>("LegendContent");
            mHandBookTransTween = GetChild<TweenTransform>("HandBook");
            mHandBookRectTrans = GetChild<RectTransform>("HandBook");
            mHandBookRectTransFrom = GetChild<RectTransform>("HandBookFrom");
            mHandBookRectTransTo = GetChild<RectTransform>("HandBookTo");

            // The panel's own alpha tween, played together with the legend content, fades the
            // whole panel.
            mPanelAlphaTween = GetComponent<TweenAlpha>();
            mHandBookAlphaTween = GetChild<TweenAlpha>("HandBook");
            mCloseBtn = GetChild<Button>("btnClose");
            if (mCloseBtn != null)
            {
                mCloseBtn.onClick.AddListener(OnClickBtnCloseHandler);
            }

            // Subscribes to bond-change notifications; OnDestroy removes this same handler.
            API.Event.Add(Civilization.Launch.Event.EventDefine.Reserved_Message_Define_16, OnHeroBondDataChangeHandler);

        }

        /// <summary>
        /// Every open refreshes from the given store, so reopening for another hero rebuilds the
        /// text, the bond list and the handbook layout.
        /// </summary>
        public override void Open(VarStore store)
        {
            base.Open(store);
            UpdateUI(store);
        }

        /// <summary>
        /// Expects slot 0 to hold the General and slot 1 the source type as an int. The source type
        /// is stored before the null check, so a store without a General still changes mFromType
        /// while keeping the previous hero.
        /// </summary>
        public void UpdateUI(VarStore store)
        {
            General general = store.GetObject(0) as General;
            mFromType = (HeroCardPhoto.Type)store.GetInt(1);
            if (general == null)
            {
                return;
            }

            mGeneral = general;

            UpdateUI();
        }

        /// <summary>
        /// Refreshes from mGeneral and mFromType, so a hero must already be set. If a serializer,
        /// the bond service or the hero info is missing, it returns early and changes nothing.
        /// </summary>
        public void UpdateUI()
        {
            DHeroBondLevelSer dHeroBondSer = API.Serial.GetXmlSerializer<DHeroBondLevelSer>(string.Empty);
            HeroBondDataService bondService = API.DataService.Get<HeroBondDataService>();
            HeroSerializer heroSer = API.Serial.GetSerializer<HeroSerializer>();
            if (bondService == null || heroSer == null || dHeroBondSer == null)
            {
                return;
            }

            HeroInfo heroInfo = heroSer.GetHeroInfoByHeroId(mGeneral.strID);
            if (heroInfo == null)
            {
                return;
            }

            List<int> bondIDList = dHeroBondSer.GetBondIDByHeroID(mGeneral.strID);//获取英雄传记ID列表
            if (mLegendTxt != null)
            {
                // The legend text is the localised string keyed by the hero ID followed by _Desc.
                string str = API.Text.GetUIString(API.StringHelper.StringBuilder(mGeneral.strID, "_Desc"));
                mLegendTxt.text = str;
            }

            bool bAllBondActived = false;
            List<HeroBondDataService.BondActiveState> stateList = new List<HeroBondDataService.BondActiveState>();
            // Builds one cell data per bond ID in list order. The loop scroll creates and recycles
            // IllustraCell instances and hands each one its data through SetData, where the cell
            // looks up its own state again.
            if (mIllustraScroll != null && bondIDList != null)
            {
                List<IllustraCellData> dataList = new List<IllustraCellData>();
                int currentLv = 0;
                int nextLv = 0;
                for (int i=0; i< bondIDList.Count; i++)
                {
                    // currentLv and nextLv are shared across iterations and only passed through;
                    // each cell later queries its own levels.
                    HeroBondDataService.BondActiveState state = bondService.GetBondActiveState(mGeneral.strID, bondIDList[i], ref currentLv, ref nextLv);
                    stateList.Add(state);
                    dataList.Add(new IllustraCellData(bondIDList[i],mGeneral));
                    if (state == HeroBondDataService.BondActiveState.CanActive || state == HeroBondDataService.BondActiveState.CanUpgrade)
                    {
                        bAllBondActived = true;
                    }
                }
                mIllustraScroll.SetObjectsToFill(new ArrayList(dataList));
                mIllustraScroll.RefreshCells();
            }

            // The handbook is only offered when the hero has at least one bond and the panel was
            // opened from the role's hero list (where the card's legend red point tells of a bond to
            // activate). Every other source hides both the handbook and its button.
            mbCanShowHandBook = false;
            if (bondIDList != null && bondIDList.Count > 0 && mFromType == HeroCardPhoto.Type.HERO_LIST)
            {
                mbCanShowHandBook = true;
            }

            if (mHandBookRectTrans != null)
            {
                // Height counts at most two bond cells at 185 units each (170 for the cell frame
                // plus 15 spacing). No bonds gives 0, one bond gives 185, and two or more give
                // 370, so the handbook never grows past two rows.
                float height = 155f;
                if (stateList != null)
                {
                    height = 0;
                    for (int i=0; i< stateList.Count && i < 2; i++)
                    {
                        height += 170;//除去PrefabHeroLegendCell的框
                        height += 15;//Layout的spacing
                    }
                }
                mHandBookRectTrans.sizeDelta = new Vector2(mHandBookRectTrans.sizeDelta.x, height);

                mHandBookRectTrans.gameObject.SetActive(mbCanShowHandBook);
                // Moves the handbook up by half of any height above one row. One bond gives 285 +
                // 0 = 285, two or more give 285 + (370 - 185) / 2 = 377.5, and no bonds gives
                // 192.5.
                float offsetY = 285 + (height - 185) / 2;
                mHandBookRectTrans.anchoredPosition = new UnityEngine.Vector2(mHandBookRectTrans.anchoredPosition.x, offsetY);
                // The From and To markers get the same Y, so they stay level with the resized
                // handbook.
                mHandBookRectTransFrom.anchoredPosition = new UnityEngine.Vector2(mHandBookRectTransFrom.anchoredPosition.x, offsetY);
                mHandBookRectTransTo.anchoredPosition = new UnityEngine.Vector2(mHandBookRectTransTo.anchoredPosition.x, offsetY);
            }

            if (mHandBookBtn != null)
            {
                mHandBookBtn.gameObject.SetActive(mbCanShowHandBook);
            }
        }

        /// <summary>
        /// The payload is read in its packing order: record mode, hero index, record info. Only the
        /// hero index decides the outcome: the panel refreshes when it matches the shown hero's
        /// objIndex, and any other hero's event is ignored.
        /// </summary>
        void OnHeroBondDataChangeHandler(ObjectEvent oEvent)
        {
            VarStore data = oEvent.data;
            if (data != null)
            {
                int index = 0;
                RecordMode recordMode = (RecordMode)data.GetInt(index++);
                int heroIndex = data.GetInt(index++);
                HeroBondRecordInfo info = data.GetObject(index++) as HeroBondRecordInfo;
                if (mGeneral != null && mGeneral.objIndex == heroIndex)
                {
                    UpdateUI();
                }
            }
        }

        /// <summary>
        /// Resets both flags before fading so the panel always opens forward, whatever earlier
        /// clicks left behind. When the handbook can't show, its flag is set true so its tweens
        /// play in reverse and it stays hidden. Either way, FadeHandBook flips the flag afterwards.
        /// </summary>
        public void FadeIn()
        {
            mbLegendContentFadeState = false;
            FadeLegendContent();

            if (mbCanShowHandBook)
            {
                mbHandBookFadeState = false;
                FadeHandBook();
            }            
            else
            {
                mbHandBookFadeState = true;
                FadeHandBook();
            }
            Active = true;
        }

        /// <summary>
        /// Both flags are set true so both parts play in reverse. After the two calls both flags
        /// are false again, ready for the next FadeIn.
        /// </summary>
        public void FadeOut()
        {
            mbHandBookFadeState = true;
            mbLegendContentFadeState = true;
            FadeLegendContent();
            FadeHandBook();
        }

        /// <summary>
        /// Plays the legend's transform tween and the panel alpha tween in the same direction,
        /// chosen by mbLegendContentFadeState, then flips the flag.
        /// </summary>
        void FadeLegendContent()
        {
            if (mLegendContentTransTween != null)
            {
                mLegendContentTransTween.enabled = true;
                if (mbLegendContentFadeState == false)
                {
                    mLegendContentTransTween.PlayForward();
                }
                else
                {
                    mLegendContentTransTween.PlayReverse();
                }
            }

            if (mPanelAlphaTween != null)
            {
                mPanelAlphaTween.enabled = true;
                if (mbLegendContentFadeState == false)
                {
                    mPanelAlphaTween.PlayForward();
                }
                else
                {
                    mPanelAlphaTween.PlayReverse();
                }
            }

            mbLegendContentFadeState = !mbLegendContentFadeState;
        }

        /// <summary>
        /// Follows the same play-then-flip pattern as FadeLegendContent for the handbook's position
        /// and alpha tweens, with the extra source check on the slide.
        /// </summary>
        void FadeHandBook()
        {
            if (mHandBookTransTween != null)
            {
                mHandBookTransTween.enabled = true;
                // The slide only plays forward for the hero list, but the alpha below still
                // follows the flag alone. So for other sources, opening only fades the panel in
                // place.
                if (mbHandBookFadeState == false && mFromType == HeroCardPhoto.Type.HERO_LIST)
                {
                    mHandBookTransTween.PlayForward();
                }
                else
                {
                    mHandBookTransTween.PlayReverse();
                }
            }

            if(mHandBookAlphaTween != null)
            {
                mHandBookAlphaTween.enabled = true;
                if(mbHandBookFadeState == false)
                {
                    mHandBookAlphaTween.PlayForward();
                }
                else
                {
                    mHandBookAlphaTween.PlayReverse();
                }
            }

            mbHandBookFadeState = !mbHandBookFadeState;
        }

        /// <summary>
        /// After FadeIn has shown the handbook, its flag is true, so the first click hides it and
        /// the next click shows it again.
        /// </summary>
        void OnClickHandBookHandler()
        {
            FadeHandBook();
        }

        /// <summary>
        /// Calls base.Close directly, because this class's own Close override is empty.
        /// </summary>
        void OnClickBtnCloseHandler()
        {
            base.Close();
        }

        /// <summary>
        /// Left empty, so a Close call made through this type leaves the panel open; only the close
        /// button's handler reaches base.Close.
        /// </summary>
        public override void Close()
        {
        }

        /// <summary>
        /// Releases the listeners added in OnStart and unsubscribes from bond-change events, so no
        /// handler runs against a destroyed panel.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            if (mLegendTxt != null)
            {
                mLegendTxt = null;
            }

            if (mHandBookBtn != null)
            {
                mHandBookBtn.onClick.RemoveListener(OnClickHandBookHandler);
                mHandBookBtn = null;
            }

            if (mIllustraScroll != null)
            {
                // The cells are cleared before the scroll's listeners are removed and its
                // reference is dropped.
                mIllustraScroll.ClearCells();
                mIllustraScroll.RemoveEventListeners();
                mIllustraScroll = null;
            }
            if (mCloseBtn != null)
            {
                mCloseBtn.onClick.RemoveListener(OnClickBtnCloseHandler);
                mCloseBtn = null;
            }
            API.Event.Remove(Civilization.Launch.Event.EventDefine.Reserved_Message_Define_16, OnHeroBondDataChangeHandler);
        }

        /// <summary>
        /// Receives a drag start passed on by an IllustraCell. Slot 0 of the event data holds the
        /// PointerEventData, which goes to the vertical scroll so it begins dragging as if the
        /// pointer were on it directly.
        /// </summary>
        public void OnBeginDragEvent(BubbleEventBase bEvent)
        {
            BubbleEvent uievent = bEvent as BubbleEvent;
            if (uievent != null && uievent.data != null)
            {
                PointerEventData pointData = uievent.data.GetObject(0) as PointerEventData;
                if (pointData != null && mIllustraScroll != null)
                {
                    mIllustraScroll.OnBeginDrag(pointData);
                }
            }
        }

        /// <summary>
        /// Ends the vertical scroll's drag with the pointer data forwarded from a cell.
        /// </summary>
        public void OnEndDragEvent(BubbleEventBase bEvent)
        {
            BubbleEvent uievent = bEvent as BubbleEvent;
            if (uievent != null && uievent.data != null)
            {
                PointerEventData pointData = uievent.data.GetObject(0) as PointerEventData;
                if (pointData != null && mIllustraScroll != null)
                {
                    mIllustraScroll.OnEndDrag(pointData);
                }
            }
        }

        /// <summary>
        /// Moves the vertical scroll with each drag step forwarded from a cell.
        /// </summary>
        public void OnDragEvent(BubbleEventBase bEvent)
        {
            BubbleEvent uievent = bEvent as BubbleEvent;
            if (uievent != null && uievent.data != null)
            {
                PointerEventData pointData = uievent.data.GetObject(0) as PointerEventData;
                if (pointData != null && mIllustraScroll != null)
                {
                    mIllustraScroll.OnDrag(pointData);
                }
            }
        }

        /// <summary>
        /// Forwards mouse-wheel scrolling over a cell's hero icons to the vertical scroll.
        /// </summary>
        public void OnScrollEvent(BubbleEventBase bEvent)
        {
            BubbleEvent uievent = bEvent as BubbleEvent;
            if (uievent != null && uievent.data != null)
            {
                PointerEventData pointData = uievent.data.GetObject(0) as PointerEventData;
                if (pointData != null && mIllustraScroll != null)
                {
                    mIllustraScroll.OnScroll(pointData);
                }
            }
        }

        /// <summary>
        /// Per-cell data: a bond ID together with the hero that owns the bond.
        /// </summary>
        public class IllustraCellData
        {
            public int bondID;
            public General general;
            public IllustraCellData(int b, General g)
            {
                bondID = b;
                general = g;
            }
        }

        /// <summary>
        /// One handbook row for one bond. It holds a current-level block with bonuses and an
        /// activate button, a next-level block with bonuses and an upgrade button, and a horizontal
        /// list of the heroes named in the bond level's config.
        /// </summary>
        public class IllustraCell : ScrollCellBase
        {
            /// <summary>
            /// IDs used when passing on the inner hero scroll's drag and scroll events; the parent
            /// panel listens for these same constants.
            /// </summary>
            public const int OnBeginDragEventID = 20003;
            public const int OnEndDragEventID = 20004;
            public const int OnDragEventID = 20005;
            public const int OnScrollEventID = 20006;

            public const int OnClickItemID = 20007;

            CText mCurrentBondNameTxt;
            CText mNextBondNameTxt;
            LoopHorizontalScrollRect mHeroScrollRect;
            LoopHorizontalScrollRect mCurrentPropScrollRect;
            LoopHorizontalScrollRect mNextPropScrollRect;
            IllustraCellData mData;

            GameObject mCurrentBondGo;
            GameObject mNextBondGo;

            CButton mActiveBondBtn;
            CButton mUpgradeBondBtn;

            GameObject mActiveBondRedpoint;
            GameObject mUpgradeBondRedpoint;

            /// <summary>
            /// Filled through the ref arguments of GetBondActiveState in UpdateUI. The activate and
            /// upgrade buttons reuse them as the level to send.
            /// </summary>
            int mCurrentBondLv;
            int mNextBondLv;
            public IllustraCell()
            {

            }

            /// <summary>
            /// Finds children by path. The two bonus scrolls hold IllustraPropCell and the hero
            /// scroll holds IllustraHeroCell.
            /// </summary>
            public override void Init()
            {
                mCurrentBondNameTxt = GetChild<CText>("Layout/CurrentBond/Title");
                mNextBondNameTxt = GetChild<CText>("Layout/NextBond/Title");
                mCurrentPropScrollRect = GetChild<LoopHorizontalScrollRect>("Layout/CurrentBond/PropScroll");
                if (mCurrentPropScrollRect != null)
                {
                    mCurrentPropScrollRect.SetCellClass<IllustraPropCell>();
                }
                mNextPropScrollRect = GetChild<LoopHorizontalScrollRect>("Layout/NextBond/PropScroll");
                if (mNextPropScrollRect != null)
                {
                    mNextPropScrollRect.SetCellClass<IllustraPropCell>();
                }
                mHeroScrollRect = GetChild<LoopHorizontalScrollRect>("Layout/HeroScroll");
                if (mHeroScrollRect != null)
                {
                    mHeroScrollRect.SetCellClass<IllustraHeroCell>();
                    // Listens to the hero scroll's own drag and scroll events so they can be sent
                    // up to the parent list.
                    mHeroScrollRect.AddEventListener(LoopScrollRect.BEGIN_DRAG_EVENT, OnBeginDragEvent);
                    mHeroScrollRect.AddEventListener(LoopScrollRect.END_DRAG_EVENT, OnEndDragEvent);
                    mHeroScrollRect.AddEventListener(LoopScrollRect.DRAG_EVENT, OnDragEvent);
                    mHeroScrollRect.AddEventListener(LoopScrollRect.SCROLL_EVENT, OnScrollEvent);
                }
                mCurrentBondGo = GetChild("Layout/CurrentBond");
                mNextBondGo = GetChild("Layout/NextBond");
                mActiveBondBtn = GetChild<CButton>("Layout/CurrentBond/ActiveBondBtn");
                if (mActiveBondBtn != null)
                {
                    mActiveBondBtn.onClick.AddListener(OnClickActiveBondHandler);
                }
                mUpgradeBondBtn = GetChild<CButton>("Layout/NextBond/UpgradeBondBtn");
                if (mUpgradeBondBtn != null)
                {
                    mUpgradeBondBtn.onClick.AddListener(OnClickUpgradeBondHandler);
                }
                mActiveBondRedpoint = GetChild("Layout/CurrentBond/ActiveBondBtn/RedPoint");
                mUpgradeBondRedpoint = GetChild("Layout/NextBond/UpgradeBondBtn/RedPoint");
            }

            /// <summary>
            /// Called by the scroll whenever this cell is bound or rebound to data; each call
            /// rebuilds the whole cell.
            /// </summary>
            public override void SetData(object value)
            {
                base.SetData(value);
                mData = value as IllustraCellData;
                UpdateUI();
            }


            void UpdateUI()
            {
                HeroPropPackSerializer propSerializer = API.Serial.GetSerializer<HeroPropPackSerializer>();
                GeneralInfoService generalInfoSer = API.DataService.Get<GeneralInfoService>();
                HeroBondDataService bondService = API.DataService.Get<HeroBondDataService>();

                // A missing service, data, hero or scroll leaves the cell as it was.
                if (propSerializer == null || generalInfoSer == null || bondService == null || mData == null || mData.general == null || mHeroScrollRect == null || mCurrentPropScrollRect == null)
                {
                    return;
                }

                HeroBondDataService.BondActiveState bondState = bondService.GetBondActiveState(mData.general.strID, mData.bondID, ref mNextBondLv, ref mCurrentBondLv);

                // A level below 1 is looked up and shown as level 1. So for mCurrentBondLv 0, the
                // row presents level 1's config, title and bonuses.
                DHeroBondLevelInfo currentBondInfo = HeroManager.Instance.GetHeroBondConfig(mData.bondID, mCurrentBondLv < 1 ? 1 : mCurrentBondLv);
                DHeroBondLevelInfo nextBondInfo = HeroManager.Instance.GetHeroBondConfig(mData.bondID, mNextBondLv);
                if (currentBondInfo != null && currentBondInfo.HeroInfo != null)
                {
                    string str = API.Text.GetUIString(API.StringHelper.StringBuilder(BondNamePrefix, mData.bondID, "_Name"));
                    str = API.StringHelper.StringBuilder(str, " ", API.Text.GetUIString("HeroCardInfoPanel_Level", mCurrentBondLv < 1 ? "1" : mCurrentBondLv.ToString()));
                    // The title is wrapped in the green colour string for every state except
                    // CantActive, which gets a grey rich-text colour tag.
                    if(bondState != HeroBondDataService.BondActiveState.CantActive)
                    {
                        str = API.Text.GetUIString("StaticsFontColorGreen", str);
                    }
                    else
                    {
                        str = string.Format("<color=#BCBCBCFF>{0}</color>", str);
                    }

                    if (mCurrentBondNameTxt != null)
                    {
                        mCurrentBondNameTxt.text = str;
                    }

                    HeroPropPackInfo currentPropInfo = propSerializer.GetProppackInfoById(currentBondInfo.PackID);
                    if (currentPropInfo != null && mCurrentPropScrollRect != null)
                    {
                        mCurrentPropScrollRect.ClearCells();
                        mCurrentPropScrollRect.SetObjectsToFill(new ArrayList(currentPropInfo.PropList));
                        mCurrentPropScrollRect.RefreshCells();
                    }

                    if (mActiveBondBtn != null)
                    {
                        // The activate button is shown only for CanActive or CantActive, and it is
                        // clickable only for CanActive.
                        mActiveBondBtn.interactable = bondState == HeroBondDataService.BondActiveState.CanActive;
                        mActiveBondBtn.gameObject.SetActive(bondState == HeroBondDataService.BondActiveState.CanActive || bondState == HeroBondDataService.BondActiveState.CantActive);
                    }
                }
                // For a bond not yet active, or one at Limit, the next-level block is hidden and
                // the hero list shows the current level's heroes.
                if(bondState == HeroBondDataService.BondActiveState.CanActive || bondState == HeroBondDataService.BondActiveState.CantActive || bondState == HeroBondDataService.BondActiveState.Limit)
                {
                    mNextBondGo.SetActive(false);
                    if (mHeroScrollRect != null && currentBondInfo != null)
                    {
                        mHeroScrollRect.ClearCells();
                        mHeroScrollRect.SetObjectsToFill(new ArrayList(currentBondInfo.HeroInfo));
                        mHeroScrollRect.RefreshCells();
                    }
                }
                else if(bondState == HeroBondDataService.BondActiveState.Actived || bondState == HeroBondDataService.BondActiveState.CanUpgrade)
                {
                    // For Actived or CanUpgrade, the next-level block shows with the next level's
                    // heroes and bonuses, and the upgrade button is clickable only for CanUpgrade.
                    mNextBondGo.SetActive(true);
                    if (mHeroScrollRect != null && nextBondInfo != null)
                    {
                        mHeroScrollRect.ClearCells();
                        mHeroScrollRect.SetObjectsToFill(new ArrayList(nextBondInfo.HeroInfo));
                        mHeroScrollRect.RefreshCells();
                    }

                    if (mNextPropScrollRect != null && nextBondInfo != null)
                    {
                        HeroPropPackInfo nextPropInfo = propSerializer.GetProppackInfoById(nextBondInfo.PackID);
                        if (nextPropInfo != null)
                        {
                            mNextPropScrollRect.ClearCells();
                            mNextPropScrollRect.SetObjectsToFill(new ArrayList(nextPropInfo.PropList));
                            mNextPropScrollRect.RefreshCells();
                        }
                    }

                    if(mUpgradeBondBtn != null)
                    {
                        mUpgradeBondBtn.interactable = bondState == HeroBondDataService.BondActiveState.CanUpgrade;
                    }
                }

                // The red points follow the clickable state: one on activate for CanActive, one on
                // upgrade for CanUpgrade.
                if(mActiveBondRedpoint != null)
                {
                    mActiveBondRedpoint.SetActive(bondState == HeroBondDataService.BondActiveState.CanActive);
                }

                if(mUpgradeBondRedpoint != null)
                {
                    mUpgradeBondRedpoint.SetActive(bondState == HeroBondDataService.BondActiveState.CanUpgrade);
                }
            }

            void OnClickItem()
            {
                VarStore store = VarStore.CreateVarStore();
                DispatchEvent(new UIEvent(IllustraCell.OnClickItemID, store));
            }

            /// <summary>
            /// Requests activation at mCurrentBondLv, the level filled in by the last UpdateUI.
            /// </summary>
            void OnClickActiveBondHandler()
            {
                HeroBondDataService bondService = API.DataService.Get<HeroBondDataService>();
                if(bondService != null && mData != null && mData.general != null)
                {
                    bondService.SendActiveOrUpgradeBond(mData.general, mData.bondID, mCurrentBondLv);
                }
            }

            /// <summary>
            /// Requests the upgrade at mNextBondLv, the level filled in by the last UpdateUI.
            /// </summary>
            void OnClickUpgradeBondHandler()
            {
                HeroBondDataService bondService = API.DataService.Get<HeroBondDataService>();
                if (bondService != null && mData != null && mData.general != null)
                {
                    bondService.SendActiveOrUpgradeBond(mData.general, mData.bondID, mNextBondLv);
                }
            }

            /// <summary>
            /// Removes the button listeners added in Init and clears the inner scrolls before the
            /// base teardown.
            /// </summary>
            public override void Destroy()
            {
                if(mCurrentBondNameTxt != null)
                {
                    mCurrentBondNameTxt = null;
                }

                if(mCurrentPropScrollRect != null)
                {
                    mCurrentPropScrollRect.ClearCells();
                    mCurrentPropScrollRect.RemoveEventListeners();
                    mCurrentPropScrollRect = null;
                }

                if (mHeroScrollRect != null)
                {
                    mHeroScrollRect.ClearCells();
                    mHeroScrollRect.RemoveEventListeners();
                    mHeroScrollRect = null;
                }

                if (mActiveBondBtn != null)
                {
                    mActiveBondBtn.onClick.RemoveListener(OnClickActiveBondHandler);
                    mActiveBondBtn = null;
                }

                if (mUpgradeBondBtn != null)
                {
                    mUpgradeBondBtn.onClick.RemoveListener(OnClickUpgradeBondHandler);
                    mUpgradeBondBtn = null;
                }

                base.Destroy();
            }

            //向予ScrollRect滚动控制权
            public void OnBeginDragEvent(BubbleEventBase bEvent)
            {
                // Sends the same pointer data on under OnBeginDragEventID, so the event bubbles to
                // the parent panel's vertical scroll.
                BubbleEvent uievent = bEvent as BubbleEvent;
                if (uievent != null && uievent.data != null)
                {
                    BubbleEvent bubbleEvent = new BubbleEvent(OnBeginDragEventID, uievent.data);
                    DispatchEvent(bubbleEvent);
                }
            }

            public void OnEndDragEvent(BubbleEventBase bEvent)
            {
                // Passes the drag end upward under OnEndDragEventID.
                BubbleEvent uievent = bEvent as BubbleEvent;
                if (uievent != null && uievent.data != null)
                {
                    BubbleEvent bubbleEvent = new BubbleEvent(OnEndDragEventID, uievent.data);
                    DispatchEvent(bubbleEvent);
                }
            }

            public void OnDragEvent(BubbleEventBase bEvent)
            {
                // Passes each drag step upward under OnDragEventID.
                BubbleEvent uievent = bEvent as BubbleEvent;
                if (uievent != null && uievent.data != null)
                {
                    BubbleEvent bubbleEvent = new BubbleEvent(OnDragEventID, uievent.data);
                    DispatchEvent(bubbleEvent);
                }
            }

            public void OnScrollEvent(BubbleEventBase bEvent)
            {
                // Passes scroll-wheel input upward under OnScrollEventID.
                BubbleEvent uievent = bEvent as BubbleEvent;
                if (uievent != null && uievent.data != null)
                {
                    BubbleEvent bubbleEvent = new BubbleEvent(OnScrollEventID, uievent.data);
                    DispatchEvent(bubbleEvent);
                }
            }
        }

        /// <summary>
        /// One bonus row: an icon chosen by the attribute name, and its value text.
        /// </summary>
        public class IllustraPropCell : ScrollCellBase
        {
            public const int OnClickItemID = 20007;

            CImage mIconImg;
            CText mPropTxt;

            PropInfo mData;

            public IllustraPropCell()
            {

            }
            public override void Init()
            {
                mIconImg = GetChild<CImage>("Image");
                mPropTxt = GetChild<CText>("Value");
            }

            void OnClickItem()
            {
                VarStore store = VarStore.CreateVarStore();
                DispatchEvent(new UIEvent(IllustraCell.OnClickItemID, store));
            }

            public override void SetData(object value)
            {
                base.SetData(value);
                mData = value as PropInfo;
                // Data that is not a PropInfo leaves the icon and text unchanged.
                if(mData == null)
                {
                    return;
                }

                if (mPropTxt != null)
                {
                    // The value text is the UIHeroLevelUp010 string formatted with the bonus
                    // value.
                    mPropTxt.text = API.Text.GetUIString("UIHeroLevelUp010", mData.PropVaule);
                }
                if (mIconImg != null)
                {
                    // The four known attribute names map to their card icons. Any other name shows
                    // the empty-star sprite and logs an error naming the attribute.
                    switch (mData.PropName)
                    {
                        case "AtkAdd":
                            mIconImg.ChangeSprite("UI_CardInfo_Atk");
                            break;
                        case "DefAdd":
                            mIconImg.ChangeSprite("UI_CardInfo_Def");
                            break;
                        case "DevelopAdd":
                            mIconImg.ChangeSprite("UI_CardInfo_Spd");
                            break;
                        case "PolicyAdd":
                            mIconImg.ChangeSprite("UI_CardInfo_Pol");
                            break;
                        default:
                            mIconImg.ChangeSprite("UI_CardInfo_EmptyStar");
                            LogHelper.LogError(API.StringHelper.StringBuilder("Missing Prop Img: ", mData.PropName));
                            break;
                    }
                }
            }

            public override void Destroy()
            {
                mIconImg = null;
                mPropTxt = null;
                base.Destroy();
            }
        }

        /// <summary>
        /// One hero icon from a bond level's hero list. It is greyed unless the player has the hero
        /// at the listed stage or higher.
        /// </summary>
        public class IllustraHeroCell : ScrollCellBase
        {
            public const int OnClickPropItemID = 20007;

            PropItemBase mPropItem;

            General mGeneral;

            public IllustraHeroCell()
            {

            }

            public override void Init()
            {
                // Reuses a PropItemBase already on the cell's object or adds one, so SetData
                // always has an item to fill.
                mPropItem = GetComponent<PropItemBase>();
                if(mPropItem == null)
                {
                    mPropItem = gameObject.AddComponent<PropItemBase>();
                }
            }

            void OnClickPropItem()
            {
            }

            public override void SetData(object value)
            {
                base.SetData(value);
                // Expects an SI_ItemInfo whose ItemName is a hero ID and whose ItemVaule is a
                // stage. Any other value, or an empty name, leaves the cell unchanged.
                SI_ItemInfo itemInfo = value as SI_ItemInfo;
                if (itemInfo != null && !string.IsNullOrEmpty(itemInfo.ItemName))
                {
                    // Stays greyed unless the found hero's nStage reaches ItemVaule. For ItemVaule
                    // 3, a hero at stage 4 shows in colour, while one at stage 2, or one not
                    // found, shows grey.
                    bool bHide = true;
                    GeneralInfoService generalSer = API.DataService.Get<GeneralInfoService>();

                    if (generalSer != null)
                    {
                        General general = null;
                        if(!generalSer.HasGenOrOrEvoByID(itemInfo.ItemName, ref general, true, true, false, false))
                        {
                            bHide = true;
                        }
                        else if (general != null && general.nStage >= itemInfo.ItemVaule)
                        {
                            bHide = false;
                        }
                    }
                    // The card fetched for display is given the listed stage before it is passed
                    // to the item.
                    mGeneral = generalSer.GetCard(itemInfo.ItemName);
                    if(mGeneral != null)
                    {
                        mGeneral.nStage = itemInfo.ItemVaule;
                    }
                    if (mPropItem != null && mGeneral != null)
                    {
                        // Init runs on every SetData with the empty click handler. The item then
                        // shows the card and is greyed according to bHide.
                        mPropItem.Init(OnClickPropItem);
                        mPropItem.SetData(mGeneral);
                        mPropItem.SetGray(bHide);
                    }
                }
            }

            public override void Destroy()
            {
                // Tears down the PropItemBase found or added in Init, then the base cell.
                mPropItem.Destroy();
                base.Destroy();
            }
        }
    }
}
