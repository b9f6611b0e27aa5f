/*
 * Drives the formation upgrade side panel for one general. Open receives the general's current
 * formation id and the General, fills a looping scroll with the formations offered for that id,
 * and shows the first. A click on a row raises SEL_FORMATION, and ShowFormation turns the chosen
 * formation into a cost readout. ShowFormation also decides whether the upgrade button, the reset
 * button or neither is shown. The cost helpers share one ref flag that any unmet requirement
 * clears, and that flag decides whether the visible button can be clicked. Upgrade, reset and
 * close clicks reach the owner as UIEvents, and reset and close also hide the panel.
 */
using Civilization.Launch.Language;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using System.Collections.Generic;
using Civilization.GameLogic.Service;
using Civilization.Launch.Event;
using Civilization.Core.Var;
using Civilization.Launch.Delegate;
using Civilization.Lanuch.Serializer;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.ServerData;
using Civilization.Core.Var;
using Civilization.Launch.Delegate;
using Civilization.Core.Event;
using Civilization.GameLogic.Xml.Serializer;
namespace Civilization.GameLogic.UI
{
    /**
     * 新版武将兵种分队升级子面板
     */
    public class NewFormationUpgradeSubPanel : ISubUI
    {
        /// <summary>
        /// Event ids the owning panel listens for. 1234 + 333 gives 1567, and the next two are 1568
        /// and 1569, which keeps them apart from FormationCellClass.SEL_FORMATION (1234).
        /// </summary>
        public const int OnCloseFormationUp = 1234 + 333;//关闭兵种阵形升级面板
        public const int OnSwitchFormation = 1234 + 334;//兵种阵形切换
        public const int OnResetFormation = 1234 + 335;//兵种重置阵形

        #region UI
        /// <summary>
        /// Looping list of FormationCellClass rows. Its SelectedIndex decides which row draws its
        /// Select marker when the cells refresh.
        /// </summary>
        LoopVerticalScrollRect formationScroll;
        /**
       * @brief 关闭按钮
       */
        private Button mCloseBtn;
        /// <summary>
        /// 升级材料
        /// </summary>
        private CText materialTxt;
        /// <summary>
        /// 升级银币
        /// </summary>
        private CText mSilverTxt;
        /// <summary>
        /// 等级条件
        /// </summary>
        private CText mLevelCondTxt;
        /**
         * @brief 升级按钮
         */
        private CButton mUpgradeBtn;
        /// <summary>
        /// 重置按钮
        /// </summary>
        private CButton mResetBtn;
        #endregion

