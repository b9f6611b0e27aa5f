/*
 * Keeps march skill rows from an XML table and looks them up by skill ID, stamina, range list,
 * article or description. A helper also reads the range for a given skill level. Rows come through
 * OnLogicExportXml, which sizes the array on the first call; DataIsEmpty reports true until then
 * and after Destroy. Every lookup scans in table order and returns the first hit. When nothing
 * fits, lookups return null and the range helper returns 0.
 */
using System;
using UnityEngine;
using Civilization.Lanuch.XML;
using Civilization.GameLogic;
using Civilization;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class Dskill_marchSer : XmlSerializer
    {
        [SerializeField]
        private Dskill_marchInfo[] mArrays;

        public Dskill_marchSer()
            : base()
        {
        }

        public string FileName { get { return GetXMLName("skill_march"); } }

        /// <summary>
        /// The first call fixes the array length from iMaxRows; each call fills index iRow.
        /// </summary>
        public override void OnLogicExportXml(int iMaxRows, int iRow, Civilization.Lanuch.XML.XMLNode table)
        {
            if (mArrays == null)
            {
                mArrays = new Dskill_marchInfo[iMaxRows];
            }
            mArrays[iRow] = new Dskill_marchInfo(table);
        }
        public override bool DataIsEmpty()
        {
            return mArrays == null;
        }
        public override void Destroy()
        {
            this.mArrays = null;
            base.Destroy();
        }
        public Dskill_marchInfo GetBySkillid(int skillid)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (mArrays[i].Skillid == skillid)
                {
                    return mArrays[i];
                }
            }
            return null;
        }
        /// <summary>
        /// skillLv is 1-based, so level 3 reads Range[2]. A row whose Range is missing or shorter
        /// than skillLv is passed over and the scan continues. A later row with the same skill ID
        /// and a longer list can therefore still answer; 0 means no row could.
        /// </summary>
        public int GetRangeBySkillidAndSkillLv(int skillid, int skillLv)
        {
            if (mArrays == null)
            {
                return 0;
            }
            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (mArrays[i].Skillid == skillid && mArrays[i].Range != null && skillLv <= mArrays[i].Range.Count)
                {
                    return mArrays[i].Range[skillLv - 1];
                }
            }
            return 0;
        }
        public Dskill_marchInfo GetByStamina(int stamina)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (mArrays[i].Stamina == stamina)
                {
                    return mArrays[i];
                }
            }
            return null;
        }
        public Dskill_marchInfo GetByRange(System.Collections.Generic.List<int> range)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (mArrays[i].Range == range)
                {
                    return mArrays[i];
                }
            }
            return null;
        }
        public Dskill_marchInfo GetByArticle(int article)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (mArrays[i].Article == article)
                {
                    return mArrays[i];
                }
            }
            return null;
        }
        /// <summary>
        /// Exact string comparison on Desc.
        /// </summary>
        public Dskill_marchInfo GetByDesc(string desc)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (mArrays[i].Desc == desc)
                {
                    return mArrays[i];
                }
            }
            return null;
        }
    }
}
