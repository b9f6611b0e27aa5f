/*
 * Lets the player choose how much of four resource types and three soldier types an army carries
 * on an alliance transport march, then sends that choice through the army-choosing logic. OnShow
 * takes the logic, army, target building, coordinates and hero from a VarStore, fills the info
 * labels and decides which of the seven TransportItem rows are active. ShowResourceUpper and then
 * ShowResource set the carry capacity and the amounts on hand. Each row's change event makes the
 * panel recompute the used capacity and narrow the other rows' limits. Confirm packs the positive
 * choices into type/value pairs, hands them to the logic, destroys it and closes the panel.
 */
using Civilization.Core.Event;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.Launch.Delegate;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;
using System;
using System.Collections.Generic;
using Civilization.Launch.Event;
using Civilization.Lanuch.SystemText;
using Civilization.GameLogic.View.Item;

namespace Civilization.GameLogic.UI
{
    public class AllianceTransportPanel : IPanel
    {
        /// <summary>
        /// CLICK_SURE has the value 1001, the same as TransportItem.CHANGE_SLIDER, so registering
        /// it on each row receives that row's value changes.
        /// </summary>
        public const int CLICK_SURE = 1001;
        /// <summary>
        /// Dispatched from OnShow before the info labels and rows are filled.
        /// </summary>
        public const int CLICK_INIT = 1002;
        public const int CHANGE_SILDER = 1003;

        /// <summary>
        /// Seven rows built in OnStart from children Res/1 to Res/7; as ShowResource assigns them,
        /// indices 0 to 3 hold crop, wood, metal and stone and 4 to 6 infantry, cavalry and
        /// archers.
        /// </summary>
        List<TransportItem> mObjItem;
        private Button mBtnSure;
        /// <summary>
        /// Set from OnShow slot 1; SetInfo does nothing while it is null.
        /// </summary>
        private ArmyItem mArmy;
        Dictionary<int, long> mResList;

        private Button mClose;
        private CText mTextValue;

        /// <summary>
        /// 建筑数据信息
        /// </summary>
        private WorldBuildInfo mBuildInfo;
 
        /// <summary>
        /// 资源运输总量 
        /// </summary>
        private long lMaxRes;

        /// <summary>
        /// 运载资源的值
        /// </summary>
        private List<long> mCarryResList;

        private ArmyHeroItem mArmyHeroItem;

        private CText ArmyNum;                  //   部队人数
        private CText ArmySpeed;                //   行军速度
        private CText PowerCost;                //   体力消耗
        private CText mArmyDis;                 //   路途
        private CText mArmyCostTime;            //   花费时间
        private CText mArmyReachTime;           //   到达时间
        private CText mTargetPos;               //   目的地

        /// <summary>
        /// Target map coordinates from OnShow slots 3 and 4, used only in the destination label.
        /// </summary>
        private int nDatax;
        private int nDatay;
        /// <summary>
        /// Set from OnShow slot 0; it receives the march request on confirm and is destroyed right
        /// after.
        /// </summary>
        private ChooseArmyLogicBase logic;
        public AllianceTransportPanel() : base("AllianceTransportPanel", true)
        {
        }

        public override void OnStart()
        {
            mObjItem = new List<TransportItem>();

            GameObject obj = GetChild("ArmyHeroItem");
            mArmyHeroItem = new ArmyHeroItem(obj);
            mArmyHeroItem.OnStart();

            // The row count is fixed at seven; SetCarryRes returns early and ShowResource skips
            // its row setup if fewer exist.
            for (int i = 0; i < 7; i++)
            {
                obj = GetChild("Res/" + (i + 1).ToString());
                TransportItem item = new TransportItem(obj);
                item.OnStart();
                item.AddEventListener(CLICK_SURE, OnChangeSlider);
                mObjItem.Add(item);
            }
            mBtnSure = this.GetChild<Button>("BtnSure");
            mBtnSure.onClick.AddListener(OnClickBtnSureHandler);

            mClose = this.GetChild<Button>("Close");
            mClose.onClick.AddListener(OnClickBtnClose);

            mTextValue = this.GetChild<CText>("value");

            ArmyNum = this.GetChild<CText>("InfoArea/ArmyNum/ArmyNum");
            ArmySpeed = this.GetChild<CText>("InfoArea/ArmySpeed/ArmySpeed");
            PowerCost = this.GetChild<CText>("InfoArea/PowerCost/PowerCost");
            mArmyDis = this.GetChild<CText>("InfoArea/Distance/Distance");
            mArmyCostTime = this.GetChild<CText>("InfoArea/CostTime/CostTime");
            mArmyReachTime = this.GetChild<CText>("InfoArea/ReachTime/ReachTime");
            mTargetPos = this.GetChild<CText>("Frame/imgResTitleBg/txtEndPoint");

            mCarryResList = new List<long>();
        }

