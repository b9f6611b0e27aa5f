/*
 * Lists the seaborne trade posts and sends the player to one of them. On show, UpdateUI reads
 * SearborneTradeDataService.mInnerTradeData. It writes the daily trade summary and the broadcast
 * line, sorts the per-trade entries and fills the loop scroll with SeaborneTradeTaskCell rows. A
 * row's button dispatches OnClickGotoEvent carrying its InnerPerTradeData. The panel's handler on
 * the scroll moves the world map to that trade's coordinates, or loads the world scene, and then
 * closes the panel by dispatching UIEVENT_CLOSE. Listeners added in OnStart are removed in
 * OnDestroy.
 */
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Core.Event;
using Civilization.Launch.Event;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Scene.World;
using static Civilization.GameLogic.Service.SearborneTradeDataService.InnerTradeData;

namespace Civilization.GameLogic.UI
{
    public class SeaborneTradePanel : FFBasePanel
    {
        public CText mDailyTradeCountTxt;
        public CText mMaxTradeCountTxt;
        public CText mLiuxingTxt;
        public LoopVerticalScrollRect mGpScroll;
        public Button mBtnClose;
        public CRawImage mRawImg;

        /// <summary>
        /// Shared by SeaborneTradeTaskCell (sender) and the scroll listener in OnStart (receiver);
        /// both must use the same id.
        /// </summary>
        public const int OnClickGotoEvent = 1100;

        public SeaborneTradePanel():base("SeaborneTradePanel", true)
        {

        }

        public override void OnStart()
        {
            mDailyTradeCountTxt = GetChild<CText>("FF/G/CouldTradeToday/Text");
            mMaxTradeCountTxt = GetChild<CText>("FF/G/MaxTrade/Text");
            mLiuxingTxt = GetChild<CText>("FF/G/Liuxing/Text");
            mGpScroll = GetChild<LoopVerticalScrollRect>("FF/GPList/GPScroll");
            // The cell class has to be set before UpdateUI fills the scroll, so the scroll knows
            // which cell type to instantiate.
            mGpScroll.SetCellClass<SeaborneTradeTaskCell>();
            // The handler is registered on the scroll, so goto events dispatched by the cells are
            // handled here.
            mGpScroll.AddEventListener(OnClickGotoEvent, OnClickReceiveTaskHandler);

            mBtnClose = GetChild<Button>("UIFrame/btnClose");
            mBtnClose.onClick.AddListener(OnClickCloseHandler);
        }
        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow();
            UpdateUI();
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        public void UpdateUI()
        {
            var service = API.DataService.Get<SearborneTradeDataService>();
            if (null != service)
            {
                if (null != service.mInnerTradeData)
                {
                    // Arguments are trades left today, the daily cap and the dispatch cap; e.g.
                    // max 10 with 3 completed gives 7, 10, then the dispatch maximum.
                    string content = API.Text.GetUIString("UI_Trade13",
                        new object[] { API.Role.TradeHouseTaskMaxCompleteCount - API.Role.TradeHouseTaskCompleteCount,
                            API.Role.TradeHouseTaskMaxCompleteCount, API.Role.TradeHouseTaskMaxDispatchCount });
                    InsertDialogContent(content, true);

                    
                    //星象预言
                    if(null != mLiuxingTxt)
                    {
                        // The name for the broadcast is picked by priority: the explicit nickName
                        // as a region string, else "SuperRegion"+id as a region string (id 5 gives
                        // key "SuperRegion5"), else the bare trade id, else empty.
                        string nickName = string.Empty;
                        if (!string.IsNullOrEmpty(service.mInnerTradeData.nickName))
                        {
                            nickName = API.Text.GetRegionString(service.mInnerTradeData.nickName);
                        }
                        else if (service.mInnerTradeData.pubPropSuperRegionID != 0)
                        {
                            nickName = API.Text.GetRegionString(API.StringHelper.StringBuilder("SuperRegion", service.mInnerTradeData.pubPropSuperRegionID.ToString()));
                        }
                        else if (service.mInnerTradeData.pubPropTradeID != 0)
                        {
                            nickName = service.mInnerTradeData.pubPropTradeID.ToString();
                        }

                        string propStr = string.Empty;
                        // Types Two, Three and Four map to broadcast ids 1, 2 and 3 with the name
                        // inserted; One and any unlisted value use id 0 with no name.
                        switch (service.mInnerTradeData.pubPropType)
                        {
                            case Service.SearborneTradeDataService.InnerTradeData.PubPropType.Two:
                                propStr = API.Text.GetSysString("tradehouse_broadcast_id_1", new object[] { nickName });
                                break;
                            case Service.SearborneTradeDataService.InnerTradeData.PubPropType.Three:
                                propStr = API.Text.GetSysString("tradehouse_broadcast_id_2", new object[] { nickName });
                                break;
                            case Service.SearborneTradeDataService.InnerTradeData.PubPropType.Four:
                                propStr = API.Text.GetSysString("tradehouse_broadcast_id_3", new object[] { nickName });
                                break;
                            case Service.SearborneTradeDataService.InnerTradeData.PubPropType.One:
                            default:
                                propStr = API.Text.GetSysString("tradehouse_broadcast_id_0");
                                break;
                        }
                        mLiuxingTxt.text = propStr;
                        // The broadcast text goes both to the label and to the dialog content, the
                        // latter with the flag false unlike the summary line.
                        InsertDialogContent(propStr, false);
                    }


                    if (null != mGpScroll && null != service.mInnerTradeData && null!= service.mInnerTradeData.perDataList)
                    {
                        List<InnerPerTradeData> list = service.mInnerTradeData.perDataList;
                        // List.Sort reorders the service's own perDataList in place, so the
                        // service sees the sorted order as well; the scroll gets a copied
                        // ArrayList.
                        list.Sort(SortTrade);
                        // Existing cells are cleared before refilling, so calling UpdateUI again
                        // replaces rows rather than appending.
                        mGpScroll.ClearCells(false);
                        mGpScroll.SetObjectsToFill(new ArrayList(list));
                        mGpScroll.RefreshCells();
                    }
                }
            }
        }

