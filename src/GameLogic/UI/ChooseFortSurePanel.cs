/*
 * Builds a confirmation panel for marching troops to a fort. OnStart binds the close, march and
 * conscript buttons and a toggle backed by a saved setting, and sends one custom guild message.
 * OnShow reads a FortItemCellData and a name from the VarStore and passes the data to the public
 * UpdateUI overload, which fills speed, stamina cost, travel time, arrival clock time and army
 * counts. That overload can be called again with fresh data and keeps the march type and
 * destination from the previous data. UpdateAllianceOrder is filled from a count supplied by
 * outside code, and pressing march dispatches event 2001 with the data and then a close event.
 */
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Launch.Event;
using System;

namespace Civilization.GameLogic.UI
{
    public class ChooseFortSurePanel : IPanel
    {
        /// <summary>
        /// Event id dispatched by OnClickFun; listeners must match this value to receive the chosen
        /// FortItemCellData.
        /// </summary>
        public const int OnClickFunHandler = 2001;
        private CText mTargetPos;//目标坐标
        private CText ArmySpeed;//出征速度
        private CText PowerCost;//体力消耗
        private CText mArmyCostTime;//消耗时间
        private CText mArmyReachTime;//预计到达时间
        private CText mAllianceOrderTxt;//联盟命令
        private CText mTiredArmiesTxt; // 疲惫部队
        private CText mMovingArmiesTxt; // 行进部队
        private CText mHurtArmiesTxt; // 负伤部队
        private CText mFullSupArmiesTxt; // 可用部队
        private CText mNotFullSoldiersTxt;//未满兵部队
        private CToggle mNotCloseChooseArmyPanelToggle;//关闭时不打开选兵界面
        private Button mBtnClose;//取消
        private CButton mReinforceBtn;//征兵
        private CButton mBtnFun;//出征
        private CText mTextFun; // 出征
        /// <summary>
        /// Data currently shown; it is set by both UpdateUI overloads and cleared in OnDestroy, and
        /// while it is null the march and conscript buttons do nothing.
        /// </summary>
        private FortItemCellData mFortItemCellData;
        public ChooseFortSurePanel() : base("ChooseFortSurePanel", true)
        {

        }

        public override void OnStart()
        {
            // GetChild paths are relative to the panel root; of the looked-up controls, only the
            // toggle is null-checked before use.
            mBtnClose = GetChild<Button>("UI/SurePanel/CloseBtn");
            mBtnClose.onClick.AddListener(OnClickBtnCloseHandler);

            mTargetPos = GetChild<CText>("UI/SurePanel/CityInfoRight/EndPoint/EndPoint");
            ArmySpeed = GetChild<CText>("UI/SurePanel/CityInfoRight/InfoLayout/ArmySpeed/Value");
            PowerCost = GetChild<CText>("UI/SurePanel/CityInfoRight/InfoLayout/PowerCost/Value");
            mArmyCostTime = GetChild<CText>("UI/SurePanel/CityInfoRight/InfoLayout/CostTime/Value");
            mArmyReachTime = GetChild<CText>("UI/SurePanel/CityInfoRight/InfoLayout/ReachTime/Value");
            mTiredArmiesTxt = GetChild<CText>("UI/SurePanel/CityInfoRight/InfoLayout/TiredArmies/Value");
            mMovingArmiesTxt = GetChild<CText>("UI/SurePanel/CityInfoRight/InfoLayout/MovingArmies/Value");
            mHurtArmiesTxt = GetChild<CText>("UI/SurePanel/CityInfoRight/InfoLayout/HurtArmies/Value");
            mFullSupArmiesTxt = GetChild<CText>("UI/SurePanel/CityInfoRight/InfoLayout/FullSupArmies/Value");
            mNotFullSoldiersTxt = GetChild<CText>("UI/SurePanel/CityInfoRight/InfoLayout/NotFullSoldiersArmies/Value");
            mBtnFun = GetChild<CButton>("UI/SurePanel/BtnSureChuZheng");
            mBtnFun.onClick.AddListener(OnClickFun);

            mReinforceBtn = GetChild<CButton>("UI/SurePanel/BtnReinforcement");
            mReinforceBtn.onClick.AddListener(OnClickBtnReinforcement);

            mTextFun = GetChild<CText>("UI/SurePanel/BtnSureChuZheng/Text");
            mAllianceOrderTxt = GetChild<CText>("UI/SurePanel/CityInfoRight/InfoLayout/AllianceOrder/Value");
            mNotCloseChooseArmyPanelToggle = GetChild<CToggle>("UI/SurePanel/NotCloseChooseArmyPanelToggle/Toggle");
            if (mNotCloseChooseArmyPanelToggle != null)
            {
                // The toggle is set from the saved setting before the listener is attached, so
                // this initial assignment cannot reach OnNotCloseCAPToggleHandler and write back.
                mNotCloseChooseArmyPanelToggle.isOn = API.Setting.NotCloseChoArmyPanel;
                mNotCloseChooseArmyPanelToggle.onValueChanged.AddListener(OnNotCloseCAPToggleHandler);
            }
            // Sent once per OnStart, not on every OnShow.
            OnQueryAllianceInfo();
        }

