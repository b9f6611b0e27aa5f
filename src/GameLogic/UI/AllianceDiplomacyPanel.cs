/*
 * Shows a guild's diplomatic relations in two tabs: one lists alliances with their relation type,
 * the other lists pending relation applications that can be agreed to, refused or cancelled. The
 * panel never sends anything over the network itself. Tab clicks build a VarStore whose first int
 * is a CS_SUB_MSG and dispatch it as SEND_CSMSG_ALLIANCE, and events bubbling up from cells are
 * re-dispatched unchanged for the owner to handle. Results come back through
 * OnResponseAllianceList and OnResponseApplyList, which sort by level and refill the matching
 * scroll list. OnStart must run before OnShow, because switching tabs indexes the three parallel
 * lists that OnStart fills.
 */
using UnityEngine;
using System.Collections;
using Civilization.Launch;
using Civilization.Core.Event;
using Civilization.Core.Net;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using UnityEngine.UI;
using System.Collections.Generic;
using Civilization.Core.Helpers;
using Civilization.GameLogic.Define;
using UnityEngine.UI.Extends;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using System;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Manager;

namespace Civilization.GameLogic.UI
{
    public class AllianceDiplomacyPanel : IPanel
    {
        /// <summary>
        /// Raised by a cell when its name is clicked; the store holds the alliance name as one wide
        /// string, and the panel passes the event on unchanged.
        /// </summary>
        public const int ON_CLICK_ALLIANCENAME = 2001;                  //点击部落名字

        /// <summary>
        /// Event id for a request to forward to the server. The first int in the store is an
        /// AllianceService.CS_SUB_MSG.
        /// </summary>
        public const int SEND_CSMSG_ALLIANCE = 1001;                    //发CS_MSG

        //UI顶层对象
        private Button mbtnClose;
        private Button mTabDiplomacy;
        private Button mTabApply;
        /// <summary>
        /// Red dot on the apply tab, set in OnShow and through RefreshRedpoint.
        /// </summary>
        private GameObject mTabApplyRed;

        //子对象      
        LoopScrollRect mDiplomacyRect;
        LoopScrollRect mApplyRect;

        //背景
        private CRawImage mBg;
        private CRawImage mMask;

        //tab主界面对象
        private const int TAB_DIPLOMACY = 0;
        /// <summary>
        /// Indexes into mTabButtons, mTabGameObjs and mTabSelectList, so entry i of each list must
        /// belong to the same tab.
        /// </summary>
        private const int TAB_APPLY = 1;
        /// <summary>
        /// A button is added only when it is found, while the other two lists always receive two
        /// entries, so the indexes line up only when both tab buttons exist.
        /// </summary>
        private List<Button> mTabButtons = new List<Button>();
        private List<GameObject> mTabGameObjs = new List<GameObject>();
        private List<GameObject> mTabSelectList = new List<GameObject>();

        //缓存一份数据
        AllianceInfo mAllianceInfo;

        public AllianceDiplomacyPanel()
            : base("AllianceDiplomacyPanel", true)
        {

        }

