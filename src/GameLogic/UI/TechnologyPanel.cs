/*
 * Builds the technology panel. OnStart looks up the close, invest, finish and refresh buttons, two
 * looping scroll lists, the learning-progress widgets and the manager widgets, and wires a click
 * handler onto each button. The left invest list uses SpeedIncCell and is filled in OnShow from
 * mSpeedIncList. InitSpeedInc builds that list from four role speed-bonus values, each paired with
 * a UI string key. Each SpeedInc turns its key and number into text through API.Text.GetUIString,
 * and SpeedIncCell writes that text into its label. Closing is requested by dispatching a UIEvent,
 * and OnDestroy removes every button listener.
 */
using System.Collections;
using System.Collections.Generic;
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Interface;
using Civilization.Core.Timer;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.UI;
using Civilization.GameLogic;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// 科技加速提供cell类
    /// </summary>
    public class SpeedIncCell : ScrollCellBase
    {
        /// <summary>
        /// The cell's only label; it is null after Destroy.
        /// </summary>
        CText mText;

        public SpeedIncCell()
        {

        }

        public override void Init()
        {
            // Found once here; SetData depends on it.
            mText = this.GetChild<CText>("CText");
        }

        public override void SetData(System.Object value)
        {
            base.SetData(value);

            // A value that is not a SpeedInc, or a missing label, leaves the previous text
            // unchanged.
            SpeedInc mSpeedInc = value as SpeedInc;
            if (null != mSpeedInc && null != mText)
            {
                mText.text = mSpeedInc.GetVaule();
            }
        }

        public override void Destroy()
        {
            if (null != mText)
            {
                // Blanks the text before dropping the reference, so the label shows nothing once
                // the cell is destroyed.
                mText.text = string.Empty;
                mText = null;
            }
            base.Destroy();
        }
    }

    /// <summary>
    /// Pairs a UI string key with one integer bonus, captured at construction. A later change to
    /// the role value only shows up once a new instance is built.
    /// </summary>
    public class SpeedInc
    {
        string strUIName;
        int nVaule;

        public SpeedInc(string _uiname, int _vaule)
        {
            strUIName = _uiname;
            nVaule = _vaule;
        }

        public string GetVaule()
        {
            // A null or empty key returns null instead of doing a lookup, so the cell would
            // receive null text.
            if (!string.IsNullOrEmpty(strUIName))
            {
                return API.Text.GetUIString(strUIName, nVaule);
            }
            return null;
        }
    }

    public class TechnologyPanel : IPanel
    {
        public enum UI_EVENT
        {
            /// <summary>
            /// Takes the shared close event id, so the close click travels like any other UI close
            /// request.
            /// </summary>
            CloseTechnologyPanel = Civilization.Launch.Event.DispatchEventDefine.UIEVENT_CLOSE,
        }

        /// <summary>
        /// 关闭按钮
        /// </summary>
        CButton mClose;
        /// <summary>
        /// 投资按钮
        /// </summary>
        CButton mInvestBtn;
        /// <summary>
        /// 完成科技按钮
        /// </summary>
        CButton mFinishTecBtn;
        /// <summary>
        /// 刷新科技按钮
        /// </summary>
        CButton mRefeshBtn;
        /// <summary>
        /// 左边投资滑动区
        /// </summary>
        LoopVerticalScrollRect mInvestScrollRect;
        /// <summary>
        /// 右边科技滑动区
        /// </summary>
        LoopVerticalScrollRect mPushScrollRect;
        /// <summary>
        /// 科技学习时间进度条
        /// </summary>
        Slider mSlider;
        /// <summary>
        /// 科技学习时间
        /// </summary>
        CText mLeftTime;
        /// <summary>
        /// 科技学习的名字
        /// </summary>
        CText mLearnName;
        /// <summary>
        /// 科技学习时代
        /// </summary>
        CText mLearnShidai;
        /// <summary>
        /// 科技学习描述
        /// </summary>
        CText mLearnDes;
        /// <summary>
        /// 科技管理器等级
        /// </summary>
        CText mLevel;
        /// <summary>
        /// 科技管理器头像
        /// </summary>
        CImage mHeadIcon;
        /// <summary>
        /// 科技速度提升的集合
        /// </summary>
        List<SpeedInc> mSpeedIncList = new List<SpeedInc>();
        /// <summary>
        /// 背景
        /// </summary>
        CRawImage mBg;
        /// <summary>
        /// 背景阴影
        /// </summary>
        CRawImage mMask;

        public TechnologyPanel() : base("TechnologyPanel", true)
        {

        }

        public override void OnStart()
        {
            mBg = this.GetChild<CRawImage>("Bg");
            if (null != mBg)
            {
                // The background and the mask load from the same background path, with "default"
                // as the last argument.
                API.UITools.SetRawImage(mBg, ResourceDefine.BackgroundPath, ViewData.Background_Path, "default");
            }

            mMask = this.GetChild<CRawImage>("Mask");
            if (null != mMask)
            {
                API.UITools.SetRawImage(mMask, ResourceDefine.BackgroundPath, ViewData.Background_Path, "default");
            }

            mClose = this.GetChild<CButton>("Close");
            mClose.onClick.AddListener(OnClickCloseHandler);

            mInvestBtn = this.GetChild<CButton>("LeftPart/Invest/InvestBtn");
            mInvestBtn.onClick.AddListener(OnClickInvestBtnHandler);

            mFinishTecBtn = this.GetChild<CButton>("LeftPart/FinishTecBtn");
            mFinishTecBtn.onClick.AddListener(OnClickFinishTecBtnHandler);

            mRefeshBtn = this.GetChild<CButton>("RightPart/RefeshBtn");
            mRefeshBtn.onClick.AddListener(OnClickRefeshBtnHandler);

            mInvestScrollRect = this.GetChild<LoopVerticalScrollRect>("LeftPart/Invest/InvestScrollRect");
            if (null != mInvestScrollRect)
            {
                // This list creates SpeedIncCell cells, which expect SpeedInc items.
                mInvestScrollRect.SetCellClass<SpeedIncCell>();
            }

            mPushScrollRect = this.GetChild<LoopVerticalScrollRect>("RightPart/PushScrollRect");

            mSlider = this.GetChild<Slider>("LeftPart/Learn/Slider");
            mLeftTime = this.GetChild<CText>("LeftPart/Learn/LeftTime");
            mLearnName = this.GetChild<CText>("LeftPart/Learn/LearnName");
            mLearnShidai = this.GetChild<CText>("LeftPart/Learn/LearnShidai");
            mLearnDes = this.GetChild<CText>("LeftPart/Learn/LearnDes");
            mLevel = this.GetChild<CText>("LeftPart/TechnologyGM/Image/Level");
            mHeadIcon = this.GetChild<CImage>("LeftPart/TechnologyGM/HeadIcon");
            // Snapshots the role's speed bonuses once per OnStart. OnShow reuses this list, so the
            // shown values are those read at start.
            InitSpeedInc();
        }

        private void InitSpeedInc()
        {
            if (null != mSpeedIncList)
            {
                // Clearing first keeps the list at exactly four entries if InitSpeedInc runs
                // again.
                mSpeedIncList.Clear();
            }
            // The rows appear in the order of these role properties: all, produce, military,
            // interior.
            mSpeedIncList.Add(new SpeedInc("UITechnologyPanel001", API.Role.STAllSpeedAdd));
            mSpeedIncList.Add(new SpeedInc("UITechnologyPanel002", API.Role.STProduceSpeedAdd));
            mSpeedIncList.Add(new SpeedInc("UITechnologyPanel003", API.Role.STMilitarySpeedAdd));
            mSpeedIncList.Add(new SpeedInc("UITechnologyPanel004", API.Role.STInteriorSpeedAdd));
        }

        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow();

            if (null != mInvestScrollRect)
            {
                // Clears the cells, fills them from a new ArrayList copy of the list, then
                // refills. Later edits to mSpeedIncList reach the scroll rect only on the next
                // show.
                mInvestScrollRect.ClearCells();
                mInvestScrollRect.SetObjectsToFill(new ArrayList(mSpeedIncList));
                mInvestScrollRect.RefillCells();
            }
        }

        public override void OnHide()
        {
            base.OnHide();
        }


        public override void OnDestroy()
        {
            if (null != mClose)
            {
                // Each button's listener is removed and the field is nulled; the null checks make
                // a second destroy do nothing.
                mClose.onClick.RemoveListener(OnClickCloseHandler);
                mClose = null;
            }
            if (null != mInvestBtn)
            {
                mInvestBtn.onClick.RemoveListener(OnClickInvestBtnHandler);
                mInvestBtn = null;
            }
            if (null != mFinishTecBtn)
            {
                mFinishTecBtn.onClick.RemoveListener(OnClickFinishTecBtnHandler);
                mFinishTecBtn = null;
            }
            if (null != mRefeshBtn)
            {
                mRefeshBtn.onClick.RemoveListener(OnClickRefeshBtnHandler);
                mRefeshBtn = null;
            }

            base.OnDestroy();
        }



        private void OnClickCloseHandler()
        {
            // Closing goes through the event dispatcher rather than hiding the panel here.
            DispatchEvent(new UIEvent((int)UI_EVENT.CloseTechnologyPanel));
        }

        private void OnClickInvestBtnHandler()
        {

        }

        private void OnClickFinishTecBtnHandler()
        {

        }

        private void OnClickRefeshBtnHandler()
        {

        }

        private void OnClickHeadIconHandler()
        {

        }
    }
}
