/*
 * Serves as a single shared helper for hero cards and the items around them. It looks up rows in
 * the hero configuration by id or suit to map hero cards to their upgrade and evolution materials,
 * and it builds display names, descriptions and star widgets from those rows. It also sums bond,
 * stage and growth bonuses and supplies comparers for sorting generals. It decides whether a card
 * can still be obtained, and on that basis builds drop-rate lists and checks evolution costs. The
 * remaining methods build NPC armies from army config and evaluate the assist-job and singularity
 * conditions of an army. Nearly every method fetches its serializers and data services at call
 * time and returns null, an empty value, false or zero when one is missing. The nested condition
 * classes compute their results inside their constructors.
 */
using System;
using System.Collections.Generic;
using Civilization;
using Civilization.GameLogic.Model;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Helpers;
using Civilization.Lanuch.Serializer;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Core.Helpers;
using Civilization.GameLogic.Define;
using AssistJobType = Civilization.GameLogic.Define.HeroAssistDef.AssistJobType;


namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// Holds no game state of its own, only the lazily created instance and one cached service
    /// reference. Configuration comes from API.Serial and player data from API.DataService on each
    /// call, so a result reflects whatever those sources hold at the moment of the call.
    /// </summary>
    public class HeroManager
    {
        /// <summary>
        /// The single instance, created by the first read of Instance and reused afterwards.
        /// </summary>
        private static HeroManager _instance;
        /// <summary>
        /// Backing field for thisGenInfoSvr; it stays null until a lookup succeeds.
        /// </summary>
        private GeneralInfoService _genInfoSvr;

        /// <summary>
        /// Private, so the only way to reach the class is the Instance property.
        /// </summary>
        private HeroManager()
        {
        }

        /// <summary>
        /// Creates the manager on its first read and returns the same object on every later read.
        /// </summary>
        public static HeroManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new HeroManager();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Caches GeneralInfoService after the first non-null lookup. A null lookup is not stored,
        /// so the next access tries again. Only GetHeroCardOrUpCard reads this property; the other
        /// methods fetch GeneralInfoService themselves on each call.
        /// </summary>
        private GeneralInfoService thisGenInfoSvr
        {
            get
            {
                if (_genInfoSvr == null)
                {
                    _genInfoSvr = API.DataService.Get<GeneralInfoService>();
                }
                return _genInfoSvr;
            }
        }

        ~HeroManager()
        {
            Clear();
        }

        public void Clear()
        {
        }

        /// <summary>
        /// Hero filter values: a colour entry below Color3 means every colour, and All, the same
        /// number as General.SoldierType.AllSolierType, means every soldier type.
        /// </summary>
        public enum Hero_Color_Filter
        {
            Color3 = 3,
            All = 99,
        }

        // 卡牌类型
        public enum Card_Type
        {
            /// <summary>
            /// Each value is compared against HeroInfo.ItemType cast to int, so the numbers must
            /// match the item types stored in the hero configuration rows. A type the switch
            /// statements below do not list falls to their default handling.
            /// </summary>
            RSC = -1,
            HeroCard = 0, // 武将   
            HeroUp = 1, // 武将升级卡   
            SkillUp = 2, // 技能升级卡   
            SoldierUp = 3, // 兵种升级卡   
            HeroExpUp = 4, // 经验卡  
            Resource = 5, // 资源卡 
            Lottery = 6, // 藏宝图 
            BuildSpeedUPCard = 7, // 加速卡 
            PayCard = 8,   // 充值卡
            OuterSkin = 9, //外形帽纱衣马等
            WorldLottery = 10,  // 招募卷
            HeadFrame = 11,     //头像框
            Medal = 12,     // 勋章
            EvolveCard = 13, //进化卡
            Fragment = 14, // 武将碎片
            HeroPacket = 15, //门客礼盒
            HeroEvoPacket = 16, //门客进化礼盒
            HeroTraining = 17, //门客特训
            RefreshCard = 18, //免战牌
            Scroll = 19, //卷轴
            ITEMTYPE_GUILD_ORDER = 20, // 联盟令，骏马
            TalentBook = 21,    // 天赋道具
            RandomArmCard = 22, // 随机小兵
            ITEMTYPE_TALENT_BOOK_LOTTERY = 23, // 天赋道具抽奖券
            ITEMTYPE_PHOTO = 25, // 头像
            ITEMTYPE_GIFTBAG = 26,      // 付费礼包
            ITEMTYPE_STYPE_FRAGMENT = 27,       // 进阶碎片
            ITEMTYPE_5STAR_ADVANCE_FRAGMENT = 28,
            ITEMTYPE_SUPERCARD_ADVANCE_FRAGMENT = 29,
            ITEMTYPE_HERO_FRAGMENT = 30,        //武将碎片类型,扩展模型的升级卡配置不会有使用
            ITEMTYPE_5STAR_TALENT_FRAGMENT = 31,    // 5星武将天赋碎片
            ITEMTYPE_COMMON_FRAGMENT = 32,      // 武将未知碎片(兜底掉落用)
            ITEMTYPE_BOAT_STYLE = 33,           // 坐骑外形
            /// <summary>
            /// Has no explicit value, so it takes 34, one more than ITEMTYPE_BOAT_STYLE. Adding a
            /// member directly above it would change its number.
            /// </summary>
            ITEMTYPE_HERO_EVOLUTION_FRAGMENT,       // 进化碎片类型,扩展模型的升级卡配置不会有使用
            ITEMTYPE_MARCH_STYLE = 35,      // 行军外形
            ITEMTYPE_EQUIPMENT = 36,       //装备	//扩展模型的升级卡配置不会有使用
            ITEMTYPE_TALENT_FRAGMENT = 37,       //天赋碎片	//扩展模型的升级卡配置不会有使用
            ITEMTYPE_FRUIT = 38,    // 酒
            ITEMTYPE_EQUIPMENT_COMPOSE = 39, // 装备强化消耗材料
            ITEMTYPE_MEDAL = 40,     // 勋章
            ITEMTYPE_HERO_SKIN = 41, //技能皮肤
            ITEMTYPE_PAYCARD_EXP = 42,// 装备宝箱
            ITEMTYPE_NOTUSE = 1000, //在客户端使用

            Max = 9999
        };

        #region 武将是否可被获得

        // 武将是否可被获得
        public bool HeroCanbeGot(string strHeroId)
        {
            // Starts as false and stays false when GeneralInfoService is unavailable.
            bool bCanbeGot = false;
            GeneralInfoService dataSvr = API.DataService.Get<GeneralInfoService>();

            
            if (dataSvr != null)
        {
                // A non-null general means the player already owns this config id, so the else
                // branch counts the stars still missing instead of checking ownership.
                General general = dataSvr.GetGeneralByCfg(strHeroId);
                if (general == null)
                {
                    
                    // Not owned: the hero is obtainable only when HasGenOrOrEvoByID, called with
                    // these flag values, finds nothing for the id.
                    if (!dataSvr.HasGenOrOrEvoByID(strHeroId, ref general, true, true, false, false))
                    {
                        bCanbeGot = true;
                    }
            }
            else
            {
                        // Stars left are the colour minus stars already covered by stage and held
                        // upgrade cards. For example, colour 5 with stage 2 and one upgrade card
                        // gives 5 - 3 = 2, so the hero can still be got. At zero or below it
                        // cannot.
                        int nStarCount = general.nColor - Instance.GetHeroUpAndStageCount(strHeroId);
                if (nStarCount > 0)
                {
                    bCanbeGot = true;
                }
            }
                }
                return bCanbeGot;
            }
        #endregion

        #region 获取提升星数
        /// <summary>
        /// Adds the owned general's current stage (zero when the general is not owned or the
        /// service is missing) to the number of upgrade cards held for the same suit. CanObtainCard
        /// and HeroCanbeGot subtract this sum from the colour.
        /// </summary>
        public int GetHeroUpAndStageCount(string strHeroId)
        {
            GeneralInfoService genInfoSvr = API.DataService.Get<GeneralInfoService>();
            int nHeroUpCardCount = GetHeroUpCardCount(strHeroId);
            int nHeroStage = 0;
            if (genInfoSvr != null)
        {
                General general = genInfoSvr.GetGeneralByCfg(strHeroId);
                if (general != null)
                {
                    nHeroStage = general.nStage;
            }
        }

            return (nHeroStage + nHeroUpCardCount);
            }
        #endregion

        /// <summary>
        /// Counts held upgrade cards. It finds the suit's HeroUp row and asks MaterialInfoService
        /// for its card count, and returns 0 when either is missing.
        /// </summary>
        public int GetHeroUpCardCount(string strHeroId)
        {
            Lanuch.Serializer.HeroInfo heroInfo = GetHeroUpMatByHeroId(strHeroId);
            MaterialInfoService materialSvr = API.DataService.Get<MaterialInfoService>();
            if (materialSvr != null && heroInfo != null)
            {
                return materialSvr.GetMaterialCardCount(heroInfo.ID);
            }
            return 0;
        }

        #region 获取将牌及升将牌数据信息
        /// <summary>
        /// Reads the id's row, gathers every row with the same CharacterSuitID, and returns the
        /// first HeroUp row in table order. Any member of the suit works as input, including the
        /// upgrade card itself. Returns null when the id is unknown or the suit has no HeroUp row.
        /// </summary>
        public Lanuch.Serializer.HeroInfo GetHeroUpMatByHeroId(string strHeroId)
        {
            var data = GetHeroInfoByHeroId(strHeroId);
            if (data != null)
            {
                var ary = GetHeroInfoBySuitID(data.CharacterSuitID);
                for (int i = 0; i < ary.Count; i++)
                {
                    if (ary[i].ItemType == (int)Card_Type.HeroUp)
                    {
                        return ary[i];
                    }
                }
                return null;
            }
            return null;
        }
        /// <summary>
        /// Same search as GetHeroUpMatByHeroId but starts from a suit id. A suit id of zero counts
        /// as no suit and returns null without scanning.
        /// </summary>
        public Lanuch.Serializer.HeroInfo GetHeroUpMatByHeroSuitid(int strHeroSuitID)
        {
            if (strHeroSuitID != 0)
            {
                var ary = GetHeroInfoBySuitID(strHeroSuitID);
                for (int i = 0; i < ary.Count; i++)
                {
                    if (ary[i].ItemType == (int)Card_Type.HeroUp)
                    {
                        return ary[i];
                    }
                }
                return null;
            }
            return null;
        }
        /// <summary>
        /// Returns the first HeroCard row in the same suit as the given id. An upgrade card id
        /// therefore yields its hero card, and a hero card id yields the first HeroCard row of its
        /// suit.
        /// </summary>
        public Lanuch.Serializer.HeroInfo GetHeroInfoByHeroUpMatId(string strHeroId)
        {
            Lanuch.Serializer.HeroInfo info = GetHeroInfoByHeroId(strHeroId);
            if (info != null)
        {
                List<Lanuch.Serializer.HeroInfo> heros = GetHeroInfoBySuitID(info.CharacterSuitID);
                for (int i = 0; i < heros.Count; i++)
                {
                    if (heros[i].ItemType == (int)Card_Type.HeroCard)
                    {
                        return heros[i];
                    }
                }
                return null;
            }
            return null;
        }
        /// <summary>
        /// Maps a material id to the hero card row it belongs to. An EvolveCard maps to the row of
        /// the hero its evolution produces. A HeroUp card maps to the hero card of its suit, read
        /// again by id. A HeroCard maps to itself. Every other type, and any failed lookup, gives
        /// null.
        /// </summary>
        public Lanuch.Serializer.HeroInfo GetHeroInfoByMatId(string strHeroId)
        {
            Lanuch.Serializer.HeroInfo info = GetHeroInfoByHeroId(strHeroId);
            if (info != null)
        {
                switch ((Card_Type)info.ItemType)
            {
                    case Card_Type.EvolveCard:
                        // Finds the evolution entry whose consumed card is this id; its NewHeroID
                        // names the resulting hero.
                        DHeroEvoInfo evoInfo = DSerMgr.Ins.GetEvoInfoByConsumeID(strHeroId);
                        if (evoInfo != null)
                    {
                            return GetHeroInfoByHeroId(evoInfo.NewHeroID);
                    }
                        break;
                    case Card_Type.HeroUp:
                        HeroInfo heroInfo = HeroManager.Instance.GetHeroInfoByHeroUpMatId(strHeroId);
                        if (heroInfo != null)
                    {
                            return GetHeroInfoByHeroId(heroInfo.ID);
                    }
                    break;
                case Card_Type.HeroCard:
                        return info;
            }
        }
            return null;
        }
        /// <summary>
        /// Linear scan of the whole hero table for the first SoldierUp row with the requested
        /// SoldierLvType; null when none matches or the table is not loaded.
        /// </summary>
        public Lanuch.Serializer.HeroInfo GetSoldierUnlockMat(int soldierLvType)
        {
            HeroSerializer heroSer = API.Serial.GetSerializer<HeroSerializer>();
            if (heroSer != null)
        {
                HeroInfo[] heroCards = heroSer.mHeros;
                if (heroCards != null)
            {
                    for (int i = 0; i < heroCards.Length; i++)
                {
                        if (heroCards[i].ItemType == (int)Card_Type.SoldierUp && heroCards[i].SoldierLvType == soldierLvType)
                    {
                            return heroCards[i];
                        }
                    }
                }
        }
            return null;
        }
        public Lanuch.Serializer.HeroInfo GetSkillUpMatByColor(int heroColor)
        {
            // Colours above 5 are clamped, so a colour-6 hero asks for the colour-5 skill upgrade
            // card.
            if (heroColor > 5)
            {
                heroColor = 5;
            }
            HeroSerializer heroSer = API.Serial.GetSerializer<HeroSerializer>();
            if (heroSer != null)
        {
                HeroInfo[] heroCards = heroSer.mHeros;
                if (heroCards != null)
            {
                    for (int i = 0; i < heroCards.Length; i++)
                {
                        if (heroCards[i].ItemType == (int)Card_Type.SkillUp && heroCards[i].Color == heroColor)
                    {
                            return heroCards[i];
                        }
                    }
                }
        }
            return null;
        }
        /// <summary>
        /// Always returns a list, empty when the serializer or table is missing or nothing matches,
        /// so callers iterate without a null check. Rows keep their table order, which the
        /// first-match searches above rely on.
        /// </summary>
        public List<Lanuch.Serializer.HeroInfo> GetHeroInfoBySuitID(int suitId)
        {
            List<Lanuch.Serializer.HeroInfo> resultHeroInfo = new List<Lanuch.Serializer.HeroInfo>();
            HeroSerializer heroSer = API.Serial.GetSerializer<HeroSerializer>();
            if (heroSer != null)
        {
                HeroInfo[] heroCards = heroSer.mHeros;
                if (heroCards != null)
            {
                    for (int i = 0; i < heroCards.Length; i++)
                {
                        if (heroCards[i].CharacterSuitID == suitId)
                    {
                            resultHeroInfo.Add(heroCards[i]);
                        }
                    }
                }
        }
            return resultHeroInfo;
        }

        /// <summary>
        /// Thin wrapper that returns null when the hero serializer is not available.
        /// </summary>
        public Lanuch.Serializer.HeroInfo GetHeroInfoByHeroId(string strHeroId)
        {
            HeroSerializer heroSer = API.Serial.GetSerializer<HeroSerializer>();
            if (heroSer != null)
        {
                return heroSer.GetHeroInfoByHeroId(strHeroId);
        }
            return null;
        }
        #endregion

        #region 获取卡牌名称
        /// <summary>
        /// Builds the display name for a card id. HeroUp and EvolveCard names get a suffix whose
        /// text key depends on an evolution stage: stage 2 and stage 1 each have their own key, and
        /// any other stage uses the default key. Fragment types give an empty string, and all other
        /// types give the plain localized name. Returns empty when the hero serializer or
        /// DSerMgr.Ins is missing.
        /// </summary>
        public string GetCardName(string strID)
        {
            HeroSerializer heroSer = API.Serial.GetSerializer<HeroSerializer>();
            if (heroSer != null && DSerMgr.Ins != null)
            {
                HeroInfo info = heroSer.GetHeroInfoByHeroId(strID);
                if (null != info)
                {
                    string strName = string.Empty;
                    switch ((Card_Type)info.ItemType)
                    {
                        case Card_Type.HeroUp:
                            // The stage is read from the first HeroUp row of this card's suit,
                            // found again by suit id. If no such row exists the name stays empty.
                            HeroInfo heroOrigin = Instance.GetHeroUpMatByHeroSuitid(info.CharacterSuitID);
                            if (heroOrigin != null)
                            {
                                // This first assignment is always replaced by one of the switch
                                // branches below.
                                string strEvo = API.Text.GetNameString("Upgrade3001");
                                int nEvoStage = DSerMgr.Ins.GetHeroEvoStage(heroOrigin.ID);
                                switch (nEvoStage)
                                {
                                    case 2:
                                        strEvo = API.Text.GetNameString("Upgrade87025");
                                        break;
                                    case 1:
                                        strEvo = API.Text.GetNameString("Upgrade7025");
                                        break;
                                    default:
                                        strEvo = API.Text.GetNameString("Upgrade3001");
                                        break;
                                }
                                strName = API.StringHelper.StringBuilder(API.Text.GetNameString(info.Name), strEvo);
                            }
            break;
                        case Card_Type.EvolveCard:
                            // For evolution cards the stage comes from the hero the evolution
                            // produces. A missing evolution entry or hero row leaves the name
                            // empty.
                            DHeroEvoInfo evoInfo = DSerMgr.Ins.GetEvoInfoByConsumeID(info.ID);
                            if (evoInfo != null)
                            {
                                Lanuch.Serializer.HeroInfo heroInfo = GetHeroInfoByHeroId(evoInfo.NewHeroID);
                                if (heroInfo != null)
                                {
                                    string strEvo = API.Text.GetNameString("Upgrade3001");
                                    int nEvoStage = DSerMgr.Ins.GetHeroEvoStage(heroInfo.ID);
                                    switch (nEvoStage)
                                    {
                                        case 2:
                                            strEvo = API.Text.GetNameString("Upgrade87025");
                                            break;
                                        case 1:
                                            strEvo = API.Text.GetNameString("Upgrade7025");
                                            break;
                                        default:
                                            strEvo = API.Text.GetNameString("Upgrade3001");
                                            break;
                                    }
                                    strName = API.StringHelper.StringBuilder(API.Text.GetNameString(info.Name), strEvo);
                                }
                            }
                            break;
                        // Both fragment types break with strName still empty, so callers get an
                        // empty name for them.
                        case Card_Type.ITEMTYPE_HERO_FRAGMENT:
                        case Card_Type.ITEMTYPE_HERO_EVOLUTION_FRAGMENT:
                            break;
                        default:
                            strName = API.Text.GetNameString(info.Name);
                            break;

                    }
                    return strName;
                }
            }
            return string.Empty;
        }
        /// <summary>
        /// Looks the id up and defers to the HeroInfo overload. When the row is not found it
        /// returns empty and leaves heroSuitName unchanged.
        /// </summary>
        public string GetEvoCardName(string strID,ref string heroSuitName)
        {
            HeroSerializer heroSer = API.Serial.GetSerializer<HeroSerializer>();
            if (heroSer != null)
            {
                HeroInfo info = heroSer.GetHeroInfoByHeroId(strID);
                if (null != info)
                {
                    return GetEvoCardName(info, ref heroSuitName);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Writes the same string to heroSuitName and the return value. HeroUp joins the name text
        /// with the text looked up by its own ID, EvolveCard uses only the text for its ID, and
        /// every other type uses the name text. heroInfo must not be null, since ItemType is read
        /// without a check.
        /// </summary>
        public string GetEvoCardName(HeroInfo heroInfo, ref string heroSuitName)
        {
            string strName = string.Empty;
            if (heroInfo.ItemType == (int)Card_Type.HeroUp)
        {
                heroSuitName = strName = API.StringHelper.StringBuilder(API.Text.GetNameString(heroInfo.Name), API.Text.GetNameString(heroInfo.ID));
            }
            else if (heroInfo.ItemType == (int)Card_Type.EvolveCard)
            {
                heroSuitName = strName = API.Text.GetNameString(heroInfo.ID);
            }
            else
            {
                heroSuitName = strName = API.Text.GetNameString(heroInfo.Name);
            }
            return strName;
        }
        #endregion

        /// <summary>
        /// Resets all four outputs to zero and then adds the flat bonuses of every bond pack. For
        /// example, packs with AtkAdd 5 and 8 give atkAdd 13. The parameter order is atk, develop,
        /// def, policy, unlike GetAddProp, which takes atk, def, develop, politics.
        /// </summary>
        public void GetBondProp(string strGeneralID, ref float atkAdd, ref float developAdd, ref float defAdd, ref float policyAdd)
        {
            atkAdd = 0;
            developAdd = 0;
            defAdd = 0;
            policyAdd = 0;
            List<HeroPropPackInfo> propList = GetBondProp(strGeneralID);
            for (int i = 0; i < propList.Count; ++i)
            {
                atkAdd += propList[i].AtkAdd;
                developAdd += propList[i].DevelopAdd;
                defAdd += propList[i].DefAdd;
                policyAdd += propList[i].PolicyAdd;
            }
        }

        /// <summary>
        /// Computes each stat's bonus with level growth removed. The outputs are left unchanged
        /// when the general is null or the growth pack cannot be found.
        /// </summary>
        public void GetAddProp(General general, ref float atkAddResult, ref float defAddResult, ref float developAddResult, ref float politicsAddResult)
        {
            if (general == null)
            {
                return;
            }

            HeroPropPackSerializer ppSer = API.Serial.GetSerializer<HeroPropPackSerializer>();
            if (ppSer != null)
            {
                HeroPropPackInfo ppInfo = ppSer.GetPackInfo(general.nGrowthAddID);
                if (ppInfo != null)
                {
                    // Attack first takes the floor of the scaled base plus the flat add, and then
                    // removes growth for every level above 1. For example, AtkInit 200, AtkMul
                    // 15000 and AtkAdd 10 give floor(300 + 10) = 310; at level 5 with a pack
                    // AtkAdd of 12 the result is ceil(310 - 48) = 262.
                    atkAddResult = Mathf.FloorToInt(general.AtkInit * general.AtkMul / 10000.0f + general.AtkAdd);
                    atkAddResult = Mathf.CeilToInt(atkAddResult - (general.nLevel <= 1 ? 0 : ppInfo.AtkAdd * (general.nLevel - 1)));

                    defAddResult = Mathf.FloorToInt(general.DefInit * general.DefMul / 10000.0f + general.DefAdd);
                    defAddResult = Mathf.CeilToInt(defAddResult - (general.nLevel <= 1 ? 0 : ppInfo.DefAdd * (general.nLevel - 1)));

                    // Develop and politics have no init-times-multiplier part, only the general's
                    // flat add before the same growth subtraction.
                    developAddResult = Mathf.FloorToInt(general.DevelopAdd);
                    developAddResult = Mathf.CeilToInt(developAddResult - (general.nLevel <= 1 ? 0 : ppInfo.DevelopAdd * (general.nLevel - 1)));

                    politicsAddResult = Mathf.FloorToInt(general.PolicyAdd);
                    politicsAddResult = Mathf.CeilToInt(politicsAddResult - (general.nLevel <= 1 ? 0 : ppInfo.PolicyAdd * (general.nLevel - 1)));
                }
            }
        }

        /// <summary>
        /// Used for evolved heroes: the bond sums from GetBondProp plus the general's own Res adds
        /// for each stat. A null general leaves the outputs unchanged.
        /// </summary>
        public void GetEvoHeroAddProp(General general, ref float atkAddResult, ref float defAddResult, ref float developAddResult, ref float politicsAddResult)
        {
            if (general == null)
            {
                return;
            }

            float atkAdd = 0f;
            float developAdd = 0f;
            float defAdd = 0f;
            float politicsAdd = 0f;
            GetBondProp(general.strID, ref atkAdd, ref developAdd, ref defAdd, ref politicsAdd);
            atkAddResult = atkAdd + general.AtkResAdd;
            defAddResult = defAdd + general.DefResAdd;
            developAddResult = developAdd + general.DevelopResAdd;
            politicsAddResult = politicsAdd + general.PolicyResAdd;
        }


        #region 计算羁绊加成值
        /// <summary>
        /// Collects one property pack for each bond the general has recorded. It returns an empty
        /// list, never null, when a service or serializer is missing or no bond record exists.
        /// </summary>
        public List<HeroPropPackInfo> GetBondProp(string strGeneralID)
        {
            List<HeroPropPackInfo> resultProps = new List<HeroPropPackInfo>();
            HeroBondDataService bondDataSvr = API.DataService.Get<HeroBondDataService>();
            HeroSerializer heroSer = API.Serial.GetSerializer<HeroSerializer>();
            HeroPropPackSerializer packSer = API.Serial.GetSerializer<HeroPropPackSerializer>();
            if (packSer == null || heroSer == null || bondDataSvr == null)
            {
                return resultProps;
            }

            HeroBondRecord bondRecoed = bondDataSvr.GetBondRecord(strGeneralID);
            if (bondRecoed == null || bondRecoed.Data == null)
            {
                return resultProps;
            }

            HeroBondRecordInfo curInfo = null;
            for (int i = 0; i < bondRecoed.Data.Count; ++i)
            {
                curInfo = bondRecoed.Data[i];
                if (curInfo == null)
                {
                    continue;
                }

                // Each record entry's bond id and bond level select a level config, and its PackID
                // names the pack. Entries whose config or pack is missing are skipped, so the list
                // can be shorter than the record.
                DHeroBondLevelInfo narows = GetHeroBondConfig(curInfo.BondID, curInfo.BondLv);
                if (narows != null)
                {
                    int nPackId = narows.PackID;
                    HeroPropPackInfo packInfo = packSer.GetProppackInfoById(nPackId);
                    if (packInfo != null)
                    {
                        resultProps.Add(packInfo);
                    }
                }

            }

            return resultProps;
        }
        #endregion

        #region HeroBond Config 操作
        /// <summary>
        /// Returns the bond level row for the id and level, or null when the XML serializer is not
        /// loaded or the row does not exist. bondLv defaults to the first level.
        /// </summary>
        public DHeroBondLevelInfo GetHeroBondConfig(int bondId, int bondLv = 1)
        {
            DHeroBondLevelSer heroBondSer = API.Serial.GetXmlSerializer<DHeroBondLevelSer>(String.Empty);
            if (heroBondSer == null)
            {
                return null;
            }

            DHeroBondLevelInfo resultInfo = heroBondSer.GetHeroBondInfoByBondIDAndBondLv(bondId, bondLv);
            if (resultInfo != null)
            {
                return resultInfo;
            }

            return null;
        }

        /// <summary>
        /// Delegates to the serializer's per-hero minimum lookup for the bond; null when the
        /// serializer is not loaded or nothing matches.
        /// </summary>
        public DHeroBondLevelInfo GetHeroMinBondInfoByBondID(int bondId, string heroID)
        {
            DHeroBondLevelSer heroBondSer = API.Serial.GetXmlSerializer<DHeroBondLevelSer>(String.Empty);
            if (heroBondSer == null)
            {
                return null;
            }

            DHeroBondLevelInfo info = heroBondSer.GetHeroMinBondInfoByBondID(bondId, heroID);
            if (info != null)
            {
                return info;
            }

            return null;
        }

        /// <summary>
        /// Returns the serializer's dictionary for the bond id unchanged, or null when the
        /// serializer is not loaded.
        /// </summary>
        public Dictionary<int, DHeroBondLevelInfo> GetHeroIdsByBondId(int bondId)
        {
            DHeroBondLevelSer heroBondSer = API.Serial.GetXmlSerializer<DHeroBondLevelSer>(String.Empty);
            if (heroBondSer == null)
            {
                return null;
            }

            return heroBondSer.GetByBondID(bondId);

        }
        #endregion

        #region // 武将 兵种阶数 属性 总和
        // 武将 兵种阶数 属性 总和
        public Dictionary<string, float> GetStagePropDetail(General general)
        {
            // 基础校验
            if (general == null)
            {
                return null;
            }

            // Returns null, not an empty dictionary, when either serializer is missing. A general
            // at stage 0 gets an empty dictionary because the loop never runs.
            HeroPropPackSerializer packSer = API.Serial.GetSerializer<HeroPropPackSerializer>();
            HeroStageSerializer stageSer = API.Serial.GetSerializer<HeroStageSerializer>();
            if (stageSer == null || packSer == null)
            {
                return null;
            }

            Dictionary<string, float> resultDic = new Dictionary<string, float>();
            // Adds every stage from 1 up to the current stage. For example, stage 1 giving Atk 10
            // and stage 2 giving Atk 15 produce Atk 25 at stage 2. A stage without a config row is
            // skipped.
            for (int i = 1; i <= general.nStage; ++i)
            {
                HeroStageInfo stageInfo = stageSer.GetHeroStageInfo(general.strID, i);
                if (stageInfo != null)
                {
                    // AddPropsID is stored as a string and parsed here; int.Parse throws
                    // FormatException if the value is not numeric.
                    HeroPropPackInfo propPackInfo = packSer.GetPackInfo(int.Parse(stageInfo.AddPropsID));
                    if (propPackInfo != null && propPackInfo.PropList != null)
                    {
                        for (int index = 0; index < propPackInfo.PropList.Count; ++index)
                        {
                            if (resultDic.ContainsKey(propPackInfo.PropList[index].PropName))
                            {
                                resultDic[propPackInfo.PropList[index].PropName] += propPackInfo.PropList[index].PropVaule;
                            }
                            else
                            {
                                resultDic[propPackInfo.PropList[index].PropName] = propPackInfo.PropList[index].PropVaule;
                            }
                        }
                    }
                }
            }
            return resultDic;
        }
        #endregion

        #region 武将羁绊加成属性(加成总和)
        /// <summary>
        /// 武将羁绊加成属性(加成总和)
        /// </summary>
        /// <param name="general"></param>
        /// <returns>返回的propValue已经加过玩家成长系数了</returns>
        public Dictionary<string, float> GetBondPropDetail(General general)
        {
            // 基础校验
            if (general == null)
            {
                return null;
            }

            // Returns null when GeneralInfoService is not running, a serializer is missing, or the
            // general's hero row does not exist. A hero with no bonds gets an empty dictionary
            // instead.
            if (!API.DataService.StateRunning<GeneralInfoService>())
            {
                return null;
            }

            HeroPropPackSerializer packSer = API.Serial.GetSerializer<HeroPropPackSerializer>();
            HeroSerializer heroSer = API.Serial.GetSerializer<HeroSerializer>();
            if (packSer == null || heroSer == null)
            {
                return null;
            }

            HeroInfo heroInfo = heroSer.GetHeroInfoByHeroId(general.strID);
            if (heroInfo == null)
            {
                return null;
            }

            // Merges every bond pack by property name. For example, two packs each giving Defense
            // 20 produce Defense 40.
            Dictionary<string, float> resultDic = new Dictionary<string, float>();
            List<HeroPropPackInfo> bondPropList = GetBondProp(general.strID);
            if (bondPropList != null && bondPropList.Count > 0)
            {
                for (int i = 0; i < bondPropList.Count; ++i)
                {
                    HeroPropPackInfo packInfo = bondPropList[i];
                    if (packInfo != null && packInfo.PropList != null)
                    {
                        for (int k = 0; k < packInfo.PropList.Count; ++k)
                        {
                            if (resultDic.ContainsKey(packInfo.PropList[k].PropName))
                            {
                                resultDic[packInfo.PropList[k].PropName] += packInfo.PropList[k].PropVaule;
                            }
                            else
                            {
                                resultDic.Add(packInfo.PropList[k].PropName, packInfo.PropList[k].PropVaule);
                            }
                        }
                    }
                }
            }

            return resultDic;
        }
        #endregion

        #region 排序
        /// <summary>
        /// All comparers here return a negative value when general1 should come first. Comparing
        /// general2 against general1 gives descending order. This one puts higher pubPercent first
        /// and breaks ties with SortHeroColor. A null argument is logged and treated as equal.
        /// </summary>
        public int SortHeroByWeight(General general1, General general2)
        {
            if (general1 == null || general2 == null)
            {
                LogHelper.LogError("list has null data !!!");
                return 0;
            }

            int n = general2.pubPercent.CompareTo(general1.pubPercent);
            if (n == 0)
            {
                n = Instance.SortHeroColor(general1, general2);
            }
            return n;
        }

        /// <summary>
        /// Higher AJLevel first, then colour and the special/evolution order as in SortHeroColor.
        /// </summary>
        public int SortHeroByAssistLevel(General general1, General general2)
        {
            if (general1 == null || general2 == null)
            {
                LogHelper.LogError("list has null data !!!");
                return 0;
            }

            int n = general2.AJLevel.CompareTo(general1.AJLevel);
            if (n == 0)
            {
                n = Instance.SortHeroColor(general1, general2);
            }
            return n;
        }

        public int SortHeroAndStage(General general1, General general2)
        {
            if (general1 == null || general2 == null)
            {
                LogHelper.LogError("list has null data !!!");
                return 0;
            }

            // Only this exact pair is ordered by card type: a hero card goes before an upgrade
            // card whatever their colours. Any other mix of types is ordered by colour, highest
            // first.
            if (general1.nCardType == Card_Type.HeroCard && general2.nCardType == Card_Type.HeroUp)
            {
                return -1;
            }
            else if (general2.nCardType == Card_Type.HeroCard && general1.nCardType == Card_Type.HeroUp)
            {
                return 1;
            }
            int n = general2.nColor.CompareTo(general1.nColor);
            if (n == 0)
            {
                n = SortHeroBySpecialAndEvo(general1, general2);
            }
            return n;
        }

        /// <summary>
        /// Highest colour first; on equal colour SortHeroBySpecialAndEvo decides.
        /// </summary>
        public int SortHeroColor(General general1, General general2)
        {
            if (general1 == null || general2 == null)
            {
                LogHelper.LogError("list has null data !!!");
                return 0;
            }
            int n = general2.nColor.CompareTo(general1.nColor);
            if (n == 0)
            {
                n = SortHeroBySpecialAndEvo(general1,general2);
            }
            return n;
        }

        /// <summary>
        /// Same colour order as SortHeroColor, but the tie-break is called with the arguments
        /// swapped, which reverses the special/evolution order within a colour.
        /// </summary>
        public int SortHeroColor2(General general1, General general2)
        {
            if (general1 == null || general2 == null)
            {
                LogHelper.LogError("list has null data !!!");
                return 0;
            }
            int n = general2.nColor.CompareTo(general1.nColor);
            if (n == 0)
            {
                n = SortHeroBySpecialAndEvo(general2, general1);
            }
            return n;
        }

        /// <summary>
        /// Colour descending, then pubPercent descending, with no special/evolution step.
        /// </summary>
        public int SortHeroColor3(General general1, General general2)
        {
            if (general1 == null || general2 == null)
            {
                LogHelper.LogError("list has null data !!!");
                return 0;
            }
            int n = general2.nColor.CompareTo(general1.nColor);
            if (n == 0)
            {
                n = general2.pubPercent.CompareTo(general1.pubPercent);
            }
            return n;
        }

        /// <summary>
        /// Colour, then level, then special/evolution order, all descending. Stage decides only
        /// when all three are equal.
        /// </summary>
        public int SortHeroColorLv(General general1, General general2)
        {
            if (general1 == null || general2 == null)
            {
                LogHelper.LogError("list has null data !!!");
                return 0;
            }
            int n = general2.nColor.CompareTo(general1.nColor);
            if (n == 0)
            {
                n = general2.nLevel.CompareTo(general1.nLevel);
                if (n == 0)
                {
                    n = SortHeroBySpecialAndEvo(general1, general2);
                }
                if (n == 0)
                {
                    n = general2.nStage.CompareTo(general1.nStage);
                }
            }
            return n;
        }

        /// <summary>
        /// Lowest level first. On equal level it calls SortHeroColor2 with the arguments swapped,
        /// which gives lowest colour first and then the same special/evolution tie-break as
        /// SortHeroColor.
        /// </summary>
        public int SortHeroLvReverse(General general1, General general2)
        {
            if (general1 == null || general2 == null)
            {
                LogHelper.LogError("list has null data !!!");
                return 0;
            }
            int n = general1.nLevel.CompareTo(general2.nLevel);
            if (n == 0)
            {
                n = SortHeroColor2(general2, general1);
            }
            return n;
        }

        /// <summary>
        /// Within a colour, an injured hero sorts after a healthy one. Tiredness is compared only
        /// when the injury state does not separate them. For example, if both are injured and only
        /// one is tired, the tired one goes later. Remaining ties fall to level descending and then
        /// the special/evolution order.
        /// </summary>
        public int SortHeroByHealth(General general1, General general2)
        {
            if (general1 == null || general2 == null)
            {
                LogHelper.LogError("list has null data !!!");
                return 0;
            }
            int n = general2.nColor.CompareTo(general1.nColor);
            if (n == 0)
            {
                // A time later than the current server timestamp means the state is still active;
                // the timestamp is read again for each comparison.
                if (general1.lHurtTime > API.GameTime.GetServerTimestamp && general2.lHurtTime <= API.GameTime.GetServerTimestamp)
                {
                    n = 1;
                }
                else if (general1.lHurtTime <= API.GameTime.GetServerTimestamp && general2.lHurtTime > API.GameTime.GetServerTimestamp)
                {
                    n = -1;
                }
                else if (general1.lTiredToTime > API.GameTime.GetServerTimestamp && general2.lTiredToTime <= API.GameTime.GetServerTimestamp)
                {
                    n = 1;
                }
                else if (general1.lTiredToTime <= API.GameTime.GetServerTimestamp && general2.lTiredToTime > API.GameTime.GetServerTimestamp)
                {
                    n = -1;
                }
            }
            if (n == 0)
            {
                n = general2.nLevel.CompareTo(general1.nLevel);
            }
            if (n == 0)
            {
                n = SortHeroBySpecialAndEvo(general1, general2);
            }
            return n;
        }

        /// <summary>
        /// Shared tie-break. Entries that are not hero cards are first replaced by a General built
        /// from the hero card they map to, so materials sort as their heroes. Returns 0 when either
        /// argument is null or the hero serializer is missing.
        /// </summary>
        private int SortHeroBySpecialAndEvo(General general1, General general2)
        {
            if (general1 == null || general2 == null)
            {
                return 0;
            }
            if (general1.nCardType != Card_Type.HeroCard)
            {
                general1 = new General(GetHeroInfoByMatId(general1.strID), true);
            }
            if (general2.nCardType != Card_Type.HeroCard)
            {
                general2 = new General(GetHeroInfoByMatId(general2.strID), true);
            }
            int n = 0;
            HeroSerializer heroSer = API.Serial.GetSerializer<HeroSerializer>();
            if (heroSer != null)
            {
                HeroInfo heroInfo1 = heroSer.GetHeroInfoByHeroId(general1.strID);
                HeroInfo heroInfo2 = heroSer.GetHeroInfoByHeroId(general2.strID);
                if (heroInfo1 != null && heroInfo2 != null)
                {
                    // SuperCard is compared only when both heroes are colour 5, and the higher
                    // value comes first.
                    if (heroInfo1.Color == 5 && heroInfo2.Color == 5)
                    {
                        n = heroInfo2.SuperCard.CompareTo(heroInfo1.SuperCard);
                    }
                    if (n == 0)
                    {
                        DHeroEvoInfo evoInfo1 = DSerMgr.Ins.GetEvoInfoByNewHeroID(general1.strID);
                        DHeroEvoInfo evoInfo2 = DSerMgr.Ins.GetEvoInfoByNewHeroID(general2.strID);
                        // A hero produced by an evolution sorts after one that is not.
                        if (evoInfo1 != null && evoInfo2 == null)
                        {
                            n = 1;
                        }
                        else if (evoInfo1 == null && evoInfo2 != null)
                        {
                            n = -1;
                        }
                        else if (evoInfo1 != null && evoInfo2 != null)
                        {
                            // When both are evolution products, the one whose predecessor is
                            // itself an evolution product sorts after the other. Otherwise the
                            // result stays 0.
                            DHeroEvoInfo preEvoInfo1 = DSerMgr.Ins.GetEvoInfoByNewHeroID(evoInfo1.HeroID);
                            DHeroEvoInfo preEvoInfo2 = DSerMgr.Ins.GetEvoInfoByNewHeroID(evoInfo2.HeroID);
                            if (preEvoInfo1 != null && preEvoInfo2 == null)
                            {
                                n = 1;
                            }
                            else if (preEvoInfo1 == null && preEvoInfo2 != null)
                            {
                                n = -1;
                            }
                        }
                    }
                }
            }
            return n;
        }
        #endregion

        #region 物品基类说明接口 transed
        /// <summary>
        /// 物品基类说明接口
        /// </summary>
        /// <param name="item">物品 MaterialCard</param>
        public string GetDesc(MaterialCard item)
        {
            // Every typed overload returns empty for null and otherwise defers to GetDesc(string)
            // with the item's id.
            if (null == item) return string.Empty;
            return GetDesc(item.strID);
        }
        /// <summary>
        /// 物品基类说明接口
        /// </summary>
        /// <param name="item">物品 AwardItemCellData</param>
        public string GetDesc(AwardItemCellData item)
        {
            // Tries three sources in turn and stops at the first non-empty one: the description
            // for strID, then the description for ItemName used as an id, then the UI text of
            // ItemDesc.
            if (null == item) return string.Empty;
            string strDesc;
            strDesc = GetDesc(item.strID);
            if (string.IsNullOrEmpty(strDesc)) strDesc = GetDesc(item.ItemName);
            if (string.IsNullOrEmpty(strDesc)) strDesc = API.Text.GetUIString(item.ItemDesc);
            return strDesc;
        }
        /// <summary>
        /// Falls back to the UI text of the item's own Desc when the id-based lookup gives nothing.
        /// </summary>
        public string GetDesc(ClientActivityItem item)
        {
            if (null == item) return string.Empty;
            string strDesc = GetDesc(item.ItemID);
            if (string.IsNullOrEmpty(strDesc)) strDesc = API.Text.GetUIString(item.Desc);
            return strDesc; 
        }
        /// <summary>
        /// Same two-step fallback as the ClientActivityItem overload, using ItemDesc.
        /// </summary>
        public string GetDesc(AwardItemData item)
        {
            if (null == item) return string.Empty;
            string strDesc;
            strDesc = GetDesc(item.ItemID);
            if (string.IsNullOrEmpty(strDesc)) strDesc = API.Text.GetUIString(item.ItemDesc);
            return strDesc;
        }
        /// <summary>
        /// Same two-step fallback, using the item's Desc field.
        /// </summary>
        public string GetDesc(GernalRewardItemData item)
        {
            if (null == item) return string.Empty;
            string strDesc;
            strDesc = GetDesc(item.ItemID);
            if (string.IsNullOrEmpty(strDesc)) strDesc = API.Text.GetUIString(item.Desc);
            return strDesc;
        }
        /// <summary>
        /// No fallback here; an empty result from the id lookup is returned as is.
        /// </summary>
        public string GetDesc(HeroInfo item)
        {
            if (null == item) return string.Empty;
            string strDesc;
            strDesc = GetDesc(item.ID);
            return strDesc;
        }
        public string GetDesc(DSuperItemInfo item)
        {
            if (null == item) return string.Empty;
            string strDesc;
            strDesc = GetDesc(item.ID);
            return strDesc;
        }
        public string GetDesc(DItemPropInfo item)
        {
            if (null == item) return string.Empty;
            string strDesc;
            strDesc = GetDesc(item.ID);
            return strDesc;
        }
        /// <summary>
        /// Uses the roll's Name, not an ID, as the description key.
        /// </summary>
        public string GetDesc(DDrawRollsMainInfo item)
        {
            if (null == item) return string.Empty;
            string strDesc;
            strDesc = GetDesc(item.Name);
            return strDesc;
        }
        /// <summary>
        /// Describes a general through its config id.
        /// </summary>
        public string GetDesc(General item)
        {
            if (null == item) return string.Empty;
            string strDesc;
            strDesc = GetDesc(item.strID);
            return strDesc;
        }
        /// <summary>
        /// Builds the same layout as the TalentBook branch of GetDesc(string): a marked
        /// description, the learn-level line, and the line naming the soldier types, separated by
        /// blank lines.
        /// </summary>
        public string GetDesc(DFreeTalentItemInfo item) {
            if (item == null)
                return string.Empty;
            string strDesc = API.StringHelper.StringBuilder("◆", API.Text.GetUIString(item.Des), "\n\n", API.Text.GetUIString("UI_FreeTalent_04", item.LearnLevel), "\n\n",
                API.Text.GetUIString("UI_FreeTalent_05", GetTalentSoldierContent(item)));
            return strDesc;
        }
        /// <summary>
        /// Joins the localized names of the target soldier types with the "、" separator, with no
        /// separator before the first. For example, types 3 and 5 give the name for
        /// SoldierUpgrade3, then 、, then the name for SoldierUpgrade5. Empty when the info or its
        /// list is null.
        /// </summary>
        string GetTalentSoldierContent(DFreeTalentItemInfo talentItemInfo)
        {
            if (talentItemInfo == null || talentItemInfo.SpecSoldierType == null)
            {
                return string.Empty;
            }

            string strSoldierContent = string.Empty;
            for (int i = 0; i < talentItemInfo.SpecSoldierType.Count; ++i)
            {
                string strSoldierName = API.Text.GetNameString(API.StringHelper.StringBuilder("SoldierUpgrade", talentItemInfo.SpecSoldierType[i]));
                if (i > 0)
                {
                    strSoldierContent = API.StringHelper.StringBuilder(strSoldierContent, "、", strSoldierName);
                }
                else
                {
                    strSoldierContent = strSoldierName;
                }

            }

            return strSoldierContent;
        }
        /// <summary>
        /// 物品描述底层数据塔
        /// </summary>
        /// <param name="strID"></param>
        /// <returns></returns>
        public string GetDesc(string strID)
        {
            // Resolves a description in a fixed order. First the item property config, then a
            // type-specific builder chosen from the hero row, and finally UI text keys formed by
            // appending _des and then _Desc to the id. The first source that yields text wins.
            string strDesc = string.Empty;
            if (string.IsNullOrEmpty(strID))
            {
                return strDesc;
            }
            DItemPropInfoSer propInfoSer = API.Serial.GetXmlSerializer<DItemPropInfoSer>(String.Empty);
            if (propInfoSer != null)
            {
                DItemPropInfo itemConfigInfo = propInfoSer.GetItemConfigInfo(strID);
                if (itemConfigInfo != null)
                {
                    // An item property row is used even when its text is empty, because the method
                    // returns here without trying the later sources.
                    strDesc = API.Text.GetUIString(itemConfigInfo.Desc);
                    return strDesc;
                }
            }
            HeroSerializer heroSer = API.Serial.GetSerializer<HeroSerializer>();
            if (heroSer != null)
            {
                HeroInfo heroInfo = heroSer.GetHeroInfoByHeroId(strID);
                if (heroInfo != null)
                {
                    switch (heroInfo.ItemType)
                    {
                        // The talent book description needs all three serializers and the talent
                        // row. If any is missing the branch breaks and the generic key fallback
                        // below is used.
                        case (int)Card_Type.TalentBook:
                            {
                                HeroPropPackSerializer packSer = API.Serial.GetSerializer<HeroPropPackSerializer>();
                                PointPropSerializer pointSer = API.Serial.GetSerializer<PointPropSerializer>();
                                DFreeTalentItemSer talentSer = API.Serial.GetXmlSerializer<DFreeTalentItemSer>(string.Empty);
                                if (talentSer != null && pointSer != null && packSer != null)
                                {
                                    DFreeTalentItemInfo talentItemInfo = talentSer.GetByID(strID);
                                    if (talentItemInfo != null)
                                    {
                                        strDesc = API.StringHelper.StringBuilder("◆",API.Text.GetUIString(talentItemInfo.Des));
                                        strDesc = API.StringHelper.StringBuilder(strDesc, "\n\n", API.Text.GetUIString("UI_FreeTalent_04", talentItemInfo.LearnLevel));
                                        strDesc = API.StringHelper.StringBuilder(strDesc, "\n\n", API.Text.GetUIString("UI_FreeTalent_05", GetFreeTalentSoldierContent(talentItemInfo)));

                                        return strDesc;
                                    }
                                }
                            }
                            break;
                        case (int)Card_Type.ITEMTYPE_EQUIPMENT:
                            {
                                DEquipmentEffectSer equipmenetSer = API.Serial.GetXmlSerializer<DEquipmentEffectSer>(string.Empty);
                                if (equipmenetSer != null)
                                {
                                    DEquipmentEffectInfo equipInfo = equipmenetSer.GetByID(strID);
                                    if (equipInfo != null)
                                    {
                                        // Starts with the wear-level line and adds each ListDes
                                        // entry on its own line, as raw strings without
                                        // localization.
                                        strDesc = API.Text.GetUIString("UI_Equip15", equipInfo.WearLevel.ToString());
                                        string[] desc = equipInfo.ListDes;
                                        if (desc != null && desc.Length > 0)
                                        {
                                            for (int i = 0; i < desc.Length; ++i)
                                            {
                                                strDesc = API.StringHelper.StringBuilder(strDesc, "\n", desc[i]);
                                            }
                                        }

                                        return strDesc;
                                    }

                                }
                            }
                            break;
                        case (int)Card_Type.ITEMTYPE_EQUIPMENT_COMPOSE:
                            {
                                DEquipmentEffectSer equipmenetSer = API.Serial.GetXmlSerializer<DEquipmentEffectSer>(string.Empty);
                                if (equipmenetSer != null)
                                {
                                    DEquipmentEffectInfo equipInfo = equipmenetSer.GetByID(strID);
                                    if (equipInfo != null)
                                    {
                                        strDesc = API.Text.GetUIString(equipInfo.Des);
                                        return strDesc;
                                    }
                                }
                            }
                            break;
                        case (int)Card_Type.ITEMTYPE_MEDAL:
                            {
                                DMedalInfoSer medalInfoSer = API.Serial.GetXmlSerializer<DMedalInfoSer>(string.Empty);
                                if (medalInfoSer != null)
                                {
                                    DMedalInfoInfo medalInfo = medalInfoSer.GetByConfigID(strID);
                                    if (medalInfo != null)
                                    {
                                        // A medal prefers its buff's description and uses its own
                                        // Desc text only when the buff info is missing.
                                        Lanuch.Serializer.BufferInfo buffInfo = API.Buff.GetBufferInfo(medalInfo.buffID);
                                        if (buffInfo != null)
                                        {
                                            strDesc = API.Text.GetBuffString(buffInfo.BuffDes);
                                        }
                                        else
                                        {
                                            strDesc = API.Text.GetUIString(medalInfo.Desc);
                                        }
                                        return strDesc;
                                    }

                                }
                            }
                            break;
                        case (int)Card_Type.SoldierUp:
                            {
                                // strID is rewritten here. A hero id such as SoldierUpgrade12
                                // becomes SoldierSubType_Desc12, and if that key has no text the
                                // _des and _Desc fallbacks below use the rewritten id, for example
                                // SoldierSubType_Desc12_des.
                                strID = API.StringHelper.StringBuilder("SoldierSubType_Desc", strID.Replace("SoldierUpgrade", string.Empty));
                                strDesc = API.Text.GetUIString(strID);
                                // A result equal to the key is treated as not found, as in the
                                // fallback at the end of the method.
                                if (strDesc != strID)
                                {
                                    return strDesc;
                                }
                            }
                            break;
                        case (int)Card_Type.EvolveCard:
                            {
                                // An evolution card is described through the hero it produces,
                                // passing that hero's localized name and its colour as a number
                                // into the EvolveCardDesc template.
                                DHeroEvoInfo tavoInfo = DSerMgr.Ins.GetEvoInfoByConsumeID(strID);
                                if (tavoInfo != null)
                                {
                                    HeroInfo newHero = heroSer.GetHeroInfoByHeroId(tavoInfo.NewHeroID);
                                    if (newHero != null)
                                    {
                                        string strColor = newHero.Color.ToString();
                                        string strName = API.Text.GetNameString(newHero.Name);
                                        strDesc = API.Text.GetUIString("EvolveCardDesc", strName, strColor);
                                        return strDesc;
                                    }
                                }
                            }
                            break;

                    }
                }
            }
            if (string.IsNullOrEmpty(strID))
            {
                return string.Empty;
            }
            // A result that is empty or equal to the key itself is treated as a missing text, so
            // each suffix is tried in turn and the method ends with an empty string rather than a
            // raw key.
            strDesc = API.Text.GetUIString(API.StringHelper.StringBuilder(strID, "_des"));
            if (string.IsNullOrEmpty(strDesc) || strDesc == API.StringHelper.StringBuilder(strID, "_des"))
            {
                strDesc = API.Text.GetUIString(API.StringHelper.StringBuilder(strID, "_Desc"));
            }
            if (string.IsNullOrEmpty(strDesc) || strDesc == API.StringHelper.StringBuilder(strID, "_Desc"))
            {
                strDesc = string.Empty;
            }
            return strDesc;
        }
        /// <summary>
        /// 天赋目标兵种
        /// </summary>
        /// <param name="talentItemInfo"></param>
        /// <returns></returns>
        string GetFreeTalentSoldierContent(DFreeTalentItemInfo talentItemInfo)
        {
            // Builds the same joined soldier-name list as GetTalentSoldierContent and is the one
            // the TalentBook branch of GetDesc(string) calls.
            if (talentItemInfo == null || talentItemInfo.SpecSoldierType == null)
            {
                return string.Empty;
            }

            string strSoldierContent = string.Empty;
            for (int i = 0; i < talentItemInfo.SpecSoldierType.Count; ++i)
            {
                string strSoldierName = API.Text.GetNameString(API.StringHelper.StringBuilder("SoldierUpgrade", talentItemInfo.SpecSoldierType[i]));
                if (i > 0)
                {
                    strSoldierContent = API.StringHelper.StringBuilder(strSoldierContent, "、", strSoldierName);
                }
                else
                {
                    strSoldierContent = strSoldierName;
                }

            }

            return strSoldierContent;
        }

        public bool HeroCanEvo(string strID)
        {
            // Returns false while MaterialInfoService is not running. Otherwise the result depends
            // only on whether an evolution entry exists for the id and its card count lookup is
            // zero or more.
            if (!API.DataService.StateRunning<MaterialInfoService>())
            {
                return false;
            }

            DHeroEvoInfo heroEvoInfo = DSerMgr.Ins.GetEvoInfoByHeroID(strID);
            if (heroEvoInfo != null)
            {
                int evoCardCount = API.DataService.Get<MaterialInfoService>().GetMaterialCardCount(heroEvoInfo.ConsumeCardID);
                if (evoCardCount >= 0)
                {
                    return true;
                }
            }
            return false;

        }

        public bool HeroCanEvo(General general, Soldier[] soldiers)
        {
            // The general argument is dereferenced for its id before any null check. The evolution
            // entry is looked up by source hero id; without it, or without GeneralInfoService, the
            // result is false.
            DHeroEvoInfo heroEvoInfo = DSerMgr.Ins.GetEvoInfoByHeroID(general.strID);
            GeneralInfoService dataSvr = API.DataService.Get<GeneralInfoService>();
            if (dataSvr != null && heroEvoInfo != null)
        {

                // preGen is the owned source hero. evoGen is the evolved hero's card as returned
                // by GetCard. Both must exist for the check to run.
                General preGen = dataSvr.GetGeneralByID(heroEvoInfo.HeroID);
                General evoGen = dataSvr.GetCard(heroEvoInfo.NewHeroID);
                if (evoGen != null && preGen != null)
            {
                    // 设置等级 策略
                    SetEvoHeroLv(evoGen, preGen.nLevel);
                    // The evolved card takes the source hero's soldier type settings and soldier
                    // count, and its level is raised to the source's level through SetEvoHeroLv.
                    evoGen.nSoldierLvType = preGen.nSoldierLvType;
                    evoGen.nColSoldierType = preGen.nColSoldierType;
                    evoGen.nSoldier = preGen.nSoldier;
                    // 设置技能策略
                    evoGen.skillLevel = 1;

                    // 设置天赋点策略
                    int nPoint = evoGen.nLevel / 2;
                    // Talent points are half the level, rounded down and capped at 30. For
                    // example, level 45 gives 22, and level 70 gives 35, which is capped to 30.
                    nPoint = nPoint > 30 ? 30 : nPoint;
                    evoGen.TalentPoint = evoGen.AllTalentPoint = nPoint;

                    // 计算消耗策略
                    bool ret = CalculateHeroEvoCost(preGen, heroEvoInfo, soldiers);

                    // The returned value comes only from the cost check on the source hero; the
                    // settings written to evoGen above do not affect it.
                    return ret;
                        }
                    }
            return false;
        }

        private void SetEvoHeroLv(General general, int toLv)
        {
            // 基础校验
            if (general == null && toLv <= general.nLevel)
            {
                return;
            }

            // Without the growth pack the level is not changed at all.
            HeroPropPackSerializer heroPropPackSer = API.Serial.GetSerializer<HeroPropPackSerializer>();
            if (heroPropPackSer == null)
            {
                return;
            }

            HeroPropPackInfo heroPropPackInfo = heroPropPackSer.GetProppackInfoById(general.nGrowthAddID);
            if (heroPropPackInfo == null)
            {
                return;
            }

            // 计算第增量
            int offSet = toLv - general.nLevel;
            // Each stat grows by its per-level add times the number of levels gained. For example,
            // AtkAdd 12 from level 10 to 30 adds 240 Attack.
            general.Attack += heroPropPackInfo.AtkAdd * offSet;
            general.Defense += heroPropPackInfo.DefAdd * offSet;
            general.Policy += heroPropPackInfo.PolicyAdd * offSet;
            general.Develop += heroPropPackInfo.DevelopAdd * offSet;
            general.nLevel = toLv;
        }

        // 计算进阶门客的消耗
        private bool CalculateHeroEvoCost(General general, DHeroEvoInfo heroEvoInfo, Soldier[] soldiers)
        {
            // 基础校验
            if (general == null || heroEvoInfo == null)
            {
                return false;
            }

            #region 检测消耗钱 兵体

            // Each check below can only turn bResult to false and never back to true, so every
            // requirement must hold for the method to return true.
            int diffCopper = 0;
            int diffSilver = 0;
            bool bResult = true;
            // The money checks run only while CapitalService is running; otherwise money does not
            // affect the result.
            if (API.DataService.StateRunning<CapitalService>())
            {
                CapitalService capitalSvr = API.DataService.Get<CapitalService>();

                // 计算兵种消的钱的差值
                CalculateHeroEvo_SoldierConsumeDiff(general, soldiers, ref diffCopper, ref diffSilver);
                if (DSerMgr.Ins != null)
                {
                    DHeroEvoInfo info = DSerMgr.Ins.GetEvoInfoByHeroID(general.strID);
                    if (info != null)
                    {
                        // MoneyType 1 adds the evolution's own fee to the copper total and 2 adds
                        // it to the silver total. Any other type adds nothing.
                        if (info.MoneyType == 1)
                        {
                            diffCopper += info.MoneyNum;
                        }
                        else if (info.MoneyType == 2)
                        {
                            diffSilver += info.MoneyNum;
                        }
                    }
                }
                if (diffCopper > 0)
                {
                    bool ret = (capitalSvr.Copprer >= diffCopper);
                    // A failed check sets bResult to false, and a passed check leaves it as it
                    // was.
                    bResult = ret ? bResult : ret;
                }

                if (diffSilver > 0)
                {
                    bool ret = (capitalSvr.Silver >= diffSilver);
                    bResult = ret ? bResult : ret;
                }

            }
            #endregion

            #region 检测材料
            if (heroEvoInfo != null)
            {
                // At least one of the evolution's consumed cards must be held.
                int nCount = API.DataService.Get<MaterialInfoService>().GetMaterialCardCount(heroEvoInfo.ConsumeCardID);
                bool ret = nCount >= 1;
                bResult = ret ? bResult : ret;
            }

            #endregion

            #region Stage
            // The stage must reach the colour. For example, a colour-4 hero needs stage 4 or
            // higher.
            bool bstage = general.nStage >= general.nColor;
            bResult = bstage ? bResult : bstage;
            #endregion

            #region skillLv
            // The hero's skill must be at level 10 or higher.
            bool bSkillLv = general.skillLevel >= 10;
            bResult = bSkillLv ? bResult : bSkillLv;
            #endregion

            return bResult;
        }

        // 升级门防兵种差值
        private void CalculateHeroEvo_SoldierConsumeDiff(General general, Soldier[] soldiers, ref int diffCopper, ref int diffSilver)
        {
            // 基础校验
            if (general == null || soldiers == null)
            {
                return;
            }

            // The outputs are reset only after the null check, so null input leaves the caller's
            // values as they were.
            diffCopper = 0;
            diffSilver = 0;

            #region 紫色门防无钱
            // Colour 5 heroes add no soldier cost difference, and both outputs stay zero.
            if (general.nColor == 5)
            {
                return;
            }

            #endregion

            #region 获取门客的 所有兵种 （包含兵种阶数）

            HeroMoneySerializer heroMoneySer = API.Serial.GetSerializer<HeroMoneySerializer>();
            SoldierSubTypeLvSerializer subTypeSer = API.Serial.GetSerializer<SoldierSubTypeLvSerializer>();
            if (subTypeSer == null || heroMoneySer == null)
            {
                return;
            }
            List<SoldierLvTypeInfo> subTypes = new List<SoldierLvTypeInfo>();
            for (int i = 0; i < soldiers.Length; ++i)
            {
                // For each soldier, the loop walks down from its type one step at a time, at most
                // ten types, and stops at the first type without config. For example, type 13 with
                // configs for 13, 12 and 11 but not 10 adds three entries. Types shared by several
                // soldiers are added once per soldier.
                for (int m = 0; m < 10; ++m)
                {
                    SoldierLvTypeInfo primaryInfo = subTypeSer.GetSoldierInfoByType(soldiers[i].type - m);
                    if (primaryInfo == null)
                    {
                        break;
                    }
                    subTypes.Add(primaryInfo);
                }
            }

            #endregion

            #region 计算 要升级的兵的消耗原与升级后的兵的消耗差值，最终仅筛选出 1个 钱种后取出值
            foreach (SoldierLvTypeInfo subType in subTypes)
            {
                // The cost at the hero's current colour is compared with the cost at the next
                // colour for the same consume entry.
                II_ItemInfo srcMoneyInfo = heroMoneySer.GetHeroMoney(subType.ConsumeMoney, general.nColor);
                {
                    // 获取更高位的数值
                    II_ItemInfo desMoneyInfo = heroMoneySer.GetHeroMoney(subType.ConsumeMoney, general.nColor + 1);

                    // ItemName 1 counts the difference as copper and 2 as silver. For example, a
                    // cost of 500 now and 800 at the next colour adds 300. Entries with another
                    // currency, or with either cost missing, add nothing.
                    if (desMoneyInfo != null && srcMoneyInfo != null && srcMoneyInfo.ItemName == 1)
                    {
                        diffCopper += desMoneyInfo.ItemVaule - srcMoneyInfo.ItemVaule;
                    }
                    else if (desMoneyInfo != null && srcMoneyInfo != null && srcMoneyInfo.ItemName == 2)
                    {
                        diffSilver += desMoneyInfo.ItemVaule - srcMoneyInfo.ItemVaule;
                    }
                }
            }
            #endregion
        }

        //获取卡牌升阶后的卡牌类型
        public int GetHeroUpColor(string heroUpMatId)
        {
            // First looks for a hero card in the id's suit. A colour-5 hero with SuperCard 1
            // reports 6, and otherwise the hero card's colour is used. If the suit has no hero
            // card, the id's own colour is used, and 0 when the id is unknown.
            HeroInfo heroInfo = GetHeroInfoByHeroUpMatId(heroUpMatId);
            if (heroInfo != null)
        {
                if (heroInfo.Color == 5 && heroInfo.SuperCard == 1)
            {
                    return 6;
                }
                return heroInfo.Color;
            }
            else
            {
                heroInfo = GetHeroInfoByHeroId(heroUpMatId);
                if (heroInfo != null)
    {
                    return heroInfo.Color;
                }
            }
            return 0;
            }
        #endregion

        #region 获取阵型内武将最小体力值
        /// <summary>
        /// 获取阵型内武将最小体力值
        /// </summary>
        /// <param name="generalList"></param>
        /// <returns></returns>
        public int GetMinStamina(List<General> generalList)
        {
            // Returns 0 only for a null list; an empty list returns int.MaxValue because the
            // starting value is never replaced.
            if (generalList == null)
            {
                return 0;
            }

            int miniStamina = int.MaxValue; ;
            for (int i = 0; i < generalList.Count; ++i)
            {
                if (generalList[i].nStamina < miniStamina)
                {
                    // nStamina is a float and is truncated when stored. For example, 37.8 becomes
                    // 37.
                    miniStamina = (int)generalList[i].nStamina;
                }

            }
            return miniStamina;
        }
        #endregion

        /// <summary>
        /// Forwards the layout's RectTransform to the overload below; a null layout does nothing.
        /// </summary>
        public void SetHereStar(LayoutGroup starsLayout, int baseLv, int stageLv = 0, Card_Type cardType = Card_Type.HeroCard)
        {
            if (starsLayout == null) return;
            SetHereStar(starsLayout.GetComponent<RectTransform>(), baseLv, stageLv, cardType);
            }

        /// <summary>
        /// Shows baseLv stars under the transform, growing the child count when needed, and picks a
        /// sprite for each. stageLv marks how many leading stars use the upgrade sprite on
        /// non-equipment cards.
        /// </summary>
        public void SetHereStar(RectTransform starsLayoutTrans, int baseLv, int stageLv = 0, Card_Type cardType = Card_Type.HeroCard)
        {
            if (starsLayoutTrans == null) return;
                GridLayoutGroup gridLayout = starsLayoutTrans.GetComponent<GridLayoutGroup>();
                // The grid's column count is raised so that baseLv stars fit on one row; it is
                // never lowered.
                if (gridLayout != null && gridLayout.constraintCount < baseLv)
                {
                    gridLayout.constraintCount = baseLv;
                }
            // Sprite keys passed to CImage.ChangeSprite: the full star, the upgraded star, and the
            // grey star used for equipment.
            string strFullStar = "UI_CardInfo_FullStar";
            string strUpStar = "UI_CardInfo_UpgradeStar";
            string strEquipStar = "UI_CardInfo_UpgradeStar2";//装备星显示灰色
                // 星数大于6时补足星星节点
                if (baseLv >= 6 && starsLayoutTrans.childCount <= 5)
                {

                    // New stars are copies of the first child, so the layout must already contain
                    // at least one star.
                    Transform firstChild = starsLayoutTrans.transform.GetChild(0);
                    if (firstChild != null)
                    {
                        int maxStar = baseLv;
                    // Equipment stops at six stars however high baseLv is; other cards get one
                    // child for each level.
                    if (cardType == Card_Type.ITEMTYPE_EQUIPMENT)
                    {
                        maxStar = 6;
                    }
                    // Children are added only when baseLv is at least 6 and there are at most five
                    // stars, and the loop fills from the current count up to maxStar.
                    for (int i = starsLayoutTrans.childCount; i < maxStar; ++i)
                        {
                        GameObject oStar = Civilization.Core.Helpers.Helper.Asset.Instantiate(firstChild.gameObject) as GameObject;
                        // The copy is parented to the layout and given the template's scale and a
                        // zero local position, leaving placement to the layout group.
                        oStar.transform.parent = starsLayoutTrans;
                            oStar.transform.localScale = firstChild.localScale;
                            oStar.transform.localPosition = Vector3.zero;
                        }
                    }
                }

                // 设置指定的数量可见
            for (int isChild = 0; isChild < starsLayoutTrans.childCount; ++isChild)
                {
                    Transform child = starsLayoutTrans.transform.GetChild(isChild);
                    CImage curImg = child.GetComponent<CImage>();
                    // Children at positions baseLv and above are hidden but kept for later calls.
                    child.gameObject.SetActive(isChild < baseLv);
                //非装备星
                if (cardType != Card_Type.ITEMTYPE_EQUIPMENT)
                {
                    // For example, baseLv 5 with stageLv 2 shows stars 0 and 1 as upgraded and
                    // stars 2 to 4 as full.
                    curImg.ChangeSprite(isChild < stageLv ? strUpStar : strFullStar);
                }
                else
                {
                //装备逻辑（装备星资源中的低级变灰）
                if(baseLv- starsLayoutTrans.transform.childCount>isChild)
                {
                    // Equipment greys the first (baseLv minus child count) stars. For example,
                    // baseLv 8 with six children greys stars 0 and 1 and shows stars 2 to 5 as
                    // full. Levels up to the child count show no grey stars.
                    curImg.ChangeSprite(strEquipStar);
                }
                else
                {
                    curImg.ChangeSprite(strFullStar);
            }
            }
                }
        }

        #region 副本内获取门客信息

        /// <summary>
        /// NPC军队武将数据封装
        /// </summary>
        public class NpcArmyGeneralInfo
        {
            public List<General> generals;//门客
            public int level;//军队等级
            public int soldierCount;//兵力
            public DFormationInfo formation;//阵型
        }

        /// <summary>
        /// 通过 NpcArmyId 拿门客列表
        /// </summary>
        /// <param name="npcArmyId"></param>
        /// <returns></returns>

        public NpcArmyGeneralInfo GetGeneralsByNpcArmyId(int npcArmyId)
        {
            // Returns null when MainCityDataService is missing or has no army config for the id;
            // otherwise builds the army from that config.
            MainCityDataService mainCityDataSvr = API.DataService.Get<MainCityDataService>();

            if (mainCityDataSvr != null)
            {
                npc_army_confInfo npc_Army_Conf = mainCityDataSvr.GetNpcArmy(npcArmyId);
                if (npc_Army_Conf != null)
                {
                    return GetGeneralsByNPCArmyConfInfo(npc_Army_Conf);
                }
            }
            return null;
        }


        /// <summary>
        /// 根据npc_army_confInfo拿到门客信息
        /// </summary>
        /// <param name="npc_Army_Conf"></param>
        /// <returns></returns>
        public NpcArmyGeneralInfo GetGeneralsByNPCArmyConfInfo(npc_army_confInfo npc_Army_Conf)
        {
            // The result object is always returned. When the config, a serializer or the formation
            // is missing, only the error is logged and its generals, formation and level stay at
            // their defaults.
            NpcArmyGeneralInfo result = new NpcArmyGeneralInfo();

            HeroSerializer heroSerializer = API.Serial.GetSerializer<HeroSerializer>();
            DFormationSer formationSer = API.Serial.GetXmlSerializer<DFormationSer>(string.Empty);

            if (npc_Army_Conf != null&& formationSer != null && heroSerializer != null)
            {
                // The formation must be found before any general is built; soldierCount is set
                // only after that succeeds.
                DFormationInfo formationInfo = formationSer.GetFormationById(npc_Army_Conf.FormationID);
                if (formationInfo != null)
                {
                    result.formation = formationInfo;
                    result.soldierCount = npc_Army_Conf.Soliders;
                    List<General> generals = new List<General>();
                    if (npc_Army_Conf.Arrays != null && npc_Army_Conf.Arrays.Length > 0)
                    {
                        PropertyInfo property = null;
                        for (int i = 0; i < npc_Army_Conf.Arrays.Length; i++)
                        {
                            property = npc_Army_Conf.Arrays[i];
                            if (property != null)
                            {
                                // Each array entry names a hero config; entries without a matching
                                // hero row are skipped, so generals can be shorter than Arrays.
                                HeroInfo heroInfo = heroSerializer.GetHeroInfoByHeroId(property.Config);
                                if (heroInfo != null)
                                {
                                    General general = new General(heroInfo);
                                    general.nCurSoldiers = npc_Army_Conf.Soliders;
                                    general.nMaxSoldiers = npc_Army_Conf.Soliders;
                                    general.nLevel = npc_Army_Conf.Level;
                                    // Army index is one-based, following the entry's position in
                                    // Arrays, so skipped entries leave gaps in the numbering.
                                    general.nArmyIndex = i + 1;
                                    general.nStamina = 100f;
                                    general.nMaxStamina = 100;
                                    #region 设置 SoldierLvType
                                    // ReloadProp selects an optional override for soldier type and
                                    // stage; without it the values from the hero row stay.
                                    CustomPropHeroInfo customPropHero = GetCustomPropHero(property.ReloadProp);
                                    if (customPropHero != null)
                                    {
                                        general.nSoldierLvType = customPropHero.SoldierLvType;
                                        if (general.nChangeType != null && general.nChangeType.Length > 0)
                                        {
                                            bool isInUnlockSoldier = false;
                                            for (int j = 0; j < general.nChangeType.Length; j++)
                                            {
                                                if (general.nChangeType[j] == customPropHero.SoldierLvType)
                                                {
                                                    isInUnlockSoldier = true;
                                                    break;
                                                }
                                            }
                                            if (!isInUnlockSoldier)//如果已解锁兵种里没有这个兵种,则替换最后一个兵种
                                            {
                                                // Writes into the general's nChangeType array in
                                                // place, so the chosen soldier type becomes one of
                                                // its selectable types.
                                                general.nChangeType[general.nChangeType.Length - 1] = customPropHero.SoldierLvType;
                                            }
                                        }
                                        general.nStage = customPropHero.Stage;
                                    }

                                    #endregion


                                    #region 设置主动技能
                                    // ReloadRec selects an optional skill override; GetSkill
                                    // receives the current skill, and the override's level
                                    // replaces skillLevel.
                                    CustomRecHeroInfo recInfo = GetCustomRecHeroInfo(property.ReloadRec);
                                    if (recInfo != null)
                                    {
                                        general.strSkill = recInfo.Skill_rec.GetSkill(general.strSkill);
                                        general.skillLevel = recInfo.Skill_rec.SkillLevel;
                                    }


                                    #endregion

                                    HeroLevelInfo heroLevel = GetHeroLevel(general.nLevel);
                                    if (heroLevel != null)
                                    {
                                        // Experience is set one point below the level row's Exp
                                        // value, which is also stored as the maximum.
                                        general.lExp = heroLevel.Exp - 1;
                                        general.lMaxExp = heroLevel.Exp;
                                    }
                                    generals.Add(general);
                                    }
                                }
                            }
                        }
                    result.generals = generals;
                    result.level = npc_Army_Conf.Level;
                    }
                else
                {
                    LogHelper.LogError("Get FormationInfo Fail ,FormationID= " + npc_Army_Conf.FormationID);
                }
            }
            else
            {
                LogHelper.LogError("npc_army_confInfo is Null= ");
            }
            return result;
        }


        /// <summary>
        /// 获取玩家门客配置信息
        /// </summary>
        /// <param name="PropIndex"></param>
        /// <returns></returns>
        CustomPropHeroInfo GetCustomPropHero(int PropIndex)
        {
            // The combine serializer is fetched by the same index that is then used for the
            // lookup; null when either step finds nothing.
            CustomPropHeroSerializer customHeroSerializer = API.Serial.GetCombineSerializer<CustomPropHeroSerializer>(PropIndex);
            if (customHeroSerializer != null)
            {
                return customHeroSerializer.GetCustomPropHero(PropIndex);
            }
            return null;
        }

        /// <summary>
        /// 获取玩家门客技能信息
        /// </summary>
        /// <param name="recIndex"></param>
        /// <returns></returns>
        CustomRecHeroInfo GetCustomRecHeroInfo(int recIndex)
        {
            // Same two-step lookup as GetCustomPropHero, for skill overrides.
            CustomRecHeroSerializer propSerializer = API.Serial.GetCombineSerializer<CustomRecHeroSerializer>(recIndex);
            if (propSerializer != null)
            {
                return propSerializer.GetCustomRecHeroInfo(recIndex);
            }
            return null;
        }

        /// <summary>
        /// 获取门客等级
        /// </summary>
        /// <param name="level"></param>
        /// <returns></returns>
        HeroLevelInfo GetHeroLevel(int level)
        {
            // Thin wrapper over the level table; null when it is not loaded.
            HeroLevelSerializer heroLevelSerializer = API.Serial.GetSerializer<HeroLevelSerializer>();
            if (heroLevelSerializer != null)
            {
                return heroLevelSerializer.GetHeroLevelInfo(level);
            }
            return null;
        }

        #endregion


        /// <summary>
        /// 是否符合实装出生条件
        /// </summary>
        /// <param name="strID"></param>
        /// <returns></returns>
        public bool CanObtainCard(string strID)
        {
            // Decides whether a drop of this card would still be useful to the player. Unknown ids
            // and missing services give false. DSerMgr.Ins is dereferenced before any check.
            MaterialInfoService materialSvr = API.DataService.Get<MaterialInfoService>();
            GeneralInfoService generalInfoSvr = API.DataService.Get<GeneralInfoService>();
            HeroInfo info = DSerMgr.Ins.HeroSer.GetHeroInfoByHeroId(strID);
            if (info == null || generalInfoSvr == null || materialSvr == null)
            {
                return false;
            }

            bool bResult = false;
            switch ((Card_Type)info.ItemType)
            {
                case Card_Type.HeroCard:
                    {
                        // Evolution stage is gated by world type. Stage 1 needs WorldType 2 or
                        // more and stage 2 needs WorldType 3 or more. For example, in WorldType 2
                        // a stage-2 hero gives false and a stage-1 hero continues.
                        int legend = DSerMgr.Ins.GetHeroEvoStage(strID);
                        if (API.Role.WorldType < 2 && legend > 0)
                    {
                        return false;
                    }
                        if (API.Role.WorldType < 3 && legend > 1)
                    {
                        return false;
                    }

                        int nBaseStars = 0;
                        General general = generalInfoSvr.GetGeneralByID(strID);
                        if (general == null)
                        {
                            General gen = null;
                            DHeroEvoInfo evoInfo = DSerMgr.Ins.GetEvoInfoByNewHeroID(strID);
                            // An unowned hero that is an evolution product always gives false
                            // here.
                            if (evoInfo != null)
                            {
                                //evoInfo.HeroID 必须在拥有中
                        }
                            else if (!generalInfoSvr.HasGenOrOrEvoByID(strID, ref gen, false, true, true, false))
                        {
                            bResult = true;
                            // nBaseStars is recorded but not used in the result; only bResult is
                            // returned.
                            nBaseStars = info.Color;
                        }
                        }
                        else
                        {
                            // 计算将牌剩余升星数
                            nBaseStars = general.nColor - Instance.GetHeroUpAndStageCount(strID);
                            // For example, colour 5 with stage 3 and two upgrade cards gives 0
                            // stars left, so the hero card cannot be obtained.
                            if (nBaseStars > 0)
                            {
                                bResult = true;
                            }
                        }

                    }
                    break;
                case Card_Type.HeroUp:
                    {
                        General gen = null;
                        // HeroUp cards are checked only when HasGenOrOrEvoByID, with these flags,
                        // finds nothing. The hero card is then taken from the suit and must be
                        // owned, and at least one star must be left for it.
                        if (!generalInfoSvr.HasGenOrOrEvoByID(strID, ref gen, false, true, true, true))
                        {
                            HeroInfo heroInfo = GetHeroInfoByMatId(strID);
                            if (heroInfo != null)
                            {
                                General general = generalInfoSvr.GetGeneralByID(heroInfo.ID);
                                if (general != null)
                                {
                                    int nStarCount = Instance.GetHeroUpAndStageCount(heroInfo.ID);

                                    int nBaseStars = general.nColor - nStarCount;
                                    if (nBaseStars > 0)
                                    {
                                        bResult = true;
                                    }
                                }
                            }
                        }
                    }
                    break;
                case Card_Type.EvolveCard:
            {
                        // Evolution cards use the same world-type gate as hero cards, keyed on the
                        // card's own id.
                        int legend = DSerMgr.Ins.GetHeroEvoStage(strID);
                        if (API.Role.WorldType < 2 && legend > 0)
                        {
                            return false;
                        }
                        if (API.Role.WorldType < 3 && legend > 1)
                        {
                            return false;
                        }
                        // When no general exists for the card id, the result is the negation of
                        // HasGenOrOrEvoByID with these flags; an owned entry instead needs at
                        // least one star left.
                        General general = generalInfoSvr.GetGeneralByID(strID);
                        if (general == null)
                        {
                            General gen = null;
                            if (generalInfoSvr.HasGenOrOrEvoByID(strID, ref gen, true, true, false, true))
                            {
                                bResult = false;
                            }
                            else
                            {
                            bResult = true;
                        }
                    }
                        else
                        {
                            int nCount = Instance.GetHeroUpAndStageCount(strID);
                            int stars = general.nColor - nCount;
                            if (stars > 0)
                            {
                                bResult = true;
                            }
                        }
                    }
                    break;
                default:
                    {
                        if (info != null)
                        {
                        // Other items are limited by MaxAmount, counting both held cards and free
                        // talents already learned. For example, MaxAmount 3 with two held and one
                        // learned gives 3 < 3, so false. MaxAmount 0 means no limit.
                        int nCount = materialSvr.GetMaterialCardCount(strID);
                            HeroTalentDataService talentSvr = API.DataService.Get<HeroTalentDataService>();
                            if (talentSvr != null && talentSvr.FreeTalentLearntDic != null)
                            {
                                nCount += talentSvr.GetFreeTalentLearntAmount(strID);
                            }
                            bResult = nCount < info.MaxAmount || info.MaxAmount == 0;
                    }
                }
                    break;
            }
            return bResult;
        }

        /// <summary>
        /// Replaces a hero card the player already owns with its upgrade material from the suit.
        /// Every other id, including unowned hero cards, returns its own row. Null when the service
        /// or DSerMgr.Ins.HeroSer is missing.
        /// </summary>
        public HeroInfo GetHeroCardOrUpCard(string strID)
        {
            if (thisGenInfoSvr == null || DSerMgr.Ins.HeroSer == null)
            {
                return null;
            }
            HeroInfo info = DSerMgr.Ins.HeroSer.GetHeroInfoByHeroId(strID);
            if (info != null && info.ItemType == (int)Card_Type.HeroCard && thisGenInfoSvr.GetGeneralByID(strID) != null)
            {
                return DSerMgr.Ins.HeroSer.GetHeroUpMatByHeroId(strID);
            }
            else
            {
                return info;
            }
        }

        /// <summary>
        /// 获取掉落数据
        /// </summary>
        /// <param name="strItemID"></param>
        /// <param name="bCollectAll">掉落数据是否收集全部</param>
        /// <returns></returns>
        public List<MaterialCard> GetDropPercentData(string strItemID, bool bCollectAll, ref string strNotice)
        {
            // Lists what an item can yield and with what chance, filtering out cards CanObtainCard
            // rejects. The branch is chosen from the item: fragment config, advance fragment
            // types, random talent books, or its drop group. strNotice is written only when an
            // advance fragment has no usable result.
            List<MaterialCard> ret = new List<MaterialCard>();
            DFreeTalentItemSer talentItemSer = API.Serial.GetXmlSerializer<DFreeTalentItemSer>(string.Empty);
            DHeroCardFragmentSer heroCardFragmentSer = API.Serial.GetXmlSerializer<DHeroCardFragmentSer>(string.Empty);
            DRandTalentBookSer randomTalentSer = API.Serial.GetXmlSerializer<DRandTalentBookSer>(string.Empty);
            HeroSerializer heroSer = API.Serial.GetSerializer<HeroSerializer>();
            GeneralInfoService genService = API.DataService.Get<GeneralInfoService>();
            MaterialInfoService materialSvr = API.DataService.Get<MaterialInfoService>();
            if (materialSvr == null || genService == null || heroCardFragmentSer == null || randomTalentSer == null
                || heroSer == null || talentItemSer == null || string.IsNullOrEmpty(strItemID))
            {
                return ret;
            }
            HeroInfo heroInfo = heroSer.GetHeroInfoByHeroId(strItemID);
            if (heroInfo == null)
            {
                return ret;
            }
            // Items whose CanSelect is 1 are choices rather than random drops, so every entry gets
            // pubPercent 0.
            bool canSelect = heroInfo.CanSelect == 1 ? true : false;
            if (heroCardFragmentSer != null && heroCardFragmentSer.GetByFragmentID(strItemID) != null)
            {
                DHeroCardFragmentInfo heroCardFragmentInfo = heroCardFragmentSer.GetByFragmentID(strItemID);
                if (heroCardFragmentInfo == null)
                {
                    return ret;
                }
                // Group 1 is always used; group 2 is added only when group 1 yields nothing
                // obtainable or bCollectAll is true. Both share one weight total.
                List<DHeroCardFragmentInfo.ItemInfo> golden = heroCardFragmentInfo.GetAllItemInfosByGroupID("1");
                List<DHeroCardFragmentInfo.ItemInfo> reward = heroCardFragmentInfo.GetAllItemInfosByGroupID("2");
                DHeroCardFragmentInfo.ItemInfo itemInfo = null;
                if (golden != null)
                {
                    float totalWeight = 0f;
                    for (int i = 0; i < golden.Count; ++i)
                    {
                        itemInfo = golden[i];
                        if (itemInfo == null)
                        {
                            continue;
                        }
                        if (CanObtainCard(itemInfo.ID))
                        {
                            totalWeight += itemInfo.Weight;
                            MaterialCard materialInfo = new MaterialCard(heroSer.GetHeroInfoByHeroId(itemInfo.ID), 1, true);
                            materialInfo.obtainWeight = itemInfo.Weight;
                            ret.Add(materialInfo);
                        }
                    }
                    if (ret.Count <= 0 || bCollectAll)
                    {
                        for (int i = 0; i < reward.Count; ++i)
                        {
                            itemInfo = reward[i];
                            if (itemInfo == null)
                            {
                                continue;
                            }
                            if (CanObtainCard(itemInfo.ID))
                            {
                                totalWeight += itemInfo.Weight;
                                MaterialCard materialInfo = new MaterialCard(heroSer.GetHeroInfoByHeroId(itemInfo.ID), 1, true);
                                materialInfo.obtainWeight = itemInfo.Weight;
                                ret.Add(materialInfo);
                            }
                        }
                    }
                    // Each entry's chance is its weight over the summed weight of all kept
                    // entries. For example, kept weights 30 and 70 give 0.3 and 0.7.
                    for (int i = 0; i < ret.Count; ++i)
                    {
                        if (canSelect)
                        {
                            ret[i].pubPercent = 0;
                        }
                        else
                        {
                            ret[i].pubPercent = ret[i].obtainWeight / totalWeight;
                        }
                    }
                    //钱根本就没有填，而且被过滤掉了,又没有其他可能性的时候，处理下。。
                    if (strItemID == "EvolveCardFragment01" && ret.Count == 0)
                    {
                        // The fallback card is added at quantity 1 with chance 1, or 0 when the
                        // item is selectable.
                        MaterialCard materialInfoMoney = new MaterialCard(heroSer.GetHeroInfoByHeroId("Skill1002"), 1, true);
                        if (canSelect)
                        {
                            materialInfoMoney.pubPercent = 0;
                        }
                        else
                        {
                            materialInfoMoney.pubPercent = 1;
                        }
                        ret.Add(materialInfoMoney);
                    }
                }
            }
            else if (heroInfo.ItemType == (int)Card_Type.ITEMTYPE_5STAR_ADVANCE_FRAGMENT)
            {
                bool bHasEnoughHero = false;
                // Lists colour-5 upgrade materials. When no owned hero passes the colour filter
                // the notice is set, and when heroes exist but none is obtainable a fixed fallback
                // card of quantity 15 is listed instead.
                ret = GetSpecailHeroUpgradeFragmentDrop(false, ref bHasEnoughHero, canSelect);
                if (bHasEnoughHero == false)
                {
                    strNotice = API.Text.GetSysString("fill_not_world_type");
                }
                else if (ret == null || ret.Count == 0)
                {
                    ret = new List<MaterialCard>();
                    MaterialCard materialInfoSuper = new MaterialCard(heroSer.GetHeroInfoByHeroId("SuperUpgradeFragment"), 15, false);
                    if (canSelect)
                    {
                        materialInfoSuper.pubPercent = 0;
                    }
                    else
                    {
                        materialInfoSuper.pubPercent = 1;
                    }
                    ret.Add(materialInfoSuper);

                }
            }
            else if (heroInfo.ItemType == (int)Card_Type.ITEMTYPE_SUPERCARD_ADVANCE_FRAGMENT)
            {
                bool bHasEnoughHero = false;
                // Colour-6 variant; here the notice is set whenever the list is empty, with no
                // fallback card.
                ret = GetSpecailHeroUpgradeFragmentDrop(true, ref bHasEnoughHero, canSelect);
                if (ret == null || ret.Count == 0)
                {
                    strNotice = API.Text.GetSysString("super_not_fill");
                }
            }
            else if (null != randomTalentSer && null != randomTalentSer.GetRandBookInfo(strItemID))
            {
                // 掉落太极天赋门客碎片
                DRandBookNode talenInfo = randomTalentSer.GetRandBookInfo(strItemID);
                if (talenInfo == null)
                {
                    return ret;
                }
                DOutColorNode[] outColorInfos = talenInfo.Arrays;
                if (outColorInfos == null)
                {
                    return ret;
                }
                DOutColorNode outColorInfo = null;
                DOutColorNode.DOutBookInfo bookInfo = null;
                DFreeTalentItemInfo talentInfo = null;
                float outTotalWeight = 0f;
                // The colour total includes every colour entry, even those whose books are all
                // filtered out later, so the listed chances can add up to less than 1.
                for (int i = 0; i < outColorInfos.Length; ++i)
                {
                    outColorInfo = outColorInfos[i];
                    outTotalWeight += outColorInfo.Weight;
                }
                for (int i = 0; i < outColorInfos.Length; ++i)
                {
                    outColorInfo = outColorInfos[i];
                    if (outColorInfo.Arrays == null)
                    {
                        continue;
                    }
                    // Chance is the colour's share times the book's share within the kept books of
                    // that colour. For example, colours weighted 20 and 80, and in the second
                    // colour kept books weighted 1 and 3, give the 3-weight book 0.8 × 3/4 = 0.6.
                    float curOutWeight = outColorInfo.Weight / outTotalWeight;//算出当前的品阶权重系数
                    float totalWeight = 0f;
                    List<DOutColorNode.DOutBookInfo> bookInfoList = new List<DOutColorNode.DOutBookInfo>(outColorInfo.Arrays.Length);
                    for (int j = 0; j < outColorInfo.Arrays.Length; ++j)
                    {
                        bookInfo = outColorInfo.Arrays[j];
                        if (bookInfo == null)
                        {
                            continue;
                        }
                        if (CanObtainCard(bookInfo.ID))
                        {
                            totalWeight += bookInfo.Weight;
                            bookInfoList.Add(bookInfo);
                        }
                    }
                    for (int j = 0; j < bookInfoList.Count; ++j)
                    {
                        bookInfo = bookInfoList[j];
                        if (null == bookInfo) continue;
                        // A kept book without a free talent row is dropped here but its weight
                        // stays in totalWeight, lowering the other books' chances.
                        talentInfo = talentItemSer.GetByID(bookInfo.ID);
                        if (talentInfo == null)
                        {
                            continue;
                        }
                        MaterialCard materialInfoMoney = new MaterialCard(heroSer.GetHeroInfoByHeroId(talentInfo.ID), 1, true);
                        if (canSelect)
                        {
                            materialInfoMoney.pubPercent = 0;
                        }
                        else
                        {
                            materialInfoMoney.pubPercent = bookInfo.Weight / totalWeight * curOutWeight;
                        }
                        ret.Add(materialInfoMoney);
                    }
                }
            }
            else
            {
                // Items with no special handling go through their drop group; a selectable item
                // passes true so chances stay 0.
                ret = GetDropPercentData(heroInfo.DropGroupID, canSelect);
            }
            return ret;
        }
        /// <summary>
        /// 武将地图宝箱掉落处理
        /// </summary>
        /// <param name="dropID"></param>
        /// <param name="bNotSetPubPercent"></param>
        /// <returns></returns>
        public List<MaterialCard> GetDropPercentData(int dropID, bool bNotSetPubPercent = false)
        {
            // Expands a drop group into cards with chances. Random and affiliated items share one
            // weight pool within each item group, and primary items are listed as certain. Returns
            // an empty list when a serializer or the group is missing.
            List<MaterialCard> ret = new List<MaterialCard>();

            HeroSerializer heroSer = API.Serial.GetSerializer<HeroSerializer>();
            DDropGroupSerializer dropGroupSer = API.Serial.GetXmlSerializer<DDropGroupSerializer>(String.Empty);
            DItemGroupSerializer itemGroupSer = API.Serial.GetXmlSerializer<DItemGroupSerializer>(String.Empty);

            if (itemGroupSer == null || dropGroupSer == null || heroSer == null)
            {
                return ret;
            }
            DDropGroupInfo dropGroupInfo = dropGroupSer.GetByItemGroupID(dropID);
            if (dropGroupInfo == null || dropGroupInfo.ItemGroupList == null)
            {
                return ret;
            }

            HeroInfo heroInfo = null;
            MaterialCard materialInfo = null;
            DItemGroupInfo.SubItem subItem = null;
            for (int i = 0; i < dropGroupInfo.ItemGroupList.Count; ++i)
            {
                DItemGroupInfo curItemGroupInfo = itemGroupSer.GetByItemGroupID(dropGroupInfo.ItemGroupList[i].ItemName);
                if (curItemGroupInfo == null)
                {
                    continue;
                }
                //获取掉落组的数据

                List<DItemGroupInfo.SubItem> subItemList = new List<DItemGroupInfo.SubItem>();
                List<DItemGroupInfo.SubItem> validList = new List<DItemGroupInfo.SubItem>();
                // Both lists are merged before the weights are summed, so random and affiliated
                // items compete in one pool for each item group.
                if (curItemGroupInfo.RandomItemsList != null && curItemGroupInfo.RandomItemsList.Count > 0)
                {
                    subItemList.AddRange(curItemGroupInfo.RandomItemsList);
                }
                if (curItemGroupInfo.AffilateItemsList != null && curItemGroupInfo.AffilateItemsList.Count > 0)
                {
                    subItemList.AddRange(curItemGroupInfo.AffilateItemsList);
                }

                if (subItemList != null && subItemList.Count > 0)
                {
                    float totalWeight = 0f;
                    for (int j = 0; j < subItemList.Count; ++j)
                    {
                        subItem = subItemList[j];
                        // Only items with a positive percent that CanObtainCard accepts are kept
                        // and counted in the total.
                        if (subItem.rewardAmountPercent > 0f && CanObtainCard(subItem.itemSubTypeStr))
                        {
                            validList.Add(subItem);
                            totalWeight += subItem.rewardAmountPercent;
                        }

                    }

                    for (int j = 0; j < validList.Count; ++j)
                    {
                        subItem = validList[j];
                        heroInfo = heroSer.GetHeroInfoByHeroId(subItem.itemSubTypeStr);
                        if (heroInfo != null)
                        {
                            materialInfo = new MaterialCard(heroInfo, subItem.rewardAmount, true);
                            if (bNotSetPubPercent)
                            {
                                materialInfo.pubPercent = 0;
                            }
                            else
                            {
                                if (subItem.rewardAmountPercent > 0f)
                                {
                                    // Chance is the item's percent over the kept total, capped at
                                    // 1. For example, kept percents 10 and 30 give 0.25 and 0.75.
                                    materialInfo.pubPercent = subItem.rewardAmountPercent / totalWeight;
                                    materialInfo.pubPercent = materialInfo.pubPercent > 1 ? 1 : materialInfo.pubPercent;
                                }

                            }
                            ret.Add(materialInfo);
                        }
                    }
                }

                // Primary items skip the weight step and get chance 1, or 0 when bNotSetPubPercent
                // is true, after the same obtainability filter.
                List<DItemGroupInfo.SubItem> primaryItemList = curItemGroupInfo.PrimaryItemsList;
                if (primaryItemList != null)
                {
                    for (int j = 0; j < primaryItemList.Count; ++j)
                    {
                        subItem = primaryItemList[j];

                        if (!CanObtainCard(subItem.itemSubTypeStr))
                        {
                            continue;
                        }
                        heroInfo = heroSer.GetHeroInfoByHeroId(subItem.itemSubTypeStr);
                        if (heroInfo != null)
                        {
                            materialInfo = new MaterialCard(heroInfo, subItem.rewardAmount, true);
                            if (bNotSetPubPercent)
                            {
                                materialInfo.pubPercent = 0;
                            }
                            else
                            {

                                materialInfo.pubPercent = 1;
                            }

                            ret.Add(materialInfo);

                        }
                    }
                }
            }


            return ret;
        }

        public List<MaterialCard> GetSpecailHeroUpgradeFragmentDrop(bool stars6, ref bool hasEnoughHero, bool bNotSetPubPercent = false)
        {
            // Builds one upgrade material entry for each qualifying hero, with equal chances.
            // hasEnoughHero is set before the CanObtainCard filter, so it means a matching owned
            // hero exists, not that anything is listed. Returns null when a service or the hero
            // list is missing.
            hasEnoughHero = false;
            MaterialInfoService materialSvr = API.DataService.Get<MaterialInfoService>();
            GeneralInfoService generalInfoSvr = API.DataService.Get<GeneralInfoService>();
            HeroSerializer heroSer = API.Serial.GetSerializer<HeroSerializer>();
            DShowHeroCfgSer showHeroCfgSer = API.Serial.GetXmlSerializer<DShowHeroCfgSer>(string.Empty);
            if (materialSvr == null || showHeroCfgSer == null || heroSer == null || generalInfoSvr == null)
            {
                return null;
            }
            // GetInfoByType(0) selects rows matching 0, the HeroCard value of Card_Type.
            List<HeroInfo> heroList = heroSer.GetInfoByType(0);
            // Heroes named in this list are excluded; the list comes from the show config for the
            // player's world type.
            List<string> heroIDList = showHeroCfgSer.GetHeroGreaterThanWorldType(API.Role.WorldType);
            if (heroList == null)
            {
                return null;
            }
            List<MaterialCard> retFragments = new List<MaterialCard>();
            for (int i = 0; i < heroList.Count; ++i)
            {
                HeroInfo heroInfo = heroList[i];
                // Only colour 5 or higher heroes outside the excluded list go further, and the
                // next check also requires the player to own them.
                if (heroInfo != null && heroInfo.Color >= 5 && !heroIDList.Contains(heroInfo.ID))
                {
                    //过滤武将  //未拥有的武将不会掉落进化材料
                    if (generalInfoSvr.GetGeneralByID(heroInfo.ID) == null)
                    {
                        continue;
                    }
                    //过滤品阶
                    if (stars6)
                    {
                        if (heroInfo.Color == 6)
                        {
                            hasEnoughHero = true;
                        }
                        else
                        {
                            continue;
                        }
                    }
                    else
                    {
                        if (heroInfo.Color == 5)
                        {
                            hasEnoughHero = true;
                        }
                        else
                        {
                            continue;
                        }
                    }
                    //过滤武将是否满足出生条件
                    {
                        if (!CanObtainCard(heroInfo.ID))
                        {
                            continue;
                        }
                    }
                    // An upgrade row is listed as it is, and a hero card row is replaced by its
                    // suit's upgrade material. Entries of other types are not listed.
                    if (heroInfo.ItemType == (int)Card_Type.HeroUp)
                    {
                        MaterialCard materialInfo = new MaterialCard(heroInfo, 1, false);
                        retFragments.Add(materialInfo);
                    }
                    else if (heroInfo.ItemType == (int)Card_Type.HeroCard)
                    {
                        HeroInfo heroCardInfo = GetHeroUpMatByHeroId(heroInfo.ID);
                        if (heroCardInfo != null)
                        {
                            MaterialCard materialInfo = new MaterialCard(heroCardInfo, 1, false);
                            retFragments.Add(materialInfo);

                        }
                    }
                }
            }
            if (!bNotSetPubPercent)
            {
                for (int i = 0; i < retFragments.Count; ++i)
                {
                    // Every entry gets the same chance. For example, four entries get 0.25 each.
                    retFragments[i].pubPercent = 1.0f / retFragments.Count;
                }
            }

            return retFragments;
        }

        /// <summary>
        /// Resolves the army's generals and applies the list overload; false when the army has no
        /// general list.
        /// </summary>
        public bool CalculateSearchEtcCond(string armyUID, ref bool bHeroAmountCondResult)
        {
            GeneralInfoService dataSvr = API.DataService.Get<GeneralInfoService>();
            List<General> generalList = dataSvr.GetGeneralByArmyUID(armyUID);
            if (generalList == null)
            {
                return false;
            }

            return CalculateSearchEtcCond(generalList, ref bHeroAmountCondResult);
        }
        public bool CalculateSearchEtcCond(List<General> generalList, ref bool bHeroAmountCondResult)
        {
            if (generalList == null)
            {
                return false;
            }

            // Needs five or more generals in the army. bHeroAmountCondResult is left unchanged for
            // a null list and otherwise set to the result.
            if (generalList.Count < 5)
            {
                bHeroAmountCondResult = false;
                return false;
            }
            bHeroAmountCondResult = true;

            return bHeroAmountCondResult;

        }
        /// <summary>
        /// Resolves the army's generals and applies the list overload; on a missing list
        /// skillCondDic is set to null.
        /// </summary>
        public bool CalculateTradeSkillCond(string armyUID, MarchType marchType, ref Dictionary<string, AssistJobSkillCond> skillCondDic, ref bool bHeroAmountCondResult)
        {
            GeneralInfoService dataSvr = API.DataService.Get<GeneralInfoService>();
            List<General> generalList = dataSvr.GetGeneralByArmyUID(armyUID);
            if (generalList == null)
            {
                skillCondDic = null;
                return false;
            }

            return CalculateTradeSkillCond(generalList, marchType, ref skillCondDic, ref bHeroAmountCondResult);
        }


        /// <summary>
        /// Checks a trade march. The army needs at least five generals, and at least one must meet
        /// the TradeSkillCond execute condition (merchant job and Policy of 100 or more).
        /// skillCondDic receives one entry per non-null general, or null when a precondition fails.
        /// </summary>
        public bool CalculateTradeSkillCond(List<General> generalList, MarchType marchType, ref Dictionary<string, AssistJobSkillCond> skillCondDic, ref bool bHeroAmountCondResult)
        {
            HeroAssistDataService heroAssistSvr = API.DataService.Get<HeroAssistDataService>();
            if (heroAssistSvr == null)
            {
                skillCondDic = null;
                return false;
            }
            if (generalList == null)
            {
                skillCondDic = null;
                return false;
            }

            if (generalList.Count < 5)
            {
                bHeroAmountCondResult = false;
                skillCondDic = null;
                return false;
            }
            bHeroAmountCondResult = true;

            General gen = null;
            bool bHaveGeneralCond = false;
            skillCondDic = new Dictionary<string, AssistJobSkillCond>();

            for (int i = 0; i < generalList.Count; ++i)
            {
                gen = generalList[i];
                if (gen == null)
                {
                    continue;
                }
                TradeSkillCond oCond = new TradeSkillCond(gen, marchType);
                // Keyed by the general's strID; Dictionary.Add throws ArgumentException if two
                // generals share an id.
                skillCondDic.Add(oCond.gen.strID, oCond);
                if (oCond.ExecuteCond)
                {
                    bHaveGeneralCond = true;
                }
            }

            // Returns false when no general qualifies, even though the count check passed and
            // bHeroAmountCondResult is true.
            if (!bHaveGeneralCond)
            {

                return false;

            }

            return bHeroAmountCondResult;
        }



        /// <summary>
        /// Resolves the army's generals and applies the list overload; false when the army has no
        /// general list.
        /// </summary>
        public bool CalculateAssistJobSkillCond(string armyUID, MarchType marchType, ref Dictionary<string, AssistJobSkillCond> skillCondDic, ref int maxSkillLv, ref bool bPolicyCond, ref bool bAJCond)
        {
            GeneralInfoService dataSvr = API.DataService.Get<GeneralInfoService>();
            List<General> generalList = dataSvr.GetGeneralByArmyUID(armyUID);
            if (generalList == null)
            {
                return false;
            }

            return CalculateAssistJobSkillCond(generalList, marchType, ref skillCondDic, ref maxSkillLv, ref bPolicyCond, ref bAJCond);
        }



        /// <summary>
        /// Runs AssistJobSkillCond for each general. bAJCond and bPolicyCond become true if any
        /// single general meets that condition, and maxSkillLv is the highest qualifying skill
        /// level found. Unlike the trade check there is no minimum army size. True only if some
        /// general meets all three conditions at once.
        /// </summary>
        public bool CalculateAssistJobSkillCond(List<General> generalList, MarchType marchType, ref Dictionary<string, AssistJobSkillCond> skillCondDic, ref int maxSkillLv, ref bool bPolicyCond, ref bool bAJCond)
        {
            SingularityDataService singularityDataSvr = API.DataService.Get<SingularityDataService>();
            HeroAssistDataService heroAssistSvr = API.DataService.Get<HeroAssistDataService>();
            if (heroAssistSvr == null || singularityDataSvr == null)
            {
                return false;
            }
            if (generalList == null)
            {
                return false;
            }

            General gen = null;
            bPolicyCond = false;
            bool bHaveGeneralCond = false;
            bAJCond = false;
            maxSkillLv = 0;
            // The outputs are reset only after the service and list checks pass; on early false
            // they keep the caller's values.
            skillCondDic = new Dictionary<string, AssistJobSkillCond>();

            for (int i = 0; i < generalList.Count; ++i)
            {
                gen = generalList[i];
                if (gen == null)
                {
                    continue;
                }

                AssistJobSkillCond oCond = new AssistJobSkillCond(gen, marchType);
                skillCondDic.Add(oCond.gen.strID, oCond);

                if (oCond.AJCond)
                {
                    bAJCond = true;
                }
                if (oCond.PolicyCond)
                {
                    bPolicyCond = true;
                }

                if (oCond.ExecuteCond)
                {
                    bHaveGeneralCond = true;
                }

                if (oCond.mMaxSkillLv > maxSkillLv)
                {
                    maxSkillLv = oCond.mMaxSkillLv;
                }
            }

            if (!bHaveGeneralCond)
            {

                return false;

            }

            return bHaveGeneralCond;
        }

        /// <summary>
        /// Sums the Policy of the army's explorer generals that meet the singularity's skill level
        /// requirements, each raised by the percentage of its skill-106 focus level. Returns 0 when
        /// any service, serializer, singularity or list is missing.
        /// </summary>
        public float CalculateArmyStudySingularityValuePerMinute(string armyUID, int singularityX, int singularityY)
        {
            SingularityDataService singularityDataSvr = API.DataService.Get<SingularityDataService>();
            if (singularityDataSvr == null)
            {
                return 0f;
            }

            SingularityDataService.SingularityInfo singularityInfo = singularityDataSvr.GetSingularityInfo(singularityX, singularityY);
            if (singularityInfo == null)
            {
                return 0f;
            }

            Dskill_focusSer focusSer = API.Serial.GetXmlSerializer<Dskill_focusSer>(String.Empty);

            HeroAssistDataService heroAssistSvr = API.DataService.Get<HeroAssistDataService>();
            GeneralInfoService generalDataSvr = API.DataService.Get<GeneralInfoService>();
            if (generalDataSvr == null || heroAssistSvr == null || focusSer == null)
            {
                return 0f;
            }
            List<General> generalList = generalDataSvr.GetGeneralByArmyUID(armyUID);
            if (generalList == null)
            {
                return 0f;
            }

            float beUsedPolicyValue = 0;
            General gen = null;
            for (int i = 0; i < generalList.Count; ++i)
            {
                gen = generalList[i];
                if (gen == null)
                {
                    continue;
                }
                if (gen.AssistJob != AssistJobType.AJT_EXPLORER)
                {
                    continue;
                }

                // A general whose assist skill dictionary is null keeps bHaveQualifyCond true and
                // is counted without any skill check.
                bool bHaveQualifyCond = true;
                Dictionary<int, AssistSkillRecordInfo> singularitySkillDic = heroAssistSvr.GetAssistSkillDataDic(gen.objIndex);
                if (null != singularitySkillDic)
                {
                    // Every required skill must be present at or above the required level; the
                    // first missing or low skill disqualifies the general.
                    foreach (KeyValuePair<int, int> skillPair in singularityInfo.skillIDList)
                    {
                        if (null != singularitySkillDic && singularitySkillDic.ContainsKey(skillPair.Key))
                        {
                            if (singularitySkillDic[skillPair.Key].level < skillPair.Value)
                            {
                                bHaveQualifyCond = false;
                                break;
                            }
                        }
                        else
                        {
                            bHaveQualifyCond = false;
                            break;
                        }
                    }

                }


                if (bHaveQualifyCond)
                {
                    float addedPolicy = 0f;
                    //是否有威望追加技能
                    if (singularitySkillDic != null && singularitySkillDic.ContainsKey(106))
                    {
                        // The focus row for skill 106's level gives a percentage; without a row
                        // the general's Policy is used unchanged.
                        Dskill_focusInfo info = focusSer.GetByLevel(singularitySkillDic[106].level);
                        if (info != null)
                        {
                            addedPolicy = info.Add;
                        }
                    }
                    // For example, Policy 200 with a focus Add of 15 contributes 200 × 1.15 = 230.
                    float hisPolicyValue = gen.Policy * (1f + (addedPolicy / 100f));
                    beUsedPolicyValue += hisPolicyValue;
                }
            }

            return beUsedPolicyValue;
        }

        public bool CalculateArmyStudySingularitySkillCond(string armyUID, int singularityX, int singularityY,
            ref bool policyCond, ref Dictionary<string, SingularitySkillCond> skillCondDic)
        {
            GeneralInfoService dataSvr = API.DataService.Get<GeneralInfoService>();
            List<General> generalList = dataSvr.GetGeneralByArmyUID(armyUID);
            if (generalList == null)
            {
                return false;
            }

            return CalculateArmyStudySingularitySkillCond(generalList, singularityX, singularityY, ref policyCond, ref skillCondDic);
        }
        /// <summary>
        /// Evaluates each general against the singularity at the coordinates. skillCondDic holds
        /// one SingularitySkillCond per non-null general, and policyCond becomes true if any
        /// general meets the singularity's policy. Returns true if any general meets the execute
        /// condition.
        /// </summary>
        public bool CalculateArmyStudySingularitySkillCond(List<General> generalList, int singularityX, int singularityY,
                ref bool policyCond, ref Dictionary<string, SingularitySkillCond> skillCondDic)
        {
            SingularityDataService singularityDataSvr = API.DataService.Get<SingularityDataService>();
            HeroAssistDataService heroAssistSvr = API.DataService.Get<HeroAssistDataService>();
            if (heroAssistSvr == null || singularityDataSvr == null)
            {
                return false;
            }
            // A singularity without a skill list counts as not found, and the method returns false
            // before touching the outputs.
            SingularityDataService.SingularityInfo singularityInfo = singularityDataSvr.GetSingularityInfo(singularityX, singularityY);
            if (singularityInfo == null || singularityInfo.skillIDList == null)
            {
                return false;
            }

            if (generalList == null)
            {
                return false;
            }
            policyCond = false;

            General gen = null;
            bool bHaveGeneralCond = false;
            skillCondDic = new Dictionary<string, SingularitySkillCond>();
            for (int i = 0; i < generalList.Count; ++i)
            {

                gen = generalList[i];
                if (gen == null)
                {
                    continue;
                }
                SingularitySkillCond oCond = new SingularitySkillCond(gen, singularityInfo);
                skillCondDic.Add(oCond.gen.strID, oCond);

                if (oCond.ExecuteCond)
                {
                    bHaveGeneralCond = true;
                }
                if (oCond.PolicyCond)
                {
                    policyCond = oCond.PolicyCond;
                }
            }

            return bHaveGeneralCond;
        }

        /// <summary>
        /// Evaluates one general for an assist-job march. The constructor fills the qualify and
        /// unqualify dictionaries, and the properties then combine job, policy and skill checks.
        /// Subclasses change the policy threshold and what CalculateCond does.
        /// </summary>
        public class AssistJobSkillCond
        {
            public General gen;
            /// <summary>
            /// Skills the general meets, keyed by skill id, with the hero's level and the required
            /// level.
            /// </summary>
            public Dictionary<int, PerSingularitySkillData> mQualifyDic = new Dictionary<int, PerSingularitySkillData>();
            /// <summary>
            /// Skills the general fails; SkillCond is true only while this stays empty.
            /// </summary>
            public Dictionary<int, PerSingularitySkillData> mUnqualifyDic = new Dictionary<int, PerSingularitySkillData>();


            /// <summary>
            /// Highest qualifying skill level found by CalculateCond; zero when none qualifies.
            /// </summary>
            public int mMaxSkillLv;

            public MarchType mMarchType;
            public float mExecutePolicyCond;
            public AssistJobSkillCond(General g, MarchType marchType)
            {
                gen = g;
                mMarchType = marchType;
                // Default policy threshold, set before CalculateCond runs so subclass constructors
                // can replace it afterwards.
                mExecutePolicyCond = 120f;
                // A virtual call from the constructor runs the most derived override, before any
                // field the subclass sets in its own constructor is assigned.
                CalculateCond();
            }

            /// <summary>
            /// Trade and trade-talk march types need a merchant and singularity march types need an
            /// explorer; every other march type maps to AJT_NONE.
            /// </summary>
            public AssistJobType JobCond
            {
                get
                {

                    switch (mMarchType)
                    {
                        case MarchType.PURPOSE_TYPE_TRADE_HOME_TO_SRC:
                        case MarchType.PURPOSE_TYPE_TRADE_SRC_TO_DST:
                        case MarchType.PURPOSE_TYPE_TRADE_DST_TO_SRC:
                        case MarchType.PURPOSE_TYPE_TALKING_SRC_TO_DST_TRADE:
                        case MarchType.PURPOSE_TYPE_TALKING_DST_TO_SRC_TRADE:
                            return AssistJobType.AJT_MERCHANT;
                        case MarchType.PURPOSE_TYPE_STUDY_SINGULARTIY:
                        case MarchType.PURPOSE_TYPE_SINGULARITY_HUNT:
                        case MarchType.PURPOSE_TYPE_SINGULARITY_SECRETS:
                        case MarchType.PURPOSE_TYPE_SINGULARITY_ADDRESSING:
                        case MarchType.PURPOSE_TYPE_SINGULARITY_PROBE:
                            return AssistJobType.AJT_EXPLORER;
                    }
                    return AssistJobType.AJT_NONE;
                }
            }
            public bool AJCond
            {
                get
                {
                    if (gen == null)
                    {
                        return false;
                    }
                    // True when the general's assist job matches the one the march type requires.
                    return JobCond == gen.AssistJob;
                }
            }
            public bool PolicyCond
            {
                get
                {
                    if (gen == null)
                    {
                        return false;
                    }
                    // Compares Policy against the threshold set by the constructor, for example
                    // 120 in this base class.
                    return gen.Policy >= mExecutePolicyCond;
                }
            }
            public bool SkillCond
            {
                get
                {
                    return this.mUnqualifyDic == null || this.mUnqualifyDic.Count == 0;
                }
            }


            public virtual bool ExecuteCond
            {
                get
                {
                    // All three must hold; TradeSkillCond drops the skill part.
                    return PolicyCond && SkillCond && AJCond;
                }
            }

            /// <summary>
            /// Only the four singularity march types below have a skill id; every other march type
            /// gives 0, which is also stored under key 0 by CalculateCond.
            /// </summary>
            public int SkillID
            {
                get
                {
                    int id = 0;
                    switch (this.mMarchType)
                    {
                        case MarchType.PURPOSE_TYPE_SINGULARITY_HUNT:
                            id = 107;
                            break;
                        case MarchType.PURPOSE_TYPE_SINGULARITY_SECRETS:
                            id = 108;
                            break;
                        case MarchType.PURPOSE_TYPE_SINGULARITY_ADDRESSING:
                            id = 109;
                            break;
                        case MarchType.PURPOSE_TYPE_SINGULARITY_PROBE:
                            id = 110;
                            break;
                    }
                    return id;
                }
            }
            /// <summary>
            /// Requires only that the skill appears in the general's assist skill dictionary. Its
            /// level is recorded, but it is not compared with the required level of 1. A general
            /// with the wrong job, or without the skill, gets an unqualify entry at level 0.
            /// </summary>
            protected virtual void CalculateCond()
            {

                if (gen == null)
                {
                    return;
                }

                SingularityDataService singularityDataSvr = API.DataService.Get<SingularityDataService>();
                HeroAssistDataService heroAssistSvr = API.DataService.Get<HeroAssistDataService>();
                if (heroAssistSvr == null || singularityDataSvr == null)
                {
                    return;
                }

                int skillID = this.SkillID;
                int nRequireAssistLv = 1;


                if (gen.AssistJob == JobCond)
                {
                    Dictionary<int, AssistSkillRecordInfo> singularitySkillDic = heroAssistSvr.GetAssistSkillDataDic(gen.objIndex);
                    if (null != singularitySkillDic && singularitySkillDic.ContainsKey(skillID))
                    {

                        int nAssistLv = singularitySkillDic[skillID].level;
                        mQualifyDic.Add(skillID, new PerSingularitySkillData(nAssistLv, nRequireAssistLv));

                        if (nAssistLv > mMaxSkillLv)
                        {
                            mMaxSkillLv = nAssistLv;
                        }
                    }
                    else
                    {
                        mUnqualifyDic.Add(skillID, new PerSingularitySkillData(0, nRequireAssistLv));
                    }


                }
                else
                {
                    mUnqualifyDic.Add(skillID, new PerSingularitySkillData(0, nRequireAssistLv));
                }
            }
        }

        /// <summary>
        /// Trade version: the policy threshold is 100, and the execute condition ignores skills, so
        /// CalculateCond does nothing here.
        /// </summary>
        public class TradeSkillCond : AssistJobSkillCond
        {
            public TradeSkillCond(General g, MarchType marchType) : base(g, marchType)
            {
                // The base constructor already set 120 and ran the empty override; this assignment
                // replaces the threshold afterwards.
                mExecutePolicyCond = 100f;
                CalculateCond();
            }

            protected override void CalculateCond()
            {

            }

            /// <summary>
            /// True when the general's current soldiers have reached its maximum; ExecuteCond does
            /// not include it.
            /// </summary>
            public bool SoldierAmountCond
            {
                get
                {
                    if (gen != null)
                    {
                        return gen.nCurSoldiers >= gen.nMaxSoldiers;
                    }
                    return false;
                }
            }

            /// <summary>
            /// Job and policy only. The skill dictionaries stay empty because CalculateCond is
            /// overridden to do nothing.
            /// </summary>
            public override bool ExecuteCond
            {
                get
                {
                    return PolicyCond && AJCond;
                }
            }
        }


        /// <summary>
        /// Singularity version, fixed to the study-singularity march type. The policy threshold
        /// comes from the singularity, and every skill in the singularity's list is checked at its
        /// required level.
        /// </summary>
        public class SingularitySkillCond : AssistJobSkillCond
        {
            public SingularityDataService.SingularityInfo singularityInfo;
            public SingularitySkillCond(General g, SingularityDataService.SingularityInfo s) : base(g, Civilization.GameLogic.ServerData.MarchType.PURPOSE_TYPE_STUDY_SINGULARTIY)
            {
                singularityInfo = s;
                // With a null singularity the base threshold of 120 stays and CalculateCond
                // returns early, so both dictionaries stay empty.
                if (s != null)
                {
                    mExecutePolicyCond = singularityInfo.policy;
                }

                // The call made by the base constructor returned early because singularityInfo was
                // still null. This second call is the one that fills the dictionaries.
                CalculateCond();
            }

            protected override void CalculateCond()
            {

                if (gen == null || singularityInfo == null)
                {
                    return;
                }

                SingularityDataService singularityDataSvr = API.DataService.Get<SingularityDataService>();
                HeroAssistDataService heroAssistSvr = API.DataService.Get<HeroAssistDataService>();
                if (heroAssistSvr == null || singularityDataSvr == null)
                {
                    return;
                }

                if (gen.AssistJob == JobCond)
                {
                    Dictionary<int, AssistSkillRecordInfo> singularitySkillDic = heroAssistSvr.GetAssistSkillDataDic(gen.objIndex);

                    // Each required skill is sorted by the general's level, which is 0 when the
                    // skill is missing. For example, a requirement of 3 with the general at 2 goes
                    // to mUnqualifyDic as (2, 3).
                    foreach (KeyValuePair<int, int> skillPair in singularityInfo.skillIDList)
                    {
                        int nLevel = 0;
                        if (null != singularitySkillDic && singularitySkillDic.ContainsKey(skillPair.Key))
                        {
                            nLevel = singularitySkillDic[skillPair.Key].level;
                        }
                        if (nLevel >= skillPair.Value)
                        {
                            mQualifyDic.Add(skillPair.Key, new PerSingularitySkillData(nLevel, skillPair.Value));
                        }
                        else
                        {
                            mUnqualifyDic.Add(skillPair.Key, new PerSingularitySkillData(nLevel, skillPair.Value));
                        }
                    }

                }
                else
                {
                    // A general with the wrong job fails every required skill at level 0.
                    foreach (KeyValuePair<int, int> skillPair in singularityInfo.skillIDList)
                    {
                        mUnqualifyDic.Add(skillPair.Key, new PerSingularitySkillData(0, skillPair.Value));
                    }
                }
            }


        }


        /// <summary>
        /// Pairs the general's assist skill level with the level a condition asks for, so callers
        /// can show both values.
        /// </summary>
        public class PerSingularitySkillData
        {
            public int HeroAssistLv;
            public int CondAssistLv;

            public PerSingularitySkillData(int heroAssistLv, int condAssistLv)
            {
                HeroAssistLv = heroAssistLv;
                CondAssistLv = condAssistLv;
            }
        }


    }

}
