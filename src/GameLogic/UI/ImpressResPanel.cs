/*
 * Drives a panel where the player forcibly collects one of four city resources (crop, wood, stone,
 * metal). A collect is free, free after a cooldown timer, paid at a fixed cost while the cooldown
 * runs, or paid at an escalating cost once the free uses are spent. OnStart wires the buttons and
 * reads limits and costs from game config. InitData stores the city records and calls InitShow,
 * which snapshots the role's collect count and cooldown, picks a tab, decides which action button
 * is visible and fills every tab's amounts. All three action buttons run GetSameFunc, which
 * compares Silver with the cost, opens the shop or a confirmation box, and sends a custom message
 * carrying the chosen type.
 */
using UnityEngine;
using UnityEngine.UI.Extends;
using UnityEngine.UI;
using System;
using Civilization.Core.Var;
using Civilization.GameLogic.Service;
using Civilization.Core.Helpers;
using Civilization.GameLogic;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.ServerData;
using Civilization.Lanuch.Serializer;
using System.Collections.Generic;
using Civilization.Launch.Helpers;
using Civilization.Lanuch.SystemText;
using Civilization.Launch.Delegate;
using Civilization.Core.UI;
using Civilization.Launch.Event;
using Civilization.Logic.InnerCity;
using Civilization.GameLogic.Define;

namespace Civilization.GameLogic.UI {
    public partial class ImpressResPanel : FFBasePanel {
        // ===========================================控件定义
        private CButton mbtnClose;
        private CText mlbForceTimes;
        private CButton mbtnSure;
        private CButton mbtnImmediate;
        private CText mlbDiamondSum;            
        private CText mlbCDTime;
        private CButton mImportBtn;
        private CText mImportCost;
        /// <summary>
        /// Key of the countdown timer. ShowBtnInfo replaces the timer under this key and OnDestroy
        /// removes it, so both must use the same name.
        /// </summary>
        private string mTimeKeyName = "TimeNums";
        /// <summary>
        /// The first mMaxFreeGetTime uses of this total are free. Later uses are charged from
        /// ImportCostList.
        /// </summary>
        private int mMaxGetTime = 0;//最大可强取的次数
        private int mMaxFreeGetTime = 0;//每天免费强征次数
        /// <summary>
        /// Multiplied by each tab's computed yield and rounded up in SetAndShowNums to get the
        /// collect amount shown.
        /// </summary>
        private float mRatio = 0;//强征比例

        /// <summary>
        /// Fixed cost of collecting while the cooldown is still running. It is compared with Silver
        /// in GetSameFunc and shown on the immediate button.
        /// </summary>
        private int mNeedDiamondSum = 0;// 强征需要的钻石 
        /// <summary>
        /// Table percents are in ten-thousandths, so a value of 500 scales the yield by 1 + 0.05.
        /// </summary>
        private const float BuffFactor = 0.0001f; // 读表公式系数

        /// <summary>
        /// One entry per tab, filled by init_chooseres in the fixed order crop, wood, stone, metal.
        /// SetAndShowNums writes by index and relies on that order.
        /// </summary>
        private ResTradeHelper.ForceResItem[] mShowArr = new ResTradeHelper.ForceResItem[ResTradeHelper.RES_SIZE];

        /// <summary>
        /// Stays None until ClickChooseItem accepts a type. GetSameFunc sends its numeric value to
        /// the server.
        /// </summary>
        private ResType mNowChooseType = ResType.None;
        // 记录当前的资源比列

        private CityBaseResourceRecord mCityBaseResourceRecord;
        /// <summary>
        /// Cost of each paid collect after the free ones, indexed by how many paid collects were
        /// already made. Parsed from a comma-separated config string.
        /// </summary>
        private List<int> ImportCostList = new List<int>();
        private InnerCityBuildingRecord mMainCityBuildRecord;
        
        // 记录所有建筑百分比加成公式
        private PercentBuildSerializer mPercentBuildSerializer;
        
        /// <summary>
        /// Maps a resource type to the building type that produces it, as used by GetItemNums.
        /// </summary>
        private ResPercentBuildSerializer mInnerCityBaseResAddtypeSerializer;
                
        /// <summary>
        /// Template item that PlayEffect positions and shows, and that flyEffect copies.
        /// </summary>
        private EffectWatcher mEffect;
        private NumText numText;
        private RawImage rawImage;

        /// <summary>
        /// One instance reused for every effect. Its finish listener is added on each play and
        /// removed in OnFlyFinish.
        /// </summary>
        private FlyEffect flyEffect = new FlyEffect();
        /// <summary>
        /// Snapshots of the role's collect count and next-collect time, both taken in InitShow.
        /// </summary>
        private int mHadTimes = 0;
        private long mCdTime = 0;

