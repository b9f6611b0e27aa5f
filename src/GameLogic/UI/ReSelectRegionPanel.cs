/*
 * Lets the player choose one of two regions and confirm the choice. The two region buttons only
 * record index 0 or 1 in mCurrentSelect, which starts at 0. The confirm button bubbles an
 * OnSelectReadly event whose store holds that index as its single int, and handling is left to
 * listeners above the panel.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Core.Event;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Core.Var;

namespace Civilization.GameLogic.UI
{
    public class ReSelectRegionPanel : Core.Interface.IPanel
    {
        public const int OnSelectReadly = 10001;

        private CButton mRegion1;
        private CButton mRegion2;
        private CButton mSureAccount;

        /// <summary>
        /// 0 for the first region, 1 for the second; reset to 0 in both OnStart and OnDestroy.
        /// </summary>
        private int mCurrentSelect = 0;

        public ReSelectRegionPanel() : base("ReSelectRegionPanel", true)
        {
        }

        public override void OnStart()
        {
            mRegion1 = GetChild<CButton>("UI/1");
            mRegion1.onClick.AddListener(OnClick1Handler);
            mRegion2 = GetChild<CButton>("UI/2");
            mRegion2.onClick.AddListener(OnClick2Handler);
            mSureAccount = GetChild<CButton>("UI/SureAccount");
            mSureAccount.onClick.AddListener(OnClickSureAccountHandler);
            mCurrentSelect = 0;//默认第一个
        }

        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow(null);
        }

        public override void OnHide()
        {
            base.OnHide();
        }
        public override void OnDestroy()
        {
            if (mRegion1 != null)
            {
                mRegion1.onClick.RemoveListener(OnClick1Handler);
                mRegion1 = null;
            }
            if (mRegion2 != null)
            {
                mRegion2.onClick.RemoveListener(OnClick2Handler);
                mRegion2 = null;
            }
            if (mSureAccount != null)
            {
                mSureAccount.onClick.RemoveListener(OnClickSureAccountHandler);
                mSureAccount = null;
            }
            mCurrentSelect = 0;
            base.OnDestroy();
        }

        private void OnClick1Handler()
        {
            mCurrentSelect = 0;
        }

        private void OnClick2Handler()
        {
            mCurrentSelect = 1;
        }

        /// <summary>
        /// Confirming without tapping a region sends 0, the default set in OnStart.
        /// </summary>
        private void OnClickSureAccountHandler()
        {
            var store = VarStore.CreateVarStore();
            store.AddInt(mCurrentSelect);
            DispatchEvent(new BubbleEvent(OnSelectReadly, store));
        }
    }
}
