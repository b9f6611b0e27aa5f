/*
 * Runs a resource exchange panel. The player picks a source resource on the left and a different
 * target resource on the right, then sets an amount with a slider or a text field and sees the
 * target amount worked out from the market rate. OnStart finds the widgets and builds two
 * four-entry button tables, both in the order crop, wood, stone, metal. The Click handlers go
 * through ChooseLeftBtn and ChooseRightBtn, which stop both sides from holding the same type. The
 * slider holds the traded amount: typed text only moves the slider, and the slider's change event
 * recomputes both amounts in ShowTradeInfo. The owner feeds rate, storage caps and owned counts
 * through InitShowInfo, SetResMax and ShowResInfo, and the confirm button bubbles event 1 once its
 * checks pass.
 */
using System;
using Civilization.Core.Interface;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Service;
using Civilization.Launch;
using Civilization.Launch.Event;
using Civilization.Lanuch.SystemText;
using UnityEngine.UI.Extends;
using UnityEngine.UI;
using UnityEngine;
using Civilization.Core.Var;
using Civilization.GameLogic.ServerData;
using Civilization.Launch.Helpers;

namespace Civilization.GameLogic.UI
{
    public class ResTradePanel : FFBasePanel
    {
        private CButton mbtnClose;
        private CText mlbRatio;
        private CText mlbMarketLv;
        /// <summary> Left选中资源文本 </summary> 
        private CText mlbTopLeftResName;
        /// <summary> Right选中资源文本 </summary> 
        private CText mlbTopRightResName;
        private CImage mspLelfChooseSp; //Left底部资源图片
        private CText mlbLeftChooseName;//Left底部资源文本
        private CImage mspRightChooseSp;//Right底部资源图片
        private CText mlbRightChooseName;//Right底部资源文本
        private CText mlbRightChooseNums;//Right资源数量
        private CButton mbtnSureTrade;
        private Slider mBarSlider;
        private CInputField mInputResValue;
        /// <summary>
        /// Target units gained per source unit, set by ShowRatio as the rate divided by 100; a rate
        /// of 80 gives 0.8.
        /// </summary>
        private float mRatio; //汇率
        /// <summary>
        /// Read from game config in OnStart, with 0 if parsing fails; ShowMarketLevel uses it to
        /// turn the market rate into a level.
        /// </summary>
        private int mInitRatioValue; //汇率初始值
        private int mRatioStep; //每升级1次增加的步长
        private int mMaxMarketLevel; //市场最大等级
        /// <summary> Left已拥有资源最大值 </summary> 
        private long mChooseCurNums;
        /// <summary> Left底部选择的数量 </summary> 
        private long mLeftBottomResNums;
        /// <summary> Right通过Left计算出应该得的数量 </summary> 
        private long mRightBottomResNums = 0;
        /// <summary>
        /// Storage caps per resource, filled by SetResMax. Until SetResMax runs they stay 0, so
        /// with non-negative counts every capacity check in IsRightSmallMaxLimit fails.
        /// </summary>
        private long mMaxFood = 0;
        private long mMaxWood = 0;
        private long mMaxStone = 0;
        private long mMaxMetal = 0;
        private GameObject LeftFrame;
        private GameObject RightFrame;
        //UI左右按钮数组
        private ResTradeHelper.ChooseButtonInfo[] mLeftArr = new ResTradeHelper.ChooseButtonInfo[4];
        private ResTradeHelper.ChooseButtonInfo[] mRightArr = new ResTradeHelper.ChooseButtonInfo[4];
        //记录选中的资源类型信息
        private ResType mLeftChooseType = ResType.None;
        private ResType mRightChooseType = ResType.None;