        public ImpressResPanel() : base("ImpressResPanel", true) { }
        public override void OnStart() {
            base.OnStart();

            mbtnClose = GetChild<UnityEngine.UI.Extends.CButton>("Frame/btnClose");
            mbtnClose.onClick.AddListener(OnClickBtnCloseHandler);

            mlbForceTimes = GetChild<CText>("FF/txtCountNum");
         
            mbtnSure = GetChild<CButton>("FF/SureButton");
            mbtnSure.onClick.AddListener(SureGet);

            mbtnImmediate = GetChild<CButton>("FF/NowButton");
            mbtnImmediate.onClick.AddListener(ImmediateGet);

            mlbDiamondSum = GetChild<CText>("FF/NowButton/txtCostNum");
            mlbCDTime = GetChild<CText>("FF/NowButton/txtColdTime");

            mImportBtn = GetChild<CButton>("FF/ImportButton");
            mImportCost = GetChild<CText>("FF/ImportButton/txtCostNum");
            mImportBtn.onClick.AddListener(OnImportHanlder);
            // Hidden at start. ShowRightBtn later decides which of the three action buttons is
            // visible.
            mImportBtn.gameObject.SetActive(false);

            // Builds the four tab entries before anything reads mShowArr.
            init_chooseres();

            // Missing or unparseable config values fall back to 0, which means zero free and zero
            // total uses.
            mMaxFreeGetTime = API.StringHelper.IntParse(API.Text.GetGameConfigString("ForceCollectFree"), 0);
            mMaxGetTime = API.StringHelper.IntParse(API.Text.GetGameConfigString("ForceCollectAll"), 0);
            mRatio = API.StringHelper.FloatParse(API.Text.GetGameConfigString("ForceCollectRatio"), 0);
            mNeedDiamondSum = API.StringHelper.IntParse(API.Text.GetGameConfigString("ForceCollectCost"), 0);
            // Empty entries are dropped and a non-numeric entry becomes a cost of 0. The list is
            // only rebuilt when at least one entry remains.
            var strList = API.StringHelper.Split(API.Text.GetGameConfigString("ForceCollectImportCost"), ',', StringSplitOptions.RemoveEmptyEntries);
            if (strList != null && strList.Length > 0) {
                ImportCostList.Clear();
                foreach (var item in strList) {
                    var cost = API.StringHelper.IntParse(item, 0);
                    ImportCostList.Add(cost);
                }
            }
            // Effect objects looked up once here and used by PlayEffect.
            mEffect = GetChild<EffectWatcher>("FF/Item");
            rawImage = GetChild<RawImage>("FF/Item/imgIcon");
            numText = GetChild<NumText>("FF/Item/NumText");
        }

        public override void OnShow(VarStore varStore = null) {
            base.OnShow(varStore);
        }

        public override void OnHide() {
            base.OnHide();
        }

        public override void OnDestroy() {
            // Stops any running countdown so that OnTimer is not called after the panel is gone.
            if (Helper.Timer.IsHaveTimer(mTimeKeyName)) {
                Helper.Timer.DestroyTimer(mTimeKeyName);
            }
            mbtnClose.onClick.RemoveListener(OnClickBtnCloseHandler);
            mbtnClose = null;
            
            mbtnSure.onClick.RemoveListener(SureGet);
            mbtnImmediate.onClick.RemoveListener(ImmediateGet);

            if (mImportBtn != null) {
                mImportBtn.onClick.RemoveListener(OnImportHanlder);
                mImportBtn = null;
            }
          
            // Each ForceResItem.Destroy removes every listener from its tab button, including the
            // Click handlers added in init_chooseres. The entries are cleared afterwards.
            for (int i = 0; i < ResTradeHelper.RES_SIZE; i++) {
                mShowArr[i].Destroy();
            }
            for (int i = 0; i < ResTradeHelper.RES_SIZE; i++) {
                mShowArr[i] = null;
            }
            if (flyEffect != null) {
                flyEffect.Destroy();
            }
            base.OnDestroy();
        }

        private void OnClickBtnCloseHandler() {
            // Closes the panel through its service type, not through this object.
            API.UIService.Close<ImpressResPanelService>();
        }

