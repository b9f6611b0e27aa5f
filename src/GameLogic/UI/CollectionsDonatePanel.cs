/*
 * Shows a donation dialog for one material. OnShow takes the material id from the first VarStore
 * entry, and OnUpdateUI looks up its card, sets a slider that ranges up to all but one owned unit,
 * and fills a horizontal scroll with the contribution reward plus the items of the donate entry's
 * drop group. Moving the slider rewrites the count text. Confirming parses that text back into the
 * amount passed to SendDonateMat, then closes. OnStart must run before OnShow so the widgets are
 * bound, and OnDestroy unhooks listeners and pushes back the hero item it popped.
 */
using System.Collections;
using System.Collections.Generic;
using Civilization.Core.Event;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Event;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// 收藏馆：捐赠面板
    /// </summary>
    public class CollectionsDonatePanel : IPanel
    {
        CButton mCloseBtn;
        Button mMaskBtn;

        private CButton mColle_sure;
        private CButton mColle_cancel;
        private Slider mColle_NumSlider;
        private CText mColle_DescText;
        private CText mColle_CNumText;
        private HeroItem mColle_CollectionsItem;

        LoopHorizontalScrollRect mPlayerRewardScroll;

        /// <summary>
        /// Card of the chosen material; slider updates and confirm do nothing while it is null.
        /// </summary>
        MaterialCard mMatCard;

        /// <summary>
        /// Id from the show arguments; while empty, OnUpdateUI returns at once and the panel keeps
        /// its previous contents.
        /// </summary>
        string mSendMatID = string.Empty;

        /// <summary>
        /// Largest count that may be donated: owned minus one, so one unit is always kept, and 0
        /// when one or none is owned.
        /// </summary>
        int mDonateMaxAmount = 0;

        public CollectionsDonatePanel() : base("CollectionsDonatePanel", true) { }

        public override void OnStart()
        {
            mCloseBtn = GetChild<CButton>("Close");
            mCloseBtn.onClick.AddListener(OnClickCloseHandler);

            mMaskBtn = GetChild<Button>("Mask");
            mMaskBtn.onClick.AddListener(OnClickCloseHandler);

            mColle_sure = GetChild<CButton>("sure");
            mColle_sure.onClick.AddListener(ConfirmBtnClick);

            mColle_cancel = GetChild<CButton>("cancel");
            mColle_cancel.onClick.AddListener(OnClickCloseHandler);

            mPlayerRewardScroll = GetChild<LoopHorizontalScrollRect>("PlayerRewardScroll");
            mPlayerRewardScroll.SetCellClass<PropItemCellClass2>();

            mColle_NumSlider = GetChild<Slider>("NumSlider");
            // The slider is optional; without it the count text stays at its initial value.
            if (mColle_NumSlider != null)
                mColle_NumSlider.onValueChanged.AddListener(OnSliderHanlder);

            mColle_DescText = GetChild<CText>("DescText");
            mColle_CNumText = GetChild<CText>("CNumText");

            // A hero item is popped only when none is held, so repeated starts take no extra item;
            // OnDestroy pushes it back.
            if (mColle_CollectionsItem == null)
            {
                GameObject obj = GetChild("CollectionsItem");
                if(obj != null)
                    mColle_CollectionsItem = API.CommonUI.PopHeroItem(obj.transform);
                
            }
        }

        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow();
            if (varStore != null && varStore.GetCount() > 0)
            {
                // Only the first entry is read; with no arguments the id from the last show is
                // reused.
                mSendMatID = varStore.GetString(0);
            }
            OnUpdateUI();
        }

        void OnUpdateUI()
        {
            if (string.IsNullOrEmpty(mSendMatID))
                return;
            MaterialInfoService materialService = API.DataService.Get<MaterialInfoService>();
            GeneralInfoService generalService = API.DataService.Get<GeneralInfoService>();
            DDonateAwardSer donateSer = API.Serial.GetXmlSerializer<DDonateAwardSer>();
            DDropGroupSerializer dropGroupSer = API.Serial.GetXmlSerializer<DDropGroupSerializer>();
            DItemGroupSerializer itemGroupSer = API.Serial.GetXmlSerializer<DItemGroupSerializer>();
            if (materialService == null
                || donateSer == null
                || generalService == null
                || dropGroupSer == null
                || itemGroupSer == null)
                return;
            mMatCard = materialService.GetMaterialCard(mSendMatID);
            if (mMatCard == null)
                return;
            // Owning 5 gives a maximum of 4; owning 1 gives 0.
            mDonateMaxAmount = mMatCard.nAmount > 1 ? mMatCard.nAmount - 1 : 0;

            if (mColle_CollectionsItem != null)
                mColle_CollectionsItem.SetData(mMatCard);
            if (mColle_NumSlider != null)
            {
                // The slider holds a fraction of the maximum and starts at one unit, e.g. a
                // maximum of 4 gives 0.25, which OnSliderHanlder maps back to (int)(4 × 0.25) = 1.
                mColle_NumSlider.value = mDonateMaxAmount == 0 ? 0 : 1f / mDonateMaxAmount;
            }

            if (mColle_CNumText != null)
            {
                // Matches the slider start: 1, or 0 when nothing can be given.
                mColle_CNumText.text = mDonateMaxAmount == 0 ? 0.ToString() : 1.ToString();
            }

            // Without a donate entry, the description and the reward scroll keep what they last
            // showed.
            DDonateAwardInfo donateInfo = donateSer.GetByConfigID(mSendMatID);
            if (donateInfo != null)
            {
                if (mColle_DescText != null)
                {
                    mColle_DescText.text = API.Text.GetUIString("UI_CollectionsDonate", donateInfo.GuildExp.ToString());
                }
                List<PropItemCellClass2.ItemData> list = new List<PropItemCellClass2.ItemData>();
                // The alliance contribution is always the first reward cell.
                list.Add(new PropItemCellClass2.ItemData("AllianceContribution", donateInfo.Contribution));
                DDropGroupInfo dropGroupInfo = dropGroupSer.GetByItemGroupID(donateInfo.DropID);
                if(dropGroupInfo != null && dropGroupInfo.ItemGroupList != null)
                {
                    List<DItemGroupInfo.SubItem> itemLst = new List<DItemGroupInfo.SubItem>();
                    DItemGroupInfo itemInfo = null;
                    // Each item group named in the drop group is looked up; missing groups are
                    // skipped, and the primary, affiliated and random items are appended in that
                    // order, which is the order the cells appear.
                    for (int i = 0; i < dropGroupInfo.ItemGroupList.Count; i++)
                    {
                        itemInfo = itemGroupSer.GetByItemGroupID(dropGroupInfo.ItemGroupList[i].ItemName);
                        if(itemInfo != null)
                        {
                            itemLst.AddRange(itemInfo.PrimaryItemsList);
                            itemLst.AddRange(itemInfo.AffilateItemsList);
                            itemLst.AddRange(itemInfo.RandomItemsList);
                        }
                    }
                    for (int i=0;i<itemLst.Count;i++)
                    {
                        list.Add(new PropItemCellClass2.ItemData(itemLst[i].itemSubTypeStr, itemLst[i].rewardAmount));
                    }
                }
                // The scroll takes an untyped ArrayList; RefreshCells redraws it with the new
                // data.
                mPlayerRewardScroll.SetObjectsToFill(new ArrayList((ICollection)list));
                mPlayerRewardScroll.RefreshCells();
            }
        }

        private void OnSliderHanlder(float volume)
        {
            if (mColle_CNumText != null && mMatCard != null)
            {
                // The fraction is truncated, e.g. a maximum of 4 at 0.6 gives 2.4 → 2; only a full
                // slider reaches the maximum.
                mColle_CNumText.text = ((int)(mDonateMaxAmount * volume)).ToString();
            }
        }

        private void ConfirmBtnClick()
        {
            MaterialInfoService materialService = API.DataService.Get<MaterialInfoService>();
            if(mColle_CNumText != null && materialService != null && mMatCard != null)
            {
                // The amount sent is read from the displayed text rather than the slider, with 0
                // passed as the fallback argument.
                int nCount = API.StringHelper.IntParse(mColle_CNumText.text, 0);
                materialService.SendDonateMat(mSendMatID, nCount);
                // The panel closes right after sending, without waiting for any reply.
                OnClickCloseHandler();
            }
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        public override void OnDestroy()
        {
            if(mColle_CollectionsItem != null)
            {
                API.CommonUI.PushHeroItem(mColle_CollectionsItem);
                mColle_CollectionsItem = null;
            }

            if(mColle_cancel != null)
            {
                mColle_cancel.onClick.RemoveListener(OnClickCloseHandler);
                mColle_cancel = null;
            }

            if(mCloseBtn != null)
            {
                mCloseBtn.onClick.RemoveListener(OnClickCloseHandler);
                mCloseBtn = null;
            }

            if(mMaskBtn != null)
            {
                mMaskBtn.onClick.RemoveListener(OnClickCloseHandler);
                mMaskBtn = null;
            }

            if(mColle_NumSlider != null)
            {
                mColle_NumSlider.onValueChanged.RemoveListener(OnSliderHanlder);
                mColle_NumSlider = null;
            }

            if(mColle_sure != null)
            {
                // All listeners are removed here, whereas the other buttons only drop
                // OnClickCloseHandler.
                mColle_sure.onClick.RemoveAllListeners();
                mColle_sure = null;
            }

            if(mPlayerRewardScroll != null)
            {
                // Cells are cleared before the reference is dropped.
                mPlayerRewardScroll.ClearCells();
                mPlayerRewardScroll = null;
            }

            base.OnDestroy();
        }

        private void OnClickCloseHandler()
        {
            // Closing goes through a dispatched UI event; the close, mask and cancel buttons and a
            // successful confirm all end here.
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }
    }
}
