/*
 * Loads the RegionClass table and exposes it both as the raw array and through single-field
 * lookups by type, parent, region ID or name. Each lookup returns the first row in load order
 * whose field matches. When several rows share a parent or type, only the earliest is found, so
 * callers that need all of them scan GetData instead. Lookups return null before loading or after
 * Destroy.
 */
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DRegionClassSer : XmlSerializer
    {
        [SerializeField]
        DRegionClassInfo[] mArrays;

        public string FileName
        {
            get 
            { 
                return GetXMLName("RegionClass"); 
            }
        }

        public override void OnLogicExportXml( int iMaxRows, int iRow, Lanuch.XML.XMLNode table )
        {
        	if( mArrays == null )
        	{
                // Sized from iMaxRows on the first call only; later calls fill slot iRow.
                mArrays = new DRegionClassInfo[iMaxRows];
        	}
        	mArrays[iRow] = new DRegionClassInfo(table);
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
        /// Returns the stored array itself rather than a copy, so a caller's changes affect every
        /// later lookup; it is null before loading.
        /// </summary>
        public DRegionClassInfo[] GetData()
        {
            return mArrays;
        }

        public DRegionClassInfo GetByType(int type)
        {
            if(mArrays == null)
            {
                return null;
            }

            for( int i = 0; i < mArrays.Length; ++i )
            {
                if( mArrays[i].Type == type )
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Several regions may share a parent; only the first in row order is returned.
        /// </summary>
        public DRegionClassInfo GetByParent(int parent)
        {
            if(mArrays == null)
            {
                return null;
            }

            for( int i = 0; i < mArrays.Length; ++i )
            {
                if( mArrays[i].Parent == parent )
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// First row with this RegionID; a repeated RegionID further down is never reached.
        /// </summary>
        public DRegionClassInfo GetByRegionID(int regionid)
        {
            if(mArrays == null)
            {
                return null;
            }

            for( int i = 0; i < mArrays.Length; ++i )
            {
                if( mArrays[i].RegionID == regionid )
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Name match is exact and case-sensitive.
        /// </summary>
        public DRegionClassInfo GetByName(string name)
        {
            if(mArrays == null)
            {
                return null;
            }

            for( int i = 0; i < mArrays.Length; ++i )
            {
                if( mArrays[i].Name == name )
                {
                    return mArrays[i];
                }
            }
            return null;
        }
    }
}
