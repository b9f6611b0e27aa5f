/*
 * Panel that lists alliance log entries in a looping scroll view. OnStart wires the close button
 * and sets AllianceLogLoopScrollItem as the cell class. ShowLogList then copies the entries out of
 * a DictionaryEx by index and refills the scroll. Closing is requested by dispatching
 * UIEVENT_CLOSE rather than by hiding the panel directly.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Core;
using Civilization.Core.Var;
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.GameLogic.Define;
using Civilization.Lanuch.Utils;
using System.Collections.Generic;
using Civilization.GameLogic.Service;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.UI
{
    public class AllianceBuildLogPanel : Core.Interface.IPanel
    {
        private LoopScrollRect mScroll = null;
        private Button mbtnClose = null;

        public AllianceBuildLogPanel()
            : base("AllianceBuildLogPanel", true)
        { }

        public override void OnStart()
        {
            mbtnClose = this.GetChild<Button>("UIFrame/btnClose");
            mbtnClose.onClick.AddListener(OnClickBtnCloseHandler);

            mScroll = this.GetChild<LoopScrollRect>("Log/Scroll");
            mScroll.SetCellClass<AllianceLogLoopScrollItem>();
            mScroll.SelectedIndex = 0;
        }

        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow();
        }

        public void ShowLogList(DictionaryEx<string, AllianceLogData> logList)
        {
            // A null list leaves the scroll showing whatever it held before.
            if (logList != null)
            {
                List<AllianceLogData> bList = new List<AllianceLogData>();
                // Values are read by index up to the mList count, so the rows follow the order of
                // mList.
                for (int i = 0; i < logList.mList.Count; i++)
                {
                    bList.Add(logList.GetValue(i));
                }

                mScroll.SetObjectsToFill(new System.Collections.ArrayList(bList));
                mScroll.RefreshCells();
            }
        }

        public override void OnHide()
        {
            base.OnHide();

        }

        public override void OnDestroy()
        {
            #region 调用父类OnDestroy之前，释放本脚本所绑定或创建的资源

            if (mbtnClose != null)
            {
                mbtnClose.onClick.RemoveListener(OnClickBtnCloseHandler);
                mbtnClose = null;
            }

            #endregion
            base.OnDestroy();
        }

        private void OnClickBtnCloseHandler()
        {
            // The close request goes out as an event, and whoever handles UIEVENT_CLOSE performs
            // the actual close.
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }
    }
}
