/*
 * Loads the HeroBondLevel table, where each row holds a BondID, a Level and a HeroInfo list of
 * heroes. OnLogicExportXml fills the array. On the first call to GetBondIDByHeroID, LoadBondDic
 * builds a cache from hero name to the distinct bond IDs that include that hero. Most other
 * lookups skip null rows and return the first match in table order. GetByBondID returns every
 * level of one bond, keyed by Level.
 */
using UnityEngine;
using Civilization.Lanuch.XML;
using System.Collections.Generic;
using Civilization.Lanuch.Serializer;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DHeroBondLevelSer : XmlSerializer
    {
        [SerializeField]
        private DHeroBondLevelInfo[] mArrays;
        //key:heroID value: bondIDList
        private Dictionary<string, List<int>> mHeroBondDic = null;


        public DHeroBondLevelSer()
        {
        }

        public string FileName
        {
            get
            {
                return GetXMLName("HeroBondLevel");
            }
        }

        /// <summary>
        /// The first call sizes the array from iMaxRows, and iRow must stay below that length.
        /// </summary>
        public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
        {
            if (mArrays == null)
            {
                mArrays = new DHeroBondLevelInfo[iMaxRows];
            }
            mArrays[iRow] = new DHeroBondLevelInfo(table);
        }


        /// <summary>
        /// Runs only while the cache is null and iterates mArrays, so rows must be loaded before
        /// the first GetBondIDByHeroID call.
        /// </summary>
        void LoadBondDic()
        {
            if (mHeroBondDic == null)
            {
                mHeroBondDic = new Dictionary<string, List<int>>();
                List<int> tempBondIDLists = null;
                DHeroBondLevelInfo tempInfo = null;
                List<SI_ItemInfo> tempHeroInfo = null;
                SI_ItemInfo tempHereInfo = null;
                for (int i = 0; i < mArrays.Length; i++)
                {
                    // Null rows and rows without a hero list add nothing to the cache.
                    tempInfo = mArrays[i];
                    if (tempInfo == null)
                    {
                        continue;
                    }

                    tempHeroInfo = tempInfo.HeroInfo;
                    if (tempHeroInfo == null)
                    {
                        continue;
                    }
                    for (int j = 0; j < tempHeroInfo.Count; j++)
                    {
                        tempHereInfo = tempHeroInfo[j];
                        if (tempHereInfo == null)
                        {
                            continue;
                        }
                        // Each hero is keyed by ItemName. The first time a hero appears, an empty
                        // list is created for it, and later rows add to that same list.
                        if (mHeroBondDic.ContainsKey(tempHereInfo.ItemName))
                        {

                            tempBondIDLists = mHeroBondDic[tempHereInfo.ItemName];
                        }
                        else
                        {
                            tempBondIDLists = new List<int>();
                            mHeroBondDic.Add(tempHereInfo.ItemName, tempBondIDLists);
                        }
                        // A bond has one row per level, and this check keeps each BondID once per
                        // hero. For example, a hero listed in bond 7 at levels 1 and 2 gets [7].
                        if (!tempBondIDLists.Contains(tempInfo.BondID))
                        {
                            tempBondIDLists.Add((tempInfo.BondID));
                        }
                    }
                }

            }
        }
        public override bool DataIsEmpty()
        {
            return mArrays == null;
        }


        public override void Destroy()
        {

            mArrays = null;

            base.Destroy();
        }

        /// <summary>
        /// Returns the cached list itself, not a copy, or null for a hero that appears in no bond.
        /// </summary>
        public List<int> GetBondIDByHeroID(string heroID)
        {
            LoadBondDic();
            if (mHeroBondDic != null && mHeroBondDic.ContainsKey(heroID))
            {
                return mHeroBondDic[heroID];
            }
            return null;
        }

        public DHeroBondLevelInfo GetByID(int id)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i] != null && mArrays[i].ID == id)
                {
                    return mArrays[i];
                }
            }
            return null;
        }
        /// <summary>
        /// Always returns a new dictionary, which is empty when nothing is loaded. If two rows
        /// share a BondID and Level, the first is kept.
        /// </summary>
        public Dictionary<int, DHeroBondLevelInfo> GetByBondID(int bondID)
        {
            Dictionary<int, DHeroBondLevelInfo> tempDic = new Dictionary<int, DHeroBondLevelInfo>();
            if (mArrays == null)
            {
                return tempDic;
            }
            DHeroBondLevelInfo tempInfo = null;
            for (int i = 0; i < mArrays.Length; i++)
            {
                tempInfo = mArrays[i];
                if (tempInfo != null && tempInfo.BondID == bondID && !tempDic.ContainsKey(tempInfo.Level))
                {
                    tempDic.Add(tempInfo.Level, tempInfo);
                }
            }
            return tempDic;
        }

        /// <summary>
        /// Needs both the bond and the level to match, and returns the first such row.
        /// </summary>
        public DHeroBondLevelInfo GetHeroBondInfoByBondIDAndBondLv(int bondId, int bondLv)
        {
            if (mArrays != null)
            {
                DHeroBondLevelInfo tempInfo = null;
                for (int i = 0; i < mArrays.Length; i++)
                {
                    tempInfo = mArrays[i];
                    if (tempInfo == null)
                    {
                        continue;
                    }
                    if (tempInfo.BondID == bondId && tempInfo.Level == bondLv)
                    {
                        return tempInfo;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first row in table order with this BondID whose HeroInfo lists heroID by
        /// ItemName, whatever its Level.
        /// </summary>
        public DHeroBondLevelInfo GetHeroMinBondInfoByBondID(int bondId, string heroID)
        {
            if (mArrays != null)
            {
                SI_ItemInfo tempHero = null;
                DHeroBondLevelInfo tempInfo = null;
                for (int i = 0; i < mArrays.Length; i++)
                {
                    tempInfo = mArrays[i];
                    if (tempInfo == null || tempInfo.HeroInfo == null)
                    {
                        continue;
                    }
                    if (tempInfo.BondID == bondId)
                    {
                        for (int j = 0; j < tempInfo.HeroInfo.Count; j++)
                        {
                            tempHero = tempInfo.HeroInfo[j];
                            if (tempHero != null && tempHero.ItemName == heroID)
                            {
                                return tempInfo;
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Ignores BondID, so it returns the first row of any bond at that level.
        /// </summary>
        public DHeroBondLevelInfo GetByLevel(int level)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i] != null && mArrays[i].Level == level)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        public DHeroBondLevelInfo GetByPackID(int packid)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i] != null && mArrays[i].PackID == packid)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// A row matches only when this exact HeroInfo list instance is passed in, since == on a
        /// List compares references.
        /// </summary>
        public DHeroBondLevelInfo GetByHeroInfo(List<SI_ItemInfo> heroinfo)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i].HeroInfo == heroinfo)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

    }

}
