/*
 * Drives the equipment screen for one general. A left list holds every equipment card the player
 * has in inventory or on heroes, and a right pane shows the selected card's effects, the heroes
 * that use it, and buttons to equip it on the general or open refining. OnShow stores the general
 * from VarStore slot 0, and UpdateUI rebuilds the list from the material and hero-equip services,
 * sorts it, restores the last selection by strID and calls ShowEquipDetail. The selected card is
 * kept in mMatCard, which the equip, refine and hero-click handlers read. A change in material
 * data re-runs UpdateUI after a 0.3 second timer.
 */
using Civilization.Launch.Event;
using System.Collections;
using System.Collections.Generic;
using Civilization.Core.Event;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Helper = Civilization.Core.Helpers.Helper;
using Civilization.Lanuch.Serializer;
using Civilization.GameLogic.ServerData;

namespace Civilization.GameLogic.UI
{
    public class HeroEquipPanel : IPanel
    {
        // 关闭按钮
        private Button mCloseBtn;
        //精炼
        private CButton mCompoundBtn;
        //装备
        private CButton mEquipBtn;

        //道具滚动列表
        private LoopVerticalScrollRect mItemScroll;

        //属性滚动列表
        private LoopVerticalScrollRect mPropScroll;
        //武将道具
        private HeroItem mHeroItem;
        //装备
        private HeroItem mEquipItem;
        //装备名容器
        private GameObject mEquipNameGo;

        /// <summary>
        /// Shown instead of the detail pane when the player owns no equipment cards.
        /// </summary>
        private CText mNoneTip;

        /// <summary>
        /// The whole right-hand detail pane, hidden while the inventory is empty.
        /// </summary>
        private GameObject mRightDetailObj;
        

        /// <summary>
        /// The general being equipped, taken from VarStore slot 0; it stays null if none was
        /// passed.
        /// </summary>
        private General mGeneral;
        /// <summary>
        /// Card shown in the detail pane, which the equip, refine and hero-click handlers act on.
        /// </summary>
        private MaterialCard mMatCard;
        /// <summary>
        /// strID of the card the user last clicked, used by UpdateUI to keep that card selected
        /// after the list is rebuilt.
        /// </summary>
        private string mSelectID;

        public HeroEquipPanel() : base("HeroEquipPanel", true)
        {
            
        }

