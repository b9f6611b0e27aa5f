/*
 * Declares two plain data holders used by the welfare code: an activity entry holding an ID, an
 * extend value, an award string, its award item list and a claim state, and a reward entry whose
 * status decides whether it counts as OK.
 */
using System.Collections.Generic;
using Civilization.GameLogic.UI;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.Launch.Event;
using Civilization.Launch.Delegate;
using Civilization.Core.Event;
using Civilization.GameLogic.Model;
using Civilization.Launch.Helpers;
using Civilization.GameLogic.Net;

namespace Civilization.GameLogic.Service
{
    public class WelfareActivity
    {
        public int ID;
        public int Extend;
        public string AwardStr;
        public List<AwardItemData> AwardContent;
        public GetAwardState State;
    }

    public class WeekMonthReward
    {
        public int rewardID;
        public string shopItemID;
        public int status;
        public int reNum;
        public int index;

        /// <summary>
        /// index defaults to 0 when omitted; every other field is copied straight from the
        /// arguments.
        /// </summary>
        public WeekMonthReward(int reID, string shopID, int stat, int rNum, int ind = 0)
        {
            rewardID = reID;
            shopItemID = shopID;
            status = stat;
            reNum = rNum;
            index = ind;
        }
        /// <summary>
        /// True only for status 1 or 3; any other value, including 0 and 2, gives false.
        /// </summary>
        public bool statusOK
        {
            get
            {
                return status == 1 || status == 3;
            }
        }
    }
}
