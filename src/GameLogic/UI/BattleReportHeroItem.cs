/*
 * Draws one side's hero entry in a battle report: the troop bar, the role and guild names on the
 * left or right layout, and a defense label whose text depends on the battle type. OnShow runs the
 * base hero display, sets NoEnemy from the general's ID, and then unpacks the VarStore in a fixed
 * slot order when it holds at least eight values. ShowInfo must run before ShowRoleName and
 * ShowGuildName, because it points mRoleName and mGuildName at the labels of the chosen side.
 */
using Civilization.Core.Var;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using UnityEngine.EventSystems;

namespace Civilization.GameLogic.UI
{
    public class BattleReportHeroItem : HeroItemBase
    {
        /// <summary>
        /// This node is shown when the general has no ID, as recorded in NoEnemy.
        /// </summary>
        protected GameObject nonEnemy;
        //左部队信息
        private CText mLeftRoleName;
        private CText mLeftGuildName;
        private GameObject mLeftNode;
        //右部队信息
        private CText mRightRoleName;
        private CText mRightGuildName;
        private GameObject mRightNode;
        //部队信息
        private CText mRoleName;
        private CText mGuildName;
        private Slider mSoliderSlider;
        private CText mSoliderSums;
        private CText mIsNPCRight;
        private CText mIsNPCLeft;
        public BattleReportHeroItem(GameObject go)
            : base(go)
        {
        }
        /// <summary>
        /// 没有武将信息
        /// </summary>
        public bool NoEnemy { get; private set; }
        public override void OnStart()
        {
            base.OnStart();
            nonEnemy = API.UITools.GetChild("NonEnemy", mRoot);
            // The path strings must match the child names exactly, including LefetMode.
            mLeftNode = API.UITools.GetChild("LefetMode", mRoot);
            mLeftRoleName = API.UITools.GetChild<CText>("LefetMode/RoleName", mRoot);
            mLeftGuildName = API.UITools.GetChild<CText>("LefetMode/guildName", mRoot);
            mRightNode = API.UITools.GetChild("RightMode", mRoot);
            mRightRoleName = API.UITools.GetChild<CText>("RightMode/RoleName", mRoot);
            mRightGuildName = API.UITools.GetChild<CText>("RightMode/guildName", mRoot);
            mSoliderSlider = API.UITools.GetChild<Slider>("SliderTroops", mRoot);
            mSoliderSums = API.UITools.GetChild<CText>("SliderTroops/SliderText", mRoot);
            mIsNPCRight = API.UITools.GetChild<CText>("RightMode/defenseType", mRoot);
            mIsNPCLeft = API.UITools.GetChild<CText>("LefetMode/defenseType", mRoot);
        }


