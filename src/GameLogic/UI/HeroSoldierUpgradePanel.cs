/*
 * Shows a hero's soldier type beside its next level and lets the player ask for the upgrade.
 * FreshPanel reads the hero and soldier type from the show arguments, sends three tree queries,
 * and then calls ShowSoldierAttr. ShowSoldierAttr fills both info columns, the troop costs, the
 * material and money costs and the hero-level hint, and enables the upgrade button only if every
 * check passes. It also caches the current level row and the material id and count that the
 * upgrade click reads later. SetTalent accepts point data, turns it into summed property bonuses
 * and redraws the panel.
 */
using System.Collections.Generic;
using Civilization.Core.Event;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Helpers;
using Civilization.Lanuch;
using Civilization.Lanuch.Serializer;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Launch.Event;
using Object = UnityEngine.Object;

namespace Civilization.GameLogic.UI
{
    public class HeroSoldierUpgradePanel : IPanel
    {
        /// <summary>
        /// Event id sent by QueryTreeInfo; its store holds the hero UID at index 0 and the tree id
        /// at index 1.
        /// </summary>
        public const int ON_QUERY_TREE_INFO = 1011;
        /// <summary>
        /// Event id sent by the upgrade click; its store holds UID, soldier type, material id and
        /// required count, in that order.
        /// </summary>
        public const int SOLDIER_UPGRADE = 1001;
        private Button mBtnAcquir;
        protected Button mBtnUpgrade;
        protected Button mMaskBtn;
        protected Button mBtnClose;

        protected CText mAchieveHeroLevel;
        protected CText mTextUpgrade;

        protected CText mFoodBefore;
        protected CText mWoodBefore;
        protected CText mIronBefore;

        protected CText mFoodAfter;
        protected CText mWoodAfter;
        protected CText mIronAfter;

        protected CText mExpValue;

        private CText mExpendName;
        private CText mExpendNum;
        private CText mExpendName2;
        private CText mExpendNum2;

        protected General mGeneral;
        protected int mSoldierLvType;
        protected GameObject mInfoLeftGo;
        protected GameObject mInfoRightGo;
        private HeroSoldierSubInfoPanel mLeftSubInfoPanel;
        private HeroSoldierSubInfoPanel mRightSubInfoPanel;
        private EffectWatcher effectWatcher;
        /// <summary>
        /// Required count of the first consume item of the next level, set in ShowSoldierAttr and
        /// sent with the upgrade event.
        /// </summary>
        private int MaxMatCount;
        /// <summary>
        /// Owned count of that first consume item, compared with MaxMatCount to colour the cost
        /// text and gate the button.
        /// </summary>
        private int HaveMatCount;
        /// <summary>
        /// Material id sent with the upgrade event; when the next level lists more than one consume
        /// item, ShowSoldierAttr replaces the first item's id with the second's.
        /// </summary>
        private string MatHeroCardId;
        /// <summary>
        /// Level row of the current soldier type; the upgrade click and the hero-level hint both
        /// read its Level.
        /// </summary>
        private SoldierLvTypeInfo mSoldierInfo;
        private CText mTextCost;

        /// <summary>
        /// Property bonuses summed by name from talent point data; SetTalent fills or merges it and
        /// OnDestroy clears it.
        /// </summary>
        private Dictionary<string, float> mProps;
        /// <summary>
        /// Soldier type passed to the acquire-ways panel; ShowSoldierAttr always ends by setting it
        /// to mSoldierInfo's type.
        /// </summary>
        private int mUpgradeLvTypeId;
        
        public HeroSoldierUpgradePanel() : base("HeroSoldierUpgradePanel", true)
        {
        }

