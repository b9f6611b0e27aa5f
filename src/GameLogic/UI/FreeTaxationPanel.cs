/*
 * Shows the taxation rows in a looping scroll list and one of three footers: a free-collect
 * button, a paid button with a countdown, or a get-more button once the count is used up. OnShow
 * reads the panel's numbers and row list from a VarStore and fills the list. SetProcessState then
 * picks a state from the taxation count and server time, and ShowProcess switches the footers to
 * match. In the cooldown state ShowProcess also starts a named countdown timer; at zero, its
 * callback picks the state again. Button clicks only bubble events tagged with the panel's
 * constants, and the owner may push new values back through FreshPanel. PlayEffect flies a copy of
 * an effect from a list row to a configured position.
 */
using System.Collections.Generic;
using System.Text;
using Civilization.Core.Helpers;
using Civilization.Core.Timer;
using Civilization.Core.Var;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.RedPoint;
using Civilization.Launch.Event;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class FreeTaxationPanel : FFBasePanel
    {
        /// <summary>
        /// 免费征收
        /// </summary>
        public const int FreeTaxation = 1001;
        /// <summary>
        /// 消耗资源征收
        /// </summary>
        public const int UseMoneyTaxation = 1002;
        /// <summary>
        /// 购买更多
        /// </summary>
        public const int GetMore = 1003;

        private Button mClose;
        private LoopScrollRect mLoopScrollRect;
        private GameObject mFree;
        private Button mFreeButton;
        private GameObject mCost;
        private CText mTimer;
        private CText mNum;
        private Button mCostButton;
        private GameObject mFull;
        private Button MoreBtn;
        private GameObject MoreRedPoint;

        /// <summary>
        /// Free collections allowed; a taxation count equal to this value means the End footer.
        /// </summary>
        private int mMaxFreeCount = 0;
        private int mCostMoney = 0;
        /// <summary>
        /// Server timestamp at which the next collection becomes free again, compared against
        /// API.GameTime.GetServerTimestamp.
        /// </summary>
        private int mCostTimer = 0;
        private int mTaxationCount = 0;
        private long mNextTaxationTime = 0;

        /// <summary>
        /// 征收免费时间计时器
        /// </summary>
        const string TimerCountDownForTaxtion = "TimerCountDownForTaxtion";

        public FreeTaxationPanel() : base("FreeTaxationPanel", true)
        {

        }

        public override void OnStart()
        {
            mClose = GetChild<Button>("Close");
            mClose.onClick.AddListener(OnClickCloseHandler);

            mLoopScrollRect = GetChild<LoopScrollRect>("FF/Loop Vertical Scroll Rect");

            mFree = GetChild("FF/Free");

            mFreeButton = GetChild<Button>("FF/Free/FreeButton");
            mFreeButton.onClick.AddListener(OnClickFreeButtonHandler);

            mCost = GetChild("FF/Cost");
            mTimer = GetChild<CText>("FF/Cost/Timer");
            mNum = GetChild<CText>("FF/Cost/CostButton/Num");
            mCostButton = GetChild<Button>("FF/Cost/CostButton");
            mCostButton.onClick.AddListener(OnClickCostButtonHandler);

            mFull = GetChild("FF/End");
            MoreBtn = GetChild<Button>("FF/End/EndButton");
            MoreBtn.onClick.AddListener(OnClickEndButtonHandler);

            MoreRedPoint = GetChild("FF/End/EndButton/RedPoint");

            if (mLoopScrollRect != null)
            {
                // Tells the scroll list which cell class to build for each row, before any data is
                // filled.
                mLoopScrollRect.SetCellClass<FreeTaxationCell>();
                mLoopScrollRect.SelectedIndex = 0;
            }

            mEffect = GetChild<EffectWatcher>("FF/Item");
       
            // The effect stays hidden until PlayEffect positions and shows it.
            mEffect.gameObject.SetActive(false);
            numText = GetChild<NumText>("FF/Item/NumText");
		
            base.OnStart();
        }

        public override void OnShow(VarStore varStore = null)
        {
            bool RedState = false;
            // Sets the get-more red point from the current red point state, so it is right before
            // any change event arrives.
            API.RedPoint.GetRedResult(RedPointType.RED_TYPE_TAXTION, ref RedState);
            MoreRedPoint.SetActive(RedState);
            // Registered on every show and removed in OnHide, so the handler is attached only
            // while the panel is visible.
            API.Event.Add(Launch.Event.EventDefine.OnRedPointChange, OnRedPointChange);

            if (varStore != null && varStore.GetCount() > 0)
            {
                // Rewinds the store so the reads below start at the first value. They must follow
                // the writer's order: max free count, cost, timer value, taxation count, next time
                // as Int64, then the row list object.
                varStore.Position = 0;
                mMaxFreeCount = varStore.GetInt();
                mCostMoney = varStore.GetInt();
                mCostTimer = varStore.GetInt();
                mTaxationCount = varStore.GetInt();
                mNextTaxationTime = varStore.GetInt64();

                List<FreeTaxationData> list = varStore.GetObject() as List<FreeTaxationData>;
                // Clears the old rows before FreshPanel refills the list; if the store is null or
                // empty, the previous rows and numbers stay as they were.
                mLoopScrollRect.ClearCells(false);
                FreshPanel(list, mTaxationCount, mNextTaxationTime);

            }

            base.OnShow(varStore);
        }

        private void OnRedPointChange(ObjectEvent oEvent)
        {
            if (oEvent != null && oEvent.data.GetCount() > 0)
            {
                // The event data holds the red point type at index 0 and its on/off flag at index
                // 1; other types are ignored.
                RedPointType type = (RedPointType)oEvent.data.GetInt(0);
                bool active = oEvent.data.GetBool(1);
                if (type == RedPointType.RED_TYPE_TAXTION)
                { 
                    MoreRedPoint.SetActive(active);
                }
            }
        }

        public void PlayEffect(int Num,int Row)
        {
            if (this.mEffect != null)
            {
                numText.Num  = Num;
                FreeTaxationCell[] list = mLoopScrollRect.GetAllScrollBase<FreeTaxationCell>();
                // An out-of-range Row leaves the effect at its last position but still plays it.
                if (list != null && list.Length>0 && Row>-1 && Row<list.Length)
                {
                    FreeTaxationCell cell = list[Row];
                    if (cell != null)
                    {
                         this.mEffect.transform.position = cell.transform.position;
                    }
                }
                

                // Resets and rescales the effect before showing it, so each play starts from the
                // same look.
                mEffect.ResetEffect();
                mEffect.transform.localScale = Vector3.one;
                mEffect.gameObject.SetActive(true);
                // Added on each play and removed in OnFlyFinish, so only one listener is active
                // per flight.
                flyEffect.AddEventListener(FlyEffect.OnFlyFinish, OnFlyFinish);

                flyEffect.CopyItem(mEffect.gameObject, TergetPosition(), 0.5f);

                API.Sound.PlayUIAudio("UI_Taxation");

            }
        }

        private Vector3 TergetPosition()
        {
            Vector3 pos = Vector3.zero;
            // Builds a config key from the prefix and 8 and parses its string value as a Vector3;
            // the result is whatever the parser writes to pos.
            string pointId = API.StringHelper.StringBuilder("FlyTarget_", 8);
            string posStr = API.Text.GetGameConfigString(pointId);
            API.StringHelper.TryParseVector3(posStr, out pos);
            return pos;
        }

        private void OnFlyFinish(BubbleEventBase bEvent)
        {
            // Removes the listener and hides the original effect once the flown copy arrives.
            flyEffect.RemoveEventListener(FlyEffect.OnFlyFinish, OnFlyFinish);
            mEffect.gameObject.SetActive(false);
        }

        /// <summary>
        /// Updates only the count and next time and redraws the footer; the rows are left
        /// unchanged.
        /// </summary>
        public void FreshPanel(int Count, long nextTime)
        {
            mTaxationCount = Count;
            mNextTaxationTime = nextTime;
            SetProcessState();
            ShowProcess();
        }

        public void FreshPanel(List<FreeTaxationData> list, int Count, long nextTime)
        {
            mTaxationCount = Count;
            mNextTaxationTime = nextTime;
            // Copies the rows into the ArrayList the scroll list expects, then rebuilds the cells
            // from the first row.
            mLoopScrollRect.SetObjectsToFill(new System.Collections.ArrayList(list));
            mLoopScrollRect.RefillCells(0);
            SetProcessState();
            ShowProcess();
        }

        NumText numText;
        EffectWatcher mEffect;
        private FlyEffect flyEffect = new FlyEffect();

        private enum Process
        {
            CanStart = 0,
            CoolCD,
            End,
        }

        Process process;

        /// <summary>
        /// The order of checks matters. A count of 0 is always CanStart, whatever the time. Only an
        /// exact match with mMaxFreeCount gives End. Otherwise the server time decides. For
        /// example, with max 5, count 2, next time 1000 and now 940, the state is CoolCD with 60
        /// seconds left.
        /// </summary>
        private void SetProcessState()
        {
            if (mTaxationCount == 0)
            {
                process = Process.CanStart;
            }
            else if (mTaxationCount == mMaxFreeCount)
            {
                process = Process.End;
            }
            else if (API.GameTime.GetServerTimestamp >= mNextTaxationTime)
            {
                process = Process.CanStart;
            }
            else
            {
                process = Process.CoolCD;
            }

        }

        private void ShowProcess()
        {
            switch (process)
            {
                case Process.CanStart:
                    mFree.gameObject.SetActive(true);
                    mCost.gameObject.SetActive(false);
                    mFull.gameObject.SetActive(false);
                    break;
                case Process.CoolCD:
                    mFree.gameObject.SetActive(false);
                    mCost.gameObject.SetActive(true);
                    mFull.gameObject.SetActive(false);
                    // Seconds left until the next free collection, cast to int only to format the
                    // label.
                    long time = mNextTaxationTime - API.GameTime.GetServerTimestamp;
                    mTimer.text = ClientNet.Tools.ConvertSecsToHours((int)(time));
                    // Destroys any countdown already running under the same name, so repeated
                    // refreshes never leave two timers updating the label.
                    if (Helper.Timer.IsHaveTimer(TimerCountDownForTaxtion))
                        Helper.Timer.DestroyTimer(TimerCountDownForTaxtion);
                    // 创建计时器倒计时
                    Helper.Timer.CreateCountTimer(TimerCountDownForTaxtion, (time), OnTimerCount, null, false);
                    mNum.text = mCostMoney.ToString();
                    break;
                case Process.End:
                    mFree.gameObject.SetActive(false);
                    mCost.gameObject.SetActive(false);
                    mFull.gameObject.SetActive(true);
                    break;
            }
        }

        private void OnTimerCount(int iCount, VarStore varStore)
        {
            // Ticks above zero only update the label. At zero, the state is chosen from the count
            // alone, without rechecking server time.
            if (iCount > 0)
            {
                mTimer.text = ClientNet.Tools.ConvertSecsToHours(iCount);
            }
            else
            {
                if (mTaxationCount < mMaxFreeCount)
                {
                    process = Process.CanStart;
                }
                else
                {
                    process = Process.End;
                }
                ShowProcess();
            }
        }

        public override void OnHide()
        {

            API.Event.Remove(Launch.Event.EventDefine.OnRedPointChange, OnRedPointChange);
        }

        public override void OnDestroy()
        {
            if (this.mClose != null)
            {
                mClose.onClick.RemoveListener(OnClickCloseHandler);
                mClose = null;
            }

            if (this.mFreeButton != null)
            {
                mFreeButton.onClick.RemoveListener(OnClickFreeButtonHandler);
                mFreeButton = null;
            }

            if (this.mCostButton != null)
            {
                mCostButton.onClick.RemoveListener(OnClickCostButtonHandler);
                mCostButton = null;
            }

            if (MoreBtn != null)
            {
                MoreBtn.onClick.RemoveListener(OnClickEndButtonHandler);
                MoreBtn = null;
            }

            if (mFull != null)
            {
                mFull = null;
            }

            // Destroys the countdown so its callback cannot run against this destroyed panel. The
            // counters are then zeroed for the next show.
            if (Helper.Timer.IsHaveTimer(TimerCountDownForTaxtion))
                Helper.Timer.DestroyTimer(TimerCountDownForTaxtion);

            mMaxFreeCount = 0;
            mCostMoney = 0;
            mCostTimer = 0;
            mTaxationCount = 0;
            mNextTaxationTime = 0;

            base.OnDestroy();
        }

        #region On BtnClick
        private void OnClickCloseHandler()
        {
            DispatchEvent(new BubbleEvent(DispatchEventDefine.UIEVENT_CLOSE));
        }

        private void OnClickFreeButtonHandler()
        {
            DispatchEvent(new BubbleEvent(FreeTaxation));
        }

        private void OnClickCostButtonHandler()
        {
            DispatchEvent(new BubbleEvent(UseMoneyTaxation));
        }

        private void OnClickEndButtonHandler()
        {
            DispatchEvent(new BubbleEvent(GetMore));
        }
        #endregion
    }
}