        public override void OnStart()
        {
            mBg = GetChild<CRawImage>("Bg");
            if (null != mBg)
            {
                // The background and the mask get the same image.
                API.UITools.SetRawImage(mBg, ResourceDefine.BackgroundPath, ViewData.Background_Path);
            }
            mMask = GetChild<CRawImage>("Mask");
            if (null != mMask)
            {
                API.UITools.SetRawImage(mMask, ResourceDefine.BackgroundPath, ViewData.Background_Path);
            }
            mbtnClose = GetChild<Button>("UIFrame/btnClose");
            if (null != mbtnClose)
            {
                mbtnClose.onClick.AddListener(OnClickBtnCloseHandler);
            }
            mTabDiplomacy = GetChild<Button>("TabGroup/TabButtonDiplomacy");
            GameObject goSelected1 = GetChild("TabGroup/TabButtonDiplomacy/imgSelected");
            if (null != mTabDiplomacy)
            {
                mTabDiplomacy.onClick.AddListener(OnClickTabDiplomacyHandler);
                mTabButtons.Add(mTabDiplomacy);
            }
            GameObject goSelected2 = GetChild("TabGroup/TabButtonApply/imgSelected");
            mTabApply = GetChild<Button>("TabGroup/TabButtonApply");
            if (null != mTabApply)
            {
                mTabApply.onClick.AddListener(OnClickTabApplyHandler);
                mTabButtons.Add(mTabApply);
            }

            // Added in diplomacy-then-apply order, which matches TAB_DIPLOMACY and TAB_APPLY.
            mTabSelectList.Add(goSelected1);
            mTabSelectList.Add(goSelected2);

            mTabApplyRed = GetChild("TabGroup/TabButtonApply/RedPoint");

            GameObject go1 = GetChild("Diplomacy");
            mTabGameObjs.Add(go1);

            GameObject go2 = GetChild("Apply");
            mTabGameObjs.Add(go2);

            mDiplomacyRect = GetChild<LoopScrollRect>("Diplomacy/Scroll");
            if (null != mDiplomacyRect)
            {
                // Rows in the diplomacy list are plain AllianceCells; the apply list below uses
                // ApplyCell, which adds the agree, refuse and cancel buttons.
                mDiplomacyRect.SetCellClass<AllianceCell>();
                mDiplomacyRect.AddEventListener(ON_CLICK_ALLIANCENAME, OnClickAllianceName);
            }

            mApplyRect = GetChild<LoopScrollRect>("Apply/Scroll");
            if (null != mApplyRect)
            {
                mApplyRect.SetCellClass<ApplyCell>();
                mApplyRect.AddEventListener(ON_CLICK_ALLIANCENAME, OnClickAllianceName);
                // Only the apply list listens for SEND_CSMSG_ALLIANCE, because only ApplyCell
                // raises it.
                mApplyRect.AddEventListener(SEND_CSMSG_ALLIANCE, OnSendCusMsgAlliance);
            }
        }
        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow();
            // Without a store, the panel is shown with no tab selected and no query sent.
            if (varStore == null)
            {
                return;
            }

            // The apply tab is visible only to members who hold the right to handle relationships.
            if (API.Role.HasGuildRight(RolePropertyManager.EAllianceRight.GUILD_AUZ_HANDLE_RELATIONSHIP))
            {
                if (mTabApply != null)
                {
                    mTabApply.gameObject.SetActive(true);
                }

                // Expects an AllianceInfo at object index 0; any other value leaves mAllianceInfo
                // null and the red dot untouched.
                mAllianceInfo = varStore.GetObject(0) as AllianceInfo;
                if (mTabApplyRed != null && mAllianceInfo != null)
                {
                    // For example, CloseDiplomacy 1 with 3 applications hides the dot,
                    // CloseDiplomacy 0 with 3 applications shows it, and CloseDiplomacy 0 with 0
                    // applications hides it.
                    mTabApplyRed.SetActive(mAllianceInfo.CloseDiplomacy == 1 ? false : mAllianceInfo.DiplomacyApplyNum > 0);
                }
            }
            else
            {
                if (mTabApply != null)
                {
                    mTabApply.gameObject.SetActive(false);
                }
            }

            // Every show with a store opens the diplomacy tab and requests its list.
            OnClickTabDiplomacyHandler();
        }

        public void RefreshRedpoint(bool bShow)
        {
            // Lets the owner update the dot directly; unlike OnShow, this relies on OnStart having
            // found the RedPoint child.
            mTabApplyRed.SetActive(bShow);
        }
        public override void OnHide()
        {
            base.OnHide();
        }

        public override void OnDestroy()
        {
            //移除监听功能
            if (mbtnClose != null)
            {
                this.mbtnClose.onClick.RemoveListener(OnClickBtnCloseHandler);
                mbtnClose = null;
            }

            // Once these lists are nulled, OnClickTabCallBack can no longer be used.
            if (null != this.mTabGameObjs)
            {
                this.mTabGameObjs.Clear();
                this.mTabGameObjs = null;
            }

            if (null != this.mTabButtons)
            {
                this.mTabButtons.Clear();
                this.mTabButtons = null;
            }

            if (mDiplomacyRect != null)
            {
                mDiplomacyRect.RemoveEventListener(ON_CLICK_ALLIANCENAME, OnClickAllianceName);
                mDiplomacyRect.ClearCells(false);
            }

            if (mApplyRect != null)
            {
                mApplyRect.RemoveEventListener(ON_CLICK_ALLIANCENAME, OnClickAllianceName);
                mApplyRect.RemoveEventListener(SEND_CSMSG_ALLIANCE, OnSendCusMsgAlliance);
                mApplyRect.ClearCells(false);
            }
            base.OnDestroy();
        }

