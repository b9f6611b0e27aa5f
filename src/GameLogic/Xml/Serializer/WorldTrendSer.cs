/*
 * Loads the world trend table, one WorldTrendInfoExt per era, and answers era lookups through a
 * dictionary keyed by EraIndex. Init builds that dictionary on first use, and GetDic, GetTrendName
 * and GetWorldTrendInfo all go through it. The level cap methods scan mArrays directly, so they
 * work without the dictionary. Destroy clears the dictionary and drops the array.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;
using Civilization.Lanuch.Utils;
using Civilization.Lanuch.XML;
using static Civilization.GameLogic.API;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class WorldTrendSer : XmlSerializer
    {
        [SerializeField]
        private WorldTrendInfoExt[] mArrays;
        private bool bInit;
        private Dictionary<int, WorldTrendInfoExt> dictionary;
        public WorldTrendSer()
        { }

        public string FileName
        {
            get
            {
                // The name is built by GetXMLName from "WorldTrend" rather than returned as is.
                return GetXMLName("WorldTrend");
            }
        }

        public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
        {
            if (null == mArrays)
            {
                mArrays = new WorldTrendInfoExt[iMaxRows];
            }

            mArrays[iRow] = new WorldTrendInfoExt(table);
        }

        public override void Destroy()
        {
            mArrays = null;
            if (null != dictionary)
            {
                dictionary.Clear();
            }
            base.Destroy();
        }

        private void Init()
        {
            if (false == bInit)
            {
                if (null == dictionary)
                {
                    dictionary = new Dictionary<int, WorldTrendInfoExt>();

                }
                dictionary.Clear();
                int i = 0;
                WorldTrendInfoExt info = null;
                // Every EraIndex must be unique because Dictionary.Add throws on a repeated key.
                // mArrays must also be loaded before the first lookup.
                for (; i < mArrays.Length; i++)
                {
                    info = mArrays[i];
                    if (null != info)
                    {
                        dictionary.Add(info.EraIndex, info);
                    }
                }
                bInit = true;
            }
        }

        /// <summary>
        /// Returns the live dictionary, so changes made by a caller affect later lookups.
        /// </summary>
        public Dictionary<int, WorldTrendInfoExt> GetDic()
        {
            if (false == bInit)
            {
                Init();
            }
            return dictionary;
        }

        public string GetTrendName(int id)
        {
            if (false == bInit)
            {
                Init();
            }
            WorldTrendInfoExt info = null;
            // An unknown era gives string.Empty, not null.
            if (dictionary.TryGetValue(id,out info))
            {
                return info.AgeName;
            }

            return string.Empty;
        }

        public WorldTrendInfoExt GetWorldTrendInfo(int id)
        {
            WorldTrendInfoExt info = null;
            if (false == bInit)
            {
                Init();
            }
            WorldTrendInfoExt Inf = null;
            // An unknown id leaves info null, and null is returned.
            if (dictionary.TryGetValue(id, out Inf))
            {
                info = Inf;
            }
            return info;
        }

        /// <summary>
        /// 根据时代获取武将等级上限
        /// </summary>
        /// <param name="era"></param>
        /// <returns></returns>
        public int GetHeroLvLimitByTrend(int era)
        {
            // Hero and player caps share one formula, so a change to GetPlayerLvLimitByTrend
            // changes both.
            return GetPlayerLvLimitByTrend(era);
        }

        /// <summary>
        /// 根据时代获得玩家等级上限
        /// </summary>
        /// <param name="era"></param>
        /// <returns></returns>
        public int GetPlayerLvLimitByTrend(int era)
        {
            // Starts from a base of 20 and adds the PlayerLevelLimitAdd of every row whose
            // EraIndex is at or below era, in any row order. Example: rows for eras 1, 2 and 3
            // adding 10, 10 and 15 give 40 for era 2 and 55 for era 3. With no rows loaded the
            // result is 20.
            int basePlayerLevel = 20;
            if (mArrays != null)
            {
                for (int i = 0; i < mArrays.Length; ++i)
                {
                    if (mArrays[i] == null)
                    {
                        continue;
                    }
                    if (mArrays[i].EraIndex <= era)
                    {
                        basePlayerLevel += mArrays[i].PlayerLevelLimitAdd;
                    }
                }
            }
            return basePlayerLevel;
        }

    }
}
