/*
 * Shows one hero slot in the arena selection list, with an optional player name. OnShow first
 * resets the shared hero-item visuals. It then writes the string from VarStore slot 0 into the
 * name label, or clears the label when no VarStore is given so that an earlier name does not
 * linger.
 */
using Civilization.Core.Var;
using Civilization.GameLogic.ServerData;
using UnityEngine;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class BattleAreaSelectItem : HeroItemBase
    {
        private CText mPlayerName;  // 玩家名称

        /// <summary>
        /// 构造
        /// </summary>
        public BattleAreaSelectItem(GameObject go) : base(go)
        {

        }

        /// <summary>
        /// 初始化
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();
            mPlayerName = API.UITools.GetChild<CText>("BaseHero/PlayerName", mRoot);
        }

        /// <summary>
        /// 显示
        /// </summary>
        public override void OnShow(General general, VarStore varStore = null)
        {
            base.OnShow(general, varStore);

            // The reset happens before the VarStore check, so it applies even when only the
            // general is shown.
            SetTextGeneralState(string.Empty);
            SetHeroIconColor(Color.white);
            SetButton(true);
            SetArmyStateTime(0);
            NameBg.SetActive(false);
            mAmount.gameObject.SetActive(false);

            if (varStore != null)
            {
                // Slot 0 must hold the player name, and whatever GetString returns there is shown
                // unchanged.
                string playerName = varStore.GetString(0);

                if (mPlayerName != null)
                {
                    mPlayerName.text = playerName;
                }
            }
            else
            {
                if (mPlayerName != null)
                {
                    mPlayerName.text = string.Empty;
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
            mPlayerName = null;
            base.OnDestroy();
        }
    }
}
