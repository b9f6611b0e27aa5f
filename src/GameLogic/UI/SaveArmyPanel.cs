/*
 * Shows the player's saved custom formations as a scrolling list, where tapping a row either loads
 * that formation into an army or, with the delete toggle on, asks for confirmation and sends a
 * deletion request. GetSaveFormationInfo builds each row from the CustomFormationRec record by
 * merging the formation's heroes into one cloned lead general. While a load is pending, the panel
 * keeps the chosen formation and the returned army UID and shows a loading overlay. Both are
 * cleared when the army view reports that army or when a timer expires. ScrollDragCardLogic fills
 * a dragged clone of a general card and passes the drop on to a GeneralCardDragLogic target.
 */
using System;
using System.Collections.Generic;
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Interface;
using Civilization.Core.Timer;
using Civilization.Core.Var;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.ServerData;
using Civilization.Launch;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Launch.Helpers;
using UnityEngine;
using UnityEngine.UI.Extends;
using Civilization.GameLogic.Define;

namespace Civilization.GameLogic.UI
{

    /// <summary>
    /// OnStart finds the widgets and registers every listener and callback, OnShow queries the
    /// record and sets the title, and OnDestroy takes down the subscriptions OnStart made.
    /// </summary>
    public class SaveArmyPanel : IPanel
    {
        private CButton mClose = null;
        private CToggle mDeleteArmy = null;
        private CToggle mBatchLoadArmy = null;
        private CToggle mAutoRecruitWhenLoadArmy = null;
        private CText mTitleTxt = null;
        private LoopVerticalScrollRect loopVertical = null;
        private CText mTextFormationInfo = null;
        private TweenAlpha mLoadingAlphaTween = null;
        private GameObject mLoadingGo = null;

        public SaveArmyPanel() : base("SaveArmyPanel", true)
        {
        }


        public override void OnStart()
        {
            // The close button and the scroll rect are used without a null check, so these two
            // children must exist in the prefab; the toggles are optional.
            mTitleTxt = GetChild<CText>("Tile");
            mClose = GetChild<CButton>("Close");
            mClose.onClick.AddListener(OnClosePanle);

            mDeleteArmy = GetChild<CToggle>("DeleteArmyToogle/Toggle");
            if (mDeleteArmy != null)
            {
                mDeleteArmy.onValueChanged.AddListener(OnDeleteArmy);
                // Delete mode starts off. The listener is attached first, so any change made here
                // also reaches OnDeleteArmy and bDeleteArmy.
                mDeleteArmy.isOn = false;
            }

            mBatchLoadArmy = GetChild<CToggle>("BatchLoadArmyToogle/Toggle");
            if (mBatchLoadArmy != null)
            {
                // The listener is attached before the saved value is restored, so restoring true
                // runs OnBatchLoadArmy, which stores the same value again and switches delete mode
                // off.
                mBatchLoadArmy.onValueChanged.AddListener(OnBatchLoadArmy);
                //使用上次设置
                mBatchLoadArmy.isOn = API.Setting.BatchLoadArmy;
            }

            mAutoRecruitWhenLoadArmy = GetChild<CToggle>("AutoRecruit/Toggle");
            if (mAutoRecruitWhenLoadArmy != null)
            {
                // Here the value is restored before the listener is attached, so loading the saved
                // setting does not call OnAutoRecruitToggleValueChange.
                mAutoRecruitWhenLoadArmy.isOn = API.Setting.AutoRecruitWhenLoadArmy;
                mAutoRecruitWhenLoadArmy.onValueChanged.AddListener(OnAutoRecruitToggleValueChange);
            }
            loopVertical = GetChild<LoopVerticalScrollRect>("LoopVerticalScrollRect");
            // Rows are ArmyItemCell instances. They raise the query event through the scroll rect,
            // and QueryArmyInfoHandler reads the row index from slot 3 of the event data.
            loopVertical.SetCellClass<ArmyItemCell>();
            loopVertical.AddEventListener(UIEventDefine.UIEVENT_ARMYFOMATION_QUERYARMYINFO, QueryArmyInfoHandler);
            mTextFormationInfo = GetChild<CText>("Formation");

            mLoadingAlphaTween = GetChild<TweenAlpha>("Loading");
            mLoadingGo = GetChild("Loading");
            // The overlay starts hidden, so the formation status text is visible.
            SetLoadingShowState(false);

            // OnUpdate runs every frame so the status text follows delete mode and whether any
            // formation rows exist.
            API.UpdateFrame.Add(this, OnUpdate);

            // The record is only created here; it is queried in OnShow, and its callback reacts
            // only to removals.
            mCustomFormationRec = new CustomFormationRec();
            mCustomFormationRec.RegistCallback(OnmCustomFormationRecChange);

            //监听ArmyInfoDataView变化
            API.Event.Add(EventDefine.ArmyInfoDataView_Change, OnArmyViewChange);
        }

