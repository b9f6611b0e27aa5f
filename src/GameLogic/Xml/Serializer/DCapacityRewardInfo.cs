/*
 * Reads one XML row that pairs a capacity value with a reward, together with an ID, a name and a
 * description, all read-only after construction.
 */
using Civilization.Lanuch.Utils;
using static Civilization.GameLogic.API;
using Civilization.Lanuch.Serializer;
using Civilization.Lanuch.XML;
using UnityEngine;
using Civilization.Lanuch;


namespace Civilization.GameLogic.Xml.Serializer
{
    public class DCapacityRewardInfo : DInfoBase
    {
        private int mID;
        public int ID { get { return mID; } }
        private string mName;
        public string Name { get { return mName; } }
        private int mCapacity;
        public int Capacity { get { return mCapacity; } }
        /// <summary>
        /// RewardID is kept as the raw attribute string and is not parsed into a number, unlike
        /// RewardID in the collect config row.
        /// </summary>
        private string mRewardID;
        public string RewardID { get { return mRewardID; } }
        private string mDesc;
        public string Desc { get { return mDesc; } }

        public DCapacityRewardInfo(XMLNode table)
        {
			mID = API.StringHelper.IntParse(table.GetValue("@ID"), 0);
			mName = table.GetValue("@Name");
			mCapacity = API.StringHelper.IntParse(table.GetValue("@Capacity"), 0);
			mRewardID = table.GetValue("@RewardID");
			mDesc = table.GetValue("@Desc");
        }

    }
}