        /// <summary>
        /// Makes tabIndex the current tab: its content is shown, its button is disabled so it can't
        /// be clicked again, and its selected marker is shown, while every other tab gets the
        /// opposite.
        /// </summary>
        private void OnClickTabCallBack(int tabIndex)
        {
            for (int i = 0; i < mTabGameObjs.Count; i++)
            {
                if (i == tabIndex)
                {
                    // The activeSelf checks skip SetActive calls that would change nothing.
                    if (!mTabGameObjs[i].activeSelf) 
                    {
                        mTabGameObjs[i].SetActive(true);
                    }
                }
                else
                {
                    if (mTabGameObjs[i].activeSelf) 
                    {
                        mTabGameObjs[i].SetActive(false);
                    }
                }
            }

            for (int i = 0; i < mTabButtons.Count; i++)
            {
                if (i == tabIndex)
                {
                    mTabButtons[i].interactable = false;
                }
                else
                {
                    mTabButtons[i].interactable = true;
                }
            }

            for (int i = 0; i < mTabSelectList.Count; i++)
            {
                if (i == tabIndex)
                {
                    mTabSelectList[i].SetActive(true);
                }
                else
                {
                    mTabSelectList[i].SetActive(false);
                }
            }
        }

        private void OnClickTabDiplomacyHandler()
        {
            // The query goes out before the view switches; the list is filled later, when
            // OnResponseAllianceList is called.
            OnQueryAllianceList();
            OnClickTabCallBack(TAB_DIPLOMACY);
        }

        private void OnClickTabApplyHandler()
        {
            OnQueryApplyList();
            OnClickTabCallBack(TAB_APPLY);
        }

        private void OnClickBtnCloseHandler()
        {
            // The panel doesn't close itself; it asks its owner through UIEVENT_CLOSE.
            UIEvent theEvent = new UIEvent(DispatchEventDefine.UIEVENT_CLOSE);
            DispatchEvent(theEvent);
        }

        public void OnQueryAllianceList()
        {
            VarStore store = VarStore.CreateVarStore();
            // The request carries only the sub-message id.
            store.AddInt((int)AllianceService.CS_SUB_MSG.CS_GUILD_REQUEST_GUILD_RELATION_INFO);

            UIEvent theEvent = new UIEvent(SEND_CSMSG_ALLIANCE, store);
            DispatchEvent(theEvent);
        }
        public void OnQueryApplyList()
        {
            VarStore store = VarStore.CreateVarStore();
            store.AddInt((int)AllianceService.CS_SUB_MSG.CS_GUILD_REQUEST_RELATION_APPLY_INFO);

            UIEvent theEvent = new UIEvent(SEND_CSMSG_ALLIANCE, store);
            DispatchEvent(theEvent);
        }

        /// <summary>
        /// Cell events reach the scroll rect and are re-dispatched from the panel with their store
        /// untouched.
        /// </summary>
        private void OnSendCusMsgAlliance(BubbleEventBase bEvent)
        {
            DispatchEvent(bEvent);
        }

        private void OnClickAllianceName(BubbleEventBase bEvent)
        {
            DispatchEvent(bEvent);
        }

        /// <summary>
        /// Orders higher Level first, for example levels 3, 5, 4 become 5, 4, 3. Ties return 0, and
        /// List.Sort is unstable, so rows with equal levels may come out in any order.
        /// </summary>
        private int SortAllianceList(AllianceDiplomacyPanelService.AllianceRelationInfo left, AllianceDiplomacyPanelService.AllianceRelationInfo right)
        {
            if (left.Level > right.Level)
            {
                return -1;
            }
            else if (left.Level < right.Level)
            {
                return 1;
            }
            return 0;
        }

        public void OnResponseAllianceList(List<AllianceDiplomacyPanelService.AllianceRelationInfo> allianceList)
        {
            if (mDiplomacyRect != null)
            {
                // Sorts the caller's list in place, then copies it into the ArrayList the scroll
                // rect fills from.
                allianceList.Sort(SortAllianceList);

                mDiplomacyRect.SetObjectsToFill(new ArrayList(allianceList));
                mDiplomacyRect.RefillCells();
            }
        }

        public void OnResponseApplyList(List<AllianceDiplomacyPanelService.AllianceRelationInfo> allianceList)
        {
            if (mAllianceInfo != null)
            {
                // With diplomacy closed, the response is ignored and the apply list keeps whatever
                // it showed before.
                if (mAllianceInfo.CloseDiplomacy == 1)
                {
                    return;
                }
            }

            if (mApplyRect != null)
            {
                allianceList.Sort(SortAllianceList);

                mApplyRect.SetObjectsToFill(new ArrayList(allianceList));
                mApplyRect.RefillCells();
            }
        }

