/*
 * Holds tips style rows from an XML table and finds one by a single field: description text, city
 * type or one of three display flags. OnLogicExportXml stores rows one at a time, allocating the
 * array on the first call. Each lookup scans in table order and returns the first match, or null
 * before loading or after Destroy. Several rows may share a flag value, so the flag lookups return
 * only the earliest such row.
 */
using UnityEngine;
using Civilization.Lanuch.XML;
using Civilization.GameLogic;
using Civilization;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DTipsStyleConfSer : XmlSerializer
    {
        [SerializeField]
        private DTipsStyleConfInfo[] mArrays;

        public DTipsStyleConfSer()
            : base()
        {
        }

        public string FileName { get { return GetXMLName("TipsStyleConf"); } }

        /// <summary>
        /// 读取 XML
        /// </summary>
        /// <param name="iMaxRows"></param>
        /// <param name="iRow"></param>
        /// <param name="table"></param>
        public override void OnLogicExportXml(int iMaxRows, int iRow, Civilization.Lanuch.XML.XMLNode table)
        {
            // The array size is fixed from the first row's iMaxRows for the whole load.
            if (mArrays == null)
            {
                mArrays = new DTipsStyleConfInfo[iMaxRows];
            }
            mArrays[iRow] = new DTipsStyleConfInfo(table);
        }
        /// <summary>
        /// Clearing the array lets the next load allocate for a new row count.
        /// </summary>
        public override void Destroy()
        {
            this.mArrays = null;
            base.Destroy();
        }
        /// <summary>
        /// Uses plain string equality, so case and spacing must match exactly.
        /// </summary>
        public DTipsStyleConfInfo GetByDes(string des)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (mArrays[i].Des == des)
                {
                    return mArrays[i];
                }
            }
            return null;
        }
        public DTipsStyleConfInfo GetByCityType(int citytype)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (mArrays[i].CityType == citytype)
                {
                    return mArrays[i];
                }
            }
            return null;
        }
        /// <summary>
        /// For example, if several rows have ShowDesc 1, all of them match and the earliest in
        /// table order is returned.
        /// </summary>
        public DTipsStyleConfInfo GetByShowDesc(int showdesc)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (mArrays[i].ShowDesc == showdesc)
                {
                    return mArrays[i];
                }
            }
            return null;
        }
        public DTipsStyleConfInfo GetByShowDefend(int showdefend)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (mArrays[i].ShowDefend == showdefend)
                {
                    return mArrays[i];
                }
            }
            return null;
        }
        public DTipsStyleConfInfo GetByShowTileBuff(int showtilebuff)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (mArrays[i].ShowTileBuff == showtilebuff)
                {
                    return mArrays[i];
                }
            }
            return null;
        }
    }
}