        /// <summary>
        /// Each tab consists of a button, a selection marker, a yield label and a collect label.
        /// The index written into mShowArr fixes the order.
        /// </summary>
        private void init_chooseres() {
            var tabFood = GetChild<CButton>("FF/ResChoose/Ali/TabFood");
            tabFood.onClick.AddListener(ClickFood);
            var tabFood_imgSelected = GetChild("FF/ResChoose/Ali/TabFood/imgSelected");
            var tabFood_txtYieldNum = GetChild<CText>("FF/ResChoose/Ali/TabFood/txtYieldNum");
            var tabFood_txtGainNum = GetChild<CText>("FF/ResChoose/Ali/TabFood/txtGainNum");
            var tabFoodshow = new ResTradeHelper.ForceResItem(tabFood, tabFood_imgSelected, tabFood_txtYieldNum, tabFood_txtGainNum, ResType.RESOURCE_TYPE_CROP);
            mShowArr[0] = tabFoodshow;
            
            var tabWood = GetChild<CButton>("FF/ResChoose/Ali/TabWood");
            tabWood.onClick.AddListener(ClickWood);
            var tabWood_imgSelected = GetChild("FF/ResChoose/Ali/TabWood/imgSelected");
            var tabWood_txtYieldNum = GetChild<CText>("FF/ResChoose/Ali/TabWood/txtYieldNum");
            var tabWood_txtGainNum = GetChild<CText>("FF/ResChoose/Ali/TabWood/txtGainNum");
            var tabWoodshow = new ResTradeHelper.ForceResItem(tabWood, tabWood_imgSelected, tabWood_txtYieldNum, tabWood_txtGainNum, ResType.RESOURCE_TYPE_WOOD);
            mShowArr[1] = tabWoodshow;

            var tabStone = GetChild<CButton>("FF/ResChoose/Ali/TabStone");
            tabStone.onClick.AddListener(ClickStone);
            var tabStone_imgSelected = GetChild("FF/ResChoose/Ali/TabStone/imgSelected");
            var tabStone_txtYieldNum = GetChild<CText>("FF/ResChoose/Ali/TabStone/txtYieldNum");
            var tabStone_txtGainNum = GetChild<CText>("FF/ResChoose/Ali/TabStone/txtGainNum");
            var tabStoneshow = new ResTradeHelper.ForceResItem(tabStone, tabStone_imgSelected, tabStone_txtYieldNum, tabStone_txtGainNum, ResType.RESOURCE_TYPE_STONE);
            mShowArr[2] = tabStoneshow;

            
            var tabMetal = GetChild<CButton>("FF/ResChoose/Ali/TabMetal");
            tabMetal.onClick.AddListener(ClickMetal);
            var tabMetal_imgSelected = GetChild("FF/ResChoose/Ali/TabMetal/imgSelected");
            var tabMetal_txtYieldNum = GetChild<CText>("FF/ResChoose/Ali/TabMetal/txtYieldNum");
            var tabMetal_txtGainNum = GetChild<CText>("FF/ResChoose/Ali/TabMetal/txtGainNum");
            var tabMetalshow = new ResTradeHelper.ForceResItem(tabMetal, tabMetal_imgSelected, tabMetal_txtYieldNum, tabMetal_txtGainNum, ResType.RESOURCE_TYPE_METAL);
            mShowArr[3] = tabMetalshow;
        }

        private void ClickFood() {
            ClickChooseItem(ResType.RESOURCE_TYPE_CROP);
        }
        private void ClickWood() {
            ClickChooseItem(ResType.RESOURCE_TYPE_WOOD);
        }
        private void ClickStone() {
            ClickChooseItem(ResType.RESOURCE_TYPE_STONE);
        }
        private void ClickMetal() {
            ClickChooseItem(ResType.RESOURCE_TYPE_METAL);
        }

        /// <summary>
        /// 点击选择的物品
        /// </summary>
        /// <param name="fType"></param>
        private void ClickChooseItem(ResType fType) {
            // A type is accepted only when the city record holds a positive amount of it;
            // otherwise a system text is shown and the selection stays as it was. Reselecting the
            // current type does nothing. A change turns on only the matching tab's marker.
            if (IsHasValue(fType)) {
                if (fType != mNowChooseType) {
                    mNowChooseType = fType;
                    for (int i = 0; i < ResTradeHelper.RES_SIZE; i++) {
                        if (mShowArr[i].mResType != fType) {
                            mShowArr[i].SetSelectObjShow(false);
                        } else {
                            mShowArr[i].SetSelectObjShow(true);
                        }
                    }
                }
            } else {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("ui_res_cannotGet"), SystemType.Text);
            }
        }

        /// <summary>
        /// The sure, immediate and import buttons share one handler. GetSameFunc works out which
        /// cost applies from the role's state, not from which button was pressed.
        /// </summary>
        private void SureGet() {
            GetSameFunc();
        }

        private void ImmediateGet() {
            GetSameFunc();
        }

