/*
 * Shows a panel that compares a general's current soldier level type with a chosen replacement,
 * side by side. OnStart must run first: it finds the left ("Info0") and right ("Info1") info
 * areas, their resource labels and the close controls. OnShow then reads the general and the
 * target type from the store. It fills each side through SetSoldierInfo and the resource columns
 * through SetCropCost, both of which subclasses may override. Clicking either the close button or
 * the mask raises the same close event.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Core.Interface;
using Civilization.Core.Event;
using Civilization.Core.Var;
using Civilization.Lanuch.Serializer;
using Civilization.GameLogic.ServerData;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.UI
{
    public abstract class HeroSoldierChangeBase : IPanel
    {
        /// <summary>
        /// Mask button, wired to the same close handler as the close button.
        /// </summary>
        protected Button mMaskBtn;
        protected Button mBtnClose;

        protected CText mFoodBefore;
        protected CText mWoodBefore;
        protected CText mIronBefore;

        protected CText mFoodAfter;
        protected CText mWoodAfter;
        protected CText mIronAfter;

        protected CText mExpValue;

        protected GameObject mInfoLeftGo;
        protected GameObject mInfoRightGo;
        
        /// <summary>
        /// Sub panels built over the left and right info areas in OnStart; each is reopened with
        /// fresh data on every show.
        /// </summary>
        private HeroSoldierSubInfoPanel mLeftSubInfoPanel;
        private HeroSoldierSubInfoPanel mRightSubInfoPanel;

        /// <summary>
        /// Soldier level type the general would switch to, read from slot 1 of the show store.
        /// </summary>
        protected int mSoldierLvType;
        protected General mGeneral;

        public HeroSoldierChangeBase(string strPrefabId) : base(strPrefabId, true)
        {
        }

        public override void OnStart()
        {
            base.OnStart();

            mInfoLeftGo = this.GetChild("Info0");
            mInfoRightGo = this.GetChild("Info1");

            mLeftSubInfoPanel = new HeroSoldierSubInfoPanel(mInfoLeftGo);
            mRightSubInfoPanel = new HeroSoldierSubInfoPanel(mInfoRightGo);
            
            mFoodBefore = this.GetChild<CText>("Info0/Source/FoodValue");
            mWoodBefore = this.GetChild<CText>("Info0/Source/WoodValue");
            mIronBefore = this.GetChild<CText>("Info0/Source/IronValue");

            mFoodAfter = this.GetChild<CText>("Info1/Source/FoodValue");
            mWoodAfter = this.GetChild<CText>("Info1/Source/WoodValue");
            mIronAfter = this.GetChild<CText>("Info1/Source/IronValue");
            

            mExpValue = this.GetChild<CText>("Expend/ExpValue");
            mBtnClose = this.GetChild<Button>("BtnClose");
            mBtnClose.onClick.AddListener(OnClickBtnCloseHandler);

            mMaskBtn = this.GetChild<Button>("Mask");
            mMaskBtn.onClick.AddListener(OnClickBtnCloseHandler);
        }

        public override void OnShow(VarStore varStore)
        {
            // The base panel receives null rather than the incoming store.
            base.OnShow(null);

            // Slot 0 must hold a General and slot 1 an int type. If slot 0 holds anything else,
            // the cast gives null and the lookup that follows throws on mGeneral.
            mGeneral = varStore.GetObject(0) as General;
            mSoldierLvType = varStore.GetInt(1);

            SoldierSubTypeLvSerializer serializer = API.Serial.GetSerializer<SoldierSubTypeLvSerializer>();
            SoldierLvTypeInfo currentInfo = serializer.GetSoldierInfoByType(mGeneral.nSoldierLvType);
            SoldierLvTypeInfo switchInfo = serializer.GetSoldierInfoByType(mSoldierLvType);

            SetSoldierInfo(currentInfo, switchInfo);
            SetCropCost(mGeneral.nSoldierLvType, mSoldierLvType);
        }
        

        protected virtual void SetSoldierInfo(SoldierLvTypeInfo currentInfo, SoldierLvTypeInfo switchInfo)
        {
            // The left side always describes the general's current type and the right side the
            // requested one.
            SetSoldierInfo(mInfoLeftGo, mLeftSubInfoPanel, currentInfo);
            SetSoldierInfo(mInfoRightGo, mRightSubInfoPanel, switchInfo);
        }

        protected virtual void SetCropCost(int curType,int switchType)
        {
            // The before labels take the current type's crop, wood and metal costs, and the after
            // labels take the target type's.
            CorpsCostSerializer costSerializer = API.Serial.GetSerializer<CorpsCostSerializer>();
            CorpsCostInfo curCostInfo = costSerializer.GetCorpsCostInfo(curType);
            CorpsCostInfo switchCostInfo = costSerializer.GetCorpsCostInfo(switchType);
            // If either cost entry is missing, no label is written, so all six keep whatever an
            // earlier show set.
            if (curCostInfo != null && switchCostInfo != null)
            {
                mFoodBefore.text = curCostInfo.CostRes.Crop.ToString();
                mWoodBefore.text = curCostInfo.CostRes.Wood.ToString();
                mIronBefore.text = curCostInfo.CostRes.Metal.ToString();

                mFoodAfter.text = switchCostInfo.CostRes.Crop.ToString();
                mWoodAfter.text = switchCostInfo.CostRes.Wood.ToString();
                mIronAfter.text = switchCostInfo.CostRes.Metal.ToString();
            }
        }

        public override void OnDestroy()
        {
            // Listeners are detached before base teardown, and the fields are nulled so a second
            // call skips this block.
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

        private void SetSoldierInfo(GameObject parent,HeroSoldierSubInfoPanel subInfoPanel, SoldierLvTypeInfo soldierInfo)
        {
            // A null info leaves both the sub panel and the photo of that side untouched.
            if (soldierInfo != null)
            {
                if (subInfoPanel != null)
                {
                    // Each sub panel gets a new store holding the soldier type first and the
                    // general second.
                    VarStore store = VarStore.CreateVarStore();
                    store.AddInt(soldierInfo.SoldierLvType);
                    store.AddObject(mGeneral);
                    subInfoPanel.Open(store);
                }

                // The photo is looked up under the given side's root; if there is no Photo child,
                // the icon is left unchanged.
                CImage img = API.UITools.GetChild<CImage>("Photo", parent);
                if (img != null)
                {
                    API.UITools.SetSoldierModleIcon(img.gameObject, soldierInfo.SubType, Deep);
                }
            }
        }
        
        private void OnClickBtnCloseHandler()
        {
            // Raises a close event with no payload for whatever listens on this panel.
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }
    }
}