        public ResTradePanel() : base("ResTradePanel", true)
        {
        }
        public override void OnStart()
        {
            base.OnStart();
            mbtnClose = this.GetChild<CButton>("btnClose");
            mbtnClose.onClick.AddListener(OnClickBtnCloseHandler);
            mlbRatio = this.GetChild<CText>("FF/Text/txtRatio");
            mlbMarketLv = this.GetChild<CText>("FF/Text/txtMarketLevel");
            mlbTopLeftResName = this.GetChild<CText>("FF/ResSelecetion/OriTab/Title/Text");
            mlbTopRightResName = this.GetChild<CText>("FF/ResSelecetion/DesTab/Title/Text");
            LeftFrame = this.GetChild("FF/ResSelecetion/OriTab/Title/Frame");
            RightFrame = this.GetChild("FF/ResSelecetion/DesTab/Title/Frame");
            //左右8个按钮初始化
            CButton LFood = this.GetChild<CButton>("FF/ResSelecetion/OriTab/TabFood");
            LFood.onClick.AddListener(Click_Left_Food);
            GameObject LFoodSelect = this.GetChild("FF/ResSelecetion/OriTab/TabFood/imgSelected");
            ResType LFoodType = ResType.RESOURCE_TYPE_CROP;
            var LFoodNum = this.GetChild<CText>("FF/ResSelecetion/OriTab/TabFood/txtResNum");
            // Each entry bundles the tab button, its highlight object, its resource type and its
            // count text. mSum on the left entries holds the owned count for that resource.
            var LeftFood = new ResTradeHelper.ChooseButtonInfo(LFood, LFoodSelect, LFoodType, LFoodNum);
            mLeftArr[0] = LeftFood;

            CButton LWood = this.GetChild<CButton>("FF/ResSelecetion/OriTab/TabWood");
            LWood.onClick.AddListener(Click_Left_Wood);
            GameObject LWoodSelect = this.GetChild("FF/ResSelecetion/OriTab/TabWood/imgSelected");
            ResType LWoodlType = ResType.RESOURCE_TYPE_WOOD;
            var LWoodNum = this.GetChild<CText>("FF/ResSelecetion/OriTab/TabWood/txtResNum");
            var LeftWood = new ResTradeHelper.ChooseButtonInfo(LWood, LWoodSelect, LWoodlType, LWoodNum);
            mLeftArr[1] = LeftWood;

            CButton LStone = this.GetChild<CButton>("FF/ResSelecetion/OriTab/TabStone");
            LStone.onClick.AddListener(Click_Left_Stone);
            GameObject LStoneSelect = this.GetChild("FF/ResSelecetion/OriTab/TabStone/imgSelected");
            ResType LStoneType = ResType.RESOURCE_TYPE_STONE;
            var LStoneNum = this.GetChild<CText>("FF/ResSelecetion/OriTab/TabStone/txtResNum");
            var LeftStone = new ResTradeHelper.ChooseButtonInfo(LStone, LStoneSelect, LStoneType, LStoneNum);
            mLeftArr[2] = LeftStone;

            CButton LIron = this.GetChild<CButton>("FF/ResSelecetion/OriTab/TabMetal");
            LIron.onClick.AddListener(Click_Left_Iron);
            GameObject LIronSelect = this.GetChild("FF/ResSelecetion/OriTab/TabMetal/imgSelected");
            ResType LIronType = ResType.RESOURCE_TYPE_METAL;
            var LIronNum = this.GetChild<CText>("FF/ResSelecetion/OriTab/TabMetal/txtResNum");
            var LeftIron = new ResTradeHelper.ChooseButtonInfo(LIron, LIronSelect, LIronType, LIronNum);
            mLeftArr[3] = LeftIron;

            CButton RFood = this.GetChild<CButton>("FF/ResSelecetion/DesTab/TabFood");
            RFood.onClick.AddListener(Click_Right_Food);
            GameObject RFoodSelect = this.GetChild("FF/ResSelecetion/DesTab/TabFood/imgSelected");
            ResType RFoodType = ResType.RESOURCE_TYPE_CROP;
            var RFoodNum = this.GetChild<CText>("FF/ResSelecetion/DesTab/TabFood/txtResNum");
            var RightFood = new ResTradeHelper.ChooseButtonInfo(RFood, RFoodSelect, RFoodType, RFoodNum);
            mRightArr[0] = RightFood;

            CButton RWood = this.GetChild<CButton>("FF/ResSelecetion/DesTab/TabWood");
            RWood.onClick.AddListener(Click_Right_Wood);
            GameObject RWoodSelect = this.GetChild("FF/ResSelecetion/DesTab/TabWood/imgSelected");
            ResType RWoodType = ResType.RESOURCE_TYPE_WOOD;
            var RWoodNum = this.GetChild<CText>("FF/ResSelecetion/DesTab/TabWood/txtResNum");
            var RightWood = new ResTradeHelper.ChooseButtonInfo(RWood, RWoodSelect, RWoodType, RWoodNum);
            mRightArr[1] = RightWood;

            CButton RStone = this.GetChild<CButton>("FF/ResSelecetion/DesTab/TabStone");
            RStone.onClick.AddListener(Click_Right_Stone);
            GameObject RStoneSelect = this.GetChild("FF/ResSelecetion/DesTab/TabStone/imgSelected");
            ResType RStoneType = ResType.RESOURCE_TYPE_STONE;
            var RStoneNum = this.GetChild<CText>("FF/ResSelecetion/DesTab/TabStone/txtResNum");
            var RightStone = new ResTradeHelper.ChooseButtonInfo(RStone, RStoneSelect, RStoneType, RStoneNum);
            mRightArr[2] = RightStone;

            CButton RIron = this.GetChild<CButton>("FF/ResSelecetion/DesTab/TabMetal");
            RIron.onClick.AddListener(Click_Right_Iron);
            GameObject RIronSelect = this.GetChild("FF/ResSelecetion/DesTab/TabMetal/imgSelected");
            ResType RIronType = ResType.RESOURCE_TYPE_METAL;
            var RIronNum = this.GetChild<CText>("FF/ResSelecetion/DesTab/TabMetal/txtResNum");
            var RightIron = new ResTradeHelper.ChooseButtonInfo(RIron, RIronSelect, RIronType, RIronNum);
            mRightArr[3] = RightIron;
            //中间显示data信息
            mInputResValue = this.GetChild<CInputField>("FF/DownArea/InputField");
            // Typed text is clamped and passed to the slider, not used directly; the slider's
            // callback then drives the trade figures.
            mInputResValue.onValueChanged.AddListener(OnInputChanged);
            mspLelfChooseSp = this.GetChild<CImage>("FF/DownArea/imgOriIcon");
            mlbLeftChooseName = this.GetChild<CText>("FF/DownArea/txtTradeRes");

            mspRightChooseSp = this.GetChild<CImage>("FF/DownArea/imgDesIcon");
            mlbRightChooseName = this.GetChild<CText>("FF/DownArea/txtGetRes");

            mlbRightChooseNums = this.GetChild<CText>("FF/DownArea/txtGetResNum");
            mbtnSureTrade = this.GetChild<CButton>("FF/DownArea/SureButton");
            mbtnSureTrade.onClick.AddListener(OnClickBtnSure);
            mBarSlider = this.GetChild<Slider>("FF/DownArea/Slider");
            // Every change of the amount ends up in this listener, whether it comes from dragging,
            // typed text, or a reset to 0 in the selection methods.
            mBarSlider.onValueChanged.AddListener(OnBarValueChanged);
            // Both values fall back to 0 when the config string cannot be parsed.
            mInitRatioValue = API.StringHelper.IntParse(API.Text.GetGameConfigString("ResTradeInitRatioValue"), 0);
            mRatioStep = API.StringHelper.IntParse(API.Text.GetGameConfigString("ResTradeStepValue"), 0);
        }

        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow(varStore);
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        public override void OnDestroy()
        {
            // mbtnClose is set only in OnStart, so a panel destroyed before it started skips all
            // unbinding here.
            if (mbtnClose != null)
            {
                mInputResValue.onValueChanged.RemoveListener(OnInputChanged);
                mInputResValue = null;
                mBarSlider.onValueChanged.RemoveListener(OnBarValueChanged);
                mBarSlider = null;
                mbtnSureTrade.onClick.RemoveListener(OnClickBtnSure);
                mbtnSureTrade = null;
                mbtnClose.onClick.RemoveListener(OnClickBtnCloseHandler);
                mbtnClose = null;
                //Left
                for (int i = 0; i < mLeftArr.Length; i++)
                {
                    // Both tables have four entries, so one index walks both of them.
                    mLeftArr[i].Destroy();
                    mRightArr[i].Destroy();
                }
                for (int i = 0; i < mLeftArr.Length; i++)
                {
                    mLeftArr[i] = null;
                    mRightArr[i] = null;
                }
            }
            base.OnDestroy();
        }

