/*
 * Shows the player's battle reports in a paged, recycling vertical list, filtered by report
 * category (personal, alliance, favorites) and by attack or defend side. OnStart finds the child
 * widgets by path and subscribes to events; OnShow picks the category from how the panel was
 * opened, then InitItems pulls the first page. Every reload goes through RefreshRect, which asks
 * BattleReportDataService for reports with the paging cursor mQueryIndex and may then start a
 * named timer that scrolls a chosen report into view. Drags, red-point changes, sub-report arrows
 * and service events all lead back into RefreshRect. The selected filters and the scroll target
 * are static, so they carry over to the next time the panel opens.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Civilization.GameLogic.Service;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.GameLogic.Define;
using UnityEngine.EventSystems;
using Civilization.Lanuch.Serializer;
using Civilization.Launch.Helpers;
using Civilization.Launch.Delegate;
using Civilization.Core.Timer;
using Civilization.Core.Var;
using Civilization.Launch.Event;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.RedPoint;
using Civilization.Core.Interface;
using Civilization.Core.Helpers;
using Civilization.GameLogic.Tools;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Panel whose widgets are all looked up by child path in OnStart, so renaming a node in the
    /// prefab breaks the matching GetChild call.
    /// </summary>
    class BattleReportPanel : IPanel
    {
        private RawImage mapTex;
        private Button mbtnClose;
        private CButton mNewReportBtn;
        public CText mNewReportText;
        private CButton mbtnChooseType;
        private CText mtextChoose;
        private GameObject mChooseScroll;
        private CButton mbtnPerson;
        private CButton mbtnAlliance;
        private CButton mbtnColloct;
        private Transform mtransBack;
        private CButton mbtnAll;
        private GameObject mbtnAllClickSprite;
        private CButton mbtnAttack;
        private GameObject mbtnAttackClickSprite;
        private CButton mbtnDefend;
        private GameObject mbtnDefendClickSprite;
        private LoopVerticalScrollRect mRect;
        private GameObject mReportScrollObj;
        private GameObject mReportOverViewObj;
        /// <summary>
        /// How the panel was reached; OnShow replaces it from the FightTurnSceneData passed in, and
        /// it chooses the report category shown first.
        /// </summary>
        private ReportFrom mReportFrom = ReportFrom.MainPanel;

        private RawImage mBg;
        private RawImage mMask;
        private Button mFaceBookBtn;

        private RectTransform mTargetRectTrans;
        /// <summary>
        /// Bubble event ids raised by report cells through the scroll rect and handled in
        /// BindCallBack; CLICK_OPEN_OVERVIEW feeds the OpenOverView id below.
        /// </summary>
        public const int CLICK_RECT_ITEM = 1;
        public const int CLICK_ITEM_SUBARROW = 2;
        public const int CLICK_OPEN_OVERVIEW = 3;

        /// <summary>
        /// The panel's events as its service listens for them: a report to show in full, and the
        /// panel shown (98004).
        /// </summary>
        public enum PanelEventId
        {
            OpenOverView = CLICK_OPEN_OVERVIEW,
            ShowPanel = 98004,
        }
        /// <summary>
        /// Id of the event re-dispatched when a report row is clicked; it has the same value, 3, as
        /// CLICK_OPEN_OVERVIEW and so as PanelEventId.OpenOverView.
        /// </summary>
        public const int CLICK_MOVIE = 3;
        /// <summary>
        /// Scene data handed in through OnShow; the close button reads it to decide whether to run
        /// a scene turn instead of closing.
        /// </summary>
        private FightTurnSceneData mFightTurnSceneData = null;
        public BattleReportPanel() : base("BattleReportPanel", true) { }

        public override void OnStart()
        {
            // Bg and Mask get the same background texture, and each is set only if its node
            // exists.
            mBg = GetChild<RawImage>("UIFrame/Bg");
            if (mBg != null)
            {
                API.UITools.SetRawImage(mBg, ResourceDefine.BackgroundPath, ViewData.Background_Path);
            }
            mMask = GetChild<RawImage>("Mask");
            if (mMask != null)
            {
                API.UITools.SetRawImage(mMask, ResourceDefine.BackgroundPath, ViewData.Background_Path);
            }
            mbtnClose = GetChild<Button>("UIFrame/btnClose");
            mbtnClose.onClick.AddListener(OnClickBtnCloseHandler);
            mapTex = GetChild<RawImage>("UIFrame/Bg");
            if (mapTex != null)
            {
                API.UITools.SetRawImage(mapTex, ResourceDefine.BackgroundPath, ViewData.Background_Path);
            }
            mbtnChooseType = GetChild<CButton>("ReportNode/ChooseType");
            mbtnChooseType.onClick.AddListener(ClickChooseType);
            mtextChoose = GetChild<CText>("ReportNode/ChooseType/Text");
            // The category dropdown starts closed; ClickChooseType toggles it and each category
            // button closes it again.
            mChooseScroll = GetChild("ReportNode/ChooseType/ChooseScroll");
            mChooseScroll.SetActive(false);
            mbtnPerson = GetChild<CButton>("ReportNode/ChooseType/ChooseScroll/Person");
            mbtnPerson.onClick.AddListener(ClickPersonType);
            mbtnAlliance = GetChild<CButton>("ReportNode/ChooseType/ChooseScroll/Alliance");
            mbtnAlliance.onClick.AddListener(ClickAllianceType);
            mbtnColloct = GetChild<CButton>("ReportNode/ChooseType/ChooseScroll/Colloct");
            mbtnColloct.onClick.AddListener(ClickColloctType);
            mtransBack = GetChild("ReportNode/ChooseType/ChooseScroll/back").transform;
            
            mTargetRectTrans = GetChild<RectTransform>("ReportNode/ReportScroll/RayCasterTarget");


            mbtnAll = GetChild<CButton>("ReportNode/btnAll");
            mbtnAll.onClick.AddListener(ClickAllInfo);
            mbtnAttack = GetChild<CButton>("ReportNode/btnAttack");
            mbtnAttack.onClick.AddListener(ClickAttackInfo);
            mbtnDefend = GetChild<CButton>("ReportNode/btnDefend");
            mbtnDefend.onClick.AddListener(ClickDefendInfo);
            mbtnAllClickSprite = GetChild("ReportNode/btnAll/imgSelected");
            mbtnAttackClickSprite = GetChild("ReportNode/btnAttack/imgSelected");
            mbtnDefendClickSprite = GetChild("ReportNode/btnDefend/imgSelected");

            // The overview node starts hidden and the report list starts shown, so the list is
            // what the player sees first.
            mReportOverViewObj = GetChild("ReportOverView");

            if (mReportOverViewObj != null)
            {
                mReportOverViewObj.SetActive(false);
            }
            mReportScrollObj = GetChild("ReportNode");
            if (mReportScrollObj != null)
            {

                mReportScrollObj.SetActive(true);
            }

            // The new-report button stays hidden until OnRedPointNumChange finds new personal
            // reports while the list is scrolled away from its start.
            mNewReportBtn = GetChild<CButton>("NewReport");
          
            mNewReportBtn.onClick.AddListener(OnClickNewReport);
            mNewReportBtn.gameObject.SetActive(false);
            mNewReportText = GetChild<CText>("NewReport/Text");

            mRect = GetChild<LoopVerticalScrollRect>("ReportNode/ReportScroll");
            // Four items per page, the same count as QUERY_AMOUNT, the number of reports asked of
            // the service on each load.
            mRect.SetPageItemNum(4);
            // Each of these four subscriptions has a matching API.Event.Remove in OnDestroy; a
            // subscription added here without its removal would stay after the panel is gone.
            API.Event.Add(EventDefine.RedPointNumChange, OnRedPointNumChange);
            API.Event.Add(EventDefine.Reserved_Message_Define_6, OnBattleReportChange);
            API.Event.Add(EventDefine.Reserved_Message_Define_7, OnBattleSubReportChange);
            API.Event.Add(EventDefine.Reserved_Message_Define_5, OnBattleCollectChange);

            // The share button lives under the overview node and starts hidden; the null check
            // lets the prefab leave it out.
            mFaceBookBtn = GetChild<Button>("ReportOverView/btnFacebook");
            if (mFaceBookBtn != null)
            {
                mFaceBookBtn.onClick.AddListener(OnFaceBookBtnClick);
                mFaceBookBtn.gameObject.SetActive(false);
            }
                
            // Runs last because it needs mRect, which is found above.
            BindCallBack();
        }

        private void OnFaceBookBtnClick()
        {
            // Takes a screenshot asynchronously; ShareFaceBook gets the resulting image location
            // as its url argument.
            API.UITools.ScreenShot(ShareFaceBook);
        }

        private void ShareFaceBook( string url, object[] args)
        {

            Helper.Sdk.Abroad.ShareFacebookLocalImage(url);
        }
        
        /// <summary>
        /// With a null varStore, base.OnShow is skipped and the category stays at its static value,
        /// but the attack filter is still applied and the list reloaded.
        /// </summary>
        public override void OnShow(VarStore varStore)
        {
           

            if (varStore != null)
            {
                base.OnShow(varStore);


                // Slot 0 of the store may hold FightTurnSceneData; if it is anything else,
                // mReportFrom keeps its previous value.
                mFightTurnSceneData = varStore.GetObject(0) as FightTurnSceneData;
             
                if(mFightTurnSceneData != null)
                {
                    mReportFrom = mFightTurnSceneData.mReportFrom;
                }

                // Opened from the main panel, the static category from the last visit is kept;
                // from an alliance battle it switches to alliance reports, and from any other
                // source to personal reports.
                if (mReportFrom == ReportFrom.MainPanel)
                {
                    SetChooseBtnBackgroud(mSelectReportType);
                    SetChooseBtnPos();

                }
                else if(mReportFrom == ReportFrom.AliBattle)
                {
                    SetReportType(ReportType.BATTLE_REPORT_TYPE_LEAGUE);
                    SetChooseBtnBackgroud(mSelectReportType);
                    SetChooseBtnPos();
                }
                else
                {
                    SetReportType(ReportType.BATTLE_REPORT_TYPE_PERSONALLY);
                    SetChooseBtnBackgroud(mSelectReportType);
                    SetChooseBtnPos();

                }
            }
            // Reapplies the static attack filter so the highlight matches it, then loads the first
            // page and targets any report saved by RecordTargetBattle.
            SetAttackType(mSelectAttackType);
            InitItems();
        }

        /// <summary>
        /// The scroll and click callbacks bound in OnStart stay bound while the panel is hidden, so
        /// showing it again keeps them; OnDestroy removes them.
        /// </summary>
        public override void OnHide()
        {
            base.OnHide();
        }

        private bool mCloseUIByBtn = false;
        /// <summary>
        /// Saves the UID and anchored offset of the topmost visible report into static fields, so
        /// the next InitItems can scroll back to it. Nothing is saved once the close button has set
        /// mCloseUIByBtn.
        /// </summary>
        private void RecordTargetBattle()
        {
            if (!mCloseUIByBtn) //非button 关闭UI,回到背景btn中将mTargetBattleReportUID清空
            {
                if (mRect != null)
                {
                    // GetTopObjectData fills mTargetBattleOffsetAnchored through ref along with
                    // returning the row's data.
                    var battleReport = mRect.GetTopObjectData(ref mTargetBattleOffsetAnchored) as BattleReportUnit;
                    if (battleReport != null)
                    {
                        mTargetBattleReportUID = battleReport.mstrBrrColUid;
                    }
                }
            }

        }
        public override void OnDestroy()
        {
            // Marks the reports as read on the service before the callbacks are removed.
            ClickResetAllreport();
            UnBindCallBack();
            if (mbtnClose != null)
            {
                mbtnClose.onClick.RemoveListener(OnClickBtnCloseHandler);
                mbtnClose = null;
            }
            if (mbtnAll != null)
            {
                mbtnAll.onClick.RemoveListener(ClickAllInfo);
                mbtnAll = null;
            }
            if (mbtnAttack != null)
            {
                mbtnAttack.onClick.RemoveListener(ClickAttackInfo);
                mbtnAttack = null;
            }
            if (mbtnDefend != null)
            {
                mbtnDefend.onClick.RemoveListener(ClickDefendInfo);
                mbtnDefend = null;
            }



            if (mbtnChooseType != null)
            {
                mbtnChooseType.onClick.RemoveListener(ClickChooseType);
                mbtnChooseType = null;
            }
            if (mbtnPerson != null)
            {
                mbtnPerson.onClick.RemoveListener(ClickPersonType);
                mbtnPerson = null;
            }
            if (mbtnAlliance != null)
            {
                mbtnAlliance.onClick.RemoveListener(ClickAllianceType);
                mbtnAlliance = null;
            }
            if (mbtnColloct != null)
            {
                mbtnColloct.onClick.RemoveListener(ClickColloctType);
                mbtnColloct = null;
            }
    
            if(mNewReportBtn !=null)
            {
                mNewReportBtn.onClick.RemoveListener(OnClickNewReport);
                mNewReportBtn = null;
            }
            // Removes the same four handlers added in OnStart, by the same event ids.
            API.Event.Remove(EventDefine.RedPointNumChange, OnRedPointNumChange);
            API.Event.Remove(EventDefine.Reserved_Message_Define_6, OnBattleReportChange);
            API.Event.Remove(EventDefine.Reserved_Message_Define_7, OnBattleSubReportChange);
            API.Event.Remove(EventDefine.Reserved_Message_Define_5, OnBattleCollectChange);

            if(mFaceBookBtn != null)
            {
                mFaceBookBtn.onClick.RemoveListener(OnFaceBookBtnClick);
                mFaceBookBtn = null;
            }
            base.OnDestroy();
        }

       
        /// <summary>
        /// Hides the button and reloads from the first report, clearing the cells, so the new
        /// reports appear at the start of the list.
        /// </summary>
        private void OnClickNewReport()
        {
            mNewReportBtn.gameObject.SetActive(false);
            mQueryIndex = 0;
            RefreshRect(true, false, string.Empty,string.Empty,true);
        }

        /// <summary>
        /// Called when a drag begins, with the index of the first visible item. For alliance
        /// reports, being within the first two items reloads from index 0; for the other categories
        /// a reload happens only if the flag from GetRedResult is set, the item is within the first
        /// five and the new-report button is showing.
        /// </summary>
        private void DragNewStartItem(int newItemIndex)
        {
            LogHelper.Log("DragNewStartItem index:   ", newItemIndex);
            bool hasRead = false;
            API.RedPoint.GetRedResult(RedPointType.RED_TYPE_BATTLEREPORT, ref hasRead);
            switch (mSelectReportType)
            {
                case ReportType.BATTLE_REPORT_TYPE_LEAGUE:
                    if (newItemIndex <= 1)
                    {
                        mQueryIndex = 0;
                        RefreshRect(false, false, string.Empty, string.Empty, true);
                        if (mNewReportBtn.gameObject.activeSelf)
                        {
                            mNewReportBtn.gameObject.SetActive(false);
                        }
                    }
                    break;

                default:
                    if (hasRead && newItemIndex <= 4)
                    {
                        if (mNewReportBtn.gameObject.activeSelf)
                        {
                            mQueryIndex = 0;
                            RefreshRect(false, false, string.Empty, string.Empty, true);
                            if (mNewReportBtn.gameObject.activeSelf)
                            {
                                mNewReportBtn.gameObject.SetActive(false);
                            }
                        }
                    }
                    break;
            }
           
        }

        /// <summary>
        /// Called when a drag ends, with the index of the last visible item. With 20 loaded items,
        /// any index from 16 up loads the next page. A CSReportCountMax config of 0, or a missing
        /// one parsed as 0, means no cap; otherwise loading stops once mQueryIndex exceeds it.
        /// </summary>
        private void DragNewEndItem(int newItemIndex)
        {
            LogHelper.Log("DragNewEndItem index:   ", newItemIndex);
            if (newItemIndex >= (mRect.ObjectData.Count - 4))
            {
               
                GameConfigSerializer serializer = API.Serial.GetSerializer<GameConfigSerializer>();
                if (serializer != null)
                {
                    int maxCount = API.StringHelper.IntParse(serializer.GetGameConfigById("CSReportCountMax"),0);
                    if (maxCount != 0)
                    {
                        if (mQueryIndex > maxCount)
                        {
                            return;
                        }
                    }
                }

                // Not a clear, so the next page is appended to the items already in the list.
                RefreshRect(false, false, string.Empty, string.Empty,true);
            }
        }

        public void OnBeginDragEvent()
        {
            DragNewStartItem(mRect.itemTypeStart);
        }

        public void OnEndDragEvent(int index)
        {
            DragNewEndItem(index);
        }

      

        private void OnRaycastTopItem()
        {
           
        }
        /// <summary>
        /// The auto-extend flag is passed to the first load and is cleared by OnBattleReportChange
        /// after the next matching page arrives, so only that page auto-extends.
        /// </summary>
        private void InitItems()
        {
            mAutoExtendUnreadReport = true;
            RefreshRect(true, mAutoExtendUnreadReport, string.Empty, mTargetBattleReportUID, true);
        }
        private void SetReportType(ReportType fReportType)
        {
            mSelectReportType = fReportType;
        }

        private void SetAttackType(AttackType fAttackType)
        {
            mSelectAttackType = fAttackType;
            // The choice is stored and the highlight updated together, so the stored filter and
            // the buttons agree.
            SetBtnBackground(fAttackType);
        }

        /// <summary>
        /// Only one of the three selected marks is shown; a value outside the three cases leaves
        /// the marks as they are.
        /// </summary>
        private void SetBtnBackground(AttackType fAttackType)
        {
            switch (fAttackType)
            {
                case AttackType.ALL:
                    mbtnAllClickSprite.SetActive(true);
                    mbtnAttackClickSprite.SetActive(false);
                    mbtnDefendClickSprite.SetActive(false);

                    break;

                case AttackType.BATTLE_REPORT_SUB_TYPE_ATTACK:
                    mbtnAllClickSprite.SetActive(false);
                    mbtnAttackClickSprite.SetActive(true);
                    mbtnDefendClickSprite.SetActive(false);


                    break;

                case AttackType.BATTLE_REPORT_SUB_TYPE_DEFEND:


                    mbtnAllClickSprite.SetActive(false);
                    mbtnAttackClickSprite.SetActive(false);
                    mbtnDefendClickSprite.SetActive(true);

                    break;

                default:
                    break;
            }
        }
        /// <summary>
        /// Asks the service for a page of reports under the current filters, only while the service
        /// is running.
        /// </summary>
        private void SendRequstReport(int startIndex, int amount = QUERY_AMOUNT)
        {


            if (API.DataService.StateRunning<BattleReportDataService>())
            {
                var bttleDataService = API.DataService.Get<BattleReportDataService>();
                bttleDataService.SendRequstSimpleReport( mSelectReportType,  mSelectAttackType, startIndex, amount);
              
            }
        }

        /// <summary>
        /// Event data carries the report category in slot 0 and the attack filter in slot 1;
        /// updates for another filter are ignored, so a reply to an old request does not refill the
        /// list.
        /// </summary>
        private void OnBattleReportChange(ObjectEvent oEvent)
        {
            if (oEvent != null && oEvent.data != null && oEvent.data.GetCount() > 0)
            {
                ReportType type = (ReportType)oEvent.data.GetInt(0);
                AttackType attackType = (AttackType)oEvent.data.GetInt(1);
       
                if (type == mSelectReportType && attackType == mSelectAttackType)
                {
                    RefreshRect(false, mAutoExtendUnreadReport, string.Empty, string.Empty, true);
                    if (mAutoExtendUnreadReport)
                    {
                        mAutoExtendUnreadReport = false;
                    }
                }
            }
        }

        /// <summary>
        /// Slot 0 holds the UID of a report whose sub-reports changed; the refresh passes it as the
        /// UID to extend, which can scroll to it if it is the last row.
        /// </summary>
        private void OnBattleSubReportChange(ObjectEvent oEvent)
        {
            if (oEvent != null && oEvent.data != null && oEvent.data.GetCount() > 0)
            {
                string extendBattleUID = oEvent.data.GetString(0);
                RefreshRect(false, false, extendBattleUID, string.Empty, true);
            }
        }
        /// <summary>
        /// Favorites can change from any row, so the list is refreshed only when favorites are the
        /// category being shown.
        /// </summary>
        private void OnBattleCollectChange(ObjectEvent oEvent)
        {
            if (oEvent != null && oEvent.data != null && oEvent.data.GetCount() > 0)
            {
                var battleReportUnit = oEvent.data.GetObject(0) as BattleReportUnit;
                if (mSelectReportType == ReportType.BATTLE_REPORT_TYPE_FAVORITES)
                {
                    RefreshRect(false, false, string.Empty, string.Empty, true);
                }
            }
        }
        /// <summary>
        /// Slot 0 is the red-point type and slot 1 the change in its count; only a positive change
        /// in battle-report points matters, and only while personal reports are shown.
        /// </summary>
        private void OnRedPointNumChange(ObjectEvent oEvent)
        {
            if (oEvent != null && oEvent.data.GetCount() > 0)
            {
                RedPointType redPointType = (RedPointType)oEvent.data.GetInt(0);
                int iChange = oEvent.data.GetInt(1);
                if (redPointType == RedPointType.RED_TYPE_BATTLEREPORT)
                {
                    if (iChange > 0 && mSelectReportType == ReportType.BATTLE_REPORT_TYPE_PERSONALLY)
                    {
                        // With 15 loaded items the threshold is 1.5/15 = 0.1. Beyond it the new
                        // count is shown on the button instead of reloading under the player;
                        // otherwise the list reloads from index 0.
                        if (mRect != null && mRect.ObjectData != null && mRect.verticalNormalizedPosition > (1.5f / mRect.ObjectData.Count))

                        {
                            mNewReportBtn.gameObject.SetActive(true);
                            mNewReportText.text = iChange.ToString();

                        }
                        else
                        {
                            mQueryIndex = 0;
                            RefreshRect(false, false, string.Empty, string.Empty, true);
                        }
                    }
                }

            }
        }
        private void SetButtonSprite(Button myButton, string spriteName)
        {
            if (myButton != null)
            {
                CImage cImage = myButton.GetComponent<CImage>();
                if (cImage != null)
                {
                    cImage.ChangeSprite(spriteName);
                }
            }
        }
        /// <summary>
        /// isClear empties the cells first, autoExtendSub and extendBattleUid are passed to the
        /// service to expand sub-reports, tagetBattleUid is passed as a target, and refreshCells
        /// redraws the visible cells after the fill.
        /// </summary>
        void RefreshRect(bool isClear = false, bool autoExtendSub = false, string extendBattleUid = "", string tagetBattleUid = "", bool refreshCells = true)
        {
            var serivce = API.DataService.Get<BattleReportDataService>();

            if (serivce == null || mRect == null)
            {
                return;
            }
            // The last row's UID is read before the fill, so a later check can see whether the
            // extended report was at the end of the list.
            string bottomReportUid = string.Empty;
            if (mRect.ObjectData != null && mRect.ObjectData.Count > 0)
            {
                var  bottomReport = mRect.ObjectData[this.mRect.ObjectData.Count - 1] as BattleReportUnit;
                if(bottomReport != null)
                {
                    bottomReportUid = bottomReport.mstrBrrColUid;
                }
            }


            // mQueryIndex goes in by ref, so the service can move the paging cursor; callers set
            // it to 0 before reloading from the start.
            var reports = serivce.GetReports(mSelectReportType, mSelectAttackType, ref mQueryIndex, QUERY_AMOUNT,
                autoExtendSub, extendBattleUid, tagetBattleUid);
            if (reports != null)
            {

                if (isClear)
                {
                    // Clears the cells only after the service has returned reports, so a null
                    // result leaves the old list on screen.
                    mRect.ClearCells(false);
                }
                mRect.SetObjectsToFill(new ArrayList(reports));

                if (refreshCells)
                {
                    mRect.RefreshCells();
                }
                // Forces layout now so cell sizes are current before the delayed scroll below
                // measures them.
                Canvas.ForceUpdateCanvases();
                if (!string.IsNullOrEmpty(mTargetBattleReportUID))
                {

                    // The target UID is cleared once it is packed into the timer data, so later
                    // refreshes do not jump to it again.
                    VarStore store = VarStore.CreateVarStore();
                    store.AddString(mTargetBattleReportUID);
                    store.AddVector3(mTargetBattleOffsetAnchored);
                    mTargetBattleReportUID = string.Empty;
                    // All scroll requests share one timer name, so a new request replaces a
                    // pending one instead of running both.
                    if (Helper.Timer.IsHaveTimer("TargetBattleReportTimer"))
                    {
                        Helper.Timer.DestroyTimer("TargetBattleReportTimer");
                    }
                    Helper.Timer.CreateNormalTimer("TargetBattleReportTimer", 0.3f, TargetBattleReportTimer, store);

            
                }
                else if(!string.IsNullOrEmpty( extendBattleUid) && extendBattleUid ==  bottomReportUid)
                {
                    VarStore store = VarStore.CreateVarStore();
                    store.AddString(extendBattleUid);
                    store.AddVector3(Vector3.zero);
                    if (Helper.Timer.IsHaveTimer("TargetBattleReportTimer"))
                    {
                        Helper.Timer.DestroyTimer("TargetBattleReportTimer");
                    }
                    Helper.Timer.CreateNormalTimer("TargetBattleReportTimer", 0.01f, TargetBattleReportTimer, store);

                }
            }
        }

        /// <summary>
        /// Unpacks the UID from slot 0 and the offset from slot 1; the Vector3 converts to Vector2
        /// by dropping z.
        /// </summary>
        void TargetBattleReportTimer(VarStore var)
        {
            if(var == null)
            {
                return;
            }
            string targetBattleReportUID = var.GetString(0);
            Vector2 offsetAnchored = var.GetVector3(1);
            TargetBattleReport(targetBattleReportUID, offsetAnchored);
        }
        /// <summary>
        /// If the report is not a row in the list, its parent report from the service is looked up
        /// instead. The refill count from the end is Count - index - 3, clamped at 0: with 10
        /// items, index 2 gives 5 and index 8 gives 0.
        /// </summary>
        void TargetBattleReport(string battleUid, Vector2 offsetAnchored)
        {
            if (string.IsNullOrEmpty(battleUid) || mRect == null || mRect.ObjectData == null)
            {
                return;
            }

            int targetIndex = GetTargetReportIndexInScrollRect(battleUid);
            if (targetIndex == -1)
            {
                var serivce = API.DataService.Get<BattleReportDataService>();
                var parentUID = serivce.GetParentReportUID(battleUid);
                if (!string.IsNullOrEmpty(parentUID))
                {
                    targetIndex = GetTargetReportIndexInScrollRect(parentUID);
                }
            }
            if (targetIndex != -1 && mRect != null && mRect.ObjectData != null)
            {
                int fillIndexFromEnd = mRect.ObjectData.Count - targetIndex - 3;
                if(fillIndexFromEnd < 0)
                {
                    fillIndexFromEnd = 0;
                }
                mRect.RefillCellsFromEnd(fillIndexFromEnd, offsetAnchored);
            }
        }

        /// <summary>
        /// Linear search of the loaded rows for the first whose mstrBrrColUid matches; returns -1
        /// for an empty UID, a missing list or no match.
        /// </summary>
        private int GetTargetReportIndexInScrollRect(string battleReportUID)
        {
            if (string.IsNullOrEmpty(battleReportUID) || mRect == null || mRect.ObjectData == null)
            {
                return -1;
            }

            int targetIndex = -1;
            var reports = mRect.ObjectData;
            if (reports != null)
            {
                for (int index = 0; index < reports.Count; index++)
                {
                    var report = reports[index] as BattleReportUnit;
                    if (report != null && report.mstrBrrColUid == battleReportUID)
                    {
                        targetIndex = index;
                        break;
                    }
                }
            }
            return targetIndex;
        }

        private void BindCallBack()
        {
            if (mRect != null)
            {
                // Rows use ReportCell, and cells raise CLICK_RECT_ITEM and CLICK_ITEM_SUBARROW
                // through the scroll rect.
                mRect.SetCellClass<ReportCell>();
                mRect.SelectedIndex = 0;

                mRect.OnBeginDragEvent.AddListener(OnBeginDragEvent);
                mRect.OnEndDragEvent.AddListener(OnEndDragEvent);
                mRect.AddEventListener(CLICK_RECT_ITEM, ClickItemEvent);
                mRect.AddEventListener(CLICK_ITEM_SUBARROW, ClickSubArrow);
            }
           
        
        }

        /// <summary>
        /// Besides the listeners added in BindCallBack, this also clears the scroll rect's
        /// new-start and new-end delegates.
        /// </summary>
        private void UnBindCallBack()
        {
            if (mRect != null)
            {

                mRect.RemoveEventListener(CLICK_RECT_ITEM, ClickItemEvent);
                mRect.RemoveEventListener(CLICK_ITEM_SUBARROW, ClickSubArrow);
                mRect.OnBeginDragEvent.RemoveListener(OnBeginDragEvent);
                mRect.OnEndDragEvent.RemoveListener(OnEndDragEvent);
                mRect.SetNewEndDelegate(null);
                mRect.SetNewStartDelegate(null);
            }
        }

        /// <summary>
        /// Records the top row before raising the event, so coming back to the list restores the
        /// same scroll spot; the cell's data is passed on unchanged under CLICK_MOVIE.
        /// </summary>
        private void ClickItemEvent(BubbleEventBase bEvent)
        {
            if (bEvent != null)
            {
                var evt = bEvent as BubbleEvent;
                if (evt != null && evt.data != null)
                {
                    RecordTargetBattle();
                   BubbleEvent bubbleEvent = new BubbleEvent(CLICK_MOVIE, evt.data);
                   


                    DispatchEvent(bubbleEvent);
                }

            }


        }

        /// <summary>
        /// Slot 0 holds the report and slot 1 its cell. An arrow in the AlreadyGetServerInfo state
        /// moves to ClickShowSubItem and only refreshes with the report as target; in the None or
        /// ClickShowSubItem state it moves to AlreadyGetServerInfo and refreshes with the report as
        /// both the one to extend and the target.
        /// </summary>
        private void ClickSubArrow(BubbleEventBase bEvent)
        {
            if (bEvent != null)
            {
                var evt = bEvent as BubbleEvent;
                if (evt != null && evt.data != null)
                {
                    var serivce = API.DataService.Get<BattleReportDataService>();
                    var report = evt.data.GetObject(0) as BattleReportUnit;
                    var cell = evt.data.GetObject(1) as ReportCell;
                    if (report != null && cell != null && serivce != null)
                    {
                        var state = serivce.GetReportArrowState(report.mstrBrrColUid);
                        switch (state)
                        {
                            case BattleReportArrowState.AlreadyGetServerInfo:
                                serivce.SetReportArrowState(report.mstrBrrColUid, BattleReportArrowState.ClickShowSubItem);
                                RefreshRect(false, false, string.Empty, report.mstrBrrColUid, true);
                                break;
                            case BattleReportArrowState.None:
                            case BattleReportArrowState.ClickShowSubItem:
                                serivce.SetReportArrowState(report.mstrBrrColUid, BattleReportArrowState.AlreadyGetServerInfo);
                                RefreshRect(false, false, report.mstrBrrColUid, report.mstrBrrColUid, true);
                                break;
                            default:
                                break;
                        }
                    }
             
                }
            }
        }


        /// <summary>
        /// These static fields keep the filters and scroll offset between panel instances; before
        /// any set, each holds its type's default value.
        /// </summary>
        private static ReportType mSelectReportType;
        private static AttackType mSelectAttackType;
        /// <summary>
        /// True only from InitItems until the first matching OnBattleReportChange.
        /// </summary>
        private bool mAutoExtendUnreadReport;
        private static Vector2 mTargetBattleOffsetAnchored;

        /// <summary>
        /// Each filter button acts only when the filter changes: it resets the cursor and reloads
        /// with a clear, so pages from the old filter do not mix in.
        /// </summary>
        private void ClickAllInfo()
        {
            if (mSelectAttackType != AttackType.ALL)
            {
                mQueryIndex = 0;
                SetAttackType(AttackType.ALL);
                RefreshRect(true, false, string.Empty, string.Empty, true);
            }
        }

        private void ClickAttackInfo()
        {
            if (mSelectAttackType != AttackType.BATTLE_REPORT_SUB_TYPE_ATTACK)
            {
                mQueryIndex = 0;
                SetAttackType(AttackType.BATTLE_REPORT_SUB_TYPE_ATTACK);
                RefreshRect(true, false, string.Empty, string.Empty, true);
            }
        }

        private void ClickDefendInfo()
        {
            if (mSelectAttackType != AttackType.BATTLE_REPORT_SUB_TYPE_DEFEND)
            {
                mQueryIndex = 0;
                SetAttackType(AttackType.BATTLE_REPORT_SUB_TYPE_DEFEND);
                RefreshRect(true, false, string.Empty, string.Empty, true);
            }
        }

        /// <summary>
        /// Shows or hides all three attack-filter buttons together.
        /// </summary>
        private void SetSelectBtnShow(bool showbtn)
        {
            mbtnAll.gameObject.SetActive(showbtn);
            mbtnAttack.gameObject.SetActive(showbtn);
            mbtnDefend.gameObject.SetActive(showbtn);
        }

        /// <summary>
        /// Picking the category already shown does nothing; otherwise the label, the stored
        /// category and the cursor change before a cleared reload.
        /// </summary>
        private void ClickSelectReportType(ReportType selectIndex)
        {

            if (selectIndex != mSelectReportType)
            {
                SetChooseBtnBackgroud(selectIndex);
                SetReportType(selectIndex);
                mQueryIndex = 0;
                RefreshRect(true, false, string.Empty, string.Empty, true);
            }


        }
        /// <summary>
        /// Sets the flag that stops RecordTargetBattle, drops any saved target and clears every
        /// extended-report state in the service. With scene data whose turn type is not None, the
        /// panel closes only if DoTurnScene returns false.
        /// </summary>
        private void OnClickBtnCloseHandler()
        {
            mCloseUIByBtn = true;
            mTargetBattleReportUID = string.Empty;
            var reportService = API.DataService.Get<BattleReportDataService>();
            if (reportService != null)
            {
                reportService.ClearAllExtendState();
                mTargetBattleReportUID = string.Empty;
            }
            if (mFightTurnSceneData != null)
            {
                if (mFightTurnSceneData.mTurnType == FightTurnSceneData.TurnType.None)
                {
                    API.UIService.Close<BattleReportPanelService>();
                }
                else
                {
                    if (mFightTurnSceneData.DoTurnScene())
                    {


                    }
                    else
                    {
                        API.UIService.Close<BattleReportPanelService>();
                    }

                }


            }
            else
            {
                API.UIService.Close<BattleReportPanelService>();
            }

        }


        private void RefreshBackMain()
        {


        }


        /// <summary>
        /// Static, so a report saved by RecordTargetBattle is still there after the panel is closed
        /// and opened again; RefreshRect clears it once it schedules the scroll.
        /// </summary>
        private static string mTargetBattleReportUID = string.Empty;



        #region 报告排序

        /// <summary>
        /// Sends the report-read request only while the service is running.
        /// </summary>
        private void ClickResetAllreport()
        {

            if (API.DataService.StateRunning<BattleReportDataService>())
            {
                var bttleDataService = API.DataService.Get<BattleReportDataService>();
                bttleDataService.SendReportRead();
            }
        }
        private void ClickChooseType()
        {
            // Toggles by activeInHierarchy, so the dropdown reads as closed whenever a parent node
            // is inactive.
            mChooseScroll.SetActive(!mChooseScroll.activeInHierarchy);
        }

        private void ClickPersonType()
        {
            ClickSelectReportType(ReportType.BATTLE_REPORT_TYPE_PERSONALLY);
            mChooseScroll.SetActive(false);
        }

        private void ClickAllianceType()
        {
            ClickSelectReportType(ReportType.BATTLE_REPORT_TYPE_LEAGUE);
            mChooseScroll.SetActive(false);
        }

        private void ClickColloctType()
        {
            ClickSelectReportType(ReportType.BATTLE_REPORT_TYPE_FAVORITES);
            mChooseScroll.SetActive(false);
        }

        /// <summary>
        /// Sets the dropdown label for the three categories; any other value leaves the label as it
        /// was.
        /// </summary>
        private void SetChooseBtnBackgroud(ReportType reportType)
        {
            switch (reportType)
            {
                case ReportType.BATTLE_REPORT_TYPE_PERSONALLY:
                    mtextChoose.text = API.Text.GetUIString("UIBattleReport_FilterPersonal");
                    break;
                case ReportType.BATTLE_REPORT_TYPE_LEAGUE:
                    mtextChoose.text = API.Text.GetUIString("UIBattleReport_FilterAlliance");
                    break;
                case ReportType.BATTLE_REPORT_TYPE_FAVORITES:
                    mtextChoose.text = API.Text.GetUIString("UIBattleReport_FilterFavorite");
                    break;
               
            }
        }

        //当无公会时，改变ChooseScroll的大小       
        private void SetChooseBtnPos()
        {
            // Without a guild, the alliance option is hidden, favorites takes its position, and
            // the dropdown background is resized to 115 units tall and moved up 15 units.
            var pos = mbtnAlliance.transform.localPosition;
            if (!string.IsNullOrEmpty(API.Role.GuildName))
            {
                mbtnAlliance.gameObject.SetActive(true);
            }
            else
            {

                Vector3 vec = mtransBack.localPosition;

                mbtnAlliance.gameObject.SetActive(false);
                mbtnColloct.transform.localPosition = pos;
                RectTransform rectback = mtransBack as RectTransform;
                if (rectback != null)
                {
                    rectback.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 115);
                    vec.y = vec.y + 15;

                    rectback.localPosition = vec;
                }
            }
        }



        #endregion


        #region 新的战报红点显示

        public void ShowReportRedNums(int unreadAmount)
        {
            
        }




        /// <summary>
        /// Paging cursor shared by every load; each reload from the start sets it to 0 first, and
        /// DragNewEndItem compares it with the configured cap.
        /// </summary>
        private int mQueryIndex = 0;
        /// <summary>
        /// Number of reports asked for per load; also the default page size of SendRequstReport.
        /// </summary>
        private const int QUERY_AMOUNT = 4;
        #endregion


    }

}
