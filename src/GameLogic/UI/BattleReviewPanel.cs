/*
 * Lineup review panel. OnStart looks up the power slider, the power text and the review button by
 * fixed child paths and subscribes the review click handler. OnDestroy unsubscribes the handler
 * and clears the reference before the base teardown. OnShow ignores its VarStore and passes null
 * to the base.
 */
using Civilization.Core.Interface;
using Civilization.Core.Var;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// 阵容回顾面板
    /// </summary>
    public class BattleReviewPanel : IPanel
    {
        private UISlider mPowerSlider = null;
        private CText mPowerText = null;
        private Button mBtnReview = null;

        public BattleReviewPanel() : base("BattleReviewPanel", true)
        {
        }
        public override void OnStart()
        {
            mPowerSlider = GetChild<UISlider>("Content/LeftArmy/Power/PowerSlider");
            mPowerText = GetChild<CText>("Content/LeftArmy/Power/PowerText");
            mBtnReview = GetChild<Button>("Content/BtnGroup/BtnReview");
            mBtnReview.onClick.AddListener(OnClickBtnReviewHandler);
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
            if (mBtnReview != null)
            {
                mBtnReview.onClick.RemoveListener(OnClickBtnReviewHandler);
                mBtnReview = null;
            }
            base.OnDestroy();
        }

        #region 响应UI事件
        private void OnClickBtnReviewHandler()
        {

        }
        #endregion
    }
}
