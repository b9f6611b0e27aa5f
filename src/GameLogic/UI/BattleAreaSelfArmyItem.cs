/*
 * Renders one of the player's own armies in the arena list from a VarStore that holds a
 * SelfArmyInfo in slot 0 and a selection flag in slot 1. OnStart looks up the child widgets under
 * mRoot. OnShow runs the base hero display and then, only when the model is present, fills the
 * score, the troop bar, the formation name and the unusable-army overlay. OnDestroy clears the
 * selection marker reference before the base teardown.
 */
using System.Text;
using Civilization.Core.Var;
using Civilization.GameLogic.ServerData;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.GameLogic.Model;

namespace Civilization.GameLogic.UI
{
    public class BattleAreaSelfArmyItem : HeroItemBase
    {
        private GameObject mSelectedState;      //选中状态
        private CText mSliderText;  // 滑动条的文字
        private Slider mSliderTroops;   //进度条
        private CText mPlayerName;  // 玩家名称

        private CText mArmyState;

        private CText mTxtScore;                       //历史积分
        /// <summary>
        /// 构造
        /// </summary>
        public BattleAreaSelfArmyItem(GameObject go) : base(go)
        {

        }

        /// <summary>
        /// 初始化
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();
            mSelectedState = API.UITools.GetChild("SelectedState", mRoot);
            mSliderText = API.UITools.GetChild<CText>("SliderTroops/SliderText", mRoot);
            mSliderTroops = API.UITools.GetChild<Slider>("SliderTroops", mRoot);
            mPlayerName = API.UITools.GetChild<CText>("SelfInfo/Player/txtCityName", mRoot);
            mArmyState = API.UITools.GetChild<CText>("ArmyState/State", mRoot);
            // This score label is looked up under the EnemyInfo branch of the prefab, not under
            // SelfInfo.
            mTxtScore = API.UITools.GetChild<CText>("EnemyInfo/txtScore", mRoot);
        }

        /// <summary>
        /// 显示
        /// </summary>
        public override void OnShow(General general, VarStore varStore = null)
        {
            base.OnShow(general, varStore);
            if (varStore != null)
            {
                SelfArmyInfo model = varStore.GetObject(0) as SelfArmyInfo;
                bool isSelected = varStore.GetBool(1);

                // If slot 0 is missing or holds another type, the cast yields null, and nothing
                // beyond the base display changes.
                if (model != null)
                {
                    if (mTxtScore != null)
                    {
                        mTxtScore.text = API.Text.GetUIString("UI_BattleArena_48", model.Integral);
                    }
                    if (mSelectedState != null)
                    {
                        mSelectedState.gameObject.SetActive(isSelected);
                    }
                    if (mSliderText != null)
                    {
                        mSliderText.text = API.StringHelper.StringBuilder(model.TotalSoldiersNum, "/", model.MaxSoldiersNum);
                    }
                    if (mSliderTroops != null)
                    {
                        // The check on the maximum keeps the bar value finite. For example, 300 of
                        // 500 soldiers gives 0.6, while a maximum of 0 shows an empty bar.
                        if (model.MaxSoldiersNum > 0)
                            mSliderTroops.value = model.TotalSoldiersNum / (float)model.MaxSoldiersNum;
                        else
                            mSliderTroops.value = 0;
                    }
                    if (mPlayerName != null)
                    {
                        // The formation name is joined to the FormationName prefix to form a text
                        // key, and that key is then looked up in the UI string table.
                        string formationName = API.StringHelper.StringBuilder("FormationName", model.FormationName);
                        mPlayerName.text = API.Text.GetUIString(formationName);
                    }
                    SetTextGeneralState(string.Empty);
                    SetHeroIconColor(Color.white);
                    SetButton(true);
                    SetArmyStateTime(0);
                    if (mArmyState != null)
                    {
                        // The parent of the State label holds the whole state overlay, which is
                        // shown for any CanUse value other than 1.
                        mArmyState.transform.parent.gameObject.SetActive(model.CanUse != 1);
                    }
                    NameBg.SetActive(false);
                    mAmount.gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// 隐藏
        /// </summary>
        public override void OnHide()
        {
            base.OnHide();
        }

        /// <summary>
        /// 销毁
        /// </summary>
        public override void OnDestroy()
        {
            mSelectedState = null;
            base.OnDestroy();
        }
    }
}
