/*
 * Holds the state of one general (hero card) as a plain data object. Its fields cover identity and
 * card data, army and city placement, level and experience, stamina and timers, base and derived
 * combat stats, siege values, and officer (assist job) state. The HeroInfo constructor fills the
 * identity, soldier and base attribute fields from a configuration record and looks up the picture
 * through DSerMgr. Other fields keep their defaults until outside code writes them. Two computed
 * properties read live data on every access: the formation list is parsed from a string, and
 * promotion eligibility is checked against the material service. Clone builds a field-by-field
 * copy as a separate object.
 */
using System.Collections.Generic;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Lanuch.Serializer;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Define;

namespace Civilization.GameLogic.ServerData
{
    public class General
    {
        /// <summary>
        /// mShowCardType starts at None, and neither constructor nor Clone sets it, so a clone
        /// always reports None whatever the source held.
        /// </summary>
        public enum ShowCardsType
        {
            None = -1,        //普通武将展示
            Hero = 0,         //普通武将展示
            Metrial = 1,     //材料武将展示
            HerosBook = 2,    //武将图鉴添加的武将
            MetriaslBook = 3, //材料图鉴添加的材料
            JiuGuan = 4,      //酒馆默认的材料武将展示
        };
        /// <summary>
        /// Soldier colours: up to HC_PURPLE3 a soldier stops at level 3 and does not evolve.
        /// </summary>
        public enum HeroColor
        {
            /// <summary>
            /// nColor is stored as a plain int, so comparing it with this member needs a cast in
            /// one direction or the other.
            /// </summary>
            HC_PURPLE3 = 3,
        }
        /// <summary>
        /// The AJState field starts at AJS_NONE (0); the members take implicit values 0 to 3 in
        /// declaration order.
        /// </summary>
        public enum AJStateEnum
        {
            AJS_NONE,
            AJS_ACCEPT,
            AJS_OVER_WAITGIFT,
            AJS_MAX,
        }
        public enum SoldierType
        {
            None = -1,
            SoldierType0 = 0,//步兵
            SoldierType1 = 1,//骑兵
            SoldierType2 = 2,//器械
            InArmy       = 3,//出征部队
            NoArmy       = 4,//未出征部队
            /// <summary>
            /// 99 sits apart from the contiguous -1 to 4 values, so a range check over the unit
            /// kinds will not include it; it must be tested for by value.
            /// </summary>
            AllSolierType = 99,  //部队类型99 就patch所有部队类型
            
        }
        /// <summary>
        /// Clone copies objIndex but not obtainWeight, so a cloned general has an obtainWeight of
        /// 0.
        /// </summary>
        public float obtainWeight;
        public int objIndex;

        public string strID;
        public string strScript;
        /// <summary>
        /// strName is set by neither constructor nor Clone, so it stays null on new and cloned
        /// generals until assigned elsewhere.
        /// </summary>
        public string strName;
        public Service.HeroManager.Card_Type nCardType;
        public int nCharacterSuitID;
        /// <summary>
        /// The HeroInfo constructor fills this through API.Tools.DeepCopy, while Clone assigns the
        /// same array reference to the copy, so a clone and its source share one array.
        /// </summary>
        public int[] nChangeType;
        public int nGrowthAddID;

        public int nColor;
        public string strFormationID;
        /// <summary>
        /// Neither constructor creates this list or nLegalPoints, so both are null until assigned;
        /// Clone hands the copy the same list objects, and adding to one shows up in the other.
        /// </summary>
        public List<int> nBondID;
        public float fAtk;
        public float fDef;
        public float fDevelopInit;
        public int nPolicyInit;

        public float fCostInit;

        public string strSkill;

        public int nBuyCost;

        public int nColSoldierType;

        public int nLegalTree;
        public int nLegalTreeType;
        public List<int> nLegalPoints;
        public string strUID;
        public string strPicID;
        public string strArmyID;
        public int nArmyIndex;

        public int nCurSoldiers;
        public int nMaxSoldiers;
        public int nLevel;
        public int nWaked;

