/*
 * Shows the player's armies in a loop scroll list, with totals for army count, power, troops and
 * march costs, and toggles for auto-defend and auto-recruit. OnStart binds widgets and listeners.
 * The owner then feeds data through OnShow or FreshPanel(VarStore), which rebuild the whole list,
 * or through the other FreshPanel overload, which adds, removes or redraws one army. User actions
 * leave as UIEvents with the ids declared at the top, except auto-defend, which is sent as a
 * custom net message. ArmyItemCell events are re-dispatched unchanged, and OnDestroy unhooks each
 * listener added in OnStart.
 */
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Interface;
using Civilization.Core.Net;
using Civilization.Core.Var;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using System;
using System.Collections.Generic;
using System.Collections;
using Civilization.GameLogic.Scene;
using Civilization.GameLogic.Scene.World;
using UnityEngine.UI.Extends;
using UnityEngine;
using System.Text;
using UnityEngine.Events;
using UnityEngine.UI;
using Civilization.GameLogic.RedPoint;
namespace Civilization.GameLogic.UI
{
    public class ArmyPanel : IPanel
    {
        #region const
        /// <summary>
        /// These ids serve both ways: the cells raise QUERYARMYINFO and DISSOLVEARMY on the scroll
        /// rect, and the panel raises all five to its owner.
        /// </summary>
        public const int CREATARMY = 100001;

        public const int QUERYARMYINFO = 100002;

        public const int SHOWREDIFSOURCE = 100003;

        public const int SHOWFORCEINCREASE = 100004;

        public const int DISSOLVEARMY = 100005;
        #endregion

        #region member
        private CButton mBtnIncForce;
        private CButton mClose;
        private CText mArmyCount;
        private CText mForce;
        private CText mPower;
        private CText mCostCrop;
        private CText mCostWood;
        private CText mCostMetal;
        private CText mCostStone;
        private CButton mCostCropTipBtn;
        private CText mInfantry;
        private CText mCavalry;
        private CText mArcher;
        private CButton mCreatArmy;
        private GameObject mRedPoint;
        private LoopVerticalScrollRect armyScrollRect;
        private CButton BtnCheckArmy;
        private CButton BtnBigCheckArmy;

        //背景
        private CRawImage mBgTex;
        private CRawImage mBgMask;

        //自动防御部分
        private CToggle mAutoDefToggle;
        private CButton mAutoDefTipBtn;

        private CToggle mAutoRecruitWhenLoadArmy;
        #endregion

        #region contracter
        public ArmyPanel()
                : base("ArmyPanel")
        {
        }
        #endregion