        /// <summary>
        /// Returns the lowest stamina among generals whose army ID equals armyUID, truncated to
        /// int; sum counts matches so the first match seeds the minimum. Gives 0 when the general
        /// service isn't running, is null, has no generals or none match. E.g. staminas 35.5 and
        /// 20.9 give 20.
        /// </summary>
        private int GetMinStamina(string armyUID)
        {
            float minStamina = 0;
            int sum = 0;
            if (API.DataService.StateRunning<GeneralInfoService>())
            {
                GeneralInfoService service = API.DataService.Get<GeneralInfoService>();
                if (service != null)
                {
                    List<General> generals = service.GetGenerals;
                    if (generals != null && generals.Count > 0)
                    {

                        General general = null;
                        for (int i = 0; i < generals.Count; i++)
                        {
                            general = generals[i];
                            if (general != null && general.strArmyID.Equals(armyUID))
                            {
                                if (sum == 0)
                                    minStamina = general.nStamina;
                                else
                                {
                                    if (general.nStamina < minStamina)
                                        minStamina = general.nStamina;
                                }
                                sum++;
                            }
                        }
                    }
                }
            }
            return (int)minStamina;
        }

        private void SetInfo()
        {
            if (mArmy == null) return;
            ArmyNum.text = mArmy.army.nSoldiers.ToString();
            ArmySpeed.text = mArmy.army.Speed.ToString();
            // Shows a fixed 20 followed by the army's lowest general stamina in parentheses, e.g.
            // "20(45)".
            PowerCost.text = 20f.ToString() + "(" + GetMinStamina(mArmy.army.strUID) + ")";
            mArmyDis.text = mArmy.Siege.ToString();
            mArmyCostTime.text = mArmy.StrTimer;
            // Arrival is the server timestamp plus the army's Timer, converted to a DateTime and
            // printed as zero-padded hours, minutes and seconds.
            DateTime reachTime = API.GameTime.ConvertSecsToDateTime(API.GameTime.GetServerTimestamp + mArmy.Timer);
            mArmyReachTime.text = string.Format("{0}:{1}:{2}", reachTime.Hour.ToString("00"), reachTime.Minute.ToString("00"), reachTime.Second.ToString("00"));
            string msg = API.Text.GetUIString("UILevelUp", mBuildInfo.Level);
            // Destination label joins the building name, its level text and the coordinates, e.g.
            // name, level text, then " (12,34)".
            mTargetPos.text = mBuildInfo.Name + msg + " " + "(" + nDatax + "," + nDatay + ")";
        }

        /// <summary>
        /// Runs whenever a row reports a change. The capacity still free, lMaxRes minus the
        /// weighted sum, goes to every row except the one whose type sent the event, so their block
        /// bars shrink their limits; the value label shows used against total. E.g. lMaxRes 1000,
        /// crop 300 and infantry 100 weigh 300 + 200 = 500, so the other rows get 500.
        /// </summary>
        private void OnChangeSlider(BubbleEventBase bEvent)
        {
            if (bEvent != null)
            {
                BubbleEvent buEvent = bEvent as BubbleEvent;
                // Position is rewound so the type int is read from the start of the event data.
                buEvent.data.Position = 0;
                int nType = buEvent.data.GetInt();
                long value = GetTransportSumRes();
                long data = lMaxRes - value;
                for (int i = 0; i < mObjItem.Count; i++)
                {
                    TransportItem item = mObjItem[i];
                    if (item.nType != nType)
                        item.SetForbidSilderValue(data);
                }
                if (mTextValue != null)
                    mTextValue.text = API.Text.GetUIString("AllianceTransportPanel8", value, lMaxRes);
            }
        }

        /// <summary>
        /// Weighted total of all chosen values: rows 0 to 3 count once and rows 4 to 6 count twice,
        /// matching the halved slider limits set in ShowResourceUpper. E.g. 300 wood and 50 cavalry
        /// give 400.
        /// </summary>
        private long GetTransportSumRes()
        {
            long sum = 0;
            for (int i = 0; i < mObjItem.Count; i++)
            {
                if (i > 3)
                    sum += (mObjItem[i].lChooseValue * 2);
                else
                    sum += mObjItem[i].lChooseValue;
            }
            return sum;
        }

        private void OnClickBtnClose()
        {
            DispatchEvent(new UIEvent(UIEventType.UIEVENT_TYPE_CLOSE, null));
        }

