/*
 * Keeps soldier sub-type rows from the "SoldierSubType" table and answers lookups keyed mostly on
 * SoldierSubType. A lookup returns the first matching row itself, or its icon, battle models, base
 * type, sub-class or actor type. OnLogicExportXml stores the rows, sized on the first row, and
 * DataIsEmpty reports true until that happens and again after Destroy. Only GetInfo and
 * GetInfoBySubSoldierType check for an unloaded array; the other lookups expect rows to be loaded.
 * When nothing matches, each lookup returns its own default: null, an empty string, -1, 0 or
 * SoldierSubClassEnum.None.
 */
using System.Collections.Generic;
using Civilization.Lanuch.XML;
using Civilization.GameLogic;
using Civilization;
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DSubSoldierTypeInfoSer : XmlSerializer
    {
        public const string FileName = "SoldierSubType";
        [SerializeField]
        private DSubSoldierTypeInfo[] mArrays;

        public DSubSoldierTypeInfoSer()
            : base()
        {
        }

        /// <summary>
        /// The first call allocates iMaxRows slots; each call then fills slot iRow.
        /// </summary>
        public override void OnLogicExportXml(int iMaxRows, int iRow, Civilization.Lanuch.XML.XMLNode table)
        {
            if (mArrays == null)
            {
                mArrays = new DSubSoldierTypeInfo[iMaxRows];
            }
            mArrays[iRow] = new DSubSoldierTypeInfo(table);
        }
        /// <summary>
        /// True only while no row has been stored.
        /// </summary>
        public override bool DataIsEmpty()
        {
            return mArrays == null;
        }
        public override void Destroy()
        {
            this.mArrays = null;
            base.Destroy();
        }
        /// <summary>
        /// Matches on ID, unlike the lookups below, which match on SoldierSubType.
        /// </summary>
        public DSubSoldierTypeInfo GetInfo(int id)
        {
            if (null == this.mArrays) { return null; }

            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (null != mArrays[i] && mArrays[i].ID == id)
                {
                    return mArrays[i];
                }
            }

            return null;
        }
        public DSubSoldierTypeInfo GetInfoBySubSoldierType(int subSoldierType)
        {
            if (null == this.mArrays) { return null; }

            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (null != mArrays[i] && mArrays[i].SoldierSubType == subSoldierType)
                {
                    return mArrays[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Returns an empty string when no row has this sub-type.
        /// </summary>
        public string GetSoldierTypeIcon(int soldierType)
        {
            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (mArrays[i].SoldierSubType == soldierType)
                {
                    return mArrays[i].Icon;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Each side falls back to the other side's model when its own is empty, so a row with only
        /// an Asia model yields that model for both. When no row matches, both refs keep the
        /// caller's values.
        /// </summary>
        public void GetSoldierModel(int soldierType, ref string euroModel, ref string asiaModel)
        {
            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (mArrays[i].SoldierSubType == soldierType)
                {
                    if (string.IsNullOrEmpty(mArrays[i].EuroBattleModel))
                    {
                        euroModel = mArrays[i].AsiaBattleModel;
                    }
                    else
                    {
                        euroModel = mArrays[i].EuroBattleModel;
                    }

                    if (string.IsNullOrEmpty(mArrays[i].AsiaBattleModel))
                    {
                        asiaModel = mArrays[i].EuroBattleModel;
                    }
                    else
                    {
                        asiaModel = mArrays[i].AsiaBattleModel;
                    }
                    // Stops at the first matching row.
                    break;
                }
            }
        }

        public string GetTransformSoldierModel(int soldierType)
        {
            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (mArrays[i].SoldierSubType == soldierType)
                {
                    return mArrays[i].TransformBattleModel;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Returns -1 when no row matches, so callers can tell absence from a real type.
        /// </summary>
        public int GetSoldierType(int subSoldierType)
        {
            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (mArrays[i].SoldierSubType == subSoldierType)
                {
                    return mArrays[i].SoldierType1;
                }
            }
            return -1;
        }

        public SoldierSubClassEnum GetSoldierSubClass(int subSoldierType)
        {
            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (mArrays[i].SoldierSubType == subSoldierType)
                {
                    return mArrays[i].SoldierSubClass;
                }
            }
            return SoldierSubClassEnum.None;
        }

        /// <summary>
        /// Returns 0 when no row matches.
        /// </summary>
        public int GetActorType(int subSoldierType)
        {
            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (mArrays[i].SoldierSubType == subSoldierType)
                {
                    return mArrays[i].ActorType;
                }
            }
            return 0;
        }

        public DSubSoldierTypeInfo GetSoldierDataByType(int nSubSodierType)
        {
            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (mArrays[i].SoldierSubType == nSubSodierType)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Collects every row of the given sub-class in table order; the list is empty when there
        /// are none.
        /// </summary>
        public List<DSubSoldierTypeInfo> GetBySoldierSubClass(SoldierSubClassEnum soldierSubClass)
        {
            List<DSubSoldierTypeInfo> info = new List<DSubSoldierTypeInfo>();
            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (mArrays[i].SoldierSubClass == soldierSubClass)
                {
                    info.Add(mArrays[i]);
                }
            }
            return info;
        }
    }
}
