/*
 * Card-selection panel for evolving a soldier level type, built on HeroSelectCardBase with a
 * material limit of one. OnShow reads the level type and its SoldierLvTypeInfo before passing the
 * same VarStore to the base. The evolve button sends the UIDs of the selected stage-up cards as
 * CLICK_SURE.
 */
using System.Collections.Generic;
using Civilization.Core.Event;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.ServerData;
using Civilization.Lanuch.Serializer;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Launch.Helpers;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.View;
using Civilization.Launch.Define;
using Civilization.Core.Var;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.UI
{
    public class HeroSoldierUpgradeCardPanel : HeroSelectCardBase
    {
        /// <summary>
        /// 确定升级进化
        /// </summary>
        public const int CLICK_SURE = 2001;
        /// <summary>
        /// Returned through Max_Mat, so this panel reports one as its material maximum.
        /// </summary>
        protected const int MATERIAL_MAX = 1;
    
        protected Button mbtnClose;
     
        protected Button mBtnEvo;

        protected int mSoldierLvType;

        protected Dictionary<int, int> mConsumes;

        protected override int Max_Mat {
            get { return MATERIAL_MAX; }
        }

        private SoldierLvTypeInfo mSoldierInfo;
        public HeroSoldierUpgradeCardPanel() : base("HeroSoldierUpgradeCardPanel")
        {
        }

        public override void OnStart()
        {
            base.OnStart();
            mbtnClose = GetChild<Button>("btnClose");
            mbtnClose.onClick.AddListener(OnClickBtnCloseHandler);

            mBtnEvo = GetChild<Button>("BtnEvo");
            mBtnEvo.onClick.AddListener(OnClickBtnEvoHandler);
        }

        public override void OnShow(VarStore varStore)
        {
            #region 进化使用的参数
            // Reads the level type with argument 1 and caches its info before the base OnShow
            // runs; a missing serializer leaves mSoldierInfo from the previous showing.
            mSoldierLvType = varStore.GetInt(1);
            SoldierSubTypeLvSerializer serializer = API.Serial.GetSerializer<SoldierSubTypeLvSerializer>();
            if (serializer != null)
            {
                mSoldierInfo = serializer.GetSoldierInfoByType(mSoldierLvType);       
            }         
            #endregion
           
            //创建消耗品单位（用于升级吃卡牌，也可以用于其他用其他类型的卡牌进行升级）
            base.OnShow(varStore);
        }

        public override void OnHide()
        {
            // Removes the close listener after the base hide; the evolve listener stays bound.
            base.OnHide();

            //从这里以下方法是主要用于，用在预制里的东西的释放。
            if (mbtnClose != null)
            {
                mbtnClose.onClick.RemoveListener(OnClickBtnCloseHandler);
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }

        #region 事件响应代码
        protected void OnClickBtnCloseHandler()
        {
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }

        /// <summary>
        /// 点击进化按钮的回调
        /// </summary>
        protected void OnClickBtnEvoHandler()
        {
            // Adds each strUID from mListStageUpObj in list order; with no cards selected, an
            // empty store is still dispatched.
            VarStore varStore = VarStore.CreateVarStore();
            for (int i = 0; i < mListStageUpObj.Count; i++)
            {
                varStore.AddString(mListStageUpObj[i].strUID);
            }
            this.DispatchEvent(new UIEvent(CLICK_SURE, varStore));

        }
        #endregion
    }
}
