/*
 * Lets the player convert a stack of one source item into a chosen target item. OnShow takes the
 * source item ID from the VarStore. UpdateUI then reads the held amount and source config, asks
 * HeroManager for the candidate targets, and fills one of two scroll lists; the small-cell list is
 * used when any candidate ID contains "GiftBook" or "TalentBook". Picking a candidate goes through
 * UpdateTargetItem, which stores mTargetMatCard and mTargetHeroItemID, then ShowTarget fills one
 * detail section and ShowExchangeCount sets the slider range. The slider, input field and +/-
 * buttons keep mSliderAmount in step, and OK sends source ID, amount and target ID before closing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Civilization.Core;
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Event;
using Civilization.Lanuch.Serializer;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Panel state is split into source fields (ID, card, config, held amount) and target fields
    /// (card, ID, slider amount); the target fields are replaced in UpdateTargetItem and cleared in
    /// OnShow only when the source ID changes.
    /// </summary>
    public class ItemChoicePanel : IPanel
    {
        /// <summary>
        /// Event ID shared by both cell classes and the panel. The cells dispatch it with a
        /// VarStore holding the card at slot 0 and the cell index at slot 1, and OnClickItemHandler
        /// reads those same slots.
        /// </summary>
        public const int ON_CLICK_ITEM = 15346;

        /// <summary>
        /// 关闭按钮
        /// </summary>
        private Button mCloseBtn;
        /// <summary>
        /// OK button; its click sends the use-item request and then closes the panel.
        /// </summary>
        private CButton mOKBtn;
        /// <summary>
        /// 左侧下拉列表
        /// </summary>
        private LoopVerticalScrollRect mItemScroll;
        /// <summary>
        /// Second candidate list, built from ChoiceSmallItemCell cells. UpdateUI uses it instead of
        /// mItemScroll when a gift or talent book is among the candidates, and shows only one of
        /// the two lists.
        /// </summary>
        private LoopVerticalScrollRect mSmallItemScroll;
        /// <summary>
        /// 右侧下拉列表
        /// </summary>
        private LoopVerticalScrollRect mPropScroll;

        /// <summary>
        /// Shows the tip returned by HeroManager, or a fallback string when there are no candidates
        /// and no tip.
        /// </summary>
        private CText mTipsText;

        /// <summary>
        /// Holds the slider, input field and +/- buttons; ShowExchangeCount shows it only when more
        /// than one conversion is possible.
        /// </summary>
        protected RectTransform mRectMulti;
        protected Button mBtnMinus;
        protected Button mBtnAdd;
        /// <summary>
        /// ShowExchangeCount gives this slider the range 1..cap. Its integer value is what OK
        /// sends.
        /// </summary>
        protected Slider mTargetNumSlider;
        protected CInputField mNumInputField;
        /// <summary>
        /// Choice section (with OK) is shown when at least one conversion is possible. CantChoice
        /// is shown otherwise, so the two are never visible together.
        /// </summary>
        protected RectTransform mChoiceRectTrans;
        protected RectTransform mCantChoiceRectTrans;
        protected CText mCantChoiceTxt;

        /// <summary>
        /// Detail section for target card types not handled by the other two sections (the default
        /// case in ShowTarget).
        /// </summary>
        private RectTransform mTargetRectTrans1;
        private CText mTargetDescTxt1;
        private HeroItem mTargetHeroItem1;

        /// <summary>
        /// Detail section for HeroCard and SoldierUp targets.
        /// </summary>
        private RectTransform mTargetRectTrans2;
        private CText mTargetDescTxt2;
        private HeroItem mTargetHeroItem2;

        /// <summary>
        /// Detail section for TalentBook targets, with icon, background, title and up to five
        /// stars.
        /// </summary>
        private RectTransform mTargetRectTrans3;
        private CText mDetailTitleTxt;
        private CRawImage mSelIcon;
        private CRawImage mSelTalenBg;
        private GameObject mTalentStarsObj;
        private CText mTargetDescTxt3;
        private GameObject mEquipNameGo;

        //当没有内容的时候显示的默认提示文本
        private CText mNoneTip;
        //详细界面对象
        private GameObject mRightDetailObj;

        /// <summary>
        /// Config of the source item, looked up by the source ID; ComNeedCount and MaxGain come
        /// from here.
        /// </summary>
        private HeroInfo mSourceHeroInfo;
        private MaterialCard mSourceMatCard;
        /// <summary>
        /// ID of the item being converted, taken from OnShow's VarStore slot 0; UpdateUI does
        /// nothing while it is null or empty.
        /// </summary>
        private string mSourceItemID;
        /// <summary>
        /// Number of source items held. ShowExchangeCount divides it by mCompoundCount to get the
        /// starting conversion cap.
        /// </summary>
        private int mSourceItemAmount;

        /// <summary>
        /// Currently selected target. While it is null, UpdateUI selects the first candidate;
        /// OnShow resets it to null when a different source ID arrives.
        /// </summary>
        private MaterialCard mTargetMatCard;
        /// <summary>
        /// Target ID sent with the use-item request on OK.
        /// </summary>
        private string mTargetHeroItemID;
        /// <summary>
        /// Amount sent on OK. Every slider, input and button handler copies the slider's integer
        /// value into it.
        /// </summary>
        int mSliderAmount;
        /// <summary>
        /// Source items used per conversion, forced to at least 1 in UpdateUI so that the division
        /// in ShowExchangeCount never divides by zero.
        /// </summary>
        int mCompoundCount;

        public ItemChoicePanel() : base("ItemChoicePanel", true)
        {

        }

        /// <summary>
        /// Finds child widgets by path and wires their handlers. Each lookup is null-checked, so a
        /// missing node only leaves that feature inactive. Also subscribes to material changes;
        /// OnDestroy removes that subscription.
        /// </summary>
        public override void OnStart()
        {
            mCloseBtn = GetChild<Button>("BG/BtnClose");
            if (mCloseBtn != null)
            {
                mCloseBtn.onClick.AddListener(OnClickCloseHandler);
            }

            mTipsText = GetChild<CText>("ToEquip/Tips");

            mTargetRectTrans1 = GetChild<RectTransform>("Detail/Target1");
            mTargetDescTxt1 = GetChild<CText>("Detail/Target1/ItemDesc");
            // The Target1 hero item is taken from the shared pool with PopHeroItem and handed back
            // with PushHeroItem in OnDestroy. The null check stops a second OnStart from popping
            // another one.
            if (mTargetHeroItem1 == null)
            {
                GameObject targetHeroObj = GetChild("Detail/Target1/TargetHeroItem");
                if (targetHeroObj != null)
                {
                    mTargetHeroItem1 = API.CommonUI.PopHeroItem(targetHeroObj.transform);
                    // The click callback registered here is an empty method, so clicking this hero
                    // item does nothing.
                    mTargetHeroItem1.Init(OnClickTargetHeroItemDoNth);
                }
            }
            mTargetRectTrans2 = GetChild<RectTransform>("Detail/Target2");
            mTargetDescTxt2 = GetChild<CText>("Detail/Target2/ItemDesc");
            if (mTargetHeroItem2 == null)
            {
                GameObject targetHeroObj2 = GetChild("Detail/Target2/TargetHeroItem");
                if (targetHeroObj2 != null)
                {
                    // The Target2 hero item is popped without Init, so no click callback is
                    // registered for it.
                    mTargetHeroItem2 = API.CommonUI.PopHeroItem(targetHeroObj2.transform);
                }
            }

            mTargetRectTrans3 = GetChild<RectTransform>("Detail/Target3");
            mSelTalenBg = GetChild<CRawImage>("Detail/Target3/Icon/Mask/Bg");
            mSelIcon = GetChild<CRawImage>("Detail/Target3/Icon/Mask/Icon");
            mDetailTitleTxt = GetChild<CText>("Detail/Target3/Title");
            mTalentStarsObj = GetChild("Detail/Target3/stars");
            mTargetDescTxt3 = GetChild<CText>("Detail/Target3/ItemDesc");

            mCantChoiceRectTrans = GetChild<RectTransform>("Detail/CantChoice");
            mCantChoiceTxt = GetChild<CText>("Detail/CantChoice/Text");

            mRectMulti = GetChild<RectTransform>("Detail/Choice/Multi");
            mChoiceRectTrans = GetChild<RectTransform>("Detail/Choice");

            mNumInputField = GetChild<CInputField>("Detail/Choice/Multi/InputField");
            if (mNumInputField != null)
            {
                mNumInputField.onValueChanged.AddListener(OnInputFileChangeHandler);
            }
            mTargetNumSlider = GetChild<Slider>("Detail/Choice/Multi/Slider");
            if (mTargetNumSlider != null)
            {
                mTargetNumSlider.onValueChanged.AddListener(OnSliderDrag);
            }
            mBtnMinus = GetChild<Button>("Detail/Choice/Multi/BtnMinus");
            if (mBtnMinus != null)
            {
                mBtnMinus.onClick.AddListener(OnClickMinus);
            }
            mBtnAdd = GetChild<Button>("Detail/Choice/Multi/BtnAdd");
            if (mBtnAdd != null)
            {
                mBtnAdd.onClick.AddListener(OnClickAdd);
            }

            mOKBtn = GetChild<CButton>("Detail/Choice/BtnOK");
            if (mOKBtn != null)
            {
                mOKBtn.onClick.AddListener(OnClickOKHandler);
            }

            mItemScroll = GetChild<LoopVerticalScrollRect>("ToEquip/ItemScroll");
            if (mItemScroll != null)
            {
                // Cells are created as ChoiceItemCell. Their ON_CLICK_ITEM events reach
                // OnClickItemHandler, the same handler used by the small list.
                mItemScroll.SetCellClass<ChoiceItemCell>();
                mItemScroll.AddEventListener(ItemChoicePanel.ON_CLICK_ITEM, OnClickItemHandler);
            }
            mSmallItemScroll = GetChild<LoopVerticalScrollRect>("ToEquip/SmallItemScroll");
            if (mSmallItemScroll != null)
            {
                mSmallItemScroll.SetCellClass<ChoiceSmallItemCell>();
                mSmallItemScroll.AddEventListener(ItemChoicePanel.ON_CLICK_ITEM, OnClickItemHandler);
            }

            mPropScroll = GetChild<LoopVerticalScrollRect>("Detail/PropScroll");
            if (mPropScroll != null)
            {
                mPropScroll.SetCellClass<EquipDetailCell>();
                // OnClickHero has an empty body, so events with this ID from property cells have
                // no effect.
                mPropScroll.AddEventListener(20007, OnClickHero);
            }

            mRightDetailObj = GetChild("Detail");
            mNoneTip = GetChild<CText>("ToEquip/TipNone");

            mEquipNameGo = GetChild("Detail/EquipItem/Hero/Component/nameBg");

            // Material data changes schedule a delayed UpdateUI through OnMaterialInfoChange.
            API.Event.Add(EventDefine.MaterialInfoDataView_Change, OnMaterialInfoChange);
        }

        /// <summary>
        /// Reads the source ID from slot 0. A new ID clears mTargetMatCard so UpdateUI selects the
        /// first candidate of the new list; the same ID keeps the earlier target. Without a
        /// VarStore it redraws with the ID it already has.
        /// </summary>
        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow();
            if (varStore != null)
            {
                string newSourceItemID = varStore.GetString(0);
                if (newSourceItemID != mSourceItemID)
                {
                    mTargetMatCard = null;
                }
                mSourceItemID = newSourceItemID;
            }
            UpdateUI();
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        /// <summary>
        /// Returns the pooled Target1 hero item, unhooks button and scroll listeners, clears cells,
        /// then releases texture atlases, pooled images and unused assets. The material-change
        /// subscription is dropped before base.OnDestroy.
        /// </summary>
        public override void OnDestroy()
        {
            if (mTargetHeroItem1 != null)
            {
                API.CommonUI.PushHeroItem(mTargetHeroItem1);
                mTargetHeroItem1 = null;
            }
            if (mCloseBtn != null)
            {
                mCloseBtn.onClick.RemoveListener(OnClickCloseHandler);
                mCloseBtn = null;
            }

            if (mOKBtn != null)
            {
                mOKBtn.onClick.RemoveListener(OnClickOKHandler);
                mOKBtn = null;
            }

            if (mItemScroll != null)
            {
                mItemScroll.RemoveEventListener(ItemChoicePanel.ON_CLICK_ITEM, OnClickItemHandler);
                mItemScroll.ClearCells();
                mItemScroll = null;
            }

            if (null != mPropScroll)
            {
                mPropScroll.ClearCells();
                mPropScroll.RemoveEventListeners();
                mPropScroll = null;
            }

            AtlasManager.Instance.ClearTextureAtlas();
            API.GlobalPool.DestroyImgs();
            Helper.Asset.UnloadUnusedAssets();

            API.Event.Remove(EventDefine.MaterialInfoDataView_Change, OnMaterialInfoChange);
            
            base.OnDestroy();
        }

        void OnMaterialInfoChange(ObjectEvent oEvent)
        {
            // Redraws through a named 0.3 second timer rather than at once; DelayUpdateUI ignores
            // the VarStore it receives.
            Helper.Timer.CreateNormalTimer("EQUP_DELAYUPDUI", 0.3f, DelayUpdateUI);
        }

        void DelayUpdateUI(VarStore var)
        {
            UpdateUI();
        }

        /// <summary>
        /// Returns early, leaving every widget as it was, when a service or serializer is missing,
        /// the source ID is empty, or the source has no HeroInfo. Otherwise it rebuilds the
        /// candidate list and re-applies the target selection.
        /// </summary>
        public void UpdateUI()
        {
            HeroSerializer heroSer = API.Serial.GetSerializer<HeroSerializer>();
            GeneralInfoService service = API.DataService.Get<GeneralInfoService>();
            MaterialInfoService matService = API.DataService.Get<MaterialInfoService>();
            if (matService == null || string.IsNullOrEmpty(mSourceItemID) || service == null || heroSer == null)
            {
                return;
            }

            mSourceItemAmount = matService.GetMaterialCardCount(mSourceItemID);
            mSourceMatCard = matService.GetMaterialCard(mSourceItemID);
            mSourceHeroInfo = heroSer.GetHeroInfoByHeroId(mSourceItemID);
            if (mSourceHeroInfo == null)
            {
                return;
            }
            // ComNeedCount values of 0 or below become 1; for example, a value of 0 means each
            // conversion uses one source item.
            mCompoundCount = mSourceHeroInfo.ComNeedCount;
            if (mCompoundCount < 1)
            {
                mCompoundCount = 1;
            }

            string tip = string.Empty;
            // HeroManager fills tip through ref; it stays empty unless HeroManager sets it.
            List<MaterialCard> finalitems = HeroManager.Instance.GetDropPercentData(mSourceItemID, false, ref tip);
            if (null != mTipsText)
            {
                // The fallback text is used only when the list is null or empty and HeroManager
                // gave no tip. In every other case the tip is shown as returned, even if empty.
                if (finalitems == null || finalitems.Count == 0)
                {
                    if (string.IsNullOrEmpty(tip))
                    {
                        tip = API.Text.GetStringPlus("UI_CannotSelectItem");
                    }
                }
                mTipsText.text = tip;
            }
            
            // With a null list the method stops after the tip, so the scroll lists keep whatever
            // they showed before.
            if(finalitems == null)
            {
                return;
            }

            MaterialCard item = null;
            bool hasTalent = false;
            for (int i = 0; i < finalitems.Count; i++)
            {
                item = finalitems[i];
                if (item == null)
                {
                    continue;
                }
                // A single candidate whose ID contains "GiftBook" or "TalentBook" switches the
                // whole list to small cells. The check stops once one is found.
                if (!hasTalent && item != null && !string.IsNullOrEmpty(item.strID)){
                    if (item.strID.Contains("GiftBook") || item.strID.Contains("TalentBook"))
                    {
                        hasTalent = true;
                    }
                }
                // Each HeroCard candidate for which GetGeneralByID returns a general is replaced
                // in place by the card built from GetHeroUpMatByHeroId, with amount 1.
                if (item.nCardType == HeroManager.Card_Type.HeroCard && service.GetGeneralByID(item.strID) != null)
                {
                    finalitems[i] = new MaterialCard(heroSer.GetHeroUpMatByHeroId(item.strID), 1, false, 1, 0); ;
                }
            }
            // Sorting happens after the replacements, so replaced cards sort by their new type.
            // Index 0 of the sorted list is the default selection.
            finalitems.Sort(HeroManager.Instance.SortHeroAndStage);

            if (hasTalent)
            {
                if(mSmallItemScroll != null)
                {
                    // The scroll receives an ArrayList copy of the elements, not finalitems
                    // itself.
                    mSmallItemScroll.SetObjectsToFill(new System.Collections.ArrayList(finalitems));
                    // With no target yet, the first candidate is selected and highlighted.
                    // Otherwise the stored target is shown again so its counts use the new held
                    // amount, and SelectedIndex is left unchanged.
                    if (finalitems.Count > 0 && mTargetMatCard == null)
                    {
                        UpdateTargetItem(finalitems[0]);
                        mSmallItemScroll.SelectedIndex = 0;
                    }
                    else if (mTargetMatCard != null)
                    {
                        UpdateTargetItem();
                    }
                    mSmallItemScroll.RefreshCells();

                    mSmallItemScroll.gameObject.SetActive(true);
                    mItemScroll.gameObject.SetActive(false);
                }
            }
            else
            {
                if (mItemScroll != null)
                {
                    // Same selection logic as the small list, applied to the normal list.
                    mItemScroll.SetObjectsToFill(new System.Collections.ArrayList(finalitems));
                    if (finalitems.Count > 0 && mTargetMatCard == null)
                    {
                        UpdateTargetItem(finalitems[0]);
                        mItemScroll.SelectedIndex = 0;
                    }
                    else if (mTargetMatCard != null)
                    {
                        UpdateTargetItem();
                    }
                    mItemScroll.RefreshCells();

                    mSmallItemScroll.gameObject.SetActive(false);
                    mItemScroll.gameObject.SetActive(true);
                }
            }
        }
        
        /// <summary>
        /// Parses typed text, clamps it to 0..maxValue, and writes the slider's resulting value
        /// back into the field; the slider also keeps its own minValue of 1. For example, with a
        /// cap of 5, typing "9" gives slider 5 and field "5". Empty text is replaced by the cap.
        /// </summary>
        protected virtual void OnInputFileChangeHandler(string vaule)
        {
            if (mTargetNumSlider == null || mNumInputField == null)
            {
                return;
            }
            
            if (!string.IsNullOrEmpty(vaule))
            {
                int newAmount = API.StringHelper.IntParse(vaule);
                mTargetNumSlider.value = Mathf.Clamp(newAmount, 0, mTargetNumSlider.maxValue);
                mNumInputField.text = mTargetNumSlider.value.ToString();
            }
            else
            {
                mNumInputField.text = mTargetNumSlider.maxValue.ToString();
            }
            
            mSliderAmount = (int)mTargetNumSlider.value;
        }
        
        /// <summary>
        /// Copies the slider's integer value into the field. mSliderAmount is read from the slider
        /// rather than from v.
        /// </summary>
        protected virtual void OnSliderDrag(float v)
        {
            if (mNumInputField != null)
            {
                mNumInputField.text = ((int)v).ToString();
            }

            if (mTargetNumSlider != null)
            {
                mSliderAmount = (int)mTargetNumSlider.value;
            }
        }
        
        /// <summary>
        /// Raises the slider by one, capped at maxValue; for example, at 3 of 3 the slider stays at
        /// 3. mSliderAmount follows the slider value.
        /// </summary>
        protected virtual void OnClickAdd()
        {
            if(mTargetNumSlider != null && mNumInputField != null)
            {
                float newv = mTargetNumSlider.value + 1;
                mTargetNumSlider.value = newv >= mTargetNumSlider.maxValue ? mTargetNumSlider.maxValue : newv;
                mNumInputField.text = newv.ToString();
                mSliderAmount = (int)mTargetNumSlider.value;
            }
        }
        /// <summary>
        /// Lowers the slider by one, but never below 1. mSliderAmount follows the slider value.
        /// </summary>
        protected virtual void OnClickMinus()
        {
            if (mTargetNumSlider != null && mNumInputField != null)
            {
                float newv = mTargetNumSlider.value - 1;
                mTargetNumSlider.value = newv < 1 ? 1 : newv;
                mNumInputField.text = newv.ToString();
                mSliderAmount = (int)mTargetNumSlider.value;
            }
        }

        /// <summary>
        /// Closes by dispatching UIEVENT_CLOSE with no data; whoever listens for it does the actual
        /// closing.
        /// </summary>
        private void OnClickCloseHandler()
        {
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }

        /// <summary>
        /// Sends the current source ID, mSliderAmount and target ID, then closes. The panel closes
        /// even when the service is missing and nothing is sent.
        /// </summary>
        void OnClickOKHandler()
        {
            MaterialInfoService matService = API.DataService.Get<MaterialInfoService>();
            if (matService != null)
            {
                matService.SendUseItem(mSourceItemID, mSliderAmount, mTargetHeroItemID);
            }
            OnClickCloseHandler();
        }

        /// <summary>
        /// Reads the card from slot 0 and the index from slot 1, and moves the highlight in
        /// whichever list is active. The detail view is updated only when a target was already
        /// stored.
        /// </summary>
        private void OnClickItemHandler(BubbleEventBase bEvent)
        {
            UIEvent uiEvent = bEvent as UIEvent;
            if (uiEvent.data == null || uiEvent.data.GetCount() == 0)
            {
                return;
            }
            MaterialCard itemData = uiEvent.data.GetObject(0) as MaterialCard;
            int index = uiEvent.data.GetInt(1);
            if (itemData != null)
            {
                if (null != mItemScroll && mItemScroll.IsActive())
                {
                    mItemScroll.SelectedIndex = index;
                    mItemScroll.RefreshCells();
                }
                if (null != mSmallItemScroll && mSmallItemScroll.IsActive())
                {
                    mSmallItemScroll.SelectedIndex = index;
                    mSmallItemScroll.RefreshCells();
                }

                if (mTargetMatCard != null)
                {
                    UpdateTargetItem(itemData);
                }
            }
        }

        /// <summary>
        /// Shows the stored target again, for example after the held amounts change.
        /// </summary>
        void UpdateTargetItem()
        {
            UpdateTargetItem(mTargetMatCard);
        }

        void OnClickTargetHeroItemDoNth()
        {

        }

        /// <summary>
        /// Builds the description from mTargetMatCard, which UpdateTargetItem sets to targetCard
        /// just before this call. It then shows exactly one of the three detail sections, chosen by
        /// targetCard's type.
        /// </summary>
        void ShowTarget(MaterialCard targetCard)
        {
            if (targetCard == null)
            {
                return;
            }

            string desc1 = string.Empty;
            if (mTargetMatCard.nCardType == HeroManager.Card_Type.HeroCard)
            {
                // HeroCard and HeroUp both name the hero by its suit ID with the "HeroSuit_"
                // prefix; only the UI string key differs.
                string tempName = API.Text.GetNameString(API.StringHelper.StringBuilder("HeroSuit_", mTargetMatCard.nCharacterSuitID));
                desc1 = API.Text.GetUIString("UI_SelectItem_Hero", tempName);
            }
            else if (mTargetMatCard.nCardType == HeroManager.Card_Type.HeroUp)
            {
                string tempName = API.Text.GetNameString(API.StringHelper.StringBuilder("HeroSuit_", mTargetMatCard.nCharacterSuitID));
                desc1 = API.Text.GetUIString("UI_HeroUpgrade_des", tempName);
            }
            else if(mTargetMatCard.nCardType == HeroManager.Card_Type.SoldierUp)
            {
                DSoldierEvoSer evoSer = API.Serial.GetXmlSerializer<DSoldierEvoSer>();
                if(evoSer != null)
                {
                    // Finds the evolution entry that uses this item as its first upgrade material.
                    // If the serializer or the entry is missing, desc1 stays empty.
                    DSoldierEvoInfo soldierInfo = evoSer.GetByUpConsumeItem1(mTargetMatCard.strID);
                    if(soldierInfo != null)
                    {
                        // Integer division drops the last two digits of TargetSoldierLvType; for
                        // example, 305 gives 3.
                        string tempName = API.Text.GetNameString(API.StringHelper.StringBuilder("SoldierUpgrade", (soldierInfo.TargetSoldierLvType/100).ToString()));
                        desc1 = API.Text.GetUIString("UI_SelectItem_Soldier", tempName);
                    }
                }
            }
            else if (mTargetMatCard.nCardType == HeroManager.Card_Type.TalentBook)
            {
                desc1 = HeroManager.Instance.GetDesc(mTargetMatCard);
            }
            else
            {
                desc1 = HeroManager.Instance.GetDesc(mTargetMatCard);
            }

            // HeroCard and SoldierUp use Target2, TalentBook uses Target3, and all other types use
            // Target1.
            switch (targetCard.nCardType)
            {
                case HeroManager.Card_Type.HeroCard:
                case HeroManager.Card_Type.SoldierUp:
                    {
                        if (mTargetRectTrans1 != null)
                        {
                            mTargetRectTrans1.gameObject.SetActive(false);
                        }
                        if (mTargetRectTrans2 != null)
                        {
                            mTargetRectTrans2.gameObject.SetActive(true);
                        }
                        if (mTargetRectTrans3 != null)
                        {
                            mTargetRectTrans3.gameObject.SetActive(false);
                        }
                        if (mTargetDescTxt2 != null)
                        {
                            mTargetDescTxt2.text = desc1;
                        }
                        if (mTargetHeroItem2 != null)
                        {
                            mTargetHeroItem2.SetData(mTargetMatCard);
                        }
                        break;
                    }
                case HeroManager.Card_Type.TalentBook:
                    {
                        if (mTargetRectTrans1 != null)
                        {
                            mTargetRectTrans1.gameObject.SetActive(false);
                        }
                        if (mTargetRectTrans2 != null)
                        {
                            mTargetRectTrans2.gameObject.SetActive(false);
                        }
                        if (mTargetRectTrans3 != null)
                        {
                            mTargetRectTrans3.gameObject.SetActive(true);
                        }
                        if (mTargetDescTxt3 != null)
                        {
                            mTargetDescTxt3.text = desc1;
                        }
                        // Icon, background, title and stars are set only when talent info exists
                        // for this ID. Otherwise they keep their previous content while the
                        // description updates.
                        DSuperItemInfo superInfo = DSerMgr.Ins.SuperItemSer.GetHeroInfoByHeroId(mTargetMatCard.strID);
                        if (superInfo != null)
                        {
                            API.UITools.SetRawImage(mSelIcon, ResourceDefine.HeroTalentTreeIconPath, superInfo.IconPic);
                            API.UITools.SetRawImage(mSelTalenBg, ResourceDefine.HeroTalentTreeIconPath, superInfo.ImgBg);

                            if (mDetailTitleTxt != null)
                            {
                                mDetailTitleTxt.text = API.Text.GetUIString("UI_FreeTalent_13", API.Text.GetNameString(superInfo.Name));
                            }

                            if(mTalentStarsObj != null)
                            {
                                // Shows the first Color stars and hides the rest; for example,
                                // Color 3 shows stars 0 to 2 and hides 3 and 4.
                                for(int i = 0; i < 5; i++)
                                {
                                    if (mTalentStarsObj.transform.GetChild(i) != null)
                                    {
                                        mTalentStarsObj.transform.GetChild(i).gameObject.SetActive(i < superInfo.Color);
                                    }
                                }
                            }
                        }
                        break;
                    }
                default:
                    {
                        if (mTargetRectTrans1 != null)
                        {
                            mTargetRectTrans1.gameObject.SetActive(true);
                        }
                        if (mTargetRectTrans2 != null)
                        {
                            mTargetRectTrans2.gameObject.SetActive(false);
                        }
                        if (mTargetRectTrans3 != null)
                        {
                            mTargetRectTrans3.gameObject.SetActive(false);
                        }
                        if (mTargetDescTxt1 != null)
                        {
                            mTargetDescTxt1.text = desc1;
                        }
                        if (mTargetHeroItem1 != null)
                        {
                            mTargetHeroItem1.SetData(mTargetMatCard);
                        }
                        break;
                    }
            }
        }
        
        /// <summary>
        /// Starts from the number of whole conversions the held stack allows, for example 7 held
        /// with 3 needed gives 2. It lowers that number with type-specific caps, then sets the
        /// slider range and which sections are visible.
        /// </summary>
        void ShowExchangeCount(MaterialCard targetCard)
        {
            int maxExchangeableCount = (mSourceItemAmount / mCompoundCount);

            MaterialInfoService matService = API.DataService.Get<MaterialInfoService>();
            HeroSerializer heroSer = API.Serial.GetSerializer<HeroSerializer>();
            if (heroSer != null && matService != null)
            {
                HeroInfo targetInfo = heroSer.GetHeroInfoByHeroId(targetCard.strID);
                if (targetCard != null && mTargetMatCard != null)
                {
                    if (mTargetMatCard.nCardType == HeroManager.Card_Type.HeroCard)
                    {
                        GeneralInfoService gService = API.DataService.Get<GeneralInfoService>();
                        if (gService != null)
                        {
                            // For a HeroCard target the cap is the remaining star room: nColor
                            // minus the ups and stages already gained. For example, nColor 5 with
                            // 2 gained gives 3. The config general is tried first, then the card;
                            // if neither exists maxStar stays 0.
                            General cfgGen = gService.GetGeneralByCfg(mTargetMatCard.strID);
                            int maxStar = 0;
                            if (cfgGen == null)
                            {
                                cfgGen = gService.GetCard(mTargetMatCard.strID);
                            }
                            if (cfgGen != null)
                            {
                                maxStar = cfgGen.nColor - HeroManager.Instance.GetHeroUpAndStageCount(mTargetMatCard.strID);
                            }
                            if (maxExchangeableCount > maxStar)
                            {
                                maxExchangeableCount = maxStar;
                            }
                        }
                    }
                    else if (mTargetMatCard.nCardType == HeroManager.Card_Type.HeroUp)
                    {
                        GeneralInfoService gService = API.DataService.Get<GeneralInfoService>();
                        General ownedHero = null;
                        // The HeroUp cap applies only when HasGenOrOrEvoByID returns false. It
                        // then subtracts both the gained count and nStage from nColor.
                        if (gService != null && !gService.HasGenOrOrEvoByID(mTargetMatCard.strID, ref ownedHero))
                        {
                            HeroInfo heroInfo = HeroManager.Instance.GetHeroInfoByMatId(mTargetMatCard.strID);
                            if (heroInfo != null)
                            {
                                General heroData = gService.GetGeneralByID(heroInfo.ID);
                                if (heroData != null)
                                {
                                    int hasStar = HeroManager.Instance.GetHeroUpAndStageCount(mTargetMatCard.strID);
                                    int maxStar = heroData.nColor - hasStar - heroData.nStage;
                                    if (maxExchangeableCount > maxStar)
                                    {
                                        maxExchangeableCount = maxStar;
                                    }
                                }
                            }
                        }
                    }
                    else if (mTargetMatCard.nCardType == HeroManager.Card_Type.EvolveCard)
                    {
                        // Evolve cards are set to exactly 1, whatever the source amount.
                        maxExchangeableCount = 1;
                    }
                    else if (targetInfo != null && targetInfo.MaxAmount > 0)
                    {
                        int hasCount = matService.GetMaterialCardCount(targetInfo.ID);
                        if (hasCount >= targetInfo.MaxAmount)
                        {
                            maxExchangeableCount = 0;
                        }
                        else
                        {
                            maxExchangeableCount = (mSourceItemAmount / mCompoundCount);
                            int remainCount = targetInfo.MaxAmount - hasCount;
                            if (maxExchangeableCount > remainCount)
                            {
                                maxExchangeableCount = remainCount;
                            }
                        }
                    }
                }

                // A source with MaxGain 1 allows at most one conversion per use.
                if (mSourceHeroInfo != null && mSourceHeroInfo.MaxGain == 1 && maxExchangeableCount > 1)
                {
                    maxExchangeableCount = 1;
                }
            }

            // The slider range stays 1..1 even when the cap is 0, so the slider is always valid.
            // OnSliderDrag(1) puts "1" in the field and copies the slider value, already clamped
            // to the new range, into mSliderAmount.
            if (mTargetNumSlider != null)
            {
                mTargetNumSlider.minValue = 1;
                mTargetNumSlider.maxValue = maxExchangeableCount < 1 ? 1 : maxExchangeableCount;
                OnSliderDrag(1);
            }

            if (mRectMulti != null)
            {
                // For a cap of exactly 1 the multi controls are hidden and only OK remains.
                mRectMulti.gameObject.SetActive(maxExchangeableCount > 1);
            }

            if (mCantChoiceRectTrans != null)
            {
                mCantChoiceRectTrans.gameObject.SetActive(maxExchangeableCount < 1);
                if (mCantChoiceTxt != null)
                {
                    // The error text is filled in on every call, using the held amount and the
                    // per-conversion count, even while CantChoice is hidden.
                    mCantChoiceTxt.text = API.Text.GetUIString("UI_SelectItem_Error1", mSourceItemAmount, mCompoundCount);
                }
            }
            if (mChoiceRectTrans != null)
            {
                mChoiceRectTrans.gameObject.SetActive(maxExchangeableCount >= 1);
            }
        }
        
        /// <summary>
        /// Ignores null. Stores the target first because ShowTarget and ShowExchangeCount both read
        /// mTargetMatCard instead of their argument for the type checks.
        /// </summary>
        void UpdateTargetItem(MaterialCard targetCard)
        {
            if (targetCard == null)
            {
                return;
            }
            mTargetHeroItemID = targetCard.strID;
            mTargetMatCard = targetCard;
            ShowTarget(targetCard);
            ShowExchangeCount(targetCard);
        }

        void OnClickHero(BubbleEventBase bEvent)
        {
            
        }

        /// <summary>
        /// Holds a single MaterialCard; the scroll lists themselves are filled with MaterialCard
        /// objects directly.
        /// </summary>
        public class ChoiceItemCellData
        {
            public MaterialCard matCard;
            public ChoiceItemCellData(MaterialCard m)
            {
                matCard = m;
            }
        }

        /// <summary>
        /// 背包中的item 普通英雄及大小英雄碎片
        /// </summary>
        public class ChoiceItemCell : ScrollCellBase
        {
            /// <summary>
            /// Pooled hero item, popped on the first SetData and pushed back in Destroy.
            /// </summary>
            private HeroItem mTargetHeroItem1;
            private Button mHeroBtn;
            private GameObject mChosenGo;

            private MaterialCard mItemChoiceData;

            public override void Init()
            {
                mHeroBtn = GetChild<Button>("HeroItem");
                mChosenGo = GetChild("Chosen");
            }

            /// <summary>
            /// Removes the button listeners, then returns the pooled hero item before base cleanup.
            /// </summary>
            public override void Destroy()
            {
                if (mHeroBtn != null)
                {
                    mHeroBtn.onClick.RemoveAllListeners();
                    mHeroBtn = null;
                }
                ClearHeroItem();
                base.Destroy();
            }

            public override void ClearData()
            {
                base.ClearData();
            }

            void ClearHeroItem()
            {
                if(mTargetHeroItem1 != null)
                {
                    API.CommonUI.PushHeroItem(mTargetHeroItem1);
                    mTargetHeroItem1 = null;
                }
            }

            /// <summary>
            /// Runs each time the loop scroll assigns a card to this reused cell. It updates the
            /// chosen marker from Selected, pops the hero item lazily under the cell's own
            /// transform, and shows the card with its amount.
            /// </summary>
            public override void SetData(object value)
            {
                base.SetData(value);

                mItemChoiceData = value as MaterialCard;
    
                if(mChosenGo != null)
                {
                    mChosenGo.SetActive(Selected);
                }

                // The hero item is created only once per cell; later calls reuse it with new data.
                if (mTargetHeroItem1 == null && gameObject != null)
                {
                    mTargetHeroItem1 = API.CommonUI.PopHeroItem(gameObject.transform);
                    mTargetHeroItem1.Init(OnClickItem);
                }
                if (mTargetHeroItem1 != null && mItemChoiceData != null)
                {
                    mTargetHeroItem1.SetData(mItemChoiceData);
                    mTargetHeroItem1.SetAmount(mItemChoiceData.nAmount.ToString());
                }
            }

            /// <summary>
            /// Dispatches ON_CLICK_ITEM with this cell's card at slot 0 and its index at slot 1,
            /// the order OnClickItemHandler reads.
            /// </summary>
            void OnClickItem()
            {
                VarStore vs = VarStore.CreateVarStore();
                vs.AddObject(mItemChoiceData);
                vs.AddInt(index);
                UIEvent uiev = new UIEvent(ItemChoicePanel.ON_CLICK_ITEM, vs);
                DispatchEvent(uiev);
            }
        }

        public class ChoiceSmallItemCell : ScrollCellBase
        {
            /// <summary>
            /// Loaded asynchronously by DynamicLoadPropItem; it stays null until OnLoadedPropItem
            /// runs.
            /// </summary>
            private PropItemBase mPropItemBase;
            private MaterialCard mData;
            /// <summary>
            /// Set while a load is in progress so that repeated SetData calls do not start a second
            /// load.
            /// </summary>
            private bool mPropItemLoading;

            public override void Init()
            {
            }

            /// <summary>
            /// The first SetData with data starts the load. Later calls pass new data to the prop
            /// item only when its ID is empty or different, and always refresh the selection
            /// status. A null value is ignored.
            /// </summary>
            public override void SetData(object value)
            {
                base.SetData(value);

                mData = value as MaterialCard;
                if (mData == null)
                {
                    return;
                }

                if (mPropItemBase == null)
                {
                    if (mData != null && !mPropItemLoading)
                    {
                        mPropItemLoading = true;
                        GameObject itemPos = GetChild("ItemPos");
                        API.CommonUI.DynamicLoadPropItem(itemPos, mData, OnClickItem, OnLoadedPropItem);

                        // Sets local z to 0 and keeps x and y.
                        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 0);
                    }    
                }
                else
                {
                    if (string.IsNullOrEmpty(mPropItemBase.mstrObjID) || (mData != null && mPropItemBase.mstrObjID != mData.strID))
                    {
                        mPropItemBase.SetData(mData);
                    }
                    mPropItemBase.SetSelStatus(Selected);
                }
            }

            /// <summary>
            /// Dispatches ON_CLICK_ITEM with m_data at slot 0 and this cell's index at slot 1.
            /// </summary>
            void OnClickItem()
            {
                VarStore vs = VarStore.CreateVarStore();
                vs.AddObject(m_data);
                vs.AddInt(index);
                UIEvent uiev = new UIEvent(ItemChoicePanel.ON_CLICK_ITEM, vs);
                DispatchEvent(uiev);
            }

            /// <summary>
            /// Clears the loading flag even on failure, so a later SetData can try again. On
            /// success it caches the PropItemBase and applies the current selection state.
            /// </summary>
            void OnLoadedPropItem(GameObject go)
            {
                mPropItemLoading = false;
                if (go == null)
                {
                    return;
                }
                mPropItemBase = go.GetComponent<PropItemBase>();
                if (mPropItemBase != null)
                {
                    mPropItemBase.SetSelStatus(Selected);
                }
            }

            public override void ClearData()
            {
                base.ClearData();
            }

            public override void Destroy()
            {
                base.Destroy();
            }
        }
    }
}
