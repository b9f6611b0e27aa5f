/*
 * Holds the serialized array of talent tree entries and answers lookups over it by linear scan:
 * one entry by tree and point id, or every entry whose conditions a point value meets. A null
 * array gives null or an empty list instead of throwing, and Destroy drops the array before the
 * base cleanup.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class TalentTreeSerializer : Serializer
    {
        public const string FileName = "TalentTree";

        [SerializeField]
        private TalentTreeInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }


        /// <summary>
        /// Returns the first entry in array order matching both ids; later duplicates are never
        /// reached.
        /// </summary>
        public TalentTreeInfo GetTalentTreeInfoByPointID(int treeID, int pointID)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i] != null && mArrays[i].TreeID == treeID && mArrays[i].PointID == pointID)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// The points with a condition on the point that the value fulfils.
        /// </summary>
        public List<TalentTreeInfo> GetTalentTreeInfosByConditionIDFit(int conditionID, int pointValue)
        {
            List<TalentTreeInfo> list = new List<TalentTreeInfo>();
            if (mArrays == null)
            {
                return list;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                TalentTreeInfo info = mArrays[i];
                if (info == null || info.ConditonPointID == null)
                {
                    continue;
                }
                for (int j = 0; j < info.ConditonPointID.Count; j++)
                {
                    // An entry fits when any one condition has ItemName equal to conditionID and
                    // ItemVaule at most pointValue; e.g. conditionID 7 with pointValue 3 matches a
                    // condition (7, 3) but not (7, 4).
                    if (info.ConditonPointID[j].ItemName == conditionID && pointValue >= info.ConditonPointID[j].ItemVaule)
                    {
                        list.Add(info);
                        // Stops at the first fitting condition so an entry is added once even when
                        // several fit.
                        break;
                    }
                }
            }
            return list;
        }
    }
}
