using System;
using Civilization.Core.Helpers;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.GameLogic.Event;
using Civilization.Launch.Event;
using UnityEngine;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Waiting cover shown while the client waits on the server. It reports that it is shown
    /// (SYSTEMWAIT_PANEL_ON_SHOW) so cached settings can be applied, and when the wait runs out it
    /// calls the timeout callback and reports NETWORK_TIMEOUT.
    /// </summary>
    public class SystemWaitPanel : IPanel
    {
        public enum PANEL_TYPE
        {
            TYPE_TIPS_CONNECT = 0,  //连接中, 显示转圈与提示
            TYPE_TIPS_MODAL = 1,    //只遮挡输入, 显示转圈
            TYPE_TIPS_BLOCK = 2,    //只遮挡输入
        }

        private const string WAIT_TIMER = "SystemWaitPanelTimer";

        private GameObject mLoading;
        private CText mTips;
        private Action mFnTimeOut;

        public SystemWaitPanel() : base("SystemWaitPanel", true)
        {
        }

        public override void OnStart()
        {
            mLoading = GetChild("Loading");
            mTips = GetChild<CText>("Loading/Tips");
        }

        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow(varStore);
            DispatchEvent(new BubbleEvent((int)EventID.SYSTEMWAIT_PANEL_ON_SHOW, null));
        }

        /// <summary>
        /// Shows the cover for iTime seconds. The connect type shows the spinner and the given tips;
        /// the modal type shows only the spinner; the block type only stops input. A new call
        /// restarts the wait.
        /// </summary>
        public void SetWaitPanel(int iTime, PANEL_TYPE ePanelType, string strTips, Action fnTimeOut)
        {
            mFnTimeOut = fnTimeOut;
            if (mLoading != null)
            {
                mLoading.SetActive(ePanelType != PANEL_TYPE.TYPE_TIPS_BLOCK);
            }
            if (mTips != null)
            {
                if (ePanelType == PANEL_TYPE.TYPE_TIPS_CONNECT)
                {
                    mTips.gameObject.SetActive(true);
                    mTips.text = strTips;
                }
                else
                {
                    mTips.gameObject.SetActive(false);
                }
            }

            if (Helper.Timer.IsHaveTimer(WAIT_TIMER))
            {
                Helper.Timer.DestroyTimer(WAIT_TIMER);
            }
            Helper.Timer.CreateNormalTimer(WAIT_TIMER, iTime, OnTimeOut);
        }

        private void OnTimeOut(VarStore varStore)
        {
            Action fnTimeOut = mFnTimeOut;
            mFnTimeOut = null;
            if (fnTimeOut != null)
            {
                fnTimeOut();
            }
            DispatchEvent(new BubbleEvent((int)EventID.NETWORK_TIMEOUT, null));
        }

        public override void OnDestroy()
        {
            if (Helper.Timer.IsHaveTimer(WAIT_TIMER))
            {
                Helper.Timer.DestroyTimer(WAIT_TIMER);
            }
            mFnTimeOut = null;
            mLoading = null;
            mTips = null;
            base.OnDestroy();
        }
    }
}
