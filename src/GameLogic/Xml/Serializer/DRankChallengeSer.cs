/*
 * Loads the RankChallenge table one row per call into a protected array, and looks rows up by ID,
 * NPC group or soldier list. FileName is virtual, so derived classes load other tables with the
 * same row shape and share every lookup. Each lookup returns the first match in row order, or null
 * before loading or after Destroy.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DRankChallengeSer : XmlSerializer
    {
        [SerializeField]
        protected DRankChallengeInfo[] mArrays;

        public virtual string FileName
        {
            get 
            { 
                return GetXMLName("RankChallenge"); 
            }
        }

        public override void OnLogicExportXml( int iMaxRows, int iRow, Lanuch.XML.XMLNode table )
        {
        	if( mArrays == null )
        	{
                // Sized from iMaxRows on the first call only; later calls fill slot iRow.
                mArrays = new DRankChallengeInfo[iMaxRows];
        	}
        	mArrays[iRow] = new DRankChallengeInfo(table);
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

        public DRankChallengeInfo GetByID(int id)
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
        /// Returns only the first row of a given NPC group.
        /// </summary>
        public DRankChallengeInfo GetByNpcGroupID(int npcgroupid)
        {
            if(mArrays == null)
            {
                return null;
            }

            for( int i = 0; i < mArrays.Length; ++i )
            {
                if( mArrays[i].NpcGroupID == npcgroupid )
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        public DRankChallengeInfo GetBySoldierNo(List<SoldierSubClassEnum > soldierno)
        {
            if(mArrays == null)
            {
                return null;
            }

            for( int i = 0; i < mArrays.Length; ++i )
            {
                // Two lists match when they are the same reference (including both null), or when
                // both are non-null and hold the same elements in the same order. The same members
                // in a different order do not match.
                if( mArrays[i].SoldierNo == soldierno || ( mArrays[i].SoldierNo != null && soldierno != null && mArrays[i].SoldierNo.SequenceEqual(soldierno) ) )
                {
                    return mArrays[i];
                }
            }
            return null;
        }
    }
}