        /**
         * @brief 选中的阵形信息
         */
        private DFormationInfo mSelFormationInfo;
        /// <summary>
        /// 武将当前阵形id
        /// </summary>
        private int mGeneralCurrentFormationId;
        /// <summary>
        /// 武将
        /// </summary>
        private General mGeneral;
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="go"></param>
        public NewFormationUpgradeSubPanel(GameObject go)
            : base(go, 0, false, false)
        {
            mLevelCondTxt = GetChild<CText>("HeroLevelCond");
            materialTxt = GetChild<CText>("Material");
            mSilverTxt = GetChild<CText>("Cost/Amount");
            formationScroll = API.UITools.GetChild<LoopVerticalScrollRect>("FormationScroll", mGo);
            // The cell type is set before any fill, so Open's SetObjectsToFill builds
            // FormationCellClass rows. Cell clicks arrive as SEL_FORMATION in OnClickFormation.
            formationScroll.SetCellClass<FormationCellClass>();
            formationScroll.AddEventListener(FormationCellClass.SEL_FORMATION, OnClickFormation);

            mCloseBtn = API.UITools.GetChild<Button>("BtnClose", mGo);
            mCloseBtn.onClick.AddListener(OnClickClose);

            mUpgradeBtn = API.UITools.GetChild<CButton>("UpgradeBtn", mGo);
            mUpgradeBtn.onClick.AddListener(OnClickUpgrade);

            mResetBtn = API.UITools.GetChild<CButton>("ResetBtn", mGo);
            mResetBtn.onClick.AddListener(OnClickReset);
        }
        /// <summary>
        /// 点击阵型按钮
        /// </summary>
        /// <param name="bEvent"></param>
        private void OnClickFormation(BubbleEventBase bEvent)
        {
            // Expects the payload built by FormationCellClass.OnClickFun: object 0 is the
            // DFormationInfo, object 1 is the upgrade entry, and the third entry is the row index,
            // read with GetInt(2).
            UIEvent ui = bEvent as UIEvent;
            if (ui == null || ui.data == null)
                return;
            DFormationInfo formationInfo = ui.data.GetObject(0) as DFormationInfo;
            int index = ui.data.GetInt(2);
            ShowFormation(formationInfo);
            // Setting the index and then refreshing redraws the visible cells, so SetData moves
            // the Select marker to the clicked row. ForceUpdateCanvases applies the layout in the
            // same frame.
            formationScroll.SelectedIndex = index;
            formationScroll.RefreshCells();
            Canvas.ForceUpdateCanvases();
        }
        /// <summary>
        /// 显示阵型信息
        /// </summary>
        /// <param name="formationInfo"></param>
        void ShowFormation(DFormationInfo formationInfo)
        {
            // The selection is stored and broadcast before the null check, so listeners are told
            // even when a null formation is shown. The owner panel reads object 0 of this payload
            // to update its detail view.
            mSelFormationInfo = formationInfo;
            VarStore param = VarStore.CreateVarStore();
            param.AddObject(formationInfo);
            DispatchEvent(new UIEvent(FormationCellClass.SEL_FORMATION, param));
            // Starts true, and each cost helper below can only set it to false. The visible button
            // is therefore clickable only when every requirement is met.
            bool cond = true;
            if (formationInfo == null)
                return;
            DFormationUpSer fFormationUpSer = API.Serial.GetXmlSerializer<DFormationUpSer>(string.Empty);
            if (fFormationUpSer == null)
                return;
            // Compared against the id given to Open, so the formation the general already uses
            // shows no cost line at all.
            if (mGeneralCurrentFormationId == formationInfo.ID)//当前就是该阵型，不用显示任何升级按钮
            {
                mResetBtn.gameObject.SetActive(false);
                mUpgradeBtn.gameObject.SetActive(false);
                materialTxt.text = string.Empty;
                mLevelCondTxt.text = string.Empty;
                mSilverTxt.transform.parent.gameObject.SetActive(false);
            }
            else
            {
                mSilverTxt.transform.parent.gameObject.SetActive(true);
                // An entry that names this formation as its upgrade target means it can be reached
                // by upgrading. With no such entry, the formation gets the reset cost from the
                // same table and only the reset button.
                DFormationUpInfo upinfo = fFormationUpSer.GetInfoByUpFormation(formationInfo.ID);
                if (upinfo != null)
                {
                    // The material, silver and level checks all run, so every unmet line turns
                    // red, not just the first one.
                    if (upinfo.ConsumeItem != null)
                        materialTxt.text = GetConsumeItem(upinfo.ConsumeItem, ref cond);
                    mSilverTxt.text = GetSilverString(upinfo.ConsumeSilver, ref cond);
                    // mGeneral comes from Open, so this branch relies on Open having received the
                    // General as object 1.
                    mLevelCondTxt.text = GetHeroLvCondStr(mGeneral.nLevel, upinfo.HeroLevel, ref cond);

                    mUpgradeBtn.interactable = cond;
                    mUpgradeBtn.gameObject.SetActive(true);
                    mResetBtn.gameObject.SetActive(false);
                }
                else//是否显示重置按钮
                {
                    mSilverTxt.text = GetSilverString(fFormationUpSer.GetResetSilver(), ref cond);
                    materialTxt.text = string.Empty;
                    mLevelCondTxt.text = string.Empty;
                    mUpgradeBtn.gameObject.SetActive(false);
                    mResetBtn.gameObject.SetActive(true);
                    mResetBtn.interactable = cond;
                }
            }
        }
        /// <summary>
        /// 等级条件
        /// </summary>
        /// <param name="heroLv">当前武将等级</param>
        /// <param name="needHeroLv">条件等级</param>
        /// <param name="cond">是否满足条件值</param>
        /// <returns></returns>
        string GetHeroLvCondStr(int heroLv, int needHeroLv, ref bool cond)
        {
            // The hero passes when its level is equal to or above the requirement. For example,
            // level 55 against 61 turns the text red and clears cond, while 61 against 61 keeps
            // the default colour and leaves cond as it was.
            string ret = API.Text.GetUIString("HeroSoldierReachLevel", needHeroLv);
            if (heroLv < needHeroLv)
            {
                ret = API.Text.GetUIString("StaticsFontColorRed", ret);
                cond = false;
            }
            return ret;
        }
        /// <summary>
        /// 获取消耗道具字符床 物品名，缺少数量 格式：“物品名：差值”
        /// </summary>
        /// <param name="consumeItem"></param>
        /// <param name="cond"></param>
        /// <returns></returns>
        string GetConsumeItem(List<SI_ItemInfo> consumeItem, ref bool cond)
        {
            // A null list returns an empty string and leaves cond unchanged.
            if (consumeItem == null)
                return string.Empty;
            string consumeItemStr = string.Empty;
            foreach (SI_ItemInfo siitem in consumeItem)
            {
                // The owned count of the named material is compared with the required ItemVaule,
                // and both amounts are formatted through UIFacility3. For example, needing 5 with
                // 3 owned shows red and clears cond, while owning 5 or more shows green.
                int curValue = API.DataService.Get<MaterialInfoService>().GetMaterialCardCount(siitem.ItemName);
                string showValue = API.Text.GetUIString("UIFacility3",
                                API.Tools.CurrencyToString(siitem.ItemVaule, false),
                                API.Tools.CurrencyToString(curValue, false));
                if (curValue < siitem.ItemVaule)
                {
                    cond = false;
                    showValue = API.Text.GetUIString("StaticsFontColorRed", showValue);
                }
                else
                    showValue = API.Text.GetUIString("StaticsFontColorGreen", showValue);
                // Each item is appended as its display name, then its coloured amounts, then a
                // space, so several items share one line.
                consumeItemStr = API.StringHelper.StringBuilder(consumeItemStr, API.Text.GetNameString(siitem.ItemName)
                                 , showValue, " ");
            }
            return consumeItemStr;
        }
        /// <summary>
        /// 获取银币消耗字符串
        /// </summary>
        /// <param name="consume"></param>
        /// <param name="cond"></param>
        /// <returns></returns>
        string GetSilverString(int consume, ref bool cond)
        {
            // If CapitalService is not running, the result is an empty string and cond is left as
            // it was, so silver does not block the button in that case.
            if (API.DataService.StateRunning<CapitalService>())
            {
                CapitalService mHeroCapitalService = API.DataService.Get<CapitalService>();
                if (mHeroCapitalService != null)
                {
                    string silverStr = API.Text.GetUIString("UIFacility3",
                                    API.Tools.CurrencyToString(consume, false),
                                    API.Tools.CurrencyToString(mHeroCapitalService.Copprer, false));
                    // Copprer is the amount held. For example, 800 held against a cost of 1000
                    // gives red text and clears cond, while an equal or larger amount gives green.
                    if (mHeroCapitalService.Copprer < consume)
                    {
                        silverStr = API.Text.GetUIString("StaticsFontColorRed", silverStr);
                        cond = false;
                        return silverStr;
                    }
                    else
                    {
                        silverStr = API.Text.GetUIString("StaticsFontColorGreen", silverStr);
                        return silverStr;
                    }
                }
            }
            return string.Empty;
        }
        /// <summary>
        /// 升级阵型
        /// </summary>
        void OnClickUpgrade()
        {
            // Needs a selection made by ShowFormation. The owner receives the formation id as int
            // 0 and decides what the switch does, and this panel stays open.
            if (mSelFormationInfo == null)
                return;
            VarStore param = VarStore.CreateVarStore();
            param.AddInt(mSelFormationInfo.ID);
            DispatchEvent(new UIEvent(NewFormationUpgradeSubPanel.OnSwitchFormation, param));//阵形切换
        }
        /// <summary>
        /// 重置阵型
        /// </summary>
        void OnClickReset()
        {
            // Unlike upgrade, reset sends its event and then closes the panel through
            // OnClickClose.
            if (mSelFormationInfo == null)
                return;
            VarStore param = VarStore.CreateVarStore();
            param.AddInt(mSelFormationInfo.ID);
            DispatchEvent(new UIEvent(NewFormationUpgradeSubPanel.OnResetFormation, param));//阵形重置
            OnClickClose();
        }
        void OnClickClose()
        {
            // The close event carries no data. The panel hides itself here, so every close path,
            // reset included, ends with mGo inactive.
            DispatchEvent(new UIEvent(NewFormationUpgradeSubPanel.OnCloseFormationUp, null));
            mGo.SetActive(false);
        }