        public long lExp;
        public long lMaxExp;
        public float nStamina;
        public int nMaxStamina;
        public bool bFlag;
        public int nStage;
        public long lRecruitTime;
        public long lHurtTime;
        public long lTiredToTime;

        public string strCityUID;
        public string strBornCityUID;

        public string strWakedSkill;
        public int skillLevel;
        public int nSoldier;
        public int nSoldierLvType;
        public long lRecruitEndTime;


        //武将属性
        public float Attack;
        public float Defense;
        public float Policy;
        public float Develop;

        //装备属性
        public float AtkInit;
        public float AtkAdd;
        public float AtkMul;

        public float DefInit;
        public float DefAdd;
        public float DefMul;

        public float PolicyInit;
        public float PolicyAdd;

        public float DevelopInit;
        public float DevelopAdd;
        //普通攻击
        public float SubAttack;
        public float SubAttackInit;
        public float SubAttackAdd;
        //普通防御
        public float SubDef;
        public float SubDefInit;
        public float SubDefAdd;
       
        //命中
        public float SubHit;
        public float SubHitInit;
        public float SubHitMul;
        public float SubHitAdd;
        //闪避
        public float SubDodge;
        public float SubDodgeInit;
        public float SubDodgeAdd;
        public float SubDodgeMul;
       
        //暴击
        public float SubCrit;
        public float SubCritInit;
        public float SubCritAdd;
        public float SubCritMul;
        //暴击伤害
        public float SubCritDamage;
        public float SubCritDamageInit;
        public float SubCritDamageAdd;
        public float SubCritDamageMul;
        //暴击防御
        public float SubCritDef;
        public float SubCritDefInit;
        public float SubCritDefAdd;
        public float SubCritDefMul;

        public float AtkResAdd;
        public float DefResAdd;
        public float DevelopResAdd;
        public float PolicyResAdd;


        public ShowCardsType mShowCardType = ShowCardsType.None;

        //最高任务保护 0可以上阵移动到城市 1 只能触发补兵给部队
        public int ProtectState;

        /// <summary>
        /// The HeroInfo constructor sets Cost from info.CostInit but leaves fCostInit at 0; Clone
        /// copies both.
        /// </summary>
        public float Cost;         //带兵上限
        public int TalentPoint;    //可用天赋点
        public int AllTalentPoint; //所有天赋点
        
        //攻城
        public float SiegeRatio;     //攻击值攻城
        public float SiegeRatioInit; //初始
        public float SiegeRatioMul;  //百分比
        public float SiegeRatioMul2; //武将抗攻城御敌

        public bool InGeneralData;
        
        /// <summary>
        /// The HeroInfo constructor sets this from its bHandBook parameter, which defaults to true.
        /// </summary>
        public bool InHandBook;

        /// <summary>
        /// pubPercent and nAmount are not copied by Clone.
        /// </summary>
        public float pubPercent;

        public int nAmount;
        
        //==================== 百官 ==========================
        public HeroAssistDef.AssistJobType AssistJob;
        public HeroAssistDef.SumState SumState;  //官员状态
        public HeroAssistDef.OfficerType CurOfficer;
        public int CurEventID;
        public long EndEventTime;
        public int AJLevel = 0;    //武将文官等级
        public long AJExp = 0;     //武将文官经验
        public string AJGiftInfo;  //奇遇
        public int AJAddAJExp;     //奖励官职经验
        public int AJAddHeroExp;   //奖励武将经验
        public int AJAddCityStable;//奖励城市稳固
        public int AJAddCityBoom;  //奖励城市繁荣
        public AJStateEnum AJState = AJStateEnum.AJS_NONE; //当前奇遇状态

        //突破
        public int BreachLevel = 0;

        public string AJEndInfo;

        /// <summary>
        /// Parses strFormationID again on every get, using a comma as the separator, so callers
        /// that loop over it should keep the returned array rather than read the property each
        /// time.
        /// </summary>
        public int[] nFormationIDArr
        {
            get
            {
                return API.Tools.ParseIntArray(strFormationID, ',');
            }
        }