        /// <summary>
        /// Orders visible trades before fogged ones, then highlighted before plain, then by
        /// distance to the main city. For example, a visible highlighted trade 5 away comes before
        /// a visible plain one 2 away, because highlight is compared before distance. Entries whose
        /// data or xmlInfo is null compare as equal to anything.
        /// </summary>
        private int SortTrade(InnerPerTradeData left, InnerPerTradeData right)
        {
            if (left == null || right == null || left.xmlInfo == null || right.xmlInfo == null)
                return 0;
            if (!left.visible && right.visible)
            {
                return 1;
            }
            if (left.visible && !right.visible)
            {
                return -1;
            }
            if (!left.bHighlight && right.bHighlight)
            {
                return 1;
            }
            if (left.bHighlight && !right.bHighlight)
            {
                return -1;
            }

            IntVector2 leftPos = new IntVector2(left.xmlInfo.PosX, left.xmlInfo.PosZ);
            IntVector2 rightPos = new IntVector2(right.xmlInfo.PosX, right.xmlInfo.PosZ);
            // Both distances are measured from API.Role.MainCityPos using the XML X/Z coordinates,
            // and the nearer trade sorts first.
            int leftDis = IntVector2.Distance(API.Role.MainCityPos, leftPos);
            int rightDis = IntVector2.Distance(API.Role.MainCityPos, rightPos);

            return leftDis.CompareTo(rightDis);
        }

        public override void OnDestroy()
        {
            if (null != mGpScroll)
            {
                mGpScroll.ClearCells(false);
                mGpScroll.RemoveEventListener(OnClickGotoEvent, OnClickReceiveTaskHandler);
            }
            if (null != mBtnClose)
            {
                mBtnClose.onClick.RemoveListener(OnClickCloseHandler);
                mBtnClose = null;
            }
            base.OnDestroy();
        }

        private void OnClickCloseHandler()
        {
            var eve = new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null);
            DispatchEvent(eve);
        }

        /// <summary>
        /// Expects the InnerPerTradeData at index 0, as added by OnClickAcceptTask; an empty or
        /// missing VarStore is ignored.
        /// </summary>
        private void OnClickReceiveTaskHandler(BubbleEventBase bEvent)
        {
            var eve = bEvent as UIEvent;
            if (eve.data == null || eve.data.GetCount() == 0)
                return;
            var tradeInfo = eve.data.GetObject(0) as InnerPerTradeData;
            if (tradeInfo != null && tradeInfo.xmlInfo != null)
            {
                // Inside the main scene the world map is moved directly; elsewhere GotoWorldScene
                // is given the same X/Z coordinates.
                if (API.Scene.CurSceneType == SceneManager.SceneType.MainScene)
                {
                    WorldMapManager.Instance.OnWorldMapGotoPos(tradeInfo.xmlInfo.PosX, tradeInfo.xmlInfo.PosZ);
                }
                else
                {
                    API.CommonUI.GotoWorldScene(tradeInfo.xmlInfo.PosX, tradeInfo.xmlInfo.PosZ);
                }
                // The panel closes after either navigation path; the cell dispatches regardless of
                // visible, so a trade in the fog is still navigated to.
                OnClickCloseHandler();
            }
        }

