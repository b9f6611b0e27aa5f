/*
 * Runs the forced resource collection panel: four tabs (crop, wood, stone, metal) each show a
 * projected stock and a gain, and the player picks one and requests a collection. OnStart binds
 * the widgets and reads limits and a cost/rate table from game config. OnShow passes the chosen
 * type, the city resource record and two four-entry value lists to InitData, then InitShow, which
 * selects the tab and draws counts, buttons and values. The cost tier is chosen by how many
 * collections the role has used against the free and total limits. GetSameFunc uses that tier to
 * send the exchange request directly or after a confirmation box.
 */
namespace Civilization.GameLogic.UI
{
    using Civilization.Core.Helpers;
    using Civilization.Core.Timer;
    using Civilization.Core.Var;
    using Civilization.GameLogic.Define;
    using Civilization.GameLogic.ServerData;
    using Civilization.GameLogic.Service;
    using Civilization.Lanuch.SystemText;
    using Civilization.Launch;
    using Civilization.Launch.Event;
    using Civilization.Launch.Helpers;
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
    using UnityEngine.UI.Extends;

    /// <summary>
    /// 强征资源面板
    /// </summary>
    public class CostImpressResPanel : FFBasePanel
    {
        private CButton mbtnClose;

        private CText mlbForceTimes;

        private CButton mImportBtn;

        private CText mImportCost;
        private ResType mNowChooseType = ResType.None;

        /// <summary>
        /// Fixed slots, filled in OnStart: 0 crop, 1 wood, 2 stone, 3 metal. SetAndShowNums reads
        /// the value lists in the same index order, so the two orders must match.
        /// </summary>
        private ResTradeHelper.ForceResItem[] mShowArr = new ResTradeHelper.ForceResItem[4];
        
        /// <summary>
        /// Total collections allowed, free and paid together, read from ForceCollectAll.
        /// </summary>
        private int mMaxGetTime;

        /// <summary>
        /// Number of collections that need no payment, read from ForceCollectFree; the paid tier
        /// index is the used count minus this value.
        /// </summary>
        private int mMaxFreeGetTime;

        private int mHadTimes;
        private float mRatio;

        /// <summary>
        /// Timestamp of the next allowed collection, compared with the server time to tell whether
        /// a cooldown is still running.
        /// </summary>
        private long mCdTime;

        /// <summary>
        /// Price charged while the cooldown is still running; it is compared against the Silver
        /// balance.
        /// </summary>
        private int mNeedDiamondSum;

        /// <summary>
        /// Paid tier costs, one per paid collection, in order; entry i is the cost of the (i+1)th
        /// paid collection.
        /// </summary>
        private List<int> ImportCostList = new List<int>();

        /// <summary>
        /// Percentage multipliers aligned index for index with ImportCostList, since both are
        /// filled from the same pair.
        /// </summary>
        private List<int> Rates = new List<int>();

        /// <summary>
        /// 读取到的buff值
        /// </summary>
        private const float BuffFactor = 0.0001f;

        /// <summary>
        /// Set by InitData; IsHasValue reads it, so a tab can only be selected after a record has
        /// been supplied.
        /// </summary>
        private CityBaseResourceRecord mCityBaseResourceRecord;

        private FlyEffect flyEffect = new FlyEffect();

        /// <summary>
        /// 计时器的名字
        /// </summary>
        private string mTimeKeyName = "TimeNums";

        /// <summary>
        /// 可预期的当前库存值
        /// </summary>
        private List<long> PreTotal = new List<long>();

        /// <summary>
        /// 本次强征获取的值
        /// </summary>
        private List<long> Force = new List<long>();

        private EffectWatcher mEffect;
        private NumText numText;
        private RawImage rawImage;

        public CostImpressResPanel() : base("CostImpressResPanel", true)
        {
        }

