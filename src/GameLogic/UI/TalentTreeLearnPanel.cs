/*
 * Builds the free-talent learning panel for one general: a filterable, sorted icon list of talents
 * and a detail list for the selected talent with its learn conditions and price. OnStart binds the
 * child widgets and listeners, then OnShow reads the general and the already-learnt talent list
 * from a VarStore and dispatches ShowedEventID. ShowIcons turns each talent record that passes the
 * world-type and hero lookups into a FreeTalentPointCellData, filters the records by the current
 * toggle style, sorts them and fills the icon scroll. Clicking an icon stores the selection in
 * mSelTalentCellData, renders its details through OnSelFreeTalentItem and re-dispatches the click,
 * and the upgrade button sends the selected talent ID as ON_CLICK_FREE_LEARN.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Civilization.Core;
using Civilization.Core.Event;
using Civilization.Core.Interface;
using Civilization.Core.Var;

using Civilization.GameLogic.Define;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;

using Civilization.Launch.Event;

using Civilization.Lanuch;
using Civilization.Lanuch.Serializer;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class TalentTreeLearnPanel : IPanel
    {
        /// <summary>
        /// Outgoing event raised by the upgrade button; its VarStore carries one string, the
        /// selected talent's ID.
        /// </summary>
        public const int         ON_CLICK_FREE_LEARN     =   1110;
        /// <summary>
        /// Dispatched with no data as the last step of OnShow, after the learnt list has been read
        /// and the detail area hidden.
        /// </summary>
        public const int         ShowedEventID           =   2000;
        /// <summary>
        /// Used twice: as the bubble event ID the icon cells raise to the icon scroll, and as the
        /// outgoing UI event that carries the clicked cell.
        /// </summary>
        public const int         OnClickTalentItemEventID    =   2001;
	    private CText            mTipsNoneTxt;           // 提示文本
        private CText            mTypeCountTxt;          // 点亮的总数量文本
        private LoopVerticalScrollRect mIconScroll;      // 星星列表
        private LoopVerticalScrollRect  mDetailScroll;    // 详细列表
        private Button           mbtnClose;              // 关闭的按钮
        private Button           mMaskBtn;
        private CText            mDetailTitleTxt;        // 详细内容标题
		private CRawImage    	 mSelIcon;               // 选中的图标
		private CRawImage    	 mSelTalenBg;            // 选中星星的背景
		private CImage    	     mSelIconImg;            // 选中的图标
        private CText            mUpgradeAmountTxt;      // 升级需要的货币文本
        private CStateImage      mUpgardeStateImg;       // 消耗的图片
        private CButton          mUpgardeBtn;            // 升级的按钮
        private CToggleGroup     mShowToggleGroup;
        private CText            mShowAllTxt;
        private CText            mShowCouldLearnTxt;
        private CText            mShowHasTxt;

        private GameObject       mDetailObj;             // 详细的物体
        private GameObject       mStarsObj;              // 星星的物体

        /// <summary>
        /// Set only by an icon click; the upgrade button and OnSelFreeTalentItem do nothing while
        /// it is null.
        /// </summary>
        private FreeTalentPointCellData mSelTalentCellData; // 选择的 cell 信息
        /// <summary>
        /// Talent ID to count. ShowIcons adds each count to the owned book count, and the toggle
        /// handler reuses the last dictionary passed in.
        /// </summary>
        Dictionary<string, int> mLearntHeroDic;             // 已经升级的武将
        /// <summary>
        /// Rebuilt on each OnShow from the VarStore; ShowIcons reads it for the same-type and
        /// colour-5 limits.
        /// </summary>
        private List<FreeTalentPointCellData> mlearntFreeTalentList; // 已经学过的天赋列表
        private General mGeneral;
        private int mPointIndex;


        public TalentTreeLearnPanel() : base("TalentTreeLearn", true) {}

        /// <summary>
        /// Binds every widget by its path under the panel root and subscribes the handlers;
        /// OnDestroy removes these subscriptions. The toggle group starts on the style saved in
        /// API.Setting.ShowTalentLearnStyle.
        /// </summary>
        public override void OnStart()
        {
            mbtnClose = GetChild<Button>("BG/BtnClose");
            mbtnClose.onClick.AddListener(OnClickBtnCloseHandler);
            mMaskBtn = GetChild<Button>("Mask");
            mMaskBtn.onClick.AddListener(OnClickBtnCloseHandler);

            mDetailScroll = GetChild<LoopVerticalScrollRect>("Detail/ContentScroll");
            mDetailScroll.SetCellClass<TalentLearnDetailCell>();
            // The detail cells bubble their drag and scroll gestures up to this scroll rect, and
            // the four handlers at the end of the class pass them on to it.
            mDetailScroll.AddEventListener(BubbleEventID.DetailScrollBeginDrag,    OnBeginDragEvent);
            mDetailScroll.AddEventListener(BubbleEventID.DetailScrollEndDrag,      OnEndDragEvent);
            mDetailScroll.AddEventListener(BubbleEventID.DetailScrollDrag,         OnDragEvent);
            mDetailScroll.AddEventListener(BubbleEventID.DetailScrollScroll,       OnScrollEvent);

            mIconScroll = GetChild<LoopVerticalScrollRect>("ToLearn/IconScroll");
            mIconScroll.SetCellClass<FreeTalentPointCell>();
            mIconScroll.AddEventListener(OnClickTalentItemEventID, OnClickTalentPointCallBack);

            mTypeCountTxt = GetChild<CText>("ToLearn/TypeCountTxt");
            mTipsNoneTxt =  GetChild<CText>("ToLearn/TipNone");
            mSelTalenBg =   GetChild<CRawImage>("Detail/Icon/Mask/Bg");
            mSelIcon =      GetChild<CRawImage>("Detail/Icon/Mask/Icon");
            mDetailTitleTxt =  GetChild<CText>("Detail/Title");
            mSelIconImg = GetChild<CImage>("Detail/Icon/Mask/Icon2");

            mUpgradeAmountTxt = GetChild<CText>("Detail/btnUpgrade/Cost/Amount");
            mUpgardeStateImg = GetChild<CStateImage>("Detail/btnUpgrade/Cost");
            mUpgardeBtn = GetChild<CButton>("Detail/btnUpgrade");
            mUpgardeBtn.onClick.AddListener(OnClickUpgradeHandler);

            mDetailObj = GetChild("Detail");
            mStarsObj = GetChild( "Detail/stars");

            mShowToggleGroup = GetChild<CToggleGroup>("ToLearn/ToggleGroup");
            mShowToggleGroup.SelectedIndex(API.Setting.ShowTalentLearnStyle);
            mShowToggleGroup.OnNotifyToggleOnEvent.AddListener(OnNotifyShowToggle);
            mShowAllTxt = GetChild<CText>("ToLearn/ToggleGroup/ToggleShowAll/Text");
            mShowCouldLearnTxt = GetChild<CText>("ToLearn/ToggleGroup/ToggleCouldLearn/Text");
            mShowHasTxt = GetChild<CText>("ToLearn/ToggleGroup/ToggleShowHas/Text");
        }

        /// <summary>
        /// The VarStore must hold, in this order: the General object, an int index, an int count N,
        /// then N FreeTalentPointCellData objects. paramIndex advances once per read, so the order
        /// of the reads below must match the order of the writes.
        /// </summary>
        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow();
            int paramIndex  = 0;
            mGeneral = varStore.GetObject( paramIndex++) as General;
            mPointIndex = varStore.GetInt( paramIndex++);

            int learntFreeTalentCount = varStore.GetInt(paramIndex++);
            mlearntFreeTalentList = new List<FreeTalentPointCellData>();
            // With a count of 0 the list stays empty, so ShowIcons later applies no same-type or
            // colour-5 restriction.
            for (int i = 0; i < learntFreeTalentCount; i++)
            {
                 mlearntFreeTalentList.Add( varStore.GetObject(paramIndex++) as FreeTalentPointCellData);
            }

            // The detail pane stays hidden until OnSelFreeTalentItem shows it, so a reopened panel
            // does not show the previous selection.
            mDetailObj.SetActive(false);

            DispatchEvent(new UIEvent(ShowedEventID, null));
        }

        /// <summary>
        /// Sorts in descending order on three keys, because each comparison is right against left:
        /// learnable first (bool orders false before true), then higher colour, then more learnable
        /// books. Example: A(learnable, colour 3), B(not learnable, colour 5), C(learnable, colour
        /// 4, 1 book), D(learnable, colour 4, 2 books) sorts as D, C, A, B.
        /// </summary>
        private int SortFreeTalentPointCellData(FreeTalentPointCellData left, FreeTalentPointCellData right)
        {
            int result = right.couldLearnCond.CompareTo(left.couldLearnCond);
            if (result == 0)
            {
                result = right.color.CompareTo(left.color);
                if (result == 0)
                {
                    result = right.couldLearntAmount.CompareTo(left.couldLearntAmount);
                }
            }
            return result;
        }

        public override void OnHide()
        {
            base.OnHide();
		}

        /// <summary>
        /// Each block checks its field for null first, so this is harmless if OnStart never ran. It
        /// unsubscribes handlers, empties both scroll lists and drops the references to the general
        /// and the learnt data.
        /// </summary>
        public override void OnDestroy()
        {
            if (null != mbtnClose)
            {
                mbtnClose.onClick.RemoveListener(OnClickBtnCloseHandler);
                mbtnClose = null;
            }

            if (null != mMaskBtn)
            {
                mMaskBtn.onClick.RemoveListener(OnClickBtnCloseHandler);
                mMaskBtn = null;
            }

            if (null != mIconScroll)
            {
                mIconScroll.RemoveEventListener(OnClickTalentItemEventID, OnClickTalentPointCallBack);
                mIconScroll.ClearCells();
                mIconScroll = null;
            }

            if (null != mShowToggleGroup)
            {
                mShowToggleGroup.OnNotifyToggleOnEvent.RemoveListener(OnNotifyShowToggle);
            }

            if (null != mDetailScroll)
            {
                mDetailScroll.RemoveEventListeners();
                mDetailScroll.ClearCells();
                mDetailScroll = null;
            }

            if (null != mUpgardeBtn)
            {
                mUpgardeBtn.onClick.RemoveListener(OnClickUpgradeHandler);
                mUpgardeBtn = null;
            }

            if (null != mLearntHeroDic)
            {
                mLearntHeroDic.Clear();
                mLearntHeroDic = null;
            }

            if (null != mlearntFreeTalentList)
            {
                mlearntFreeTalentList.Clear();
                mlearntFreeTalentList = null;
            }

            mGeneral = null;

            base.OnDestroy();
        }

        private void OnClickBtnCloseHandler()
        {
            DispatchEvent(new UIEvent((int)EPanelEventType.TALENT_LEARN_CLOSE_CLICK, null));
        }

        /// <summary>
        /// 点击升级按钮
        /// </summary>
        private void OnClickUpgradeHandler()
        {
            // With no icon clicked yet, or a selection without talent data, nothing is dispatched.
            if (null == mSelTalentCellData || null == mSelTalentCellData.dfreeItemInfo) return;

            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddString(mSelTalentCellData.dfreeItemInfo.ID);
            DispatchEvent(new UIEvent(ON_CLICK_FREE_LEARN, varStore));
        }

        /// <summary>
        /// Acts only on the toggle that turned on, so the companion event for the toggle turning
        /// off does not rebuild the list a second time. The index is saved to settings and cast
        /// straight to ShowTalentLearnStyle, so the toggle order must match that enum.
        /// </summary>
        private void OnNotifyShowToggle(CToggle toggle)
        {
            if (null != toggle && toggle.isOn)
            {
                API.Setting.ShowTalentLearnStyle = toggle.ToggleIndex;
                ShowIcons(mLearntHeroDic, (ShowTalentLearnStyle)toggle.ToggleIndex);
            }
        }

        /// <summary>
        /// The bubble data carries the cell in slot 0 and its list index in slot 1. The selected
        /// index is applied and the cells are redrawn before the detail is built, so the highlight
        /// updates at once.
        /// </summary>
        private void OnClickTalentPointCallBack(BubbleEventBase bEvent)
        {
            BubbleEvent e = bEvent as BubbleEvent;
            if (null == e || null == e.data) {return;}
            FreeTalentPointCell cell = e.data.GetObject(0) as FreeTalentPointCell;
            if (null == cell) return;
            int index = e.data.GetInt(1);
            
            mIconScroll.SelectedIndex = index;
            mIconScroll.RefreshCells();
            // Forces a layout pass at this point, so the refreshed cells are laid out before the
            // detail list is filled and the event is sent.
            Canvas.ForceUpdateCanvases();

	        mSelTalentCellData = cell.mCellData;
            // Passing null skips the section that lists generals who already upgraded this talent;
            // listeners, told next, fill it in by calling OnSelFreeTalentItem with their list.
            OnSelFreeTalentItem(null);

	        VarStore varStore = VarStore.CreateVarStore();
	        varStore.AddObject(cell);
            DispatchEvent(new UIEvent(OnClickTalentItemEventID, varStore));
        }

        /// <summary>
        /// 显示图标
        /// </summary>
        /// <param name="learntDic">已经学习的武将</param>
        public void ShowIcons(Dictionary<string, int> learntDic,  ShowTalentLearnStyle showStyle)
        {
            mLearntHeroDic = learntDic;                         // 已学习的武将字典
            SoldierSubTypeLvSerializer soldierSubTypeLvSer = API.Serial.GetSerializer<SoldierSubTypeLvSerializer>();
            DSubSoldierTypeInfoSer subSoldierTypeInfoSer = API.Serial.GetXmlSerializer<DSubSoldierTypeInfoSer>(string.Empty);
            DFreeTalentItemSer freeItemSer = API.Serial.GetXmlSerializer<DFreeTalentItemSer>(string.Empty);
            DSoldierEvoSer soldierEvoSer = API.Serial.GetXmlSerializer<DSoldierEvoSer>(string.Empty);
            HeroSerializer heroSerializer = API.Serial.GetSerializer<HeroSerializer>();

            if (null == freeItemSer || null == subSoldierTypeInfoSer || null == heroSerializer || null == soldierSubTypeLvSer || null == soldierEvoSer) {return;}
            List<FreeTalentPointCellData> dataList = new List<FreeTalentPointCellData>();
            DFreeTalentItemInfo[] talentItemInfo = freeItemSer.GetData();
            if (null == talentItemInfo) {return;}
            bool hasColor5 = false;
            // Maps each TalentType to the display name of the first learnt talent of that type;
            // the name goes into the UI_FreeTalent_23 message shown on other talents of that type.
            Dictionary<int, string> learntSameTypeDic = new Dictionary<int, string>();
            // 获得 已经点过的 天赋类型  color=5 只能点一个, 相同类型的只要1个
            if (null != mlearntFreeTalentList && mlearntFreeTalentList.Count > 0)
            {
                for (int i = 0; i < mlearntFreeTalentList.Count; i++)
                {
                    if (null != mlearntFreeTalentList[i] && null != mlearntFreeTalentList[i].dfreeItemInfo)
                    {
                        HeroInfo hero = heroSerializer.GetHeroInfoByHeroId(mlearntFreeTalentList[i].dfreeItemInfo.ID);
                        // A single learnt talent whose hero colour is 5 or higher sets hasColor5,
                        // which blocks every other talent of colour 5 or higher below.
                        if (null != hero && hero.Color >= 5)
                        {
                            hasColor5 = true;
                        }

                        if (!learntSameTypeDic.ContainsKey(mlearntFreeTalentList[i].dfreeItemInfo.TalentType))
                        {
                            learntSameTypeDic.Add(mlearntFreeTalentList[i].dfreeItemInfo.TalentType, API.Text.GetNameString(mlearntFreeTalentList[i].dfreeItemInfo.ID));
                        }
                    }                    
                }
            }

            // typeCount counts the records that pass both skips below. showedTypeCount counts
            // those with owned plus learnt books above zero. couldShowTypeCount counts those whose
            // couldShow is true. All three are counted before the style filter, so the toggle
            // labels do not change with the style.
            int typeCount = 0;                                  // 解锁的类型数量
            int showedTypeCount = 0;                            // 点亮的类型数量
            int couldShowTypeCount = 0;                         // 满足条件显示的数量
            for (int index = 0; index < talentItemInfo.Length; index++)
            {
                // Skips talents whose required world type is higher than the player's current one.
                if (API.Role.WorldType < talentItemInfo[index].WorldType) continue;

                HeroInfo heroInfo = heroSerializer.GetHeroInfoByHeroId(talentItemInfo[index].ID);
                if (null == heroInfo) continue;
                typeCount++;
                // restTalentItem keeps the owned book count alone, while unusedRestTalentCount
                // also adds learntDic's count for this ID. Example: 2 books owned and 1 in
                // learntDic gives couldLearntAmount 2 and restBookAmount 3. With 0 owned and 1
                // learnt, the talent still counts as lit and appears under the HAS style, but its
                // book condition fails.
                int unusedRestTalentCount = GetRestTalentItemCount(talentItemInfo[index].ID);
                int restTalentItem = unusedRestTalentCount;
                if (null != learntDic && learntDic.ContainsKey(talentItemInfo[index].ID))
                {
                    unusedRestTalentCount += learntDic[talentItemInfo[index].ID];
                }
                if (unusedRestTalentCount > 0)
                {
                    showedTypeCount++;
                }

                FreeTalentPointCellData data = new FreeTalentPointCellData();
                data.type = FreeTalentPointCellData.FreeTalentPointCellDataType.ToLearn; // 设置类型
                // Stores the record's position in the full talent array, not its position in the
                // filtered list.
                data.pointIndex = index;
                data.couldLearntAmount = restTalentItem;                  // 可学习的数量 = 剩余的书数量
                data.restBookAmount = unusedRestTalentCount;              // 剩余的天赋书
                data.dfreeItemInfo = talentItemInfo[index];               // 当前的资料

                data.color = heroInfo.Color;                                     // 颜色
                data.learnLvCond =  data.dfreeItemInfo.LearnLevel <= mGeneral.nLevel;  // 等级条件
                // Each condition string is formatted first, then wrapped in StaticsFontColorRed2
                // when the condition fails, so failed conditions are drawn in red in the detail
                // list.
                data.learnLvCondStr = API.Text.GetUIString("UI_FreeTalent_04", data.dfreeItemInfo.LearnLevel);
                if (!data.learnLvCond) 
                {
                    data.learnLvCondStr = API.Text.GetUIString("StaticsFontColorRed2", data.learnLvCondStr);
                }


                // 兵种条件
                bool soldierTypeCond = false;
                // -1 in SpecSoldierType means the talent has no soldier restriction. Otherwise the
                // general matches when the list holds the sub type of its soldier level type, or
                // either main soldier type of that sub type.
                if (data.dfreeItemInfo.SpecSoldierType.Contains(-1)) // -1 代表不限制
                {
                    soldierTypeCond = true;
                }
                else
                {
                    SoldierLvTypeInfo soldierLvTypeInfo = null;
                    DSubSoldierTypeInfo subSoldierInfo = null;
                    // When an evolution record is found for the general's soldier level type, that
                    // record's SoldierLvType is used for the checks. Otherwise the general's own
                    // soldier level type is used.
                    DSoldierEvoInfo soldierEvoInfo = soldierEvoSer.GetUpgradeByTargetSoldierLvType(mGeneral.nSoldierLvType);
                    if (null != soldierEvoInfo)
                    {
                        soldierLvTypeInfo = soldierSubTypeLvSer.GetSoldierInfoByType(soldierEvoInfo.SoldierLvType);
                    }
                    else
                    {
                        soldierLvTypeInfo = soldierSubTypeLvSer.GetSoldierInfoByType(mGeneral.nSoldierLvType);
                    }

                    if (null != soldierLvTypeInfo)
                    {
                        subSoldierInfo = subSoldierTypeInfoSer.GetInfoBySubSoldierType(soldierLvTypeInfo.SubType);
                        if (data.dfreeItemInfo.SpecSoldierType.Contains(soldierLvTypeInfo.SubType))
                        {
                            soldierTypeCond = true;
                        }
                    }
                    if (null != subSoldierInfo)
                    {
                        if (data.dfreeItemInfo.SpecSoldierType.Contains(subSoldierInfo.SoldierType2) || data.dfreeItemInfo.SpecSoldierType.Contains(subSoldierInfo.SoldierType1))
                        {
                            soldierTypeCond = true;
                        }
                    }
                }
                data.soldierTypeCond = soldierTypeCond;
                data.soldierTypeCondStr = API.Text.GetUIString("UI_FreeTalent_05", GetSoldierContent(data.dfreeItemInfo));
                if (!data.soldierTypeCond)
                {
                    data.soldierTypeCondStr = API.Text.GetUIString("StaticsFontColorRed2", data.soldierTypeCondStr);
                }
                // Only owned books count here, not the learntDic count, so restBookAmount alone
                // never meets this condition.
                data.learnAmountCond = data.couldLearntAmount > 0; // 书的条件
                data.learnAmountCondStr = API.Text.GetUIString("UI_FreeTalent_06", data.couldLearntAmount, data.restBookAmount);
                if (!data.learnAmountCond)
                {
                    data.learnAmountCondStr = API.Text.GetUIString("StaticsFontColorRed2", data.learnAmountCondStr);
                }
                

                // 不能学习相同类型的天赋, 不能同时学习2个品质为5的天赋, 条件为真, 代表满足, false 代表不满足
                data.learntSameTypeOrColor5Cond = true;         // 相同类型的条件  已经学习了相同类型的, 需要先取消学习了, 才能学
                if (learntSameTypeDic.ContainsKey(data.dfreeItemInfo.TalentType))
                {
                    data.learntSameTypeOrColor5CondStr = API.Text.GetUIString("StaticsFontColorRed2",API.Text.GetUIString("UI_FreeTalent_23", learntSameTypeDic[data.dfreeItemInfo.TalentType]));
                    data.learntSameTypeOrColor5Cond = false;
                }
                if (heroInfo.Color >= 5) // color = 5 的限制
                {
                    data.learntSameTypeOrColor5CondStr = API.Text.GetUIString("UI_FreeTalent_07", 5);
                    if (hasColor5)
                    {
                        data.learntSameTypeOrColor5Cond = false;
                        data.learntSameTypeOrColor5CondStr = API.Text.GetUIString("StaticsFontColorRed2", data.learntSameTypeOrColor5CondStr);
                    }
                }
                // 天赋书的条件
                DFreeTalenBookInfo bookInfo = GetTalentBookInfo(data.dfreeItemInfo);
                if (null != bookInfo)
                {
                    CapitalService service = API.DataService.Get<CapitalService>();
                    long couldCount = 0;
                    if (bookInfo.CapitalType == (int)Civilization.GameLogic.ServerData.CapitalType.CAPITAL_COPPRE)
                    {
                        // The shared cost icon is set once per record, so after the loop it shows
                        // the currency of the last record that had book info.
                        mUpgardeStateImg.SetState((int)Civilization.GameLogic.ServerData.CapitalType.CAPITAL_COPPRE, false);
                        couldCount = service.Copprer;
                    }
                    else if (bookInfo.CapitalType == (int)Civilization.GameLogic.ServerData.CapitalType.CAPITAL_SILVER)
                    {
                        mUpgardeStateImg.SetState((int)Civilization.GameLogic.ServerData.CapitalType.CAPITAL_SILVER, false);
                        couldCount = service.Silver;
                    }
                    // For a currency type other than copper or silver, couldCount stays 0, so the
                    // condition holds only when the price is 0 or less. The price text reads
                    // price/owned, for example 500/1200.
                    data.priceCond = bookInfo.CapitalCount <= couldCount;
                    data.priceCondStr = API.StringHelper.StringBuilder(API.Tools.CurrencyToString(bookInfo.CapitalCount), "/", API.Tools.CurrencyToString(couldCount));
                    if(!data.priceCond)
                    {
                        data.priceCondStr = API.Text.GetUIString("StaticsFontColorRed2", data.priceCondStr);
                    }
                }
                if (data.couldShow)
                {
                    couldShowTypeCount++;
                }

                // COULD_LEARN keeps entries whose couldShow is true, HAS keeps entries with owned
                // plus learnt books above zero, and ALL keeps every entry.
                switch (showStyle)
                {
                    case ShowTalentLearnStyle.COULD_LEARN:
                        if (data.couldShow) dataList.Add(data);     break;
                    case ShowTalentLearnStyle.HAS:
                        if (data.restBookAmount > 0) dataList.Add(data); break;
                    case ShowTalentLearnStyle.ALL:
                        dataList.Add(data); break;
                }
            }

            mTypeCountTxt.text = API.StringHelper.StringBuilder(showedTypeCount, "/", typeCount);
            mShowAllTxt.text         = API.StringHelper.StringBuilder(API.Text.GetUIString("UI_FreeTalent_19"), "(", typeCount, ")");
            mShowCouldLearnTxt.text  = API.StringHelper.StringBuilder(API.Text.GetUIString("UI_FreeTalent_21"), "(", couldShowTypeCount, ")");
            mShowHasTxt.text         = API.StringHelper.StringBuilder(API.Text.GetUIString("UI_FreeTalent_22"), "(", showedTypeCount, ")");
            dataList.Sort(SortFreeTalentPointCellData);

            ShowIcon(dataList);
        }
        
        
        /// <summary>
        /// Fills the detail pane for mSelTalentCellData. The icon click passes null, which leaves
        /// out the learnt-generals section. A non-empty ID list adds a title row and one row
        /// holding the generals that could be resolved. The detail pane is activated before the
        /// selection check, so with no selection it opens without new content.
        /// </summary>
        public void OnSelFreeTalentItem(List<string> generalIDList)
        {
            mDetailObj.SetActive(true);
            if (null == mSelTalentCellData || null == mSelTalentCellData.dfreeItemInfo ) return;
            // Looks up the display record in DSerMgr's SuperItemSer, not the HeroSerializer used
            // by ShowIcons. If that lookup fails, the stars, title and icons keep their previous
            // state, but the condition rows are still rebuilt.
            DSuperItemInfo heroInfo = DSerMgr.Ins.SuperItemSer.GetHeroInfoByHeroId(mSelTalentCellData.dfreeItemInfo.ID);
            if (null != heroInfo)
            {
                if (null != mStarsObj)
                {
                    // Shows the first Color stars out of five; for example, colour 3 turns on
                    // stars 0 to 2 and hides stars 3 and 4.
                    for (int i = 0; i < 5; i++)
                    {
                        if (null != mStarsObj.transform.GetChild(i))
                        {
                            mStarsObj.transform.GetChild(i).gameObject.SetActive(i < heroInfo.Color);
                        }
                    }
                }
		        mDetailTitleTxt.text = API.Text.GetUIString("UI_FreeTalent_13", API.Text.GetNameString(heroInfo.Name));
                Color color = Color.white;
                if (!mSelTalentCellData.couldLearnCond)
                {
                    color = FreeTalentPointCell.GreyColor;
                }
                // Icon names that contain SkillType_ are drawn as a sprite on the CImage. Any
                // other name is loaded as a raw image from the talent-tree icon path, and only one
                // of the two widgets stays active.
                if (heroInfo.IconPic.Contains("SkillType_"))
                {
                    mSelIconImg.gameObject.SetActive(true);
                    mSelIcon.gameObject.SetActive(false);
                    mSelIconImg.ChangeSprite(heroInfo.IconPic);
                }
                else
                {
                    mSelIcon.gameObject.SetActive(true);
                    mSelIconImg.gameObject.SetActive(false);
			        API.UITools.SetRawImage(mSelIcon, ResourceDefine.HeroTalentTreeIconPath, heroInfo.IconPic);
                }

                API.UITools.SetRawImage(mSelTalenBg, ResourceDefine.HeroTalentTreeIconPath, heroInfo.ImgBg);

		        mSelIcon.color = color;
		        mSelTalenBg.color = color;
            	mSelIconImg.color = color;
            }
            
            List<TalentLearnDetailData> detailData = new List<TalentLearnDetailData>();
            detailData.Add(new TalentLearnDetailData(TalentLearnDetailData.Type.Title, API.Text.GetUIString("UI_FreeTalent_01"), TextAnchor.UpperRight)); // 将领天赋效果
            // The description row is the talent's Des text with a ◆ prefix. The condition rows
            // below reuse the strings ShowIcons already formatted, so they reflect the state at
            // the last ShowIcons call.
            detailData.Add(new TalentLearnDetailData(TalentLearnDetailData.Type.Desc, API.StringHelper.StringBuilder("◆", API.Text.GetUIString(mSelTalentCellData.dfreeItemInfo.Des)), TextAnchor.UpperRight));                    // 描述 
            detailData.Add(new TalentLearnDetailData(TalentLearnDetailData.Type.Title, API.Text.GetUIString("UI_FreeTalent_02"), TextAnchor.UpperRight)); // 学习条件
            detailData.Add(new TalentLearnDetailData(TalentLearnDetailData.Type.Desc, mSelTalentCellData.learnLvCondStr,TextAnchor.UpperRight));         
            detailData.Add(new TalentLearnDetailData(TalentLearnDetailData.Type.Desc, mSelTalentCellData.soldierTypeCondStr,TextAnchor.UpperRight));		// 兵种
            detailData.Add(new TalentLearnDetailData(TalentLearnDetailData.Type.Desc, mSelTalentCellData.learnAmountCondStr, TextAnchor.UpperRight));    // 书籍数量
            // The same-type or colour-5 row appears only when that limit is not met.
            if (!mSelTalentCellData.learntSameTypeOrColor5Cond)
            {
                detailData.Add(new TalentLearnDetailData(TalentLearnDetailData.Type.Desc, mSelTalentCellData.learntSameTypeOrColor5CondStr, TextAnchor.UpperRight));    // 品质限制
            }

            if (null != generalIDList && generalIDList.Count > 0)
            {
                detailData.Add(new TalentLearnDetailData(TalentLearnDetailData.Type.Title, API.Text.GetUIString("UI_FreeTalent_03"), TextAnchor.UpperRight));  // 已经升级的将领
		        detailData.Add(new TalentLearnDetailData(GetLearntHero(generalIDList)));                    // 已经升级的将领
            }

            ShowDetail(detailData);
            // The price text comes from the cell data, and the upgrade button is enabled only
            // while the selected talent's couldLearnCond holds.
            mUpgradeAmountTxt.text = mSelTalentCellData.priceCondStr;
            mUpgardeBtn.interactable = mSelTalentCellData.couldLearnCond;
        }

        /// <summary>
        /// Chooses the book tier by the colour of the talent's hero, and returns null if a
        /// serializer, the talent record or the hero is missing.
        /// </summary>
        private DFreeTalenBookInfo GetTalentBookInfo(DFreeTalentItemInfo talentItemInfo)
        {
            DFreeTalenBookInfo info = null;
            DFreeTalentBookSer bookSer  =API.Serial.GetXmlSerializer<DFreeTalentBookSer>(string.Empty);
            HeroSerializer heroSerializer = API.Serial.GetSerializer<HeroSerializer>();
            if (null == bookSer || null == talentItemInfo || null == heroSerializer) {return info;}
           
            HeroInfo hero = heroSerializer.GetHeroInfoByHeroId(talentItemInfo.ID);
            if (null == hero) {return info;}
            info = bookSer.GetByColor(hero.Color);
            return info;
        }

        /// <summary>
        /// Joins the localized names of every SpecSoldierType entry with 、. Each name is looked up
        /// by the key SoldierUpgrade followed by the number: for the list [1, 3] the result is the
        /// name for SoldierUpgrade1, then 、, then the name for SoldierUpgrade3. A null record or
        /// null list yields an empty string.
        /// </summary>
        private string GetSoldierContent(DFreeTalentItemInfo talentItemInfo)
        {
	        if(talentItemInfo == null || talentItemInfo.SpecSoldierType == null) {return string.Empty; }
	        string soldierContent = string.Empty;
            for (int i = 0; i < talentItemInfo.SpecSoldierType.Count; i++)
            {
                // 兵种类型
                 string content = API.Text.GetNameString(API.StringHelper.StringBuilder("SoldierUpgrade", talentItemInfo.SpecSoldierType[i]));
                if (i > 0)
		        {
			        soldierContent = API.StringHelper.StringBuilder(soldierContent, "、", content);
		        }
		        else
		        {
			        soldierContent = content;
		        }
            }
            return soldierContent;
	        
        }

        /// <summary>
        /// Resolves the IDs through GeneralInfoService and leaves out any the service does not
        /// find, so the result can be shorter than the input.
        /// </summary>
        private List<General> GetLearntHero(List<string> generalIDList)
        {
	        List<General> generalList = new List<General>();
	        if (generalIDList == null) {return generalList;}

	        GeneralInfoService generalService = API.DataService.Get<GeneralInfoService>();
	        for (int i = 0; i < generalIDList.Count; i++)
	        {
		        General general = generalService.GetGeneralByID(generalIDList[i]);
		        if (general != null) { generalList.Add(general); }
	        }
	        return generalList;
        }

        /// <summary>
        /// 取得剩余的物品数量
        /// </summary>
        /// <param name="itemID"></param>
        /// <returns></returns>
        private int GetRestTalentItemCount(string itemID)
        {
             // Returns the owned card count that MaterialInfoService reports for the talent ID;
             // ShowIcons treats it as the number of talent books.
             return API.DataService.Get<MaterialInfoService>().GetMaterialCardCount(itemID);
        }

        /// <summary>
        /// 显示详细列表
        /// </summary>
        public void ShowDetail(List<TalentLearnDetailData> dataList)
        {
            // The list is cleared before it is refilled, so rows from the previous selection do
            // not remain. The list is copied into an ArrayList because SetObjectsToFill takes one.
            if (null == mDetailScroll) {return;}
            mDetailScroll.ClearCells();
            mDetailScroll.SetObjectsToFill(new ArrayList(dataList));
        }
        /// <summary>
        /// 图标列表
        /// </summary>
        /// <param name="dataList"></param>
        public void ShowIcon(List<FreeTalentPointCellData> dataList)
        {
            // After the list is rebuilt, the empty-state tip is shown only when the filtered list
            // has no entries.
            if (null == mIconScroll) {return;}
            mIconScroll.ClearCells();
            mIconScroll.SetObjectsToFill(new ArrayList(dataList));
            mIconScroll.RefreshCells();
            mTipsNoneTxt.gameObject.SetActive(dataList.Count == 0);
        }
        
        /// <summary>
        /// Each of the four gesture handlers takes the PointerEventData from slot 0 of the bubbled
        /// event and passes it to the matching handler on the detail scroll rect, so a drag or
        /// scroll that starts over a detail cell still scrolls the list. Missing data or a
        /// destroyed scroll rect makes the call do nothing.
        /// </summary>
        public void OnBeginDragEvent(BubbleEventBase bEvent)
        {
            BubbleEvent e = bEvent as BubbleEvent;
            if (null != e && null != e.data)
            {
                PointerEventData eventData = e.data.GetObject(0) as PointerEventData;
                if (null != eventData && null != mDetailScroll)
                {
                    mDetailScroll.OnBeginDrag(eventData);
                }
            }
        }

        public void OnEndDragEvent(BubbleEventBase bEvent)
        {
            BubbleEvent e = bEvent as BubbleEvent;
            if (null != e && null != e.data)
            {
                PointerEventData eventData = e.data.GetObject(0) as PointerEventData;
                if (null != eventData && null != mDetailScroll)
                {
                    mDetailScroll.OnEndDrag(eventData);
                }
            }
        }

        public void OnDragEvent(BubbleEventBase bEvent)
        {
            BubbleEvent e = bEvent as BubbleEvent;
            if (null != e && null != e.data)
            {
                PointerEventData eventData = e.data.GetObject(0) as PointerEventData;
                if (null != eventData && null != mDetailScroll)
                {
                    mDetailScroll.OnDrag(eventData);
                }
            }
        }

        public void OnScrollEvent(BubbleEventBase bEvent)
        {
            BubbleEvent e = bEvent as BubbleEvent;
            if (null != e && null != e.data)
            {
                PointerEventData eventData = e.data.GetObject(0) as PointerEventData;
                if (null != eventData && null != mDetailScroll)
                {
                    mDetailScroll.OnScroll(eventData);
                }
            }
        }

    }
}
