/*
 * Shows the stats of one soldier level type inside a sub-view of a hero panel, optionally raised
 * by a general's bonuses. OnStart looks up the text and image widgets by child path. Open then
 * reads the level type and a General from the passed VarStore and calls UpdateUI. UpdateUI fetches
 * the SoldierLvTypeInfo from SoldierSubTypeLvSerializer, and ShowSoldierInfo writes each stat as
 * localized text, appending '+bonus' where the general adds to it. The general is kept in mGeneral
 * and shared between Open and the display code, so Open must set it before UpdateUI runs.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Lanuch.Serializer;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Helpers;
using Civilization.Launch.Define;
using Civilization.GameLogic.Manager;
using Civilization.GameLogic.Service;
using Civilization.Core.Var;
using Civilization.GameLogic.ServerData;

namespace Civilization.GameLogic.UI
{
    public class HeroSoldierSubInfoPanel : ISubUI
    {
        /// <summary>
        /// 查询军队科技的全部信息
        /// </summary>
        public const int ON_QUERY_TREE_INFO = 1011;
        #region 成员变量
        private CText mSoldierName;
        private CText mSoldierLv;
        private CText mSkillLvText;
        private CText mAttack;
        private CText mSpeed;
        private CText mDistance;
        private CText mDefend;
        private CText mRemoteAttackSpeed;
        private CText mCost;
        private CText mAmmo;
        private CText mDodge;
        private CText mHit;
        private CText mCritProbability;
        private CText mCritDef;
        private CText mCritDamage;
        private CText mMelleAtkSpeed;
        private CRawImage mSkillIcon;
        private CText mSkillDesc;
        private CText mAftdText;
        private CText mTransferText;
        private CText mSoldierSubClassText;
        /// <summary>
        /// Last SoldierLvTypeInfo fetched by UpdateUI; when the serializer is missing it keeps the
        /// value from the previous Open.
        /// </summary>
        private SoldierLvTypeInfo mSoldierInfo;
        /// <summary>
        /// General whose bonuses are added to the base stats; when it is null, every bonus branch
        /// falls back to showing the base value only.
        /// </summary>
        protected General mGeneral;
        private bool mIsEvoState = false;
        #endregion
        public HeroSoldierSubInfoPanel(GameObject go) :
            base(go, 0, false, false)
        {


        }
        #region 接口
        /// <summary>
        /// Must run before Open, because ShowSoldierInfo writes into the widgets resolved here.
        /// </summary>
        public override void OnStart()
        {
            mSoldierLv = GetChild<CText>("Level");
            mSoldierName = GetChild<CText>("Name");
            mSkillLvText = GetChild<CText>("SkillLevel");
            mAttack = GetChild<CText>("LayOut/Attack");
            mSpeed = GetChild<CText>("LayOut/Speed");
            mDistance = GetChild<CText>("LayOut/Distance");
            mDefend = GetChild<CText>("LayOut/Defend");
            mRemoteAttackSpeed = GetChild<CText>("LayOut/RemoteAttSpeed");
            mMelleAtkSpeed = GetChild<CText>("LayOut/MelleAtkSpeed");
            mCost = GetChild<CText>("LayOut/Cost");
            mAmmo = GetChild<CText>("LayOut/Ammo");
            mDodge = GetChild<CText>("LayOut/Dodge");
            mHit = GetChild<CText>("LayOut/Hit");
            mCritProbability = GetChild<CText>("LayOut/Crit");
            mCritDef = GetChild<CText>("LayOut/SubCritDef");
            mCritDamage = GetChild<CText>("LayOut/SubCritDamage");
            mAftdText = GetChild<CText>("LayOut/Aftd");
            mTransferText = GetChild<CText>("LayOut/Transfer");
            mSoldierSubClassText = GetChild<CText>("SoldierSubClass");
            mSkillIcon = GetChild<CRawImage>("SkillIcon/IconMask/Icon");
            mSkillDesc = GetChild<CText>("SkillDesc");
        }

        /// <summary>
        /// Reads the VarStore in a fixed order: first the soldier level type as an int, then the
        /// General as an object. The caller must add the values in that same order. An object that
        /// is not a General becomes null through 'as', so the stats then show without bonuses.
        /// </summary>
        public override void Open(VarStore varStore)
        {
            base.Open(varStore);            
            int type = varStore.GetInt();
            mGeneral = varStore.GetObject() as General;
            UpdateUI(type);


        }

        /// <summary>
        /// With no SoldierSubTypeLvSerializer nothing is refreshed, and the widgets keep their
        /// previous text.
        /// </summary>
        private void UpdateUI(int soldierLvType)
        {
            SoldierSubTypeLvSerializer serializer = API.Serial.GetSerializer<SoldierSubTypeLvSerializer>();
            if (serializer != null)
            {
                // The lookup may return null, which ShowSoldierInfo treats as nothing to show.
                mSoldierInfo = serializer.GetSoldierInfoByType(soldierLvType);
                ShowSoldierInfo(mSoldierInfo);
            }
        }

        private void ShowSoldierInfo(SoldierLvTypeInfo soldierInfo)
        {
            if (soldierInfo == null)
                return;

            if (mSoldierName != null)
            {
                // The name key is built from 'SoldierUpgrade' and the sub type, the same key the
                // unlock panel uses for its title.
                mSoldierName.text = (API.Text.GetNameString(API.StringHelper.StringBuilder(@"SoldierUpgrade", soldierInfo.SubType)));
            }
            if (mSoldierLv != null)
            {
                mSoldierLv.text = API.Text.GetUIString(@"Global_Level", soldierInfo.Level);
            }
            mAftdText.text = API.Text.GetUIString("HeroSoldierUnLockPanel_Aftd", soldierInfo.SiegeRatio);
            mTransferText.text = API.Text.GetUIString("HeroSoldierUnLockPanel_Transfer", soldierInfo.CarryRes);

            float attack = soldierInfo.SubAttack;
            float defend = soldierInfo.SubDef;
            // The bonus is rounded up before display, so SubAttack 120 with SubAttackAdd 4.2 shows
            // the attack text followed by '+5'. A zero bonus or a missing general shows the base
            // value only.
            if (mGeneral != null && mGeneral.SubAttackAdd != 0)
            {
                mAttack.text = API.Text.GetUIString("HeroSoldierUnLockPanel_Attack", attack) + "+" + Mathf.CeilToInt(mGeneral.SubAttackAdd);
            }
            else
            {
                mAttack.text = API.Text.GetUIString("HeroSoldierUnLockPanel_Attack", attack);
            }
            if (mGeneral != null && mGeneral.SubDefAdd != 0)
            {
                mDefend.text = API.Text.GetUIString("HeroSoldierUnLockPanel_Defend", defend) + "+" + Mathf.CeilToInt(mGeneral.SubDefAdd);
            }
            else
            {
                mDefend.text = API.Text.GetUIString("HeroSoldierUnLockPanel_Defend", defend);
            }

            mSpeed.text = API.Text.GetUIString("HeroSoldierUnLockPanel_Speed", soldierInfo.SubSpeed);
            GameDefine.SoldierType soldierType = (GameDefine.SoldierType)DSerMgr.Ins.SubSoldierTypeInfoSer.GetSoldierType(soldierInfo.SubType);
            var soldierconfig = API.Serial.GetSerializer<GameConfigSerializer>();
            // Without the game config the method returns here, so the distance and every later
            // field keep their old text.
            if (soldierconfig == null)
            {
                return;
            }
            // Attack_Distance_Unit is the divisor that turns stored distances into the displayed
            // unit.
            float distancedata = API.StringHelper.FloatParse(soldierconfig.GetGameConfigById("Attack_Distance_Unit"));
            // Fewer than 4 ammo selects the melee distance, otherwise the remote one. For example,
            // SubMeleeAtkDis 300 with a unit of 100 shows '3.0', formatted to one decimal.
            if (soldierInfo.SubAmmoAmount <4)
            {
                mDistance.text = API.Text.GetUIString("HeroSoldierUnLockPanel_Distance", (soldierInfo.SubMeleeAtkDis / distancedata).ToString("f1"));
            }
            else
            {
                mDistance.text = API.Text.GetUIString("HeroSoldierUnLockPanel_Distance", (soldierInfo.SubRemoteAtkDis / distancedata).ToString("f1"));
            }
            // Both attack speeds are divided by 100 and then by 10, so a stored 1500 displays as
            // 1.5.
            mMelleAtkSpeed.text = API.Text.GetUIString("HeroSoldierUnLockPanel_MelleAttSpeed", (soldierInfo.SubMeleeAtkSpeed / 100 / 10.0f));
            mRemoteAttackSpeed.text = API.Text.GetUIString("HeroSoldierUnLockPanel_RemoteAttSpeed", (soldierInfo.SubRemoteAtkSpeed / 100 / 10.0f));
            mCost.text = API.Text.GetUIString("HeroSoldierUnLockPanel_Cost", soldierInfo.SubCost);
            mAmmo.text = API.Text.GetUIString("HeroSoldierUnLockPanel_Ammo", soldierInfo.SubAmmoAmount);

            float dodgeValue = 0;
            float hitValue = 0;
            float critValue = 0;
            float critDmgValue = 0;
            float critDefeat = 0;
            if (mGeneral != null && soldierInfo != null)
            {
                // Bonus = flat add plus the base value scaled by the multiplier percent, then
                // rounded. For example, SubDodgeAdd 5, SubDodgeInit 20 and SubDodgeMul 50 give 5 +
                // 20*50/100 = 15. Hit and crit use the same formula.
                dodgeValue = (Mathf.Round(mGeneral.SubDodgeAdd + soldierInfo.SubDodgeInit * mGeneral.SubDodgeMul / 100));
                hitValue = (Mathf.Round(mGeneral.SubHitAdd + soldierInfo.SubHitInit * mGeneral.SubHitMul / 100));
                critValue = (Mathf.Round(mGeneral.SubCritAdd + soldierInfo.SubCritInit * mGeneral.SubCritMul / 100));
                // The crit damage and crit defence bonuses are the general's current value minus
                // its initial value, so 150 against 120 yields 30.
                critDmgValue = (Mathf.Round(mGeneral.SubCritDamage - mGeneral.SubCritDamageInit));
                critDefeat = (Mathf.Round(mGeneral.SubCritDef - mGeneral.SubCritDefInit));
            }
            // A zero bonus, which includes the no-general case, shows just the base value;
            // otherwise '+bonus' is appended after the localized text.
            if (dodgeValue == 0)
            {
                mDodge.text = API.Text.GetUIString("HeroSoldierUnLockPanel_Dodge", soldierInfo.SubDodgeInit);
            }
            else
            {
                mDodge.text = API.Text.GetUIString("HeroSoldierUnLockPanel_Dodge", soldierInfo.SubDodgeInit) + "+" + dodgeValue;
            }
            if (hitValue == 0)
            {
                mHit.text = API.Text.GetUIString("HeroSoldierUnLockPanel_Hit", soldierInfo.SubHitInit);
            }
            else
            {
                mHit.text = API.Text.GetUIString("HeroSoldierUnLockPanel_Hit", soldierInfo.SubHitInit) + "+" + hitValue;
            }

            if(critValue == 0)
            {
                mCritProbability.text = API.Text.GetUIString("HeroSoldierUnLockPanel_Crit", soldierInfo.SubCritInit);
            }
            else
            {
                // Crit chance also appends a percent sign after the bonus.
                mCritProbability.text = API.Text.GetUIString("HeroSoldierUnLockPanel_Crit", soldierInfo.SubCritInit) + "+" + critValue + "%";
            }
            if (critDefeat == 0)
            {
                // Crit defence builds the whole 'base%+bonus%' string and passes it as the single
                // format argument, instead of appending the bonus after the lookup as the stats
                // above do.
                mCritDef.text = API.Text.GetUIString("UI_SubCritDef", soldierInfo.SubCritDefInit + "%");
            }
            else
            {
                mCritDef.text = API.Text.GetUIString("UI_SubCritDef", soldierInfo.SubCritDefInit +"%" + "+" + critDefeat + "%");
            }
            if(critDmgValue == 0)
            {
                mCritDamage.text = API.Text.GetUIString("UI_SubCritDamage", soldierInfo.SubCritDamageInit);
            }
            else
            {
                mCritDamage.text = API.Text.GetUIString("UI_SubCritDamage", soldierInfo.SubCritDamageInit + "%" + "+" + critDmgValue);
            }
            #region 兵种类型：步兵，骑兵，长弓等
            // Maps the sub class to a localized label; any class not listed clears the text.
            if (mSoldierSubClassText != null)
            {
                SoldierSubClassEnum subClass = DSerMgr.Ins.SubSoldierTypeInfoSer.GetSoldierSubClass(soldierInfo.SubType);
                string desc = string.Empty;
                switch (subClass)
                {
                    case SoldierSubClassEnum.Footman:
                        desc = API.Text.GetUIString("SoldierSubClass1");
                        break;
                    case SoldierSubClassEnum.Lancer:
                        desc = API.Text.GetUIString("SoldierSubClass2");
                        break;
                    case SoldierSubClassEnum.Warrior:
                        desc = API.Text.GetUIString("SoldierSubClass3");
                        break;
                    case SoldierSubClassEnum.LightCavalry:
                        desc = API.Text.GetUIString("SoldierSubClass4");
                        break;
                    case SoldierSubClassEnum.HeavyCavalry:
                        desc = API.Text.GetUIString("SoldierSubClass5");
                        break;
                    case SoldierSubClassEnum.Archer:
                        desc = API.Text.GetUIString("SoldierSubClass6");
                        break;
                    default:
                        desc = string.Empty;
                        break;
                }
                mSoldierSubClassText.text = desc;
            }
            #endregion


            // TypeSkill.ItemName is the skill id, and ItemVaule is its level, used both for the
            // level text and for the level description.
            SkillInfoSerializer skillSerializer = API.Serial.GetSerializer<SkillInfoSerializer>();
            if (skillSerializer != null)
            {
                SkillInfo skillInfo = skillSerializer.GetSkillInfoById(soldierInfo.TypeSkill.ItemName);
                if (mSkillLvText != null)
                {
                    mSkillLvText.text = API.Text.GetUIString("HeroCardInfoPanel_Level", soldierInfo.TypeSkill.ItemVaule);
                }
                // If the skill id is not found, the level text is still set, but the icon and
                // description keep their old content and a warning is logged.
                if (skillInfo != null)
                {
                    if (mSkillIcon != null)
                    {
                        API.UITools.SetSkillImage(mSkillIcon, skillInfo.TextureName);
                    }

                    if (mSkillDesc != null)
                    {

                        mSkillDesc.text = API.UITools.GetSkillLevelDesc(skillInfo, soldierInfo.TypeSkill.ItemVaule);
                    }
                }
                else
                {
                    LogHelper.LogWarning("HeroSoldierSubInfoPanel::OnShow not found TypeSkill = ", soldierInfo.TypeSkill);
                }
            }
        }

        public override void OnDestroy()
        {
            base.OnDestroy();

        }
        #endregion
    }
}