        /// <summary>
        /// Binds the widgets and reads the config once; the values read here drive every count and
        /// cost shown later.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();
            this.mbtnClose = this.GetChild<CButton>("btnClose");
            this.mbtnClose.onClick.AddListener(new UnityEngine.Events.UnityAction(OnClickBtnCloseHandler));
            this.mlbForceTimes = this.GetChild<CText>("FF/txtCountNum");
            this.mImportBtn = this.GetChild<CButton>("FF/BtnGo");
            this.mImportCost = this.GetChild<CText>("FF/BtnGo/txtCostNum");
            this.mImportBtn.onClick.AddListener(new UnityEngine.Events.UnityAction(OnImportHanlder));
            // Hidden by default; ShowRightBtn shows it only in the paid phase.
            this.mImportBtn.gameObject.SetActive(false);

            var tabFood = this.GetChild<CButton>("FF/ResChoose/Ali/TabFood");
            tabFood.onClick.AddListener(this.ClickFood);
            var tabFoodSelected = this.GetChild("FF/ResChoose/Ali/TabFood/imgSelected");
            var tabFoodTxtYield = this.GetChild<CText>("FF/ResChoose/Ali/TabFood/txtYieldNum");
            var tabFoodTxtGain = this.GetChild<CText>("FF/ResChoose/Ali/TabFood/txtGainNum");
            var mFood_CForceResItem = new ResTradeHelper.ForceResItem(tabFood, tabFoodSelected, tabFoodTxtYield, tabFoodTxtGain, ResType.RESOURCE_TYPE_CROP);
            this.mShowArr[0] = mFood_CForceResItem;

            var tabWood = this.GetChild<CButton>("FF/ResChoose/Ali/TabWood");
            tabWood.onClick.AddListener(this.ClickWood);
            var tabWoodSelected = this.GetChild("FF/ResChoose/Ali/TabWood/imgSelected");
            var tabWoodTxtYield = this.GetChild<CText>("FF/ResChoose/Ali/TabWood/txtYieldNum");
            var tabWoodTxtGain = this.GetChild<CText>("FF/ResChoose/Ali/TabWood/txtGainNum");            
            var mWood_CForceResItem = new ResTradeHelper.ForceResItem(tabWood, tabWoodSelected, tabWoodTxtYield, tabWoodTxtGain, ResType.RESOURCE_TYPE_WOOD);
            this.mShowArr[1] = mWood_CForceResItem;

            var tabStone = this.GetChild<CButton>("FF/ResChoose/Ali/TabStone");
            tabStone.onClick.AddListener(this.ClickStone);
            var tabStoneSelected = this.GetChild("FF/ResChoose/Ali/TabStone/imgSelected");
            var tabStoneTxtYield = this.GetChild<CText>("FF/ResChoose/Ali/TabStone/txtYieldNum");
            var tabStoneTxtGain = this.GetChild<CText>("FF/ResChoose/Ali/TabStone/txtGainNum");            
            var mStone_CForceResItem = new ResTradeHelper.ForceResItem(tabStone, tabStoneSelected, tabStoneTxtYield, tabStoneTxtGain, ResType.RESOURCE_TYPE_STONE);
            this.mShowArr[2] = mStone_CForceResItem;

            var tabMetal = this.GetChild<CButton>("FF/ResChoose/Ali/TabMetal");
            tabMetal.onClick.AddListener(this.ClickMetal);
            var tabMetalSelected = this.GetChild("FF/ResChoose/Ali/TabMetal/imgSelected");
            var tabMetalTxtYield = this.GetChild<CText>("FF/ResChoose/Ali/TabMetal/txtYieldNum");
            var tabMetalTxtGain = this.GetChild<CText>("FF/ResChoose/Ali/TabMetal/txtGainNum");            
            var mMetal_CForceResItem = new ResTradeHelper.ForceResItem(tabMetal, tabMetalSelected, tabMetalTxtYield, tabMetalTxtGain, ResType.RESOURCE_TYPE_METAL);
            this.mShowArr[3] = mMetal_CForceResItem;