        /// <summary>
        ///控制部队信息显示
        /// </summary>
        /// <param name="bShow"></param>
        private void SetLoadingShowState(bool bShow)
        {
            // The tween restarts from the beginning only when the overlay is shown; hiding just
            // deactivates it. The overlay and the formation text are never visible together.
            if (mLoadingAlphaTween != null && bShow)
            {
                mLoadingAlphaTween.ResetToBeginning();
                mLoadingAlphaTween.PlayForward();
            }

            if (mLoadingGo != null)
                mLoadingGo.SetActive(bShow);

            if (mTextFormationInfo != null && mTextFormationInfo.gameObject != null)
            {
                mTextFormationInfo.gameObject.SetActive(!bShow);
            }
        }

        public override void OnShow(VarStore varStore = null)
        {
            // Fresh formation data is requested on every show, while FreshPanel below works from
            // whatever Data holds at this moment.
            if (mCustomFormationRec != null)
            {
                mCustomFormationRec.QueryData();
            }

            if (varStore != null)
            {
                
                // Slot 0 is the city UID. It is kept in mStrCityUID so rows whose army is in this
                // city get a green city name. The title becomes the base string, then "-", then
                // the city name, but only when a name is found.
                String strCityUID = varStore.GetString(0);
                mStrCityUID = strCityUID;
                String strCityName = API.Text.GetUIString("UIFormation44");
                FormationService mFormationService = API.UIService.Get<FormationService>();
                if (mFormationService != null && !string.IsNullOrEmpty(strCityUID))
                {
                    string strName = mFormationService.GetCityNameByCityUID(strCityUID);
                    if (!string.IsNullOrEmpty(strName))
                    {
                        strCityName = API.StringHelper.StringBuilder(strCityName, "-", strName);
                    }

                }
                if (mTitleTxt != null)
                {
                    mTitleTxt.text = strCityName;
                }
                // The list is only filled when a VarStore is given; a show without one only
                // queries the record.
                FreshPanel();
                
            }

            base.OnShow();
        }

        //更新数据
        public void FreshPanel(bool bClear = false)
        {
            // GetSaveFormationInfo always returns a new list, possibly empty, so the null check
            // below always passes.
            List<ArmyItemCellData> civilizationFormationRecDatas = GetSaveFormationInfo();
            if (loopVertical != null)
            {
                // With bClear the cells are emptied first and refilled at the end; otherwise the
                // existing cells are refreshed in place with the new objects.
                if (bClear)
                    loopVertical.ClearCells();

                if (civilizationFormationRecDatas != null)
                {
                    loopVertical.SetObjectsToFill(new System.Collections.ArrayList(civilizationFormationRecDatas));
                    loopVertical.RefreshCells();
                }
                if(bClear){
                    loopVertical.RefillCells();
                }
            }
        }