        #region 子对象

        /// <summary>
        /// One row in either list, showing one AllianceRelationInfo; clicking the name raises
        /// ON_CLICK_ALLIANCENAME with that name.
        /// </summary>
        public class AllianceCell : ScrollCellBase
        {
            //外观
            private CImage mBg;
            private Button mBtnName;
            private CText mName;
            private CText mLevel;
            private CText mRegion;
            private CText mPower;
            private CText mMemberCount;
            private CText mRelation;

            /// <summary>
            /// Protected so that ApplyCell can read it. It is null when SetData receives another
            /// type.
            /// </summary>
            protected AllianceDiplomacyPanelService.AllianceRelationInfo mAllianceInfo;

            public override void Init()
            {
                mBg = GetChild<CImage>("Bg");

                mBtnName = GetChild<Button>("Name");
                if (mBtnName != null)
                {
                    mBtnName.onClick.AddListener(OnClickName);
                }

                mName = GetChild<CText>("Name/Text");
                mLevel = GetChild<CText>("Level");
                mRegion = GetChild<CText>("Capital");
                mPower = GetChild<CText>("Power");
                mMemberCount = GetChild<CText>("MemberCount");
                mRelation = GetChild<CText>("Relation");
            }

            public override void SetData(object value)
            {
                base.SetData(value);

                // If the value is not an AllianceRelationInfo, the early return leaves the
                // previous row's texts on screen.
                mAllianceInfo = value as AllianceDiplomacyPanelService.AllianceRelationInfo;
                if (mAllianceInfo == null)
                {
                    return;
                }

                if (mBg != null)
                {
                    // The background colour is a hex string from the UI text table, keyed by
                    // "AllianceRalationColor" followed by the relation type.
                    string colorHex = API.Text.GetUIString(API.StringHelper.StringBuilder("AllianceRalationColor", mAllianceInfo.RelationType));
                    mBg.color = API.Tools.ColorHx16toRGB(colorHex);
                }

                if (mName != null)
                {
                    mName.text = mAllianceInfo.Name;
                }

                if (mLevel != null)
                {
                    mLevel.text = API.Text.GetUIString("UI_Level", mAllianceInfo.Level);
                }

                if (mRegion != null)
                {
                    mRegion.text = mAllianceInfo.regionName;
                }

                if (mPower != null)
                {
                    mPower.text = mAllianceInfo.Power.ToString();
                }

                if (mMemberCount != null)
                {
                    mMemberCount.text = mAllianceInfo.MemberCount.ToString();
                }

                if (mRelation != null)
                {
                    mRelation.text = API.Text.GetUIString(UIStringByType(mAllianceInfo.RelationType));
                }
            }

            /// <summary>
            /// Maps a relation type to a UI-string key; any type not listed gives an empty key,
            /// which is still passed to GetUIString.
            /// </summary>
            private string UIStringByType(int relationType)
            {
                string result = string.Empty;
                switch (relationType)
                {
                    case (int)AllianceDiplomacyPanelService.AllianceRelationType.NORMAL:
                    {
                        result = "UI_Normal";
                    }
                    break;
                    case (int)AllianceDiplomacyPanelService.AllianceRelationType.ALLIANCE:
                    {
                        result = "AllianceDiplomacy010";
                    }
                    break;
                    case (int)AllianceDiplomacyPanelService.AllianceRelationType.ENEMY:
                    {
                        result = "AllianceDiplomacy011";
                    }
                    break;
                    case (int)AllianceDiplomacyPanelService.AllianceRelationType.HATRED:
                    {
                        result = "AllianceDiplomacy012";
                    }
                    break;
                    case (int)AllianceDiplomacyPanelService.AllianceRelationType.SUBORDINATION:
                    {
                        result = "AllianceDiplomacy013";
                    }
                    break;
                }
                return result;
            }

            public override void Destroy()
            {
                this.mBg = null;

                if (mBtnName != null)
                {
                    mBtnName.onClick.RemoveListener(OnClickName);
                    mBtnName = null;
                }

                this.mName = null;
                this.mLevel = null;
                this.mRegion = null;
                this.mPower = null;
                this.mMemberCount = null;
                this.mRelation = null;

                base.Destroy();
            }

