/*
 * Panel for the conquer shop. It fills a looping vertical list with ConquerShopLoopScrollItem
 * cells and shows the player's attack-city value and remaining purchases, kept current through
 * role property bindings. A cell click reaches GetBtnClick, which opens the
 * ConquerShopConfirmPurchaseSubUI with that item if purchases remain. The sub-UI's confirm event
 * returns to OnSurePurchaseHandler, which bubbles OnGetShopItemClickEvent with the item. List
 * contents arrive through FreshShopData, and OnDestroy undoes the listeners and bindings set in
 * OnStart.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Tools;
using Civilization.Launch.Event;
using Civilization.Lanuch.SystemText;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class ConquerShopPanel : IPanel
    {
        /// <summary>
        /// Bubbled with the confirmed ConquerShopItem at index 0 of the store.
        /// </summary>
        public const int OnGetShopItemClickEvent = 10002;

        private CRawImage mTreasureBg = null;

        private RawImage mMask = null;

        private Button mCloseBtn = null;

        private ConquerShopConfirmPurchaseSubUI mConfirmPurchasePanel = null;

        private LoopVerticalScrollRect mLoopVerticalScrollRect1 = null;

        private CText mArtCityVal = null;

        private CText mLeftBuyTimes = null;

        /// <summary>
        /// Purchases left, the configured ConquerShopTimes minus the role's CS_CurBuyCount;
        /// GetBtnClick reads it to decide whether the confirmation may open.
        /// </summary>
        private int mConquerShopTimes = 0;

        private CRawImage mBg = null;

        public ConquerShopPanel() : base("ConquerShopPanel", true)
        {

        }

        public override void OnStart()
        {
            mTreasureBg = this.GetChild<CRawImage>("Frame/Bg (1)");
            ShowImg("wres_bs_city");

            mMask = this.GetChild<RawImage>("Mask");
            if (mMask != null)
            {
                API.UITools.SetRawImage(mMask, ResourceDefine.BackgroundPath, ViewData.Background_Path);
            }
            mBg = this.GetChild<CRawImage>("Frame/Bg");
            if (mBg != null)
            {
                API.UITools.SetRawImage(mBg, ResourceDefine.BackgroundPath, ViewData.Background_Path);
            }

            mCloseBtn = this.GetChild<Button>("Frame/Close");
            if (mCloseBtn != null)
            {
                mCloseBtn.onClick.AddListener(OnClickBtnClick);
            }

            mLoopVerticalScrollRect1 = this.GetChild<LoopVerticalScrollRect>("UI/LoopVerticalScrollRect1");

            if (mLoopVerticalScrollRect1 != null)
            {
                // The cell class is set before any fill, and the panel listens on the scroll rect
                // for the GETBUTTONCLICK event its cells dispatch.
                mLoopVerticalScrollRect1.SetCellClass<ConquerShopLoopScrollItem>();
                mLoopVerticalScrollRect1.AddEventListener(ConquerShopLoopScrollItem.GETBUTTONCLICK, GetBtnClick);
            }

            mConfirmPurchasePanel = new ConquerShopConfirmPurchaseSubUI(GetChild("UI/ConfirmPurchasePanel"));
            mConfirmPurchasePanel.AddEventListener(ConquerShopConfirmPurchaseSubUI.OnSurePurchase, OnSurePurchaseHandler);
            // The sub-UI starts hidden and is only brought up through its Open, called from
            // GetBtnClick.
            mConfirmPurchasePanel.Active = false;

            mArtCityVal = this.GetChild<CText>("UI/ArtCityVal");
            if (mArtCityVal != null)
            {
                mArtCityVal.text = API.Role.AtkCityValue.ToString();
            }

            API.Role.BindProp("CurAtkCityValue", OnCurAtkCityValueChange);

            mLeftBuyTimes = this.GetChild<CText>("UI/LeftBuyTimesVal");

            // Worked example: ConquerShopTimes 10 and CS_CurBuyCount 3 give 7. A missing or
            // non-numeric config value parses as 0, leaving 0 or less, so every cell click shows
            // the limit message.
            mConquerShopTimes = API.StringHelper.IntParse(API.Text.GetGameConfigString("ConquerShopTimes"), 0) - API.Role.CS_CurBuyCount;
            if (mLeftBuyTimes != null)
            {
                mLeftBuyTimes.text = mConquerShopTimes.ToString();
            }

            API.Role.BindProp("CS_CurBuyCount", TimesChange);
        }

        private void TimesChange()
        {
            // The count is recomputed only when the label exists, so without the label GetBtnClick
            // keeps using the value computed in OnStart.
            if (mLeftBuyTimes != null)
            {
                mConquerShopTimes = API.StringHelper.IntParse(API.Text.GetGameConfigString("ConquerShopTimes"), 0) - API.Role.CS_CurBuyCount;
                mLeftBuyTimes.text = mConquerShopTimes.ToString();
            }
        }

        private void OnCurAtkCityValueChange()
        {
            if (mArtCityVal != null)
            {
                mArtCityVal.text = API.Role.AtkCityValue.ToString();
            }
        }

        /// <summary>
        /// Loads an NGUI atlas from the TileMap prefab folder and puts the texture of its first
        /// sprite on the treasure background. An empty name, a missing image or atlas, or an empty
        /// sprite list leaves the background unchanged.
        /// </summary>
        private void ShowImg(string atlasName)
        {
            if (!string.IsNullOrEmpty(atlasName))
            {
                if (mTreasureBg != null)
                {
                    string path = API.StringHelper.StringBuilder("TileMap/TileMapNGUI/Perfabs/", atlasName);

                    UIAtlas resAltas = Core.Helpers.Helper.Asset.LoadAsset<UIAtlas>(path);
                    if (resAltas != null && resAltas.spriteList != null && resAltas.spriteList.Count > 0)
                    {
                        NGUIAtlasSpriteExtractor.SpriteEntry resSprite = NGUIAtlasSpriteExtractor.ExtractSprite(resAltas, 0);

                        if (resSprite != null)
                        {
                            mTreasureBg.texture = resSprite.tex;
                        }
                    }
                }
            }
        }

        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow();
            var store = VarStore.CreateVarStore();
            store.AddInt((int)ConveneDefine.ConveneUiType.CONQUERSHOP);
            // Each time the panel is shown, it sends a local system-tip list request tagged with
            // the conquer-shop UI type.
            Helper.Net.SendCustom(RemoteMessage.CSID_LOCAL_EVENT_SYSTEMTIP_LIST_REQ, store);
        }
        public override void OnHide()
        {
            base.OnHide();
        }

        public override void OnDestroy()
        {
            if (mConfirmPurchasePanel != null)
            {
                mConfirmPurchasePanel.RemoveEventListener(ConquerShopConfirmPurchaseSubUI.OnSurePurchase, OnSurePurchaseHandler);
                mConfirmPurchasePanel.OnDestroy();
            }

            if (mLoopVerticalScrollRect1 != null)
            {
                // The sub-UI above has already lost its listener and been destroyed; here the
                // cells are cleared before the scroll rect listener is removed.
                mLoopVerticalScrollRect1.ClearCells();
                mLoopVerticalScrollRect1.RemoveEventListener(ConquerShopLoopScrollItem.GETBUTTONCLICK, GetBtnClick);
                mLoopVerticalScrollRect1 = null;
            }

            if (mCloseBtn != null)
            {
                mCloseBtn.onClick.RemoveListener(OnClickBtnClick);
                mCloseBtn = null;
            }

            API.Role.UnBindProp("CurAtkCityValue", OnCurAtkCityValueChange);

            API.Role.UnBindProp("CS_CurBuyCount", TimesChange);            

            base.OnDestroy();
        }

        private void OnClickBtnClick()
        {
            BubbleEvent evLvlChange = new BubbleEvent(DispatchEventDefine.UIEVENT_CLOSE);
            DispatchEvent(evLvlChange);
        }

        private void OnSurePurchaseHandler(BubbleEventBase bEvent)
        {
            BubbleEvent bubbleEvent = bEvent as BubbleEvent;
            // The item is forwarded only when the event carries a store whose first object is a
            // ConquerShopItem; anything else is dropped silently.
            if (bubbleEvent != null && bubbleEvent.data != null && bubbleEvent.data.GetCount() > 0)
            {
                ConquerShopItem conquerShopItem = bubbleEvent.data.GetObject(0) as ConquerShopItem;
                if(conquerShopItem != null)
                {
                    VarStore store = VarStore.CreateVarStore();
                    store.AddObject(conquerShopItem);
                    DispatchEvent(new BubbleEvent(OnGetShopItemClickEvent, store));
                }
            }
        }

        private void GetBtnClick(BubbleEventBase bEvent)
        {
            // With no purchases left, the confirmation never opens and a system message appears
            // instead; otherwise the cell's store is handed unchanged to the sub-UI's Open.
            if (mConquerShopTimes > 0)
            {
                BubbleEvent evt = bEvent as BubbleEvent;
                if (evt != null && evt.data != null && mConfirmPurchasePanel != null)
                {
                    mConfirmPurchasePanel.Open(evt.data);
                }
            } else {
                API.CommonUI.ShowSystemText(API.Text.GetSysString("sys_weekmonty_reward_num_error"), SystemType.Text);
            }
        }

        /// <summary>
        /// A non-null list replaces the cells: clear, copy into a new ArrayList, then refill.
        /// Passing null keeps the current objects and only refreshes, so cells redraw from the
        /// items they already hold.
        /// </summary>
        public void FreshShopData(List<ConquerShopItem> data) 
        {
            if (mLoopVerticalScrollRect1 != null)
            {
                if (data != null)
                {
                    mLoopVerticalScrollRect1.ClearCells();
                    mLoopVerticalScrollRect1.SetObjectsToFill(new System.Collections.ArrayList(data));
                    mLoopVerticalScrollRect1.RefillCells();
                }
                else
                {
                    mLoopVerticalScrollRect1.RefreshCells();
                }
            }
        }
    }
}
