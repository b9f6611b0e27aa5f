/*
 * Shows a read-only detail popup for one equipment card passed in as a General. OnStart resolves
 * the close button, the backdrop mask, the card icon and the property list. OnShow takes the card
 * from slot 0 of the VarStore, and UpdateUI draws the icon and then the list. The list is built
 * from the equipment effect table, looked up by the card's strID: a title row, a wear-level line
 * and one row per description string.
 */
using UnityEngine;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using System.Collections;
using System.Collections.Generic;
using Civilization.Core.Event;
using System;
using Civilization.Lanuch.Serializer;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.Service;
using Civilization.Launch.Event;
/// <summary>
/// 装备属性
/// </summary>
namespace Civilization.GameLogic.UI
{
    public class EquipPropPanel : IPanel
    {
        private Button mMask;
        private Button mBtnClose;
        private HeroItem mHeroItem;
        private LoopVerticalScrollRect mPropScroll;
        private CText mTipText;

        private General mEquip;
        public EquipPropPanel() : base("EquipPropPanel", true)
        {

        }

        public override void OnStart()
        {
            //返回按钮
            mBtnClose = GetChild<Button>("BtnClose");
            if (mBtnClose != null)
            {
                mBtnClose.onClick.AddListener(OnClickCloseHandler);
            }
            mMask = GetChild<Button>("Mask");
            if(mMask != null)
            {
                // Tapping the backdrop closes the panel the same way as the close button.
                mMask.onClick.AddListener(OnClickCloseHandler);
            }

            var itemGo = GetChild("HeroItem");
            if (itemGo != null)
            {
                // A HeroItem already on the object is reused, one is added only when missing, and
                // it is initialised with no click callback.
                mHeroItem = itemGo.GetComponent<HeroItem>();
                if (mHeroItem == null)
                {
                    mHeroItem = itemGo.AddComponent<HeroItem>();
                }
                if (mHeroItem != null)
                {
                    mHeroItem.Init(null);
                }
            }

            mPropScroll = GetChild<LoopVerticalScrollRect>("Detail/PropScroll");
            if (mPropScroll != null)
            {
                // Each row of the property list is drawn by an EquipDetailCell.
                mPropScroll.SetCellClass<EquipDetailCell>();
            }

            mTipText = GetChild<CText>("Tip");
        }

        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow(null);
            // Without a VarStore the panel keeps whatever card and list it showed last.
            if (varStore != null)
            {
                // A slot 0 value that is not a General leaves mEquip null, and UpdateUI then draws
                // nothing.
                mEquip = varStore.GetObject(0) as General;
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

            if(mMask != null)
            {
                mMask.onClick.RemoveListener(OnClickCloseHandler);
                mMask = null;
            }
            
            base.OnDestroy();
        }

        public void UpdateUI()
        {
            if (mHeroItem != null && mEquip != null)
            {
                mHeroItem.SetData(mEquip, false, null);
                // 此次显示装备详情
                ShowEquipDetail(mEquip);
            }
        }


        /// <summary>
        /// 显示装备详情
        /// </summary>
        /// <param name="matCard"></param>
        private void ShowEquipDetail(General matCard)
        {
            if (matCard == null)
            {
                return;
            }

            // A missing serializer or a missing effect entry for this strID returns before the tip
            // and list are touched, so the previous contents stay.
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

            // The tip text is formatted with the required wear level.
            mTipText.text = API.Text.GetUIString("UI_Equip17",info.WearLevel.ToString());

            // equip detail
            List<EquipDetailData> attrList = new List<EquipDetailData>();
            attrList.Add(new EquipDetailData(EquipDetailData.Type.Title, API.Text.GetUIString("UI_Equip05"), TextAnchor.UpperRight));
            string desc = API.Text.GetUIString("UI_Equip15", info.WearLevel.ToString());
            // The wear-level line is added without any level check or colouring.
            attrList.Add(new EquipDetailData(EquipDetailData.Type.Desc, desc , TextAnchor.UpperRight));
            string[] eqDesc = info.ListDes;
            if (eqDesc != null && eqDesc.Length > 0)
            {
                for (int i = 0; i < eqDesc.Length; i++)
                {
                    attrList.Add(new EquipDetailData(EquipDetailData.Type.Desc, eqDesc[i], TextAnchor.UpperRight));
                }
            }

            // Cells are cleared before refilling so rows from a previous card do not linger; e.g.
            // an entry with three ListDes strings yields five rows.
            mPropScroll.ClearCells(false);
            mPropScroll.SetObjectsToFill(new ArrayList(attrList));
            mPropScroll.RefreshCells();
        }



        private void OnClickCloseHandler()
        {
            // Closing is requested from the panel's owner through a UI close event with no
            // payload.
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }
    }
}
