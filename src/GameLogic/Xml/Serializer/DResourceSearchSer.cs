/*
 * Loads the ResourceSearch table and serves it either as a filtered list per show type or through
 * first-match lookups. GetResInfoList is the collecting query. It always returns a list, empty
 * when nothing is loaded or nothing matches. The GetBy methods return one row or null. The
 * level-range lookup compares whole lists by content.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DResourceSearchSer : XmlSerializer
    {
        [SerializeField]
        DResourceSearchInfo[] mArrays;

        public string FileName
        {
            get 
            { 
                return GetXMLName("ResourceSearch"); 
            }
        }

        public override void OnLogicExportXml( int iMaxRows, int iRow, Lanuch.XML.XMLNode table )
        {
        	if( mArrays == null )
        	{
                // Sized from iMaxRows on the first call only; later calls fill slot iRow.
                mArrays = new DResourceSearchInfo[iMaxRows];
        	}
        	mArrays[iRow] = new DResourceSearchInfo(table);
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
        /// Collects every non-null row whose ShowType equals type, keeping table order. With show
        /// types 1, 2 and 1 and type 1, it returns the first and third rows.
        /// </summary>
        public List<DResourceSearchInfo> GetResInfoList(int type)
        {
            List<DResourceSearchInfo> list = new List<DResourceSearchInfo>();
            if (mArrays != null)
            {
                for (int i = 0; i < mArrays.Length; ++i )
                {
                    DResourceSearchInfo res = mArrays[i];
                    // Skips slots that no call to OnLogicExportXml filled.
                    if (res == null)
                        continue;

                    if (res.ShowType != type)
                        continue;

                    list.Add(res);
                }
            }
            return list;
        }


        public DResourceSearchInfo GetByID(int id)
        {
            if(mArrays == null)
            {
                return null;
            }

            for( int i = 0; i < mArrays.Length; ++i )
            {
                if( mArrays[i].ID == id )
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Returns only the first row of this show type; GetResInfoList returns all of them.
        /// </summary>
        public DResourceSearchInfo GetByShowType(int showtype)
        {
            if(mArrays == null)
            {
                return null;
            }

            for( int i = 0; i < mArrays.Length; ++i )
            {
                if( mArrays[i].ShowType == showtype )
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        public DResourceSearchInfo GetByResType(int restype)
        {
            if(mArrays == null)
            {
                return null;
            }

            for( int i = 0; i < mArrays.Length; ++i )
            {
                if( mArrays[i].ResType == restype )
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        public DResourceSearchInfo GetByIcon(string icon)
        {
            if(mArrays == null)
            {
                return null;
            }

            for( int i = 0; i < mArrays.Length; ++i )
            {
                if( mArrays[i].Icon == icon )
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        public DResourceSearchInfo GetByLevelRange(List<int> levelrange)
        {
            if(mArrays == null)
            {
                return null;
            }

            for( int i = 0; i < mArrays.Length; ++i )
            {
                // Matches on the same reference (including both null), or on the same elements in
                // the same order; [1, 10] does not match [10, 1].
                if( mArrays[i].LevelRange == levelrange || ( mArrays[i].LevelRange != null && levelrange != null && mArrays[i].LevelRange.SequenceEqual(levelrange) ) )
                {
                    return mArrays[i];
                }
            }
            return null;
        }
    }
}