        private void OnQueryAllianceInfo()
        {
            VarStore store = VarStore.CreateVarStore();
            store.AddInt(7);
            Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_GUILD, store);
        }

        public override void OnShow(VarStore varStore = null)
        {
            // The base call gets no store; only UpdateUI consumes it.
            base.OnShow();

            UpdateUI(varStore);
        }

        private void UpdateUI(VarStore varStore)
        {
            // Stores with fewer than two entries are ignored, and the panel keeps whatever it
            // showed before.
            if (varStore == null || varStore.GetCount() < 2)
            {
                return;
            }

            // Entry 0 must be a FortItemCellData; the field is assigned before the null check, so
            // a wrong type clears the previous data. Because the field then equals the argument
            // passed below, the overload's carry-over copies march type and destination onto the
            // same object.
            mFortItemCellData = varStore.GetObject(0) as FortItemCellData;
            long id = varStore.GetInt64(1);
            string name = varStore.GetString(2);
            if (mFortItemCellData == null)        
            {
                return;
            }
          
            // For example, name "Fort" with DesPos (12,34) shows "Fort (12,34)".
            mTargetPos.text = API.StringHelper.StringBuilder(name, " ", "(", 
                mFortItemCellData.DesPos.x, ",", mFortItemCellData.DesPos.y, ")");
            UpdateUI(mFortItemCellData);
        }

        //界面数据
        public void UpdateUI(FortItemCellData fortCellData)
        {
            // Null input leaves the display and the stored data unchanged.
            if (fortCellData == null)
            {
                return;
            }
            //传递上一时刻的状态做判断查询路径           
            if (mFortItemCellData != null)
            {
                // The previous march type and destination override the incoming ones, so a refresh
                // keeps the march and target chosen when the panel opened.
                fortCellData.marchType = mFortItemCellData.marchType;
                fortCellData.DesPos = mFortItemCellData.DesPos;
            }            
            mFortItemCellData = fortCellData;

            int iMoveMaincityManor = 0;
            // The returned time is treated as seconds below, since it is added to the server
            // timestamp before ConvertSecsToServerDataTime.
            long lMoveTime = mFortItemCellData.GetMoveTimer(ref iMoveMaincityManor);
            // 设置文字
            mTextFun.text = mFortItemCellData.marchType == MarchType.PURPOSE_TYPE_Defend ? API.Text.GetUIString("UIRedeploy63") : API.Text.GetUIString("UIRedeploy62");

            //速度
            ArmySpeed.text = mFortItemCellData.mTroopsSpeed.ToString();

            //体力消耗                
            int PowerCostvalue = API.StringHelper.IntParse(API.Text.GetGameConfigString("ArmyCostPower"), 0);
            // The stamina cost comes from the game config key "ArmyCostPower", with 0 if it fails
            // to parse; it does not depend on this march's data.
            PowerCost.text = PowerCostvalue.ToString();

            //花费时间
            mArmyCostTime.text = lMoveTime.ToString();

            //预计到达时间
            DateTime endTime = API.GameTime.ConvertSecsToServerDataTime(API.GameTime.GetServerTimestamp + lMoveTime);
            // Only hours, minutes and seconds are shown, so the date is dropped: at 23:59:30 with
            // 45 s of travel the label reads 00:00:15.
            mArmyReachTime.text = API.StringHelper.StringBuilder(endTime.Hour.ToString("00"), ":", endTime.Minute.ToString("00"), ":", endTime.Second.ToString("00"));
                        
            //行进中部队   
            mMovingArmiesTxt.text = mFortItemCellData.movingArmyAmount.ToString();

            //疲惫部队       
            mTiredArmiesTxt.text = mFortItemCellData.tiredArmyAmount.ToString();

            //负伤部队
            mHurtArmiesTxt.text = mFortItemCellData.hurtArmyAmount.ToString();
            
            //可用部队            
            if (mFortItemCellData.mUseableTroopsCount <= 0)
            {
                // A count of zero or below is formatted through the "StaticsFontColorRed2" UI
                // string. The same count gates the march button at the end of this method, which
                // is enabled only when speed and useable count are both above 0.
                mFullSupArmiesTxt.text = API.Text.GetUIString("StaticsFontColorRed2", mFortItemCellData.mUseableTroopsCount.ToString());
            }
            else
            {                
                mFullSupArmiesTxt.text = mFortItemCellData.mUseableTroopsCount.ToString();
            }

            //士兵不满           
            mNotFullSoldiersTxt.text = mFortItemCellData.soldiersNotFullAmount.ToString();

            //设置出征按钮状态
            mBtnFun.interactable = mFortItemCellData.mTroopsSpeed > 0 && mFortItemCellData.mUseableTroopsCount > 0;
        }