        public override void OnDestroy()
        {
            // Each listener is removed and its field nulled before base.OnDestroy. When Destroy
            // runs afterwards it finds these fields null and skips them, so its
            // RemoveEventListeners call is the step that still has work to do.
            if (mCloseBtn != null)
            {
                mCloseBtn.onClick.RemoveListener(OnClickClose);
                mCloseBtn = null;
            }

            if (formationScroll != null)
            {
                formationScroll.ClearCells();
                formationScroll.RemoveEventListeners();
                formationScroll = null;
            }

            if (mUpgradeBtn != null)
            {
                mUpgradeBtn.onClick.RemoveListener(OnClickUpgrade);
                mUpgradeBtn = null;
            }

            if (mResetBtn != null)
            {
                mResetBtn.onClick.RemoveListener(OnClickReset);
                mResetBtn = null;
            }

            base.OnDestroy();
            this.Destroy();
        }

        /// <summary>
        /// Clears each control with RemoveAllListeners, then calls RemoveEventListeners on this
        /// sub-panel, which is the object the owner added its handlers to.
        /// </summary>
        void Destroy()
        {
            if (formationScroll != null)
            {
                formationScroll.ClearCells();
                formationScroll.RemoveEventListeners();
                formationScroll = null;
            }

            if (mCloseBtn != null)
            {
                mCloseBtn.onClick.RemoveAllListeners();
                mCloseBtn = null;
            }

            if (mUpgradeBtn != null)
            {
                mUpgradeBtn.onClick.RemoveAllListeners();
                mUpgradeBtn = null;
            }

            if (mResetBtn != null)
            {
                mResetBtn.onClick.RemoveAllListeners();
                mResetBtn = null;
            }
            RemoveEventListeners();
        }