        /// <summary>
        /// One row of the trade list: name, remaining/maximum task count, and a button whose label
        /// depends on fog visibility.
        /// </summary>
        public class SeaborneTradeTaskCell : ScrollCellBase
        {
            public CText nameTxt;
            public CText taskCountTxt;
            public CText mBtnFunTxt;
            public CButton acceptBtn;

            private InnerPerTradeData mTradeInfo;

            public override void Init()
            {
                nameTxt = GetChild<CText>("Name/Text");
                taskCountTxt = GetChild<CText>("TaskCount/Text");
                acceptBtn = GetChild<CButton>("BtnFun");
                mBtnFunTxt = GetChild<CText>("BtnFun/Text");

                acceptBtn.onClick.AddListener(OnClickAcceptTask);
            }

            /// <summary>
            /// Base destruction runs first; the button listener is removed afterwards.
            /// </summary>
            public override void Destroy()
            {
                base.Destroy();
                if (null != acceptBtn)
                {
                    acceptBtn.onClick.RemoveListener(OnClickAcceptTask);
                    acceptBtn = null;
                }
            }

            public override void SetData(object value)
            {
                base.SetData(value);

                // The name is built from the DTradeHouseBaseDataSer record looked up by tradeID,
                // not from the entry's own xmlInfo.
                var serializer = API.Serial.GetXmlSerializer<DTradeHouseBaseDataSer>();
                mTradeInfo = value as InnerPerTradeData;
                if (mTradeInfo != null && null != serializer)
                {
                    var tradeInfo = serializer.GetByTradeID(mTradeInfo.tradeID);
                    if (null != nameTxt)
                    {
                        string tradeName = string.Empty;
                        if (null != tradeInfo)
                        {
                            // A trade sitting in a named city region is labelled as that city plus
                            // the UI_Trade11 suffix; otherwise its own TradeName is used.
                            string cityRegionName = API.Text.GetRegionString(WorldMapManager.Instance.GetRegionCityName2(tradeInfo.PosX, tradeInfo.PosZ));
                            if (!string.IsNullOrEmpty(cityRegionName))
                            {
                                tradeName = API.StringHelper.StringBuilder(cityRegionName, API.Text.GetUIString("UI_Trade11"));
                            }
                            else
                            {
                                tradeName = API.Text.GetStringPlus(tradeInfo.TradeName);
                            }
                        }
                        else 
                        {
                            // A trade id missing from the XML shows the literal text "Null".
                            tradeName = "Null";
                        }

                        nameTxt.text = tradeName;
                        // Green marks the highlighted trades that SortTrade puts ahead of the
                        // others.
                        if (mTradeInfo.bHighlight)
                        {
                            nameTxt.color = Color.green;
                        }
                        else
                        {
                            nameTxt.color = Color.white;
                        }
                    }

                    if (null != taskCountTxt)
                    {
                        // Shows remainCount and maxCount through the "UIFacility3" format, e.g. 2
                        // and 5 as its two arguments.
                        taskCountTxt.text = API.Text.GetUIString("UIFacility3", new object[] { mTradeInfo.remainCount.ToString(), mTradeInfo.maxCount.ToString() });
                    }

                    if (null != mBtnFunTxt)
                    {
                        // Fogged trades are labelled "in the fog" instead of "go to", but the
                        // button still dispatches the goto event.
                        if (!mTradeInfo.visible)
                        {
                            mBtnFunTxt.text = API.Text.GetUIString("UI_InTheFog");
                        }else
                        {
                            mBtnFunTxt.text = API.Text.GetUIString("UIGoto");
                        }
                    }
                }
            }

            private void OnClickAcceptTask()
            {
                var varStore = VarStore.CreateVarStore();
                // The trade entry goes in at index 0, where OnClickReceiveTaskHandler reads it.
                varStore.AddObject(mTradeInfo);

                var eve = new UIEvent(OnClickGotoEvent, varStore);
                DispatchEvent(eve);
            }
        }
    }
}