        #region override function
        public override void OnStart()
        {
            mBgTex = this.GetChild<CRawImage>("BG");
            if(mBgTex != null)
            {
                API.UITools.SetRawImage(mBgTex, ResourceDefine.BackgroundPath, ViewData.Background_Path);
            }
            mBgMask = this.GetChild<CRawImage>("Mask");
            if (mBgMask != null)
            {
                API.UITools.SetRawImage(mBgMask, ResourceDefine.BackgroundPath, ViewData.Background_Path);
            }

            mForce = this.GetChild<CText>("BtnIncForce/txtForce");
            mBtnIncForce = this.GetChild<CButton>("BtnIncForce");
            // Several lookups in OnStart are used without a null check, so the prefab must contain
            // BtnIncForce, Close, CreatArmy, CreatArmy/RedPoint, LoopVerticalScrollRect,
            // AutoDefend/Troggle, TopInfo/BtnCheckArmy and TopInfo.
            mBtnIncForce.onClick.AddListener(OnClickIncForce);
            mClose = this.GetChild<CButton>("Close");
            mClose.onClick.AddListener(OnClosePanle);
            mCostCropTipBtn = this.GetChild<CButton>("TopInfo/Corp/Btn");
            if (mCostCropTipBtn != null)
            {
                mCostCropTipBtn.onClick.AddListener(OnClickCropHandler);
            }
            mArmyCount = this.GetChild<CText>("TopInfo/Army/NumText");
            mPower = this.GetChild<CText>("TopInfo/Power/NumText");
            mCostCrop = this.GetChild<CText>("TopInfo/Corp/NumText");
            mCostWood = this.GetChild<CText>("TopInfo/Wood/NumText");
            mCostMetal = this.GetChild<CText>("TopInfo/Metal/NumText");
            mCostStone = this.GetChild<CText>("TopInfo/Stone/NumText");
            mInfantry = this.GetChild<CText>("TopInfo/Infantry/NumText");
            mCavalry = this.GetChild<CText>("TopInfo/Cavalry/NumText");
            mArcher = this.GetChild<CText>("TopInfo/Archer/NumText");
            mCreatArmy = this.GetChild<CButton>("CreatArmy");
            mCreatArmy.onClick.AddListener(OnCreatArmyHandler);

            mRedPoint = GetChild("CreatArmy/RedPoint");
            mRedPoint.SetActive(false);

            armyScrollRect = this.GetChild<LoopVerticalScrollRect>("LoopVerticalScrollRect");
            // Each visible row becomes an ArmyItemCell, and events it dispatches reach the two
            // listeners below.
            armyScrollRect.SetCellClass<ArmyItemCell>();
            armyScrollRect.AddEventListener(QUERYARMYINFO, QueryArmyInfoHandler);
            armyScrollRect.AddEventListener(DISSOLVEARMY, OnDissolveArmy);

            mAutoDefToggle = this.GetChild<CToggle>("AutoDefend/Troggle");
            mAutoDefToggle.onValueChanged.AddListener(OnAutoDefendToggleValueChange);
            mAutoDefTipBtn = this.GetChild<CButton>("AutoDefend/DesBtn");
            if (mAutoDefTipBtn != null)
            {
                mAutoDefTipBtn.onClick.AddListener(OnClickAutoDefTipBtnHandler);
            }

            mAutoRecruitWhenLoadArmy = this.GetChild<CToggle>("AutoRecruit/Troggle");
            if (mAutoRecruitWhenLoadArmy != null)
            {
                mAutoRecruitWhenLoadArmy.onValueChanged.AddListener(OnAutoRecruitToggleValueChange);
            }

            BtnCheckArmy = this.GetChild<CButton>("TopInfo/BtnCheckArmy");
            BtnCheckArmy.onClick.AddListener(OnShowRedifSouceHandler);

            // The whole TopInfo block is also a button, so a click anywhere on it does the same as
            // BtnCheckArmy.
            BtnBigCheckArmy = this.GetChild<CButton>("TopInfo");
            BtnBigCheckArmy.onClick.AddListener(OnShowRedifSouceHandler);

            // Creating an army stays disabled until the owner calls SetCreatArmyBtnState(true).
            SetCreatArmyBtnState(false);

        }

        private void OnAutoDefendToggleValueChange(CToggle toggle)
        {
            VarStore vs = VarStore.CreateVarStore();
            vs.AddInt(NetMessageType.AutoDef.ToInt());

            // The value is inverted: a toggle that is on sends 0 and one that is off sends 1,
            // matching FreshPanel, which shows the toggle on when API.Role.AutoDefend is 0.
            vs.AddInt(toggle.isOn ? 0 : 1);

            Helper.Net.SendCustom(PushCustomType.ClientSendData, vs);
        }

        private void OnAutoRecruitToggleValueChange(CToggle toggle)
        {
            if (toggle != null)
            {
                // Stored in local settings only; no message goes to the server.
                API.Setting.AutoRecruitWhenLoadArmy = toggle.isOn;
            }
        }

        private void OnShowRedifSouceHandler()
        {
            DispatchEvent(new UIEvent(SHOWREDIFSOURCE, null));
        }

        private void QueryArmyInfoHandler(BubbleEventBase bEvent)
        {
            // Forwarded unchanged, so the owner gets the payload exactly as ArmyItemCell built it.
            DispatchEvent(bEvent);
        }

