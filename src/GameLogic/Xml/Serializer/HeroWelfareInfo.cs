/*
 * Holds one hero welfare task row read from an XML node, together with the task's progress and
 * state at run time. The XML columns are set once in the constructor. Process and
 * mHeroWelfareState have public setters, are never read from the XML, and keep their default
 * values until something assigns them.
 */
using Civilization.GameLogic.ServerData;
using static Civilization.GameLogic.API;
using Civilization.Lanuch.XML;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class HeroWelfareInfo : DInfoBase
    {
        public HeroWelfareInfo(XMLNode table)
        {
            TaskName = table.GetValue("@TaskName");
            MaxCount = StringHelper.IntParse(table.GetValue("@MaxCount"), 0);
            TaskDesc = table.GetValue("@TaskDesc");
            RewardDesc = table.GetValue("@RewardDesc");
            TaskID = StringHelper.IntParse(table.GetValue("@TaskID"), 0);
            // RewardID1 and RewardID2 stay as strings, while TaskID and MaxCount are parsed as
            // ints.
            RewardID2 = table.GetValue("@RewardID2");
            RewardID1 = table.GetValue("@RewardID1");
        }

        public string TaskName { get; private set; }
        /// <summary>
        /// The progress and the state of the task, set from the server.
        /// </summary>
        public int Process { get; set; }
        public int MaxCount { get; private set; }
        public string TaskDesc { get; private set; }
        public string RewardDesc { get; private set; }
        /// <summary>
        /// Starts at the zero value of HeroWelfareState, because the constructor never assigns it.
        /// </summary>
        public HeroWelfareState mHeroWelfareState { get; set; }
        public int TaskID { get; private set; }
        public string RewardID2 { get; private set; }
        public string RewardID1 { get; private set; }
    }
}