            // The four limits come from game config strings, so a missing or malformed entry turns
            // into whatever IntParse or FloatParse returns.
            this.mMaxFreeGetTime = API.StringHelper.IntParse(API.Text.GetGameConfigString("ForceCollectFree"));
            this.mMaxGetTime = API.StringHelper.IntParse(API.Text.GetGameConfigString("ForceCollectAll"));
            this.mRatio = API.StringHelper.FloatParse(API.Text.GetGameConfigString("ForceCollectRatio"));
            this.mNeedDiamondSum = API.StringHelper.IntParse(API.Text.GetGameConfigString("ForceCollectCost"));
            // Expected form is comma separated pairs "cost:rate", for example "10:120,20:150"
            // gives costs [10,20] and rates [120,150].
            string[] time = API.StringHelper.Split(API.Text.GetGameConfigString("ForceCollectImportCost"), ',', System.StringSplitOptions.RemoveEmptyEntries);
            if(time != null && time.Length > 0)
            {
                // Cleared only when the config gives at least one entry, so the lists are rebuilt
                // from scratch rather than appended on a repeat start.
                ImportCostList.Clear();
                Rates.Clear();
                foreach (var item in time)
                {
                    var temp = API.StringHelper.Split(item, ':', System.StringSplitOptions.RemoveEmptyEntries);
                    // Pairs without exactly two parts are skipped whole, which keeps the cost and
                    // rate lists the same length and aligned.
                    if(temp.Length == 2)
                    {
                        int time1 = API.StringHelper.IntParse(temp[0]);
                        ImportCostList.Add(time1);
                        int time2 = API.StringHelper.IntParse(temp[1]);
                        Rates.Add(time2);
                    }
                }
            }

            // Template for the fly animation; PlayEffect positions and shows it, and FlyEffect
            // copies it toward the target.
            mEffect = GetChild<EffectWatcher>("FF/Item");          
            rawImage = GetChild<RawImage>("FF/Item/imgIcon");          
            numText = GetChild<NumText>("FF/Item/NumText");
        }
        private void OnImportHanlder()
        {
            GetSameFunc();
        }

        /// <summary>
        /// Expects the store in the order: int resource type, resource record, projected totals
        /// list, force gain list. An empty store leaves the panel as it was.
        /// </summary>
        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow(varStore);

            if (varStore != null)
            {
                if (varStore.GetCount() > 0)
                {
                    ResType resType = (ResType)varStore.GetInt(0);
                    CityBaseResourceRecord cityBaseResourceRecord = varStore.GetObject(1) as CityBaseResourceRecord;

                    // These locals shadow the PreTotal and Force fields; SetAndShowNums copies
                    // them into the fields once they pass its checks.
                    var PreTotal = varStore.GetObject(2) as List<long>;
                    var Force = varStore.GetObject(3) as List<long>;

                    InitData(resType, cityBaseResourceRecord, PreTotal, Force);
                }
            }
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        /// <summary>
        /// Tears down in order: timer, listeners, tab items, fly effect, and base last so the
        /// children are released while still reachable.
        /// </summary>
        public override void OnDestroy()
        {
            if (Helper.Timer.IsHaveTimer(mTimeKeyName))
            {
                Helper.Timer.DestroyTimer(mTimeKeyName);
            }

            this.mbtnClose.onClick.RemoveListener(new UnityEngine.Events.UnityAction(OnClickBtnCloseHandler));
            this.mbtnClose = null;

            if (this.mImportBtn != null)
            {
                this.mImportBtn.onClick.RemoveListener(new UnityEngine.Events.UnityAction(OnImportHanlder));
                this.mImportBtn = null;
            }

            // Each item is destroyed before its slot is cleared, so no slot is nulled while it
            // still holds live widgets.
            for (int i = 0; i < 4; i++)
            {
                mShowArr[i].Destroy();
            }
            for (int i = 0; i < 4; i++)
            {
                mShowArr[i] = null;
            }

            if (flyEffect != null)
            {
                flyEffect.Destroy();
            }

            base.OnDestroy();
        }

        /// <summary>
        /// 关闭按钮 监听回调事件
        /// </summary>
        private void OnClickBtnCloseHandler()
        {
            API.UIService.Close<CostImpressResPanelService>();
        }

        //============================================辅助函数==============================================
        private void ClickFood()
        {
            ClickChooseItem(ResType.RESOURCE_TYPE_CROP);
        }

        private void ClickWood()
        {
            ClickChooseItem(ResType.RESOURCE_TYPE_WOOD);
        }

        private void ClickStone()
        {
            ClickChooseItem(ResType.RESOURCE_TYPE_STONE);
        }

