/*
 * A panel with a close button and a localized tip text. OnStart binds the close button and sets
 * the tip from the UI string table, and clicking close dispatches a UIEVENT_CLOSE bubble event
 * instead of hiding the panel directly.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.Launch.Event;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// qq礼包界面
    /// </summary>
    public class QQBuyPanel : IPanel
    {
        private CButton mClose;
        private GameObject mWaitAnima;
        private CText mTips;

        public QQBuyPanel()
            : base("QQBuyPanel", true)
        {
        }
        public override void OnStart()
        {
            mClose = GetChild<CButton>("UIFrame/btnClose");
            if (mClose != null)
                mClose.onClick.AddListener(OnClickCloseBtn);

            mWaitAnima = GetChild("waitAnima");
            mTips = GetChild<CText>("Tips");
            if (mTips != null)
            {
                mTips.text = API.Text.GetUIString("QQBuyPanel001");
            }
        }

        public override void OnShow(VarStore varStore = null)
        {
            // Shows without forwarding the incoming VarStore, so any data passed when opening is
            // ignored.
            base.OnShow(null);
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        public override void OnDestroy()
        {
            if (mClose != null)
            {
                // Only the close button gets a listener in OnStart, so it is the only one detached
                // here, before the base teardown runs.
                mClose.onClick.RemoveListener(OnClickCloseBtn);
                mClose = null;
            }
            base.OnDestroy();
        }

        public void OpenUrl(string url)
        {
        }

        private void OnClickCloseBtn()
        {
            BubbleEvent bEvent = new BubbleEvent(DispatchEventDefine.UIEVENT_CLOSE, null);
            this.DispatchEvent(bEvent);
        }
    }
}