        //计算自定义阵容的信息
        private List<ArmyItemCellData> GetSaveFormationInfo()
        {

            // Each returned row pairs a merged copy of the formation's lead general with the city
            // of its army, its record index, its name and whether it is the formation being
            // loaded.
            List<ArmyItemCellData> civilizationFormationRecDatas = new List<ArmyItemCellData>();
            //队伍信息
            GeneralInfoService mGeneralInfoService = API.DataService.Get<GeneralInfoService>();
            FormationService mFormationService = API.UIService.Get<FormationService>();
            ArmyInfoService mArmyInfoService = API.DataService.Get<ArmyInfoService>();
            if (mCustomFormationRec != null && mGeneralInfoService != null && mCustomFormationRec.Data != null)
            {
                // i is the index into mCustomFormationRec.Data even when formations are skipped.
                // Cells therefore carry the record index that QueryArmyInfoHandler and
                // OnSureDeleteArmy use.
                for (int i = 0; i < mCustomFormationRec.Data.Count; i++)
                {
                    CustomFormationRecData formationRecData = mCustomFormationRec.Data[i];
                    if (formationRecData != null && formationRecData.heroList != null && formationRecData.heroList.Count > 0)
                    {
                        // Hurt and tired times take the latest value among the heroes, and max
                        // stamina and stamina take the lowest. For example, heroes with stamina 80
                        // and 35 and max stamina 100 and 120 give a row showing 35 of 100.
                        Int64 lHurtTime = 0;//伤病时间
                        Int64 lTiredToTime = 0;//体力耗尽回满时间
                        int nMaxStamina = int.MaxValue;//最大值使用最小的 否则可能精力回复超出最大值100
                        float nStamina = float.MaxValue;
                        for (int j = 0; j < formationRecData.heroList.Count; j++)
                        {
                            General general = mGeneralInfoService.GetGeneralByUID(formationRecData.heroList[j]);
                            // Heroes that GeneralInfoService does not know are skipped. The head
                            // general is one of the heroes checked, so when a row is built, the
                            // starting sentinel values have always been replaced.
                            if (general != null)
                            {
                                if (lHurtTime < general.lHurtTime)
                                {
                                    lHurtTime = general.lHurtTime;
                                }
                                if (lTiredToTime < general.lTiredToTime)
                                {
                                    lTiredToTime = general.lTiredToTime;
                                }

                                if (general.nMaxStamina < nMaxStamina)
                                {
                                    nMaxStamina = general.nMaxStamina;
                                }
                                if (nStamina > general.nStamina)
                                {
                                    nStamina = general.nStamina;
                                }
                            }

                        }

                        // The merged values are written to the object returned by Clone() rather
                        // than to headGeneral itself.
                        General headGeneral = mGeneralInfoService.GetGeneralByUID(formationRecData.heroList[0]);
                        if (headGeneral != null)
                        {

                            //copy
                            General copyGeneral = headGeneral.Clone();

                            if (string.IsNullOrEmpty(copyGeneral.strArmyID))
                            {
                                // A lead general with no army gets the ID "SaveArmyPanel" followed
                                // by the row index, such as "SaveArmyPanel3", so every row's
                                // general has a non-empty strArmyID.
                                copyGeneral.strArmyID = API.StringHelper.StringBuilder("SaveArmyPanel" , i);
                            }

                            if (copyGeneral != null)
                            {
                                copyGeneral.lHurtTime = lHurtTime;
                                copyGeneral.lTiredToTime = lTiredToTime;

                                copyGeneral.nMaxStamina = nMaxStamina;
                                copyGeneral.nStamina = nStamina;

                            }
                            string strCityName = string.Empty;
                            string strCityUID = string.Empty;
                            // The city comes from the first hero, in list order, whose army has a
                            // city UID; the loop stops there. If that city is the panel's city,
                            // the name is wrapped in the green style. With no such hero, both
                            // strings stay empty.
                            if (mFormationService != null && mArmyInfoService != null)
                            {
                                for (int j = 0; j < formationRecData.heroList.Count; j++)
                                {

                                    if (!string.IsNullOrEmpty(formationRecData.heroList[j]))
                                    {
                                        ArmyInfo headInfo = mArmyInfoService.GetArmyInfoByGeneralUID(formationRecData.heroList[j]);
                                        if (headInfo != null && !string.IsNullOrEmpty(headInfo.strCityUID))
                                        {

                                            strCityName = mFormationService.GetCityNameByCityUID(headInfo.strCityUID);
                                            strCityUID = headInfo.strCityUID;

                                            if (headInfo.strCityUID == mStrCityUID)
                                            {
                                                strCityName  = API.Text.GetUIString("StaticsFontColorGreen" , strCityName);
                                            }

                                            break;
                                        }
                                    }


                                }
                            }

                            // A row is flagged as loading when its formation UID matches the
                            // pending formation.
                            bool bLoading = (mLoadingCustomFormationRecData != null && mLoadingCustomFormationRecData.UID == formationRecData.UID);
                            ArmyItemCellData data = new ArmyItemCellData(copyGeneral, strCityName, strCityUID, i, formationRecData.Name, bLoading);
                            civilizationFormationRecDatas.Add(data);
                        }

                    }
                }
            }

            return civilizationFormationRecDatas;
        }