        private void OnInputChanged(string fInput)
        {
            // Text that is not a number parses as 0. A value above the owned amount is clamped:
            // with 500 owned, typing 900 moves the slider to 500.
            long tInputValue = API.StringHelper.LongParse(fInput, 0);
            if (tInputValue > mChooseCurNums)
            {
                tInputValue = mChooseCurNums;
            }
            // The slider is set only when the value differs. Setting it calls ShowTradeInfo, which
            // rewrites the text and fires this handler again. The second time the value already
            // matches the slider, so the loop stops there.
            if (tInputValue != (long)mBarSlider.value)
            {
                mBarSlider.value = tInputValue;
            }
        }
        private void OnBarValueChanged(float fValue)
        {
            // The slider runs from 0 to the owned source amount, so its value is the amount
            // itself.
            ShowTradeInfo(fValue);
        }

        private void OnClickBtnCloseHandler()
        {
            // The service is stopped, closed and destroyed, in that order.
            API.UIService.Stop<ResTradePanelService>();
            API.UIService.Close<ResTradePanelService>();
            API.UIService.Destroy<ResTradePanelService>();
        }

        private void OnClickBtnSure()
        {
            // The checks run in a fixed order: a non-zero amount, room in the target store, then
            // enough of the source. The first failure shows its message and returns without
            // dispatching.
            if (mLeftBottomResNums <= 0)
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("ui_resTrade_cannotZero"), SystemType.Text);
                return;
            }
            // The cap test is strict. Holding 900 wood with a cap of 1000, a gain of 100 reaches
            // 1000 and is rejected.
            if (!IsRightSmallMaxLimit(mRightChooseType)) //目标资源仓库容量无法存储
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("ui_resTrade_desMaxUpLimit"), SystemType.Text);
                return;
            }
            if (!IsLeftSmallLimit(mLeftChooseType)) //原料资源不足够消耗
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("ui_resTrade_sourceNoEnough"), SystemType.Text);
                return;
            }
            // The receiver must read the values in this order: source type as int, amount as
            // int64, target type as int.
            VarStore args = VarStore.CreateVarStore();
            args.AddInt((int)mLeftChooseType);
            args.AddInt64(mLeftBottomResNums);
            args.AddInt((int)mRightChooseType);
            BubbleEvent bEvent = new BubbleEvent(1, args);
            DispatchEvent(bEvent); //派发给逻辑层
        }


        //******页面显示信息接口******
        private void ChooseLeftBtn(ResType fType, long fChooseNums)
        {
            // Reset path, used by InitShowInfo. It shows the empty-side frame, clears every
            // highlight, and sets the slider range to 0 up to fChooseNums with the value at 0.
            if (fType == ResType.None) //设置为默认状态
            {
                LeftFrame.SetActive(true);
                for (int i = 0; i < mLeftArr.Length; i++)
                {
                    mLeftArr[i].mSelectObj.SetActive(false);
                    mChooseCurNums = fChooseNums;
                    ShowLeftTopName(true);
                    ShowBottomSpriteInfo_Left();
                    mBarSlider.maxValue = mChooseCurNums;
                    mBarSlider.minValue = 0;
                    mBarSlider.value = 0f;
                    ShowTradeInfo(0); //显示中间交易资源值
                }
                return;
            }
            // The frame is hidden before the checks below, so it stays hidden even when the pick
            // is rejected.
            LeftFrame.SetActive(false);
            // Clicking the type that is already selected does nothing. Picking the type held on
            // the right is refused, and LeftDifRight shows the message.
            if (mLeftChooseType != fType && LeftDifRight(fType, mRightChooseType))
            {
                mLeftChooseType = fType;
                for (int i = 0; i < mLeftArr.Length; i++)
                {
                    mLeftArr[i].mSelectObj.SetActive(mLeftArr[i].mType == mLeftChooseType);
                }
                // The slider returns to 0 on each new source, so an amount never carries over to a
                // resource with a different owned count.
                mChooseCurNums = fChooseNums;
                ShowLeftTopName();
                ShowBottomSpriteInfo_Left();
                mBarSlider.maxValue = mChooseCurNums;
                mBarSlider.minValue = 0;
                mBarSlider.value = 0f;
                ShowTradeInfo(0);
            }
        }
        private void ChooseRightBtn(ResType fType)
        {
            // Reset path for the target side. It shows the frame, clears the highlights and
            // restores the placeholder title and the bottom icon.
            if (fType == ResType.None)
            {
                RightFrame.SetActive(true);
                for (int i = 0; i < mRightArr.Length; i++)
                {
                    mRightArr[i].mSelectObj.SetActive(false);
                    ShowRightTopName(true);
                    ShowBottomSpriteInfo_Right();
                }
                return;
            }
            RightFrame.SetActive(false);
            // Same rules as the left side: picking the current type again does nothing, and
            // matching the source type is refused.
            if (mRightChooseType != fType && LeftDifRight(mLeftChooseType, fType))
            {
                mRightChooseType = fType;
                for (int i = 0; i < mLeftArr.Length; i++)
                {
                    // The test reads types from the left table. This works because both tables
                    // list the resources in the same order.
                    mRightArr[i].mSelectObj.SetActive(mLeftArr[i].mType == mRightChooseType);
                }
                ShowRightTopName();
                ShowBottomSpriteInfo_Right();
            }
        }
        private void Click_Left_Food()
        {
            // The owned count comes from the left table entry, which ShowResInfo keeps up to date.
            ChooseLeftBtn(ResType.RESOURCE_TYPE_CROP, mLeftArr[0].mSum);
        }
        private void Click_Left_Wood()
        {
            ChooseLeftBtn(ResType.RESOURCE_TYPE_WOOD, mLeftArr[1].mSum);
        }
        private void Click_Left_Stone()
        {
            ChooseLeftBtn(ResType.RESOURCE_TYPE_STONE, mLeftArr[2].mSum);
        }
        private void Click_Left_Iron()
        {
            ChooseLeftBtn(ResType.RESOURCE_TYPE_METAL, mLeftArr[3].mSum);
        }
        private void Click_Right_Food()
        {
            ChooseRightBtn(ResType.RESOURCE_TYPE_CROP);
        }
        private void Click_Right_Wood()
        {
            ChooseRightBtn(ResType.RESOURCE_TYPE_WOOD);
        }
        private void Click_Right_Stone()
        {
            ChooseRightBtn(ResType.RESOURCE_TYPE_STONE);
        }
        private void Click_Right_Iron()
        {
            ChooseRightBtn(ResType.RESOURCE_TYPE_METAL);
        }

        /// <summary>
        /// Resets both sides, then ShowRatio sets mRatio from the role's market rate so later
        /// amounts use the current rate.
        /// </summary>
        public void InitShowInfo(int maxLevel)
        {
            mMaxMarketLevel = maxLevel;
            ChooseLeftBtn(ResType.None, 0);
            ChooseRightBtn(ResType.None);
            ShowRatio(API.Role.MarketRatio);
            ShowMarketLevel();
        }
        /// <summary>
        /// The caps are only stored here. Nothing is redrawn until the next confirm reads them.
        /// </summary>
        public void SetResMax(long fFood, long fWood, long fStone, long fMetal)
        {
            mMaxFood = fFood;
            mMaxWood = fWood;
            mMaxStone = fStone;
            mMaxMetal = fMetal;
        }
        /// <summary>
        /// Owned counts are stored only in the left table. The limit checks also read the target's
        /// holdings from it.
        /// </summary>
        public void ShowResInfo(ResType fType, long fNums)
        {
            switch (fType)
            {
                case ResType.RESOURCE_TYPE_CROP:
                    mLeftArr[0].SetNums(fNums);
                    break;
                case ResType.RESOURCE_TYPE_WOOD:
                    mLeftArr[1].SetNums(fNums);
                    break;
                case ResType.RESOURCE_TYPE_STONE:
                    mLeftArr[2].SetNums(fNums);
                    break;
                case ResType.RESOURCE_TYPE_METAL:
                    mLeftArr[3].SetNums(fNums);
                    break;
                default:
                    break;
            }
            // When the updated resource is the current source, the slider's upper bound follows
            // the new count. Unity's Slider clamps its value into the new range.
            if (mLeftChooseType == fType)
            {
                mChooseCurNums = fNums;
                mBarSlider.maxValue = mChooseCurNums;
            }
        }

        /// <summary> 显示上面文字名称 </summary>
        private void ShowLeftTopName(bool None = false)
        {
            // True shows the placeholder text for an unchosen side; otherwise the title uses the
            // chosen type's short name.
            if (None)
            {
                mlbTopLeftResName.text = API.Text.GetUIString("UI_ResTrade_10");
            }
            else
                mlbTopLeftResName.text = API.Text.GetUIString("UI_ResTrade_8", ResourceInfo.GetShortResNameByType(mLeftChooseType));
        }
        private void ShowRightTopName(bool None = false)
        {
            if (None)
            {
                mlbTopRightResName.text = API.Text.GetUIString("UI_ResTrade_11");
            }
            else
                mlbTopRightResName.text = API.Text.GetUIString("UI_ResTrade_8", ResourceInfo.GetShortResNameByType(mRightChooseType));
        }

        /// <summary> 传入L资源数量 显示交易信息 </summary>
        public void ShowTradeInfo(float fPercent)
        {
            // The slider value is truncated to a whole amount. The target amount is truncated as
            // well: with a ratio of 0.8, 125 gives 100 and 3 gives 2, from 2.4.
            mLeftBottomResNums = (int)fPercent;
            // Writing the text fires OnInputChanged. That value already equals the slider, so it
            // does not set the slider again.
            ShowInputText(mLeftBottomResNums);
            mRightBottomResNums = (int)(mLeftBottomResNums * mRatio);
            mlbRightChooseNums.text = API.StringHelper.StringBuilder(mRightBottomResNums);
        }

        /// <summary> 显示oriTarget下方图标和文字 </summary>
        private void ShowBottomSpriteInfo_Left()
        {
            mspLelfChooseSp.ChangeSprite(ResourceInfo.GetResSpriteName(mLeftChooseType));
            mlbLeftChooseName.text = ResourceInfo.GetShortResNameByType(mLeftChooseType);
        }
        private void ShowBottomSpriteInfo_Right()
        {
            mspRightChooseSp.ChangeSprite(ResourceInfo.GetResSpriteName(mRightChooseType));
            mlbRightChooseName.text = ResourceInfo.GetShortResNameByType(mRightChooseType);
        }
        private void ShowInputText(long fValue)
        {
            // Caps the shown text at the owned amount, the same bound as the slider's maximum.
            if (fValue > mChooseCurNums)
            {
                fValue = mChooseCurNums;
            }
            mInputResValue.text = Convert.ToString(fValue);
        }

        /// <summary> 显示汇率 </summary>
        public void ShowRatio(int fLeft)
        {
            // The label shows the exchange as 100 source to fLeft target.
            mlbRatio.text = API.Text.GetUIString("UI_ResTrade_6", 100, fLeft);
            mRatio = fLeft / 100f;
        }
        public void ShowMarketLevel()
        {
            int tCurGrade = API.Role.MarketRatio;
            // Integer division gives the level from the rate. With a start value of 80 and a step
            // of 2, a rate of 90 gives level 5.
            int curLv = (tCurGrade - mInitRatioValue) / mRatioStep;
            mlbMarketLv.text = API.Text.GetUIString("UI_ResTrade_7", curLv, mMaxMarketLevel);
        }

        /// <summary> 左右栏位表示的资源(二选一):只能有一方为空,比较fLeft和fRight是否相同 </summary>
        private bool LeftDifRight(ResType fLeft, ResType fRight)
        {
            // Passes whenever the types differ, or when either side has not been chosen yet. It
            // blocks picking the resource already chosen on the other side.
            if (fLeft != fRight || fLeft == ResType.None || fRight == ResType.None)
            {
                return true;
            }
            else
            {
                // The warning is shown here, so callers just stop when this returns false.
                API.CommonUI.ShowSystemText(API.Text.GetUIString("ui_resTrade_cannotSame"), SystemType.Text);
                return false;
            }
        }
        /// <summary> 检验右边最大限制是否小于目标资源的上限 </summary>
        private bool IsRightSmallMaxLimit(ResType fType)
        {
            // Compares current holdings of the target plus the amount to be gained against that
            // resource's cap.
            switch (fType)
            {
                case ResType.RESOURCE_TYPE_CROP:
                    return mLeftArr[0].mSum + mRightBottomResNums < mMaxFood;
                case ResType.RESOURCE_TYPE_WOOD:
                    return mLeftArr[1].mSum + mRightBottomResNums < mMaxWood;
                case ResType.RESOURCE_TYPE_STONE:
                    return mLeftArr[2].mSum + mRightBottomResNums < mMaxStone;
                case ResType.RESOURCE_TYPE_METAL:
                    return mLeftArr[3].mSum + mRightBottomResNums < mMaxMetal;
                default:
                    // A target still None lands here, so confirming without a target logs an error
                    // and shows the capacity message.
                    LogHelper.LogError("IsSmallMaxLimit() type is error!!!! ftype:" + fType);
                    return false;
            }
        }
        /// <summary> 检验左面底部资源值是否</summary>
        private bool IsLeftSmallLimit(ResType fType)
        {
            switch (fType)
            {
                case ResType.RESOURCE_TYPE_CROP:
                    // The comparison uses less-or-equal, so the whole owned amount can be traded.
                    return mLeftBottomResNums <= mLeftArr[0].mSum;
                case ResType.RESOURCE_TYPE_WOOD:
                    return mLeftBottomResNums <= mLeftArr[1].mSum;
                case ResType.RESOURCE_TYPE_STONE:
                    return mLeftBottomResNums <= mLeftArr[2].mSum;
                case ResType.RESOURCE_TYPE_METAL:
                    return mLeftBottomResNums <= mLeftArr[3].mSum;
                default:
                    LogHelper.LogError("IsSmallMaxLimit() type is error!!!! ftype:" + fType);
                    return false;
            }
        }
    }
}
