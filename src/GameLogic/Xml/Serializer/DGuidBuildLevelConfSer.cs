/*
 * Loads the GuidBuildLevelConf table, where each row belongs to a CityType and a Level. Rows are
 * kept in an array filled by OnLogicExportXml. On the first call to GetByLevel or GetMaxLevel,
 * Init builds two indexes from that array: one maps a key made from CityType and Level to the row,
 * and the other maps each CityType to its highest Level. The indexes are built once and reused
 * until Destroy clears bInit. All other lookups ignore the indexes and scan the array for the
 * first row with an equal field.
 */
using UnityEngine;
using Civilization.Lanuch.XML;
using System.Collections.Generic;
using Civilization.Lanuch.Utils;
using Civilization.Lanuch.Serializer;

namespace Civilization.GameLogic.Xml.Serializer
{

    public class DGuidBuildLevelConfSer : XmlSerializer
    {

        /// <summary>
        /// The index keyed by LaunchUtils.GenerateKey(CityType, Level). It holds the first row seen
        /// for each key.
        /// </summary>
        private Dictionary<int, DGuidBuildLevelConfInfo> dictionary;
        /// <summary>
        /// Maps each CityType to the highest Level found among its rows.
        /// </summary>
        private Dictionary<int, int> MaxLevel;
        /// <summary>
        /// Records whether the two indexes have been built. While it is true, Init does nothing, so
        /// rows loaded afterwards are not indexed until Destroy resets it.
        /// </summary>
        private bool bInit;

        [SerializeField]
        private DGuidBuildLevelConfInfo[] mArrays;


         public DGuidBuildLevelConfSer()
        {
        }

             public string FileName
        {

            get
            {
                return GetXMLName("GuidBuildLevelConf");
            }

        }


             /// <summary>
             /// Builds both indexes in a single pass over the array. The rows must therefore be
             /// fully loaded before the first indexed lookup.
             /// </summary>
             private void Init()
        {
            if (!bInit)
            {
                // Creates the dictionaries only once and reuses them on later rebuilds.
                if (dictionary == null)
                {
                    dictionary = new Dictionary<int, DGuidBuildLevelConfInfo>();
                }

                if (MaxLevel == null)
                {
                    MaxLevel = new Dictionary<int, int>();
                }

                // Clearing first removes entries left from a previous load before a rebuild after
                // Destroy.
                MaxLevel.Clear();
                dictionary.Clear();

                if (mArrays != null && mArrays.Length > 0)
                {
                    DGuidBuildLevelConfInfo item = null;
                    int key = 0;

                    for (int i = 0; i < mArrays.Length; i++)
                    {
                        item = mArrays[i];
                        // Null slots are skipped, so an unfilled row cannot take part in either
                        // index.
                        if (item != null)
                        {
                            key = LaunchUtils.GenerateKey(item.CityType, item.Level);
                            // When two rows share a CityType and Level, the earlier row stays in
                            // the index and the later one is ignored.
                            if (!dictionary.ContainsKey(key))
                            {
                                dictionary.Add(key, item);
                            }
                            else
                            {
                            }
                            // The first row of a city type seeds its maximum, and later rows raise
                            // it only when higher. For example, levels 1, 5 and 2 for CityType 3
                            // leave MaxLevel[3] at 5.
                            if (!MaxLevel.ContainsKey(item.CityType))
                            {
                                MaxLevel.Add(item.CityType, item.Level);
                            }
                            else
                            {
                                if (item.Level > MaxLevel[item.CityType])
                                {
                                    MaxLevel[item.CityType] = item.Level;
                                }
                            }
                        }
                    }
                }

                // Set even when the array is null or empty, so the empty indexes are kept until
                // Destroy.
                bInit = true;
            }
        }