        private void OnmCustomFormationRecChange(Core.Net.RecordMode mode, Core.Net.Record<CustomFormationRecData> record,
            CustomFormationRecData item, int row)
        {
            // Only removals rebuild the list here; add and update notifications from the record
            // are ignored.
            if (mode == Core.Net.RecordMode.REMOVE)
            {
                FreshPanel();
            }
        }

        private void OnArmyViewChange(ObjectEvent oEvent)
        {
            if (oEvent.data != null)
            {
                // Event data holds the view mode in slot 0, the ArmyInfo in slot 1 and an index in
                // slot 2.
                Core.Net.ViewMode mode = (Core.Net.ViewMode)oEvent.data.GetInt(0);
                ArmyInfo armyInfo = oEvent.data.GetObject(1) as ArmyInfo;
                int index = oEvent.data.GetInt(2);

                if (mode == Core.Net.ViewMode.ADDVIEWOBJ || mode == Core.Net.ViewMode.UPDATEVIEWOBJ)
                {
                    // An added or updated army whose UID equals the one returned by
                    // RequestAddGeneral ends the pending load. The same reset as LoadingTimer
                    // runs, and the timeout timer is destroyed.
                    if (armyInfo != null && mLoadingCustomFormationRecData != null && !string.IsNullOrEmpty(armyInfo.strUID) && armyInfo.strUID == mLoadingArmyUID)
                    {
                        //找到了队伍 隐藏Loading
                        mLoadingArmyUID = string.Empty;
                        mLoadingCustomFormationRecData = null;
                        SetLoadingShowState(false);

                        if (Helper.Timer.IsHaveTimer(mLoadingTimer))
                        {
                            Helper.Timer.DestroyTimer(mLoadingTimer);
                        }
                    }

                }

                // The list is rebuilt on every army view event with data, so city names and
                // loading flags follow army changes.
                FreshPanel();
            }
        }

        public override void OnHide()
        {
            base.OnHide();

        }



        public override void OnDestroy()
        {
            //删除计时器
            if (Helper.Timer.IsHaveTimer(mLoadingTimer))
            {
                Helper.Timer.DestroyTimer(mLoadingTimer);
            }

            if (mClose != null)
            {
                mClose.onClick.RemoveListener(OnClosePanle);
                mClose = null;
            }

            if (mDeleteArmy != null)
            {
                mDeleteArmy.onValueChanged.RemoveListener(OnDeleteArmy);
                mDeleteArmy = null;
            }

            if (mAutoRecruitWhenLoadArmy != null)
            {
                mAutoRecruitWhenLoadArmy.onValueChanged.RemoveListener(OnAutoRecruitToggleValueChange);
                mAutoRecruitWhenLoadArmy = null;
            }

            if (loopVertical != null)
            {
                loopVertical.RemoveEventListener(UIEventDefine.UIEVENT_ARMYFOMATION_QUERYARMYINFO, QueryArmyInfoHandler);
                // Cells are cleared after the listener is removed, so the row event no longer
                // reaches this panel.
                loopVertical.ClearCells();
            }

            if (mCustomFormationRec != null)
            {
                mCustomFormationRec.UnRegistCallback(OnmCustomFormationRecChange);
                mCustomFormationRec = null;
            }


            //删除ArmyInfoDataView监听
            API.Event.Remove(EventDefine.ArmyInfoDataView_Change, OnArmyViewChange);

            mTextFormationInfo = null;

            // Stops the per-frame OnUpdate registered in OnStart.
            API.UpdateFrame.Remove(this);
            base.OnDestroy();
        }

