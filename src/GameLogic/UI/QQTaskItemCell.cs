/*
 * A scroll-list cell for one DQQTaskInfo. SetData shows the localized task name and description
 * and disables the Go button while a guide is active. Pressing Go bubbles event
 * QQTaskItemCellClick with the cell's data, so the owning list, such as QQExitPanel, can act on
 * it.
 */
using Civilization.Core.Var;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// QQ任务条目
    /// </summary>
    public class QQTaskItemCell : ScrollCellBase
    {
        /// <summary>
        /// Event ID shared with listeners such as QQExitPanel, which registers on it through the
        /// scroll rect.
        /// </summary>
        public const int QQTaskItemCellClick = 20001;
        private CButton mGoBtn;
        private CText mName;
        private CText mDesc;

        public QQTaskItemCell()
        {

        }

        public override void Init()
        {
            mGoBtn = GetChild<CButton>("GoBtn");
            if (mGoBtn != null)
                mGoBtn.onClick.AddListener(this.GoBtnClick);
            mName = GetChild<CText>("Name");
            mDesc = GetChild<CText>("Desc");
        }

        public override void SetData(object value)
        {
            base.SetData(value);
            DQQTaskInfo taskInfo = value as DQQTaskInfo;
            if (taskInfo != null)
            {
                if (mName!=null)
                {
                    mName.text = API.Text.GetUIString(taskInfo.TaskName);
                }
                if (mDesc!=null)
                {
                    mDesc.text = API.Text.GetUIString(taskInfo.TaskDes);
                }
                // The Go button's state comes from GuideDataService.HasGuide at fill time only; a
                // guide that starts or ends later does not update a cell that is already filled.
                GuideDataService dataSer = API.DataService.Get<GuideDataService>();
                if ( dataSer != null && mGoBtn!=null)
                {
                    mGoBtn.interactable = !dataSer.HasGuide();
                }
            }
        }

        public override void Destroy()
        {
            base.Destroy();
            if (mGoBtn!=null)
            {
                mGoBtn.onClick.RemoveListener(this.GoBtnClick);
                mGoBtn = null;
            }
        }

        private void GoBtnClick()
        {
            VarStore _varStore = VarStore.CreateVarStore();
            // The payload holds the data object at index 0, which is where
            // QQExitPanel.QQTaskItemCellClick reads it.
            _varStore.AddObject(this.GetData());
            var _Event = new Launch.Event.BubbleEvent(QQTaskItemCellClick, _varStore);
            this.DispatchEvent(_Event);
        }

    }
}