        public override void OnStart()
        {
            //返回按钮
            mCloseBtn = GetChild<Button>("BG/BtnClose");
            if (mCloseBtn != null)
            {
                mCloseBtn.onClick.AddListener(OnClickCloseHandler);
            }

    
            //精炼按钮
            mCompoundBtn = GetChild<CButton>("Detail/btnCompound");
            if (mCompoundBtn != null)
            {
                mCompoundBtn.onClick.AddListener(OnClickCompoundHandler);
            }
  
            //装备按钮
            mEquipBtn = GetChild<CButton>("Detail/btnEquip");
            if (mEquipBtn != null)
            {
                mEquipBtn.onClick.AddListener(OnClickEquipHandler);
            }
            
            mItemScroll = GetChild<LoopVerticalScrollRect>("ToEquip/ItemScroll");
            if (mItemScroll != null)
            {
                mItemScroll.SetCellClass<EquipCell>();
                // Clicks bubble up from EquipCell with the cell data and its index as payload.
                mItemScroll.AddEventListener(EquipCell.ON_CLICK_ITEM, OnClickItemHandler);
            }

            mPropScroll = GetChild<LoopVerticalScrollRect>("Detail/PropScroll");
            if (mPropScroll != null)
            {
                mPropScroll.SetCellClass<EquipDetailCell>();
                // Event 20007 from the property list is handled as a click on a hero portrait
                // whose payload holds a General in slot 0.
                mPropScroll.AddEventListener(20007, OnClickHero);
            }

            mRightDetailObj = GetChild("Detail");
       

            mNoneTip = GetChild<CText>("ToEquip/TipNone");
            if (mHeroItem == null)
            {
                var mHeroItemObj = GetChild("Detail/HeroItem");
                if (mHeroItemObj != null)
                {
                    // Both icons are taken from a shared pool and parented under their
                    // placeholder, and OnDestroy pushes them back.
                    mHeroItem = API.CommonUI.PopHeroItem(mHeroItemObj.transform);
                }
            }

            if (mEquipItem == null)
            {
                var mEquipItemObj = GetChild("Detail/EquipItem");
                if (mEquipItemObj != null)
                {
                    mEquipItem = API.CommonUI.PopHeroItem(mEquipItemObj.transform);
                }
            }

            // Name plate of the equipment icon, hidden each time a card is shown.
            mEquipNameGo = GetChild("Detail/EquipItem/Hero/Component/nameBg");

            // Subscribed for the panel's lifetime and removed in OnDestroy.
            API.Event.Add(Launch.Event.EventDefine.MaterialInfoDataView_Change, OnMaterialInfoChange);
        }

        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow(null);
            if (varStore != null)
            {
                // UpdateUI runs even without a VarStore, so a reopened panel rebuilds its list
                // with the previous general.
                mGeneral = varStore.GetObject(0) as General;
            }
            UpdateUI();
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        public override void OnDestroy()
        {

            if(mHeroItem != null)
            {
                // Pooled icons are returned to the pool rather than destroyed.
                API.CommonUI.PushHeroItem(mHeroItem);
                mHeroItem = null;
            }
            if(mEquipItem != null)
            {
                API.CommonUI.PushHeroItem(mEquipItem);
                mEquipItem = null;
            }

            if (mCloseBtn != null)
            {
                mCloseBtn.onClick.RemoveListener(OnClickCloseHandler);
                mCloseBtn = null;
            }
            if (mCompoundBtn != null)
            {
                mCompoundBtn.onClick.RemoveListener(OnClickCompoundHandler);
                mCompoundBtn = null;
            }
            if (mEquipBtn != null)
            {
                mEquipBtn.onClick.RemoveListener(OnClickEquipHandler);
                mEquipBtn = null;
            }

            if (mItemScroll != null)
            {
                mItemScroll.RemoveEventListener(EquipCell.ON_CLICK_ITEM,OnClickItemHandler);
                mItemScroll.ClearCells(false);
                mItemScroll = null;
            }
            if (mPropScroll != null)
            {
                mPropScroll.ClearCells(false);
                mPropScroll.RemoveEventListeners();
                mPropScroll = null;
            }
            
            // Atlases, pooled images and unused assets are released only after the lists have
            // cleared their cells.
            AtlasManager.Instance.ClearTextureAtlas();
            
            API.GlobalPool.DestroyImgs();
            
            Helper.Asset.UnloadUnusedAssets();
            

            API.Event.Remove(Launch.Event.EventDefine.MaterialInfoDataView_Change, OnMaterialInfoChange);
            
            base.OnDestroy();
        }

        private void OnMaterialInfoChange(ObjectEvent oEvent)
        {
            // The rebuild is deferred by 0.3 seconds through a named timer instead of running
            // inside the event.
            Helper.Timer.CreateNormalTimer("EQUP_DELAYUPDUI", 0.3f, DelayUpdateUI, null);
        }
        private void DelayUpdateUI(VarStore var)
        {
            UpdateUI();
        }

