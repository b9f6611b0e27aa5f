/*
 * Holds one login-reward row, built either from an XML node or from a LoginRewardInfo launch
 * record. Both paths fill the same six properties. Only ID and Day are integers, parsed with 0 as
 * the fallback in the XML path.
 */
using System;
using System.Xml;
using static Civilization.GameLogic.API;
using Civilization.Lanuch.Serializer;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DLoginRewardInfo
    {
        public int ID { get; private set; }
        public string Type { get; private set; }
        public string Name { get; private set; }
        public int Day { get; private set; }
        public string RewardID { get; private set; }
        public string Desc { get; private set; }

        /// <summary>
        /// The XML path parses ID and Day as integers; the other fields stay as raw strings.
        /// </summary>
        public DLoginRewardInfo(Lanuch.XML.XMLNode table)
        {
            ID = API.StringHelper.IntParse(table.GetValue("@ID"), 0);
            Type = table.GetValue("@Type");
            Name = table.GetValue("@Name");
            Day = API.StringHelper.IntParse(table.GetValue("@Day"), 0);
            RewardID = table.GetValue("@RewardID");
            Desc = table.GetValue("@Desc");
        }

        public DLoginRewardInfo(LoginRewardInfo launchData)
        {
            CopyFromLaunch(launchData);
        }

        /// <summary>
        /// Public so an existing object can be overwritten from newer launch data. A null argument
        /// returns early and leaves the current values as they are.
        /// </summary>
        public void CopyFromLaunch(LoginRewardInfo launchData)
        {
            if (launchData == null)
                return;

            ID = launchData.ID;
            Type = launchData.Type;
            Name = launchData.Name;
            Day = launchData.Day;
            RewardID = launchData.RewardID;
            Desc = launchData.Desc;
        }
    }
}
