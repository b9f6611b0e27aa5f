/*
 * Gathers table lookups that several callers share behind one lazily created instance. Most
 * members fetch their serializer from API.Serial on every call and return null or 0 when the
 * serializer or the row is missing. Its own state is only the lazily built DSuperItemSer and a
 * per-pack cache of converted city prop packs. Hero evolution lookups fall back from the first
 * evolution table to the second, reward lookups flatten a DRewardInfo into one item list, and the
 * city and grid NPC lookups read launch serializer rows.
 */
using System.Collections.Generic;
using Civilization.GameLogic.ServerData;
using Civilization.Lanuch.Serializer;

namespace Civilization.GameLogic.Xml.Serializer
{
    /// <summary>
    /// One place to reach the tables that many panels share. Each table is fetched through
    /// API.Serial on use, so it is loaded on first use and kept by its cache; the lookups that
    /// span two tables (the two hero evolution tables, the launch rows turned into D*Info rows)
    /// live here.
    /// </summary>
    public class DSerMgr
    {
        /// <summary>
        /// The single instance, set once by the Ins getter and never reset here.
        /// </summary>
        private static DSerMgr mIns = null;

        /// <summary>
        /// Created on first use.
        /// </summary>
        public static DSerMgr Ins
        {
            get
            {
                if (mIns == null)
                {
                    mIns = new DSerMgr();
                }
                return mIns;
            }
        }

        private DSuperItemSer mSuperItemSer = null;
        /// <summary>
        /// Caches DCityPropPackInfo per pack ID, so each pack is converted from its launch row only
        /// once. A pack that could not be found is not stored, so it is looked up again on the next
        /// call.
        /// </summary>
        private Dictionary<int, DCityPropPackInfo> mCityPropPackDic = new Dictionary<int, DCityPropPackInfo>();

        /// <summary>
        /// Heroes and items under one ID index; built on first use.
        /// </summary>
        public DSuperItemSer SuperItemSer
        {
            get
            {
                if (mSuperItemSer == null)
                {
                    // Built here with no arguments and kept for the life of this DSerMgr, so every
                    // caller shares the same DSuperItemSer.
                    mSuperItemSer = new DSuperItemSer();
                }
                return mSuperItemSer;
            }
        }

        /// <summary>
        /// This accessor and the ones below ask API.Serial on every read and keep no reference of
        /// their own.
        /// </summary>
        public HeroSerializer HeroSer
        {
            get { return API.Serial.GetSerializer<HeroSerializer>(); }
        }

        public SoldierSubTypeLvSerializer SoldierSubTypeLvSer
        {
            get { return API.Serial.GetSerializer<SoldierSubTypeLvSerializer>(); }
        }

        public DSubSoldierTypeInfoSer SubSoldierTypeInfoSer
        {
            get { return API.Serial.GetXmlSerializer<DSubSoldierTypeInfoSer>(string.Empty); }
        }

        public DFormationUpSer FormationUpSer
        {
            get { return API.Serial.GetXmlSerializer<DFormationUpSer>(string.Empty); }
        }

        public DOldDialogueInfoSer DialogueSer
        {
            get { return API.Serial.GetXmlSerializer<DOldDialogueInfoSer>(string.Empty); }
        }

        public DSoldierEvoSer DSoEvoSer
        {
            get { return API.Serial.GetXmlSerializer<DSoldierEvoSer>(string.Empty); }
        }

        public DlanguageSer LanguageSer
        {
            get { return API.Serial.GetXmlSerializer<DlanguageSer>(string.Empty); }
        }

        public DRankChallengeRewardSer DRankChaRewardSer
        {
            get { return API.Serial.GetXmlSerializer<DRankChallengeRewardSer>(string.Empty); }
        }

        #region 英雄进化

        /// <summary>
        /// The first evolution table is searched first, then the second.
        /// </summary>
        public DHeroEvoInfo GetEvoInfoByHeroID(string heroID)
        {
            // All three evolution lookups have this shape. The first table's answer wins, and the
            // second table is queried only when the first table is missing or has no matching row.
            DHeroEvoInfo info = null;
            DHeroEvoSerializer evoSer = API.Serial.GetXmlSerializer<DHeroEvoSerializer>(string.Empty);
            if (evoSer != null)
            {
                info = evoSer.GetEvoInfoByHeroID(heroID);
            }
            if (info == null)
            {
                DHeroEvoSerializer2 evoSer2 = API.Serial.GetXmlSerializer<DHeroEvoSerializer2>(string.Empty);
                if (evoSer2 != null)
                {
                    info = evoSer2.GetEvoInfoByHeroID(heroID);
                }
            }
            return info;
        }

