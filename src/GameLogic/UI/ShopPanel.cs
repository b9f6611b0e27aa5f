/*
 * Runs a shop panel. OnStart looks up child widgets by path, sets the background images, and wires
 * the close button, the scroll list and two unlock buttons. OnShow reads a list of payment configs
 * from slot 0 of the VarStore and hands it to FreshShop, which sorts the list and fills the
 * recycled scroll view. Clicks on list cells and on the close button are passed on as events for
 * the panel's owner, while the unlock buttons call the QQ helper to open a VIP purchase page.
 * OnDestroy removes the listeners that OnStart added and drops the widget references.
 */
using System.Collections;
using System.Collections.Generic;

using LitJson;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using System.Web;


using Civilization.Core.Event;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.Core.Helpers;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Model;
using Civilization.Launch.Event;
using Civilization.Launch.Delegate;
using Civilization.Launch.Utils;
using Civilization.Launch;

namespace Civilization.GameLogic.UI
{
    public class ShopPanel : IPanel
    {
        // 关闭按钮
        private CButton mClose;

        // 滚动列表
        private LoopVerticalScrollRect loopVertical;
        private RectTransform mLoopVerticalRT;

        private RawImage mBg;
        private RawImage mMask;
        // 开通
        private CButton mUnlockDiamondBtn;
        // 年卡开通
        private CButton mUnlockAnnualDiamondBtn;

        public ShopPanel() : base("ShopPanel", true)
        { }

        public override void OnStart()
        {
            mBg = GetChild<RawImage>("Bg");
            if (mBg != null)
            {
                API.UITools.SetRawImage(mBg, ResourceDefine.BackgroundPath, ViewData.Background_Path);
            }

            mMask = GetChild<RawImage>("Mask");
            if (mMask != null)
            {
                API.UITools.SetRawImage(mMask, ResourceDefine.BackgroundPath, ViewData.Background_Path);
            }

            mClose = GetChild<CButton>("Close");
            mClose.onClick.AddListener(OnCloseHandler);

            loopVertical = GetChild<LoopVerticalScrollRect>("LoopVerticalScrollRect");
            // Cells are ShopItemCell instances, filled from the objects that FreshShop passes to
            // SetObjectsToFill.
            loopVertical.SetCellClass<ShopItemCell>();
            loopVertical.AddEventListener((int)EventDefine.ClickSubview, OnShopItemClcikHandler);
            mLoopVerticalRT = GetChild<RectTransform>("LoopVerticalScrollRect");

            // The QQ-only block, which holds both unlock buttons, is shown only when
            // LaunchInfo.bQQ is set.
            GameObject qqNode = GetChild("BG/Bg (1)");
            if (qqNode != null)
            {
                if (LaunchInfo.bQQ)
                {
                    qqNode.SetActive(true);
                }
                else
                {
                    qqNode.SetActive(false);
                }
            }

            mUnlockDiamondBtn = GetChild<CButton>("BG/Bg (1)/UnlockDiamond");
            if (mUnlockDiamondBtn != null)
            {
                mUnlockDiamondBtn.onClick.AddListener(OpenQQUI);
            }
            mUnlockAnnualDiamondBtn = GetChild<CButton>("BG/Bg (1)/UnlockAnnualDiamond");
            if (mUnlockAnnualDiamondBtn != null)
            {
                mUnlockAnnualDiamondBtn.onClick.AddListener(OpenQQUI);
            }
        }

		/// <summary>
		/// Both unlock buttons share this handler, and it does nothing outside QQ. Inside QQ it
		/// builds a JSON request with action openVip and the channel app id. It adds openid and
		/// openkey only when the QQ helper exists, URL-encodes the JSON text and passes it to
		/// OpenBuyVipUrl.
		/// </summary>
		void OpenQQUI()
        {
            if (LaunchInfo.bQQ)
            {
                JsonData msg = new JsonData();
                msg["action"] = "openVip";
                msg["appid"] = Config.ChannelAppID;
                if (Helper.mQQMsgHelper != null)
                {
                    msg["openid"] = Helper.mQQMsgHelper.openID;
                    msg["openkey"] = Helper.mQQMsgHelper.openKey;
                }
                string callbackUrl = Config.ChannelOpenApi;
                string urlMsg = HttpUtility.UrlEncode(msg.ToJson());
			    if (LaunchInfo.bQQ && Helper.mQQMsgHelper != null)
                {
                    Helper.mQQMsgHelper.OpenBuyVipUrl(urlMsg);
                }
            }
        }