        private void OnDissolveArmy(BubbleEventBase bEvent)
        {
            DispatchEvent(bEvent);
        }

        private void OnCreatArmyHandler()
        {
            DispatchEvent(new UIEvent(CREATARMY, null));
        }

        public void SetCreatArmyBtnState(bool interactable)
        {
            if (mCreatArmy == null)
            {
                return;
            }
            mCreatArmy.interactable = interactable;
        }

        #region event

        public override void OnShow(VarStore varStore = null)
        {
            // A null VarStore shows the panel as it was last drawn; only a store triggers the
            // free-talent query and a full refresh.
            if (varStore != null)
            {
                // 如果服务器push来数据，就刷新编排的 freeTalent 状态
                if (API.DataService.StateRunning<ForceIncreaseDataService>())
                {
                    ForceIncreaseDataService service = API.DataService.Get<ForceIncreaseDataService>();
                    if (service != null)
                    {
                        service.QueryFreeTalentState();
                    }
                }

                FreshPanel(varStore);
            }
            // The store has already been used above, so the base gets null.
            base.OnShow(null);
        }

        /// <summary>
        /// Changes one row without rebuilding the list. ADDVIEWOBJ always appends. Every other mode
        /// first requires the army's generalUID to appear in cellData. It then finds the first row
        /// whose general has the same strUID, removes it for REMOVEOBJ or redraws it for PROPUPDATE
        /// and UPDATEVIEWOBJ. Nothing happens if armyInfo, the scroll rect or cellData is null.
        /// </summary>
        public void FreshPanel(ViewMode mode, int pos, ArmyInfo armyInfo, List<ArmyItemCellData> cellData)
        {
            if (armyInfo == null) { return; }
            ArmyItemCellData itemData = new ArmyItemCellData(armyInfo, pos);
            if (armyScrollRect != null && cellData != null)
            {
                if (mode == ViewMode.ADDVIEWOBJ)
                {
                    armyScrollRect.AddSingleItemAtEnd(itemData);
                }
                else
                {
                    bool isExist = false;
                    for (int i = 0; i < cellData.Count; i++)
                    {
                        if (cellData[i].army != null && cellData[i].army.generalUID == armyInfo.generalUID)
                        {
                            isExist = true;
                            break;
                        }
                    }
                    if (!isExist)//存在获取的相同的数据
                        return;
                    ArrayList datas = armyScrollRect.ObjectData;
                    if (datas != null)
                    {
                        for (int i = 0; i < datas.Count; i++)
                        {
                            ArmyItemCellData ori = datas[i] as ArmyItemCellData;
                            if (ori != null && ori.mGeneral != null && itemData.mGeneral != null)
                            {
                                // Rows are matched by general UID, so a redraw replaces the row in
                                // place at index i.
                                if (ori.mGeneral.strUID == itemData.mGeneral.strUID)
                                {
                                    if (mode == ViewMode.REMOVEOBJ)
                                    {
                                        armyScrollRect.RemoveSingleItem(i);
                                    }
                                    else if (mode == ViewMode.PROPUPDATE || mode == ViewMode.UPDATEVIEWOBJ)
                                    {
                                        armyScrollRect.FreshSingleItem(itemData, i);
                                    }
                                    // Any other mode also stops here and leaves the matched row as
                                    // it was.
                                    return;
                                }
                            }
                        }
                    }
                }
            }
        }

