/*
 * Turns a small table of DNewFormationChallengeCampLayoutInfo camp positions into layouts for any
 * number of camps. When more camps are wanted than the table holds, copies of the table's
 * positions are shifted along x. OnLogicExportXml loads the table by row index. GetInfos builds a
 * whole list, GetByID computes a single position by id, and Destroy clears the table before the
 * base cleanup.
 */
using System.Collections.Generic;
using UnityEngine;
namespace Civilization.GameLogic.Xml.Serializer
{
    public class DNewFormationChallengeCampLayoutSer : XmlSerializer
    {
        [UnityEngine.SerializeField]
        private DNewFormationChallengeCampLayoutInfo[] mArrays;

        public DNewFormationChallengeCampLayoutSer()
        {
        }

        public string FileName
        {
            get { return GetXMLName("NewFormationChallengeCampLayout"); }
        }
        public override void OnLogicExportXml(int iMaxRows, int iRow, Lanuch.XML.XMLNode table)
        {
            if (mArrays == null)
            {
                mArrays = new DNewFormationChallengeCampLayoutInfo[iMaxRows];
            }
            mArrays[iRow] = new DNewFormationChallengeCampLayoutInfo(table);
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
        /// Returns null for a non-positive count or when no table is loaded; otherwise the list
        /// holds exactly count entries.
        /// </summary>
        public List<DNewFormationChallengeCampLayoutInfo> GetInfos(int count)
        {
            if(mArrays==null || count<=0)
            {
                return null;
            }

            List<DNewFormationChallengeCampLayoutInfo> infos = new List<DNewFormationChallengeCampLayoutInfo>(count);
            // With a table of n rows, rows counts the full copies of the table that fit and maxID
            // is the leftover. For example, n=5 and count=12 give rows=2 and maxID=2.
            int rows = count / mArrays.Length;
            int maxID = count % mArrays.Length;
            // Fewer camps than table rows: the last count stored rows are added as they are, so
            // n=5 and count=3 gives rows 2, 3 and 4. These are the stored objects themselves, not
            // copies.
            if(rows<1)
            {
                int rowCount = count;
                if(rowCount>mArrays.Length)
                {
                    rowCount = mArrays.Length;
                }
                for(int i= mArrays.Length - rowCount; i< mArrays.Length;++i)
                {
                    infos.Add(mArrays[i]);
                }
            }

            if (rows >= 1)
            {
                int id = 0;
                // The leftover comes first: the last maxID rows are copied unshifted with fresh
                // ids starting at 0. For n=5 and count=12, rows 3 and 4 get ids 0 and 1.
                for (int i = mArrays.Length - maxID; i < mArrays.Length; ++i)
                {
                    Vector2 pos = new Vector2(mArrays[i].CampPos.x,mArrays[i].CampPos.y);
                    infos.Add(new DNewFormationChallengeCampLayoutInfo(id++,pos));
                }
                // Each full copy i shifts every table position by i along x while ids keep
                // counting. For n=5 and count=12, copy 1 takes ids 2 to 6 and copy 2 takes ids 7
                // to 11, so there are 2 + 2*5 = 12 entries.
                for(int i =1;i<=rows;++i)
                {
                    float row = i;
                    for (int j=0;j< mArrays.Length; ++j)
                    {
                        Vector2 pos = new Vector2(row+mArrays[j].CampPos.x, mArrays[j].CampPos.y);
                        infos.Add(new DNewFormationChallengeCampLayoutInfo(id++, pos));
                    }
                }
            }

            return infos;
        }

        /// <summary>
        /// Ids below the table size return the stored row. A larger id is offset along x by the
        /// last row's x times id / n, added to the position of row id % n. For example, with n=5,
        /// id=7 and a last-row x of 4, the result is (4, 0) plus row 2's position. The returned
        /// object is built new and carries id 7.
        /// </summary>
        public DNewFormationChallengeCampLayoutInfo GetByID(int id)
        {
            if (mArrays == null ||id<0)
            {
                return null;
            }
            int row = id / mArrays.Length;
            if(row == 0)
            {
                return mArrays[id];
            }

            Vector2 pos = new Vector2( mArrays[mArrays.Length - 1].CampPos.x*row,0) + mArrays[id % mArrays.Length].CampPos;
            return new DNewFormationChallengeCampLayoutInfo(id, pos);
        }
    }
}