        public override void Open(VarStore store)
        {
            base.Open(store);
            // The caller puts the current formation id at int 0 and the General at object 1. An
            // empty store leaves the previous rows and selection in place.
            if (store == null || store.GetCount() < 1)
                return;
            mGeneralCurrentFormationId = store.GetInt(0);
            mGeneral = store.GetObject(1) as General;
            DFormationSer fFormationSer = API.Serial.GetXmlSerializer<DFormationSer>(string.Empty);
            if (fFormationSer != null)
            {
                // Rows are looked up by the current formation id. A null or empty result also
                // leaves the old rows showing.
                List<DFormationInfo> formationInfoList = fFormationSer.GetShowFormation(mGeneralCurrentFormationId);
                if (formationInfoList != null && formationScroll != null && formationInfoList.Count > 0)
                {
                    // Old cells are cleared before the fill. SelectedIndex 0 matches the first
                    // formation, which is shown by default.
                    formationScroll.ClearCells();
                    formationScroll.SetObjectsToFill(new ArrayList(formationInfoList));
                    formationScroll.RefreshCells();
                    formationScroll.SelectedIndex = 0;
                    //默认显示第一个
                    ShowFormation(formationInfoList[0]);
                }
            }
        }

        /// <summary>
        /// Row cell for the upgrade list. It shows the formation name and a Select marker, and a
        /// click sends SEL_FORMATION with the formation, its upgrade entry and its row index.
        /// </summary>
        public class FormationCellClass : ScrollCellBase
        {
            /// <summary>
            /// The same id is reused by ShowFormation, whose broadcast carries only the formation
            /// as object 0.
            /// </summary>
            public const int SEL_FORMATION = 1234;
            /// <summary>
            /// 兵种阵容信息
            /// </summary>
            private DFormationInfo mSelFormationInfo;
            private DFormationUpInfo mFormationUpInfo;
            private CText nameTxt;
            private GameObject mSelect;
            private CButton mActionBtn;
            public override void Init()
            {
                nameTxt = GetChild<CText>("Name");
                mActionBtn = GetChild<CButton>("BtnAction");
                // The click listener added here is removed again in Destroy.
                mActionBtn.onClick.AddListener(OnClickFun);
                mSelect = GetChild("Select");
            }

            public override void Destroy()
            {
                mSelFormationInfo = null;
                if (mActionBtn != null)
                {
                    mActionBtn.onClick.RemoveListener(OnClickFun);
                    mActionBtn = null;
                }
                base.Destroy();
            }

            void OnClickFun()
            {
                VarStore param = VarStore.CreateVarStore();
                // The order matters: OnClickFormation reads object 0 and GetInt(2), so the
                // formation comes first and the index third.
                param.AddObject(mSelFormationInfo);
                param.AddObject(mFormationUpInfo);
                param.AddInt(index);
                DispatchEvent(new UIEvent(SEL_FORMATION, param));
            }

            public override void SetData(object value)
            {
                // Selected reflects the scroll's SelectedIndex at refresh time, which is how the
                // marker follows OnClickFormation.
                if (mSelect != null)
                {
                    mSelect.SetActive(Selected);
                }
                mSelFormationInfo = value as DFormationInfo;
                // SetData expects a DFormationInfo, since its Name is read directly.
                nameTxt.text = API.Text.GetUIString(mSelFormationInfo.Name);
                DFormationUpSer fFormationUpSer = API.Serial.GetXmlSerializer<DFormationUpSer>(string.Empty);
                if (fFormationUpSer == null)
                    return;
                // The upgrade entry for this row is cached so a click can send it along. It is
                // null when no entry names this formation as its upgrade target.
                mFormationUpInfo = fFormationUpSer.GetInfoByUpFormation(mSelFormationInfo.ID);
                if (mFormationUpInfo == null)
                    return;
            }
        }
    }
}
