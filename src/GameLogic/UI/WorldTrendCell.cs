/**
 * @file     WorldTrendCell.cs
 * @brief    世界大势,单个CELL
 * @date     2017.9.26
 * @version  v1.0
 */

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Launch.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Utils;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Event;
using Civilization.GameLogic.Manager;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// One row of the world trend list. SetData takes a WorldTrendHelper.TrendCellData and fills
    /// the age state label, name, icon and mask, the condition block, the result text and the award
    /// button. The get button raises a BubbleEvent carrying the age id.
    /// </summary>
    public class WorldTrendCell : ScrollCellBase
	{
        private CText mlbAgeState;
        private CText mlbAgeName;
        private CImage mspAgeIcon;

        /// <summary>
        /// The condition background and the down arrow below are switched together by
        /// SetInfoActive.
        /// </summary>
        private GameObject mConditionNode;
        private CText mlbConditionTitle;
        private CText mlbConditionTime;
        private CText mlbConditionNums;
        private GameObject mimgDownTitle;

        private CText mlbResultTitle;
        private CText mlbResultInfo;

        /// <summary>
        /// mbtnAwardIamge and mimageAward are both taken from "awardNode/awardbtn", so they are the
        /// same node looked up as a button and as an image.
        /// </summary>
        private CButton mbtnAwardIamge;
        private CImage mimageAward;
        private CButton mbtnAwardBtn;
        private GameObject mMaskObject;
        /// <summary>
        /// Highlight effect on the award icon. ShowAwardBtn turns it on for an unclaimed reward,
        /// and any click on the get button turns it off.
        /// </summary>
        private GameObject mEffect;
 

        public WorldTrendCell()
        {
        }

        /// <summary>
        /// Init must run before SetData, because the Show* methods use these fields without null
        /// checks. The listener added here is removed in Destroy.
        /// </summary>
        public override void Init()
        {
            mlbAgeState = GetChild<CText>("LeftIconNode/ageState");
            mlbAgeName = GetChild<CText>("LeftIconNode/ageName");
            mspAgeIcon = GetChild<CImage>("LeftIconNode/icon");
            mMaskObject = GetChild("imgMask");

            mConditionNode = GetChild("ConditionNode");
            mlbConditionTitle = GetChild<CText>("ConditionNode/titlelb");
            mlbConditionTime = GetChild<CText>("ConditionNode/timelb");
            mlbConditionNums = GetChild<CText>("ConditionNode/occupylable");
            mimgDownTitle = GetChild("RightBg/imgDownTitle");

            mlbResultTitle = GetChild<CText>("ResultNode/titlelb");
            mlbResultInfo = GetChild<CText>("ResultNode/Scroll View/Viewport/Content");

            mbtnAwardIamge = GetChild<CButton>("awardNode/awardbtn");
            mimageAward = GetChild<CImage>("awardNode/awardbtn");
            mbtnAwardBtn = GetChild<CButton>("awardNode/getbtn");
            mbtnAwardBtn.onClick.AddListener(OnClickAwardGet);
       
            mEffect = GetChild("awardNode/awardbtn/Effect");
        }
      
        public override void Destroy()
        {
            if (this.mbtnAwardBtn != null)          
                this.mbtnAwardBtn.onClick.RemoveListener(OnClickAwardGet);

            base.Destroy();
        }

        public override void SetData(object value)
        {
            // The base call stores the value in m_data, which is read right after. If the data or
            // its config is missing, every control keeps its current content.
            base.SetData(value);
            WorldTrendHelper.TrendCellData _unit = this.m_data as WorldTrendHelper.TrendCellData;
            if ((_unit != null) && (_unit.mConfigInfo != null))
            {
                this.ShowAgeState(_unit.mAgeState);

                this.ShowAgeName(_unit.mConfigInfo.AgeName);

                this.ShowAgeSprite(_unit);

                // ShowAwardBtn must run after ShowCondition. For History and Now, ShowCondition
                // turns the get button on with a white icon, and ShowAwardBtn then hides it and
                // greys the icon when the reward has already been received.
                this.ShowCondition(_unit);

                this.ShowResult(_unit);

                this.ShowAwardBtn(_unit.mAgeState, _unit.mAwardState);
            }
        }
        /// <summary>
        /// 时代状态显示
        /// </summary>
        /// <param name="fState"></param>
        private void ShowAgeState(WorldTrendHelper.AgeState fState)
        {
            // A state of None matches no case and leaves the label text unchanged.
            switch (fState)
            {
                case WorldTrendHelper.AgeState.History:
                    this.mlbAgeState.text = API.Text.GetUIString("ui_WorldTrend_history");
                    break;

                case WorldTrendHelper.AgeState.Now:
                    this.mlbAgeState.text = API.Text.GetUIString("ui_WorldTrend_now");
                    break;

                case WorldTrendHelper.AgeState.Future:
                    this.mlbAgeState.text = API.Text.GetUIString("ui_WorldTrend_futrue");
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// 时代名称显示
        /// </summary>
        /// <param name="fuistring"></param>
        private void ShowAgeName(string fuistring)
        {
            this.mlbAgeName.text = API.Text.GetUIString(fuistring);
        }
        /// <summary>
        /// 时代形象和遮罩
        /// </summary>
        /// <param name="funit"></param>
        private void ShowAgeSprite(WorldTrendHelper.TrendCellData funit)
        {
            //显示形象
            this.mspAgeIcon.ChangeSprite(funit.mConfigInfo.AgIcon);

            // The mask covers History and Future ages and is removed only for the current age.
            // None leaves it as it was.
            switch (funit.mAgeState)
            {
                case WorldTrendHelper.AgeState.History:
                    //历史状态显示遮罩

                    SetMaskObjectAct(true);
                    break;

                case WorldTrendHelper.AgeState.Now:
                    SetMaskObjectAct(false);
                    break;

                case WorldTrendHelper.AgeState.Future:
                    SetMaskObjectAct(true);
                    break;
                default:

                    break;
            }
        }

        /// <summary>
        /// 遮罩
        /// </summary>
        /// <param name="isShow"></param>
        private void SetMaskObjectAct(bool isShow)
        {
            this.mMaskObject.SetActive(isShow);
        }

        private void SetInfoActive(bool isShow)
        {
            //条件的背景
            this.mConditionNode.SetActive(isShow);
            //向下的箭头
            this.mimgDownTitle.SetActive(isShow);
        }

        private void SetAwardInfoAct(bool isShow)
        {
            // The icon tint follows the button: white while the get button is shown, grey while it
            // is hidden.
            this.mbtnAwardBtn.gameObject.SetActive(isShow);
            //隐藏领取按钮的同时将奖励的图标设置为灰度
            if (isShow)
            {
                this.mimageAward.color = Color.white;
            }
            else
            {
                this.mimageAward.color = Color.gray;
            }
        }

        /// <summary>
        /// 条件显示
        /// </summary>
        /// <param name="funit"></param>
        private void ShowCondition(WorldTrendHelper.TrendCellData funit)
        {
            // Future ages hide both the condition and award blocks. History ages show the award
            // block but hide the condition block. Only the current age fills in the timing and
            // count text. The title is set for History and Now alike.
            if (funit.mAgeState != WorldTrendHelper.AgeState.Future)
            {
                this.mlbConditionTitle.text = API.Text.GetUIString(funit.mConfigInfo.ConditionTitle);

                string time_string = string.Empty;

                string tipStr = string.Empty;
                switch (funit.mAgeState)
                {
                    case WorldTrendHelper.AgeState.History:
                        
                        this.SetInfoActive(false);
                        this.SetAwardInfoAct(true);

                        break;

                    case WorldTrendHelper.AgeState.Now:
                        {
                            this.SetInfoActive(true);
                            this.SetAwardInfoAct(true);

                            int _day = 0;
                            int _hour = 0;
                            int _min = 0;
                            int _sec = 0;

                            // Elapsed seconds since the age began are split into day, hour, minute
                            // and second, and only day and hour go into time_string. For example,
                            // 90000 seconds gives 1 day and 1 hour.
                            API.Tools.ConvertSecondToDate(API.GameTime.GetServerTimestamp - funit.mAgeBeginTime, ref _day, ref _hour, ref _min, ref _sec);

                            time_string = API.Text.GetUIString("ui_WorldTrend_conditionTimeUse", _day, _hour);

                            // Each era picks its own time text key. mAgeDay is divided by 86400 to
                            // get whole days, so 604800 becomes 7. The peace era fills the count
                            // from mCurCityNums, while the kingdom, emperor and new hegemony
                            // branches leave tipStr empty.
                            if (funit.mAgeID == (int)WorldTrendHelper.EraIndex.ERA_INDEX_PEACE) //和平时期
                            {
                                tipStr = API.Text.GetUIString("ui_WorldTrend_conditionNumsUse", funit.mCurCityNums);

                                this.mlbConditionTime.text = API.Text.GetUIString("ui_WorldTrend_conditionTime", funit.mAgeDay / 86400, time_string);

                                this.mlbConditionNums.text = API.Text.GetUIString(funit.mConfigInfo.ConditionNums, tipStr);
                            }
                            else if (funit.mAgeID == (int)WorldTrendHelper.EraIndex.ERA_INDEX_KINGDOM) //国王时代
                            {
                                //是否是旧世界
                                if (API.Role.IsOldWorld)
                                {
                                    // In an old world the kingdom era shows conditionTime5 with
                                    // the elapsed time only. Any other world uses the generic
                                    // conditionTime with the configured day total.
                                    this.mlbConditionTime.text = API.Text.GetUIString("ui_WorldTrend_conditionTime5", time_string);
                                    this.mlbConditionNums.text = API.Text.GetUIString(funit.mConfigInfo.ConditionNums, tipStr);
                                }
                                else
                                {
                                    this.mlbConditionTime.text = API.Text.GetUIString("ui_WorldTrend_conditionTime", funit.mAgeDay / 86400, time_string);

                                    this.mlbConditionNums.text = API.Text.GetUIString(funit.mConfigInfo.ConditionNums, tipStr);
                                }

                            }
                            else if(funit.mAgeID == (int)WorldTrendHelper.EraIndex.ERA_INDEX_EMPEROR) //皇帝时期
                            {
                                // The emperor era uses conditionTime7 on a Normal server and the
                                // generic day-total text on any other world type.
                                if (API.Role.WorldType == Launch.Define.LogicDefine.E_SvrType.Normal)
                                {
                                    this.mlbConditionTime.text = API.Text.GetUIString("ui_WorldTrend_conditionTime7", time_string);
                                    this.mlbConditionNums.text = API.Text.GetUIString(funit.mConfigInfo.ConditionNums, tipStr);
                                }
                                else
                                {
                                    this.mlbConditionTime.text = API.Text.GetUIString("ui_WorldTrend_conditionTime", funit.mAgeDay / 86400, time_string);

                                    this.mlbConditionNums.text = API.Text.GetUIString(funit.mConfigInfo.ConditionNums, tipStr);
                                }
                            }
                            else if(funit.mAgeID == (int)WorldTrendHelper.EraIndex.ERA_INDEX_HEGEMONY) //新霸主
                            {
                                // The new hegemony era uses conditionTime9 on an Oldland server
                                // and the generic day-total text elsewhere.
                                if (API.Role.WorldType == Launch.Define.LogicDefine.E_SvrType.Oldland)
                                {
                                    this.mlbConditionTime.text = API.Text.GetUIString("ui_WorldTrend_conditionTime9", time_string);
                                    this.mlbConditionNums.text = API.Text.GetUIString(funit.mConfigInfo.ConditionNums, tipStr);
                                }
                                else
                                {
                                    this.mlbConditionTime.text = API.Text.GetUIString("ui_WorldTrend_conditionTime", funit.mAgeDay / 86400, time_string);

                                    this.mlbConditionNums.text = API.Text.GetUIString(funit.mConfigInfo.ConditionNums, tipStr);
                                }
                            }
                            else if (funit.mAgeID == (int)WorldTrendHelper.EraIndex.ERA_INDEX_HEGEMONY2) //霸主
                            {
                                // HEGEMONY2 uses conditionTime8 on every world type, with the
                                // count taken from mCurGuildNums.
                                tipStr = API.Text.GetUIString("ui_WorldTrend_conditionNumsUse", funit.mCurGuildNums);
                                this.mlbConditionTime.text = API.Text.GetUIString("ui_WorldTrend_conditionTime8", time_string);
                                this.mlbConditionNums.text = API.Text.GetUIString(funit.mConfigInfo.ConditionNums, tipStr);
                            }
                            else
                            {
                                // Eras not matched above, such as war and castle, use the generic
                                // day-total text with the guild count.
                                tipStr = API.Text.GetUIString("ui_WorldTrend_conditionNumsUse", funit.mCurGuildNums);
                                this.mlbConditionTime.text = API.Text.GetUIString("ui_WorldTrend_conditionTime", funit.mAgeDay / 86400, time_string);
                                this.mlbConditionNums.text = API.Text.GetUIString(funit.mConfigInfo.ConditionNums, tipStr);
                            }

                        }
                        break;

                    default:

                        // Future ages were filtered out above, so only None, or any other value
                        // outside the three states, reaches this warning.
                        LogHelper.LogWarning("condition type is error!!! funit.mAgeState:" + funit.mAgeState);

                        break;
                }

            }
            else //未来开放的不显示
            {
                this.SetInfoActive(false);
                this.SetAwardInfoAct(false);
            }
        }
        /// <summary>
        /// 奖励结果显示
        /// </summary>
        /// <param name="funit"></param>
        private void ShowResult(WorldTrendHelper.TrendCellData funit)
        {
            // The result title and body are localized from the config keys ResultTile and Result
            // on every SetData call, whatever the age state.
            this.mlbResultTitle.text = API.Text.GetUIString(funit.mConfigInfo.ResultTile);
            this.mlbResultInfo.text = API.Text.GetUIString(funit.mConfigInfo.Result);

        }

        /// <summary>
        /// 领取按钮
        /// </summary>
        /// <param name="fAgeState"></param>
        /// <param name="fAwardState"></param>
        private void ShowAwardBtn(WorldTrendHelper.AgeState fAgeState, WorldTrendHelper.TrendAwardState fAwardState)
        {
            // Does nothing for Future ages, whose award block ShowCondition has already hidden.
            // Received hides the get button and greys the icon. Any other state, including None,
            // shows the button and the effect with a white icon.
            if (fAgeState != WorldTrendHelper.AgeState.Future)
            {
                if (fAwardState == WorldTrendHelper.TrendAwardState.ERA_REWARD_RECEIVE)
                {
                    this.mbtnAwardBtn.gameObject.SetActive(false);

                    // The image component on the button's node is the same one held in
                    // mimageAward.
                    CImage _img = this.mbtnAwardIamge.GetComponent<CImage>();

                    _img.color = Color.gray;
                }
                else
                {
                    this.mbtnAwardBtn.gameObject.SetActive(true);
                    mEffect.SetActive(true);
                    CImage _img = this.mbtnAwardIamge.GetComponent<CImage>();

                    _img.color = Color.white;
                }
            }


        }

        /// <summary>
        /// Only a reward in the ERA_REWARD_NOT_RECEIVE state dispatches a BubbleEvent with id 1 and
        /// a store holding just mAgeID. The cell does not change mAwardState itself. The effect is
        /// turned off on every click, whatever the state.
        /// </summary>
        private void OnClickAwardGet()
        {
            WorldTrendHelper.TrendCellData _data = this.m_data as WorldTrendHelper.TrendCellData;
            if (_data == null)
            {
                return;
            }

            if (_data.mAwardState == WorldTrendHelper.TrendAwardState.ERA_REWARD_NOT_RECEIVE)
            {
                VarStore _vs = VarStore.CreateVarStore();
                _vs.AddInt(_data.mAgeID);
                BubbleEvent _evt = new BubbleEvent(1, _vs);
                DispatchEvent(_evt);
            }

            mEffect.SetActive(false);
        }
    }

}