        private void OnUpdate(BubbleEventBase bEvent)
        {
            // In delete mode the text is the red UIFormation51 string. Otherwise the full row list
            // is rebuilt each frame only to count it: green UIFormation50 when at least one row
            // exists, red UIFormation52 when none does.
            if (bDeleteArmy)
            {
                if (mTextFormationInfo != null)
                {
                    mTextFormationInfo.text = API.Text.GetUIString("StaticsFontColorRed", API.Text.GetUIString("UIFormation51"));
                }
            }
            else
            {
                if (mTextFormationInfo != null)
                {
                    List<ArmyItemCellData> formationData = GetSaveFormationInfo();
                    if (formationData != null && formationData.Count > 0)
                    {
                        mTextFormationInfo.text = API.Text.GetUIString("StaticsFontColorGreen", API.Text.GetUIString("UIFormation50"));
                    }
                    else
                    {
                        mTextFormationInfo.text = API.Text.GetUIString("StaticsFontColorRed", API.Text.GetUIString("UIFormation52"));
                    }
                }
            }
        }

        private void OnClosePanle()
        {
            // The panel does not close itself; it dispatches a close event for whatever listens to
            // it.
            DispatchEvent(new UIEvent(UIEventDefine.UIEVENT_ARMYFOMATION_CLOSESAVEARMYPANEL, null));
        }

        private void OnDeleteArmy(CToggle toggle)
        {
            if (toggle != null)
            {
                // bDeleteArmy decides whether a row tap deletes or loads. The batch-load toggle's
                // parent is hidden while delete mode is on and shown again when it is turned off.
                bDeleteArmy = toggle.isOn;

                if (mBatchLoadArmy != null && mBatchLoadArmy.transform.parent != null)
                {
                    mBatchLoadArmy.transform.parent.gameObject.SetActive(!toggle.isOn);
                }
            }

        }

        private void OnAutoRecruitToggleValueChange(CToggle toggle)
        {
            if (toggle != null)
            {
                // The choice is stored in API.Setting, so OnStart restores it the next time the
                // panel is built.
                API.Setting.AutoRecruitWhenLoadArmy = toggle.isOn;
            }
        }

        private void OnBatchLoadArmy(CToggle toggle)
        {
            if (toggle != null)
            {
                // The setting also decides, in QueryArmyInfoHandler, whether the panel stays open
                // after a load.
                API.Setting.BatchLoadArmy = toggle.isOn;
            }

            if (mDeleteArmy != null)
            {
                //BatchLoad 与删除冲突需要关闭
                mDeleteArmy.isOn = false;
            }
        }


        /// <summary>
        /// City UID passed to OnShow; rows whose army is in this city are shown in green.
        /// </summary>
        private String mStrCityUID = string.Empty;
        /// <summary>
        /// Army UID returned by RequestAddGeneral; OnArmyViewChange waits for an army with this
        /// UID.
        /// </summary>
        private String mLoadingArmyUID = string.Empty;//被加载的队伍


        private CustomFormationRec mCustomFormationRec = null;
        /// <summary>
        /// Non-null while a load is pending; the matching row is flagged as loading and the overlay
        /// is shown.
        /// </summary>
        private CustomFormationRecData mLoadingCustomFormationRecData = null;//被加载的队列
        private long mLastLoadingTimeStamp = 0;
        private const float WAITINGFORLOADINGSEC = 2.4f;
        /// <summary>
        /// Mirrors the delete toggle.
        /// </summary>
        private bool bDeleteArmy = false;