        //联盟命令
        public void UpdateAllianceOrder(int num)
        {
            // Safe to call before OnStart because the label is null-checked. The text is "1/" plus
            // num, so num 3 gives "1/3", and num 0 gives "1/0" in the red format.
            if (mAllianceOrderTxt != null)
            {
                string timeStr = API.StringHelper.StringBuilder("1/", num.ToString());
                if (num < 1)
                {
                    mAllianceOrderTxt.text = API.Text.GetUIString("StaticsFontColorRed2", timeStr);
                }
                else
                {
                    mAllianceOrderTxt.text = timeStr;
                }
            }
        }

        //选兵界面出征按钮
        void OnClickFun()
        {
            // With no data there is nothing to send, so the click is ignored.
            if (mFortItemCellData == null)
            {
                return;
            }

            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddObject(mFortItemCellData);            
            // The data event is dispatched before the close event, so handlers receive the
            // FortItemCellData while the panel is still open; the store holds the same object
            // reference.
            DispatchEvent(new UIEvent(OnClickFunHandler, varStore));
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }


        /// <summary>
        /// Opens ConfirmConscriptPanelService with the fort's own position, then closes
        /// RedeployPanelService.
        /// </summary>
        void OnClickBtnReinforcement() // 征兵
        {
            if (mFortItemCellData == null)
            { return; }
            var store = VarStore.CreateVarStore();
            // FortPos is sent here, not the march destination DesPos.
            store.AddInt(mFortItemCellData.FortPos.x);
            store.AddInt(mFortItemCellData.FortPos.y);
            API.UIService.Open<ConfirmConscriptPanelService>(store); 
            API.UIService.Close<RedeployPanelService>();
        }
        void OnNotCloseCAPToggleHandler(CToggle toggle)
        {
            if (toggle != null)
            {
                // Each change is written straight to the saved setting, and OnStart reads it back
                // on the next creation.
                API.Setting.NotCloseChoArmyPanel = toggle.isOn;
            }
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        /// <summary>
        /// Closing sends no data, unlike OnClickFun.
        /// </summary>
        void OnClickBtnCloseHandler()
        {
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }

        /// <summary>
        /// Removes each listener that OnStart added and nulls the fields; OnHide adds nothing, so
        /// listeners persist across hide and show cycles.
        /// </summary>
        public override void OnDestroy()
        {
            if (mBtnClose != null)
            {
                mBtnClose.onClick.RemoveListener(OnClickBtnCloseHandler);
                mBtnClose = null;
            }
            if (mBtnFun!=null)
            {
                mBtnFun.onClick.RemoveListener(OnClickFun);
                mBtnFun = null;
            }
            if (mReinforceBtn != null)
            {
                mReinforceBtn.onClick.RemoveListener(OnClickBtnReinforcement);
                mReinforceBtn = null;
            }
            if (mNotCloseChooseArmyPanelToggle!=null)
            {
                mNotCloseChooseArmyPanelToggle.onValueChanged.RemoveListener(OnNotCloseCAPToggleHandler);
                mNotCloseChooseArmyPanelToggle = null;
            }
            mFortItemCellData = null;
            base.OnDestroy();
        }
    }
}
