/*
 * A reward dialog that shows the first string of the VarStore given to OnShow. OnStart fetches the
 * confirm button, the mask and the scrolling text label, and loads the "RewardBg" background from
 * ResourceDefine.BackgroundPath. Both the confirm button and the mask dispatch a ClosePanel event.
 */
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class PropRewardPanel : IPanel
    {
        #region Fields
        private CButton mBtnSure = null;
        private CButton mMask = null;
        private CRawImage mBg = null;
        private CText contentTxt = null;
        #endregion

        #region Ctor
        public PropRewardPanel() : base("PropRewardPanel", true)
        {
        }
        #endregion

        #region Interface
        public override void OnStart()
        {
            mBtnSure = this.GetChild<CButton>("BtnSure");
            mBtnSure.onClick.AddListener(OnCloseHandler);
            mMask = this.GetChild<CButton>("Mask");
            mMask.onClick.AddListener(OnCloseHandler);
            mBg = this.GetChild<CRawImage>("imgBg");
            API.UITools.SetRawImage(mBg, ResourceDefine.BackgroundPath, "RewardBg");
            contentTxt = this.GetChild<CText>("ScrollView/Viewport/Content");
        }

        private void OnCloseHandler()
        {
            DispatchEvent(new Core.Event.UIEvent((int)Core.Event.UIEvent.EventType.ClosePanel, null));
        }

        public override void OnShow(VarStore varStore = null)
        {
            // A null or empty store leaves the previous text. Otherwise only the entry at index 0
            // is read.
            if (null != varStore && varStore.GetCount() > 0)
            {
                int idx = 0;
                string strTxt = varStore.GetString(idx++);
                if (null != contentTxt)
                {
                    contentTxt.text = strTxt;
                }
            }
            // Once the text is set, the base receives null rather than the store.
            base.OnShow(null);
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        public override void OnDestroy()
        {
            // Both listeners are removed before the references are dropped, mirroring OnStart.
            if (null != mMask)
            {
                mMask.onClick.RemoveListener(OnCloseHandler);
                mMask = null;
            }
            if (null != mBtnSure)
            {
                mBtnSure.onClick.RemoveListener(OnCloseHandler);
                mBtnSure = null;
            }
            base.OnDestroy();
        }
        #endregion
    }
}