        /// <summary>
        /// Looks up every widget by its path under the panel root and wires the button listeners.
        /// The level-up effect starts hidden so that PlayEffect can reset it and show it again.
        /// Both sub-info panels are built around the Info0 and Info1 objects that SetSoldierInfo
        /// later fills.
        /// </summary>
        public override void OnStart()
        {
            mBtnAcquir = GetChild<Button>("tips/Btn");
            mBtnAcquir.onClick.AddListener(OnClickAcquir);
            
            mBtnUpgrade = GetChild<Button>("btnUnLock");
            mBtnUpgrade.onClick.AddListener(OnClickBtnUpgradeHandler);

            mTextUpgrade = GetChild<CText>("btnUnLock/Text");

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
            mBtnClose.onClick.AddListener(OnClickBtnCloseHandler);

            mMaskBtn = GetChild<Button>("Mask");
            mMaskBtn.onClick.AddListener(OnClickBtnCloseHandler);

            mExpendName = GetChild<CText>("Expend/MatCardName");
            mExpendNum = GetChild<CText>("Expend/MatCardNum");

            mExpendName2 = GetChild<CText>("Expend/MatCardName2");
            mExpendNum2 = GetChild<CText>("Expend/MatCardNum2");

            mAchieveHeroLevel = GetChild<CText>("Expend/UpgradeLimit/Text");
            mTextCost = GetChild<CText>("Expend/CostName");
            

            effectWatcher = GetChild<EffectWatcher>("Effect_UI_SoliderUpgrade");
            effectWatcher.gameObject.SetActive(false);
            
            base.OnStart();
        }

        /// <summary>
        /// Packs the hero UID and a tree id into a store and dispatches ON_QUERY_TREE_INFO. It
        /// reads mGeneral.strUID without a null check, so mGeneral must already be set, as
        /// FreshPanel does before calling it.
        /// </summary>
        private void QueryTreeInfo(int TreeID = 1)
        {
            var varStore = VarStore.CreateVarStore();
            varStore.AddString(mGeneral.strUID); //0玩家UID                   
            varStore.AddInt(TreeID); //1科技树ID

            DispatchEvent(new UIEvent(ON_QUERY_TREE_INFO,varStore));
        }

        /// <summary>
        /// Checks run in order, and the first failure shows a message and returns without sending
        /// anything. Nothing happens if mGeneral or either serializer is null. The required hero
        /// level is looked up with the current soldier Level, not Level+1 as the hint uses.
        /// </summary>
        private void OnClickBtnUpgradeHandler()
        {
            var soliderHeroLvSerializer =
                API.Serial.GetSerializer<SoldierHeroLvSerializer>();
            var soliderEvoSer = API.Serial.GetXmlSerializer<DSoldierEvoSer>();
            if (mGeneral != null && soliderHeroLvSerializer != null && soliderEvoSer != null)
            {
                var nextLv = soliderHeroLvSerializer.GetHeroLv(mSoldierInfo.Level);
                if (mGeneral.nLevel < nextLv)
                {
                    API.CommonUI.ShowSystemText(
                        API.Text.GetUIString("HeroSoldierReachLevel", nextLv),
                        Civilization.Lanuch.SystemText.SystemType.Text);
                    return;
                }
                
                // A soldier of colour 3 or lower at level 3 or above is refused with a message
                // box.
                if (mSoldierInfo.Color <= 3 && mSoldierInfo.Level >= 3)
                {
                    API.CommonUI.ShowMsgBox(API.Text.GetUIString("UI_SoldierEvoTips_10"), MessageBoxType.OK);
                    return;
                }
                
                // At level 7, a soldier type that has an evolution row is refused here, because
                // that case belongs to the evolution panel.
                if (mSoldierInfo.Level == 7 && soliderEvoSer.GetBySoldierLvType(mSoldierInfo.SoldierLvType) != null)
                {
                    API.CommonUI.ShowMsgBox(API.Text.GetUIString("UI_SoldierEvoTips_05"), MessageBoxType.OK);
                    return;
                }
                
                // MaxMatCount is the first consume item's count, while MatHeroCardId may hold the
                // second item's id when the next level lists two items.
                var varStore = VarStore.CreateVarStore();
                varStore.AddString(mGeneral.strUID);     //0玩家UID                   
                varStore.AddInt(mSoldierLvType);         //1士兵类型
                varStore.AddString(MatHeroCardId);       //2道具类型
                varStore.AddInt(MaxMatCount);            //3最大升级个数
                
                DispatchEvent(new UIEvent(SOLDIER_UPGRADE, varStore));
            }
        }

        /// <summary>
        /// Sets the button caption before FreshPanel fills the rest, then lets the base class
        /// finish showing the panel.
        /// </summary>
        public override void OnShow(VarStore varStore)
        {
            mTextUpgrade.text = API.Text.GetUIString("HeroCardInfoPanel_Upgrade");
            FreshPanel(varStore);
            base.OnShow(varStore);
        }

