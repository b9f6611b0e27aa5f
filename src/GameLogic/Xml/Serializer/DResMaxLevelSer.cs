/*
 * Loads the ResMaxLevel table and finds rows by ID, by resource type and level together, or by
 * single fields. The combined lookup picks out one row when a resource type has one row per level.
 * The single-field lookups return the first row in load order and ignore every other field. All
 * lookups return null before loading or after Destroy.
 */
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DResMaxLevelSer : XmlSerializer
    {
        [SerializeField]
        DResMaxLevelInfo[] mArrays;

        public string FileName
        {
            get 
            { 
                return GetXMLName("ResMaxLevel"); 
            }
        }

        public override void OnLogicExportXml( int iMaxRows, int iRow, Lanuch.XML.XMLNode table )
        {
        	if( mArrays == null )
        	{
                // Sized from iMaxRows on the first call only; later calls fill slot iRow.
                mArrays = new DResMaxLevelInfo[iMaxRows];
        	}
        	mArrays[iRow] = new DResMaxLevelInfo(table);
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

        public DResMaxLevelInfo GetByID(int id)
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
        /// Both conditions must hold on the same row. For restype 2 and resLv 3, a row of type 2 at
        /// level 1 and a row of type 3 at level 3 are both skipped.
        /// </summary>
        public DResMaxLevelInfo GetByResTypeAndResLv(int restype, int resLv)
        {
            if (mArrays == null)
            {
                return null;
            }

            for (int i = 0; i < mArrays.Length; ++i)
            {
                if (mArrays[i].ResType == restype && mArrays[i].ResLevel == resLv)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// When a type has a row per level, this returns whichever of them comes first in the
        /// table, not necessarily the lowest level.
        /// </summary>
        public DResMaxLevelInfo GetByResType(int restype)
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

        /// <summary>
        /// Matches on level alone, so the first row at this level may belong to any resource type.
        /// </summary>
        public DResMaxLevelInfo GetByResLevel(int reslevel)
        {
            if(mArrays == null)
            {
                return null;
            }

            for( int i = 0; i < mArrays.Length; ++i )
            {
                if( mArrays[i].ResLevel == reslevel )
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Matches the MaxLevel value itself, so rows of different types with the same cap cannot
        /// be told apart here.
        /// </summary>
        public DResMaxLevelInfo GetByMaxLevel(int maxlevel)
        {
            if(mArrays == null)
            {
                return null;
            }

            for( int i = 0; i < mArrays.Length; ++i )
            {
                if( mArrays[i].MaxLevel == maxlevel )
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Exact string comparison on Remarks2; first match in row order.
        /// </summary>
        public DResMaxLevelInfo GetByRemarks2(string remarks2)
        {
            if(mArrays == null)
            {
                return null;
            }

            for( int i = 0; i < mArrays.Length; ++i )
            {
                if( mArrays[i].Remarks2 == remarks2 )
                {
                    return mArrays[i];
                }
            }
            return null;
        }
    }
}
