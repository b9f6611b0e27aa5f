/*
 * Shows details for one equipment card, given as a MaterialCard with the General it belongs to,
 * and lets the player close, open the compound panel or take the item off. OnStart binds the
 * buttons and prepares the two item widgets and the detail scroll. OnShow stores the card and
 * general from the VarStore, UpdateUI pushes them into those widgets, and ShowEquipDetail fills
 * the scroll from the equipment effect table. Both the compound and take-off actions end by
 * dispatching the close event.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Core;
using Civilization.Core.Event;
using Civilization.Core.Interface;
using Civilization.Core.Var;

using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Service;

using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// 装备属性界面
    /// </summary>
    public class HeroEquipSubPanel : IPanel
    {
        private Button mBtnClose;
        private CButton mBtnCompound;
        private CButton mTakeoffBtn;
        private HeroItem mHeroItem;
        private PropItemBase mPropItem;
        private LoopVerticalScrollRect mPropScroll;

        private General mGeneral;
        /// <summary>
        /// Both are set only in OnShow from VarStore slots 0 and 1; the action handlers check them
        /// before acting.
        /// </summary>
        private MaterialCard mMatCard;

        public HeroEquipSubPanel()
            : base("HeroEquipSubPanel", true)
        {

        }

        public override void OnStart()
        {
            mBtnClose = GetChild<Button>("BtnClose");
            if (mBtnClose != null)
            {
                mBtnClose.onClick.AddListener(OnClickCloseHandler);
            }

            mBtnCompound = GetChild<CButton>("BtnCompound");
            if (mBtnCompound != null)
            {
                mBtnCompound.onClick.AddListener(OnClickCompoundHandler);
            }

            mTakeoffBtn = GetChild<CButton>("TakeoffBtn");
            if (mTakeoffBtn != null)
            {
                mTakeoffBtn.onClick.AddListener(OnClickTakeoffHandler);
            }

            // Uses the HeroItem component already on the child or adds one, then initialises it
            // with no data until UpdateUI supplies the card.
            GameObject o_heroitem = GetChild("HeroItem");
            if (o_heroitem != null)
            {
                mHeroItem = o_heroitem.GetComponent<HeroItem>();
                if (mHeroItem == null)
                {
                    mHeroItem = o_heroitem.AddComponent<HeroItem>();
                }
                if (mHeroItem != null)
                {
                    mHeroItem.Init(null);
                }
            }

            // Same get-or-add pattern for the general's PropItemBase.
            GameObject o_propitem = GetChild("PropItem");
            if (o_propitem != null)
            {
                mPropItem = o_propitem.GetComponent<PropItemBase>();
                if (mPropItem == null)
                {
                    mPropItem = o_propitem.AddComponent<PropItemBase>();
                }
                if (mPropItem != null)
                {
                    mPropItem.Init(null);
                }
            }

            mPropScroll = GetChild<LoopVerticalScrollRect>("Detail/PropScroll");
            if (mPropScroll != null)
            {
                // Each scroll row is an EquipDetailCell built from the objects that
                // ShowEquipDetail passes in.
                mPropScroll.SetCellClass<EquipDetailCell>();
            }
        }

        public override void OnShow(VarStore varStore = null)
        {
            // The base OnShow always gets null; the store is read here, with the card expected at
            // index 0 and the general at index 1, and a null store leaves the previous data and UI
            // untouched.
            base.OnShow(null);
            if (varStore != null)
            {
                mMatCard = varStore.GetObject(0) as MaterialCard;
                mGeneral = varStore.GetObject(1) as General;
                UpdateUI();
            }
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        public override void OnDestroy()
        {
            if (mBtnClose != null)
            {
                mBtnClose.onClick.RemoveListener(OnClickCloseHandler);
                mBtnClose = null;
            }
            if (mBtnCompound != null)
            {
                mBtnCompound.onClick.RemoveListener(OnClickCompoundHandler);
                mBtnCompound = null;
            }

            if (mTakeoffBtn != null)
            {
                mTakeoffBtn.onClick.RemoveListener(OnClickTakeoffHandler);
                mTakeoffBtn = null;
            }
            base.OnDestroy();
        }


        public void UpdateUI()
        {
            // Each widget is filled only when its data exists, so a store carrying just a card
            // still shows the card and its details.
            if (mHeroItem != null && mMatCard != null)
            {
                mHeroItem.SetData(mMatCard, false);
                ShowEquipDetail(mMatCard);
            }

            if (mPropItem != null && mGeneral != null)
            {
                mPropItem.SetData(mGeneral, true);
            }
        }

        void ShowEquipDetail(MaterialCard matCard)
        {
            if (matCard == null)
                return;

            // Returns without touching the scroll if the effect table or the card's entry is
            // missing, which leaves the earlier rows in place.
            DEquipmentEffectSer serial = API.Serial.GetXmlSerializer<DEquipmentEffectSer>(string.Empty);
            if (serial == null)
                return;

            string id = matCard.strID;
            DEquipmentEffectInfo effectInfo = serial.GetByID(id);

            if (effectInfo == null)
                return;

            // Rows are a title, the wear-level line, then one row per description string, all
            // right-aligned; two descriptions give four rows.
            List<EquipDetailData> detailList = new List<EquipDetailData>();
            detailList.Add(new EquipDetailData(EquipDetailData.Type.Title, API.Text.GetUIString("UI_Equip05"), TextAnchor.UpperRight));
            detailList.Add(new EquipDetailData(EquipDetailData.Type.Desc, API.Text.GetUIString("UI_Equip15", effectInfo.WearLevel.ToString()), TextAnchor.UpperRight));
            string[] ds = effectInfo.ListDes;
            if (ds != null && ds.Length > 0)
            {
                for (int i = 0; i < ds.Length; i++)
                {
                    detailList.Add(new EquipDetailData(EquipDetailData.Type.Desc, ds[i], TextAnchor.UpperRight));
                }
            }

            // Old cells are cleared before the new list is loaded and redrawn.
            mPropScroll.ClearCells(false);
            mPropScroll.SetObjectsToFill(new System.Collections.ArrayList(detailList));
            mPropScroll.RefreshCells();
        }

        private void OnClickCloseHandler()
        {
            this.DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }

        private void OnClickCompoundHandler()
        {
            if (mMatCard != null)
            {
                // The compound panel receives the store in the order card, general, true; this
                // panel closes after opening it.
                VarStore store = VarStore.CreateVarStore();
                store.AddObject(mMatCard);
                store.AddObject(mGeneral);
                store.AddBool(true);

                API.UIService.Open<EquipCompoundPanelService>(store);
                this.OnClickCloseHandler();
            }
        }

        private void OnClickTakeoffHandler()
        {
            HeroEquipDataService service = API.DataService.Get<HeroEquipDataService>();
            if (service != null && mMatCard != null && mGeneral != null)
            {
                // Sends the removal by general UID and card ID, then closes without waiting for a
                // reply.
                service.SendEquipRemoveMsg(mGeneral.strUID, mMatCard.strID);
                this.OnClickCloseHandler();
            }
        }
    }
}
