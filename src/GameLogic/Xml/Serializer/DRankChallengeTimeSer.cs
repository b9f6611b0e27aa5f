/*
 * Loads the RankChallengeTime table one row per call and finds rows by ID, start time or end time.
 * The time lookups compare the stored strings exactly, with no date parsing, so the argument must
 * be written just as in the table. Each lookup returns the first match in row order, or null
 * before loading or after Destroy.
 */
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DRankChallengeTimeSer : XmlSerializer
    {
        [SerializeField]
        DRankChallengeTimeInfo[] mArrays;

        public string FileName
        {
            get 
            { 
                return GetXMLName("RankChallengeTime"); 
            }
        }

        /// <summary>
        /// Sizes the array from iMaxRows on the first call only; each later call fills slot iRow
        /// with a newly parsed row.
        /// </summary>
        public override void OnLogicExportXml( int iMaxRows, int iRow, Lanuch.XML.XMLNode table )
        {
        	if( mArrays == null )
        	{
                mArrays = new DRankChallengeTimeInfo[iMaxRows];
        	}
        	mArrays[iRow] = new DRankChallengeTimeInfo(table);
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

        public DRankChallengeTimeInfo GetByID(int id)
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
        /// Ordinal string equality: a time written in another format or with extra spaces finds
        /// nothing.
        /// </summary>
        public DRankChallengeTimeInfo GetByStartTime(string starttime)
        {
            if(mArrays == null)
            {
                return null;
            }

            for( int i = 0; i < mArrays.Length; ++i )
            {
                if( mArrays[i].StartTime == starttime )
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Same exact comparison as GetByStartTime, applied to EndTime; when several rows share an
        /// end time, only the earliest is returned.
        /// </summary>
        public DRankChallengeTimeInfo GetByEndTime(string endtime)
        {
            if(mArrays == null)
            {
                return null;
            }

            for( int i = 0; i < mArrays.Length; ++i )
            {
                if( mArrays[i].EndTime == endtime )
                {
                    return mArrays[i];
                }
            }
            return null;
        }
    }
}
