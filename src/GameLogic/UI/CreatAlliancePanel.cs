/*
 * Runs the alliance screen where a player can browse and search alliances or create one. OnStart
 * looks up the child widgets by path and wires their listeners. OnShow registers the
 * "Game.GuildRecNew" virtual table, requests a page of alliances and starts the join cooldown
 * countdown. Records arrive through GetVirTableData, which filters and sorts them into the loop
 * scroll list, while search results and apply-state changes come in through the public Show and
 * Update methods. Player actions leave the panel as UIEvents whose ids are the constants below,
 * with their arguments packed in a VarStore, and OnDestroy undoes the timer, listeners and table
 * registration.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Core.Interface;
using Civilization.Core.Event;
using Civilization.Core.Var;
using Civilization.Core.Net;
using Civilization.Core.Helpers;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.GameFuncSwitch;
using Civilization.GameLogic.Service;
using Civilization.Lanuch;
using Civilization.Lanuch.Serializer;
using Civilization.Core.Timer;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// The base type supplies GetChild, DispatchEvent and the OnShow, OnHide and OnDestroy
    /// lifecycle that this panel overrides.
    /// </summary>
    public class CreatAlliancePanel : IPanel
    {
        /// <summary>
        /// These ids are dispatched as UIEvent codes and are reused by ButtonType, so changing one
        /// changes both what is sent and what a listener matches.
        /// </summary>
        public const int CLICK_CREAT = 1001;		//确定创建联盟
        public const int CLICK_QUERY_ALLIANCEINFO = 1101;		//获取联盟信息
        public const int CLICK_APPLY_ALLIANCE = 1102;		//申请加入联盟
        public const int CLICK_SEARCH_ALLIANCE = 1103;		//搜索联盟

        /// <summary>
        /// The panel's events as its service listens for them.
        /// </summary>
        public enum ButtonType
        {
            OnClickBtnClose = 99001,
            OnClickBtnCreat = CLICK_CREAT,
            OnAllianceInfoByPage = CLICK_QUERY_ALLIANCEINFO,
            OnApplyAlliance = CLICK_APPLY_ALLIANCE,
            OnQuerySeach = CLICK_SEARCH_ALLIANCE,
        }

        /// <summary>
        /// The alliance replies the create screen handles, by the server's alliance sub message
        /// codes (AllianceService.SC_SUB_MSG).
        /// </summary>
        public enum Alliance_Msg
        {
            MSG_CREATE_BACK = Civilization.GameLogic.Service.AllianceService.SC_SUB_MSG.SC_GUILD_CREATE_RESULT,
            MSG_QUERY_BACK = Civilization.GameLogic.Service.AllianceService.SC_SUB_MSG.SC_GUILD_SEARCH_RESULT,
            MSG_APPLY_BACK = Civilization.GameLogic.Service.AllianceService.SC_SUB_MSG.SC_GUILD_APPLY_RESULT,
            MSG_CANCEL_APPLY_BACK = Civilization.GameLogic.Service.AllianceService.SC_SUB_MSG.SC_GUILD_CANCEL_APPLY,
            CS_GUILD_RESPONSE_OTHER_GUILD = Civilization.GameLogic.Service.AllianceService.SC_SUB_MSG.SC_GUILD_REQUEST_OTHER_GUILD_INFO,
        }

        /// <summary>
        /// Key for the shared timer helper; OnShow and OnDestroy both find the countdown by this
        /// exact string.
        /// </summary>
        private const string JoinGuildSecondTimer = "JoinGuildSecondTimer";

        private Button mBtnCreat = null;			//按钮 创建联盟
        private Button mBtnClose = null;			//按钮 关闭
        private Button mBtnCreatClose = null;		//按钮 关闭创建界面
        private Button mBtnCreatSure = null;		//按钮 确定创建联盟
        private CInputField mInputCreatName = null;		//名字输入框
        private CInputField mInputCreatAbb = null;		//名字缩写输入框
        private GameObject mobjCreatPanel = null;		//创建界面
        private CText mCreateCostText = null;				//联盟创建需要金额显示文字
        private CText mJoinCDText = null;

        private RawImage mBgTex = null;
        private CText mAreaText = null;
        private Button mBtnSearch = null;			//按钮 搜索联盟
        private Button mBtnApply = null;			//按钮 申请加入
        private LoopScrollRect mGridAlliance = null;//列表状物体
        private CInputField mInputSearch = null;
        /// <summary>
        /// Collects the records received since OnShow last cleared it; it is sorted and copied into
        /// the scroll list on each delivery.
        /// </summary>
        private List<AllianceData> mAllianceList = new List<AllianceData>();
        /// <summary>
        /// Its m_callbacks is pointed at GetVirTableData in OnShow and set back to null in
        /// OnDestroy before the table is unregistered.
        /// </summary>
        private AllianceDataVirTable table = new AllianceDataVirTable();
        /// <summary>
        /// Sent as the page index by SendAllianceInfoByPage; nothing in this class changes it from
        /// 0.
        /// </summary>
        private int mQueryPage = 0;  //当前请求联盟功能第几页
        private const int QUERY_AMOUNT = 9;		//每页个数
        /// <summary>
        /// Compared with API.UITools.GetStrLength, not with string.Length.
        /// </summary>
        private const int ALLIANCE_NAME_LENGHT = 10;//联盟名字的最大长度
        private const int ALLIANCE_ABB_LENGHT = 4;	//联盟名字缩写的最大长度

        //新界面认同血族增加内容 完善
        private RawImage mBg;
        private RawImage mMask;
        private CText mAreaText2;
        private CText mCreatDes;
        private CText mTipsTxt;
        //新界面认同血族增加内容 完善

        private bool clickCreate;

        public CreatAlliancePanel() : base("CreatAlliancePanel", true) { }

        /// <summary>
        /// The buttons, inputs and grid are used without null checks, so a renamed child in the
        /// prefab throws here, while the raw images are optional.
        /// </summary>
        public override void OnStart()
        {
            mBg = GetChild<RawImage>("UI/Image");
            if(mBg != null)
            {
                API.UITools.SetRawImage(mBg, ResourceDefine.BackgroundPath, ViewData.Background_Path);
            }

            mMask = GetChild<RawImage>("Mask");
            if(mMask != null)
            {
                API.UITools.SetRawImage(mMask, ResourceDefine.BackgroundPath, ViewData.Background_Path);
            }
            mBtnCreat = GetChild<Button>("UI/BtnCreat");
            mBtnCreat.onClick.AddListener(OnClickBtnCreatHandler);

            mAreaText = GetChild<CText>("UI/Text");
            mAreaText2 = GetChild<CText>("UI/CreatPanel/Region");
            mCreatDes = GetChild<CText>("UI/CreatPanel/Region/Desc");

            mBtnClose = GetChild<Button>("UI/BtnClose");
            mBtnClose.onClick.AddListener(OnClickBtnCloseHandler);

            mBtnCreatClose = GetChild<Button>("UI/CreatPanel/BtnClose");
            mBtnCreatClose.onClick.AddListener(OnClickCreatClose);

            mBtnCreatSure = GetChild<Button>("UI/CreatPanel/BtnSure");
            mBtnCreatSure.onClick.AddListener(OnClickCreatSure);
            mInputCreatName = GetChild<CInputField>("UI/CreatPanel/InputAlliance");
            mInputCreatName.onValueChanged.AddListener(OnChangeCreatName);
            mInputCreatAbb = GetChild<CInputField>("UI/CreatPanel/InputAbb");
            mInputCreatAbb.onValueChanged.AddListener(OnChangeCreatAbb);

            mobjCreatPanel = GetChild("UI/CreatPanel");
            mCreateCostText = GetChild<CText>("UI/CreatPanel/BtnSure/Cost/Amount");

            mBgTex = GetChild<RawImage>("UI/Image");
            if(mBgTex != null)
            {
                API.UITools.SetRawImage(mBgTex, ResourceDefine.BackgroundPath, ViewData.Background_Path);
            }

            mBtnSearch = GetChild<Button>("UI/BtnSearch");
            mBtnSearch.onClick.AddListener(OnClickSearch);
            mBtnApply = GetChild<Button>("UI/BtnApply");
            mBtnApply.onClick.AddListener(OnClickApply);

            // The grid shows QUERY_AMOUNT items per page, builds each cell as a
            // JoinAllianceLoopScrollItem and starts with the first row selected.
            mGridAlliance = GetChild(typeof(LoopScrollRect), "UI/Alliance") as LoopScrollRect;
            mGridAlliance.SetPageItemNum(QUERY_AMOUNT);
            mGridAlliance.SetNewEndDelegate(DragNewEndItem);
            mGridAlliance.SetCellClass<JoinAllianceLoopScrollItem>();
            mGridAlliance.SelectedIndex = 0;
            mInputSearch = GetChild<CInputField>("UI/Input");
			mJoinCDText = GetChild<CText>("UI/CDTitle");
            mTipsTxt = GetChild<CText>("UI/Desc");
        }

        /// <summary>
        /// Removes one trailing character per call when GetStrLength reports more than
        /// ALLIANCE_NAME_LENGHT; typing an eleventh unit into a ten-unit name drops that newest
        /// character.
        /// </summary>
        private void OnChangeCreatName(string arg0)
        {
            int len = API.UITools.GetStrLength(mInputCreatName.text);

            if (len > ALLIANCE_NAME_LENGHT)
            {
                mInputCreatName.text = mInputCreatName.text.Remove(mInputCreatName.text.Length - 1);
            }
        }

        /// <summary>
        /// Same trimming as the name field, but with the limit of ALLIANCE_ABB_LENGHT, so a fifth
        /// unit is removed.
        /// </summary>
        private void OnChangeCreatAbb(string arg0)
        {
            int len = API.UITools.GetStrLength(mInputCreatAbb.text);

            if (len > ALLIANCE_ABB_LENGHT)
            {
                mInputCreatAbb.text = mInputCreatAbb.text.Remove(mInputCreatAbb.text.Length - 1);
            }
        }

        /// <summary>
        /// The table is declared and its callback set before it is registered, and the list is
        /// cleared before the request, so the reply rebuilds the list from empty.
        /// </summary>
        public override void OnShow(VarStore varStore = null)
        {
            // Declares the table with an initial count of 9; GetVirTableData later sets the count
            // to the number of alliances it kept.
            API.Recived.AddTable("Game.GuildRecNew", 9);
            table.m_callbacks = this.GetVirTableData;
            API.Recived.RegistVirtualTableCallback("Game.GuildRecNew", table);
            mAllianceList.Clear();
            SendAllianceInfoByPage();
            // Must run before the create sub panel opens, because OnClickBtnCreatHandler and
            // GetCreateAllianceTipDesc read mAreaText.
            mAreaText.text = GetAreaDesc();
            mTipsTxt.text = GetTipsDesc();
            // Remaining cooldown is join time minus server time; for example, 1000 minus 400
            // starts a 600 count timer, and zero or less hides the label.
            long timeCount = API.Role.JoinGuildSecond - API.GameTime.GetServerTimestamp;
            if (timeCount > 0)
            {
                // Destroying an existing timer first keeps a second showing from running two
                // countdowns under the same key.
                if (Helper.Timer.IsHaveTimer(JoinGuildSecondTimer))
                {
                    Helper.Timer.DestroyTimer(JoinGuildSecondTimer);
                }
                Helper.Timer.CreateCountTimer(JoinGuildSecondTimer, timeCount, OnJoinGuildTimerHandler);
            }
            else
            {
                mJoinCDText.gameObject.SetActive(false);
            }
            base.OnShow(null);
        }
        /// <summary>
        /// The checks run in order and the first match wins, so a role meeting several conditions
        /// gets the earliest string.
        /// </summary>
        private string GetTipsDesc()
        {
            if (API.Role.MainCityAncient == 5 && API.Role.NomadicFlag)
            {//另一血族流浪者
                return API.Text.GetUIString("UIJoinLeague31");
            }
            else if (API.Role.AncientID == 0 && API.GameFunc.GetUpdateModuleGameFuncSate(SWITCH_UPDATA_MODULE.SWITCH_UPDATA_MODULE_ID_TRESURE))
            {//热土改造期间新字段
                return API.Text.GetUIString("UIJoinLeague33");
            }
            else if (API.Role.MainCityAncient > 0)
            {//加入时流浪
                return API.Text.GetUIString("UIJoinLeague28");
            }
            else
            {//普通加入
                return API.Text.GetUIString("UIJoinLeague22");
            }
        }
        /// <summary>
        /// Unlike GetTipsDesc, the switch check comes before the MainCityAncient check here; the
        /// region text from mAreaText is passed once for key 32 and twice for keys 25 and 29.
        /// </summary>
        private string GetCreateAllianceTipDesc()
        {
            if (API.Role.AncientID == 0 && API.GameFunc.GetUpdateModuleGameFuncSate(SWITCH_UPDATA_MODULE.SWITCH_UPDATA_MODULE_ID_TRESURE))
            {//热土改造期间新字段
                return API.Text.GetUIString("UIJoinLeague32", mAreaText.text);
            }
            else if (API.Role.MainCityAncient == 5 && API.Role.NomadicFlag)
            {//另一血族流浪者
                return API.Text.GetUIString("UIJoinLeague30");
            }
            else if (API.Role.AncientID == 0)
            {//创建 id = 0
                return API.Text.GetUIString("UIJoinLeague25", mAreaText.text, mAreaText.text);
            }
            else
            {//创建 
                return API.Text.GetUIString("UIJoinLeague29", mAreaText.text, mAreaText.text);
            }
        }
        //获取所属地
        private string GetAreaDesc()
        {
            if (API.Role.MainCityAncient == 5 && API.Role.NomadicFlag)
            {//另一血族流浪者
                return API.Text.GetUIString("AncientCountry_" + API.Role.MainCityAncient);
            }
            else if (API.Role.AncientID == 0)
            {//创建 id = 0
                return API.Text.GetRegionName(API.Role.BornRegion);
            }
            else
            {//创建 
                return API.Text.GetUIString("AncientCountry_" + API.Role.AncientID);
            }
        }

        /// <summary>
        /// In the first case creation only goes ahead through the message box, which gets
        /// OnSureCreatAlliance as its callback; otherwise it is called directly with null.
        /// </summary>
        private void OnClickCreatSure()
        {
            if (API.Role.MainCityAncient == 5 && API.Role.NomadicFlag)
            {//另一血族流浪者
                API.CommonUI.ShowMsgBox(API.Text.GetUIString("UIJoinLeague27"), MessageBoxType.OK_CANCEL, OnSureCreatAlliance, null);
            }else
            {
                OnSureCreatAlliance(null);
            }
        }

		/// <summary>
        /// 显示加入联盟倒计时.
        /// </summary>
        /// <param name="iCount"></param>
		private void OnJoinGuildTimerHandler(int iCount, VarStore varStore)
        {
            if (iCount <= 1)
            {
                mJoinCDText.gameObject.SetActive(false);
                return;
            }

            mJoinCDText.gameObject.SetActive(true);
            // The three checks below are exclusive: 3725 seconds is 1 h 2 min and uses TimeType6
            // with 1 and 2, 125 uses TimeType7 with 2, and 40 uses TimeType7 with 1, so under a
            // minute reads as one minute.
            TimeSpan ts = new TimeSpan(0, 0, Convert.ToInt32(iCount));
            string strTemp = string.Empty;

            if (ts.Hours > 0)
            {
                strTemp = API.Text.GetUIString("TimeType6", ts.Hours, ts.Minutes);
            }
            if (ts.Hours == 0 && ts.Minutes > 0)
            {
                strTemp = API.Text.GetUIString("TimeType7", ts.Minutes);
            }
            if (ts.Hours == 0 && ts.Minutes == 0)
            {
                strTemp = API.Text.GetUIString("TimeType7", 1);
            }
            mJoinCDText.text = API.Text.GetUIString("UIJoinLeague26", strTemp);
        }

        /// <summary>
        /// clickCreate is set before validation, so it stays true after a rejected name until
        /// ShowCreatFailure clears it.
        /// </summary>
        private void OnSureCreatAlliance(VarStore store)
        {
            clickCreate = true;
            if ((mInputCreatName != null) && (mInputCreatAbb != null))
            {
                string name = mInputCreatName.text;
                string nameAbb = mInputCreatAbb.text;

                // A rejected name clears only the name field; the abbreviation stays as typed.
                if (string.IsNullOrEmpty(name) || API.mFilterManager.IsContainFilterWords(name))
                {
                    API.CommonUI.ShowMsgBox(API.Text.GetUIString("AlliancePanel1"), MessageBoxType.OK, null, null);
                    mInputCreatName.text = string.Empty;
                    return;
                }
            
                if (string.IsNullOrEmpty(nameAbb) || API.mFilterManager.IsContainFilterWords(nameAbb))
                {
                    API.CommonUI.ShowMsgBox(API.Text.GetUIString("AlliancePanel9"), MessageBoxType.OK, null, null);
                    mInputCreatAbb.text = string.Empty;
                    return;
                }
                // The payload holds the name first and the abbreviation second as wide strings,
                // and the CLICK_CREAT listener reads them in that order.
                VarStore nameStore = VarStore.CreateVarStore();
                nameStore.AddWideStr(name);
                nameStore.AddWideStr(nameAbb);

                DispatchEvent(new UIEvent(CLICK_CREAT, nameStore));
            }
        }
        /// <summary>
        /// Has an effect only after a confirm click, and only once per click, since it resets the
        /// flag before showing the message.
        /// </summary>
        public void ShowCreatFailure()
        {
            if (clickCreate)
            {
                clickCreate = false;
                API.CommonUI.ShowMsgBox(API.Text.GetUIString("AlliancePanel2"), MessageBoxType.OK, null, null);
            }
        }

        private void OnClickCreatClose()
        {
            mobjCreatPanel.SetActive(false);
            mInputCreatName.text = string.Empty;
        }

        /// <summary>
        /// Opens the create sub panel and shows the cost read from the "BuildGuildCoin" config.
        /// Copper must be strictly greater than the cost, so with a cost of 500 and 500 copper the
        /// confirm button is disabled. If the config or the service is missing, the button and cost
        /// text keep their previous state.
        /// </summary>
        private void OnClickBtnCreatHandler()
        {
            mobjCreatPanel.SetActive(true);

            GameConfigSerializer global = API.Serial.GetSerializer<GameConfigSerializer>();
            CapitalService cs = API.DataService.Get<CapitalService>();

            if (global != null && cs != null)
            {
                string createCost = global.GetGameConfigById("BuildGuildCoin");
                if (!string.IsNullOrEmpty(createCost))
                {
                    int createCostTem = API.Tools.IntParse(createCost);
                    if (cs.Copprer > createCostTem)
                    {
                        mBtnCreatSure.enabled = true;
                        mCreateCostText.text = API.Text.GetUIString("AllianceNation197", createCost);
                    }else
                    {
                        mBtnCreatSure.enabled = false;
                        mCreateCostText.text = API.Text.GetUIString("AllianceNation198", createCost);
                    }
                }
            }

            // Copies the region text that OnShow set, so both labels name the same place.
            mAreaText2.text = mAreaText.text;
            mCreatDes.text = GetCreateAllianceTipDesc();
        }

        private void OnClickBtnCloseHandler()
        {
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        /// <summary>
        /// The callback is cleared before unregistering so the table no longer points into this
        /// panel. mGridAlliance has no null check, so OnStart must have run before this.
        /// </summary>
        public override void OnDestroy()
        {
			if (Helper.Timer.IsHaveTimer(JoinGuildSecondTimer))
			{
				Helper.Timer.DestroyTimer(JoinGuildSecondTimer);
			}
            if (mInputCreatName != null)
            {
                mInputCreatName.onValueChanged.RemoveListener(OnChangeCreatName);
                mInputCreatName = null;
            }
            if (mInputCreatAbb != null)
            {
                mInputCreatAbb.onValueChanged.RemoveListener(OnChangeCreatAbb);
                mInputCreatAbb = null;
            }
            mobjCreatPanel = null;
            if (mBtnCreat != null)
            {
                mBtnCreat.onClick.RemoveListener(OnClickBtnCreatHandler);
                mBtnCreat = null;
            }
            if (mBtnClose != null)
            {
                mBtnClose.onClick.RemoveListener(OnClickBtnCloseHandler);
                mBtnClose = null;
            }
            if (mBtnCreatClose != null)
            {
                mBtnCreatClose.onClick.RemoveListener(OnClickCreatClose);
                mBtnCreatClose = null;
            }
            if (mBtnCreatSure != null)
            {
                mBtnCreatSure.onClick.RemoveListener(OnClickCreatSure);
                mBtnCreatSure = null;
            }
            table.m_callbacks = null;
            API.Recived.UnRegistVirtualTableCallback("Game.GuildRecNew", table);
            API.Recived.RemoveTable("Game.GuildRecNew");
            if (mBtnSearch != null)
            {
                mBtnSearch.onClick.RemoveListener(OnClickSearch);
                mBtnSearch = null;
            }
            if (mBtnApply != null)
            {
                mBtnApply.onClick.RemoveListener(OnClickApply);
                mBtnApply = null;
            }
            mGridAlliance.ClearCells();
            mGridAlliance = null;
            base.OnDestroy();
        }

        void DragNewEndItem(int newItemIndex)
        {

        }

		#region 按钮事件

		#region 联盟列表

		/// <summary>向GameMediator发起申请联盟事件</summary>
		private void SendApplyAlliance(AllianceData info)
        {
            VarStore vs = VarStore.CreateVarStore();
            vs.AddObject(info);
            DispatchEvent(new UIEvent(CLICK_APPLY_ALLIANCE, vs));
        }

        /// <summary>按钮 申请联盟</summary>
        private void OnClickApply()
        {
            API.CommonUI.ShowMsgBox("This Function does not open!", MessageBoxType.OK, null, null);
        }
        #endregion
        /// <summary>按钮 搜索联盟</summary>
        private void OnClickSearch()
        {
            string name = mInputSearch.text;
            if (string.IsNullOrEmpty(name)) {
                return;
            }
            mGridAlliance.ClearCells();
            SendSearchAlliance(name);
        }

        /// <summary>向GameMediator发起搜索联盟事件</summary>
        private void SendSearchAlliance(string strName)
        {
            VarStore vs = VarStore.CreateVarStore();
            vs.AddWideStr(strName);
            DispatchEvent(new UIEvent(CLICK_SEARCH_ALLIANCE, vs));
        }

        /// <summary>List元素 比较判定</summary>
        private int SortAllianceList(AllianceData left, AllianceData right)
        {
            if (left.nInfluence > right.nInfluence)
                return -1;
            if (left.nInfluence < right.nInfluence)
                return 1;
            if (left.nLeaderLv > right.nLeaderLv)
                return -1;
            if (left.nLeaderLv < right.nLeaderLv)
                return 1;
            if (left.nCurMember >= left.nMaxMember)
            {
                if (right.nCurMember < right.nMaxMember)
                    return 1;
            }
            else
            {
                if (right.nCurMember >= right.nMaxMember)
                    return -1;
            }

            if (left.nGuildLevel > right.nGuildLevel)
                return -1;
            if (left.nGuildLevel < right.nGuildLevel)
                return 1;

            return 0;
        }

        /// <summary>虚拟表数据获取</summary>
        private void GetVirTableData(RecordMode mode, List<AllianceData> list)
        {
            if (list == null)
            {
                return;
            }

            // Grows the capacity by the batch size before the adds.
            mAllianceList.Capacity += list.Count;
            for (int i = 0; i < list.Count; i++)
            {
                // Skips rows whose max member count or guild level is 0, so they never reach the
                // list or its count.
                if (list[i].nMaxMember == 0 || list[i].nGuildLevel == 0) { continue; }
                mAllianceList.Add(list[i]);
            }
            mAllianceList.Sort(SortAllianceList);
            mGridAlliance.SetObjectsToFill(new ArrayList(mAllianceList));
            API.Recived.AddTable("Game.GuildRecNew", mAllianceList.Count);
            mGridAlliance.RefreshCells();

        }

        /// <summary>搜索联盟结果 显示</summary>
        public void ShowSearchResult(List<AllianceData> list)
        {
            if (list == null) return;

            mAllianceList.Sort(SortAllianceList);
            mGridAlliance.SetObjectsToFill(new ArrayList(list));
            mGridAlliance.RefillCells(0);
        }

        /// <summary>申请联盟状态 更新</summary>
        public void UpdateAllianceData(string name, bool bFlag)
        {
            if (string.IsNullOrEmpty(name))
            {
                UnityEngine.Debug.LogError("Apply AllianceName is NULL at UpdateAllianceData()");
                return;
            }
            ArrayList lists = mGridAlliance.ObjectData;
            for (int i = 0; i < lists.Count; ++i)
            {
                AllianceData tempData = lists[i] as AllianceData;
                if (tempData != null && tempData.strGuildName.Equals(name))
                {
                    if (bFlag)
                    {
                        tempData.nRequested = 1;
                    }
                    else
                    {
                        tempData.nRequested = 0;
                    }
                    break;
                }
            }
            mGridAlliance.SetObjectsToFill(lists);
            mGridAlliance.RefreshCells();
        }

        /// <summary>
        /// Sends mQueryPage as one int under CLICK_QUERY_ALLIANCEINFO; the reply arrives later
        /// through GetVirTableData.
        /// </summary>
        private void SendAllianceInfoByPage()
        {
            VarStore vs = VarStore.CreateVarStore();
            vs.AddInt(mQueryPage);
            DispatchEvent(new UIEvent(CLICK_QUERY_ALLIANCEINFO, vs));
        }
          
        /// <summary>
        /// Public so the apply reply handler outside this panel can show the success message.
        /// </summary>
        public void ShowApplySucceed()
        {
            API.CommonUI.ShowMsgBox(API.Text.GetUIString("AlliancePanel4"), MessageBoxType.OK, null, null);
        }

        public void ShowApplyFailure()
        {//申请联盟超时 不能申请
            API.CommonUI.ShowMsgBox(API.Text.GetUIString("AlliancePanel5"), MessageBoxType.OK, null, null);
        }
        #endregion
    }
}
