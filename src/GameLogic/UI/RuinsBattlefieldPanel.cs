/*
 * Lists ruins as rows in a recycling vertical scroll view and passes the player's choices up to
 * the panel's owner. OnShow takes a list of DEraRegionInfo from slot 0 of the VarStore and gives a
 * copy to the scroll rect, which makes RuinsBattleScrollItem cells and passes each entry to
 * SetData. A cell's Go button bubbles event 20001 with its entry, and the panel re-dispatches that
 * same event upward. The close button dispatches 10001 with no payload. A cell shows a shadow and
 * the required era while the current age id is below the ruin's era.
 */
using Civilization.Core.Interface;
using Civilization.Core.Var;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Launch.Event;
using Civilization.Launch;
using System.Collections;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Service;
using System.Collections.Generic;
using Civilization.GameLogic.Xml.Serializer;

namespace Civilization.GameLogic.UI
{
    public class RuinsBattlefieldPanel : IPanel
    {
        /// <summary>
        /// Event id for closing the panel. It carries no VarStore.
        /// </summary>
        public const int RuinsBattlefieldPanelCloseEvent = 10001;
        private Button mCloseBtn;
        private LoopVerticalScrollRect mLoopVerticalScrollRect;

        public RuinsBattlefieldPanel() : base("RuinsBattlefieldPanel", true)
        {
        }

        public override void OnStart()
        {
            base.OnStart();
            mCloseBtn = GetChild<Button>("Close");
            if (mCloseBtn != null)
            {
                mCloseBtn.onClick.AddListener(OnCloseBtnClick);
            }
            mLoopVerticalScrollRect = GetChild<LoopVerticalScrollRect>("Frame/LoopVerticalScrollRect");
            if (mLoopVerticalScrollRect != null)
            {
                mLoopVerticalScrollRect.SetCellClass<RuinsBattleScrollItem>();
                mLoopVerticalScrollRect.AddEventListener(RuinsBattleScrollItem.RuinsBattleScrollItemBtnClick, OnRuinsBattleScrollItemBtnClick);
            }
        }

        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow(varStore);
            // Without a payload, or if slot 0 is not a DEraRegionInfo list, the cells are left as
            // they were.
            if (varStore != null && varStore.GetCount() > 0)
            {
                List<DEraRegionInfo> tRuinsInfoList = varStore.GetObject(0) as List<DEraRegionInfo>;
                if (tRuinsInfoList != null && mLoopVerticalScrollRect != null)
                {
                    // The list is copied into an ArrayList before refilling, so later changes to
                    // the caller's list do not reach the scroll view.
                    mLoopVerticalScrollRect.SetObjectsToFill(new ArrayList(tRuinsInfoList));
                    mLoopVerticalScrollRect.RefillCells();
                }
            }
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        public override void OnDestroy()
        {
            if (mCloseBtn != null)
            {
                mCloseBtn.onClick.RemoveListener(OnCloseBtnClick);
                mCloseBtn = null;
            }
            if (mLoopVerticalScrollRect != null)
            {
                mLoopVerticalScrollRect.RemoveEventListener(RuinsBattleScrollItem.RuinsBattleScrollItemBtnClick, OnRuinsBattleScrollItemBtnClick);
                // Clears the cells during teardown, before the field is dropped.
                mLoopVerticalScrollRect.ClearCells(false);
                mLoopVerticalScrollRect = null;
            }
            base.OnDestroy();
        }

        private void OnCloseBtnClick()
        {
            BubbleEvent bEvent = new BubbleEvent(RuinsBattlefieldPanelCloseEvent, null);
            DispatchEvent(bEvent);
        }

        private void OnRuinsBattleScrollItemBtnClick(BubbleEventBase bEvent)
        {
            // The cell's event object is forwarded as it is, payload included.
            DispatchEvent(bEvent);
        }
    }

    public class RuinsBattleScrollItem : ScrollCellBase
    {
        /// <summary>
        /// Event id a cell sends when its Go button is pressed. The panel listens for it on the
        /// scroll rect.
        /// </summary>
        public const int RuinsBattleScrollItemBtnClick = 20001;

        private CText mRuinName;
        private CRawImage mRuinsImage;
        private CText mLevelText;
        private Button mBtnGo;
        private GameObject mShadow;
        private CText mLimitText;

        public override void Init()
        {
            mRuinName = GetChild<CText>("Mask/ImgTop/txtRuinName");
            mRuinsImage = GetChild<CRawImage>("Mask/imgMask/imgRuins");
            mLevelText = GetChild<CText>("Mask/ImgBottom/txtLevel");
            mBtnGo = GetChild<Button>("Mask/BtnGo");
            if (mBtnGo != null)
            {
                mBtnGo.onClick.AddListener(BtnGoClick);
            }
            mShadow = GetChild("Mask/Shadow");
            mLimitText = GetChild<CText>("Mask/Shadow/txtLimit");
        }

        /// <summary>
        /// Values that are not DEraRegionInfo leave the cell's widgets unchanged. Each widget is
        /// filled only if its lookup in Init found it.
        /// </summary>
        public override void SetData(object value)
        {
            base.SetData(value);
            DEraRegionInfo tRuinsInfo = value as DEraRegionInfo;
            if (tRuinsInfo != null)
            {
                if (mRuinName != null)
                {
                    mRuinName.text = API.Text.GetUIString(tRuinsInfo.Name);
                }
                if (mRuinsImage != null)
                {
                    API.UITools.SetRawImage(mRuinsImage, ResourceDefine.RuinsBattlePath, tRuinsInfo.Icon);
                }
                // Uses Unity's object truth test, which is false for a missing or destroyed
                // component.
                if (mLevelText)
                {
                    mLevelText.text = API.Text.GetUIString("UI_Ruins_02", tRuinsInfo.Level);
                }
                if (mShadow != null)
                {
                    WorldTrendDataService tWorldTrendDataService = API.DataService.Get<WorldTrendDataService>();
                    if (tWorldTrendDataService != null)
                    {
                        int tCurAgeId = (int)tWorldTrendDataService.CurAgeId;
                        // A ruin is open once the current age id reaches its era. Below that, the
                        // shadow covers the cell.
                        if (tCurAgeId >= tRuinsInfo.Era)
                        {
                            mShadow.gameObject.SetActive(false);
                        }
                        else
                        {
                            mShadow.gameObject.SetActive(true);
                        }
                        // The era name is set whether or not the shadow is showing.
                        if (mLimitText != null)
                        {
                            string tEraName = tWorldTrendDataService.GetTrendName(tRuinsInfo.Era);
                            mLimitText.text = API.Text.GetUIString("UI_Ruins_05", tEraName);
                        }
                    }
                }
            }
        }

        public override void Destroy()
        {
            mRuinName = null;
            mRuinsImage = null;
            mLevelText = null;
            if (mBtnGo != null)
            {
                mBtnGo.onClick.RemoveListener(BtnGoClick);
                mBtnGo = null;
            }
            mShadow = null;
            mLimitText = null;
            base.Destroy();
        }

        private void BtnGoClick()
        {
            VarStore tBackVar = VarStore.CreateVarStore();
            // The payload is the entry last given to SetData. Its click handler reads it from slot
            // 0.
            tBackVar.AddObject(GetData());
            BubbleEvent bEvent = new BubbleEvent(RuinsBattleScrollItemBtnClick, tBackVar);
            DispatchEvent(bEvent);
        }
    }
}