        private void ClickMetal()
        {
            ClickChooseItem(ResType.RESOURCE_TYPE_METAL);
        }

        /// <summary>
        /// Changes the highlight only when the resource has a positive amount in the city record
        /// and differs from the current choice. A resource with none shows a system message and
        /// keeps the old choice. Fresh runs in both cases.
        /// </summary>
        private void ClickChooseItem(ResType fType)
        {            
            if (IsHasValue(fType))
            {
                if(fType != mNowChooseType)
                {
                    mNowChooseType = fType;
                    // Exactly one tab, the one whose type matches, gets its selected marker shown.
                    for (int i = 0; i < 4; i++)
                    {
                        if(mShowArr[i].mResType != fType)
                        {
                            mShowArr[i].SetSelectObjShow(false);
                        }
                        else
                        {
                            mShowArr[i].SetSelectObjShow(true);
                        }
                    }
                }
            }
            else
            {                
                API.CommonUI.ShowSystemText(API.Text.GetUIString("ui_res_cannotGet"), SystemType.Text, false);
            }
            Fresh();
        }

        /// <summary>
        /// 强征按钮回调
        /// </summary>
        private void SureGet()
        {
            GetSameFunc();
        }

        /// <summary>
        /// 立即获取按钮回调
        /// </summary>
        private void ImmediateGet()
        {
            GetSameFunc();
        }

