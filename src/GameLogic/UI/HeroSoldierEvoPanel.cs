/*
 * Drives the panel for evolving a hero's soldier type into its configured target type. OnShow
 * passes a VarStore holding the General at index 0 and the current soldier type at index 1 to
 * FreshPanel, which stores them, dispatches three tree-info queries and then runs ShowSoldierAttr.
 * ShowSoldierAttr reads the evolution config, fills the before and after portraits, corps costs,
 * material cards and currency cost, and enables the evolve button only when every cost is covered.
 * The stored current and target type infos then gate the evolve and acquiring-way buttons, and
 * SetTalent can later fold talent bonuses into mProps and redraw.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Core.Event;
using Civilization.Core.Var;
using Civilization.Core.Interface;
using Civilization.Lanuch.Serializer;
using Civilization.Launch.Helpers;
using Civilization.Lanuch.SystemText;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Event;
using static Civilization.GameLogic.Service.HeroSoldierEvoPanelService;

namespace Civilization.GameLogic.UI
{


    public class HeroSoldierEvoPanel : IPanel
    {
        /// <summary>
        /// The panel's events as its service listens for them.
        /// </summary>
        public enum ButtonType
        {
            /// <summary>
            /// Each member takes the value of the matching constant below, so an enum value cast to
            /// int equals the event ID dispatched by this panel.
            /// </summary>
            QUERY_INFO = ON_QUERY_TREE_INFO,
            SOLIDER_EVO = SOLDIER_EVO,
        }

        /// <summary>
        /// Event ID sent by QueryTreeInfo with the General's UID and a tree number.
        /// </summary>
        public const int ON_QUERY_TREE_INFO = 1011;
        /// <summary>
        /// 进阶按钮响应事件
        /// </summary>
        public const int SOLDIER_EVO = 1001;

        /// <summary>
        /// Opens the acquiring-way panel for the current soldier type; the button below it does the
        /// same for the target type.
        /// </summary>
        Button mBtnAcquir;
        Button mBtnAcquir2;

        /// <summary>
        /// 进阶按钮
        /// </summary>
        protected Button mBtnSoldierEvo;
        /// <summary>
        /// Label of the evolve button, rewritten by ShowSoldierAttr according to whether evolving
        /// is allowed.
        /// </summary>
        protected CText mTxtSoldierEvo;
        /// <summary>
        /// 关闭按钮
        /// </summary>
        protected Button mBtnClose;
        /// <summary>
        /// 遮罩按钮
        /// </summary>
        protected Button mMaskBtn;
        /// <summary>
        /// 升级前食物数量
        /// </summary>
        protected CText mFoodBefore;
        /// <summary>
        /// 升级前木材数量
        /// </summary>
        protected CText mWoodBefore;
        /// <summary>
        /// 升级前铁数量
        /// </summary>
        protected CText mIronBefore;
        /// <summary>
        /// 升级后食物数量
        /// </summary>
        protected CText mFoodAfter;
        /// <summary>
        /// 升级后木材数量
        /// </summary>
        protected CText mWoodAfter;
        /// <summary>
        /// 升级后铁数量
        /// </summary>
        protected CText mIronAfter;
        protected CText mExpValue;

        /// <summary>
        /// 消耗的材料卡1名称
        /// </summary>
        CText mMatCardName1;
        /// <summary>
        /// 消耗的材料卡1数量
        /// </summary>
        CText mMatCardNum1;
        /// <summary>
        /// 消耗的材料卡2名称
        /// </summary>
        CText mMatCardName2;
        /// <summary>
        /// 消耗的材料卡2数量
        /// </summary>
        CText mMatCardNum2;
        /// <summary>
        /// 武将数据
        /// </summary>
        protected General mGeneral;
        /// <summary>
        /// 进阶类型编号
        /// </summary>
        protected int mSoldierLvType;
        /// <summary>
        /// 进阶前icon
        /// </summary>
        protected GameObject mInfoLeftGo;
        /// <summary>
        /// 进阶后icon
        /// </summary>
        protected GameObject mInfoRightGo;

        /// <summary>
        /// Sub-panels wrapping the Info0 and Info1 objects; each is opened with a soldier type and
        /// the General in SetSoldierInfo.
        /// </summary>
        HeroSoldierSubInfoPanel mLeftSubInfoPanel;
        HeroSoldierSubInfoPanel mRightSubInfoPanel;


        /// <summary>
        /// Shows the currency cost as "cost/owned", colored by ShowCost.
        /// </summary>
        CText mTextCost;

        /// <summary>
        /// Registers under the panel name "HeroSoldierEvoPanel".
        /// </summary>
        public HeroSoldierEvoPanel() : base("HeroSoldierEvoPanel", true)
        { 
        }

        /// <summary>
        /// Looks up every widget by its child path and wires the listeners; the close button and
        /// the mask share one handler.
        /// </summary>
        public override void OnStart()
        {
            mBtnAcquir = GetChild<Button>("tips/Btn");
            mBtnAcquir.onClick.AddListener(this.OnClickAcquir);
            mBtnAcquir2 = GetChild<Button>("evoTips/Btn");
            mBtnAcquir2.onClick.AddListener(this.OnClickAcquir2);
            mBtnSoldierEvo = GetChild<Button>("btnUnLock");
            mBtnSoldierEvo.onClick.AddListener(this.OnClickBtnEvoHandler);
            mTxtSoldierEvo = GetChild<CText>("btnUnLock/Text");
            mInfoLeftGo = GetChild("Info0");
            mInfoRightGo = GetChild("Info1");

            mLeftSubInfoPanel = new HeroSoldierSubInfoPanel(mInfoLeftGo);
            mRightSubInfoPanel = new HeroSoldierSubInfoPanel(mInfoRightGo);

            mFoodBefore = GetChild<CText>("Info0/Source/FoodValue");
            mWoodBefore = GetChild<CText>("Info0/Source/WoodValue");
            mIronBefore = GetChild<CText>("Info0/Source/IronValue");

            mFoodAfter = GetChild<CText>("Info1/Source/FoodValue");
            mWoodAfter = GetChild<CText>("Info1/Source/WoodValue");
            mIronAfter = GetChild<CText>("Info1/Source/IronValue");

            mExpValue = GetChild<CText>("Expend/ExpValue");
            mBtnClose = GetChild<Button>("BtnClose");
            mBtnClose.onClick.AddListener(this.OnClickBtnCloseHandler);
            mMaskBtn = GetChild<Button>("Mask");
            mMaskBtn.onClick.AddListener(this.OnClickBtnCloseHandler);
            mMatCardName1 = GetChild<CText>("Expend/MatCardName");
            mMatCardNum1 = GetChild<CText>("Expend/MatCardNum");
            mMatCardName2 = GetChild<CText>("Expend/MatCardName2");
            mMatCardNum2 = GetChild<CText>("Expend/MatCardNum2");

            mTextCost = GetChild<CText>("Expend/CostName");

            // The upgrade effect stays hidden until PlayEffect resets and shows it.
            effectWatcher = GetChild<EffectWatcher>("Effect_UI_SoliderUpgrade");
            effectWatcher.gameObject.SetActive(false);
            // Runs after all lookups so the base start sees a fully wired panel.
            base.OnStart();
        }

        /// <summary>
        /// Sends the General's UID then the tree number; FreshPanel calls it for trees 1, 2 and 3,
        /// so mGeneral must be set first.
        /// </summary>
        void QueryTreeInfo(int TreeID = 1)
        {
            var evt = VarStore.CreateVarStore();
            evt.AddString(mGeneral.strUID);
            evt.AddInt(TreeID);
            DispatchEvent(new UIEvent(ON_QUERY_TREE_INFO, evt));
        }

        /// <summary>
        /// Needs the General, the level serializer and mSoldierInfo; mSoldierInfo is only set once
        /// ShowSoldierAttr found a target type, so before that a click does nothing.
        /// </summary>
        void OnClickBtnEvoHandler()
        {
            var lvData = API.Serial.GetSerializer<SoldierHeroLvSerializer>();

            if (mGeneral != null && lvData != null && mSoldierInfo != null)
            {
                // The hero level required for the current soldier level; for example, a
                // requirement of 30 with the hero at level 25 shows the reach-level message and
                // sends no event.
                int needLv = lvData.GetHeroLv(mSoldierInfo.Level);
                if (mGeneral.nLevel < needLv)
                {
                    API.CommonUI.ShowSystemText(API.Text.GetUIString("HeroSoldierReachLevel", needLv), SystemType.Text, false);
                    return;
                }

                // The evolve request carries the General's UID followed by the current soldier
                // type.
                var evt = VarStore.CreateVarStore();
                evt.AddString(mGeneral.strUID);
                evt.AddInt(mSoldierLvType);
                DispatchEvent(new UIEvent(SOLDIER_EVO, evt));
            }
        }

        public override void OnShow(VarStore varStore)
        {
            FreshPanel(varStore);
            base.OnShow(varStore);
        }

        public void FreshPanel(VarStore varStore)
        {
            // Index 0 must hold a General and index 1 the soldier type; both are read before the
            // queries, which need the UID.
            mGeneral = varStore.GetObject(0) as General;
            mSoldierLvType = varStore.GetInt(1);
            
            QueryTreeInfo();
            QueryTreeInfo(2);
            QueryTreeInfo(3);

            // Drawn right away from local config and services, without waiting for the tree-info
            // replies.
            ShowSoldierAttr();
        }

        EffectWatcher effectWatcher;
        /// <summary>
        /// Restarts the effect before showing it so a repeat play begins from the start; does
        /// nothing if the effect child was not found.
        /// </summary>
        public void PlayEffect()
        {
            if (effectWatcher != null)
            {
                effectWatcher.ResetEffect();
                effectWatcher.gameObject.SetActive(true);
                API.Sound.PlayUIAudio("UI_SoliderLvlUp");
            }
        }

        /// <summary>
        /// Any early return leaves the widgets and button state as they were from the last draw.
        /// </summary>
        private void ShowSoldierAttr()
        {
            var DSoldierEvo = API.Serial.GetXmlSerializer<DSoldierEvoSer>(string.Empty);
            var soldierSubType = API.Serial.GetSerializer<SoldierSubTypeLvSerializer>();
            if (DSoldierEvo == null || soldierSubType == null) return;

            SoldierLvTypeInfo soldierInfo = soldierSubType.GetSoldierInfoByType(mSoldierLvType);
            SoldierLvTypeInfo switchInfo = null;
            //当前类型的进阶数据
            DSoldierEvoInfo evoDataByType = DSoldierEvo.GetBySoldierLvType(mSoldierLvType);

            // Two consume items and a money cost are required, since the code below reads
            // ConsumeItem[0], ConsumeItem[1] and ConsumeMoney.
            if (evoDataByType == null || evoDataByType.ConsumeItem == null || evoDataByType.ConsumeItem.Count < 2 || evoDataByType.ConsumeMoney == null)
            {
                return;
            }

            // Starts from the currency check; each card shortage below can only turn it false.
            bool canEvo = ShowCost(evoDataByType.ConsumeMoney);

            // The evolution config names the target type; its info feeds the right-hand side.
            switchInfo = soldierSubType.GetSoldierInfoByType(evoDataByType.TargetSoldierLvType);


            if (switchInfo != null && mMatCardNum1 != null && mMatCardNum2 != null)
            {
                //头像展示方法
                SetSoldierInfo(soldierInfo, switchInfo);

                // Corps cost is looked up for the current type and for the target type.
                SetCropCost(mSoldierLvType, switchInfo.SoldierLvType);

                // 第一个消耗

                // 玩家拥有的数量
                int itemValue = evoDataByType.ConsumeItem[0].ItemVaule;
                // For example, a card that needs 5 while the player holds 3 is shown red as 3
                // against 5 and blocks evolving.
                int playerCount = API.DataService.Get<MaterialInfoService>().GetMaterialCardCount(evoDataByType.ConsumeItem[0].ItemName);
                if (playerCount >= itemValue)
                {
                    mMatCardNum1.color = UnityEngine.Color.green;
                }
                else
                {
                    // 消耗不够不能进阶
                    canEvo = false;
                    mMatCardNum1.color = UnityEngine.Color.red;
                }

                // Card name is the item name followed by the evo-card suffix; the second card uses
                // the upgrade-card suffix.
                mMatCardName1.text = API.StringHelper.StringBuilder(API.Text.GetNameString(evoDataByType.ConsumeItem[0].ItemName), API.Text.GetNameString("EvoCard"));
                mMatCardNum1.text = API.Text.GetUIString("HeroSoldierUpgradePanel_ExpendValue", API.Tools.CurrencyToString(playerCount), API.Tools.CurrencyToString(itemValue));

                // 第二个消耗
                playerCount = API.DataService.Get<MaterialInfoService>().GetMaterialCardCount(evoDataByType.ConsumeItem[1].ItemName);
                if (playerCount >= evoDataByType.ConsumeItem[1].ItemVaule)
                {
                    mMatCardNum2.color = UnityEngine.Color.green;
                }
                else
                {
                    // 消耗不够不能进阶
                    canEvo = false;
                    mMatCardNum2.color = UnityEngine.Color.red;
                }

                mMatCardName2.text = API.StringHelper.StringBuilder(API.Text.GetNameString(evoDataByType.ConsumeItem[1].ItemName), API.Text.GetNameString("UpgradeCard"));
                mMatCardNum2.text = API.Text.GetUIString("HeroSoldierUpgradePanel_ExpendValue", API.Tools.CurrencyToString(playerCount), evoDataByType.ConsumeItem[1].ItemVaule.ToString());
            }
            else
            {
                //由于是读配置所以加载不到块报错
                LogHelper.LogError("HeroSoldierEvoPanel::OnShow not found next level soldier info!");
            }
            // Evolving is only possible when API.Role.IsNewWorld2 holds; otherwise the button is
            // disabled with the alternate text in red whatever the costs.
            if (mBtnSoldierEvo != null)
            {
                if (API.Role.IsNewWorld2)
                {
                    mBtnSoldierEvo.interactable = canEvo;
                    mTxtSoldierEvo.text = API.Text.GetUIString("UI_SoldierEvo_EvoBtn");
                    mTxtSoldierEvo.color = UnityEngine.Color.white;
                }
                else
                {
                    mBtnSoldierEvo.interactable = false;
                    mTxtSoldierEvo.text = API.Text.GetUIString("UI_SoldierEvoBtn2");
                    mTxtSoldierEvo.color = UnityEngine.Color.red;
                }
            } 
        }

        /// <summary>
        /// 武将通过天赋增幅的属性
        /// </summary>
        Dictionary<string, float> mProps;

        /// <summary>
        /// 设置天赋
        /// </summary>
        public void SetTalent(List<PointServerDate> serverData)
        {
            // Counts, per talent effect, how many server points match a config entry with the same
            // point ID and a CurLevel equal to the point's value.
            var talentSerializer = API.Serial.GetSerializer<PointPropSerializer>();
            Dictionary<int, int> effectAndMultiDic = new Dictionary<int, int>();

            foreach (PointServerDate data in serverData)
            {
                var pointList = talentSerializer.GetPointPropInfoByID(data.nPointID);
                // Points with no config entries add nothing.
                if (pointList == null || pointList.Count == 0) continue;
                for (int j = 0; j < pointList.Count; j++)
                {
                    if (pointList[j].PointID == data.nPointID && data.nPointValue == pointList[j].CurLevel)
                    {
                        if (effectAndMultiDic.ContainsKey(pointList[j].Effect))
                        {
                            effectAndMultiDic[pointList[j].Effect]++;
                        }
                        else
                        {
                            effectAndMultiDic.Add(pointList[j].Effect, 1);
                        }
                    }
                }
            }

            // 如果是第一次请求，直接赋值
            if (mProps != null)
            {
                // New values overwrite matching property names and add new ones; names missing
                // from this data keep their earlier values.
                var propsDic = CollectProps(effectAndMultiDic);
                foreach (var item in propsDic)
                {
                    if (mProps.ContainsKey(item.Key))
                    {
                        mProps[item.Key] = item.Value;
                    }
                    else
                    {
                        mProps.Add(item.Key, item.Value);
                    }
                }
            }
            else
            {
                mProps = CollectProps(effectAndMultiDic);
            }

            // Redraws with the freshly gathered bonuses.
            ShowSoldierAttr();
        }

        /// <summary>
        /// 收集属性加成
        /// </summary>
        /// <param name="effectAndMultiDic"></param>
        /// <returns>propName, value</returns>
        private Dictionary<string, float> CollectProps(Dictionary<int, int> effectAndMultiDic)
        {
            // Sums each property over all effects, scaled by the effect's match count; for
            // example, effect 7 matched twice whose pack lists Attack 10 gives Attack 20.
            var dic = new Dictionary<string, float>();
            var serailzer = API.Serial.GetSerializer<HeroPropPackSerializer>();
            foreach (var id in effectAndMultiDic.Keys)
            {
                var idInfo = serailzer.GetProppackInfoById(id);
                // Effect IDs without a property pack are skipped.
                if (idInfo == null)
                {
                    continue;
                }

                var multi = effectAndMultiDic[id];
                for (int k = 0; k < idInfo.PropList.Count; k++)
                {
                    var curProp = idInfo.PropList[k];
                    if (dic.ContainsKey(curProp.PropName))
                    {
                        dic[curProp.PropName] += curProp.PropVaule * multi;
                    }
                    else
                    {
                        dic.Add(curProp.PropName, curProp.PropVaule * multi);
                    }
                }
            }

            serailzer = null;

            return dic;
        }

        /// <summary>
        /// Returns true only when the cost text exists and the owned amount covers the cost.
        /// </summary>
        bool ShowCost(II_ItemInfo heroMoneyInfo)
        {
            bool result = false;
            if (heroMoneyInfo != null)
            {
                // Stays 0 unless the capital service is running and the currency is copper or
                // silver, so any other currency counts as unaffordable unless its cost is 0 or
                // less.
                long num = 0;
                if (API.DataService.StateRunning<CapitalService>())
                {
                    CapitalService capitallService = API.DataService.Get<CapitalService>();
                    if (capitallService != null)
                    {
                        if (heroMoneyInfo.ItemName == (int)CapitalType.CAPITAL_COPPRE)

                        {
                            num = capitallService.Copprer;

                        }
                        else if (heroMoneyInfo.ItemName == (int)CapitalType.CAPITAL_SILVER)
                        {
                            num = capitallService.Silver;

                        }
                    }
                }
                if (mTextCost != null)
                {
                    // For example, a cost of 500 with 300 owned turns the text red, shows
                    // "500/300" through the currency formatter, and returns false.
                    if (heroMoneyInfo.ItemVaule <= num)
                    {
                        result = true;
                        mTextCost.color = UnityEngine.Color.green;
                    }
                    else
                    {
                        mTextCost.color = UnityEngine.Color.red;
                    }
                    mTextCost.text = API.StringHelper.StringBuilder(API.Tools.CurrencyToString(heroMoneyInfo.ItemVaule), "/", API.Tools.CurrencyToString(num));
                }
            }
            return result;
        }

        public override void OnHide()
        {

            base.OnHide();
        }

        /// <summary>
        /// Removes the evolve and acquiring-way listeners and clears the gathered talent properties
        /// before the base teardown.
        /// </summary>
        public override void OnDestroy()
        {
            if (mBtnSoldierEvo != null)
            {
                mBtnSoldierEvo.onClick.RemoveListener(this.OnClickBtnEvoHandler);
                mBtnSoldierEvo = null;
            }

            if (mProps != null)
            {
                mProps.Clear();
                mProps = null;
            }
            if (mBtnAcquir != null)
            {
                mBtnAcquir.onClick.RemoveListener(this.OnClickAcquir);
                mBtnAcquir = null;
            }
            if (mBtnAcquir2 != null)
            {
                mBtnAcquir2.onClick.RemoveListener(this.OnClickAcquir2);
                mBtnAcquir2 = null;
            }
            base.OnDestroy();
        }
        /// <summary>
        /// Used by both the close button and the mask; the close event carries no payload.
        /// </summary>
        private void OnClickBtnCloseHandler()
        {
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }

        /// <summary>
        /// Stores both infos for the evolve and acquiring-way handlers, then fills the left side
        /// with the current type and the right side with the target type.
        /// </summary>
        protected void SetSoldierInfo(SoldierLvTypeInfo currentInfo, SoldierLvTypeInfo switchInfo)
        {
            mSoldierInfo = currentInfo;
            mSwitchInfo = switchInfo;

            SetSoldierInfo( mInfoLeftGo, mLeftSubInfoPanel,currentInfo);
            SetSoldierInfo( mInfoRightGo, mRightSubInfoPanel,switchInfo);
        }
        protected void SetCropCost(int curType, int switchType)
        {
            // All six resource texts must exist or nothing is written.
            if (mFoodBefore == null || mWoodBefore == null || mIronBefore == null || mFoodAfter == null || mWoodAfter == null || mIronAfter == null) return;

            var corpsCost = API.Serial.GetSerializer<CorpsCostSerializer>();
            var curCost = corpsCost.GetCorpsCostInfo(curType);
            var switchCost = corpsCost.GetCorpsCostInfo(switchType);
            // Each side is filled independently, so a missing cost entry for one type leaves that
            // side's texts unchanged.
            if (curCost != null)
            {
                mFoodBefore.text = curCost.CostRes.Crop.ToString();
                mWoodBefore.text = curCost.CostRes.Wood.ToString();
                mIronBefore.text = curCost.CostRes.Metal.ToString();
            }
            if (switchCost != null)
            {
                mFoodAfter.text = switchCost.CostRes.Crop.ToString();
                mWoodAfter.text = switchCost.CostRes.Wood.ToString();
                mIronAfter.text = switchCost.CostRes.Metal.ToString();
            }
        }


        /// <summary>
        /// A null info leaves that side untouched.
        /// </summary>
        private void SetSoldierInfo(GameObject parent, HeroSoldierSubInfoPanel subInfoPanel,SoldierLvTypeInfo soldierInfo)
        {
            if (soldierInfo != null)
            {

                if (subInfoPanel != null)
                {
                    // The sub-panel gets the soldier type first, then the General.
                    var evt = VarStore.CreateVarStore();
                    evt.AddInt(soldierInfo.SoldierLvType);
                    evt.AddObject(mGeneral);
                    subInfoPanel.Open(evt);
                }
                
                //头像
                var head = API.UITools.GetChild<CImage>("Photo", parent);

                if (head != null)
                {
                    // The portrait is set from the info's SubType, not its SoldierLvType.
                    API.UITools.SetSoldierModleIcon(head.gameObject, soldierInfo.SubType, Deep);
                }
            }
        }
        /// <summary>
        /// Set only through SetSoldierInfo; until then the evolve and acquiring-way buttons do
        /// nothing.
        /// </summary>
        SoldierLvTypeInfo mSoldierInfo = null;
        SoldierLvTypeInfo mSwitchInfo = null;
        /// <summary>
        /// Opens the acquiring-way panel with 0, the current soldier type and the General, in that
        /// order.
        /// </summary>
        private void OnClickAcquir()
        {
            if (mSoldierInfo == null)
            {
                return;
            }
            var evt = VarStore.CreateVarStore();
            evt.AddInt(0);
            evt.AddInt(mSoldierInfo.SoldierLvType);
            evt.AddObject(mGeneral);
            API.UIService.Open<AcquiringWayPanelService>(evt);
        }
        /// <summary>
        /// Same as OnClickAcquir but for the target type shown on the right.
        /// </summary>
        private void OnClickAcquir2()
        {
            if (mSwitchInfo == null)
            {
                return;
            }
            var evt = VarStore.CreateVarStore();
            evt.AddInt(0);
            evt.AddInt(mSwitchInfo.SoldierLvType);
            evt.AddObject(mGeneral);
            API.UIService.Open<AcquiringWayPanelService>(evt);
        }
    }
}
