/*
 * Assigns a guild position to one player, whose name comes in slot 0 of the show store. On show
 * the panel dispatches a request for position info. The reply is expected through
 * OnPositionCombineInfos, which fills the scroll list with PostionCombinCell rows. Clicking a row
 * bubbles ON_CLICK_ASSIGN_POS for a vacant position or ON_CLICK_REPLACE_POS for a held one. The
 * matching handler builds the request, asks for confirmation, and dispatches SEND_CSMSG_ALLIANCE
 * only on OK.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Core.Interface;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Define;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Core.Event;
using Civilization.Lanuch.Serializer;
using Civilization.Core.Var;
using static Civilization.GameLogic.Service.AllianceAssignService;

namespace Civilization.GameLogic.UI
{
    public class AllianceAssign : IPanel
    {
        private Button mbtnClose;
        private LoopScrollRect mRect;

        /// <summary>
        /// 1001 carries a CS_SUB_MSG request up to whatever listens on this panel; 1002 and 1003
        /// bubble from cells to the scroll rect's listeners.
        /// </summary>
        public const int SEND_CSMSG_ALLIANCE = 1001;
        public const int ON_CLICK_REPLACE_POS = 1002;
        public const int ON_CLICK_ASSIGN_POS = 1003;

        /// <summary>
        /// Player being assigned. It is read in OnShow and used in every request and prompt.
        /// </summary>
        private string mPlayerName;

        public AllianceAssign(): base("AllianceAssign", true)
        {

        }

        public override void OnStart()
        {
            mbtnClose = GetChild<Button>("UIFrame/btnClose");
            if (mbtnClose != null)
            {
                mbtnClose.onClick.AddListener(OnClickBtnCloseHandler);
            }

            mRect = GetChild<LoopScrollRect>("Positions/Scroll");
            if (mRect != null)
            {
                // Cells are created as PostionCombinCell, and their bubbled click events are
                // handled here; OnDestroy removes both listeners.
                mRect.SetCellClass<PostionCombinCell>();
                mRect.AddEventListener(ON_CLICK_REPLACE_POS, OnClickReplacePos);
                mRect.AddEventListener(ON_CLICK_ASSIGN_POS, OnClickAssignPos);
            }
        }

        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow(varStore);

            // A null name stops before the query, so the list keeps its earlier contents.
            mPlayerName = varStore.GetWideStr(0);

            if (mPlayerName == null)
            {
                return;
            }

            OnQueryPosAssignInfo();
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        public override void OnDestroy()
        {
            if (mbtnClose != null)
            {
                mbtnClose.onClick.RemoveListener(OnClickBtnCloseHandler);
                mbtnClose = null;
            }

            if (mRect != null)
            {
                mRect.ClearCells(false);
                mRect.RemoveEventListener(ON_CLICK_REPLACE_POS, OnClickReplacePos);
                mRect.RemoveEventListener(ON_CLICK_ASSIGN_POS, OnClickAssignPos);
            }


            base.OnDestroy();
        }

        /// <summary>
        /// The store holds only the sub-message ID. The panel dispatches it rather than sending it,
        /// and a listener on SEND_CSMSG_ALLIANCE does the sending.
        /// </summary>
        private void OnQueryPosAssignInfo()
        {
            VarStore sendVar = VarStore.CreateVarStore();
            sendVar.AddInt((int)Service.AllianceService.CS_SUB_MSG.CS_GUILD_REQUEST_POS_ASSIGN_INFO);
            DispatchEvent(new UIEvent(SEND_CSMSG_ALLIANCE, sendVar));
        }

        /// <summary>
        /// Cell data slot 0 is the position ID. The request is built at once but dispatched only
        /// from the OK callback, so Cancel drops it.
        /// </summary>
        private void OnClickAssignPos(BubbleEventBase bEvent)
        {
            UIEvent uiEvt = bEvent as UIEvent;
            if(uiEvt != null && uiEvt.data != null)
            {
                int nPosId = uiEvt.data.GetInt(0);
                VarStore postData = VarStore.CreateVarStore();
                // Request layout: sub-message, player name, position ID.
                postData.AddInt((int)Service.AllianceService.CS_SUB_MSG.CS_GUILD_ASSIGN_POS);
                postData.AddWideStr(mPlayerName);
                postData.AddInt(nPosId);
                string strContent = API.Text.GetUIString("AllianceAssign003", mPlayerName);
                API.CommonUI.ShowMsgBox(strContent, MessageBoxType.OK_CANCEL, (VarStore store) =>
                {
                    DispatchEvent(new UIEvent(SEND_CSMSG_ALLIANCE, postData));

                });
            }
        }

        /// <summary>
        /// Cell data holds the current holder in slot 0 and the position ID in slot 1. The request
        /// is laid out as sub-message, current holder, incoming player, position ID.
        /// </summary>
        private void OnClickReplacePos(BubbleEventBase bEvent)
        {
            UIEvent uiEvt = bEvent as UIEvent;
            if (uiEvt != null && uiEvt.data != null)
            {
                string curPlayerName = uiEvt.data.GetWideStr(0);
                int nPosId = uiEvt.data.GetInt(1);
                VarStore postData = VarStore.CreateVarStore();
                postData.AddInt((int)Service.AllianceService.CS_SUB_MSG.CS_GUILD_REPLACE_POS);

                postData.AddWideStr(curPlayerName);
                postData.AddWideStr(mPlayerName);
                postData.AddInt(nPosId);

                string strContent = API.Text.GetUIString("AllianceAssign004", curPlayerName, mPlayerName);
                API.CommonUI.ShowMsgBox(strContent, MessageBoxType.OK_CANCEL, (VarStore store) =>
                {
                    DispatchEvent(new UIEvent(SEND_CSMSG_ALLIANCE, postData));

                });
            }
        }

        /// <summary>
        /// Receives the position info reply, replaces the list data and rebuilds the visible cells;
        /// it does nothing if OnStart found no scroll rect.
        /// </summary>
        public void OnPositionCombineInfos(ArrayList infos)
        {
            if(mRect != null)
            {
                mRect.SetObjectsToFill(infos);
                mRect.RefillCells();
            }

        }

        private void OnClickBtnCloseHandler()
        {
            DispatchEvent(new UIEvent((int)UIClickEventType.ClosePanel));
        }

        public class PostionCombinCell : ScrollCellBase
        {
            private PostionCombineInfo mPositonInfo;
            private Button mButton;
            private CText mPositionName;
            private CText mPlayerName;
            public PostionCombinCell()
            {

            }

            public override void Init()
            {
                mButton = GetChild<Button>("Button");
                if(mButton != null)
                {
                    mButton.onClick.AddListener(OnClickGroupName);
                }

                mPositionName = GetChild<CText>("PositionName/Text");
                mPlayerName = GetChild<CText>("PlayerName/Text");
            }

            /// <summary>
            /// The position name is converted only while AllianceService runs, and otherwise keeps
            /// its prior text. An empty holder name shows the AllianceAssign002 string.
            /// </summary>
            public override void SetData(object value)
            {
                mPositonInfo = value as PostionCombineInfo;
                if(mPositonInfo == null)
                {
                    return;
                }
                if (mPositionName != null && API.DataService.StateRunning<AllianceService>())
                {
                    mPositionName.text = API.DataService.Get<AllianceService>().ConvertGuildPos(mPositonInfo.PositionName);
                }
                if (mPlayerName != null)
                {
                    if (!string.IsNullOrEmpty(mPositonInfo.PlayerName))
                    {
                        mPlayerName.text = mPositonInfo.PlayerName;
                    }
                    else
                    {
                        mPlayerName.text = API.Text.GetUIString("AllianceAssign002");
                    }
                }
            }

            /// <summary>
            /// Unhooks the click listener added in Init and drops the control references.
            /// </summary>
            public override void Destroy()
            {
                if (mButton != null)
                {
                    mButton.onClick.RemoveListener(OnClickGroupName);
                    mButton = null;
                }
                mPositionName = null;
                mPlayerName = null;
            }

            /// <summary>
            /// An empty PlayerName marks a vacant position and sends only its ID as an assign
            /// click. Otherwise the name and then the ID go out as a replace click, matching the
            /// slots the panel handlers read.
            /// </summary>
            private void OnClickGroupName()
            {
                if(mPositonInfo != null)
                {
                    VarStore postData = VarStore.CreateVarStore();
                    if (string.IsNullOrEmpty(mPositonInfo.PlayerName))
                    {
                        postData.AddInt(mPositonInfo.PositionID);
                        DispatchEvent(new UIEvent(ON_CLICK_ASSIGN_POS, postData));
                    }else
                    {
                        postData.AddWideStr(mPositonInfo.PlayerName);
                        postData.AddInt(mPositonInfo.PositionID);
                        DispatchEvent(new UIEvent(ON_CLICK_REPLACE_POS, postData));
                    }
                }
            }
        }
    }
}