        public void FreshPanel(VarStore varStore)
        {
            //刷新红点
            bool isShow = false;
            // The red point is refreshed even when no store is given.
            API.RedPoint.GetRedResult(RedPointType.RED_TYPE_ARMY, ref isShow);
            if (mRedPoint != null)
            {
                mRedPoint.SetActive(isShow);
            }

            if (varStore != null)
            {
                // Rewound so the store reads from the start whatever was read before. The producer
                // must write in exactly this order: two ints, eight int64 values, then the list
                // object.
                varStore.Position = 0;
                int armyCount = varStore.GetInt();
                int TotalArmyCount = varStore.GetInt();
                long nPower = varStore.GetInt64();
                long nCropCost = varStore.GetInt64();
                long nWoodCost = varStore.GetInt64();
                long nMetalCost = varStore.GetInt64();
                long nStoneCost = varStore.GetInt64();
                long mInfRedif = varStore.GetInt64();
                long mCavRedif = varStore.GetInt64();
                long mArcRedif = varStore.GetInt64();
                // If the last object is not a List<ArmyItemCellData>, the list stays empty after
                // the ClearCells below.
                List<ArmyItemCellData> cellData = varStore.GetObject() as List<ArmyItemCellData>;
                ShowArmyCount(armyCount, TotalArmyCount);
                if (mPower != null)
                {
                    mPower.text = API.Tools.CurrencyToString(nPower);
                }                
                UpdateRedif(mInfRedif, mCavRedif, mArcRedif);
                UpdateCost(nCropCost, nWoodCost, nMetalCost, nStoneCost);
                if (armyScrollRect != null)
                {
                    armyScrollRect.ClearCells(false);
                    if (cellData != null)
                    {
                        // Sorts the caller's list in place, then copies it into the ArrayList the
                        // scroll rect keeps.
                        cellData.Sort(SortArmyItemCellData);
                        armyScrollRect.SetObjectsToFill(new ArrayList(cellData));
                    }
                    // Each full refresh refills the cells starting from the first item.
                    armyScrollRect.RefillCells(0);
                }
            }
             // Force and both toggles are updated on every call, with or without data.
             RefreshForce();

            if (mAutoDefToggle != null)
            {
                // Shown on when AutoDefend is 0, the same inverted value the toggle handler sends.
                mAutoDefToggle.isOn = (API.Role.AutoDefend == 0);
            }

            if (mAutoRecruitWhenLoadArmy != null)
            {
                mAutoRecruitWhenLoadArmy.isOn = API.Setting.AutoRecruitWhenLoadArmy;
            }
        }

        // 城市优先，然后以城市 ID 排序，最后以驻地位置排序
        private int SortArmyItemCellData(ArmyItemCellData l, ArmyItemCellData r)
        {
            // A null entry compares equal to anything. Example, with main city M: entries (C2, pos
            // 1), (M, pos 3) and (M, pos 1) sort to (M, 1), (M, 3), (C2, 1).
            if (l == null || r == null)
            {
                return 0;
            }

            // 城市优先
            if (l.CityUID == API.Role.MainCityUID && r.CityUID != API.Role.MainCityUID)
            {
                return -1;
            }

            if (l.CityUID != API.Role.MainCityUID && r.CityUID == API.Role.MainCityUID)
            {
                return 1;
            }

            // 以城市 ID 排序
            int cmp = l.CityUID.CompareTo(r.CityUID);

            // 以驻地位置排序
            if (cmp == 0 && l.army != null && r.army != null)
            {
                // Positions are compared only when both sides have an army; otherwise same-city
                // entries stay equal.
                cmp = l.army.ContainerPos.CompareTo(r.army.ContainerPos);
            }

            return cmp;
        }
        // 刷新战力
        public void RefreshForce()
        {
            if (API.DataService.StateRunning<ForceIncreaseDataService>())
            {
                ForceIncreaseDataService service = API.DataService.Get<ForceIncreaseDataService>();
                if (service != null)
                {
                    float pre = 0f;
                    List<FoIncData> foIncDatas = null;

                    // GetFight also fills pre and foIncDatas by ref, but only the returned value
                    // is shown, floored, e.g. 1234.9 becomes 1234.
                    float aftAllFoc = service.GetFight(ref pre, ref foIncDatas);
                    if (mForce != null)
                    {
                        mForce.text = API.Text.GetUIString("UI_ForceInc_02", Mathf.FloorToInt(aftAllFoc).ToString());
                    }
                }
            }
        }
        //刷新兵力显示
        public void UpdateRedif(long mInfRedif, long mCavRedif, long mArcRedif)
        {
            if (mInfantry != null)
            {
                mInfantry.text = API.Tools.CurrencyToString(mInfRedif);
            }
            if (mCavalry != null)
            {
                mCavalry.text = API.Tools.CurrencyToString(mCavRedif);
            }
            if (mArcher != null)
            {
                mArcher.text = API.Tools.CurrencyToString(mArcRedif);
            }
        }
        //刷新出征消耗
        public void UpdateCost(long Crop, long Wood, long Metal, long Stone)
        {
            if (mCostCrop != null)
            {
                mCostCrop.text = API.UITools.ResCost(Crop);
            }
            if (mCostWood != null)
            {
                mCostWood.text = API.UITools.ResCost(Wood);
            }
            if (mCostMetal != null)
            {
                mCostMetal.text = API.UITools.ResCost(Metal);
            }
            if (mCostStone != null)
            {
                mCostStone.text = API.UITools.ResCost(Stone);
            }
        }
        //刷新大军数量
        private void ShowArmyCount(int armyCount, int TotalArmyCount)
        {
            if (mArmyCount != null)
            {
                // The count and the total are passed to the string helper with a slash between
                // them.
                mArmyCount.text = API.StringHelper.StringBuilder(new object[]{ armyCount, "/", TotalArmyCount });
            }
        }

