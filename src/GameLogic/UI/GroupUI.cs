/*
 * Shows a scrolling list of groups and passes a click on a group name upward. GroupUI sets
 * GroupCell as the cell type of its LoopScrollRect and listens on it for the GroupSwitch event.
 * Each GroupCell fills its labels from a GroupInfo and raises that event when its name button is
 * clicked, and GroupUI dispatches the event on to its own listeners. OnStart must run before
 * OnGroupInfos, because the scroll rect is looked up there and every later call is skipped while
 * it is null.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.GameLogic.Service;
using Civilization.Launch.Event;
using Civilization.Launch.Delegate;
using Civilization.Core.Var;
using Civilization.Core.Event;

namespace Civilization.GameLogic.UI
{
    public class GroupUI : ISubUI
    {
        #region 成员变量
        private LoopScrollRect mRect = null;
        #endregion

        public GroupUI(GameObject go) : base(go)
        {

        }

        public override void OnStart()
        {
            mRect = this.GetChild<LoopScrollRect>("Scroll");
            BindCallBack();
        }

        private void BindCallBack()
        {
            if (mRect != null)
            {
                mRect.SetCellClass<GroupCell>();
                // Cells dispatch GroupSwitch and the event reaches this listener through the
                // scroll rect, which only forwards it and does not handle it here.
                mRect.AddEventListener((int)AllianceBubbleEventTags.GroupSwitch, OnClickGroupName);
            }
        }

        public void OnGroupInfos(ArrayList groupInfos)
        {
            if (mRect != null)
            {
                // The data is replaced and the cells are rebuilt from it, so each call shows the
                // passed list rather than adding to the old one.
                mRect.SetObjectsToFill(groupInfos);
                mRect.RefillCells();
            }
        }

        void OnClickGroupName(BubbleEventBase bEvent)
        {
            this.DispatchEvent(bEvent);
        }

        public override void OnDestroy()
        {
            if (mRect != null)
            {
                mRect.ClearCells();
                mRect.RemoveEventListener((int)AllianceBubbleEventTags.GroupSwitch, OnClickGroupName);
                mRect = null;
            }
        }
    }

    ////////////分割带////////////
    public class GroupCell : ScrollCellBase
    {
        private GroupInfo mGroupInfo = null;
        private UnityEngine.UI.Button mBtnName = null;
        private CText mName = null;
        private CText mManager = null;
        private CText mNumber = null;

        public override void Init()
        {
            mBtnName = this.GetChild<UnityEngine.UI.Button>("Name");
            if (mBtnName != null)
            {
                mBtnName.onClick.AddListener(OnClickGroupName);
            }
            mName = this.GetChild<CText>("Name/Text");
            mManager = this.GetChild<CText>("Manager");
            mNumber = this.GetChild<CText>("Number");
        }

        public override void SetData(object value)
        {
            // A value that is not a GroupInfo leaves the labels as they were, which for a reused
            // cell is the previous group's text.
            mGroupInfo = value as GroupInfo;
            if (mGroupInfo == null)
            {
                return;
            }

            if (mName != null)
            {
                mName.text = mGroupInfo.Name;
            }
            if (mManager != null)
            {
                mManager.text = mGroupInfo.ManagerName;
            }
            if (mNumber != null)
            {
                mNumber.text = mGroupInfo.Number.ToString();
            }
        }

        public override void Destroy()
        {
            if (mBtnName != null)
            {
                mBtnName.onClick.RemoveListener(OnClickGroupName);
                mBtnName = null;
            }
            mName = null;
            mManager = null;
            mNumber = null;
        }

        private void OnClickGroupName()
        {

            // A group with a Number of zero or less ignores the click. The payload holds GroupName
            // first and Name second, and the receiver reads it in that order.
            if (mGroupInfo != null && mGroupInfo.Number > 0)
            {
                VarStore vs = VarStore.CreateVarStore();
                vs.AddWideStr(mGroupInfo.GroupName);
                vs.AddWideStr(mGroupInfo.Name);
                this.DispatchEvent(new UIEvent((int)AllianceBubbleEventTags.GroupSwitch, vs));
            }
        }
    }
}