        private void OnImportHanlder() {
            GetSameFunc();
        }
        /// <summary>
        /// 两个强征按钮的共同方法
        /// </summary>
        private void GetSameFunc() {
            // Holds Silver from CapitalService. It stays 0 when that service isn't running, so any
            // positive cost then fails the checks below.
            long nowdiaond = 0;//当前拥有的金币
            if (API.DataService.StateRunning<CapitalService>()) {
                nowdiaond = API.DataService.Get<CapitalService>().Silver;
            }
            // The cooldown is still running (a difference of exactly 0 counts as running) and
            // Silver is below the fixed cost. The shop opens only when config OpenPayPanel is "1",
            // and nothing is sent either way.
            if ((API.Role.GetNextForceCollectTime - API.GameTime.GetServerTimestamp) >= 0 && mNeedDiamondSum > nowdiaond) {
                string openSwitch = API.Text.GetGameConfigString("OpenPayPanel");  //SDK是否开启支付，1是开启，其他数字为关闭
                if (openSwitch == "1") {
                    API.UIService.Open<ShopPanelService>();
                }
                return;
            }
            var nowHasTimes = mMaxGetTime - API.Role.ForceCollectSum;
            //计算花费的金币
            var importCostValue = 0;
            // The index reduces to ForceCollectSum minus the free uses, so it is negative while
            // free uses remain. Example: total 10, free 3, used 5 gives nowHasTimes 5 and index 7
            // − 5 = 2, so the cost is ImportCostList[2]. An out-of-range index leaves the cost at
            // 0.
            var index = (mMaxGetTime - mMaxFreeGetTime) - nowHasTimes;
            if (index > -1 && index < ImportCostList.Count) {
                importCostValue = ImportCostList[index];
                if (importCostValue > nowdiaond) {
                    string openSwitch = API.Text.GetGameConfigString("OpenPayPanel");  //SDK是否开启支付，1是开启，其他数字为关闭
                    if (openSwitch == "1") {
                        API.UIService.Open<ShopPanelService>();
                    }
                    return;
                }
            }

            // Payload is the int 2 followed by the selected ResType as an int. The same store is
            // passed to the confirm box, so OnSureCost sends it unchanged.
            VarStore dataStore = VarStore.CreateVarStore();
            int iType = 2;
            dataStore.AddInt(iType);
            int safe = (int)mNowChooseType;
            dataStore.AddInt(safe);

            // A paid collect first asks for confirmation with the import cost. Sending happens
            // only in OnSureCost.
            if (importCostValue > 0) {
                API.CommonUI.ShowMsgBox(API.Text.GetUIString("UI_CostMoney_GetRes", importCostValue),
                            MessageBoxType.OK_CANCEL,
                            OnSureCost,
                            okParams: dataStore
                            );
            } else {
                // Free uses remain but the cooldown is running and the fixed cost is affordable,
                // so the player confirms that cost first. Otherwise the collect is free and sent
                // at once.
                if ((API.Role.GetNextForceCollectTime - API.GameTime.GetServerTimestamp) >= 0 && mNeedDiamondSum <= nowdiaond) {
                       API.CommonUI.ShowMsgBox(API.Text.GetUIString("UI_CostMoney_GetRes", mNeedDiamondSum),
                            MessageBoxType.OK_CANCEL,
                            OnSureCost,
                            okParams: dataStore
                            );
                    return;
                }
                Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_AREA_UNLOCK, dataStore);
            }
        }
        /// <summary>
        /// Called by the message box on OK with the okParams store.
        /// </summary>
        private void OnSureCost(VarStore var) {
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_AREA_UNLOCK, var);
        }
        /// <summary>
        /// 通用初始化函数
        /// </summary>
        /// <param name="mBuildType"></param>
        /// <param name="fCityBaseResourceRecord"></param>
        /// <param name="tempCityBuildingRecord"></param>
        /// <param name="fPercentBuildSerializer"></param>
        /// <param name="fInnerCityBaseResAddtypeSerializer"></param>
        public void InitData(int mBuildType,CityBaseResourceRecord fCityBaseResourceRecord, InnerCityBuildingRecord tempCityBuildingRecord,PercentBuildSerializer fPercentBuildSerializer,ResPercentBuildSerializer fInnerCityBaseResAddtypeSerializer) {
            // A null record logs and returns before any field is set, so the panel keeps its
            // earlier data and is not redrawn. IsHasValue and GetItemNums need these records, and
            // the serializers, set before use.
            if (fCityBaseResourceRecord == null) {
                LogHelper.LogError("CityBaseResourceRecord is null!!!");
                return ;
            }

            if (tempCityBuildingRecord == null) {
                LogHelper.LogError("tempCityBuildingRecord is null!!!");
                return;
            }

            mMainCityBuildRecord = tempCityBuildingRecord;
            mCityBaseResourceRecord = fCityBaseResourceRecord;
            mPercentBuildSerializer = fPercentBuildSerializer;
            mInnerCityBaseResAddtypeSerializer = fInnerCityBaseResAddtypeSerializer;

            InitShow(mBuildType);
        }

        /// <summary>
        /// Rereads role state and redraws. The default of -1 keeps the current selection. InitData
        /// must have run first.
        /// </summary>
        public void Fresh(int buildType = -1) {
            InitShow(buildType);
        }

        /// <summary>
        /// Writes ResAdd on the effect item, sets the resource icon and places the item on the
        /// matching tab button. flyEffect then copies it toward the config target, with 0.5 passed
        /// to CopyItem, and OnFlyFinish hides the template.
        /// </summary>
        public void PlayEffect(int ResType, int ResAdd) {
            if (numText != null) {
                numText.Num = ResAdd;
            }
            if (rawImage != null) {
                API.UITools.SetRawImage(rawImage, GetRawImagePath(ResType));
            }
            mEffect.transform.position = GetStartPosition(ResType);
            mEffect.ResetEffect();
            mEffect.transform.localScale = Vector3.one;
            mEffect.gameObject.SetActive(true);
            
            flyEffect.AddEventListener(FlyEffect.OnFlyFinish, OnFlyFinish);
            flyEffect.CopyItem(mEffect.gameObject, TergetPosition(ResType), 0.5f);
            API.Sound.PlayUIAudio("UI_Produce");
        }

        /// <summary>
        /// 获得图片路径
        /// </summary>
        /// <param name="mResType"></param>
        /// <returns></returns>
        private string GetRawImagePath(int mResType) {
            // An unknown type leaves the path empty.
            string mResIconPath = string.Empty;
            switch (mResType) {
                case (int)ResType.RESOURCE_TYPE_CROP:
                    mResIconPath = API.StringHelper.StringBuilder(Define.ResourceDefine.ItemIcon, "liangshi");
                    break;
                case (int)ResType.RESOURCE_TYPE_WOOD:
                    mResIconPath = API.StringHelper.StringBuilder(Define.ResourceDefine.ItemIcon, "mu");
                    break;
                case (int)ResType.RESOURCE_TYPE_METAL:
                    mResIconPath = API.StringHelper.StringBuilder(Define.ResourceDefine.ItemIcon, "tiekuang");
                    break;
                case (int)ResType.RESOURCE_TYPE_STONE:
                    mResIconPath = API.StringHelper.StringBuilder(Define.ResourceDefine.ItemIcon, "shitou");
                    break;
            }
            return mResIconPath;
        }

        /// <summary>
        /// Finds the tab by its type, not by index, and returns the world position of its button.
        /// Returns Vector3.zero when no tab matches.
        /// </summary>
        private Vector3 GetStartPosition(int resType) {
            if (mShowArr != null) {
                ResTradeHelper.ForceResItem show = null;
                for (int i = 0; i < mShowArr.Length; i++) {
                    show = mShowArr[i];
                    if (show != null) {
                        if ((int)show.mResType == resType) {
                            if (show.mbtnClick != null) {
                                return show.mbtnClick.transform.position;
                            }
                        }
                    }
                }
            }
            return Vector3.zero;
        }

        private Vector3 TergetPosition(int mResType) {
            // Mode numbers differ from the tab order: metal is 3 and stone is 4. An unknown type
            // keeps 0 and reads FlyTarget_0.
            var targetMode = 0;
            switch (mResType) {
                case (int)ResType.RESOURCE_TYPE_CROP:
                    targetMode = 1;
                    break;
                case (int)ResType.RESOURCE_TYPE_WOOD:
                    targetMode = 2;
                    break;
                case (int)ResType.RESOURCE_TYPE_METAL:
                    targetMode = 3;
                    break;
                case (int)ResType.RESOURCE_TYPE_STONE:
                    targetMode = 4;
                    break;
            }
            Vector3 tergetPos = Vector3.zero;
            // Example: crop builds the key FlyTarget_1, and that config string is parsed as a
            // Vector3.
            string key = API.StringHelper.StringBuilder("FlyTarget_", targetMode);
            string value1 = API.Text.GetGameConfigString(key);

            API.StringHelper.TryParseVector3(value1, out tergetPos);
            return tergetPos;
        }

        private void OnFlyFinish(BubbleEventBase bEvent) {
            // Unsubscribes and hides the template item, so the next PlayEffect starts with a
            // single listener.
            flyEffect.RemoveEventListener(FlyEffect.OnFlyFinish, OnFlyFinish);
            mEffect.gameObject.SetActive(false);
        }

        /// <summary>
        /// Order matters. ShowBtnInfo runs after ShowGetTimes and always calls ShowRightBtn, so it
        /// decides the final visible button. The amounts are filled last.
        /// </summary>
        private void InitShow(int buildType) {
            mHadTimes = API.Role.ForceCollectSum;
            mCdTime = API.Role.GetNextForceCollectTime;
            ClickChooseItem(GetFirstShowType(buildType));
            ShowGetTimes(mHadTimes);
            ShowBtnInfo(mHadTimes, mCdTime);
            ShowDiamondSum();    
            SetAndShowNums();
        }

        /// <summary>
        /// 设置并显示数量
        /// </summary>
        private void SetAndShowNums() {
            // Example: a yield of 1050 with ratio 0.5 gives ceil(525) = 525 on the collect label.
            // The normal label shows the record's pre-total, not this yield.
            long valueFood = GetItemNums(ResType.RESOURCE_TYPE_CROP);
            long forceFood = Mathf.CeilToInt(mRatio * valueFood);
            long preAll = GetPreTotalNum(ResType.RESOURCE_TYPE_CROP);
            mShowArr[0].SetAndShowValue(preAll, forceFood);

            long valueWood = GetItemNums(ResType.RESOURCE_TYPE_WOOD);
            long forceWood = Mathf.CeilToInt(mRatio * valueWood);
            long preAllWood = GetPreTotalNum(ResType.RESOURCE_TYPE_WOOD);
            mShowArr[1].SetAndShowValue(preAllWood, forceWood);

            long valueStone = GetItemNums(ResType.RESOURCE_TYPE_STONE);
            long forceStone = Mathf.CeilToInt(mRatio * valueStone);
            long preAllStone = GetPreTotalNum(ResType.RESOURCE_TYPE_STONE);
            mShowArr[2].SetAndShowValue(preAllStone, forceStone);

            long valueMetal = GetItemNums(ResType.RESOURCE_TYPE_METAL);
            long forceMetal = Mathf.CeilToInt(mRatio * valueMetal);
            long preAllMetal = GetPreTotalNum(ResType.RESOURCE_TYPE_METAL);
            mShowArr[3].SetAndShowValue(preAllMetal, forceMetal);
        }

        /// <summary>
        /// 得到显示的数据
        /// </summary>
        /// <returns></returns>
        private long GetItemNums(ResType fType) {
            // Takes the base amount from the city record, finds the producing building type, gets
            // that building's level-based percent, then computes ceil(base × (1 + 0.0001 ×
            // percent)). Example: base 1000 and percent 500 give 1050. When ResourceInfoService is
            // running, its land increment is added after rounding.
            int result = mCityBaseResourceRecord.GetNumByType(fType);
          
            int buildType = mInnerCityBaseResAddtypeSerializer.GetFuncBuildType((int)fType);

            SBuildingInfo buildInfo = mMainCityBuildRecord.GetBuildInfoByType(buildType);

            int buffValue = GetSbuildBuffValueAdd(buildInfo);

            long baseResYieldFinal = Mathf.CeilToInt(result * (1 + BuffFactor * buffValue));

            if (API.DataService.StateRunning<ResourceInfoService>()) {
                ResourceInfoService tempRes = API.DataService.Get<ResourceInfoService>();
                if (tempRes != null) {
                    baseResYieldFinal += tempRes.GetResource(fType).mLandIncrement;
                }
            }
            
           
            return baseResYieldFinal;
        }

        private long GetPreTotalNum(ResType resType) {
            // Without a city record the pre-total is 0.
            if (mCityBaseResourceRecord != null) {
                return mCityBaseResourceRecord.GetPreTotalNum(resType);
            }
            return 0;
        }

        /// <summary>
        /// 得到上次选择的资源值
        /// </summary>
        /// <returns></returns>
        private ResType GetFirstShowType(int mBuildType = -1) {
            // -1 keeps the current selection. Otherwise the resource of the given building (main
            // or sub type) wins if it has an amount. Failing that, the first type with an amount
            // is chosen in the order crop, wood, stone, metal, and None if none has one.
            if (mBuildType == -1) {
                return mNowChooseType;
            } else {
                switch (mBuildType) {
                    case (int)BuildType.BUILD_TYPE_FARMLAND:
                    case (int)BuildType.BUILD_TYPE_SUB_FARMLAND:
                        if (IsHasValue(ResType.RESOURCE_TYPE_CROP)) {
                            return ResType.RESOURCE_TYPE_CROP;
                        }
                        break;
                    case (int)BuildType.BUILD_TYPE_Mill:
                    case (int)BuildType.BUILD_TYPE_SUB_Mill:
                        if (IsHasValue(ResType.RESOURCE_TYPE_WOOD)) {
                            return ResType.RESOURCE_TYPE_WOOD;
                        }
                        break;
                    case (int)BuildType.BUILD_TYPE_METAL:
                    case (int)BuildType.BUILD_TYPE_SUB_METAL:
                        if (IsHasValue(ResType.RESOURCE_TYPE_METAL)) {
                            return ResType.RESOURCE_TYPE_METAL;
                        }
                        break;
                    case (int)BuildType.BUILD_TYPE_STONE:
                    case (int)BuildType.BUILD_TYPE_SUB_STONE:
                        if (IsHasValue(ResType.RESOURCE_TYPE_STONE)) {
                            return ResType.RESOURCE_TYPE_STONE;
                        }
                        break;
                }

                if (IsHasValue(ResType.RESOURCE_TYPE_CROP)) {
                    return ResType.RESOURCE_TYPE_CROP;
                } else if (IsHasValue(ResType.RESOURCE_TYPE_WOOD)) {
                    return ResType.RESOURCE_TYPE_WOOD;
                } else if (IsHasValue(ResType.RESOURCE_TYPE_STONE)) {
                    return ResType.RESOURCE_TYPE_STONE;
                } else if (IsHasValue(ResType.RESOURCE_TYPE_METAL)) {
                    return ResType.RESOURCE_TYPE_METAL;
                }

                return ResType.None;
            }

        }

        private bool IsHasValue(ResType fType) {
            // True only for a positive amount. mCityBaseResourceRecord must already be set by
            // InitData.
            return (mCityBaseResourceRecord.GetNumByType(fType) > 0);
        }


        /// <summary>
        /// 得到建筑被动加成值
        /// </summary>
        /// <param name="fBuildStoneInfo">建筑信息</param>
        /// <returns></returns>
        private int GetSbuildBuffValueAdd(SBuildingInfo fBuildStoneInfo) {
            // No building found means no bonus. Otherwise the percent is looked up by the
            // building's type and level.
            if (fBuildStoneInfo != null) {
                int buildId = fBuildStoneInfo.mBuildType;
                int tLevel = fBuildStoneInfo.mBuildLevel;
                return mPercentBuildSerializer.GetPercent(buildId, tLevel);
            }
            return 0;
        }

        public void ShowGetTimes(int fHadTimes) {
            // While free uses remain, the label shows used/free. Once they are spent it shows
            // free/free, and the button depends on the total left: none hides all buttons (4),
            // some shows the import button (3) with its cost. Example: free 3, total 10, used 5
            // gives label 3/3, nowcount 5 and ShowImport(5).
            int leftTimes = mMaxFreeGetTime - fHadTimes;
            if (leftTimes <= 0) {
                mlbForceTimes.text = API.Text.GetUIString("UI_ImpressRes_5", mMaxFreeGetTime, mMaxFreeGetTime);
                int nowcount = mMaxGetTime - fHadTimes;
                if (nowcount <= 0) {
                    ShowRightBtn(4);
                } else {
                    ShowRightBtn(3);
                    ShowImport(nowcount);//计算本次导入费用
                }
            } else {
                mlbForceTimes.text = API.Text.GetUIString("UI_ImpressRes_5", fHadTimes, mMaxFreeGetTime);
            }
        }

        //计算花费的金币
        private void ShowImport(int count) {
            // Same index as in GetSameFunc: (total − free) − remaining, which equals uses − free.
            // Total 10, free 3, remaining 5 gives index 2. An out-of-range index leaves the label
            // unchanged.
            var index = (mMaxGetTime - mMaxFreeGetTime) - count;
            if (index > -1 && index < ImportCostList.Count) {
                mImportCost.text = ImportCostList[index].ToString();
            }
        }

        /// <summary>
        /// 显示底部按钮信息
        /// </summary>
        /// <param name="fhadTimes"></param>
        /// <param name="fCDTime"></param>
        public void ShowBtnInfo(int fhadTimes, long fCDTime) {
            // The old timer is always cleared first, and only the cooldown branch starts a new
            // one. No uses left shows no button (4). Once the free uses are spent, the import
            // button (3) is shown.
            int allleftTimes = mMaxGetTime - fhadTimes;
            if (Helper.Timer.IsHaveTimer(mTimeKeyName)) {
                Helper.Timer.DestroyTimer(mTimeKeyName);
            }
            if (allleftTimes <= 0) {
                ShowRightBtn(4);
            } else {
                int leftTimes = mMaxFreeGetTime - fhadTimes;
                if (leftTimes > 0) {
                    // Remaining cooldown measured against the server timestamp. Zero or less shows
                    // the sure button (1). Otherwise the time is shown, a countdown calls OnTimer,
                    // and the immediate button (2) is shown.
                    long leftTime = fCDTime - API.GameTime.GetServerTimestamp;
                    if (leftTime <= 0) {
                        ShowRightBtn(1);
                    } else {
                        if (Helper.Timer.IsHaveTimer(mTimeKeyName)) {
                            Helper.Timer.DestroyTimer(mTimeKeyName);
                        }
                        ShowTime(leftTime);
                        Helper.Timer.CreateCountTimer(mTimeKeyName, leftTime, OnTimer);
                        ShowRightBtn(2);
                    }
                } else {
                    ShowRightBtn(3);
                    ShowImport(allleftTimes);
                }
            }
        }

        private void ShowTime(long fS) {
            // Adds fS seconds to DateTime's zero value and prints hours, minutes and seconds with
            // two digits each, so 3725 gives 01:02:05. Only the time of day is printed, so whole
            // days do not appear.
            if (fS >= DateTime.MinValue.Ticks && fS <= DateTime.MaxValue.Ticks) {
                DateTime dt;
                dt = new DateTime();
                var t2 = dt.AddSeconds(fS);
                mlbCDTime.text = API.StringHelper.StringBuilder(t2.Hour.ToString("00"), ":", t2.Minute.ToString("00"), ":", t2.Second.ToString("00"));
            }
        }

        private void OnTimer(int iCount, VarStore varStore) {
            // When the countdown ends, the panel switches to the sure button. The time label is
            // not cleared.
            if (iCount <= 0) {
                ShowRightBtn(1);
            } else {
                ShowTime(iCount);
            }
        }


        private void ShowDiamondSum() {
            // Fixed cooldown cost, shown on the immediate button.
            mlbDiamondSum.text = mNeedDiamondSum.ToString();           
        }

        /// <summary>
        /// 显示右键按钮的类型
        /// </summary>
        /// <param name="showType"></param>
        private void ShowRightBtn(int showType) {
            // Cases 1 and 2 are written as S2CSubMsg values. 1 shows only the sure button, 2 only
            // the immediate button, 3 only the import button, and 4 hides all three. Any other
            // value changes nothing.
            switch (showType) {
                case (int)ResTradeHelper.S2CSubMsg.S2C_SUB_MSG_MARKET_EXCHANGE:
                    mbtnSure.gameObject.SetActive(true);
                    mbtnImmediate.gameObject.SetActive(false);
                    mImportBtn.gameObject.SetActive(false);
                    break;
                case (int)ResTradeHelper.S2CSubMsg.S2C_SUB_MSG_MARKET_BUY:
                    mbtnSure.gameObject.SetActive(false);
                    mbtnImmediate.gameObject.SetActive(true);
                    mImportBtn.gameObject.SetActive(false);
                    break;
                case 3:
                    mbtnSure.gameObject.SetActive(false);
                    mbtnImmediate.gameObject.SetActive(false);
                    mImportBtn.gameObject.SetActive(true);
                    break;
                case 4:
                    mbtnSure.gameObject.SetActive(false);
                    mbtnImmediate.gameObject.SetActive(false);
                    mImportBtn.gameObject.SetActive(false);
                    break;
            }
        }
    }

    /// <summary>
    /// Holds the per-tab view objects plus the sub-message numbers and constants used by the panel.
    /// </summary>
    public class ResTradeHelper {

       
        /// <summary>
        /// 每个选择项的信息
        /// </summary>
        public class ChooseButtonInfo {
            public CButton mBtn;
            public GameObject mSelectObj;
            public ResType mType = ResType.None;
            public CText mlbNums;
            /// <summary>
            /// Last total written by SetNums and shown on mlbNums.
            /// </summary>
            public long mSum = 0;

            public ChooseButtonInfo(CButton fBtn, GameObject fObj, ResType fType, CText fNums) {
                mBtn = fBtn;
                mSelectObj = fObj;
                mType = fType;
                mlbNums = fNums;
            }

            public void SetNums(long fSum) {
                mSum = fSum;
                mlbNums.text = API.StringHelper.StringBuilder(mSum);
            }

            /// <summary>
            /// Removes every listener on the button, not only ones this object added, then drops
            /// its references.
            /// </summary>
            public void Destroy() {
                mBtn.onClick.RemoveAllListeners();
                mBtn = null;
                mSelectObj = null;
                mlbNums = null;
            }
        }


        /// <summary>
        /// resShow信息记录
        /// </summary>
        public class ForceResItem {
            public CButton mbtnClick;
            public GameObject mSelectObj;
            public CText mlbNormalNums;
            public CText mlbForceNums;
            public ResType mResType;
            /// <summary>
            /// mNormalNums is the value on the yield label (the pre-total) and mForceNums the
            /// collect amount. ShowValue prints both.
            /// </summary>
            public long mNormalNums;
            public long mForceNums;

            public ForceResItem(CButton fbtn, GameObject fSelect, CText fNormal, CText fForce, ResType fType) {
                mbtnClick = fbtn;
                mSelectObj = fSelect;
                mlbNormalNums = fNormal;
                mlbForceNums = fForce;
                mResType = fType;
            }

            /// <summary>
            /// Stores both values before ShowValue so the labels and the fields stay in step.
            /// </summary>
            public void SetAndShowValue(long fNormal, long fForce) {
                mNormalNums = fNormal;
                mForceNums = fForce;
                ShowValue();
            }

            public void ShowValue() {
                mlbNormalNums.text = mNormalNums.ToString();
                mlbForceNums.text = mForceNums.ToString();
            }

            public void SetSelectObjShow(bool fShow) {
                // Toggles the tab's selection marker. ClickChooseItem turns on exactly one marker
                // when the selection changes.
                mSelectObj.SetActive(fShow);
            }

            public void Destroy() {
                // Clears all of the button's listeners, including the panel's Click handler, and
                // then drops every reference.
                mbtnClick.onClick.RemoveAllListeners();
                mbtnClick = null;
                mSelectObj = null;
                mlbNormalNums = null;
                mlbForceNums = null;
            }
        }


        public enum S2CSubMsg {
            /// <summary>
            /// Values 1 and 2 are also used by ShowRightBtn as button states.
            /// </summary>
            S2C_SUB_MSG_MARKET_EXCHANGE = 1,
            S2C_SUB_MSG_MARKET_BUY = 2
        }
        /// <summary>
        /// Market requests: refresh the goods, buy a slot. Sub-message 3 is the resource trade.
        /// </summary>
        public enum C2SSubMsg {
            C2S_SUB_MSG_MARKET_FRESH = 1,
            C2S_SUB_MSG_MARKET_EXCHANGE = 2
        }

        /// <summary>
        /// Size of mShowArr and the bound of every loop over it. init_chooseres fills exactly four
        /// entries.
        /// </summary>
        public const int RES_SIZE = 4; //资源的数量大小
        public const int CLICK_SureTrade = 1;//点击了确定交易按钮
        public const int CLICK_SureForceGet = 2;//点击了确定强征按钮
    }

}