        /// <summary>
        /// True only when nStage is below 5 and the material service holds at least one material
        /// card for strID. For example, stage 4 with 2 cards gives true; stage 5 gives false
        /// however many cards exist. It also gives false when the service is not registered.
        /// </summary>
        public bool CanPromote
        {
            get
            {
                MaterialInfoService srv = API.DataService.Get<MaterialInfoService>();
                if (srv != null)
                {
                    return (nStage < 5) && (srv.GetMaterialCardCount(strID) > 0);
                }
                return false;
            }
        }

        public General()
        {

        }

        /// <summary>
        /// A null info returns at once and leaves every field at its default, so the result is the
        /// same as the parameterless constructor except that InHandBook stays false.
        /// </summary>
        public General(HeroInfo info, bool bHandBook = true, int nLevel = 1, int soldierLvType = 0)
        {
            if (info == null)
                return;

            // The picture comes from the item service, not from info; if no entry matches info.ID,
            // strPicID stays null while every other field is still filled.
            DSuperItemInfo heroBaseInfo = DSerMgr.Ins.SuperItemSer.GetHeroInfoByHeroId(info.ID);
            InHandBook = bHandBook;
            if (heroBaseInfo != null)
            {
                strPicID = heroBaseInfo.ImgBg;
            }

            strID = info.ID;
            nCharacterSuitID = info.CharacterSuitID;
            // The parameter shadows the field of the same name, so this. is needed; without it the
            // parameter would assign itself and the field would stay 0.
            this.nLevel = nLevel;
            nCurSoldiers = 0;
            // 0 means use the record's own level type, so a caller cannot force type 0 over a
            // non-zero value in info. For example, soldierLvType 2 gives 2; 0 with
            // info.SoldierLvType 3 gives 3.
            if (soldierLvType != 0)
            {
                nSoldierLvType = soldierLvType;
            }
            else
            {
                nSoldierLvType = info.SoldierLvType;
            }
            nColor = info.Color;
            Cost = info.CostInit;
            nGrowthAddID = info.GrowthAddID;
            Attack = info.AtkInit;
            Defense = info.DefInit;
            Develop = info.DevelopInit;
            Policy = info.PolicyInit;

            strFormationID = info.FormationID;

            nChangeType = API.Tools.DeepCopy(info.ChangeType);

            nColSoldierType = info.ColSoldierType;

            strSkill = info.Skill;

            // nSoldier and nColSoldierType both start from info.ColSoldierType, so they hold the
            // same value until one is changed.
            nSoldier = info.ColSoldierType;
            // ItemType is cast without a range check, so a value with no matching Card_Type member
            // is stored as a bare number.
            nCardType = (Service.HeroManager.Card_Type)info.ItemType;

            
          
        }

        ~General()
        {

        }

