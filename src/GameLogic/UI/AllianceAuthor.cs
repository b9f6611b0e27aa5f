/*
 * Runs the alliance panel where members view and edit the alliance's positions and the permissions
 * each position grants. When the panel is shown, it fills the permission list from the priority
 * config and asks for the position list. Server answers come back through the public methods,
 * which fill the two scroll lists or ask again. Picking a position makes it the current
 * mPositionInfo and requests its rights. Permission toggles collect their IDs in mPrivModifyList
 * until confirm sends them. Each outbound request is a UIEvent ON_SEND_CUSMSG whose VarStore
 * starts with an AllianceService sub-message code.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Interface;
using Civilization.Core.Timer;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Service;
using Civilization.Lanuch.Serializer;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Panel state is held in fields resolved once in OnStart. mPositionInfo (the selected
    /// position) and mPrivModifyList (pending toggles) are what later button handlers act on.
    /// </summary>
    public class AllianceAuthor : IPanel
    {
        /// <summary>
        /// Row data for one position. Type also picks the row background state in
        /// PositionCell.SetData. For TYPE_DEFALT rows, Name is overwritten in InsertPositionItems
        /// with localized config text.
        /// </summary>
        public class PositionCellInfo
        {
            /// <summary>
            /// TYPE_CUSTOME is the only type for which SetDeleteBtnState shows the delete button.
            /// </summary>
            public const int TYPE_DEFALT = 0;
            public const int TYPE_CUSTOME = 1;
            private int mType;
            private int mID;
            public string Name;
            public string PlayerName;
            /// <summary>
            /// Set to true only on the first element by InsertPositionItems. It is never reset on
            /// later elements.
            /// </summary>
            public bool bFirst;

            public PositionCellInfo(int id, string name, int type, string playerName)
            {
                mID = id;
                Name = name;
                mType = type;
                PlayerName = playerName;
            }

            public int Type
            {
                get { return mType; }
            }

            public int ID
            {
                get { return mID; }
            }
        }

        /// <summary>
        /// Adds UI state to a config record. OnResponsePrivRight and RestorePrivDefault change
        /// instances in place, and RefreshCells then redraws them. The list is never rebuilt.
        /// </summary>
        private class PriorityCellInfo : PriorityConfInfo
        {
            public bool Interactable;
            public bool IsOn;

            /// <summary>
            /// The values passed in are only the first state. InsertPriorityItems passes
            /// false/false, so every toggle starts off and disabled until the first rights
            /// response.
            /// </summary>
            public PriorityCellInfo(PriorityConfInfo info, bool interactable, bool isOn) : base(info)
            {
                Interactable = interactable;
                IsOn = isOn;
            }
        }

        /// <summary>
        /// 1001 and 1002 are raised by the nested cells and caught through listeners on the scroll
        /// rects. ON_SEND_CUSMSG is public because it leaves the panel.
        /// </summary>
        private const int ON_PRIORITY_CHANGE = 1001;
        private const int ON_CLICK_POSITION = 1002;
        public const int ON_SEND_CUSMSG = 2001;
        private Button mbtnClose;
        private LoopScrollRect mPriorityRect;
        private LoopScrollRect mPositionRect;
        private CInputField mInputCreatName;
        private GameObject mobjCreatPanel;
        private Button mbtnOpenCreate;
        private Button mbtnConfirmCreate;
        private Button mbtnCloseCreate;
        private Button mbtnDelete;
        private Button mbtnRestorePriv;
        private Button mbtnConfirmPriv;
        private PositionCellInfo mPositionInfo;
        private PositionConfSerializer mPositionConfSerial;

        /// <summary>
        /// Holds permission IDs the user has flipped since the last rights response. Flipping an ID
        /// twice removes it, so only IDs flipped an odd number of times stay.
        /// </summary>
        private List<int> mPrivModifyList = new List<int>();
        private RawImage mBg;
        private RawImage mMask;
        
        public AllianceAuthor() : base("AllianceAuthor", true)
        {
        }
        /// <summary>
        /// Controls are found by hierarchy path. Bg and Mask are optional. The buttons, the input
        /// field and the scroll rects are used without null checks. BindCallBack runs last because
        /// it needs both scroll rects already resolved.
        /// </summary>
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

            mbtnClose = GetChild<Button>("UIFrame/btnClose");
            mbtnClose.onClick.AddListener(OnClickBtnCloseHandler);
            mPriorityRect = GetChild<LoopScrollRect>("Authorization/Scroll");
            mPositionRect = GetChild<LoopScrollRect>("OfficialPosition/Scroll");
            mInputCreatName = GetChild<CInputField>("CreatPosition/Input");
            mInputCreatName.onValueChanged.AddListener(OnChangeCreatName);
            mobjCreatPanel = GetChild("CreatPosition");
            mbtnOpenCreate = GetChild<Button>("OfficialPosition/BtnCustomize");
            mbtnOpenCreate.onClick.AddListener(OnClickBtnCreatHandler);
            mbtnCloseCreate = GetChild<Button>("CreatPosition/BtnClose");
            mbtnCloseCreate.onClick.AddListener(OnClickCreatClose);
            mbtnConfirmCreate = GetChild<Button>("CreatPosition/BtnSure");
            mbtnConfirmCreate.onClick.AddListener(OnClickCreatSure);
            mbtnDelete = GetChild<Button>("OfficialPosition/BtnDelete");
            mbtnDelete.onClick.AddListener(OnClickBtnDelete);
            mbtnRestorePriv = GetChild<Button>("Authorization/BtnRestore");
            mbtnRestorePriv.onClick.AddListener(OnClickBtnRestorePriv);
            mbtnConfirmPriv = GetChild<Button>("Authorization/BtnConfirm");
            mbtnConfirmPriv.onClick.AddListener(OnClickBtnConfirmPriv);
            BindCallBack();
        }

        /// <summary>
        /// The position serializer is fetched here before any request is sent. InsertPositionItems
        /// and OnResponsePrivRight read it when the answers arrive. The position list stays as it
        /// was until the InsertPositionItems reply.
        /// </summary>
        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow(varStore);
            mPositionConfSerial = API.Serial.GetSerializer<PositionConfSerializer>();
            InsertPriorityItems();
            OnRequestPosInfo();
        }

        /// <summary>
        /// Length is measured with GetStrLength, which may weigh characters differently from
        /// string.Length. The trim uses string.Length and drops one trailing character per call.
        /// For example, a 17th unit typed onto 16 is removed, which brings the count back to 16.
        /// </summary>
        private void OnChangeCreatName(string arg0)
        {
            int length = API.UITools.GetStrLength(mInputCreatName.text);
            if (length > 16)
            {
                mInputCreatName.text = mInputCreatName.text.Remove(mInputCreatName.text.Length - 1);
            }
        }
        public override void OnHide()
        {
            base.OnHide();
        }

        /// <summary>
        /// Every listener added in OnStart and BindCallBack is removed before its reference is
        /// nulled. Each step is null-checked, so destroying after a partial OnStart does not throw.
        /// Cells are cleared before the rects are released.
        /// </summary>
        public override void OnDestroy()
        {
            if (mInputCreatName != null)
            {
                mInputCreatName.onValueChanged.RemoveListener(OnChangeCreatName);
                mInputCreatName = null;
            }

            if (mbtnClose != null)
            {
                mbtnClose.onClick.RemoveListener(OnClickBtnCloseHandler);
                mbtnClose = null;
            }

            if (mbtnOpenCreate != null)
            {
                mbtnOpenCreate.onClick.RemoveListener(OnClickBtnCreatHandler);
                mbtnOpenCreate = null;
            }

            if (mbtnCloseCreate != null)
            {
                mbtnCloseCreate.onClick.RemoveListener(OnClickCreatClose);
                mbtnCloseCreate = null;
            }

            if (mbtnConfirmCreate != null)
            {
                mbtnConfirmCreate.onClick.RemoveListener(OnClickCreatSure);
                mbtnConfirmCreate = null;
            }

            if (mbtnDelete != null)
            {
                mbtnDelete.onClick.RemoveListener(OnClickBtnDelete);
                mbtnDelete = null;
            }

            if (mbtnRestorePriv != null)
            {
                mbtnRestorePriv.onClick.RemoveListener(OnClickBtnRestorePriv);
                mbtnRestorePriv = null;
            }

            if (mbtnConfirmPriv != null)
            {
                mbtnConfirmPriv.onClick.RemoveListener(OnClickBtnConfirmPriv);
                mbtnConfirmPriv = null;
            }

            if (mPriorityRect != null)
            {
                mPriorityRect.RemoveEventListener(ON_PRIORITY_CHANGE, OnPriorityChange);
                mPriorityRect.ClearCells(false);
                mPriorityRect = null;
            }

            if (mPositionRect != null)
            {
                mPositionRect.RemoveEventListener(ON_CLICK_POSITION, OnClickPosition);
                mPositionRect.ClearCells(false);
                mPositionRect = null;
            }

            if (mPositionConfSerial != null)
            {
                mPositionConfSerial = null;
            }

            mPositionInfo = null;
            base.OnDestroy();
        }

        /// <summary>
        /// The cell class must be set before any fill so the rects build PriorityCell and
        /// PositionCell rows. The listeners catch the events those cells dispatch.
        /// </summary>
        private void BindCallBack()
        {
            if (mPriorityRect != null)
            {
                mPriorityRect.SetCellClass<PriorityCell>();
                mPriorityRect.AddEventListener(ON_PRIORITY_CHANGE, OnPriorityChange);
                mPriorityRect.SelectedIndex = 0;
            }

            if (mPositionRect != null)
            {
                mPositionRect.SetCellClass<PositionCell>();
                mPositionRect.AddEventListener(ON_CLICK_POSITION, OnClickPosition);
                mPositionRect.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Builds one PriorityCellInfo per config entry, in config order, and refills from index 0.
        /// If there is no serializer, the list stays unfilled.
        /// </summary>
        private void InsertPriorityItems()
        {
            if (mPriorityRect != null)
            {
                PriorityConfSerializer serializer = API.Serial.GetSerializer<PriorityConfSerializer>();
                if (serializer != null)
                {
                    PriorityCellInfo[] priorities = new PriorityCellInfo[serializer.Prioritis.Length];
                    for (int i = 0; i < serializer.Prioritis.Length; i++)
                    {
                        priorities[i] = new PriorityCellInfo(serializer.Prioritis[i], false, false);
                    }

                    mPriorityRect.SetObjectsToFill(new ArrayList(priorities));
                    mPriorityRect.RefillCells(0);
                }
            }
        }

        /// <summary>
        /// A permission is on when its ID is in privRights. Position config then overrides this:
        /// locked IDs are forced off and chaos IDs forced on, and both are made non-interactive.
        /// Locked is checked first, so an ID in both ends up off. Example: privRights {3,5},
        /// PlivLocked {5}, PlivChaos {7} gives 3 on and editable, 5 off and fixed, 7 on and fixed,
        /// and all others off and editable. With no config for the position, every entry is
        /// editable.
        /// </summary>
        public void OnResponsePrivRight(int PositionId, List<int> privRights)
        {
            if (mPriorityRect != null && mPositionConfSerial != null)
            {
                PositionConfInfo positionConf = mPositionConfSerial.GetPositionConfInfoByID(PositionId);
                for (int i = 0; i < mPriorityRect.ObjectData.Count; i++)
                {
                    PriorityCellInfo priority = mPriorityRect.ObjectData[i] as PriorityCellInfo;

                    if (priority == null)
                    {
                        continue;
                    }

                    if (privRights.Contains(priority.PriorityID))
                    {
                        priority.IsOn = true;
                    }
                    else
                    {
                        priority.IsOn = false;
                    }

                    if (positionConf != null)
                    {
                        if (positionConf.PlivLocked.Contains(priority.PriorityID))
                        {
                            priority.Interactable = false;
                            priority.IsOn = false;
                        }
                        else if (positionConf.PlivChaos.Contains(priority.PriorityID))
                        {
                            priority.Interactable = false;
                            priority.IsOn = true;
                        }
                        else
                        {
                            priority.Interactable = true;
                        }
                    }
                    else
                    {
                        priority.Interactable = true;
                    }
                }

                // Redraws the existing cells in place. The toggle states come from the
                // PriorityCellInfo objects that were just changed.
                mPriorityRect.RefreshCells();
                // The list is cleared now and again 0.2 s later. If applying the new toggle states
                // in the refreshed cells raises ON_PRIORITY_CHANGE, those entries are dropped by
                // the second clear.
                Helper.Timer.CreateNormalTimer("OnPlayCompleteReverse", 0.2f, OnDelayClearModifyList, null);
                mPrivModifyList.Clear();
            }
        }

        /// <summary>
        /// Destroys the timer by the name it was created with, so each response clears the list
        /// only once more.
        /// </summary>
        void OnDelayClearModifyList(VarStore varStore)
        {
            mPrivModifyList.Clear();
            Helper.Timer.DestroyTimer("OnPlayCompleteReverse");
        }

        /// <summary>
        /// Resets the toggles locally to the position's config default; nothing is sent. Every
        /// entry is switched off, chaos entries are forced on and locked entries disabled. Example:
        /// chaos {7}, locked {5} leaves 7 on and fixed, 5 off and fixed, and the rest off. It needs
        /// a selected position and a config for it.
        /// </summary>
        private void RestorePrivDefault()
        {
            if (mPriorityRect != null && mPositionConfSerial != null && mPositionInfo != null)
            {
                PositionConfInfo positionConf = mPositionConfSerial.GetPositionConfInfoByID(mPositionInfo.ID);
                if (positionConf != null)
                {
                    for (int i = 0; i < mPriorityRect.ObjectData.Count; i++)
                    {
                        PriorityCellInfo priority = mPriorityRect.ObjectData[i] as PriorityCellInfo;
                        
                        if (priority == null)
                        {
                            continue;
                        }

                        priority.IsOn = false;
                        if (positionConf.PlivChaos.Contains(priority.PriorityID))
                        {
                            priority.IsOn = true;
                            priority.Interactable = false;
                        }

                        if (positionConf.PlivLocked.Contains(priority.PriorityID))
                        {
                            priority.Interactable = false;
                        }
                    }
                }
                mPriorityRect.RefreshCells();
            }
        }

        /// <summary>
        /// positions must be non-null, and mPositionConfSerial must already be set by OnShow. The
        /// first row becomes current, and its rights are requested before the list is refilled.
        /// With an empty array, the previous mPositionInfo is requested again, or nothing happens
        /// if there is none.
        /// </summary>
        public void InsertPositionItems(PositionCellInfo[] positions)
        {
            if (mPositionRect != null)
            {
                for (int i = 0; i < positions.Length; i++)
                {
                    if (i == 0)
                    {
                        positions[i].bFirst = true;
                    }

                    if (positions[i].Type == PositionCellInfo.TYPE_DEFALT)
                    {
                        PositionConfInfo conf = mPositionConfSerial.GetPositionConfInfoByID(positions[i].ID);
                        if (conf != null)
                        {
                            // Default positions show the localized config Desc instead of the name
                            // they arrived with.
                            positions[i].Name = API.Text.GetUIString(AllianceService.ConvertUIString(conf.Desc));
                        }
                    }
                }
                if (positions.Length > 0)
                {
                    mPositionInfo = positions[0];
                    mPositionRect.SelectedIndex = 0;
                }
                OnClickPosition(mPositionInfo);
                mPositionRect.SetObjectsToFill(new ArrayList(positions));
                mPositionRect.RefillCells(0);
            }
        }

        /// <summary>
        /// Moves the selection back to the top and asks for the whole position list. The reply goes
        /// through InsertPositionItems, which selects and requests row 0.
        /// </summary>
        private void OnPositionChange()
        {
            if (mPositionRect != null)
            {
                mPositionRect.SelectedIndex = 0;
                OnRequestPosInfo();
            }
        }

        /// <summary>
        /// The arguments are not used; the panel closes the create dialog and reloads the full list
        /// instead.
        /// </summary>
        public void OnCreatePos(int positonId, string name)
        {
            mobjCreatPanel.SetActive(false);
            OnPositionChange();
        }

        /// <summary>
        /// As with creation, the list is reloaded rather than trimmed locally, and the delete
        /// button state is then set again for row 0.
        /// </summary>
        public void OnDeletePos(int positionId)
        {
            mobjCreatPanel.SetActive(false);
            OnPositionChange();
        }

        /// <summary>
        /// Requests the current position's rights again, so the toggles take the server's state
        /// after a change. If nothing is selected, it does nothing.
        /// </summary>
        public void OnModifyPriv()
        {
            OnClickPosition(mPositionInfo);
        }

        /// <summary>
        /// Reads only the permission ID in slot 0; the bool in slot 1 is ignored. Example: toggling
        /// ID 4 on and then off adds and then removes it, so confirm sends nothing.
        /// </summary>
        private void OnPriorityChange(BubbleEventBase bEvent)
        {
            UIEvent evt = bEvent as UIEvent;
            if (evt != null && evt.data != null)
            {
                int priority = evt.data.GetInt(0);
                if (mPrivModifyList.Contains(priority))
                {
                    mPrivModifyList.Remove(priority);
                }
                else
                {
                    mPrivModifyList.Add(priority);
                }
            }
        }

        /// <summary>
        /// Slot 0 carries the row's PositionCellInfo and slot 1 its index. SelectedIndex is set
        /// before RefreshCells so each PositionCell.SetData draws its Selected gray state from the
        /// new index. ForceUpdateCanvases applies the layout change in the same frame.
        /// </summary>
        private void OnClickPosition(BubbleEventBase bEvent)
        {
            UIEvent evt = bEvent as UIEvent;
            if (evt != null && evt.data != null)
            {
                PositionCellInfo cellInfo = evt.data.GetObject(0) as PositionCellInfo;
                OnClickPosition(cellInfo);
                int index = evt.data.GetInt(1);
                mPositionRect.SelectedIndex = index;
                mPositionRect.RefreshCells();

                Canvas.ForceUpdateCanvases();
            }
        }

        /// <summary>
        /// Makes the row current, then sends [CS_GUILD_REQUEST_POS_RIGHT, positionId]. The answer
        /// comes back through OnResponsePrivRight. A null row changes nothing.
        /// </summary>
        private void OnClickPosition(PositionCellInfo cellInfo)
        {
            if (cellInfo != null)
            {
                mPositionInfo = cellInfo;
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddInt((int)AllianceService.CS_SUB_MSG.CS_GUILD_REQUEST_POS_RIGHT);
                varStore.AddInt(cellInfo.ID);
                DispatchEvent(new UIEvent(ON_SEND_CUSMSG, varStore));

                SetDeleteBtnState(cellInfo);
            }
        }

        /// <summary>
        /// Only custom positions can be deleted. Default ones hide the button.
        /// </summary>
        private void SetDeleteBtnState(PositionCellInfo positionInfo)
        {
            if (positionInfo.Type == PositionCellInfo.TYPE_CUSTOME)
            {
                mbtnDelete.gameObject.SetActive(true);
            }
            else
            {
                mbtnDelete.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// The request has a single int, the sub-message code. The answer comes back through
        /// InsertPositionItems.
        /// </summary>
        private void OnRequestPosInfo()
        {
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt((int)AllianceService.CS_SUB_MSG.CS_GUILD_REQUEST_POS_INFO);
            DispatchEvent(new UIEvent(ON_SEND_CUSMSG, varStore));
        }

        #region 点击按钮响应

        private void OnClickBtnCloseHandler()
        {
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }

        /// <summary>
        /// Opens an OK/Cancel box with ExecuteDelete as its callback. Nothing is sent from this
        /// handler itself.
        /// </summary>
        private void OnClickBtnDelete()
        {
            string strMsg = API.Text.GetUIString("AllianceAuthor009");
            API.CommonUI.ShowMsgBox(strMsg, MessageBoxType.OK_CANCEL, ExecuteDelete);
        }

        /// <summary>
        /// Deletes whichever position is current when the callback runs, sending
        /// [CS_GUILD_DELETE_POS, positionId].
        /// </summary>
        private void ExecuteDelete(VarStore varstore = null)
        {
            if (mPositionInfo != null)
            {
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddInt((int)AllianceService.CS_SUB_MSG.CS_GUILD_DELETE_POS);
                varStore.AddInt(mPositionInfo.ID);
                DispatchEvent(new UIEvent(ON_SEND_CUSMSG, varStore));
            }
        }

        /// <summary>
        /// A name that is empty, hits the word filter or contains ';' gets one shared error box and
        /// is not sent. Length is already capped by OnChangeCreatName. The name goes out as a wide
        /// string after the CS_GUILD_CREATE_POS code.
        /// </summary>
        private void OnClickCreatSure()
        {
            if (mInputCreatName != null)
            {
                string creatName = mInputCreatName.text;
                int length = creatName.Length;
                if (string.IsNullOrEmpty(creatName) || API.mFilterManager.IsContainFilterWords(creatName) || creatName.Contains(";"))
                {
                    API.CommonUI.ShowMsgBox(API.Text.GetUIString("AllianceAuthor0011"), MessageBoxType.OK);
                    return;
                }

                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddInt((int)AllianceService.CS_SUB_MSG.CS_GUILD_CREATE_POS);
                varStore.AddWideStr(creatName);
                DispatchEvent(new UIEvent(ON_SEND_CUSMSG, varStore));
            }
        }

        private void OnClickCreatClose()
        {
            mobjCreatPanel.SetActive(false);
        }

        /// <summary>
        /// The input is cleared each time the dialog opens, so a name from an earlier attempt is
        /// not resubmitted.
        /// </summary>
        private void OnClickBtnCreatHandler()
        {
            mobjCreatPanel.SetActive(true);
            mInputCreatName.text = string.Empty;
        }

        /// <summary>
        /// Only changes the local toggles; Confirm must still be pressed to send anything.
        /// </summary>
        private void OnClickBtnRestorePriv()
        {
            RestorePrivDefault();
        }

        /// <summary>
        /// The payload is [CS_GUILD_MODIFY_PRIV, positionId, count, id...], with IDs only and no
        /// on/off values. Example: position 5 with list {2,9} sends the ints code, 5, 2, 2, 9. With
        /// no pending toggles or no selection, nothing is sent.
        /// </summary>
        private void OnClickBtnConfirmPriv()
        {
            if (mPrivModifyList.Count > 0 && mPositionInfo != null)
            {
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddInt((int)AllianceService.CS_SUB_MSG.CS_GUILD_MODIFY_PRIV);
                varStore.AddInt(mPositionInfo.ID);
                varStore.AddInt(mPrivModifyList.Count);
                for (int i = 0; i < mPrivModifyList.Count; i++)
                {
                    varStore.AddInt(mPrivModifyList[i]);
                }
                DispatchEvent(new UIEvent(ON_SEND_CUSMSG, varStore));
            }
        }

        #endregion

        /// <summary>
        /// Draws one PriorityCellInfo as a toggle. A user flip bubbles ON_PRIORITY_CHANGE to the
        /// panel's listener on mPriorityRect.
        /// </summary>
        class PriorityCell : ScrollCellBase
        {
            private PriorityCellInfo mPriorityInfo;
            private CToggle mToggle;
            private CText mName;
            private CImage mCheckmark;
            private bool bInit;

            public override void Init()
            {
                mToggle = GetChild<CToggle>("CToggle");
                mToggle.onValueChanged.AddListener(OnToggleValueChange);
                mName = GetChild<CText>("CToggle/Label");
                mCheckmark = GetChild<CImage>("CToggle/Background/Checkmark");
                bInit = true;
            }

            public override void Destroy()
            {
                base.Destroy();
                if (mToggle != null)
                {
                    mToggle.onValueChanged.RemoveListener(OnToggleValueChange);
                    mToggle = null;
                }
            }

            public override void SetData(object value)
            {
                base.SetData(value);
                mPriorityInfo = value as PriorityCellInfo;
                if (mPriorityInfo == null)
                {
                    return;
                }
                // The label is written on every SetData so a reused cell shows its current
                // permission.
                if (mName != null)
                {
                    mName.text = API.Text.GetUIString(mPriorityInfo.Desc);
                    bInit = false;
                }
                if (mToggle != null)
                {
                    // Lock state comes only from Interactable: locked toggles get a grey
                    // checkmark. This path assumes mCheckmark was found whenever mToggle was.
                    mToggle.isOn = mPriorityInfo.IsOn;
                    mToggle.interactable = mPriorityInfo.Interactable;
                    mCheckmark.color = mPriorityInfo.Interactable ? Color.white : Color.grey;
                }
            }

            /// <summary>
            /// Sends [PriorityID, isOn]. The guard skips cells that have not been bound to data
            /// yet.
            /// </summary>
            private void OnToggleValueChange(CToggle toggle)
            {
                if (mPriorityInfo == null)
                {
                    return;
                }
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddInt(mPriorityInfo.PriorityID);
                varStore.AddBool(toggle.isOn);

                DispatchEvent(new UIEvent(ON_PRIORITY_CHANGE, varStore));
            }
        }

        /// <summary>
        /// Draws one position row. A click bubbles ON_CLICK_POSITION to the panel with the row data
        /// and the cell index.
        /// </summary>
        class PositionCell : ScrollCellBase
        {
            private PositionCellInfo mPositonInfo;
            private Button mBtnPos;
            private CStateImage mBg;
            private CText mName;

            private bool bInit;

            public override void Init()
            {
                mBtnPos = GetComponent<Button>();
                mBtnPos.onClick.AddListener(OnClickPos);
                mBg = GetChild<CStateImage>("Bg");
                mName = GetChild<CText>("Positon");
                bInit = true;
            }

            public override void Destroy()
            {
                mBg = null;
                mName = null;
                if (mBtnPos != null)
                {
                    mBtnPos.onClick.RemoveListener(OnClickPos);
                    mBtnPos = null;
                }
                base.Destroy();
            }

            /// <summary>
            /// Type (0 default, 1 custom) is used as the background state. The label is only
            /// rewritten while AllianceService is running; otherwise the text is left as it was.
            /// Selected greys the row the panel has marked as selected.
            /// </summary>
            public override void SetData(object value)
            {
                mPositonInfo = value as PositionCellInfo;
                if (mPositonInfo == null)
                {
                    return;
                }

                mBg.SetState(mPositonInfo.Type, false);
                if (API.DataService.StateRunning<AllianceService>())
                {
                    mName.text = API.DataService.Get<AllianceService>().ConvertGuildPos(mPositonInfo.Name);
                }


                mBg.SetGray(Selected);
            }

            /// <summary>
            /// index is the value the panel stores as mPositionRect.SelectedIndex, so it must match
            /// this cell's place in the filled list.
            /// </summary>
            private void OnClickPos()
            {
                if (mPositonInfo != null)
                {
                    VarStore varStore = VarStore.CreateVarStore();
                    varStore.AddObject(mPositonInfo);
                    varStore.AddInt(index);
                    DispatchEvent(new UIEvent(ON_CLICK_POSITION, varStore));
                }
            }
        }
    }
}