        public DHeroEvoInfo GetEvoInfoByNewHeroID(string newHeroID)
        {
            DHeroEvoInfo info = null;
            DHeroEvoSerializer evoSer = API.Serial.GetXmlSerializer<DHeroEvoSerializer>(string.Empty);
            if (evoSer != null)
            {
                info = evoSer.GetEvoInfoByNewHeroID(newHeroID);
            }
            if (info == null)
            {
                DHeroEvoSerializer2 evoSer2 = API.Serial.GetXmlSerializer<DHeroEvoSerializer2>(string.Empty);
                if (evoSer2 != null)
                {
                    info = evoSer2.GetEvoInfoByNewHeroID(newHeroID);
                }
            }
            return info;
        }

        public DHeroEvoInfo GetEvoInfoByConsumeID(string consumeCardID)
        {
            DHeroEvoInfo info = null;
            DHeroEvoSerializer evoSer = API.Serial.GetXmlSerializer<DHeroEvoSerializer>(string.Empty);
            if (evoSer != null)
            {
                info = evoSer.GetEvoInfoByConsumeID(consumeCardID);
            }
            if (info == null)
            {
                DHeroEvoSerializer2 evoSer2 = API.Serial.GetXmlSerializer<DHeroEvoSerializer2>(string.Empty);
                if (evoSer2 != null)
                {
                    info = evoSer2.GetEvoInfoByConsumeID(consumeCardID);
                }
            }
            return info;
        }

        /// <summary>
        /// 0 for a hero that no evolution produces, 1 for one produced by the first evolution
        /// table, 2 for one produced by the second.
        /// </summary>
        public int GetHeroEvoStage(string heroID)
        {
            // The stage comes from the EvoType of the row that produces the hero, whichever table
            // that row came from. Evo2 gives 2, any other EvoType gives 1, and a hero that no row
            // produces gives 0.
            DHeroEvoInfo info = GetEvoInfoByNewHeroID(heroID);
            if (info == null)
            {
                return 0;
            }
            return info.EvoType == DHeroEvoInfo.EvoTypeEnum.Evo2 ? 2 : 1;
        }

        #endregion

        #region 奖励

        public DRewardInfo GetAwardConfigInfo(string strAwardID)
        {
            // A missing reward table gives null, the same as an unknown ID, so callers cannot tell
            // the two cases apart.
            DRewardSer rewardSer = API.Serial.GetXmlSerializer<DRewardSer>(string.Empty);
            if (rewardSer == null)
            {
                return null;
            }
            return rewardSer.GetByID(strAwardID);
        }

        /// <summary>
        /// Every item of the reward, group after group; null when the reward is unknown.
        /// </summary>
        public List<ItemInfo> GetRewardItemInfoList(string strAwardID)
        {
            DRewardInfo rewardInfo = GetAwardConfigInfo(strAwardID);
            if (rewardInfo == null)
            {
                return null;
            }
            List<ItemInfo> items = new List<ItemInfo>();
            // Groups are joined in this fixed order: Capital, Resource, CardFavor, Hero, Buffer,
            // Item. A null group, or a group with a null List, adds nothing, so a known reward
            // with no items yields an empty list rather than null.
            AwardItemGroup[] groups = new AwardItemGroup[] { rewardInfo.Capital, rewardInfo.Resource, rewardInfo.CardFavor, rewardInfo.Hero, rewardInfo.Buffer, rewardInfo.Item };
            for (int i = 0; i < groups.Length; i++)
            {
                if (groups[i] != null && groups[i].List != null)
                {
                    items.AddRange(groups[i].List);
                }
            }
            return items;
        }

        #endregion

        #region 城池

        public DCityPropPackInfo GetCityPropPackInfo(int packID)
        {
            DCityPropPackInfo info = null;
            // A cache hit returns the stored instance, so every caller asking for the same pack
            // shares one DCityPropPackInfo.
            if (mCityPropPackDic.TryGetValue(packID, out info))
            {
                return info;
            }
            CityPropPackSerializer packSer = API.Serial.GetSerializer<CityPropPackSerializer>();
            if (packSer == null)
            {
                return null;
            }
            CityPropPackInfo launchData = packSer.GetPackInfo(packID);
            if (launchData == null)
            {
                return null;
            }
            // Only successful conversions reach the cache; the null returns above leave it
            // unchanged.
            info = new DCityPropPackInfo(launchData);
            mCityPropPackDic.Add(packID, info);
            return info;
        }

        /// <summary>
        /// The miracle and famous upgrade lookups pass the level straight to the table's GetInfo
        /// and forward its result. The only thing they add is the null check on the table.
        /// </summary>
        public DMiracleUpgradeInfo GetMiracleUpgradeInfo(int level)
        {
            DMiracleUpgradeSerializer miracleSer = API.Serial.GetXmlSerializer<DMiracleUpgradeSerializer>(string.Empty);
            if (miracleSer == null)
            {
                return null;
            }
            return miracleSer.GetInfo(level);
        }