        /// <summary>
        /// Expects the hero as a General at index 0 and the soldier level type at index 1. An
        /// optional bool at index 2 plays the level-up effect. If index 0 is not a General,
        /// mGeneral becomes null.
        /// </summary>
        public void FreshPanel(VarStore varStore)
        {
            mGeneral = varStore.GetObject(0) as General;
            mSoldierLvType = varStore.GetInt(1);

            // Tree queries 1, 2 and 3 are sent before ShowSoldierAttr draws the panel from the
            // current cached data.
            QueryTreeInfo(1);
            QueryTreeInfo(2);
            QueryTreeInfo(3);

            ShowSoldierAttr();

            // The count check keeps a two-argument store from reading a missing index 2.
            if (varStore.GetCount() >= 3 && varStore.GetBool(2))
            {
                PlayEffect();
            }
        }

        /// <summary>
        /// Restarting the effect before activating it makes it play from the beginning each time,
        /// even if the object was already active.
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
        /// Reads the current row, fills the panel and gates the button. showUpgrade starts true,
        /// and any failed check sets it to false. Checks that pass leave it unchanged. The final
        /// value becomes mBtnUpgrade.interactable.
        /// </summary>
        private void ShowSoldierAttr()
        {
            var heroSerializer =
                API.Serial.GetSerializer<HeroSerializer>();
            var soliderEvoSer = API.Serial.GetXmlSerializer<DSoldierEvoSer>();
            var soliderSubTypeLvSerializer = API.Serial.GetSerializer<SoldierSubTypeLvSerializer>();
            if (heroSerializer == null || soliderEvoSer == null || soliderSubTypeLvSerializer == null)
            {
                return;
            }

            var info = soliderSubTypeLvSerializer.GetSoldierInfoByType(mSoldierLvType);
            // A level-7, colour-4 soldier with an evolution row cannot level up here, so this
            // panel closes and the evolution panel opens. That panel gets the hero and the soldier
            // type, and nothing else is drawn.
            if (soliderEvoSer != null && soliderEvoSer.GetBySoldierLvType(info.SoldierLvType) != null && info.Level == 7 && info.Color == 4)
            {
                API.UIService.Close<HeroSoldierUpgradePanelService>();
                VarStore varStore = VarStore.CreateVarStore();
                varStore.AddObject(mGeneral);
                varStore.AddInt(info.SoldierLvType);
                API.UIService.Open<HeroSoldierEvoPanelService>(varStore);
                return;
            }
            
            // Without all four expend texts the method returns before any check, so the button
            // state and the cached upgrade data stay as they were.
            if (mExpendNum == null ||
                mExpendNum2 == null ||
                mExpendName == null ||
                mExpendName2 == null)
            {
                return;
            }

            var showUpgrade = true;

            SoldierLvTypeInfo soldierInfo = null;
            // With no next-level row, the stats and costs are left as they were, mSoldierInfo is
            // set to the current type, the button is disabled, and only the level hint is updated.
            if (soliderSubTypeLvSerializer.GetNextLvSoldier(mSoldierLvType, ref soldierInfo))
            {
                // Sets mSoldierInfo to the current row, then fills the left column with the
                // current type and the right column with the next type.
                SetSoldierInfo(info, soldierInfo);
                SetCropCost(mSoldierLvType, soldierInfo.SoldierLvType);

                if (heroSerializer != null)
                {
                    MaxMatCount = soldierInfo.ConsumeValue;
                    HaveMatCount = API.DataService.Get<MaterialInfoService>().GetMaterialCardCount(soldierInfo.ConsumeItem);
                    MatHeroCardId = soldierInfo.ConsumeItem;
                    // For example, owning 3 cards when 5 are needed paints the count red and
                    // disables the button, while owning 5 or more paints it green.
                    if (HaveMatCount >= MaxMatCount)
                    {
                        mExpendNum.color = Color.green;
                        showUpgrade = showUpgrade && true;
                    }
                    else
                    {
                        mExpendNum.color = Color.red;
                        showUpgrade = false;
                    }

                    mExpendName.text =
                        API.StringHelper.StringBuilder(API.Text.GetNameString(soldierInfo.ConsumeItem), API.Text.GetNameString("UpgradeCard"));
                    mExpendNum.text =
                        API.Text.GetUIString("HeroSoldierUpgradePanel_ExpendValue", API.Tools.CurrencyToString(HaveMatCount),
                            API.Tools.CurrencyToString(MaxMatCount));

                    // A second cost line is drawn only when the next level lists at least two
                    // consume items. Only index 1 is read, so a third item would not be shown.
                    if (mExpendNum2 != null && mExpendName2 != null && soldierInfo != null &&
                        soldierInfo.ConsumeItems != null && soldierInfo.ConsumeItems.Count > 1)
                    {
                        if (heroSerializer != null)
                        {
                            int maxItemNum = soldierInfo.ConsumeItems[1].ItemVaule;
                            int hadItem = API.DataService.Get<MaterialInfoService>()
                                .GetMaterialCardCount(soldierInfo.ConsumeItems[1].ItemName);
                            MatHeroCardId = soldierInfo.ConsumeItems[1].ItemName;
                            if (hadItem >= maxItemNum)
                            {
                                mExpendNum2.color = Color.green;
                                showUpgrade = showUpgrade && true;
                            }
                            else
                            {
                                mExpendNum2.color = Color.red;
                                showUpgrade = false;
                            }

                            mExpendName2.text =
                                API.StringHelper.StringBuilder(API.Text.GetNameString(soldierInfo.ConsumeItems[1].ItemName), API.Text.GetNameString("EvoCard"));
                            mExpendNum2.text =
                                API.Text.GetUIString("HeroSoldierUpgradePanel_ExpendValue",
                                    API.Tools.CurrencyToString(hadItem), API.Tools.CurrencyToString(maxItemNum));
                        }
                        // This assignment is replaced at the end of the method by the current type
                        // from mSoldierInfo.
                        mUpgradeLvTypeId = soldierInfo.SoldierLvType;
                    }
                }

                // 消耗金钱和道具的调整
                showUpgrade = showUpgrade && ShowCost(soldierInfo);
            }
            else
            {
                LogHelper.LogError("HeroSoldierUpgradePanel::OnShow not found next level soldier info!");
                mSoldierInfo = info;
                showUpgrade = false;
            }

            // 士兵升级限制提示
            var soliderHeroLvSerializer =
                API.Serial.GetSerializer<SoldierHeroLvSerializer>();
            // Compares the hero's level with the level required for the next soldier level. For
            // example, a level-4 soldier looks up GetHeroLv(5). If mGeneral or the serializer is
            // missing, the hint text and the button state are left as they are.
            if (mGeneral != null && soliderHeroLvSerializer != null)
            {
                var nextLv = soliderHeroLvSerializer.GetHeroLv(mSoldierInfo.Level + 1);
                if (mGeneral.nLevel < nextLv)
                {
                    showUpgrade = false;
                    mAchieveHeroLevel.text = API.Text.GetUIString("HeroSoldierUnLockPanel_UpgradeLimitNotAchieve", nextLv);
                }
                else
                {
                    showUpgrade = showUpgrade && true;
                    mAchieveHeroLevel.text = API.Text.GetUIString("HeroSoldierUnLockPanel_UpgradeLimitAchieve", nextLv);
                }
            }
            
            // Reads mSoldierInfo without a null check, so a prior FreshPanel that reached
            // SetSoldierInfo or the else branch is assumed.
            mUpgradeLvTypeId = mSoldierInfo.SoldierLvType;
            if (mBtnUpgrade != null)
            {
                mBtnUpgrade.interactable = showUpgrade;
            }
        }