        /// <summary>
        /// Forwards cell click events unchanged, so the listener on this panel decides what a click
        /// on an item does.
        /// </summary>
        private void OnShopItemClcikHandler(BubbleEventBase bEvent)
        {
            DispatchEvent(bEvent);
        }


        /// <summary>
        /// Asks the owner to close the panel through a UIEVENT_CLOSE event instead of hiding
        /// itself.
        /// </summary>
        private void OnCloseHandler()
        {
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }

        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow(null);
            if (varStore != null)
            {
                // Slot 0 should hold a List<PaymentConfigData>. Anything else becomes null through
                // the as cast, and FreshShop then leaves the view empty.
                List<PaymentConfigData> shoplist = varStore.GetObject(0) as List<PaymentConfigData>;
                FreshShop(shoplist);
            }
        }

        public void FreshShop(List<PaymentConfigData> list)
        {
            if (loopVertical != null)
            {
                // Old cells are cleared first, so a refresh with a null list leaves the view empty
                // instead of showing stale items.
                loopVertical.ClearCells(false);
                if (list != null)
                {
                    // Sorts the caller's list in place before copying it into the ArrayList that
                    // the scroll view takes.
                    list.Sort(OnComparePrize);
                    ArrayList datas = new ArrayList(list);
                    loopVertical.SetObjectsToFill(datas);
                }
                // Forces a layout pass so the scroll rect sees the new content size at once.
                Canvas.ForceUpdateCanvases();
            }
        }

        /// <summary>
        /// Puts a higher PayType first and, within one PayType, a higher MoneyCost first. For
        /// example, (PayType 1, cost 6), (2, 30) and (1, 60) sort to (2, 30), (1, 60), (1, 6).
        /// Costs are parsed as ints with 0 as the fallback.
        /// </summary>
        private int OnComparePrize(PaymentConfigData x, PaymentConfigData y)
        {
            int xMoneyCost = API.StringHelper.IntParse(x.MoneyCost, 0);
            int yMoneyCost = API.StringHelper.IntParse(y.MoneyCost, 0);
            if (x.PayType == y.PayType)
            {
                if (xMoneyCost > yMoneyCost)
                {
                    return -1;
                }
                return xMoneyCost < yMoneyCost ? 1 : 0;
            }
            else
            {
                if (x.PayType > y.PayType)
                {
                    return -1;
                }
                return 1;
            }
        }
        public override void OnHide()
        {
            base.OnHide();
        }
        /// <summary>
        /// Each block removes the listener added in OnStart and nulls its field, so a second call
        /// skips that block.
        /// </summary>
        public override void OnDestroy()
        {
            if (mClose != null)
            {
                mClose.onClick.RemoveListener(OnCloseHandler);
                mClose = null;
            }

            if (loopVertical != null)
            {
                loopVertical.RemoveEventListener((int)EventDefine.ClickSubview, OnShopItemClcikHandler);
                loopVertical.ClearCells(false);
                loopVertical = null;
            }

            if (mUnlockDiamondBtn != null)
            {
                mUnlockDiamondBtn.onClick.RemoveListener(OpenQQUI);
                mUnlockDiamondBtn = null;
            }

            if (mUnlockAnnualDiamondBtn != null)
            {
                mUnlockAnnualDiamondBtn.onClick.RemoveListener(OpenQQUI);
                mUnlockAnnualDiamondBtn = null;
            }
            base.OnDestroy();
        }
    }
}
