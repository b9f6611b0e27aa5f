/*
 * Shows the alliance member list and turns clicks in its rows into events for the panel that owns
 * it. MemberUI sets MemberCell as the cell type of a LoopScrollRect, feeds it member lists and
 * moves the view to a member found by name. It also forwards the ViewMemberInfo, OpenCityUI and
 * Manager events that cells dispatch. Each MemberCell formats one MemberInfo into labels, shortens
 * long names by a width weight, and runs a shared repeating timer that counts down the demise time
 * of a member with PositionID 1. SetSubUI is a small panel with a close button and a button that
 * sends the guild demise request after confirmation.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using System.Collections.Generic;
using Civilization.GameLogic.Service;
using Civilization.Launch.Event;
using Civilization.Launch.Delegate;
using Civilization.Core.Var;
using Civilization.Core.Event;
using Civilization.Lanuch.Serializer;
using Helpers = Civilization.Core.Helpers;

namespace Civilization.GameLogic.UI
{
    public class MemberUI : ISubUI
    {
        #region 成员变量
        /// <summary>
        /// Holds the count of the last accepted member list; OnMemberList uses it to ignore a list
        /// that shrinks by more than one entry.
        /// </summary>
        private int mLastMemCou = 0;

        private LoopScrollRect mRect = null;
        private SetSubUI mSetSubUI = null;

        private const string FillTimerKey = "FillTimerKey";
        #endregion

        public MemberUI(GameObject go) : base(go)
        {

        }
        ////////////基类方法重写////////////
        public override void OnStart()
        {
            mRect = API.UITools.GetChild<LoopScrollRect>("Scroll", mGo);
            GameObject goset = API.UITools.GetChild("SetSub", mGo);
            if (goset != null)
            {
                // The sub panel is built here but hidden at once; OnDestroy destroys it along with
                // the list.
                mSetSubUI = new SetSubUI(goset);
                mSetSubUI.Active = false;
            }
            BindCallBack();
        }
        public override void OnDestroy()
        {
            // Listeners are removed before mRect is set to null, because UnBindCallBack does
            // nothing once mRect is null.
            UnBindCallBack();
            if (mRect != null)
            {
                mRect.ClearCells();
                mRect = null;
            }

            if (mSetSubUI != null)
            {
                mSetSubUI.OnDestroy();
            }
        }

        ////////////成员方法////////////
        private void BindCallBack()
        {
            if (mRect != null)
            {
                mRect.SetCellClass<MemberCell>();
                // Each of the three events dispatched by MemberCell is forwarded unchanged through
                // the matching handler below.
                mRect.AddEventListener((int)AllianceBubbleEventTags.ViewMemberInfo, OnClickName);
                mRect.AddEventListener((int)AllianceBubbleEventTags.OpenCityUI, OnClickMainPos);
                mRect.AddEventListener((int)AllianceBubbleEventTags.Manager, OnClickManager);
            }
        }
        private void UnBindCallBack()
        {

            if (mRect != null)
            {
                mRect.RemoveEventListener((int)AllianceBubbleEventTags.ViewMemberInfo, OnClickName);
                mRect.RemoveEventListener((int)AllianceBubbleEventTags.OpenCityUI, OnClickMainPos);
                mRect.RemoveEventListener((int)AllianceBubbleEventTags.Manager, OnClickManager);
            }
        }
        void OnClickName(BubbleEventBase bEvent)
        {
            this.DispatchEvent(bEvent);
        }
        void OnClickMainPos(BubbleEventBase bEvent)
        {
            this.DispatchEvent(bEvent);
        }
        void OnClickManager(BubbleEventBase bEvent)
        {
            this.DispatchEvent(bEvent);
        }
        public void OnMemberList(ArrayList members)
        {
            if (mRect == null)
                return;

            // A list shorter than the previous one by two or more is dropped. With 10 shown, a
            // list of 9 is accepted because 9 < 9 is false, but a list of 8 is ignored and the
            // stored count stays 10.
            if(members.Count < this.mLastMemCou -1)
            {
                return;
            }

            this.mLastMemCou = members.Count;

            mRect.SetObjectsToFill(members);
            mRect.RefreshCells();
            // ForceUpdateCanvases rebuilds the layout at once, so sizes are current in the same
            // frame.
            Canvas.ForceUpdateCanvases();
        }

        /// <summary>
        /// These two methods and TargetName depend on OnStart having found the scroll rect; unlike
        /// OnMemberList, they do not check mRect for null.
        /// </summary>
        public void SelectIndex(int index)
        {
            mRect.RefillCells(index);
        }

        public void RefillFromEnd()
        {
            mRect.RefillCellsFromEnd();
        }

        public void TargetName(string targetName)
        {
            //定位后刷新最后几格
            ArrayList list = mRect.ObjectData;
            // Only the first member whose Name matches is targeted; if none matches, nothing is
            // refilled and only the canvas update runs.
            for (int i = 0; i < list.Count; i++)
            {
                MemberInfo data = list[i] as MemberInfo;
                if (data != null && data.Name.Equals(targetName))
                {
                    // SelectedIndex is set only for the length of the refill and is reset to -1
                    // afterwards, so later refreshes mark no row.
                    mRect.SelectedIndex = i;
                    // Near the end of the list the view fills from the last item instead. With 20
                    // members and a match at index 14, 20 - 14 = 6 is under 8, so
                    // RefillCellsFromEnd runs; a match at index 12 leaves 8 and refills from index
                    // 12.
                    if (list.Count - i < 8)
                        mRect.RefillCellsFromEnd();
                    else
                        mRect.RefillCells(i);
                    mRect.SelectedIndex = -1;
                    break;
                }
            }
            Canvas.ForceUpdateCanvases();
        }

        void OnSortByContri()
        {
            if(mRect != null)
            {
                mRect.ObjectData.Sort(new SortByContri());
                mRect.RefreshCells();
            }
        }
        /////////按贡献值从高到低 排序///////////
        public class SortByContri : IComparer
        {
            /// <summary>
            /// Both arguments must be MemberInfo or the casts throw. Subtracting x from y puts
            /// higher TotalContri first: 500 sorts before 300, because Compare(300, 500) gives 200,
            /// a positive result.
            /// </summary>
            public int Compare(object x, object y)
            {
                MemberInfo memberOne = (MemberInfo)x;
                MemberInfo memberTwo = (MemberInfo)y;
                return memberTwo.TotalContri - memberOne.TotalContri;
            }
        }
        ////////分割带////////
        ////////////MemberCell////////////
        public class MemberCell : ScrollCellBase
        {
            /// <summary>
            /// The timer key is a constant, so all MemberCell instances share one demise timer:
            /// creating it in one cell, or destroying any cell, stops a timer another cell started.
            /// </summary>
            private const string DemiseKey = "DemiseTimer";
            private UnityEngine.UI.Button mBtnName = null;
            private CImage mImgSelf = null;
            private TweenScale mSelfTween = null;
            private CText mName = null;
            private CText mLevel = null;
            private CText mNobility = null;
            private CText mTotalContri = null;
            private CText mWeekContri = null;
            private CText mTotalAtkTxt = null;
            private CText mWeekAtkTxt = null;
            private CText mTotalExploit = null;
            private CText mWeekExploit = null;
            private UnityEngine.UI.Button mBtnMainPos = null;
            private CText mMainPos = null;
            private CText mArea = null;
            private CText mPosition = null;
            private UnityEngine.UI.Button mBtnManager = null;
            private MemberInfo mMemberInfo = null;

            public override void Init()
            {
                mBtnName = this.GetChild<UnityEngine.UI.Button>("Layout/Name");
                if (mBtnName != null)
                {
                    mBtnName.onClick.AddListener(OnClickName);
                }
                mName = this.GetChild<CText>("Layout/Name/Text");
                mLevel = this.GetChild<CText>("Layout/Level");
                mNobility = this.GetChild<CText>("Layout/Nobility");
                mTotalContri = this.GetChild<CText>("Layout/Contri/Total");
                mWeekContri = this.GetChild<CText>("Layout/Contri/Week");
                mTotalAtkTxt = this.GetChild<CText>("Layout/AtkCityScore/Total");
                mWeekAtkTxt = this.GetChild<CText>("Layout/AtkCityScore/Week");
                mTotalExploit = this.GetChild<CText>("Layout/Exploit/Total");
                mWeekExploit = this.GetChild<CText>("Layout/Exploit/Week");
                mImgSelf = this.GetChild<CImage>("imgSelf");
                // The highlight image and its scale tween sit on the same child object, imgSelf.
                mSelfTween = this.GetChild<TweenScale>("imgSelf");
                if (mSelfTween != null)
                {
                    mSelfTween.SetOnFinished(OnFinishedTweenSelfH);
                }

                mBtnMainPos = this.GetChild<UnityEngine.UI.Button>("Layout/MainCoord");
                if (mBtnMainPos != null)
                {
                    mBtnMainPos.onClick.AddListener(OnClickMainPos);
                }
                mMainPos = this.GetChild<CText>("Layout/MainCoord/Text");
                mArea = this.GetChild<CText>("Layout/MainCoord/Area");
                mPosition = this.GetChild<CText>("Layout/Position");
                mBtnManager = this.GetChild<UnityEngine.UI.Button>("Layout/Manager");
                if (mBtnManager != null)
                {
                    mBtnManager.onClick.AddListener(OnClickManager);
                }
            }
            public override void Destroy()
            {
                Helpers.Helper.Timer.DestroyTimer(MemberCell.DemiseKey);
                if (mBtnName != null)
                {
                    mBtnName.onClick.RemoveListener(OnClickName);
                }
                mName = null;
                mLevel = null;
                mNobility = null;
                mTotalContri = null;
                mWeekContri = null;
                mTotalAtkTxt = null;
                mWeekAtkTxt = null;
                mTotalExploit = null;
                mWeekExploit = null;
                if (mBtnMainPos != null)
                {
                    mBtnMainPos.onClick.RemoveListener(OnClickMainPos);
                    mBtnMainPos = null;
                }
                mMainPos = null;
                mArea = null;
                if (mBtnManager != null)
                {
                    mBtnManager.onClick.RemoveListener(OnClickManager);
                    mBtnManager = null;
                }
                base.Destroy();
            }
            void OnFinishedTweenSelfH()
            {
                if (mSelfTween != null)
                {
                    // When the tween ends, its object is put back under this cell's transform.
                    mSelfTween.transform.parent = this.transform;
                }
            }
            public override void SetData(object value)
            {
                // The base call runs first. If the value is not a MemberInfo or the alliance
                // service is missing, the method returns and the widgets keep whatever earlier
                // data set on this cell.
                base.SetData(value);
                AllianceService allianceSvr = API.DataService.Get<AllianceService>();
                mMemberInfo = value as MemberInfo;
                if (mMemberInfo == null || allianceSvr == null)
                {
                    return;
                }
                // Holds the position names for the member's group; the check below only asks
                // whether the local role's GuildPosition is one of its keys.
                Dictionary<int, string> dic = allianceSvr.PositionName(mMemberInfo.GroupName);
                if (mName != null)
                {
                    string strName = ConstrainName(mMemberInfo.Name, 25);
                    // A member whose Identity is not 3 gets the blue style when the local role
                    // holds a position in that group. Otherwise the text key is built from the
                    // prefix and the Identity number.
                    if (mMemberInfo.Identity != 3 && dic.ContainsKey(API.Role.GuildPosition))
                    {
                        mName.text = API.Text.GetUIString("StaticsFontColorBlue", strName);
                    }
                    else
                    {
                        string strId = API.StringHelper.StringBuilder("AllianceMemberIdentityID", mMemberInfo.Identity);
                        mName.text = API.Text.GetUIString(strId, strName);
                    }
                }

                if (mLevel != null)
                {
                    mLevel.text = mMemberInfo.Level.ToString();
                }
                if (mNobility != null)
                {
                    NobilityConfSerializer nobilitySer = API.Serial.GetSerializer<NobilityConfSerializer>();
                    if (nobilitySer != null)
                    {
                        NobilityConfInfo nobilityInfo = nobilitySer.GetNobilityInfoById(mMemberInfo.Nobility);
                        // An unknown Nobility id leaves the rank text empty.
                        mNobility.text = nobilityInfo != null ? API.Text.GetUIString(nobilityInfo.Name) : string.Empty;
                    }
                }
                if (mTotalContri != null)
                {
                    // The same pair of format keys, 013 for totals and 014 for the week, is reused
                    // for contribution, attack score and exploit.
                    mTotalContri.text = API.Text.GetUIString("AllianceMember013", API.Tools.CurrencyToString(mMemberInfo.TotalContri));
                }
                if (mWeekContri != null)
                {
                    mWeekContri.text = API.Text.GetUIString("AllianceMember014", API.Tools.CurrencyToString(mMemberInfo.WeekContri));
                }

                if (null != mTotalAtkTxt)
                {
                    mTotalAtkTxt.text = API.Text.GetUIString("AllianceMember013", API.Tools.CurrencyToString(mMemberInfo.HistoryAtkScore));
                }
                if (null != mWeekAtkTxt)
                {
                    mWeekAtkTxt.text = API.Text.GetUIString("AllianceMember014", API.Tools.CurrencyToString(mMemberInfo.WeekAtkScore));
                }

                if (null != mTotalExploit)
                {
                    mTotalExploit.text = API.Text.GetUIString("AllianceMember013", API.Tools.CurrencyToString(mMemberInfo.TotalExploit));
                }
                if (null != mWeekExploit)
                {
                    mWeekExploit.text = API.Text.GetUIString("AllianceMember014", API.Tools.CurrencyToString(mMemberInfo.WeekExploit));
                }

                if (mMainPos != null)
                {
                    RuinsBattleDataService rBDataSer = API.DataService.Get<RuinsBattleDataService>();
                    // Coordinates that the ruins battle service reports as hidden show as question
                    // marks in place of both numbers.
                    if (rBDataSer != null && rBDataSer.InvisiblePosInfo(mMemberInfo.MainPosX, mMemberInfo.MainPosY))
                    {
                        mMainPos.text = API.StringHelper.StringBuilder(
                                "(",
                                API.Text.GetUIString("UI_QuestionMask"),
                                ",",
                                API.Text.GetUIString("UI_QuestionMask"),
                                ")");
                    }
                    else
                    {
                        mMainPos.text = API.StringHelper.StringBuilder(
                                "(",
                                mMemberInfo.MainPosX,
                                ",",
                                mMemberInfo.MainPosY,
                                ")");
                    }
                }

                if( mArea != null )
                {
                    // The area name comes from a text key built from the prefix Area and the area
                    // number, and is then cut to a weight of 20.
                    mArea.text = ConstrainName(
                        API.Text.GetUIString(
                                API.StringHelper.StringBuilder(
                                    "Area",
                                    mMemberInfo.Area
                                    )
                            ),
                            20);
                }

                if (mPosition != null)
                {
                    // An empty PositionName hides the position label. Otherwise the label is
                    // shown, and its text is converted only while the alliance service is running.
                    if (mMemberInfo.PositionName != string.Empty)
                    {
                        mPosition.gameObject.SetActive(true);
                        if (API.DataService.StateRunning<AllianceService>())
                        {
                            mPosition.text = API.DataService.Get<AllianceService>()
                                .ConvertGuildPos(mMemberInfo.PositionName);
                        }
                        // For PositionID 1 with a pending DemiseTime, a countdown replaces the
                        // position text. The timer store holds the configured duration at index 0
                        // and the start timestamp at index 1, which OnDemiseTimer reads back in
                        // that order. Any timer already under the key is destroyed first, so only
                        // one repeats every 0.1 seconds.
                        if (mMemberInfo.DemiseTime > 0 && mMemberInfo.PositionID == 1) //盟主放权倒计时
                        {
                            int dalegateTime = API.StringHelper.IntParse(API.Text.GetGameConfigString("DemiseTime"));
                            VarStore timerData = VarStore.CreateVarStore();
                            timerData.AddInt(dalegateTime);
                            timerData.AddInt64(mMemberInfo.DemiseTime);
                            if( Helpers.Helper.Timer.IsHaveTimer(DemiseKey))
                            {
                                Helpers.Helper.Timer.DestroyTimer(DemiseKey);
                            }
                            Helpers.Helper.Timer.CreateRepeatTimer(DemiseKey, 0.1f, OnDemiseTimer, timerData);
                        }
                        else if (mMemberInfo.DemiseTime == 0 && mMemberInfo.PositionID == 1 
                            && Helpers.Helper.Timer.IsHaveTimer(DemiseKey))
                        {
                            // A DemiseTime of zero on PositionID 1 stops a countdown left from
                            // earlier data.
                            Helpers.Helper.Timer.DestroyTimer(DemiseKey);
                        }
                    }
                    else
                    {
                        mPosition.gameObject.SetActive(false);
                    }
                }
                if (mBtnManager != null)
                {
                    // The manage button is shown and clickable only on the local role's own row or
                    // on a member marked Operated.
                    if(API.Role.Name == mMemberInfo.Name ||
                       mMemberInfo.Operated)
                    {
                        mBtnManager.gameObject.SetActive(true);
                        mBtnManager.interactable = true;
                    }
                    else
                    {
                        mBtnManager.gameObject.SetActive(false);
                        mBtnManager.interactable = false;
                    }
                }
                if (mImgSelf != null)
                {
                    // A selected cell shows the highlight and replays the scale tween from its
                    // start; Selected is then cleared, so the next SetData on this cell shows no
                    // highlight unless the cell is selected again.
                    mImgSelf.gameObject.SetActive(Selected);
                }

                if (mSelfTween != null && Selected)
                {
                    mSelfTween.ResetToBeginning();
                    mSelfTween.PlayForward();
                }
                Selected = false;
            }
            //字符长度约束函数
            protected string ConstrainName(string input, int lengthLimit)
            {
                // The input comes back unchanged when it is empty or fits. Each character from
                // 0x4E00 to 0x9FFF weighs 3 and any other character weighs 1. When the running
                // weight first passes the limit, the text before that character is kept and an
                // ellipsis is added. With a limit of 25, nine such ideographs weigh 24 after eight
                // and 27 on the ninth, which gives the first eight plus the ellipsis.
                string output = input;
                int charCode = 0;
                int kgb2312IdeographsStart = Convert.ToInt32("4e00", 16);
                int kgb2312IdeographsEnd = Convert.ToInt32("9fff", 16);
                int tempSum = 0;
                int lengthIndex = 0;

                if (input != string.Empty)
                {
                    for (lengthIndex = 0; lengthIndex < input.Length; ++lengthIndex)
                    {
                        // ConvertToUtf32 throws on a lone surrogate. For a valid pair it reads the
                        // pair, and the loop then steps past the low surrogate.
                        charCode = char.ConvertToUtf32(input, lengthIndex);

                        if (charCode >= kgb2312IdeographsStart && charCode <= kgb2312IdeographsEnd)
                        {
                            tempSum = tempSum + 3;
                        }
                        else
                        {
                            tempSum = tempSum + 1;
                        }

                        // The ellipsis is not counted, so the returned text can weigh more than
                        // the limit.
                        if (tempSum > lengthLimit)
                        {
                            output = API.StringHelper.StringBuilder(
                                input.Substring(0, lengthIndex),
                                "…");
                            break;
                        }

                        if (charCode > 0xFFFF)
                        {
                            ++lengthIndex;
                        }
                    }
                }

                return output;
            }

            #region DemiseTimer
            private void OnDemiseTimer(VarStore store)
            {
                // The timer stops itself as soon as the current data no longer has a pending
                // demise on PositionID 1.
                if (mPosition != null && mMemberInfo != null
                    && mMemberInfo.DemiseTime > 0 && mMemberInfo.PositionID == 1)
                {
                    int delegateSaveTime = store.GetInt(0);
                    long beginTime = store.GetInt64(1);
                    // The remaining seconds are the configured duration minus the time since the
                    // start stamp: a 3600 duration begun 1200 seconds ago leaves 2400.
                    int deltaTime = (int)(API.GameTime.GetServerTimestamp - beginTime);
                    int showTime = delegateSaveTime - deltaTime;
                    // Hours, minutes and seconds are each padded to two digits: 3725 seconds
                    // becomes 01, 02 and 05, since 3725 / 60 = 62 and 62 - 1 * 60 = 2.
                    mPosition.text = API.Text.GetUIString("AllianceMember024",
                         (showTime / 3600).ToString("00"),
                         ((showTime / 60) - (showTime / 3600 * 60)).ToString("00"),
                         (showTime % 60).ToString("00"));
                    // At zero or below, the position name is restored, the timer is destroyed and
                    // RefreshList is dispatched.
                    if(showTime <= 0)
                    {
                        if (API.DataService.StateRunning<AllianceService>())
                        {
                            mPosition.text = API.DataService.Get<AllianceService>()
                                .ConvertGuildPos(mMemberInfo.PositionName);
                        }
                        Helpers.Helper.Timer.DestroyTimer(DemiseKey);
                        this.DispatchEvent(new UIEvent((int)AllianceDemiseEvent.RefreshList));
                    }
                }
                else
                {
                    Helpers.Helper.Timer.DestroyTimer(DemiseKey);
                }
            }
            #endregion

            private void OnClickName()
            {
                // Clicking the local role's own name opens the resource info panel with 0, instead
                // of raising an event.
                if (mMemberInfo.Name.Equals(API.Role.Name))
                {
                    VarStore store = VarStore.CreateVarStore();
                    store.AddInt(0);
                    API.UIService.Open<PlayerResInfoPanelService>(store);
                }
                else
                {
                    VarStore store = VarStore.CreateVarStore();
                    // Receivers read this store by position, so the order is the contract: the int
                    // 2, the member name, the local role's guild name, the two main coordinates
                    // and the level.
                    store.AddInt(2);
                    store.AddWideStr(mMemberInfo.Name);
                    store.AddWideStr(API.Role.GuildName);
                    store.AddInt(mMemberInfo.MainPosX);
                    store.AddInt(mMemberInfo.MainPosY);
                    store.AddInt(mMemberInfo.Level);
                    this.DispatchEvent(new UIEvent((int)AllianceBubbleEventTags.ViewMemberInfo, store));
                }
            }
            private void OnClickMainPos()
            {
                VarStore store = VarStore.CreateVarStore();
                store.AddInt(mMemberInfo.MainPosX);
                store.AddInt(mMemberInfo.MainPosY);
                this.DispatchEvent(new UIEvent((int)AllianceBubbleEventTags.OpenCityUI, store));
            }
            private void OnClickManager()
            {
                VarStore store = VarStore.CreateVarStore();
                store.AddObject(mMemberInfo);
                store.AddInt(0);
                this.DispatchEvent(new UIEvent((int)AllianceBubbleEventTags.Manager, store));
            }
        }
    }

    /// <summary>
    /// OnStart looks up both buttons without null checks, so both children must exist under the
    /// object given to the constructor.
    /// </summary>
    public class SetSubUI : ISubUI
    {
        #region 成员变量
        private UnityEngine.UI.Button mbtnClose = null;
        private UnityEngine.UI.Button mbtnSet = null;
        private CText mTextSet = null;

        int mPosition = 0;
        #endregion

        public SetSubUI(GameObject go ) : base(go)
        {

        }
        ////////////基类方法重写////////////
        public override void OnStart()
        {
            mbtnClose = API.UITools.GetChild<UnityEngine.UI.Button>("btnClose", mGo);
            mbtnClose.onClick.AddListener(OnClickBtnCloseHandler);
            mbtnSet = API.UITools.GetChild<UnityEngine.UI.Button>("BtnSet", mGo);
            mbtnSet.onClick.AddListener(OnClickBtnSetHandler);
            mTextSet = API.UITools.GetChild<CText>("BtnSet/Text", mGo);
        }

        public override void Open(VarStore store)
        {
            base.Open(store);
        }
        public override void OnDestroy()
        {
            if (mbtnClose != null)
            {
                mbtnClose.onClick.RemoveListener(OnClickBtnCloseHandler);
                mbtnClose = null;
            }
            if (mbtnSet != null)
            {
                mbtnSet.onClick.RemoveListener(OnClickBtnSetHandler);
                mbtnSet = null;
            }
        }

        ////////////成员方法////////////
        
        private void OnClickBtnCloseHandler()
        {
            Close();
        }
        private void OnClickBtnSetHandler()
        {
            string strMsg = API.Text.GetUIString("UIAlliance037");
            // The confirm callback ignores its store argument and builds a fresh store for the
            // request.
            API.CommonUI.ShowMsgBox(strMsg, MessageBoxType.OK_CANCEL,
                (store) =>
                {
                    VarStore sstore = VarStore.CreateVarStore();
                    // The setting id is sent inside the payload, and the message is routed by the
                    // guild message id. The request is sent only when the box is confirmed.
                    sstore.AddInt((int)AllianceService.CS_SUB_MSG.CS_GUILD_DO_DEMISE);
                    Helpers.Helper.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD, sstore);
                }
                );
        }
    }
}