        public DFamousUpgradeInfo GetFamousUpgradeInfo(int level)
        {
            DFamousUpgradeSer famousSer = API.Serial.GetXmlSerializer<DFamousUpgradeSer>(string.Empty);
            if (famousSer == null)
            {
                return null;
            }
            return famousSer.GetInfo(level);
        }

        public DCityNpcRandomInfo GetCityNpcRandInfo(int cityType, int level)
        {
            city_npc_randomSerializer randomSer = API.Serial.GetSerializer<city_npc_randomSerializer>();
            if (randomSer == null)
            {
                return null;
            }
            city_npc_randomInfo launchData = randomSer.GetInfo(cityType, level);
            if (launchData == null)
            {
                return null;
            }
            // Unlike city prop packs, nothing is cached here: a new DCityNpcRandomInfo is built on
            // every call.
            return new DCityNpcRandomInfo(launchData);
        }

        /// <summary>
        /// The NPC army config of the city's defenders: the first config of its row, or 0.
        /// </summary>
        public int GetCityNpcRandConfigId(int cityType, int level)
        {
            city_npc_randomSerializer randomSer = API.Serial.GetSerializer<city_npc_randomSerializer>();
            if (randomSer == null)
            {
                return 0;
            }
            city_npc_randomInfo info = randomSer.GetInfo(cityType, level);
            // A row with a null or empty Arrays gives 0, the same as a missing row or table.
            // Otherwise only element 0 is read, and any further configs are ignored.
            if (info == null || info.Arrays == null || info.Arrays.Length == 0)
            {
                return 0;
            }
            return info.Arrays[0].Config;
        }

        public int GetCityNpcRandCount(int cityType, int level)
        {
            city_npc_randomSerializer randomSer = API.Serial.GetSerializer<city_npc_randomSerializer>();
            if (randomSer == null)
            {
                return 0;
            }
            city_npc_randomInfo info = randomSer.GetInfo(cityType, level);
            // Count is returned as stored on the launch row; a missing table or row gives 0.
            return info == null ? 0 : info.Count;
        }

        /// <summary>
        /// The NPC army config of a resource tile's defenders: the first config of its row, or 0.
        /// </summary>
        public int GetGridNpcRandConfigId(int resType, int resLevel)
        {
            grid_npc_randomSerializer randomSer = API.Serial.GetSerializer<grid_npc_randomSerializer>();
            if (randomSer == null)
            {
                return 0;
            }
            // Same shape as the city lookup above, but keyed by resource type and level in the
            // grid table.
            grid_npc_randomInfo info = randomSer.GetInfo(resType, resLevel);
            if (info == null || info.Arrays == null || info.Arrays.Length == 0)
            {
                return 0;
            }
            return info.Arrays[0].Config;
        }

        public int GetGridNpcRandCount(int resType, int resLevel)
        {
            grid_npc_randomSerializer randomSer = API.Serial.GetSerializer<grid_npc_randomSerializer>();
            if (randomSer == null)
            {
                return 0;
            }
            grid_npc_randomInfo info = randomSer.GetInfo(resType, resLevel);
            return info == null ? 0 : info.Count;
        }

        #endregion

        /// <summary>
        /// The row with the NPC group in the table of the challenge level (RankChallenge50 to 80;
        /// any other level reads RankChallenge).
        /// </summary>
        public DRankChallengeInfo GetByNpcGroupID(DRankChaLevel rankChaLv, int npcGroupID)
        {
            // Each per-level table type is assigned to a DRankChallengeSer variable, so all of
            // them answer through its GetByNpcGroupID. The level only decides which table is
            // searched.
            DRankChallengeSer challengeSer = null;
            switch (rankChaLv)
            {
                case DRankChaLevel.Lv50:
                    challengeSer = API.Serial.GetXmlSerializer<DRankCha50Ser>(string.Empty);
                    break;
                case DRankChaLevel.Lv60:
                    challengeSer = API.Serial.GetXmlSerializer<DRankCha60Ser>(string.Empty);
                    break;
                case DRankChaLevel.Lv70:
                    challengeSer = API.Serial.GetXmlSerializer<DRankCha70Ser>(string.Empty);
                    break;
                case DRankChaLevel.Lv80:
                    challengeSer = API.Serial.GetXmlSerializer<DRankCha80Ser>(string.Empty);
                    break;
                default:
                    challengeSer = API.Serial.GetXmlSerializer<DRankChallengeSer>(string.Empty);
                    break;
            }
            // A table that API.Serial cannot supply gives null, the same as an NPC group that is
            // absent from the table.
            if (challengeSer == null)
            {
                return null;
            }
            return challengeSer.GetByNpcGroupID(npcGroupID);
        }
    }
}
