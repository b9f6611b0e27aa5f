/*
 * Previews free talents: a scrolling icon list of talent entries and a scrolling detail view for
 * the selected one. OnShow reads a count and that many FreeTalentPointCellData objects from its
 * VarStore, hides the detail area and dispatches ShowedEventID. ShowIcons needs that list, so it
 * only has an effect after OnShow. ShowIcons fills each entry's condition texts from hero data,
 * sorts the entries by colour, highest first, and fills the icon list. A bubbled click from an
 * icon cell selects that index, stores the cell's data in mSelTalentCellData and rebuilds the
 * detail rows with OnSelFreeTalentItem. It then re-dispatches OnClickTalentItemEventID with the
 * cell attached. Drag and scroll events that bubble up from detail cells are fed back into the
 * detail scroll rect.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using System.Collections;
using System.Collections.Generic;
using Civilization.Core.Event;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.GameLogic.UI;
using Civilization.Lanuch.Serializer;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.Model;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml;

namespace Civilization.GameLogic.UI
{ 
	public class TalentTreePreviewPanel : IPanel 
	{ 
        //"预览未解锁的自由天赋"
        public const int ON_CLICK_FREE_LEARN = 1110;

        public const int ShowedEventID = 2000;
        /// <summary>
        /// Used twice: as the bubble event the icon cells raise, carrying the cell as object 0 and
        /// its index as int 1, and as the ID of the UIEvent this panel re-dispatches with the cell
        /// as object 0.
        /// </summary>
        public const int OnClickTalentItemEventID = 2001;

    #region 对象
        private CText mTipsNoneTxt;
        private CText mTypeCountTxt;
        private LoopVerticalScrollRect mIconScroll;//未解锁的自由天赋列表
        private LoopVerticalScrollRect mDetailScroll;//自由天赋详情
        private Button mbtnClose;

        //天赋详情
        private CText mDetailTitleTxt;//自由天赋标题
        private CRawImage mSelIcon;//选中的图片
        private CRawImage mSelTalenBg;//自由天赋底板
        private CImage mSelIconImg;

        //所有未学到的自由天赋
        private CText mShowAllTxt;
        //所有可学到的自由天赋
        private CText mShowCouldLearnTxt;
        //所有已学到的自由天赋
        private CText mShowHasTxt;


        private GameObject mDetailObj;//详情面板
        private GameObject mStarsObj;//颜色

        /// <summary>
        /// Null until the first icon click, so OnSelFreeTalentItem and OnClickUpgradeHandler return
        /// early before then.
        /// </summary>
        private FreeTalentPointCellData mSelTalentCellData;
        /// <summary>
        /// Stored by ShowIcons and released in OnDestroy.
        /// </summary>
        private Dictionary<string, int> mLearntHeroDic;//已经获取到的英雄
        /// <summary>
        /// Rebuilt from the VarStore on every OnShow, then updated in place and sorted by
        /// ShowIcons.
        /// </summary>
        private List<FreeTalentPointCellData> mlearntFreeTalentList;//已经获取到的自由天赋点
    #endregion
        public TalentTreePreviewPanel()
            : base("TalentTreePreview", true)
        {
        }

        /// <summary>
        /// Drag, end-drag, drag and scroll events bubbled from detail cells are passed back into
        /// mDetailScroll's own handlers through the four On...Event methods below.
        /// </summary>
        public override void OnStart()
        {
			mbtnClose = GetChild<Button>("BG/BtnClose");
            mbtnClose.onClick.AddListener(OnClickBtnCloseHandler);
            mDetailScroll = GetChild<LoopVerticalScrollRect>("Detail/ContentScroll");
            mDetailScroll.SetCellClass<TalentLearnDetailCell>();
            mDetailScroll.AddEventListener((int)GCEvent.ScrollRectBeginDrag, OnBeginDragEvent);
            mDetailScroll.AddEventListener((int)GCEvent.ScrollRectEndDrag, OnEndDragEvent);
            mDetailScroll.AddEventListener((int)GCEvent.ScrollRectOnDrag, OnDragEvent);
            mDetailScroll.AddEventListener((int)GCEvent.ScrollRectOnScroll, OnScrollEvent);
            mIconScroll = GetChild<LoopVerticalScrollRect>("ToLearn/IconScroll");
            mIconScroll.SetCellClass<FreeTalentPreviewPointCell>();
            mIconScroll.AddEventListener(OnClickTalentItemEventID, OnClickTalentPointCallBack);
            mTypeCountTxt = GetChild<CText>("ToLearn/TypeCountTxt");
            mTipsNoneTxt = GetChild<CText>("ToLearn/TipNone");

            mSelTalenBg = GetChild<CRawImage>("Detail/Icon/Mask/Bg");
            mSelIcon = GetChild<CRawImage>("Detail/Icon/Mask/Icon");
            mDetailTitleTxt = GetChild<CText>("Detail/Title");
            mSelIconImg = GetChild<CImage>("Detail/Icon/Mask/Icon2");
            mDetailObj = GetChild("Detail");
            mStarsObj = GetChild("Detail/stars");

            mShowAllTxt = GetChild<CText>("ToLearn/ToggleGroup/ToggleShowAll/Text");
            mShowCouldLearnTxt = GetChild<CText>("ToLearn/ToggleGroup/ToggleCouldLearn/Text");
            mShowHasTxt = GetChild<CText>("ToLearn/ToggleGroup/ToggleShowHas/Text");
        }

        /// <summary>
        /// Expected VarStore layout: an int count at index 0, then that many objects. For example,
        /// a count of 3 means objects at indices 1, 2 and 3. The `as` cast stores null for any
        /// object that is not FreeTalentPointCellData.
        /// </summary>
        public override void OnShow(VarStore varStore = null)
		{
			base.OnShow();
            int iIndex = 0;
            int nCount = varStore.GetInt(iIndex++);
            mlearntFreeTalentList = new List<FreeTalentPointCellData>();
            for (int i = 0; i < nCount; ++i)
            {
                FreeTalentPointCellData data = varStore.GetObject(iIndex++) as FreeTalentPointCellData;
                mlearntFreeTalentList.Add(data);
            }

            // The detail area stays hidden until OnSelFreeTalentItem turns it on.
            mDetailObj.SetActive(false);
            this.DispatchEvent(new UIEvent(ShowedEventID));
        }

        /// <summary>
        /// Compares right to left, so List.Sort orders by color descending; colours 3, 5, 4 become
        /// 5, 4, 3. List.Sort is not stable, so entries with equal colours may change order.
        /// </summary>
        int SortFreeTalentPointCellData(FreeTalentPointCellData left, FreeTalentPointCellData right)
        {
            return right.color.CompareTo(left.color);
        }
        public override void OnHide()
        {
            base.OnHide();
        }

        public override void OnDestroy()
        {
			if (mbtnClose != null)
            {
                mbtnClose.onClick.RemoveListener(OnClickBtnCloseHandler);
                mbtnClose = null;
            }
            if (mIconScroll != null)
            {
                mIconScroll.RemoveEventListener(OnClickTalentItemEventID, OnClickTalentPointCallBack);
                mIconScroll.ClearCells();
                mIconScroll = null;
            }
            if (mDetailScroll != null)
            {
                mDetailScroll.RemoveEventListeners();
                mDetailScroll.ClearCells();
                mDetailScroll = null;
            }
            if (mLearntHeroDic != null)
            {
                mLearntHeroDic.Clear();
                mLearntHeroDic = null;
            }
            if (mlearntFreeTalentList != null)
            {
                mlearntFreeTalentList.Clear();
                mlearntFreeTalentList = null;
            }
            base.OnDestroy();
        }

        void OnClickBtnCloseHandler()
        {
            this.DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE));
        }

        /// <summary>
        /// Without a selected talent nothing is sent.
        /// </summary>
        void OnClickUpgradeHandler()
        {
            if (mSelTalentCellData == null || mSelTalentCellData.dfreeItemInfo == null)
                return;
            VarStore varstore = VarStore.CreateVarStore();
            varstore.AddString(mSelTalentCellData.dfreeItemInfo.ID);
            this.DispatchEvent(new UIEvent(ON_CLICK_FREE_LEARN, varstore));
            return;
        }

        /// <summary>
        /// Reads the clicked cell from object 0 and its index from int 1; a payload without a cell
        /// is ignored.
        /// </summary>
        void OnClickTalentPointCallBack(BubbleEventBase bEvent)
        {
            BubbleEvent be = bEvent as BubbleEvent;
            if (be == null || be.data == null)
                return;
            FreeTalentPreviewPointCell pointCell = be.data.GetObject(0) as FreeTalentPreviewPointCell;
            if (pointCell == null)
                return;
            int nIndex = be.data.GetInt(1);
            mIconScroll.SelectedIndex = nIndex;
            // The new SelectedIndex only shows after the cells are refreshed, and
            // ForceUpdateCanvases rebuilds the layout now instead of at the end of the frame.
            mIconScroll.RefreshCells();
            Canvas.ForceUpdateCanvases();

            mSelTalentCellData = pointCell.mCellData;
            // Passing null builds the detail without the section listing generals who have the
            // talent; the re-dispatched event follows.
            OnSelFreeTalentItem(null);
            VarStore varstore = VarStore.CreateVarStore();
            varstore.AddObject(pointCell);
            this.DispatchEvent(new UIEvent(OnClickTalentItemEventID, varstore));
        }

        /// <summary>
        /// Returns without changes if OnShow has not built the list or if any of the six
        /// serializers is missing, although only heroSer is used in the loop. Entries whose talent
        /// ID has no HeroInfo are skipped but stay in the list, so they are still sorted and shown
        /// with their old texts.
        /// </summary>
        public void ShowIcons(Dictionary<string, int> learntDic)
        {
            mLearntHeroDic = learntDic;

            SoldierSubTypeLvSerializer subSoldierLvSerializer = API.Serial.GetSerializer<SoldierSubTypeLvSerializer>();
            DSubSoldierTypeInfoSer subTypeInfoSer = API.Serial.GetXmlSerializer<DSubSoldierTypeInfoSer>();
            DFreeTalentItemSer freeTalentItemSer = API.Serial.GetXmlSerializer<DFreeTalentItemSer>();
            DSoldierEvoSer soldierEvoSer = API.Serial.GetXmlSerializer<DSoldierEvoSer>();
            HeroSerializer heroSer = API.Serial.GetSerializer<HeroSerializer>();
            if (mlearntFreeTalentList == null || freeTalentItemSer == null || subTypeInfoSer == null || null == heroSer || subSoldierLvSerializer == null || soldierEvoSer == null)
                return;
            //显示自由天赋(已获得的和未获得的)
            for (int i = 0; i < mlearntFreeTalentList.Count; i++)
            {
                HeroInfo baseGeneral = heroSer.GetHeroInfoByHeroId(mlearntFreeTalentList[i].dfreeItemInfo.ID);
                if (null == baseGeneral)
                {
                    continue;
                }
                FreeTalentPointCellData data = mlearntFreeTalentList[i];
                data.type = FreeTalentPointCellData.FreeTalentPointCellDataType.ToLearn;
                // pointIndex records the position before sorting, so after the Sort below it need
                // not equal the entry's position in the list.
                data.pointIndex = i;

                data.color = baseGeneral.Color;
                data.learnLvCondStr = API.Text.GetUIString("UI_FreeTalent_04", data.dfreeItemInfo.LearnLevel);
                data.soldierTypeCondStr = API.Text.GetUIString("UI_FreeTalent_05", GetSoldierContent(data.dfreeItemInfo));
                // A single space, so the rule-3 row in the detail is shown blank.
                data.learnAmountCondStr = " ";
                // Set to true for every entry processed here, so OnSelFreeTalentItem never adds
                // the rule-4 row for them; the colour-5 string is still set when Color is 5 or
                // more.
                data.learntSameTypeOrColor5Cond = true;
                if (baseGeneral.Color >= 5)
                    data.learntSameTypeOrColor5CondStr = API.Text.GetUIString("UI_FreeTalent_07", 5);
            }
            mlearntFreeTalentList.Sort(SortFreeTalentPointCellData);
            ShowIcon(mlearntFreeTalentList);
        }

        /// <summary>
        /// The detail area becomes visible before the null check, so with no selection it shows
        /// whatever rows it held before. If no DSuperItemInfo is found, the stars, title and icons
        /// keep their previous state, but the rows are still rebuilt.
        /// </summary>
        public void OnSelFreeTalentItem(List<string> generalIDList)
        {
            mDetailObj.SetActive(true);
            if (mSelTalentCellData == null || mSelTalentCellData.dfreeItemInfo == null)
                return;
            DSuperItemInfo dsuperItemInfo = DSerMgr.Ins.SuperItemSer.GetHeroInfoByHeroId(mSelTalentCellData.dfreeItemInfo.ID);
            if (dsuperItemInfo != null)
            {
                if (mStarsObj != null)
                {
                    // Turns on the first Color star children of the five; for example, Color 3
                    // leaves stars 0–2 on and stars 3–4 off.
                    for (int j = 0; j < 5; ++j)
                    {
                        if (mStarsObj.transform.GetChild(j) != null)
                            mStarsObj.transform.GetChild(j).gameObject.SetActive(j < dsuperItemInfo.Color);
                    }
                }

                mDetailTitleTxt.text = API.Text.GetUIString("UI_FreeTalent_13", API.Text.GetNameString(dsuperItemInfo.Name));
                // Icon names containing "SkillType_" use the sprite image, and all others load a
                // raw texture from the talent-tree icon path; only one of the two is left active.
                if (dsuperItemInfo.IconPic.Contains("SkillType_"))
                {
                    mSelIconImg.gameObject.SetActive(true);
                    mSelIcon.gameObject.SetActive(false);
                    mSelIconImg.ChangeSprite(dsuperItemInfo.IconPic);
                }
                else
                {
                    mSelIcon.gameObject.SetActive(true);
                    mSelIconImg.gameObject.SetActive(false);
                    API.UITools.SetRawImage(mSelIcon, ResourceDefine.HeroTalentTreeIconPath, dsuperItemInfo.IconPic);
                }
                API.UITools.SetRawImage(mSelTalenBg, ResourceDefine.HeroTalentTreeIconPath, dsuperItemInfo.ImgBg);
                // Resets the tint of all three images to white on each selection.
                Color color = Color.white;
                mSelIcon.color = color;
                mSelTalenBg.color = color;
                mSelIconImg.color = color;

            }
            // Row order: title, description with a "◆" prefix, conditions title, rules 1–3,
            // optional rule 4, then the owners title and one hero row when general IDs are given.
            List<TalentLearnDetailData> dataList = new List<TalentLearnDetailData>();
            dataList.Add(new TalentLearnDetailData(TalentLearnDetailData.Type.Title, API.Text.GetUIString("UI_FreeTalent_01"), TextAnchor.UpperRight));
            dataList.Add(new TalentLearnDetailData(TalentLearnDetailData.Type.Desc, API.StringHelper.StringBuilder("◆", API.Text.GetUIString(mSelTalentCellData.dfreeItemInfo.Des)), TextAnchor.UpperRight));//自由天赋描述
            dataList.Add(new TalentLearnDetailData(TalentLearnDetailData.Type.Title, API.Text.GetUIString("UI_FreeTalent_02"), TextAnchor.UpperRight));
            //规则1
            dataList.Add(new TalentLearnDetailData(TalentLearnDetailData.Type.Desc, mSelTalentCellData.learnLvCondStr, TextAnchor.UpperRight));

            //规则2
            dataList.Add(new TalentLearnDetailData(TalentLearnDetailData.Type.Desc, mSelTalentCellData.soldierTypeCondStr, TextAnchor.UpperRight));

            //规则3
            dataList.Add(new TalentLearnDetailData(TalentLearnDetailData.Type.Desc, mSelTalentCellData.learnAmountCondStr, TextAnchor.UpperRight));

            //规则4
            if (!mSelTalentCellData.learntSameTypeOrColor5Cond)
            {
                dataList.Add(new TalentLearnDetailData(TalentLearnDetailData.Type.Desc, mSelTalentCellData.learntSameTypeOrColor5CondStr, TextAnchor.UpperRight));
            }
            //拥有该天赋点的将领
            if (generalIDList != null && generalIDList.Count > 0)
            {
                dataList.Add(new TalentLearnDetailData(TalentLearnDetailData.Type.Title, API.Text.GetUIString("UI_FreeTalent_03"), TextAnchor.UpperRight));
                dataList.Add(new TalentLearnDetailData(GetLearntHero(generalIDList)));
            }
            ShowDetail(dataList);
        }

        /// <summary>
        /// Returns null if a serializer or the input is missing or the talent ID has no HeroInfo;
        /// otherwise it returns the book for that hero's colour.
        /// </summary>
        DFreeTalenBookInfo GetTalentBookInfo(DFreeTalentItemInfo talentItemInfo)
        {
            DFreeTalenBookInfo bookInfo = null;
            DFreeTalentBookSer bookSer = API.Serial.GetXmlSerializer<DFreeTalentBookSer>();
            HeroSerializer heroSer = API.Serial.GetSerializer<HeroSerializer>();
            if (bookSer == null || talentItemInfo == null || heroSer == null)
                return bookInfo;
            HeroInfo heroInfo = heroSer.GetHeroInfoByHeroId(talentItemInfo.ID);
            if (heroInfo == null)
                return bookInfo;
            bookInfo = bookSer.GetByColor(heroInfo.Color);
            return bookInfo;
        }

        /// <summary>
        /// Looks up the name of "SoldierUpgrade" plus each SpecSoldierType entry and joins the
        /// names with "、"; two types give "A、B". A null or empty list gives an empty string.
        /// </summary>
        string GetSoldierContent(DFreeTalentItemInfo talentItemInfo)
        {
            if (talentItemInfo == null || talentItemInfo.SpecSoldierType == null)
                return string.Empty;
            string str = string.Empty;
            for (int i = 0; i < talentItemInfo.SpecSoldierType.Count; i++)
            {
                string itemStr = API.Text.GetNameString(API.StringHelper.StringBuilder("SoldierUpgrade", talentItemInfo.SpecSoldierType[i]));
                if (i > 0)
                {
                    str = API.StringHelper.StringBuilder(str, "、", itemStr);
                }
                else
                {
                    str = itemStr;
                }
            }
            return str;
        }

        /// <summary>
        /// IDs with no matching general are dropped, and a null list gives an empty result, so the
        /// caller always gets a list.
        /// </summary>
        List<ServerData.General> GetLearntHero(List<string> generalIDList)
        {
            List<ServerData.General> generalList = new List<ServerData.General>();
            if (generalIDList == null)
                return generalList;
            GeneralInfoService infoSer = API.DataService.Get<GeneralInfoService>();
            for (int i = 0; i < generalIDList.Count; i++)
            {
                ServerData.General general = infoSer.GetGeneralByID(generalIDList[i]);
                if (general != null)
                {
                    generalList.Add(general);
                }
            }
            return generalList;
        }

        /// <summary>
        /// Remaining count of the given item, taken from MaterialInfoService.
        /// </summary>
        int GetRestTalentItemCount(string itemID)
        {
            return API.DataService.Get<MaterialInfoService>().GetMaterialCardCount(itemID);
        }

        /// <summary>
        /// Clears the existing cells and then fills them from a copy of the list in an ArrayList.
        /// </summary>
        public void ShowDetail(List<TalentLearnDetailData> dataList)
        {
            if (mDetailScroll == null)
                return;
            mDetailScroll.ClearCells(false);
            mDetailScroll.SetObjectsToFill(new ArrayList(dataList));
        }

        /// <summary>
        /// After filling, the "none" tip is shown only when the list is empty.
        /// </summary>
        public void ShowIcon(List<FreeTalentPointCellData> dataList)
        {
            if (mIconScroll == null)
                return;
            mIconScroll.ClearCells(false);
            mIconScroll.SetObjectsToFill(new ArrayList(dataList));
            mIconScroll.RefreshCells();
            mTipsNoneTxt.gameObject.SetActive(dataList.Count == 0);
        }
        /// <summary>
        /// This and the three handlers below expect the PointerEventData as object 0 and do nothing
        /// for any other payload.
        /// </summary>
        public void OnBeginDragEvent(BubbleEventBase bEvent)
        {
            BubbleEvent be = bEvent as BubbleEvent;
            if (be != null && be.data != null)
            {
                PointerEventData eventData1 = be.data.GetObject(0) as PointerEventData;
                if (eventData1 != null && mDetailScroll != null)
                    mDetailScroll.OnBeginDrag(eventData1);
            }
        }
        public void OnEndDragEvent(BubbleEventBase bEvent)
        {
            BubbleEvent be = bEvent as BubbleEvent;
            if (be != null && be.data != null)
            {
                PointerEventData eventData1 = be.data.GetObject(0) as PointerEventData;
                if (eventData1 != null && mDetailScroll != null)
                    mDetailScroll.OnEndDrag(eventData1);
            }
        }
        public void OnDragEvent(BubbleEventBase bEvent)
        {
            BubbleEvent be = bEvent as BubbleEvent;
            if (be != null && be.data != null)
            {
                PointerEventData eventData1 = be.data.GetObject(0) as PointerEventData;
                if (eventData1 != null && mDetailScroll != null)
                    mDetailScroll.OnDrag(eventData1);
            }
        }
        public void OnScrollEvent(BubbleEventBase bEvent)
        {
            BubbleEvent be = bEvent as BubbleEvent;
            if (be != null && be.data != null)
            {
                PointerEventData eventData1 = be.data.GetObject(0) as PointerEventData;
                if (eventData1 != null && mDetailScroll != null)
                    mDetailScroll.OnScroll(eventData1);
            }
        }
    }
}