        public void UpdateUI()
        {
            if (mGeneral != null && mHeroItem != null)
            {
                mHeroItem.SetData(mGeneral, true, null);
                mHeroItem.gameObject.SetActive(true);
            }

            var hInfoSer = API.Serial.GetSerializer<HeroSerializer>();
            var heroEquipDataService = API.DataService.Get<HeroEquipDataService>();
            // The list is rebuilt only when the material service is running and both the
            // hero-equip service and the hero serializer exist; otherwise only the general's icon
            // is refreshed.
            if (API.DataService.StateRunning<MaterialInfoService>() && heroEquipDataService != null &&
                hInfoSer != null)
            {
                Dictionary<string, int> heroCountDic = heroEquipDataService.HeroEquipCount;
                List<HeroManager.Card_Type> types = new List<HeroManager.Card_Type>();
                types.Add(HeroManager.Card_Type.ITEMTYPE_EQUIPMENT);
                List<MaterialCard> matlist = API.DataService.Get<MaterialInfoService>()
                    .GetMaterialCardsByCardType(types);
                // An empty inventory shows the none tip and hides the detail; once items appear
                // the tip is hidden and the detail shown again.
                if (matlist == null || matlist.Count < 1)
                {
                    mNoneTip.gameObject.SetActive(true);
                    mRightDetailObj.gameObject.SetActive(false);

                }
                else
                {
                    mNoneTip.gameObject.SetActive(false);
                    mRightDetailObj.gameObject.SetActive(true);
                }

                if (matlist != null && heroCountDic != null)
                {
                    var equipList = new List<EquipCellData>(matlist.Count);

                    MaterialCard matCard = null;
                    for (int i = 0; i < matlist.Count; i++)
                    {
                        matCard = matlist[i];
                        if (heroCountDic.ContainsKey(matCard.strID))
                        {
                            // The maximum shown for a card is its inventory amount plus the count
                            // held by heroes; e.g. 2 in inventory and 3 worn give maxCount 5.
                            equipList.Add(new EquipCellData(matCard, matCard.nAmount + heroCountDic[matCard.strID]));
                        }
                        else
                        {
                            equipList.Add(new EquipCellData(matCard, matCard.nAmount));
                        }

                        // Removing each matched ID leaves in heroCountDic only cards that are worn
                        // but absent from the inventory list.
                        heroCountDic.Remove(matCard.strID);
                    }

                    //伙伴卡
                    foreach (KeyValuePair<string, int> pair in heroCountDic)
                    {
                        HeroInfo hInfo = hInfoSer.GetHeroInfoByHeroId(pair.Key);
                        if (hInfo != null)
                        {
                            // Worn-only entries get a card built from hero info, and IDs with no
                            // hero info are skipped.
                            equipList.Add(new EquipCellData(new MaterialCard(hInfo, 0, true, 1, 0), pair.Value));
                        }
                    }

                    if (equipList != null)
                    {
                        // 排序规则, 武将卡 装备卡 技能卡 经验卡 碎片卡， 品阶高的优先
                        equipList.Sort(SortMatrial);
                        // selectIdx falls back to 0 when mSelectID is null or no longer present,
                        // so the first sorted card is selected.
                        var selectIdx = 0;
                        for (var i = 0; i < equipList.Count; i++)
                        {
                            if (equipList[i].matCard.strID == mSelectID)
                            {
                                selectIdx = i;
                                break;
                            }
                        }

                        mItemScroll.SetObjectsToFill(new ArrayList(equipList));
                        mItemScroll.SelectedIndex = selectIdx;
                        mItemScroll.RefreshCells();
                        
                        // With an empty list selectIdx is 0 and 0 < 0 fails, so the detail pane
                        // and mMatCard keep their previous values.
                        if (selectIdx < equipList.Count)
                        {
                            ShowEquipDetail(equipList[selectIdx].matCard);
                            mMatCard = equipList[selectIdx].matCard;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 排序规则, 武将卡 装备卡 技能卡 经验卡 碎片卡  品阶高的优先
        /// </summary>
        /// <param name="general1"></param>
        /// <param name="general2"></param>
        /// <returns></returns>
        private int SortMatrial(EquipCellData general1, EquipCellData general2)
        {
            // Entries with missing data compare as equal and are not ordered by type or colour.
            if (general1 == null || general2 == null || general1.matCard == null || general2.matCard == null)
            {
                return 0;
            }

            var t1 = GetMatrialTypeWeight(general1.matCard);
            var t2 = GetMatrialTypeWeight(general2.matCard);
            // Higher weight sorts first, then higher nColor; e.g. a HeroUp card (4) precedes a
            // SkillUp card (2), and two cards of equal weight with nColor 5 and 3 put 5 first.
            if (t1 > t2)
            {
                return -1;
            }
            else if (t1 < t2)
            {
                return 1;
            }
            else
            {
                return general2.matCard.nColor.CompareTo(general1.matCard.nColor);
            }
        }

        private int GetMatrialTypeWeight(General fgeneral)
        {
            switch (fgeneral.nCardType)
            {
                //武将卡
                case HeroManager.Card_Type.HeroUp:
                    return 4;
                //装备卡
                case HeroManager.Card_Type.SoldierUp:
                    return 3;
                //技能卡
                case HeroManager.Card_Type.SkillUp:
                    return 2;
                 //回忆卡
                case HeroManager.Card_Type.HeroExpUp:
                    return 1;
                default:
                    // Any other type weighs 4 minus its enum value, so a larger enum value sorts
                    // later.
                    return 4 - (int)fgeneral.nCardType;
            }
        }

        private void OnClickCloseHandler()
        {
           DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE,null));
        }

        private void OnClickCompoundHandler()
        {
            // Refining opens with the card, the general and false, in that VarStore order.
            if (mMatCard != null)
            {
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddObject(mMatCard);
                varStore.AddObject(mGeneral);
                varStore.AddBool(false);
                API.UIService.Open<EquipCompoundPanelService>(varStore);
            }
        }

        private void OnClickEquipHandler()
        {
            var heroEquipDataService = API.DataService.Get<HeroEquipDataService>();
            if (heroEquipDataService != null)
            {
                if (mMatCard != null && mGeneral != null)
                {
                    // The equip request is sent and the panel closes at once, without waiting for
                    // a reply.
                    heroEquipDataService.SendEquipAddMsg(mGeneral.strUID, mMatCard.strID);
                    OnClickCloseHandler();
                }
            }
        }

        private void OnClickItemHandler(BubbleEventBase bEvent)
        {
            UIEvent uiEvent = bEvent as UIEvent;
            if (uiEvent.data == null || uiEvent.data.GetCount() == 0)
            {
                return;
            }
            EquipCellData matCardData = uiEvent.data.GetObject(0) as EquipCellData;
            // Slot 1 holds the cell index set by EquipCell.OnClickItem, and it becomes the list
            // selection.
            int index = uiEvent.data.GetInt(1);
            if (matCardData != null)
            {
                if(mItemScroll != null)
                {
                    mItemScroll.SelectedIndex = index;
                    mItemScroll.RefreshCells();
                }

                mMatCard = matCardData.matCard;
                // Remembering the strID lets a later UpdateUI reselect this card even if sorting
                // moves it.
                mSelectID = matCardData.matCard.strID;
    
                if (matCardData.matCard != null)
                {
                    ShowEquipDetail(matCardData.matCard);
                }
            }
        }

        /// <summary>
        /// 显示装备详情
        /// </summary>
        /// <param name="matCard"></param>
        private void ShowEquipDetail(MaterialCard matCard)
        {
            if (matCard == null)
            {
                return;
            }

            if (mEquipItem != null)
            {
                mEquipItem.SetData(matCard, false, null);
                mEquipItem.gameObject.SetActive(true);
            }
            
            if (mEquipItem != null)
            {
                // The equipment icon shows 1, or a red 0 when none are in inventory.
                if (matCard.nAmount <= 0)
                {
                    mEquipItem.SetAmount(API.Text.GetUIString("StaticsFontColorRed2","0"));
                }
                else
                {
                    mEquipItem.SetAmount("1");
                }
              
            }

            if (mEquipNameGo != null)
            {
                mEquipNameGo.SetActive(false);
            }
       
            
            DEquipmentEffectSer serializer = API.Serial.GetXmlSerializer<DEquipmentEffectSer>(string.Empty);
            if (serializer == null)
            {
                return;
            }
            var id = matCard.strID;
            DEquipmentEffectInfo info = serializer.GetByID(id);
            if (info == null)
            {
                return;
            }

            // equip detail
            List<EquipDetailData> attrList = new List<EquipDetailData>();
            attrList.Add(new EquipDetailData(EquipDetailData.Type.Title, API.Text.GetUIString("UI_Equip05"), TextAnchor.UpperRight));
            string desc = API.Text.GetUIString("UI_Equip15", info.WearLevel.ToString());
            // The wear-level line turns red when the general is below the required level; e.g.
            // level 20 against WearLevel 30.
            if (mGeneral != null && mGeneral.nLevel < info.WearLevel)
            {
                desc = API.Text.GetUIString("StaticsFontColorRed2", desc);
            }
            attrList.Add(new EquipDetailData(EquipDetailData.Type.Desc, desc , TextAnchor.UpperRight));
            string[] eqDesc = info.ListDes;
            if (eqDesc != null && eqDesc.Length > 0)
            {
                for (int i = 0; i < eqDesc.Length; i++)
                {
                    attrList.Add(new EquipDetailData(EquipDetailData.Type.Desc, eqDesc[i], TextAnchor.UpperRight));
                }
            }

            //use by
            var heroEquipDataService = API.DataService.Get<HeroEquipDataService>();
            if (heroEquipDataService != null)
            {
                // When any heroes use this equipment, a second title and one hero-strip row
                // follow.
                var generals = heroEquipDataService.GetGeneralListByEquip(id);
                if (generals != null && generals.Count > 0)
                {
                    attrList.Add(new EquipDetailData(EquipDetailData.Type.Title,
                        API.Text.GetUIString("UI_Equip06"), TextAnchor.UpperRight));
                    attrList.Add(new EquipDetailData(generals));
                }
            }

            mPropScroll.ClearCells(false);
            mPropScroll.SetObjectsToFill(new ArrayList(attrList));
            mPropScroll.RefreshCells();

            if (mEquipBtn != null)
            {
                // Equipping needs at least one card in inventory, a general, and a level at or
                // above WearLevel, so level 20 against WearLevel 30 stays disabled; refining only
                // needs the card in inventory. If the effect lookup above returned early, both
                // buttons keep their previous state.
                mEquipBtn.interactable = matCard.nAmount > 0 && mGeneral != null && mGeneral.nLevel >= info.WearLevel;
            }

            if (mCompoundBtn != null)
            {
                mCompoundBtn.interactable = matCard.nAmount > 0;
            }
        }

        /// <summary>
        /// 武将头像事件
        /// </summary>
        /// <param name="bEvent"></param>
        private void OnClickHero(BubbleEventBase bEvent)
        {
            UIEvent uiEvent = bEvent as UIEvent;
            if (uiEvent.data == null || uiEvent.data.GetCount() == 0)
            {
                return;
            }
            General general = uiEvent.data.GetObject(0) as General;
            // Opens the item use panel with the current card and the clicked general, in that
            // order.
            if(general != null && mMatCard != null)
            {
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddObject(mMatCard);
                varStore.AddObject(general);
                API.UIService.Open<ItemUsePanelService>(varStore);
            }
        }

        #region 内部类
        /// <summary>
        /// 装备仓库数据结构
        /// </summary>
        public class EquipCellData
        {
            /// <summary>
            /// Card shown in the cell, whose nAmount is the inventory count.
            /// </summary>
            public MaterialCard matCard;
            /// <summary>
            /// Inventory amount plus the count worn by heroes, as built in UpdateUI.
            /// </summary>
            public int maxCount;
            public EquipCellData(MaterialCard m, int maxC)
            {
                matCard = m;
                maxCount = maxC;
            }
        }

        /// <summary>
        /// 装备仓库格子
        /// </summary>
        public class EquipCell : ScrollCellBase
        {
            /// <summary>
            /// Click ID raised by OnClickItem with the cell data and index, which HeroEquipPanel
            /// listens for on its item list.
            /// </summary>
            public const int ON_CLICK_ITEM = 15346;

            private HeroItem mHeroItem;
            private Button mHeroBtn;
            private GameObject mChosenGo;
            private EquipCellData mEquipData;

            public override void Init()
            {
                mHeroBtn = GetChild<Button>("HeroItem");
                mChosenGo = GetChild("Chosen");
            }

            public override void Destroy()
            {
                if (mHeroBtn != null)
                {
                    mHeroBtn.onClick.RemoveAllListeners();
                    mHeroBtn = null;
                }

                // The pooled icon is returned when the cell is destroyed.
                ClearHeroItem();
                
                base.Destroy();
            }

            public override void ClearData()
            {
                base.ClearData();
            }

            private void ClearHeroItem()
            {
                if (mHeroItem != null)
                {
                    API.CommonUI.PushHeroItem(mHeroItem);
                    mHeroItem = null;
                }
            }

            public override void SetData(object value)
            {
                base.SetData(value);

                mEquipData = value as EquipCellData;
                if (mChosenGo != null)
                {
                    // The highlight follows Selected at the time data is set, so a list refresh
                    // updates it.
                    mChosenGo.SetActive(Selected);
                }
                // 拿出组件
                if (mHeroItem == null && gameObject != null)
                {
                    // The icon is fetched from the pool only once per cell and reused on later
                    // SetData calls, and its click calls OnClickItem.
                    mHeroItem = API.CommonUI.PopHeroItem(gameObject.transform);
                    mHeroItem.Init(OnClickItem);
                }
                if (mHeroItem != null)
                {
                    if (mEquipData != null )
                    {
                        mHeroItem.SetData(mEquipData.matCard, false, null);
                    }

                    // 设置右下角个数
                    string _amount = API.Text.GetUIString("UIFacility3", mEquipData.matCard.nAmount.ToString(), mEquipData.maxCount);
                    if (mEquipData.matCard.nAmount <= 0)
                    {
                        _amount = API.Text.GetUIString("StaticsFontColorRed2", _amount);
                    }
                    mHeroItem.SetAmount(_amount);
                }
            }

            private void OnClickItem()
            {
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddObject(mEquipData);
                // index is this cell's position in the list, read back as slot 1 by the handler.
                varStore.AddInt(index);
                UIEvent uiEvent = new UIEvent(ON_CLICK_ITEM, varStore);
                DispatchEvent(uiEvent);
            }
        }
        #endregion
    }

}