        public override void OnShow(General general, VarStore varStore = null)
        {
            base.OnShow(general, varStore);

            // mGeneral is the base-class field. NoEnemy is true when its strID is null or empty,
            // and only then is the NonEnemy node shown.
            if (mGeneral != null)
            {
                NoEnemy = string.IsNullOrEmpty(mGeneral.strID);
                nonEnemy.gameObject.SetActive(NoEnemy);
            }

            // Indices 0 to 7 are read below, so at least eight values are needed.
            // Indices 8 and 9 are read only for BT_YANWU.
            if (varStore != null && varStore.GetCount() >= 8)
            {
                mAmount.gameObject.SetActive(false);
                NameBg.gameObject.SetActive(false);

                int nSoliderSum = varStore.GetInt(0);
                string roleName = varStore.GetString(1);
                string guildName = varStore.GetString(2);
                bool isSelfShow = varStore.GetBool(3);
                bool isLeft = varStore.GetBool(4);
                int resultNums = varStore.GetInt(5);
                ShowInfo(isLeft);
                ShowSoliderSum(resultNums, nSoliderSum);
                ShowRoleName(roleName);
                ShowGuildName(roleName, guildName);
                IsShowMyName(isSelfShow);


                // The NPC label follows the same side as the names: the right one by default, the
                // left one when slot 4 is true.
                CText NpcText = mIsNPCRight;
                if (isLeft)
                {
                    NpcText = mIsNPCLeft;
                }
                bool mIsNpc = varStore.GetBool(6);
                // Slot 7 is cast straight to BattleType, so the caller must store the enum's
                // integer value there.
                BattleType curType = (BattleType)varStore.GetInt(7);

                if (NpcText != null)
                {
                    // Only BT_YANWU reads slots 8 and 9. BT_UNLOCK and every other type each use
                    // one fixed text.
                    switch (curType)
                    {
                        case BattleType.BT_YANWU:
                            {
                                ChallengeType challengeType = (ChallengeType)varStore.GetInt(8);
                                int challengeLevel = varStore.GetInt(9);

                                // Challenge types not listed here leave the label text unchanged.
                                switch (challengeType)
                                {
                                    case ChallengeType.CHALLENGE_ELITE:
                                        {
                                            NpcText.text = API.Text.GetUIString("UIBattleReport_JingYing");
                                        }
                                        break;
                                    case ChallengeType.CHALLENGE_GENERAL:
                                        {
                                            // A challenge level of 0 adds nothing; any other level
                                            // appends a second string built from the
                                            // UIchallenge005 template.
                                            NpcText.text = API.StringHelper.StringBuilder(API.Text.GetUIString("UIBattleReport_MingJiang"),
                                                (challengeLevel == 0 ? string.Empty : API.Text.GetUIString("UIchallenge005", challengeLevel.ToString())));
                                        }
                                        break;
                                    case ChallengeType.CHALLENGE_FORMATION:
                                    // Both formation challenge types share one label text.
                                    case ChallengeType.CHALLENGE_FORMATION_NEW:
                                        {
                                            NpcText.text = API.Text.GetUIString("UIBattleReport_ZhenXing");
                                        }
                                        break;
                                    case ChallengeType.CHALLENGE_FORMATION_RANK:
                                        {
                                            NpcText.text = API.Text.GetUIString("Challenge5_Name");
                                        }
                                        break;
                                    default:
                                        break;
                                }
                            }
                            break;
                        case BattleType.BT_UNLOCK:
                            {
                                NpcText.text = API.Text.GetUIString("UIUnLockRegion005");
                            }
                            break;
                        default:
                            {
                                NpcText.text = API.Text.GetUIString("Redeploy_Tip_DefenseArmy");
                            }
                            break;
                    }
                    // Whatever text was chosen, the label is visible only when slot 6 is true.
                    NpcText.gameObject.SetActive(mIsNpc);
                }
                // Hero effects are drawn only when all three effect objects exist.
                if (mEffectFour != null && mEffectFive != null && mEffectSix != null)
                {
                    ShowHeroEffect(mGeneral);
                }
            }
        }

        private void ShowInfo(bool isLeft)
        {
            if (isLeft)
            {
                mLeftNode.SetActive(true);
                mRightNode.SetActive(false);
                mRoleName = mLeftRoleName;
                mGuildName = mLeftGuildName;
            }
            else
            {
                mLeftNode.SetActive(false);
                mRightNode.SetActive(true);
                mRoleName = mRightRoleName;
                mGuildName = mRightGuildName;
            }
        }

        private void ShowSoliderSum(int resultNums, int sum)
        {
            // The bar shows the remaining soldiers over the total; for example, 750 of 1000 gives
            // 0.75. The same two numbers are passed to the text with a slash between them.
            mSoliderSlider.value = (float)resultNums / (float)sum;
            mSoliderSums.text = API.StringHelper.StringBuilder(resultNums, "/", sum);
        }

        private void ShowRoleName(string name)
        {
            // A null or empty name hides the label instead of showing a blank one.
            if (string.IsNullOrEmpty(name))
            {
                mRoleName.gameObject.SetActive(false);
            }
            else
            {
                mRoleName.gameObject.SetActive(true);
                mRoleName.text = name;
            }
        }

        private void ShowGuildName(string roleName, string name)
        {
            // The guild shows only alongside a role name, so a guild with an empty role name stays
            // hidden.
            if (!string.IsNullOrEmpty(roleName) && !string.IsNullOrEmpty(name))
            {
                mGuildName.gameObject.SetActive(true);
                mGuildName.text = name;
            }
            else
            {
                mGuildName.gameObject.SetActive(false);
            }
        }

        private void IsShowMyName(bool isMySelf)
        {
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