        /// <summary>
        /// 升级用到的数据
        /// </summary>
        /// <param name="serverData"></param>
        public void SetTalent(List<HeroSoldierUpgradePanelService.PointServerDate> serverData)
        {
            // Counts, for each effect id, the point rows that match both a point's id and its
            // current value. Each match adds one to that effect's multiplier.
            var pointPropSerializer = API.Serial.GetSerializer<PointPropSerializer>();
            var effectAndMultiDic = new Dictionary<int, int>();
            foreach (var item in serverData)
            {
                var pointPropInfos = pointPropSerializer.GetPointPropInfoByID(item.nPointID);
                if (pointPropInfos == null || pointPropInfos.Count == 0)
                {
                    continue;
                }

                //【如果大于一行配置有一样的】
                for (var j = 0; j < pointPropInfos.Count; j++)
                {
                    // For example, if two server points both match rows with effect 7,
                    // effectAndMultiDic ends up holding 7 → 2.
                    if (pointPropInfos[j].PointID == item.nPointID &&
                        item.nPointValue == pointPropInfos[j].CurLevel)
                    {
                        if (effectAndMultiDic.ContainsKey(pointPropInfos[j].Effect))
                        {
                            effectAndMultiDic[pointPropInfos[j].Effect]++;
                        }
                        else
                        {
                            effectAndMultiDic.Add(pointPropInfos[j].Effect, 1);
                        }
                    }
                }
            }

            // Existing bonuses are overwritten key by key, and names absent from the new data keep
            // their old values, so repeated calls merge rather than replace.
            if (mProps != null)
            {
                var collectProps = CollectProps(effectAndMultiDic);
                foreach (var kv in collectProps)
                {
                    if (mProps.ContainsKey(kv.Key))
                    {
                        mProps[kv.Key] = kv.Value;
                    }
                    else
                    {
                        mProps.Add(kv.Key, kv.Value);
                    }
                }
            }
            else
            {
                mProps = CollectProps(effectAndMultiDic);
            }

            // Redraws the costs and button state after the bonuses change.
            ShowSoldierAttr();
        }

