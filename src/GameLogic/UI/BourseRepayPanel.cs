/*
 * Shows a ransom dialog for a trade-house task, keyed by the target trade ID that OnShow reads
 * from its VarStore. UpdateUI joins three sources: the task record from SearborneTradeDataService,
 * looked up by target trade ID; static trade-house rows for the target house and for the task's
 * source house; and the player's copper from CapitalService. It fills the panel's labels from
 * these and enables the pay button only when that copper covers the ransom. Pay and give-up send
 * the cached task's IDs through the service and then close the panel. OnStart must run first,
 * since UpdateUI writes into the widgets it resolves.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Event;
using Civilization.Core.Interface;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.Define;
using UnityEngine;
using UnityEngine.UI.Extends;
using UnityEngine.UI;
using Civilization.Core.Var;
using Civilization.Launch.Event;

/// <summary>
/// 商会赎身  任务NPC
/// </summary>
namespace Civilization.GameLogic.UI
{
    public class BourseRepayPanel : IPanel
    {
        Button mBtnClose;                           //关闭按钮
        CText mCapacityTxt;                         //货物容量
        CText mDailyPriceTxt;                       //日均定价
        CText mTitleTxt;                            //标题
        CText mTipTxt;                              //提示
        CText mDstShopNameTxt;                      //目标商会名称
        CText mStorageTxt;                          //仓储容量
        CText mTotallyPriceTxt;                     //赎金
        CButton mPayBtn;                            //赎身按钮
        CButton mGiveupBtn;                         //放弃按钮
        public CRawImage mRawImg;                   //背景  
        CRawImage mSrcShopIcon;                     //货商商会的头像                        
        /// <summary>
        /// Target trade-house ID from the last OnShow that carried a VarStore; a show without one
        /// keeps the previous value.
        /// </summary>
        int mTradeID;
        DTradeHouseBaseDataInfo mTargetTradeInfo;   //目标商会基础套表数据
        DTradeHouseBaseDataInfo mSrcTradeInfo;      //货商商会基础套表数据
        /// <summary>
        /// Cached by UpdateUI and read by the pay and give-up handlers, so those buttons act on
        /// whatever task was last displayed.
        /// </summary>
        TradeHouseTaskData mTaskData;               //任务数据

        public BourseRepayPanel() : base("BourseRepayPanel", true) { }

        public override void OnStart()
        {
            // Child paths must match the panel prefab; GetChild results are used unchecked here,
            // so a renamed node fails at the AddListener calls.
            mBtnClose = GetChild<Button>("UIFrame/btnClose");
            mBtnClose.onClick.AddListener(OnClickCloseHandler);

            mCapacityTxt = GetChild<CText>("SubPanel/Area/G/Capacity/Text");
            mDailyPriceTxt = GetChild<CText>("SubPanel/Area/G/DailyPrice/Value");
            mStorageTxt = GetChild<CText>("SubPanel/Area/G/Capacity/Value");
            mTotallyPriceTxt = GetChild<CText>("SubPanel/Area/G/TotallyPrice/Value");
            mTipTxt = GetChild<CText>("SubPanel/Area/imgTitle/txtTitle");
            mTitleTxt = GetChild<CText>("UIFrame/txtTitle");
            mDstShopNameTxt = GetChild<CText>("SubPanel/Area/G/ShopItem/Shop/Component/NameBg/name");
            mPayBtn = GetChild<CButton>("SubPanel/PayBtn");
            mPayBtn.onClick.AddListener(OnClickPayHandler);
            mGiveupBtn = GetChild<CButton>("SubPanel/GiveupBtn");
            mGiveupBtn.onClick.AddListener(OnClickGiveupPayHandler);
            mSrcShopIcon = GetChild<CRawImage>("SubPanel/Area/G/ShopItem/Shop/Component/Mask/Icon");
            mRawImg = GetChild<CRawImage>("UIFrame/Background");
        }

        public override void OnShow(VarStore varStore = null)
        {
            // The refresh runs only when a VarStore is passed; a bare OnShow leaves the previous
            // contents on screen.
            base.OnShow();
            if (varStore != null)
            {
                mTradeID = varStore.GetInt();
                UpdateUI();
            }
        }

        public void UpdateUI()
        {
            DTradeHouseBaseDataSer tBaseDataSer = API.Serial.GetXmlSerializer<DTradeHouseBaseDataSer>();
            SearborneTradeDataService service = API.DataService.Get<SearborneTradeDataService>();
            if (tBaseDataSer != null && service != null && service.tradeHouseTaskRecord != null)
            {
                // The task is found by its target trade UID, and its SrcTradeID then leads to the
                // source house row. Without a task the source row stays null, which hides every
                // section below.
                mTaskData = service.tradeHouseTaskRecord.GetDataByTragetTradeUID(mTradeID);
                mTargetTradeInfo = tBaseDataSer.GetByTradeID(mTradeID);
                mSrcTradeInfo = mTaskData != null ? tBaseDataSer.GetByTradeID(mTaskData.SrcTradeID) : null;

                // Title, region name, tip and background need both static rows. Price, capacity
                // and ransom below need only the task, so the two sections can fill independently.
                if (null != mTargetTradeInfo && null != mSrcTradeInfo)
                {
                    if (mTitleTxt != null)
                    {
                        //标题：“xxx”赎身
                        mTitleTxt.text = API.StringHelper.StringBuilder
                            (
                                API.Text.GetStringPlus(mTargetTradeInfo.TradeName),
                                API.Text.GetUIString("UI_Trade11")
                            );
                    }

                    if (null != mDstShopNameTxt)
                    {
                        // The region name comes from the target house's map position (PosX, PosZ),
                        // not from its trade name.
                        string regionDesc = API.Text.GetRegionString(WorldMapManager.Instance.GetRegionCityName2(mTargetTradeInfo.PosX, mTargetTradeInfo.PosZ));
                        mDstShopNameTxt.text = API.StringHelper.StringBuilder(regionDesc, API.Text.GetUIString("UI_Specialty"));
                    }

                    if (null != mTipTxt)
                    {
                        //tip:'XXX'已经把你视为商品，让你为他进货送货3个月，并且不计任何报酬。如果你想赎身，可以给予他些代金券，让他放你自由。
                        mTipTxt.text = API.Text.GetUIString("UI_Trade27", 
                            API.StringHelper.StringBuilder(API.Text.GetStringPlus(mSrcTradeInfo.TradeName), API.Text.GetUIString("UI_Trade11")));
                    }

                    if (null != mRawImg)
                    {
                        API.UITools.SetRawImage(mRawImg, ResourceDefine.BackgroundPath, mTargetTradeInfo.BG);
                    }
                }

                // These labels are assigned only when a task exists; otherwise they keep their
                // prefab or previous text.
                if (null != mTaskData)
                {
                    if (null != mDailyPriceTxt)
                    {
                        //DailyPrice
                        mDailyPriceTxt.text = mTaskData.TargetSalePrice.ToString();
                    }

                    if (null != mTotallyPriceTxt && null != mPayBtn)
                    {
                        //Tip: Totally Price
                        //赎身金支付
                        long totalCost = 0L;
                        // The ransom is the task's daily price times the role's trade capacity.
                        // For example, 50 × 200 gives 10000.
                        long needCount = mTaskData.TargetSalePrice * API.Role.TradeCap;
                        // The balance is read only while CapitalService is running; otherwise it
                        // stays 0. The pay button is then disabled unless the ransom is 0 or less.
                        if (API.DataService.StateRunning<CapitalService>())
                        {
                            CapitalService capitalService = API.DataService.Get<CapitalService>(); //结果没有监听
                            if (capitalService != null)
                            {
                                totalCost = capitalService.Copprer;
                            }
                        }

                        // For example, a ransom of 10000 against 12000 copper turns the text green
                        // and enables pay; against 8000 it turns red and disables pay.
                        if (needCount <= totalCost)
                        {
                            mTotallyPriceTxt.color = Color.green;
                            mPayBtn.interactable = true;
                        }
                        else
                        {
                            mTotallyPriceTxt.color = Color.red;
                            mPayBtn.interactable = false;
                        }
                        // Shows the formatted ransom, a slash, then the formatted copper balance.
                        mTotallyPriceTxt.text = API.StringHelper.StringBuilder(API.Tools.CurrencyToString(needCount), "/", API.Tools.CurrencyToString(totalCost));
                    }

                    if (null != mStorageTxt)
                    {
                        //stroage
                        mStorageTxt.text = API.Role.TradeCap.ToString();
                    }
                }
            }

            // This runs outside the service check, so it uses whatever source row the field holds
            // at this point.
            if (null != mSrcShopIcon && null != mSrcTradeInfo)
            {
                API.UITools.SetRawImage(mSrcShopIcon, ResourceDefine.ItemIcon, mSrcTradeInfo.ItemID);
            }
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        /// <summary>
        /// Removes the listeners added in OnStart before the base teardown. The widget fields other
        /// than the buttons are left set.
        /// </summary>
        public override void OnDestroy()
        {
            if (null != mGiveupBtn)
            {
                mGiveupBtn.onClick.RemoveListener(OnClickGiveupPayHandler);
                mGiveupBtn = null;
            }
            if (null != mBtnClose)
            {
                mBtnClose.onClick.RemoveListener(OnClickCloseHandler);
                mBtnClose = null;
            }
            if (null != mPayBtn)
            {
                mPayBtn.onClick.RemoveListener(OnClickPayHandler);
                mPayBtn = null;
            }

            mTaskData = null;
            mTargetTradeInfo = null;
            mSrcTradeInfo = null;
            base.OnDestroy();
        }

        #region 事件处理
        //关闭事件
        private void OnClickCloseHandler()
        {
            // The close request goes out as an event rather than closing directly, so whatever
            // listens for UIEVENT_CLOSE handles the teardown.
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE));
        }

        //放弃赎身
        void OnClickGiveupPayHandler()
        {
            SearborneTradeDataService service = API.DataService.Get<SearborneTradeDataService>();
            if (service != null && mTaskData != null)
            {
                // The request is sent only with a cached task. The panel closes in either case,
                // without waiting for a server reply.
                service.SendGiveupRepay(mTaskData.TargetTradeID, mTaskData.TaskUID, mTaskData.ArmyUID);
            }
            OnClickCloseHandler();
        }

        //赎身
        void OnClickPayHandler()
        {
            SearborneTradeDataService service = API.DataService.Get<SearborneTradeDataService>();
            if (service != null && mTaskData != null)
            {
                // Uses the same three task IDs as give-up. The pay button's interactable state is
                // the only copper check on this path.
                service.SendRepay(mTaskData.TargetTradeID, mTaskData.TaskUID, mTaskData.ArmyUID);
            }
            OnClickCloseHandler();
        }
        #endregion
    }
}
