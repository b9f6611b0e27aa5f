/*
 * Popup that shows a soldier level type that can be unlocked: its stats, its resource cost and any
 * material cards it needs. It raises SOLDIER_UNLOCK when the player confirms. OnStart binds the
 * widgets and the two button listeners, OnShow fills everything from the serializers for the level
 * type in the passed VarStore, and OnDestroy removes the listeners. OnShow also stores the
 * required and owned material counts and the material id in fields, which the unlock click handler
 * reads later, so OnShow must run before the button is used.
 */
using Civilization.Core.Event;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Launch.Define;
using Civilization.Lanuch.Serializer;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.ServerData;
using Civilization.Launch.Helpers;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.View;
using Civilization.Core.Interface;
using Civilization.GameLogic.Manager;
using Civilization.Core.Var;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.UI
{
    public class HeroSoldierUnLockPanel : Civilization.Core.Interface.IPanel
    {
        #region 成员变量
        #region 消耗品
        private CText mFoodValue;
        private CText mWoodValue;
        private CText mIronValue;
        private CText mCostValue;
        private Image mIcon0;
        private Image mIcon1;
        private Image mIcon2;
        private Image mIcon3;
        #endregion
        #region 解锁兵种详细信息 
        private CImage mPhoto;
        private CText mName;
        private CText mDesc;
        private CText mAttack;
        private CText mSpeed;
        private CText mDistance;
        private CText mDefend;
        private CText mAttSpeed;
        private CText mCost;
        private CText mDodge;
        private CText mHit;
        private CText mCrit;
        private CText mConsumeFood;
        #endregion

        #region 消费
        private CText mExpendName;
        private CText mExpendNum;
        #endregion

        private GameObject mConsume;
        /// <summary>
        /// Level type from the last OnShow; it is sent with the unlock event and used for the cost
        /// lookup.
        /// </summary>
        private int mSoldierLvType;

        private Button mbtnUnLock;
        private Button mBtnClose;

        /// <summary>
        /// Material counts needed and owned, set in OnShow. Both stay 0 until then and whenever no
        /// material is required, so the unlock check passes.
        /// </summary>
        private int MaxMatCount;
        private int HaveMatCount;

        /// <summary>
        /// Id of the material card to consume, copied from UnlockConsume; it may be empty.
        /// </summary>
        private string MatHeroCardId;

        #endregion
        /// <summary>
        /// 解锁兵种
        /// </summary>
        public const int SOLDIER_UNLOCK = 1001;
        public HeroSoldierUnLockPanel()
            : base("HeroSoldierUnLockPanel", true)
        {
        }



        #region 接口
        public override void OnStart()
        {
            #region 消耗品
            mFoodValue = GetChild<CText>("Expend/FoodValue");
            mWoodValue = GetChild<CText>("Expend/WoodValue");
            mIronValue = GetChild<CText>("Expend/IronValue");
            mCostValue = GetChild<CText>("Expend/CostValue");
            mIcon0 = this.GetChild<Image>("Expend/Icon0");
            mIcon1 = this.GetChild<Image>("Expend/Icon1");
            mIcon2 = this.GetChild<Image>("Expend/Icon2");
            mIcon3 = this.GetChild<Image>("Expend/Icon3");
            #endregion
            #region 解锁兵种详细信息 
            mPhoto = GetChild<CImage>("Info/Photo");
            mName = GetChild<CText>("Info/Name");
            mDesc = GetChild<CText>("Info/Desc");
            mAttack = GetChild<CText>("Info/Attack");
            mSpeed = GetChild<CText>("Info/Speed");
            mDistance = GetChild<CText>("Info/Distance");
            mDefend = GetChild<CText>("Info/Defend");
            mAttSpeed = GetChild<CText>("Info/AttSpeed");
            mCost = GetChild<CText>("Info/Cost");
            mDodge = GetChild<CText>("Info/Dodge");
            mHit = GetChild<CText>("Info/Hit");
            mCrit = GetChild<CText>("Info/Crit");
            mConsumeFood = GetChild<CText>("Info/ConsumeFood");
            #endregion

            #region 消费
            mConsume = GetChild("Consume");

            mExpendName = GetChild<CText>("Consume/ExpendName");
            mExpendNum = GetChild<CText>("Consume/ExpendNum");
            #endregion
            mbtnUnLock = GetChild<Button>("btnUnLock");
            // Listeners are added here and removed in OnDestroy, not in OnHide, so they stay bound
            // across show and hide.
            mbtnUnLock.onClick.AddListener(OnClickBtnUnLockHandler);

            mBtnClose = GetChild<Button>("BtnClose");
            mBtnClose.onClick.AddListener(OnClickBtnCloseHandler);
        }
        public override void OnShow(VarStore varStore)
        {
            base.OnShow(null);
            // Takes the level type from the VarStore with argument 1; the rest of the panel is
            // keyed by this value.
            mSoldierLvType = varStore.GetInt(1);
            SoldierSubTypeLvSerializer serializer = API.Serial.GetSerializer<SoldierSubTypeLvSerializer>();
            if (serializer != null)
            {
                SoldierLvTypeInfo soldierInfo = serializer.GetSoldierInfoByType(mSoldierLvType);
                if (soldierInfo != null)
                {
                    mName.text = (API.Text.GetNameString(API.StringHelper.StringBuilder(@"SoldierUpgrade", soldierInfo.SubType)));
                    mDesc.text = (API.Text.GetUIString(API.StringHelper.StringBuilder(@"SoldierSubType_Desc", soldierInfo.SubType)));
                    API.UITools.SetSoldierModleIcon(mPhoto.gameObject, soldierInfo.SubType, Deep);
                    mAttack.text = API.Text.GetUIString("HeroSoldierUnLockPanel_Attack", soldierInfo.SubAttack);
                    mDefend.text = API.Text.GetUIString("HeroSoldierUnLockPanel_Defend", soldierInfo.SubDef);
                    mSpeed.text = API.Text.GetUIString("HeroSoldierUnLockPanel_Speed", soldierInfo.SubSpeed);
                    // The soldier type is looked up by SubType, as the name and icon are.
                    GameDefine.SoldierType soldierType = (GameDefine.SoldierType)DSerMgr.Ins.SubSoldierTypeInfoSer.GetSoldierType(soldierInfo.SubType);
                    // Footman and rider use the melee speed and distance, and archers use the
                    // remote ones. Other types set neither field, leaving the earlier text. Speed
                    // is divided by 1000 overall, so 1500 shows 1.5, and distance is shown as
                    // stored, without a unit divisor.
                    if (soldierType == GameDefine.SoldierType.SOLDIER_TYPE_FOOTMAN || soldierType == GameDefine.SoldierType.SOLDIER_TYPE_RIDER)
                    {
                        mAttSpeed.text = API.Text.GetUIString("HeroSoldierUnLockPanel_AttSpeed", (soldierInfo.SubMeleeAtkSpeed / 100 / 10.0f));
                        mDistance.text = API.Text.GetUIString("HeroSoldierUnLockPanel_Distance", soldierInfo.SubMeleeAtkDis);

                    }
                    else if (soldierType == GameDefine.SoldierType.SOLDIER_TYPE_ARCHER)
                    {
                        mAttSpeed.text = (API.Text.GetUIString("HeroSoldierUnLockPanel_AttSpeed", (soldierInfo.SubRemoteAtkSpeed / 100 / 10.0f)));
                        mDistance.text = API.Text.GetUIString("HeroSoldierUnLockPanel_Distance", soldierInfo.SubRemoteAtkDis);

                    }
                    mCost.text = API.Text.GetUIString("HeroSoldierUnLockPanel_Cost", soldierInfo.SubCost);
                    mConsumeFood.text = API.Text.GetUIString("HeroSoldierUnLockPanel_ConsumeFood", soldierInfo.SoldierConsume);
                                                           
                    mDodge.text = API.Text.GetUIString("HeroSoldierUnLockPanel_Dodge", soldierInfo.SubDodgeInit);
                    mHit.text = API.Text.GetUIString("HeroSoldierUnLockPanel_Hit", soldierInfo.SubHitInit);
                    mCrit.text = API.Text.GetUIString("HeroSoldierUnLockPanel_Crit", soldierInfo.SubCritInit);
                    HeroSerializer heroSerializer = API.Serial.GetSerializer<HeroSerializer>();
                    if (heroSerializer != null)
                    {
                        // With no unlock material the consume block is hidden and the counts are
                        // cleared, so the unlock check needs no material.
                        if (string.IsNullOrEmpty(soldierInfo.UnlockConsume))
                        {
                            mConsume.gameObject.SetActive(false);
                            MaxMatCount = 0;
                            HaveMatCount = 0;
                            // The id is copied even when empty, so the unlock event carries the
                            // current value.
                            MatHeroCardId = soldierInfo.UnlockConsume;

                        }
                        else
                        {
                            mConsume.gameObject.SetActive(true);
                            MaxMatCount = soldierInfo.UnlockConsumeValue;
                            HaveMatCount = API.DataService.Get<MaterialInfoService>().GetMaterialCardCount(soldierInfo.UnlockConsume);

                            MatHeroCardId = soldierInfo.UnlockConsume;

                            // Green when the owned cards cover the requirement, red otherwise. For
                            // example, 3 owned against 5 needed shows red, and the unlock click
                            // then does nothing.
                            if (HaveMatCount >= MaxMatCount) {
                                mExpendNum.color = Color.green;
                            }
                            else {
                                mExpendNum.color = Color.red;
                            }
                            // The material label combines the soldier name with the material id
                            // through the UICombination text.
                            mExpendName.text = API.Text.GetUIString("UICombination", API.Text.GetNameString(API.StringHelper.StringBuilder(@"SoldierUpgrade", soldierInfo.SubType)), soldierInfo.UnlockConsume);
                            // Arguments are passed as required count, then owned count; the format
                            // string decides how they appear.
                            mExpendNum.text = (API.Text.GetUIString("HeroSoldierUnLockPanel_ExpendValue", MaxMatCount, HaveMatCount));
                        }
                    }
                }
            }
            // Resource costs are read separately from the soldier info, so they still show if that
            // lookup failed. Crop fills the food field, Metal fills the iron field and Stone fills
            // the field named mCostValue.
            CorpsCostSerializer costSerializer = API.Serial.GetSerializer<CorpsCostSerializer>();
            if (costSerializer != null)
            {
                CorpsCostInfo costInfo = costSerializer.GetCorpsCostInfo(mSoldierLvType);
                if (costInfo != null)
                {
                    mFoodValue.text = (costInfo.CostRes.Crop.ToString());
                    mWoodValue.text = (costInfo.CostRes.Wood.ToString());
                    mIronValue.text = (costInfo.CostRes.Metal.ToString());
                    mCostValue.text = (costInfo.CostRes.Stone.ToString());
                }
            }
        }

        


        public override void OnHide()
        {
            base.OnHide();

        }

        public override void OnDestroy()
        {
            // Listeners are removed before the base teardown, and the buttons are nulled so a
            // repeated call skips the removal.
            if (mbtnUnLock != null)
            {
                mbtnUnLock.onClick.RemoveListener(OnClickBtnUnLockHandler);
                mbtnUnLock = null;
            }

            if (mBtnClose != null)
            {
                mBtnClose.onClick.RemoveListener(OnClickBtnCloseHandler); 
                mBtnClose = null;
            }

            base.OnDestroy();
        }
        #endregion

        private void OnClickBtnUnLockHandler()
        {
            // Dispatches only when the owned cards reach the requirement; otherwise the click is
            // ignored. The VarStore holds the level type, the material id and the required count
            // in that order, and the receiver must read them back in the same order.
            if(HaveMatCount >= MaxMatCount)
            {
                VarStore varStore = VarStore.CreateVarStore();

                varStore.AddInt(mSoldierLvType);
                varStore.AddString(MatHeroCardId);
                varStore.AddInt(MaxMatCount);

                DispatchEvent(new UIEvent(SOLDIER_UNLOCK, varStore));
            }
        }
        private void OnClickBtnCloseHandler()
        {
            // Asks the owner to close the panel through the shared close event, with no payload.
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }
    }
}