        /// <summary>
        /// 收集属性加成
        /// </summary>
        private Dictionary<string, float> CollectProps(Dictionary<int, int> effectAndMultiDic)
        {
            // Sums each property in an effect's pack scaled by that effect's multiplier. For
            // example, effect 7 with multiplier 2 and Attack 1.5 gives Attack 3, and another
            // effect with multiplier 1 and Attack 2 raises it to 5. Effect ids without a pack are
            // skipped.
            var props = new Dictionary<string, float>();
            var heroPropPackSerializer = API.Serial.GetSerializer<HeroPropPackSerializer>();
            foreach (var key in effectAndMultiDic.Keys)
            {
                var prop = heroPropPackSerializer.GetProppackInfoById(key);
                if (prop == null)
                {
                    continue;
                }

                var multiple = effectAndMultiDic[key];
                for (var index = 0; index < prop.PropList.Count; index++)
                {
                    var propInfo = prop.PropList[index];
                    if (props.ContainsKey(propInfo.PropName))
                    {
                        props[propInfo.PropName] += propInfo.PropVaule * multiple;
                    }
                    else
                    {
                        props.Add(propInfo.PropName, propInfo.PropVaule * multiple);
                    }
                }
            }

            heroPropPackSerializer = null;
            return props;
        }

        /// <summary>
        /// Looks up the money cost row by the level's money key and the hero's colour. It then
        /// compares the cost with the player's balance and writes "cost/balance" into mTextCost.
        /// For example, a cost of 500 against 300 silver gives red text and false.
        /// </summary>
        private bool ShowCost(SoldierLvTypeInfo info)
        {
            var success = false;
            var heroMoneySerializer =
                API.Serial.GetSerializer<HeroMoneySerializer>();
            if (info != null && heroMoneySerializer != null && mTextCost != null)
            {
                // mGeneral is read without a null check, so the hero must be set before this runs.
                var sInfo = heroMoneySerializer.GetHeroMoney(info.ConsumeMoney, mGeneral.nColor);
                if (sInfo != null)
                {
                    long currentValue = 0;

                    // The balance stays 0 unless the capital service is running and the item is 1
                    // (copper) or 2 (silver), so any other currency always shows as unaffordable
                    // unless the cost is 0 or less.
                    if (API.DataService.StateRunning<CapitalService>())
                    {
                        var service = API.DataService.Get<CapitalService>();
                        if (service != null)
                        {
                            if (sInfo.ItemName == 1)
                            {
                                currentValue = service.Copprer;
                            }
                            else if (sInfo.ItemName == 2)
                            {
                                currentValue = service.Silver;
                            }
                        }
                    }

                    if (sInfo.ItemVaule <= currentValue)
                    {
                        success = true;
                        mTextCost.color = Color.green;
                    }
                    else
                    {
                        success = false;
                        mTextCost.color = Color.red;
                    }

                    mTextCost.text =
                        API.StringHelper.StringBuilder(API.Tools.CurrencyToString(sInfo.ItemVaule),
                        "/",
                        API.Tools.CurrencyToString(currentValue));
                }
            }

            return success;
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        /// <summary>
        /// Removes the button listeners added in OnStart, so the buttons no longer call back into a
        /// destroyed panel, and releases the bonus dictionary before the base class tears down the
        /// view.
        /// </summary>
        public override void OnDestroy()
        {
            if (mBtnUpgrade != null)
            {
                mBtnUpgrade.onClick.RemoveListener(OnClickBtnUpgradeHandler);
                mBtnUpgrade = null;
            }

            if (mProps != null)
            {
                mProps.Clear();
                mProps = null;
            }

            if (mBtnAcquir != null)
            {
                mBtnAcquir.onClick.RemoveListener(OnClickAcquir);
                mBtnAcquir = null;
            }

            if (mBtnClose != null)
            {
                mBtnClose.onClick.RemoveListener(OnClickBtnCloseHandler);
                mBtnClose = null;
            }

            if (mMaskBtn != null)
            {
                mMaskBtn.onClick.RemoveListener(OnClickBtnCloseHandler);
                mMaskBtn = null;
            }

            base.OnDestroy();
        }

        /// <summary>
        /// The close button and the background mask both send the same close event with no
        /// arguments.
        /// </summary>
        private void OnClickBtnCloseHandler()
        {
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }

        #region SoldierAttr
        /// <summary>
        /// Caches the current row for the upgrade checks and fills the left column with it and the
        /// right column with the target row.
        /// </summary>
        protected void SetSoldierInfo(SoldierLvTypeInfo currentInfo, SoldierLvTypeInfo switchInfo)
        {
            mSoldierInfo = currentInfo;
            this.SetSoldierInfo(mInfoLeftGo, mLeftSubInfoPanel, currentInfo);
            this.SetSoldierInfo(mInfoRightGo, mRightSubInfoPanel, switchInfo);
        }

        /// <summary>
        /// Shows the current and target troop costs side by side. If either cost row or any of the
        /// six texts is missing, nothing is written and old values remain.
        /// </summary>
        protected void SetCropCost(int curType, int switchType)
        {
            var corpsCostSerializer = API.Serial.GetSerializer<CorpsCostSerializer>();
            var curCorpsCostInfo = corpsCostSerializer.GetCorpsCostInfo(curType);
            var switchCorpsCostInfo = corpsCostSerializer.GetCorpsCostInfo(switchType);
            if (curCorpsCostInfo != null && switchCorpsCostInfo != null && mFoodBefore != null && mWoodBefore != null && mIronBefore != null && mFoodAfter != null && mWoodAfter != null && mIronAfter != null)
            {
                mFoodBefore.text = curCorpsCostInfo.CostRes.Crop.ToString();
                mWoodBefore.text = curCorpsCostInfo.CostRes.Wood.ToString();
                mIronBefore.text = curCorpsCostInfo.CostRes.Metal.ToString();

                mFoodAfter.text = switchCorpsCostInfo.CostRes.Crop.ToString();
                mWoodAfter.text = switchCorpsCostInfo.CostRes.Wood.ToString();
                mIronAfter.text = switchCorpsCostInfo.CostRes.Metal.ToString();
            }
        }
        
        /// <summary>
        /// Does nothing for a null row. Otherwise the sub-panel is opened with the soldier type and
        /// the hero.
        /// </summary>
        private void SetSoldierInfo(GameObject parent, HeroSoldierSubInfoPanel subInfoPanel, SoldierLvTypeInfo soldierInfo)
        {
            if (soldierInfo != null)
            {
                if (subInfoPanel != null)
                {
                    VarStore varStore = VarStore.CreateVarStore();
                    varStore.AddInt(soldierInfo.SoldierLvType);
                    varStore.AddObject(mGeneral);
                    subInfoPanel.Open(varStore);
                }

                var child = API.UITools.GetChild<CImage>("Photo", parent);
                if (child != null)
                {
                    // The model icon is built only while Photo has no children, so after the first
                    // build later calls with another soldier type leave the existing model in
                    // place.
                    if (child.transform.childCount == 0)
                    {
                        API.UITools.SetSoldierModleIcon(child.gameObject, soldierInfo.SubType, Deep);
                    }
                }
            }
        }
        
        /// <summary>
        /// Opens the acquire-ways panel with 0, the current soldier type and the hero, in the order
        /// that panel reads them.
        /// </summary>
        private void OnClickAcquir()
        {
            VarStore store = VarStore.CreateVarStore();
            store.AddInt(0);//到选择角色
            store.AddInt(mUpgradeLvTypeId); // 到选择物资的界面
            store.AddObject(mGeneral);
            API.UIService.Open<AcquiringWayPanelService>(store); 
        }
        #endregion

    }
}