        /// <summary>
        /// Collects each row's chosen value by type, keeps only positive amounts and sends the
        /// march request before closing.
        /// </summary>
        private void OnClickBtnSureHandler()
        {
            Dictionary<int, long> transportvalues = new Dictionary<int, long>();
            for (int i = 0; i < mObjItem.Count; i++)
            {
                // Keyed by row type, so a repeated type keeps the last row's value.
                if (transportvalues.ContainsKey(mObjItem[i].nType))
                {
                    transportvalues[mObjItem[i].nType] = mObjItem[i].lChooseValue;
                }
                else
                {
                    transportvalues.Add(mObjItem[i].nType, mObjItem[i].lChooseValue);
                }
            }

            // Flattened as type, value, type, value and so on, the same pair layout InitCarryRes
            // reads back.
            List<long> carryResList = new List<long>();
            foreach (KeyValuePair<int, long> item in transportvalues)
            {
                if (item.Value > 0)
                {
                    carryResList.Add(item.Key);
                    carryResList.Add(item.Value);
                }
            }

            // The VarStore holds the army, the alliance transport purpose, an int 0 and the pair
            // list, in that order.
            VarStore vParam = VarStore.CreateVarStore();
            vParam.AddObject(mArmy);
            vParam.AddInt((int)ServerData.MarchType.PURPOSE_TYPE_ALLIANCETRANSPORT);
            vParam.AddInt(0);
            vParam.AddObject(carryResList);
            logic.OnSendChooseArmy(vParam);
            // The logic is destroyed straight after sending, so another confirm needs a new logic
            // from a later OnShow.
            logic.Destroy();
            DispatchEvent(new UIEvent(UIEventType.UIEVENT_TYPE_CLOSE, null));
        }

        /// <summary>
        /// Expects VarStore slots 0 logic, 1 army, 2 target building, 3 and 4 coordinates, 5 hero
        /// general; a slot of the wrong type becomes null through the as casts.
        /// </summary>
        public override void OnShow(VarStore varStore)
        {
            logic = varStore.GetObject(0) as ChooseArmyLogicBase;
            mArmy = varStore.GetObject(1) as ArmyItem;
            mBuildInfo = varStore.GetObject(2) as WorldBuildInfo;
            nDatax = varStore.GetInt(3);
            nDatay = varStore.GetInt(4);

            General general = varStore.GetObject(5) as General;
            mArmyHeroItem.OnShow(general);
            DispatchEvent(new UIEvent(CLICK_INIT, null));
            SetInfo();
            SetCarryRes();
            base.OnShow();
        }

        /// <summary>
        /// 只能索要盟友的资源和要塞的兵，临时兼容
        /// </summary>
        private void SetCarryRes()
        {
            // Resets all seven rows to active with a zero choice, then hides rows by target: an
            // alliance fort whose TransSoldier entry isn't Pass hides crop and all soldiers; a
            // building owned by the current player hides the four resources; anything else hides
            // crop and the soldiers. Returns with no change if the config, the building or the
            // seven rows are missing.
            DAllianceBuildSer xml = API.Serial.GetXmlSerializer<DAllianceBuildSer>(string.Empty);
            if (xml == null) return;
            if (mBuildInfo == null) return;
            if (mObjItem == null || mObjItem.Count < 7) return;
            for (int i = 0; i < mObjItem.Count; i++)
            {
                mObjItem[i].Active = true;
                mObjItem[i].OnSliderChange(0);
            }

            // Config entry looked up by the building's city type; when it is null, a fort falls
            // through to the ownership checks below.
            Civilization.GameLogic.Xml.Serializer.DAllianceBuildInfo info = xml.GetByType((int)mBuildInfo.CityType);

            //指挥要塞
            if (mBuildInfo.isAllianceFort() && info != null)
            {
                if (info.TransSoldier != (int)Flag.Pass)
                {
                    mObjItem[0].Active = false;
                    mObjItem[4].Active = false;
                    mObjItem[5].Active = false;
                    mObjItem[6].Active = false;
                }
            }
            else if (mBuildInfo.PlayerUID.Equals(API.Role.UniqueId)) //要塞是自己的要塞
            {
                //士兵
                mObjItem[0].Active = false;
                mObjItem[1].Active = false;
                mObjItem[2].Active = false;
                mObjItem[3].Active = false;
            }
            else
            {
                //资源点
                mObjItem[0].Active = false;
                mObjItem[4].Active = false;
                mObjItem[5].Active = false;
                mObjItem[6].Active = false;
            }
        }