        /// <summary>
        /// Decides how a collection is paid and sends the exchange request. Silver is checked first
        /// against the cooldown price, then against the paid tier cost. When the needed price is
        /// not covered, the shop opens if OpenPayPanel is "1", and nothing is sent.
        /// </summary>
        private void GetSameFunc()
        {
            long silverCount = 0;
            if (API.DataService.StateRunning<CapitalService>())
            {
                CapitalService cs = API.DataService.Get<CapitalService>();
                silverCount = cs.Silver;
            }

            // A non-negative difference means the cooldown has not expired yet, so the cooldown
            // price applies.
            if (API.Role.GetNextForceCollectTime - API.GameTime.GetServerTimestamp >= 0 && mNeedDiamondSum > silverCount)
            {
                if (API.Text.GetGameConfigString("OpenPayPanel") == "1")
                    API.UIService.Open<ShopPanelService>();
                return;
            }

            int thisCost = 0;
            // index is the number of collections left and index1 the number of paid ones already
            // used. For example, with total 10, free 3 and used 5: index = 5 and index1 = 10 - 3 -
            // 5 = 2, so the cost is ImportCostList[2]. While still in the free phase index1 is
            // negative and no tier cost applies.
            int index = mMaxGetTime - API.Role.ForceCollectSum;
            int index1 = mMaxGetTime - mMaxFreeGetTime - index;
            if (index1 > -1 && index1 < ImportCostList.Count)
            {
                thisCost = ImportCostList[index1];
                if (thisCost > silverCount)
                {
                    if (API.Text.GetGameConfigString("OpenPayPanel") == "1")
                        API.UIService.Open<ShopPanelService>();
                    return;
                }
            }

            // The request carries the command id and then the chosen resource type; the same store
            // is either sent now or handed to the message box for OnSureCost.
            VarStore uVarStore = VarStore.CreateVarStore();
            uVarStore.AddInt((int)ClientMsg.UPacketCommand.PB_OBJECT_EXCHANGE);
            uVarStore.AddInt((int)mNowChooseType);           
            // A tier cost takes precedence over the cooldown price; when both could apply, only
            // the tier cost is confirmed.
            if (thisCost > 0)
            {
                API.CommonUI.ShowMsgBox(API.Text.GetUIString("UI_CostImpress_GetRes", thisCost),
                    Civilization.GameLogic.UI.MessageBoxType.OK_CANCEL,
                    OnSureCost,
                    uVarStore);

            }
            else
            {
                // Reached when there is no tier cost. A running cooldown with enough silver asks
                // to pay the cooldown price; otherwise the request is sent with no prompt.
                if (API.Role.GetNextForceCollectTime - API.GameTime.GetServerTimestamp >= 0 && mNeedDiamondSum <= silverCount)
                {                    
                    API.CommonUI.ShowMsgBox(API.Text.GetUIString("UI_CostMoney_GetRes", this.mNeedDiamondSum),
                                            Civilization.GameLogic.UI.MessageBoxType.OK_CANCEL,
                                            OnSureCost,
                                            uVarStore);
                }
                else
                {
                    Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_AREA_UNLOCK, uVarStore);
                }
            }                       
        }

        /// <summary>
        /// Confirmation callback of the message box; sends the same store that GetSameFunc built.
        /// </summary>
        private void OnSureCost(VarStore var)
        {
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_AREA_UNLOCK, var);
        }


        /// <summary>
        /// 初始化CityBaseResourceRecord
        /// </summary>
        /// <param name="fCityBaseResourceRecord"></param>
        private void InitData(ResType resType, CityBaseResourceRecord fCityBaseResourceRecord, List<long> PreTotal, List<long> force)
        {
            // Without a record nothing is drawn and the previous record is kept.
            if (fCityBaseResourceRecord == null)
            {
                LogHelper.LogError("CityBaseResourceRecord is null!!!");
                return;
            }
            mCityBaseResourceRecord = fCityBaseResourceRecord;

            InitShow(resType, PreTotal, force);
        }

        /// <summary>
        /// Sets the amount and icon on the template, places it at the matching tab button, shows it
        /// and starts a copy flying toward the configured target position with 0.5 as the duration
        /// argument. The finish listener is added here and removed in OnFlyFinish, so each play
        /// registers it once.
        /// </summary>
        public void PlayEffect(int ResType, int ResAdd)
        {
            if (numText != null)
                numText.Num = ResAdd;
            if (rawImage != null)
                API.UITools.SetRawImage(rawImage, GetRawImagePath(ResType));

            mEffect.transform.position = GetStartPosition(ResType);
            mEffect.ResetEffect();
            mEffect.transform.localScale = Vector3.one;
            mEffect.gameObject.SetActive(true);

            flyEffect.AddEventListener(FlyEffect.OnFlyFinish, OnFlyFinish);
            flyEffect.CopyItem(mEffect.gameObject, TergetPosition(ResType), 0.5f);
            API.Sound.PlayUIAudio("UI_Produce");
        }        
        /// <summary>
        /// 获取资源图片路径
        /// </summary>
        /// <param name="mResType"></param>
        /// <returns></returns>
        private string GetRawImagePath(int mResType)
        {
            // Types outside 1 to 4 give an empty path.
            string path = string.Empty;
            switch (mResType)
            {
                case 1:
                    path = API.StringHelper.StringBuilder(ResourceDefine.ItemIcon, "liangshi");
                    break;
                case 2:
                    path = API.StringHelper.StringBuilder(ResourceDefine.ItemIcon, "mu");
                    break;
                case 3:
                    path = API.StringHelper.StringBuilder(ResourceDefine.ItemIcon, "tiekuang");
                    break;
                case 4:
                    path = API.StringHelper.StringBuilder(ResourceDefine.ItemIcon, "shitou");
                    break;
            }

            return path;
        }

        /// <summary>
        /// Finds the tab whose type matches the integer given; Vector3.zero is returned when no tab
        /// or button matches.
        /// </summary>
        private Vector3 GetStartPosition(int resType)
        {
            if (mShowArr!=null)
            {
                ResTradeHelper.ForceResItem item = null;
                for (int i = 0; i < mShowArr.Length; i++)
                {
                    item = mShowArr[i];
                    if (item != null && (int)item.mResType == resType && item.mbtnClick != null)
                        return item.mbtnClick.transform.position;
                }
            }
            return Vector3.zero;
        }

        /// <summary>
        /// 查找资源对应终点坐标
        /// 根据配置表格FlyTarget_
        /// </summary>
        /// <param name="mResType"></param>
        /// <returns></returns>
        private Vector3 TergetPosition(int mResType)
        {
            // Types 1 to 4 map to the same index; any other value leaves 0, which reads the key
            // FlyTarget_0.
            int mResIndex = 0;
            switch (mResType)
            {
                case 1:
                    mResIndex = 1;
                    break;
                case 2:
                    mResIndex = 2;
                    break;
                case 3:
                    mResIndex = 3;
                    break;
                case 4:
                    mResIndex = 4;
                    break;
            }

            Vector3 pos = Vector3.zero;
            string targetResCfg = API.StringHelper.StringBuilder("FlyTarget_", mResIndex);
            string posStr = API.Text.GetGameConfigString(targetResCfg);
            API.StringHelper.TryParseVector3(posStr, out pos);

            return pos;
        }

        /// <summary>
        /// Unregisters itself so the next PlayEffect can add the listener again without it piling
        /// up, then hides the template.
        /// </summary>
        private void OnFlyFinish(BubbleEventBase bEvent)
        {
            flyEffect.RemoveEventListener(FlyEffect.OnFlyFinish, OnFlyFinish);
            mEffect.gameObject.SetActive(false);
        }

        /// <summary>
        /// Order matters here. ClickChooseItem calls Fresh, which still uses the previously stored
        /// lists, and on first show those are empty so SetAndShowNums returns early. The final
        /// SetAndShowNums with the passed lists is the call that stores and draws the new values.
        /// </summary>
        private void InitShow(ResType resType, List<long> PreTotal, List<long> force)
        {
            this.mHadTimes = API.Role.ForceCollectSum;
            this.mCdTime = API.Role.GetNextForceCollectTime;
            
            this.ClickChooseItem(resType);
            this.ShowGetTimes(mHadTimes);
            this.ShowBtnInfo(this.mHadTimes, this.mCdTime);

            SetAndShowNums(PreTotal, force);
        }

        /// <summary>
        /// Rereads the used count and cooldown from the role and redraws with the lists stored by
        /// the last successful SetAndShowNums.
        /// </summary>
        public void Fresh()
        {
            this.mHadTimes = API.Role.ForceCollectSum;
            this.mCdTime = API.Role.GetNextForceCollectTime;

            this.ShowGetTimes(mHadTimes);
            this.ShowBtnInfo(this.mHadTimes, this.mCdTime);

            SetAndShowNums(PreTotal, Force);
        }

        private void SetAndShowNums(List<long> preTotal, List<long> force)
        {
            // Both lists must hold at least four entries, one per tab; otherwise nothing is drawn
            // and the stored lists are left unchanged.
            if (preTotal == null || force == null || force.Count < 4 || preTotal.Count < 4)
            {
                return;
            }

            // The rate is a percentage: 100 leaves the values as they are. In the paid phase it
            // becomes Rates[used - free]. For example, with free 3, used 5 and Rates
            // [120,150,200], times is 200, so a projected 2000 shows 4000.
            int times = 100;
            int tempa = API.Role.ForceCollectSum;
            if(tempa >= mMaxFreeGetTime && tempa < mMaxGetTime && tempa - mMaxFreeGetTime < Rates.Count)
            {
                times = Rates[API.Role.ForceCollectSum - mMaxFreeGetTime];
            }

            this.PreTotal = preTotal;
            this.Force = force;

            float multiple = times / 100f;
            // The long to float product is cast back to long, so fractional parts are truncated.
            this.mShowArr[0].SetAndShowValue((long)(preTotal[0] * multiple), (long)(force[0] * multiple));
            this.mShowArr[1].SetAndShowValue((long)(preTotal[1] * multiple), (long)(force[1] * multiple));
            this.mShowArr[2].SetAndShowValue((long)(preTotal[2] * multiple), (long)(force[2] * multiple));
            this.mShowArr[3].SetAndShowValue((long)(preTotal[3] * multiple), (long)(force[3] * multiple));
        }

        /// <summary>
        /// 判断当前资源是否拥有资源
        /// </summary>
        /// <param name="fType"></param>
        /// <returns></returns>
        private bool IsHasValue(ResType fType)
        {
            return this.mCityBaseResourceRecord.GetNumByType(fType) > 0;
        }

        /// <summary>
        /// 显示强征次数 fHadTimes 已有次数
        /// </summary>
        /// <param name="fHadTimes"></param>
        public void ShowGetTimes(int fHadTimes)
        {
            // In the free phase the text shows used out of free. In the paid phase it shows paid
            // used out of paid total. For example, with free 3, total 10 and used 5, the text gets
            // 2 and 7, and ShowImport(5) runs.
            string strCountContent;
            int freeTime = mMaxFreeGetTime - fHadTimes;
            if (freeTime <= 0)
            {
                int shangZhengSum = mMaxGetTime - fHadTimes;
                //次数用完
                if (shangZhengSum <= 0)
                {
                    ShowRightBtn(4);
                    strCountContent = API.Text.GetUIString("UI_ImpressRes_14", fHadTimes - mMaxFreeGetTime, mMaxGetTime - mMaxFreeGetTime);
                }
                else
                {
                    ShowRightBtn(3);
                    strCountContent = API.Text.GetUIString("UI_ImpressRes_14", fHadTimes - mMaxFreeGetTime, mMaxGetTime - mMaxFreeGetTime);
                    ShowImport(shangZhengSum);
                }
            }
            else
            {
                strCountContent = API.Text.GetUIString("UI_ImpressRes_14", fHadTimes, mMaxFreeGetTime);
            }


            if (mlbForceTimes != null)
                mlbForceTimes.text = strCountContent;

            //延迟并显示气泡
            Helper.Timer.CreateNormalTimer("DelayShowCostImpressDialog ", 0.2f,
                b => { InsertDialogContent(strCountContent, true); });
        }

        /// <summary>
        /// Writes the next paid cost beside the balance, green when the Silver balance covers it
        /// and red when it does not. The text is left unchanged when the index falls outside the
        /// cost list.
        /// </summary>
        private void ShowImport(int count)
        {
            long copprerCount = 0;
            long silverCount = 0;
            if(API.DataService.StateRunning<CapitalService>())
            {
                CapitalService cs = API.DataService.Get<CapitalService>();
                if(cs != null)
                {
                    copprerCount = cs.Copprer;
                    silverCount = cs.Silver;
                }
            }
            // count is the number of collections remaining, so this gives the same tier index as
            // GetSameFunc. For example, total 10, free 3 and 5 remaining gives index 2, so the
            // cost shown is the cost that will be charged.
            int index = mMaxGetTime - mMaxFreeGetTime - count;
            if (index > -1 && index < ImportCostList.Count)
            {
                int cost = ImportCostList[index];
                if(cost <= silverCount)
                    mImportCost.text = API.Text.GetUIString("StaticsFontColorGreen", API.Text.GetUIString("UIFacility3", cost, silverCount));
                else
                    mImportCost.text = API.Text.GetUIString("StaticsFontColorRed2", API.Text.GetUIString("UIFacility3", cost, silverCount));
            }
        }
        /// <summary>
        /// 切换 免费获取按钮，补充注量按钮，补充按钮，替换为立即获取按钮，
        /// </summary>
        /// <param name="fhadTimes"></param>
        /// <param name="fCDTime"></param>
        public void ShowBtnInfo(int fhadTimes, long fCDTime)
        {
            // Picks the button state: 4 when no collections remain, 3 in the paid phase, and in
            // the free phase 1 or 2 depending on whether the cooldown has expired.
            int nMaxGetTime = mMaxGetTime - fhadTimes;
            if (nMaxGetTime <= 0)
            {                
                ShowRightBtn(4);
            }
            else
            {
                int freeTime = mMaxFreeGetTime - fhadTimes;
                if (freeTime > 0)
                {
                    long t = fCDTime - API.GameTime.GetServerTimestamp;
                    if (t <= 0L)
                    {
                        ShowRightBtn(1);
                    }
                    else
                    {
                        ShowRightBtn(2);
                    }
                }
                else
                {
                    ShowRightBtn(3);
                    ShowImport(nMaxGetTime);
                }
            }
        }

        /// <summary>
        /// 根据showType决定显示哪个按钮
        /// </summary>
        /// <param name="showType">1:免费获取 2:补充注量获取 3:补充获取 4:显示灰色禁用按钮</param>
        private void ShowRightBtn(int showType)
        {
            // Only state 3, the paid phase, shows the import button; states 1, 2 and 4 all hide
            // it.
            mImportBtn.gameObject.SetActive(showType == 3);
        }
    }
}