        private void QueryArmyInfoHandler(BubbleEventBase bEvent)
        {
            // A new tap cancels any earlier load timeout before handling the row.
            if (Helper.Timer.IsHaveTimer(mLoadingTimer))
            {
                Helper.Timer.DestroyTimer(mLoadingTimer);
            }

            mLastLoadingTimeStamp = API.GameTime.GetServerTimestamp;
            var mEvent = bEvent as UIEvent;
            if (mEvent != null && mEvent.data != null)
            {
                // Slot 3 holds the row's record index. It selects the cell and is forwarded in the
                // message box data so OnSureDeleteArmy reads the same slot.
                int index = mEvent.data.GetInt(3);
                if (loopVertical != null)
                {
                    loopVertical.SelectedIndex = index;
                    loopVertical.RefreshCells();
                }

                //队伍删除
                if (bDeleteArmy)
                {
                    API.CommonUI.ShowMsgBox(API.Text.GetUIString("UIFormation49"), MessageBoxType.OK_CANCEL, OnSureDeleteArmy, mEvent.data
              , OnCancel, null, string.Empty, string.Empty, string.Empty, false);
                }
                else
                {
                    // An index past the end of Data is ignored.
                    if (mCustomFormationRec != null && mCustomFormationRec.Data.Count > index)
                    {
                        CustomFormationRecData formationRecData = mCustomFormationRec.Data[index];
                        if (formationRecData != null)
                        {

                            // This is set before FreshPanel so the chosen row is rebuilt with its
                            // loading flag.
                            mLoadingCustomFormationRecData = formationRecData;
                            //刷新界面显示Loding效果
                            FreshPanel();

                            VarStore varStore = VarStore.CreateVarStore();
                            varStore.AddString(formationRecData.UID);
                            if (API.UIService.StateRunning<FormationService>())
                            {
                                int index_ = 0;
                                // RequestAddGeneral returns the army UID and fills index_. The
                                // panel closes when index_ is 1 or less, no UID came back, or
                                // batch load is off. For example, with index_ 3, a UID and batch
                                // load on, it stays open and shows the overlay.
                                mLoadingArmyUID = API.UIService.Get<FormationService>().RequestAddGeneral(formationRecData, ref index_);
                                //自动关闭界面
                                if (index_ <= 1
                                    || (string.IsNullOrEmpty(mLoadingArmyUID)) || !API.Setting.BatchLoadArmy)
                                {
                                    API.UIService.Close<SaveArmyPanelService>();
                                    return;
                                }
                            }
                            // When FormationService is not running, the close check is skipped and
                            // the panel goes straight to the loading state.
                            SetLoadingShowState(true);

                            //没有找到队伍 bing 启动计时器
                            if (Helper.Timer.IsHaveTimer(mLoadingTimer))
                            {
                                Helper.Timer.DestroyTimer(mLoadingTimer);
                            }
                            //计时器
                            Helper.Timer.CreateNormalTimer(mLoadingTimer, 2.5f, this.LoadingTimer, null);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// This key names the timer in every create, check and destroy call, so all of them refer
        /// to the same timer.
        /// </summary>
        private String mLoadingTimer = "LoadingArmyTimer111";

        private void LoadingTimer(VarStore var)
        {
            // On timeout, the pending UID and formation are cleared so no row stays flagged as
            // loading, and the list is rebuilt without the flag.
            mLoadingArmyUID = string.Empty;
            mLoadingCustomFormationRecData = null;
            SetLoadingShowState(false);
            FreshPanel();
            Helper.Timer.DestroyTimer(mLoadingTimer);
        }

        private void OnSureDeleteArmy(VarStore var)
        {
            // The index is read again from slot 3 of the data that came through the message box.
            // An index past the end of Data sends nothing.
            int index = var.GetInt(3);
            if (mCustomFormationRec != null && mCustomFormationRec.Data.Count > index)
            {
                CustomFormationRecData formationRecData = mCustomFormationRec.Data[index];
                if (formationRecData != null)
                {
                    VarStore data = VarStore.CreateVarStore();
                    // The message carries the integer 2 followed by the formation UID; the list
                    // updates when the record later reports the removal.
                    data.AddInt(2);
                    data.AddString(formationRecData.UID);
                    //删除队列
                    Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_FORMATION_ARYM, data);
                }
            }
        }

        /// <summary>
        /// Cancelling sends nothing; the tapped row stays selected.
        /// </summary>
        private void OnCancel(VarStore var)
        {
        }

    }



    /// <summary>
    /// Drag logic for general cards in a scroll list; IsBeginDrag lets any object start a drag.
    /// </summary>
    public class ScrollDragCardLogic : ScrollDragBaseLogic
    {
        protected override bool IsBeginDrag(GameObject dragObj)
        {
            return true;
        }

        protected override void DragBeginInit(GameObject cloneObj)
        {
            if (data != null)
            {
                // WearyValue falls back to 0 when the config string does not parse.
                int nValue = (API.StringHelper.IntParse(API.Text.GetGameConfigString("WearyValue"), 0));

                General general = data as General;
                if (general != null)
                {
                    String log = API.StringHelper.StringBuilder("DragBeginInit===" , general.strID);
                    LogHelper.Log(log);
                }
                // The clone reuses its HeroItem or gets a new one, and it is initialised even when
                // data is not a General, before that case returns.
                mHeroItem = cloneObj.GetComponent<HeroItem>();
                if (mHeroItem == null)
                {
                    mHeroItem = cloneObj.AddComponent<HeroItem>();
                }
                mHeroItem.Init();

                if (general == null)
                {
                    LogHelper.LogWarning("General is NULL");
                    return;
                }

                Transform tfSliderPhyPower = mHeroItem.transform.Find("SliderPhyPower");
                if (tfSliderPhyPower != null)
                {
                    tfSliderPhyPower.gameObject.SetActive(false);
                }

                // The UID is kept so OnDrop can look up the current general from
                // GeneralInfoService.
                strUID = general.strUID;
                mHeroItem.SetData(general, true);

                // Status priority: being in an army first, then a hurt time later than server
                // time, then stamina at or below WearyValue. For example, stamina 10 with
                // WearyValue 20, no army and no injury shows ArmyStaticStatus2.
                if (!string.IsNullOrEmpty(general.strArmyID))
                {
                    mHeroItem.SetTextGeneralState(API.Text.GetUIString("UIFormation3"));
                }
                else if (general.lHurtTime > API.GameTime.GetServerTimestamp)
                {
                    mHeroItem.SetTextGeneralState(API.Text.GetUIString("ArmyStaticStatus3"));
                }
                else if (general.nStamina <= nValue)
                {
                    mHeroItem.SetTextGeneralState(API.Text.GetUIString("ArmyStaticStatus2"));
                }
                else
                {
                    mHeroItem.SetTextGeneralState(string.Empty);
                }
            }

        }

        public override void OnBeginDrag(Transform parent, GameObject dragObj)
        {
            base.OnBeginDrag(parent, dragObj);
        }

        public override void OnEndDrag(DropHandler dropHandler)
        {
            //当Drag没有命中DropHandler需要回收clone
            if (cloneObj != null && scrollRectPool != null)
            {
                // A drag that ends without a drop returns the clone to the pool and forgets it.
                scrollRectPool.ReturnObjectToPool(cloneObj.GetComponent<PoolObject>());
                cloneObj = null;
            }
        }


        public override void OnDrop(DropHandler dropHandler)
        {
            //屏蔽掉在ScrollBackDrop上的Drop
            if (dropHandler is ScrollBackDrop)
            {
                return;
            }

            if (dropHandler != null && dropHandler.Logic != null && dropHandler.Logic is GeneralCardDragLogic)
            {

                GeneralCardDragLogic card = dropHandler.Logic as GeneralCardDragLogic;
                //把克隆的对象还原到general表里
                if (card != null && card.general != null && dropHandler.transform.childCount > 0 && scrollRectPool != null && cloneObj != null)
                {
                    scrollRectPool.ReturnObjectToPool(cloneObj.GetComponent<PoolObject>());
                }

                if (card != null && cloneObj != null)
                {
                    GeneralInfoService mGeneralInfoService = API.DataService.Get<GeneralInfoService>();

                    if (mGeneralInfoService != null)
                    {
                        // The card receives the current general looked up by strUID, not the
                        // dragged data, together with the clone's transform, and then handles the
                        // drop itself.
                        General general = mGeneralInfoService.GetGeneralByUID(strUID);
                        if (general != null)
                        {
                            card.general = general;
                            card.transform = cloneObj.transform;
                            card.OnDrop(dropHandler);

                        }
                    }

                }
            }
            else
            {
                // Any target that is not a GeneralCardDragLogic only logs this warning.
                LogHelper.LogWarning("ScrollDragCardLogic::OnDrop Failed.");
            }
        }

        private HeroItem mHeroItem = null;
        private String strUID = string.Empty;
    }
}