            /// <summary>
            /// Does nothing until SetData has stored a valid row.
            /// </summary>
            private void OnClickName()
            {
                if (mAllianceInfo != null) 
                {
                    VarStore theStore = VarStore.CreateVarStore();
                    theStore.AddWideStr(mAllianceInfo.Name);

                    UIEvent theEvent = new UIEvent(ON_CLICK_ALLIANCENAME, theStore);
                    DispatchEvent(theEvent);
                }
            }
        }

        /// <summary>
        /// Application row: adds an Apply section with a cancel button and a BeenApplied section
        /// with agree and refuse buttons, each sending the row's alliance name.
        /// </summary>
        public class ApplyCell : AllianceCell
        {
            private GameObject mApplyObj;
            private GameObject mBeenAppliedObj;
            private Button mBtnAgree;
            private Button mBtnRefuse;
            private Button mBtnCancel;

            public override void Init()
            {
                base.Init();

                mBtnAgree = GetChild<Button>("BeenApplied/BtnAgree");
                if (mBtnAgree != null)
                {
                    mBtnAgree.onClick.AddListener(OnClickAgree);
                }

                mBtnRefuse = GetChild<Button>("BeenApplied/BtnRefuse");
                if (mBtnRefuse != null)
                {
                    mBtnRefuse.onClick.AddListener(OnClickRefuse);
                }

                mBtnCancel = GetChild<Button>("Apply/BtnCancel");
                if (mBtnCancel != null)
                {
                    mBtnCancel.onClick.AddListener(OnClickCancel);
                }

                mApplyObj = GetChild("Apply");
                mBeenAppliedObj = GetChild("BeenApplied");
            }

            public override void SetData(object value)
            {
                base.SetData(value);

                if (mAllianceInfo != null)
                {
                    // Apply 1 shows only the Apply section and Apply 0 shows only BeenApplied; any
                    // other value hides both. Both child objects must exist, since neither is
                    // null-checked.
                    mApplyObj.SetActive(mAllianceInfo.Apply == 1);
                    mBeenAppliedObj.SetActive(mAllianceInfo.Apply == 0);
                }
            }

            public override void Destroy()
            {
                if (mBtnRefuse != null)
                {
                    mBtnRefuse.onClick.RemoveListener(OnClickRefuse);
                    mBtnRefuse = null;
                }

                if (mBtnAgree != null)
                {
                    mBtnAgree.onClick.RemoveListener(OnClickAgree);
                    mBtnAgree = null;
                }

                if (mBtnCancel != null)
                {
                    mBtnCancel.onClick.RemoveListener(OnClickCancel);
                    mBtnCancel = null;
                }

                base.Destroy();
            }

            private void OnClickAgree()
            {
                if(mAllianceInfo == null)
                {
                    return;
                }
                VarStore store = VarStore.CreateVarStore();
                // The request is the sub-message id followed by the alliance name, the same layout
                // used by refuse and cancel.
                store.AddInt((int)AllianceService.CS_SUB_MSG.CS_GUILD_MAKE_RELAITIONSHIP);
                store.AddWideStr(mAllianceInfo.Name);

                UIEvent theEvent = new UIEvent(SEND_CSMSG_ALLIANCE, store);
                DispatchEvent(theEvent);

                // The event is dispatched before Destroy, which then removes this cell's button
                // listeners, so the row can send only one request.
                Destroy();
            }

            private void OnClickRefuse()
            {
                if (mAllianceInfo == null)
                {
                    return;
                }
                
                VarStore store = VarStore.CreateVarStore();
                store.AddInt((int)AllianceService.CS_SUB_MSG.CS_GUILD_REFUSE_RELAITIONSHIP);
                store.AddWideStr(mAllianceInfo.Name);

                UIEvent theEvent = new UIEvent(SEND_CSMSG_ALLIANCE, store);
                DispatchEvent(theEvent);

                Destroy();
            }

            private void OnClickCancel()
            {
                if (mAllianceInfo == null)
                {
                    return;
                }

                VarStore store = VarStore.CreateVarStore();
                store.AddInt((int)AllianceService.CS_SUB_MSG.CS_GUILD_CANCEL_REQUEST_RELAITIONSHIP);
                store.AddWideStr(mAllianceInfo.Name);

                UIEvent theEvent = new UIEvent(SEND_CSMSG_ALLIANCE, store);
                DispatchEvent(theEvent);

                Destroy();
            }
        }



        #endregion
    }
}