        /// <summary>
        /// The first call allocates the array from iMaxRows, and iRow must stay below that length
        /// on later calls.
        /// </summary>
        public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
        {

            if (mArrays == null)
            {
                mArrays = new DGuidBuildLevelConfInfo[iMaxRows];
            }

            mArrays[iRow] = new DGuidBuildLevelConfInfo(table);
           
        }


        public override void Destroy()
        {

            mArrays = null;
            // Clearing the flag makes the next indexed lookup rebuild both dictionaries from the
            // rows loaded at that time.
            bInit = false;

            base.Destroy();
        }


        /// <summary>
        /// Builds the indexes on demand, then reads the city type's highest level.
        /// </summary>
        public int GetMaxLevel(int CityType)
        {
            if (!bInit)
            {
                Init();
            }

            int topLevel = 0;
            // TryGetValue leaves topLevel at 0 for an unknown CityType, so 0 means the city type
            // has no rows.
            MaxLevel.TryGetValue(CityType, out topLevel);
            return topLevel;
        }
        public DGuidBuildLevelConfInfo GetByID(int id)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i].ID == id)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first row of that city type in table order, whatever its level. GetByLevel
        /// gives the row for one exact level.
        /// </summary>
        public DGuidBuildLevelConfInfo GetByCityType(int citytype)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i].CityType == citytype)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// This indexed lookup builds the dictionaries on first use and then finds a row by its
        /// composite key without scanning the array.
        /// </summary>
        public DGuidBuildLevelConfInfo GetByLevel(int cityType, int level)
        {
            if (!bInit)
            {
                Init();
            }

            // The key must be made exactly as in Init, with the same argument order, or the lookup
            // will miss.
            int key = LaunchUtils.GenerateKey(cityType, level);

            DGuidBuildLevelConfInfo item = null;
            if (dictionary.TryGetValue(key, out item))
            {
                return item;
            }
            return null;
        }

        /// <summary>
        /// This lookup and the single-field ones after it each scan in table order and return the
        /// first row whose field equals the argument, or null.
        /// </summary>
        public DGuidBuildLevelConfInfo GetByGuildLevelLimit(int guildlevellimit)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i].GuildLevelLimit == guildlevellimit)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// == on a List compares references, so a row matches only when its own ConsTab list
        /// instance is passed in, not an equal copy.
        /// </summary>
        public DGuidBuildLevelConfInfo GetByConsTab(List<II_ItemInfo> constab)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i].ConsTab == constab)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        public DGuidBuildLevelConfInfo GetByLevelUpTime(int leveluptime)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i].LevelUpTime == leveluptime)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        public DGuidBuildLevelConfInfo GetByBuffID(int buffid)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i].BuffID == buffid)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        public DGuidBuildLevelConfInfo GetByArmyCapa(int armycapa)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i].ArmyCapa == armycapa)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        public DGuidBuildLevelConfInfo GetByMaxDur(int maxdur)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i].MaxDur == maxdur)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// As with ConsTab, the match is by list reference, not by list contents.
        /// </summary>
        public DGuidBuildLevelConfInfo GetByEraLimit(List<IS_ItemInfo> eralimit)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i].EraLimit == eralimit)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        public DGuidBuildLevelConfInfo GetByBattleBuff(int battlebuff)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i].BattleBuff == battlebuff)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        public DGuidBuildLevelConfInfo GetByBattleBuffRange(int battlebuffrange)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i].BattleBuffRange == battlebuffrange)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        public DGuidBuildLevelConfInfo GetByBattleBuffTerrain(int battlebuffterrain)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i].BattleBuffTerrain == battlebuffterrain)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        public DGuidBuildLevelConfInfo GetByAreaBuffID(int areabuffid)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i].AreaBuffID == areabuffid)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        public DGuidBuildLevelConfInfo GetByBuildConsOrder(int buildconsorder)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i].BuildConsOrder == buildconsorder)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        public DGuidBuildLevelConfInfo GetByLevelUpConsOrder(int levelupconsorder)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i].LevelUpConsOrder == levelupconsorder)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

    }

}
