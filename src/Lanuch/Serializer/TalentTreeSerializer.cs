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
        /// The points that the condition point opens once it holds the value.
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
                if (info != null && info.ConditonPointID != null && info.ConditonPointID.Contains(conditionID) && pointValue >= info.Either)
                {
                    list.Add(info);
                }
            }
            return list;
        }
    }
}