        /// <summary>
        /// Builds the copy with the parameterless constructor plus an object initializer, so any
        /// field not listed keeps that constructor's default. Value fields become independent, but
        /// the arrays and lists (nChangeType, nBondID, nLegalPoints) are shared by reference with
        /// the source.
        /// </summary>
        public General Clone()
        {
            General general = new General()
            {
                objIndex = this.objIndex,
                AllTalentPoint = this.AllTalentPoint,
                Attack = this.Attack,
                bFlag = this.bFlag,
                Cost = this.Cost,
                Defense = this.Defense,
                Develop = this.Develop,
                fAtk = this.fAtk,
                fCostInit = this.fCostInit,
                fDef = this.fDef,
                fDevelopInit = this.fDevelopInit,
                InGeneralData = this.InGeneralData,
                InHandBook = this.InHandBook,
                lExp = this.lExp,
                lHurtTime = this.lHurtTime,
                lMaxExp = this.lMaxExp,
                lRecruitEndTime = this.lRecruitEndTime,
                lRecruitTime = this.lRecruitTime,
                lTiredToTime = this.lTiredToTime,
                nArmyIndex = this.nArmyIndex,
                nBondID = this.nBondID,
                nBuyCost = this.nBuyCost,
                nCardType = this.nCardType,
                nChangeType = this.nChangeType,
                nCharacterSuitID = this.nCharacterSuitID,
                nColor = this.nColor,
                nColSoldierType = this.nColSoldierType,
                nCurSoldiers = this.nCurSoldiers,
                nGrowthAddID = this.nGrowthAddID,
                nLegalPoints = this.nLegalPoints,
                nLegalTree = this.nLegalTree,
                nLegalTreeType = this.nLegalTreeType,
                nLevel = this.nLevel,
                nMaxSoldiers = this.nMaxSoldiers,
                nMaxStamina = this.nMaxStamina,
                nPolicyInit = this.nPolicyInit,
                nSoldier = this.nSoldier,
                nSoldierLvType = this.nSoldierLvType,
                nStage = this.nStage,
                nStamina = this.nStamina,
                nWaked = this.nWaked,
                Policy = this.Policy,
                ProtectState = this.ProtectState,
                skillLevel = this.skillLevel,
                strArmyID = this.strArmyID,
                strBornCityUID = this.strBornCityUID,
                strCityUID = this.strCityUID,
                strFormationID = this.strFormationID,
                strID = this.strID,
                strPicID = this.strPicID,
                strScript = this.strScript,
                strSkill = this.strSkill,
                strUID = this.strUID,
                strWakedSkill = this.strWakedSkill,
                TalentPoint = this.TalentPoint,
                SiegeRatio = this.SiegeRatio,
                SiegeRatioInit = this.SiegeRatioInit,
                SiegeRatioMul = this.SiegeRatioMul,
                SiegeRatioMul2 = this.SiegeRatioMul2,
                AtkInit = this.AtkInit,
                AtkAdd = this.AtkAdd,
                AtkMul = this.AtkMul,
                DefInit = this.DefInit,
                DefAdd = this.DefAdd,
                DefMul = this.DefMul,
                PolicyInit = this.PolicyInit,
                PolicyAdd = this.PolicyAdd,
                DevelopInit = this.DevelopInit,
                DevelopAdd = this.DevelopAdd,
                SubAttack = this.SubAttack,
                SubAttackInit = this.SubAttackInit,
                SubAttackAdd = this.SubAttackAdd,
                SubDef = this.SubDef,
                SubDefInit = this.SubDefInit,
                SubDefAdd = this.SubDefAdd,
                SubHit = this.SubHit,
                SubHitInit = this.SubHitInit,
                SubHitMul = this.SubHitMul,
                SubHitAdd = this.SubHitAdd,
                SubDodge = this.SubDodge,
                SubDodgeInit = this.SubDodgeInit,
                SubDodgeAdd = this.SubDodgeAdd,
                SubDodgeMul = this.SubDodgeMul,
                SubCrit = this.SubCrit,
                SubCritInit = this.SubCritInit,
                SubCritAdd = this.SubCritAdd,
                SubCritMul = this.SubCritMul,
                AtkResAdd = this.AtkResAdd,
                DefResAdd = this.DefResAdd,
                DevelopResAdd = this.DevelopResAdd,
                PolicyResAdd = this.PolicyResAdd,

                AJLevel = this.AJLevel,
                AJExp = this.AJExp,
                AssistJob = this.AssistJob,
                SumState = this.SumState,
                CurOfficer = this.CurOfficer,
                CurEventID = this.CurEventID,
                EndEventTime = this.EndEventTime,
                AJEndInfo = this.AJEndInfo,
                AJState = this.AJState,
                AJGiftInfo = this.AJGiftInfo,
                AJAddAJExp = this.AJAddAJExp,
                AJAddHeroExp = this.AJAddHeroExp,
                AJAddCityStable = this.AJAddCityStable,
                AJAddCityBoom = this.AJAddCityBoom,
                BreachLevel = this.BreachLevel,
                
            };
            return general;
        }
    }
}