        private void OnClosePanle()
        {
            DispatchEvent(new UIEvent((int)GameEvent.CLOSE_THIS_PANEL, null));
        }

        private void OnClickIncForce()
        {
            DispatchEvent(new UIEvent(SHOWFORCEINCREASE, null));
        }

        private void OnClickCropHandler()
        {
            API.CommonUI.ShowMsgBox(API.Text.GetUIString("UI_CosumingCropTip"));
        }

        private void OnClickAutoDefTipBtnHandler()
        {
            API.CommonUI.ShowMsgBox(API.Text.GetUIString("UI_AutoDefendTip"));
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        public override void OnDestroy()
        {
            if (mClose != null)
            {
                mClose.onClick.RemoveListener(OnClosePanle);
                mClose = null;
            }

            if (mCostCropTipBtn != null)
            {
                mCostCropTipBtn.onClick.RemoveListener(OnClickCropHandler);
                mCostCropTipBtn = null;
            }

            if (mBtnIncForce != null)
            {
                mBtnIncForce.onClick.RemoveListener(OnClickIncForce);
                mBtnIncForce = null;
            }

            if (mCreatArmy != null)
            {
                mCreatArmy.onClick.RemoveListener(OnCreatArmyHandler);
                mCreatArmy = null;
            }

            if (armyScrollRect != null)
            {
                armyScrollRect.RemoveEventListener(QUERYARMYINFO, QueryArmyInfoHandler);
                armyScrollRect.RemoveEventListener(DISSOLVEARMY, OnDissolveArmy);
                // Cells are cleared with true only here at teardown; refreshes pass false.
                armyScrollRect.ClearCells(true);
            }

            if (BtnCheckArmy != null)
            {
                BtnCheckArmy.onClick.RemoveListener(OnShowRedifSouceHandler);
                BtnCheckArmy = null;
            }

            if (BtnBigCheckArmy != null)
            {
                BtnBigCheckArmy.onClick.RemoveListener(OnShowRedifSouceHandler);
                BtnBigCheckArmy = null;
            }

            if(mAutoDefToggle != null)
            {
                mAutoDefToggle.onValueChanged.RemoveListener(OnAutoDefendToggleValueChange);
                mAutoDefToggle = null;
            }

            if(mAutoRecruitWhenLoadArmy != null)
            {
                mAutoRecruitWhenLoadArmy.onValueChanged.RemoveListener(OnAutoRecruitToggleValueChange);
                mAutoRecruitWhenLoadArmy = null;
            }

            if(mAutoDefTipBtn != null)
            {
                // Clears every listener on this button, not only OnClickAutoDefTipBtnHandler.
                mAutoDefTipBtn.onClick.RemoveAllListeners();
                mAutoDefTipBtn = null;
            }
            base.OnDestroy();
        }
        #endregion
        #endregion
    }
}
