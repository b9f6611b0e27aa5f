/*
 * Loads the RoleHeadRole table one row per call and offers the whole array through Data, plus
 * lookups by ID or role config string. Lookups return the first match in row order, or null before
 * loading or after Destroy.
 */
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DRoleHeadRoleSer : XmlSerializer
    {
        [SerializeField]
        DRoleHeadRoleInfo[] mArrays;

        public string FileName
        {
            get 
            { 
                return GetXMLName("RoleHeadRole"); 
            }
        }
        
        /// <summary>
        /// Hands out the stored array itself; a caller that keeps it still holds the old rows after
        /// Destroy sets the field to null.
        /// </summary>
        public DRoleHeadRoleInfo[] Data
        {
            get { return mArrays; }
        }

        public override void OnLogicExportXml( int iMaxRows, int iRow, Lanuch.XML.XMLNode table )
        {
        	if( mArrays == null )
        	{
                // Sized from iMaxRows on the first call only; later calls fill slot iRow.
                mArrays = new DRoleHeadRoleInfo[iMaxRows];
        	}
        	mArrays[iRow] = new DRoleHeadRoleInfo(table);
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

        public DRoleHeadRoleInfo GetByID(int id)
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
        /// Exact string match on RoleConfig; the first row in load order wins.
        /// </summary>
        public DRoleHeadRoleInfo GetByRoleConfig(string roleconfig)
        {
            if(mArrays == null)
            {
                return null;
            }

            for( int i = 0; i < mArrays.Length; ++i )
            {
                if( mArrays[i].RoleConfig == roleconfig )
                {
                    return mArrays[i];
                }
            }
            return null;
        }
    }
}