        /// <summary>
        /// Reads a flat list of type/value pairs and applies each value to the row for that type;
        /// an entry matching no case is stepped over as a single item.
        /// </summary>
        private void InitCarryRes(List<long> mCarryResList)
        {
            for (int i = 0; i < mCarryResList.Count; i++)
            {
                switch ((ResType)mCarryResList[i])
                {
                    case ResType.RESOURCE_TYPE_CROP:
                        i = SetCarryRes(mCarryResList, i, mObjItem[0]);
                        break;
                    case ResType.RESOURCE_TYPE_WOOD:
                        i = SetCarryRes(mCarryResList, i, mObjItem[1]);
                        break;
                    case ResType.RESOURCE_TYPE_METAL:
                        i = SetCarryRes(mCarryResList, i, mObjItem[2]);
                        break;
                    case ResType.RESOURCE_TYPE_STONE:
                        i = SetCarryRes(mCarryResList, i, mObjItem[3]);
                        break;
                    case ResType.CITY_RESOURCE_TYPE_REDIF_INFANTRY:
                        i = SetCarryRes(mCarryResList, i, mObjItem[4]);
                        break;
                    case ResType.CITY_RESOURCE_TYPE_REDIF_CAVALRY:
                        i = SetCarryRes(mCarryResList, i, mObjItem[5]);
                        break;
                    case ResType.CITY_RESOURCE_TYPE_REDIF_ARCHER:
                        i = SetCarryRes(mCarryResList, i, mObjItem[6]);
                        break;

                }
            }
        }

        /// <summary>
        /// Applies the entry after index i to the row and returns i + 1 so the caller's loop skips
        /// the value; when the type is the last entry, nothing is applied and i comes back
        /// unchanged. E.g. a crop type followed by 500 at i = 0 sets 500 on row 0 and returns 1.
        /// </summary>
        private int SetCarryRes(List<long> mCarryResList, int i, TransportItem item)
        {
            if (mCarryResList.Count > i + 1)
            {
                long vaule = mCarryResList[i + 1];
                item.OnSliderChange(vaule);
                i++;
            }
            return i;
        }

        #region 赋值
        //运载比率       
        public void ShowResourceUpper(long lMax)
        {
            // Stores the total carry capacity; soldier rows 4 to 6 get half of it as their maximum
            // because each soldier weighs two in GetTransportSumRes. E.g. 1000 gives resource rows
            // 1000 and soldier rows 500.
            lMaxRes = lMax;

            if (mTextValue != null)
                mTextValue.text = API.Text.GetUIString("AllianceTransportPanel8", 0, lMax);

            for (int i = 0; i < mObjItem.Count; i++)
            {
                if (i > 3)
                    mObjItem[i].SetSlider(lMaxRes / 2);
                else
                    mObjItem[i].SetSlider(lMaxRes);
            }
        }

        //资源显示
        public void ShowResource(long lCrop, long lWood, long lMetal, long lStone, long lInfantry, long lArcher, long lCavalry)
        {
            // With the player's own building as target, having none of the three soldier types
            // shows a notice and closes the panel instead of filling the rows.
            if (mBuildInfo.PlayerUID.Equals(API.Role.UniqueId) && lInfantry == 0 && lArcher == 0 && lCavalry == 0)
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("AllianceTransportPanel10"), SystemType.Text, false);
                OnClickBtnClose();
                return;
            }

            // SetResType reads the capacity stored by ShowResourceUpper, so that call must come
            // first. Archers and cavalry arrive in that parameter order but go to rows 6 and 5.
            if (mObjItem != null && mObjItem.Count > 6)
            {
                mObjItem[0].SetResType(lCrop, (int)ResType.RESOURCE_TYPE_CROP);
                mObjItem[1].SetResType(lWood, (int)ResType.RESOURCE_TYPE_WOOD);
                mObjItem[2].SetResType(lMetal, (int)ResType.RESOURCE_TYPE_METAL);
                mObjItem[3].SetResType(lStone, (int)ResType.RESOURCE_TYPE_STONE);

                mObjItem[4].SetResType(lInfantry, (int)ResType.CITY_RESOURCE_TYPE_REDIF_INFANTRY);
                mObjItem[5].SetResType(lCavalry, (int)ResType.CITY_RESOURCE_TYPE_REDIF_CAVALRY);
                mObjItem[6].SetResType(lArcher, (int)ResType.CITY_RESOURCE_TYPE_REDIF_ARCHER);
            }

            if (mCarryResList != null && mCarryResList.Count > 0)
                InitCarryRes(mCarryResList);
        }

        #endregion 赋值

        public override void OnHide()
        {
            base.OnHide();
        }

        /// <summary>
        /// Unhooks both buttons and every row's change listener before destroying the rows;
        /// mObjItem is null afterwards.
        /// </summary>
        public override void OnDestroy()
        {
            if (mBtnSure != null)
            {
                mBtnSure.onClick.RemoveListener(OnClickBtnSureHandler);
                mBtnSure = null;
            }

            if (mClose != null)
            {
                mClose.onClick.RemoveListener(OnClickBtnClose);
                mClose = null;
            }

            for (int i = 0; i < mObjItem.Count; i++)
            {
                if (mObjItem[i] != null)
                {
                    mObjItem[i].RemoveEventListener(CLICK_SURE, OnChangeSlider);
                    mObjItem[i].OnDestroy();
                }
            }
            mObjItem.Clear();
            mObjItem = null;
            base.OnDestroy();
        }
    }
}
