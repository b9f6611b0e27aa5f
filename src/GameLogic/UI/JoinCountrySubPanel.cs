/// 加入国家面板
using Civilization.Core.Var;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Launch.Language;
using System;
using System.Collections;
using System.Collections.Generic;
using Civilization.Lanuch.SystemText;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.GameLogic.Delegate;
using Civilization.Core.Var;
using Civilization.GameLogic.Event;
using Civilization.Core.Helpers;
using Civilization.GameLogic.GameFuncSwitch;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// Panel where the player picks a country to join. It is filled from the role's
    /// CreateRoleCountryNew string, lists the countries in a horizontal loop scroll, and tracks the
    /// tapped country in mCountryOpenData. The join button sends that country's ID to the server.
    /// It also resizes its own RectTransform to fit the screen's aspect ratio.
    /// </summary>
    public class JoinCountrySubPanel : ISubUI
    {
        #region 变量

        private RectTransform mLoopHorizontalScrollRectTransform = null;//国家滑动框rect
        private LoopHorizontalScrollRect mLoopHorizontalScrollRect = null;//国家滑动框
        private HorizontalLayoutGroup mHorizontalLayoutGroup = null;//水平布局
        private CText mTips = null;//提示
        private CText mCurrentJoinCountryTxt = null;//当前加入的国家txt
        private CButton mJointBtn = null;//加入按钮
        private CText mBtnText = null;//按钮文本
        private CText mSetMainCityText = null;//设置主城txt
        private RectTransform mFFRectTrans;
        /// <summary>
        /// Rebuilt from scratch on every CreateRoleCountryNew change. Its objects are also the data
        /// items handed to the scroll cells.
        /// </summary>
        private List<CountryOpenData> mCountryOpenDataList = null;//国家开启数据
        /// <summary>
        /// Set by the cell click handler even when the tapped country is closed. The list rebuild
        /// does not clear it, so an earlier selection stays the join target.
        /// </summary>
        private CountryOpenData mCountryOpenData = null;//当前选中的国家

        #endregion

        #region 常量

        //适配屏幕相关
        const float MATCH_HEIGHT_RATIO = 16.0f / 9.0f;
        /// <summary>
        /// Lower bound of the middle branch in ScreenAdaption; narrower screens fall to the fixed
        /// 1280x720 branch.
        /// </summary>
        const float MIN_MATCH_WIDTH_RATIO = 1.33f;
        const float MAX_MATCH_WIDTH_RATIO = 2.3f;

        #endregion

        #region 父类

        public JoinCountrySubPanel(GameObject obj)
            : base(obj, 0, false, false)
        {

        }

        public override void OnStart()
        {
            base.OnStart();

            // Cells are created as JoinCountryScrollCell. Taps on them reach this panel as
            // BUBBLE_WIND_OPENCOUNTRY bubble events, which OnDestroy removes again.
            mLoopHorizontalScrollRect = this.GetChild<LoopHorizontalScrollRect>("CountryScroll");
            if (mLoopHorizontalScrollRect != null)
            {
                mLoopHorizontalScrollRect.SetCellClass<JoinCountryScrollCell>();
                mLoopHorizontalScrollRect.AddEventListener(BubbleEventType.BUBBLE_WIND_OPENCOUNTRY, OnConfirmBubbleEventHandler);
            }
            mLoopHorizontalScrollRectTransform = this.GetChild<RectTransform>("CountryScroll");
            mHorizontalLayoutGroup = this.GetChild<HorizontalLayoutGroup>("CountryScroll/Content");

            mTips = this.GetChild<CText>("DialogArea/Dialog/content");
            if (mTips != null)
            {
                mTips.text = string.Empty;
                // Arabic and Persian are right-to-left languages, so the tip text is anchored to
                // the right.
                if (Language.LanguageVersion == Language.LanguageType.Arab || Language.LanguageVersion == Language.LanguageType.Persian)//阿刺伯 波斯
                {
                    mTips.alignment = TextAnchor.MiddleRight;
                }
            }
            mCurrentJoinCountryTxt = this.GetChild<CText>("DialogArea/Dialog/CurrentJoinCountry");
            if (mCurrentJoinCountryTxt != null)
            {
                mCurrentJoinCountryTxt.text = string.Empty;
            }
            mJointBtn = this.GetChild<CButton>("DialogArea/JoinBtn");
            if (mJointBtn != null)
            {
                mJointBtn.onClick.AddListener(OnJoinBtnClick);
            }
            mBtnText = this.GetChild<CText>("DialogArea/JoinBtn/Text");
            if (mBtnText != null)
            {
                // Players above level 1 get a different button caption and the main-city line.
                // Level 1 players get the join caption and no such line.
                if (API.Role.Level > 1)
                {
                    mBtnText.text = API.Text.GetUIString("UIMyCity001");
                }
                else
                {
                    mBtnText.text = API.Text.GetUIString("CreatPowerPanelJoinCountry003");
                }
            }

            mSetMainCityText = this.GetChild<CText>("DialogArea/Dialog/SetMainCity");
            if (mSetMainCityText != null)
            {
                if (API.Role.Level > 1)
                {
                    mSetMainCityText.gameObject.SetActive(true);
                    string sLevel = API.Text.GetUIString("UIUnLockRegion007", API.Role.Level);
                    // Shows the role name and the level text separated by a space.
                    mSetMainCityText.text = API.StringHelper.StringBuilder(API.Role.Name, " ", sLevel);
                }
                else
                {
                    mSetMainCityText.gameObject.SetActive(false);
                }
            }
            // The panel's own RectTransform, resized by ScreenAdaption.
            mFFRectTrans = this.GetComponent<RectTransform>();
            // Screen changes trigger a resize. This registration is paired with the Remove in
            // OnDestroy.
            API.Event.Add(Launch.Event.EventDefine.Reserved_Message_Define_9, OnScreenChanged);
        }

        public override void OnDestroy()
        {
            if (mLoopHorizontalScrollRect != null)
            {
                // Listeners and cells are cleared before the reference is dropped, so that no cell
                // event calls back into a destroyed panel.
                mLoopHorizontalScrollRect.RemoveEventListeners();
                mLoopHorizontalScrollRect.ClearCells();
                mLoopHorizontalScrollRect = null;
            }

            if (mJointBtn != null)
            {
                mJointBtn.onClick.RemoveAllListeners();
                mJointBtn = null;
            }
            // Undoes the BindProp made in Open, so later property changes do not rebuild a
            // destroyed panel.
            API.Role.UnBindProp("CreateRoleCountryNew", OnCreateRoleCountryNewPropChange);
            API.Event.Remove(Launch.Event.EventDefine.Reserved_Message_Define_9, OnScreenChanged);
            base.OnDestroy();
        }
        public override void Open(VarStore store = null)
        {
            base.Open(store);
            // The handler is bound on each Open and only unbound in OnDestroy. It is then called
            // once by hand, so the list is filled at open time rather than waiting for the next
            // property change.
            API.Role.BindProp("CreateRoleCountryNew", OnCreateRoleCountryNewPropChange, false);
            OnCreateRoleCountryNewPropChange();
            // Resizes at open as well, since the screen may have changed while the panel was
            // closed.
            ScreenAdaption();
        }

        #endregion
        private void OnScreenChanged(ObjectEvent oEvent)
        {
            ScreenAdaption();
        }
        private void ScreenAdaption()//适配屏幕变化
        {
            // Width over height. For example, 1920x1080 gives 1.78 and 2340x1080 gives about 2.17.
            float sFFRatio = ((float)Screen.width / (float)(Screen.height));
            if (mFFRectTrans != null)
            {
                if (sFFRatio >= 2f) //超长屏
                {
                    // Height stays 720 and width grows with the ratio. For example, a ratio of
                    // 2.17 gives about 1560x720.
                    mFFRectTrans.sizeDelta = new Vector2(sFFRatio * 720, 720);
                }
                else if (sFFRatio >= MIN_MATCH_WIDTH_RATIO)  //ipad、ate
                {
                    // Despite its name, this is the height. For any ratio of 1.33 or more,
                    // height/width*720 is at most about 541, so the clamp below always makes it
                    // 720.
                    float nWidth = Screen.height / (float)Screen.width * 720f;
                    if (nWidth < 720)
                    {
                        nWidth = 720;
                    }
                    // Despite its name, this is the width, and it is passed as x below. A ratio of
                    // 1.78 gives 1280. A ratio of 1.9 gives 1368. Anything under 1.78 is raised to
                    // 1280.
                    float nHeight = Screen.width / (float)Screen.height * 720f;
                    if (nHeight < 1280)
                    {
                        nHeight = 1280;
                    }
                    mFFRectTrans.sizeDelta = new Vector2(nHeight, nWidth);
                }
                else //全面屏
                {
                    // 720/1.33 is about 541, so this branch always ends at 1280x720.
                    float nHeight = 720 / MIN_MATCH_WIDTH_RATIO;
                    if (nHeight < 720)
                    {
                        nHeight = 720;
                    }
                    float nWidth = 1280;
                    mFFRectTrans.sizeDelta = new Vector2(nWidth, nHeight);
                }
            }
        }
        #region

        /// <summary>
        /// CreateRoleCountryNew属性变化
        /// </summary>
        private void OnCreateRoleCountryNewPropChange()
        {
            //解析
            mCountryOpenDataList = new List<CountryOpenData>();
            string CreateRoleCountryNew = API.Role.CreateRoleCountryNew;
            // Expected shape is "id,open;id,open". Empty segments are dropped here.
            string[] countryArray = API.StringHelper.Split(CreateRoleCountryNew, ';', StringSplitOptions.RemoveEmptyEntries);
            if (countryArray != null)
            {
                for (int i = 0; i < countryArray.Length; i++)
                {
                    string country = countryArray[i];
                    if (!string.IsNullOrEmpty(country))
                    {
                        string[] countryArray1 = API.StringHelper.Split(country, ',', StringSplitOptions.RemoveEmptyEntries);
                        // Entries with fewer than two comma-separated fields are skipped. Fields
                        // beyond the second are ignored.
                        if (countryArray1 != null && countryArray1.Length > 1)
                        {
                            string countryID = countryArray1[0];
                            string isOpen = countryArray1[1];
                            // The open flag is passed by ref through ResolveMoreLanguage for the
                            // current language before it is parsed as a bool.
                            API.StringHelper.ResolveMoreLanguage(Language.LanguageVersion, ref isOpen);
                            CountryOpenData data = new CountryOpenData();
                            data.CountryID = countryID;
                            data.BeOpen = API.StringHelper.BoolParse(isOpen);
                            DJoinCountrySer sCountries = API.Serial.GetXmlSerializer<DJoinCountrySer>();
                            if (sCountries != null)
                            {
                                // Name and background image come from the country XML by ID. If
                                // the serializer or the entry is missing, they keep their
                                // defaults, but the country is still added.
                                DJoinCountryInfo joinInfo = sCountries.GetByID(countryID);
                                if (joinInfo != null)
                                {
                                    data.Name = joinInfo.Name;
                                    data.BgImageStr = joinInfo.BgImage;
                                }
                            }
                            mCountryOpenDataList.Add(data);
                        }
                    }
                }
            }

            for (int j = 0; j < mCountryOpenDataList.Count; j++)
            {
                // Every item carries the total country count. With three parsed entries, each gets
                // 3.
                mCountryOpenDataList[j].CountryCount = mCountryOpenDataList.Count;
            }
            //刷新后添加数据
            if (mLoopHorizontalScrollRect != null)
            {
                // Old cells are cleared before the new list is set. RefillCells then refills using
                // RefillCellType.MIDDLE. The ArrayList is a new collection holding the same
                // CountryOpenData objects.
                mLoopHorizontalScrollRect.ClearCells();
                mLoopHorizontalScrollRect.SetObjectsToFill(new ArrayList(mCountryOpenDataList));
                mLoopHorizontalScrollRect.RefillCells((int)RefillCellType.MIDDLE);
            }

            if (mTips != null)
            {
                // The switches are checked in a fixed priority order and the first enabled one
                // picks the tip. If none are enabled, the tip keeps whatever text it already had.
                if (API.GameFunc.GetUpdateModuleGameFuncSate(SWITCH_UPDATA_MODULE.SWITCH_UPDATA_MODULE_ID_ANCIENT))
                {
                    mTips.text = API.Text.GetUIString("JoinCountrySubPanel002");
                }
                else if (API.GameFunc.GetUpdateModuleGameFuncSate(SWITCH_UPDATA_MODULE.SWITCH_UPDATA_MODULE_ID_NEWPLAYERPROTECT))
                {
                    mTips.text = API.Text.GetUIString("JoinCountrySubPanel001");
                }
                else if (API.GameFunc.GetUpdateModuleGameFuncSate(SWITCH_UPDATA_MODULE.SWITCH_UPDATA_MODULE_ID_CAMP))
                {
                    mTips.text = API.Text.GetUIString("JoinCountrySubPanel004");
                }
                else if (API.GameFunc.GetUpdateModuleGameFuncSate(SWITCH_UPDATA_MODULE.SWITCH_UPDATA_MODULE_ID_CROSS))
                {
                    mTips.text = API.Text.GetUIString("JoinCountrySubPanel005");
                }
                else if (API.GameFunc.GetUpdateModuleGameFuncSate(SWITCH_UPDATA_MODULE.SWITCH_UPDATA_MODULE_ID_MATCH))
                {
                    mTips.text = API.Text.GetUIString("JoinCountrySubPanel007");
                }
                else if (API.GameFunc.GetUpdateModuleGameFuncSate(SWITCH_UPDATA_MODULE.SWITCH_UPDATA_MODULE_ID_TRESURE))
                {
                    mTips.text = API.Text.GetUIString("JoinCountrySubPanel003");
                }
                else if (API.GameFunc.GetUpdateModuleGameFuncSate(SWITCH_UPDATA_MODULE.SWITCH_UPDATA_MODULE_ID_CIVILIZATION))
                {
                    mTips.text = API.Text.GetUIString("JoinCountrySubPanel008");
                }
            }
        }

        /// <summary>
        /// 加入按钮点击
        /// </summary>
        private void OnJoinBtnClick()
        {
            // No country has been tapped yet. This uses the same message as a closed country.
            if (mCountryOpenData == null)
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("CreatPowerPanelJoinCountry007"), SystemType.Text);
                return;
            }
            if (mCountryOpenData.BeOpen)//开启
            {
                // The display name is looked up under the key "AncientCountry_" followed by the
                // country ID. The confirm message takes that name twice.
                string countryName = API.StringHelper.StringBuilder("AncientCountry_", mCountryOpenData.CountryID);
                string name = API.Text.GetUIString(countryName);
                string msg = API.Text.GetUIString("CreatPowerPanelJoinCountry006", name, name);
                // With the ANCIENT module on, the request is only sent after the player confirms
                // in an OK/Cancel box. Otherwise it is sent at once.
                if (API.GameFunc.GetUpdateModuleGameFuncSate(SWITCH_UPDATA_MODULE.SWITCH_UPDATA_MODULE_ID_ANCIENT))
                {
                    API.CommonUI.ShowMsgBox(msg, MessageBoxType.OK_CANCEL,
                        (VarStore temp) =>
                        {
                            VarStore sData = VarStore.CreateVarStore();
                            // The payload is the int 2 followed by the country ID parsed to an
                            // int.
                            sData.AddInt(2);
                            // The lambda reads mCountryOpenData when OK is pressed, not when the
                            // box opens. A tap on another country while the box is up changes what
                            // gets sent.
                            sData.AddInt(API.StringHelper.IntParse(mCountryOpenData.CountryID));
                            Helper.Net.SendCustom(Msg.MsgCustomOp.G2C_REGIONBATTLE_SET_POSITION, sData);
                        }
                        );
                }
                else
                {
                    // Builds the same payload as the confirm path, sent without asking.
                    VarStore sData = VarStore.CreateVarStore();
                    sData.AddInt(2);
                    sData.AddInt(API.StringHelper.IntParse(mCountryOpenData.CountryID));
                    Helper.Net.SendCustom(Msg.MsgCustomOp.G2C_REGIONBATTLE_SET_POSITION, sData);
                }

            }
            else//未开启
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("CreatPowerPanelJoinCountry007"), SystemType.Text);
                return;
            }
        }

        /// <summary>
        /// 点击国家响应
        /// </summary>
        /// <param name="bEvent"></param>
        void OnConfirmBubbleEventHandler(BubbleEventBase bEvent)
        {
            BubbleEvent e = bEvent as BubbleEvent;
            if (e      != null && e.data != null)
            {
                // The bubble data holds the cell index in slot 0 and its CountryOpenData in slot
                // 1.
                int nIndex = e.data.GetInt(0);
                // Assigned before the open check, so tapping a closed country still replaces the
                // previous selection. A later join click then reports that country as unavailable.
                mCountryOpenData = e.data.GetObject(1) as CountryOpenData;
                if (mCountryOpenData != null)
                {
                    if (!mCountryOpenData.BeOpen)
                    {
                        // For a closed country, the tip depends on whether the player has already
                        // chosen a province. Either way, the scroll highlight and current-country
                        // text are left unchanged.
                        if (API.Role.IsAlreadyChooseProvince())
                        {
                            //得到第一个确认位置的国家
                            if (mCountryOpenDataList != null && mCountryOpenDataList.Count > 0)
                            {
                                // Uses the first open country in list order. If none is open, no
                                // tip is shown.
                                CountryOpenData sData = mCountryOpenDataList.Find((obj) =>
                                {
                                    return obj.BeOpen;
                                });
                                if (sData != null)
                                {
                                    string sContryName = API.StringHelper.StringBuilder("AncientCountry_", sData.CountryID);
                                    string sCountryName = API.Text.GetUIString(sContryName);
                                    string tips = API.Text.GetUIString("JoinCountrySubPanel1", sCountryName, sCountryName);
                                    API.CommonUI.ShowSystemText(tips, SystemType.Text);
                                }
                            }
                        }
                        else
                        {
                            // The player has not chosen a province yet, so the tip names the
                            // tapped closed country.
                            string countryName = API.StringHelper.StringBuilder("AncientCountry_", mCountryOpenData.CountryID);
                            string name = API.Text.GetUIString(countryName);
                            string tips = API.Text.GetUIString("CreatPowerPanelJoinCountry010", name);
                            API.CommonUI.ShowSystemText(tips, SystemType.Text);
                        }
                        return;
                    }

                    if (mLoopHorizontalScrollRect != null)
                    {
                        // Every item in the scroll's data is flagged for selection-state change
                        // before the new index is applied. RefreshCells then redraws all visible
                        // cells with the highlight on nIndex.
                        for (int i = 0; i < mLoopHorizontalScrollRect.ObjectData.Count; i++)
                        {
                            CountryOpenData sCountryOpenData = mLoopHorizontalScrollRect.ObjectData[i] as CountryOpenData;
                            if (sCountryOpenData != null)
                            {
                                sCountryOpenData.EnableSelectChangeState = true;
                            }
                        }
                        mLoopHorizontalScrollRect.SelectedIndex = nIndex;
                        mLoopHorizontalScrollRect.RefreshCells();
                    }
                    if (mCurrentJoinCountryTxt != null)
                    {
                        string countryName = API.StringHelper.StringBuilder("AncientCountry_", mCountryOpenData.CountryID);
                        string name = API.Text.GetUIString(countryName);
                        // The current-country text uses the same "AncientCountry_" key pattern as
                        // the join button.
                        mCurrentJoinCountryTxt.text = API.Text.GetUIString("CreatPowerPanelJoinCountry009", name);
                    }
                }
            }
        }
        #endregion
    }
}
