/*
 * Records one big treasure chest's collected data: id, type, rewarded and shown people counts, and
 * user names. The constructor sets every value, and the private setters stop outside code from
 * reassigning any of them.
 */
using System.Collections.Generic;

namespace Civilization.GameLogic.Service
{
    // 大宝箱收集数据
    public class BigTreasureRewardData
    {
        public BigTreasureRewardData(int id, int type, int rePeCount, int showPeCount, List<string> userName)
        {
            bigTreasureDataId = id;
            bigTreasureType = type;
            rewardPeopleCount = rePeCount;
            showPeopleCount = showPeCount;
            // The list reference is stored as passed, not copied, so later changes the caller
            // makes to that list show through userNameList.
            userNameList = userName;
        }


        public int bigTreasureDataId
        {
            get;
            private set;
        }

        public int bigTreasureType
        {
            get;
            private set;
        }

        public int rewardPeopleCount
        {
            get;
            private set;
        }

        public int showPeopleCount
        {
            get;
            private set;
        }

        public List<string> userNameList
        {
            get;
            private set;
        }

    }
}
