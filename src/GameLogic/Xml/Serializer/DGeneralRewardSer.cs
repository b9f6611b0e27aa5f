/*
 * Loads the GeneralReward table as DGeneralRewardInfo rows. The file name comes from a base-class
 * helper instead of a constant. OnLogicExportXml fills one slot per call, and each lookup (by ID,
 * RewardID or RoundLimit) returns the first row in table order with an equal value, or null.
 * DataIsEmpty reports true until the first row arrives and again after Destroy.
 */
using UnityEngine;
using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{

    public class DGeneralRewardSer : XmlSerializer
    {

        [SerializeField]
        private DGeneralRewardInfo[] mArrays;


         public DGeneralRewardSer()
        {
        }

             /// <summary>
             /// The name is computed by GetLanguageRewardType_XMLName from the base name on every
             /// read, so it is a property rather than a const.
             /// </summary>
             public string FileName
        {

            get
            {
                return GetLanguageRewardType_XMLName("GeneralReward");
            }

        }


    
        /// <summary>
        /// The array length is fixed by iMaxRows on the first call, and iRow must stay below it.
        /// </summary>
        public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
        {

            if (mArrays == null)
            {
                mArrays = new DGeneralRewardInfo[iMaxRows];
            }

            mArrays[iRow] = new DGeneralRewardInfo(table);
           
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

        public DGeneralRewardInfo GetByID(int id)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i].ID == id)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Several rows may share a RewardID, and this returns only the earliest one.
        /// </summary>
        public DGeneralRewardInfo GetByRewardID(int rewardid)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i].RewardID == rewardid)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Matches RoundLimit exactly, not as a threshold, so a value between two limits finds
        /// nothing.
        /// </summary>
        public DGeneralRewardInfo GetByRoundLimit(int roundlimit)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i].RoundLimit == roundlimit)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

    }

}
