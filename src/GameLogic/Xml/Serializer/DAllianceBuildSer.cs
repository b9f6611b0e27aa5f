/*
 * Holds alliance building rows loaded from the table in an array and answers lookups over it. Most
 * lookups scan the array and return the first row in load order whose named field equals the
 * argument, or null when no data has loaded or nothing matches. GetDic instead builds a dictionary
 * keyed by ID from the array on first use, then returns that same dictionary afterwards. The file
 * name is resolved through the base class's GetXMLName.
 */
namespace Civilization.GameLogic.Xml.Serializer
{
    using Civilization.Lanuch.Serializer;
    using Civilization.Lanuch.Utils;
    using Civilization.Lanuch.XML;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class DAllianceBuildSer : XmlSerializer
    {
        [SerializeField]
        private DAllianceBuildInfo[] mArrays;
        /// <summary>
        /// Built lazily by InitDic from mArrays; unlike the array, it is not marked for
        /// serialization.
        /// </summary>
        private DictionaryEx<int, DAllianceBuildInfo> mAlliancebuildInfoDic;
        /// <summary>
        /// Set once InitDic has run. While it is true, GetDic returns the cached dictionary without
        /// rebuilding it.
        /// </summary>
        private bool Init;

        public DAllianceBuildSer()
        {
        }

        /// <summary>
        /// Clears and refills the dictionary from the array, skipping null rows and keeping the
        /// first row for each ID. Rows with IDs 1, 2, 1 give two keys, and the first ID 1 row is
        /// kept.
        /// </summary>
        private void InitDic()
        {
            if (null == this.mAlliancebuildInfoDic)
            {
                this.mAlliancebuildInfoDic = new DictionaryEx<int, DAllianceBuildInfo>();
            }
            this.mAlliancebuildInfoDic.Clear();
            DAllianceBuildInfo info = null;
            for (int i = 0; i < this.mArrays.Length; i++)
            {
                info = this.mArrays[i];
                if ((info != null) && !this.mAlliancebuildInfoDic.ContainsKey(info.ID))
                {
                    this.mAlliancebuildInfoDic.Add(info.ID, info);
                }
            }
            this.Init = true;
        }

        /// <summary>
        /// The array is sized by iMaxRows when the first row arrives, and each row goes to its own
        /// index.
        /// </summary>
        public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
        {
            if (this.mArrays == null)
            {
                this.mArrays = new DAllianceBuildInfo[iMaxRows];
            }
            this.mArrays[iRow] = new DAllianceBuildInfo(table);
        }

        /// <summary>
        /// Counts as empty when nothing has loaded or the array has no slots.
        /// </summary>
        public override bool DataIsEmpty()
        {
            return ((this.mArrays == null) || (this.mArrays.Length < 1));
        }

        public override void Destroy()
        {
            this.mArrays = null;
            base.Destroy();
        }

        /// <summary>
        /// Rows loaded after the first call do not appear, because Init stays true and the
        /// dictionary is not rebuilt.
        /// </summary>
        public DictionaryEx<int, DAllianceBuildInfo> GetDic()
        {
            if (!this.Init)
            {
                this.InitDic();
            }
            return this.mAlliancebuildInfoDic;
        }

        /// <summary>
        /// Scans the array instead of using the dictionary, so it works even if GetDic has never
        /// run. For a repeated ID it returns the first row, which matches the dictionary.
        /// </summary>
        public DAllianceBuildInfo GetByID(int id)
        {
            if (this.mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < this.mArrays.Length; i++)
            {
                if (this.mArrays[i].ID == id)
                {
                    return this.mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Several rows can share a Type, and only the first in load order is returned.
        /// </summary>
        public DAllianceBuildInfo GetByType(int type)
        {
            if (this.mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < this.mArrays.Length; i++)
            {
                if (this.mArrays[i].Type == type)
                {
                    return this.mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Matches the name with ==, so the match is exact and case-sensitive.
        /// </summary>
        public DAllianceBuildInfo GetByName(string name)
        {
            if (this.mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < this.mArrays.Length; i++)
            {
                if (this.mArrays[i].Name == name)
                {
                    return this.mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// The list argument is compared with ==, which for List is reference equality. Only the
        /// very list object held by a row matches, not a separate list with equal items.
        /// </summary>
        public DAllianceBuildInfo GetByLevelProp(List<II_ItemInfo> levelprop)
        {
            if (this.mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < this.mArrays.Length; i++)
            {
                if (this.mArrays[i].LevelProp == levelprop)
                {
                    return this.mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Compares the integer CanLevelUp field; when many rows share a value, the earliest is
        /// returned.
        /// </summary>
        public DAllianceBuildInfo GetByCanLevelUp(int canlevelup)
        {
            if (this.mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < this.mArrays.Length; i++)
            {
                if (this.mArrays[i].CanLevelUp == canlevelup)
                {
                    return this.mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Uses the same first-match scan over the CanTans field.
        /// </summary>
        public DAllianceBuildInfo GetByCanTans(int cantans)
        {
            if (this.mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < this.mArrays.Length; i++)
            {
                if (this.mArrays[i].CanTans == cantans)
                {
                    return this.mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Matches the integer MaxDur field exactly.
        /// </summary>
        public DAllianceBuildInfo GetByMaxDur(int maxdur)
        {
            if (this.mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < this.mArrays.Length; i++)
            {
                if (this.mArrays[i].MaxDur == maxdur)
                {
                    return this.mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// With MaxBuildArmy values 3, 5, 5 in load order, asking for 5 returns the second row, and
        /// the third is never reached.
        /// </summary>
        public DAllianceBuildInfo GetByMaxBuildArmy(int maxbuildarmy)
        {
            if (this.mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < this.mArrays.Length; i++)
            {
                if (this.mArrays[i].MaxBuildArmy == maxbuildarmy)
                {
                    return this.mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Uses integer equality on SingleProvinceCountsMax; a value that no row holds simply
        /// yields null.
        /// </summary>
        public DAllianceBuildInfo GetBySingleProvinceCountsMax(int singleprovincecountsmax)
        {
            if (this.mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < this.mArrays.Length; i++)
            {
                if (this.mArrays[i].SingleProvinceCountsMax == singleprovincecountsmax)
                {
                    return this.mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// The array null check runs before the loop, so an unloaded table returns null instead of
        /// scanning.
        /// </summary>
        public DAllianceBuildInfo GetBySelfProvinceLimit(int selfprovincelimit)
        {
            if (this.mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < this.mArrays.Length; i++)
            {
                if (this.mArrays[i].SelfProvinceLimit == selfprovincelimit)
                {
                    return this.mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first row whose AreaCountsMax equals the argument; zero is treated like any
        /// other value.
        /// </summary>
        public DAllianceBuildInfo GetByAreaCountsMax(int areacountsmax)
        {
            if (this.mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < this.mArrays.Length; i++)
            {
                if (this.mArrays[i].AreaCountsMax == areacountsmax)
                {
                    return this.mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// With BuffID values 0, 12, 12, asking for 12 returns the second row.
        /// </summary>
        public DAllianceBuildInfo GetByBuffID(int buffid)
        {
            if (this.mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < this.mArrays.Length; i++)
            {
                if (this.mArrays[i].BuffID == buffid)
                {
                    return this.mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// The field name is used as it stands. Matching is plain integer equality, and the first
        /// row wins.
        /// </summary>
        public DAllianceBuildInfo GetByArmySoliders(int armysoliders)
        {
            if (this.mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < this.mArrays.Length; i++)
            {
                if (this.mArrays[i].ArmySoliders == armysoliders)
                {
                    return this.mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// If several rows require the same guild level limit, only the first in load order is
        /// returned.
        /// </summary>
        public DAllianceBuildInfo GetByGuildLevelLimit(int guildlevellimit)
        {
            if (this.mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < this.mArrays.Length; i++)
            {
                if (this.mArrays[i].GuildLevelLimit == guildlevellimit)
                {
                    return this.mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// As with GetByLevelProp, the list is matched by reference, so a newly built list with the
        /// same items finds nothing.
        /// </summary>
        public DAllianceBuildInfo GetByWorldTrend(List<IS_ItemInfo> worldtrend)
        {
            if (this.mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < this.mArrays.Length; i++)
            {
                if (this.mArrays[i].WorldTrend == worldtrend)
                {
                    return this.mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Uses an exact string match; a null argument matches only a row whose TextureName is also
        /// null.
        /// </summary>
        public DAllianceBuildInfo GetByTextureName(string texturename)
        {
            if (this.mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < this.mArrays.Length; i++)
            {
                if (this.mArrays[i].TextureName == texturename)
                {
                    return this.mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Matches the whole Desc text exactly, so any difference in whitespace or case gives null.
        /// </summary>
        public DAllianceBuildInfo GetByDesc(string desc)
        {
            if (this.mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < this.mArrays.Length; i++)
            {
                if (this.mArrays[i].Desc == desc)
                {
                    return this.mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Condition is compared as a raw string and not parsed, so two different spellings of the
        /// same condition do not match each other.
        /// </summary>
        public DAllianceBuildInfo GetByCondition(string condition)
        {
            if (this.mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < this.mArrays.Length; i++)
            {
                if (this.mArrays[i].Condition == condition)
                {
                    return this.mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// EffectID is a string, unlike the integer BuffID and AreaBuffID, so the argument must
        /// match its text exactly.
        /// </summary>
        public DAllianceBuildInfo GetByEffectID(string effectid)
        {
            if (this.mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < this.mArrays.Length; i++)
            {
                if (this.mArrays[i].EffectID == effectid)
                {
                    return this.mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Matches NeedRes as raw text, and the first row with identical text is returned.
        /// </summary>
        public DAllianceBuildInfo GetByNeedRes(string needres)
        {
            if (this.mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < this.mArrays.Length; i++)
            {
                if (this.mArrays[i].NeedRes == needres)
                {
                    return this.mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Compares ConsumeText exactly, and returns null when the table has not loaded.
        /// </summary>
        public DAllianceBuildInfo GetByConsumeText(string consumetext)
        {
            if (this.mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < this.mArrays.Length; i++)
            {
                if (this.mArrays[i].ConsumeText == consumetext)
                {
                    return this.mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Matches AreaBuffID as an integer; it is a separate field from BuffID.
        /// </summary>
        public DAllianceBuildInfo GetByAreaBuffID(int areabuffid)
        {
            if (this.mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < this.mArrays.Length; i++)
            {
                if (this.mArrays[i].AreaBuffID == areabuffid)
                {
                    return this.mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first row whose NoCity equals the argument; asking for 1, for example, gives
        /// the first row holding 1.
        /// </summary>
        public DAllianceBuildInfo GetByNoCity(int nocity)
        {
            if (this.mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < this.mArrays.Length; i++)
            {
                if (this.mArrays[i].NoCity == nocity)
                {
                    return this.mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Uses the same first-match integer scan over HideBuild.
        /// </summary>
        public DAllianceBuildInfo GetByHideBuild(int hidebuild)
        {
            if (this.mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < this.mArrays.Length; i++)
            {
                if (this.mArrays[i].HideBuild == hidebuild)
                {
                    return this.mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Computed on each read from the base class's GetXMLName with the base name.
        /// </summary>
        public string FileName
        {
            get
            {
                return base.GetXMLName("AllianceBuild");
            }
        }
    }
}
