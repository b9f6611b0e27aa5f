/*
 * Stores war stratagem rows read from the "WarStratagem" table and offers three views of them: the
 * whole set as a new list, the rows split by their IsAttack flag, and a single row by ID. Rows
 * arrive through OnLogicExportXml, and the first call of a load sizes the array. Destroy clears
 * it, so every query returns an empty list or null until the next load.
 */
using UnityEngine;
using System.Collections.Generic;
using Civilization.Lanuch.XML;
using Civilization.GameLogic;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DStratagemWarSer : XmlSerializer
    {
        [SerializeField]
        private DStratagemWarInfo[] mArrays;

        public DStratagemWarSer()
            : base()
        {
        }

        public const string FileName = "WarStratagem";
        /// <summary>
        /// Sizes storage once from the first row's iMaxRows; each later row fills its own index.
        /// </summary>
        public override void OnLogicExportXml(int iMaxRows, int iRow, Civilization.Lanuch.XML.XMLNode table)
        {
            if (mArrays == null)
            {
                mArrays = new DStratagemWarInfo[iMaxRows];
            }
            mArrays[iRow] = new DStratagemWarInfo(table);
        }

        public override void Destroy()
        {
            this.mArrays = null;
            base.Destroy();
        }

        /// <summary>
        /// Returns a fresh list on each call, so callers may change it without touching the stored
        /// rows; empty if nothing is loaded.
        /// </summary>
        public List<DStratagemWarInfo> GetDStratagemWarInfo()
        {
            List<DStratagemWarInfo> list = new List<DStratagemWarInfo>();
            if (mArrays != null)
            {
                for (int i = 0; i < mArrays.Length; ++i)
                {
                    list.Add(mArrays[i]);
                }
            }
            return list;
        }

        /// <summary>
        /// isAttack true keeps rows with IsAttack 1, false keeps rows with IsAttack 0; rows holding
        /// any other value appear in neither list.
        /// </summary>
        public List<DStratagemWarInfo> GetDStratagemWarInfo(bool isAttack)
        {
            List<DStratagemWarInfo> list = new List<DStratagemWarInfo>();
            if (mArrays != null)
            {
                for (int i = 0; i < mArrays.Length; ++i)
                {
                    if (isAttack)
                    {
                        if (mArrays[i].IsAttack == 1)
                        {
                            list.Add(mArrays[i]);
                        }
                    }
                    else
                    {
                        if (mArrays[i].IsAttack == 0)
                        {
                            list.Add(mArrays[i]);
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Returns the first row whose ID matches; null slots are skipped.
        /// </summary>
        public DStratagemWarInfo GetDStratagemWarInfo(int id)
        {
            if (mArrays != null)
            {
                for (int i = 0; i < mArrays.Length; ++i)
                {
                    if (mArrays[i] != null && mArrays[i].ID == id)
                    {
                        return mArrays[i];
                    }
                }
            }
            return null;
        }
    }
}
