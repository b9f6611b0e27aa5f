/*
 * Holds four officer tables: max experience, job conditions, policy conditions and a map from
 * player level to officer level. Each table is loaded row by row through its own OnEditorExport
 * method, because the constructor reads nothing from its node. The lookup methods scan those
 * arrays from the start and return 0, an empty string, false or null while the needed array is
 * still null. The level methods treat AssistPLevelToOLevelArr as ascending in both PlayerLevel and
 * OfficerLevel, with the last row as the top level.
 */
using Civilization.Logic;
using Civilization.Lanuch.XML;
using Civilization.Lanuch.Serializer;
using static Civilization.GameLogic.API;
using Civilization.Lanuch.Utils;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DHeroOfficerExpInfo : DInfoBase
    {

        public class MaxExpInfo : DInfoBase
        {
            public MaxExpInfo(XMLNode table)
            {
                this.MaxExp = API.StringHelper.IntParse(table.GetValue("@MaxExp"), 0);
            }
            public int MaxExp { get; private set; }
        }

        /// <summary>
        /// Represents a job condition row, which pairs an AssistJob with an OfficerID. It carries
        /// the NeedCityLevel and FirstChat values for that pair.
        /// </summary>
        public class AssistJobCondition : DInfoBase
        {
            public AssistJobCondition(XMLNode table)
            {
                AssistJob = API.StringHelper.IntParse(table.GetValue("@AssistJob"),0);
                OfficerID = API.StringHelper.IntParse(table.GetValue("@OfficerID"), 0);
                NeedCityLevel = API.StringHelper.IntParse(table.GetValue("@NeedCityLevel"), 0);
                FirstChat = table.GetValue("@FirstChat"); 
            }
            public int AssistJob { get; private set; }
            public int OfficerID { get; private set; }
            public int NeedCityLevel { get; private set; }
            public string FirstChat { get; private set; }
        }

        public class AssistPolicyCondition : DInfoBase
        {
            public AssistPolicyCondition(XMLNode table)
            {
                AssistJob = API.StringHelper.IntParse(table.GetValue("@AssistJob"),0);
                NeedCoppre = API.StringHelper.IntParse(table.GetValue("@NeedCoppre"),0);
                NeedPolicy = API.StringHelper.IntParse(table.GetValue("@NeedPolicy"), 0);
            }
            public int AssistJob { get; private set; }
            public int NeedCoppre { get; private set; }
            public int NeedPolicy { get; private set; }
        }

        /// <summary>
        /// Represents one row of the level map: the officer level that goes with reaching
        /// PlayerLevel.
        /// </summary>
        public class AssistPLevelToOLevel : DInfoBase
        {
            public AssistPLevelToOLevel(XMLNode table)
            {
                PlayerLevel = API.StringHelper.IntParse(table.GetValue("@PlayerLevel"),0);
                OfficerLevel = API.StringHelper.IntParse(table.GetValue("@OfficerLevel"),0);
            }
            public int PlayerLevel { get; private set; }
            public int OfficerLevel { get; private set; }
        }

        public DHeroOfficerExpInfo(XMLNode table)
        {
            
        }
        public MaxExpInfo[] MaxExpInfoArr { get; private set; }

        public AssistJobCondition[] AssistJobCondArr { get; private set; }

        /// <summary>
        /// Unlike the other three tables, this one is a private field. It is filled by
        /// OnEditorExportAssistPolicyCondition and read only through GetAssistCond.
        /// </summary>
        private AssistPolicyCondition[] AssistPolicyCondArr;

        public AssistPLevelToOLevel[] AssistPLevelToOLevelArr { get; private set; }

        /// <summary>
        /// All four export methods share one pattern. They allocate the array with iMaxRows on the
        /// first call, ignore iMaxRows afterwards, and store the row at iRow, which must be below
        /// that first size.
        /// </summary>
        public void OnEditorExportMaxExpInfo(int iMaxRows, int iRow, XMLNode table)
        {
            if (MaxExpInfoArr == null)
            {
                MaxExpInfoArr = new MaxExpInfo[iMaxRows];
            }
            MaxExpInfoArr[iRow] = new MaxExpInfo(table);
        }
        public void OnEditorExportAssistJobCondition(int iMaxRows, int iRow, XMLNode table)
        {
            if (AssistJobCondArr == null)
            {
                AssistJobCondArr = new AssistJobCondition[iMaxRows];
            }
            AssistJobCondArr[iRow] = new AssistJobCondition(table);
        }
        public void OnEditorExportAssistPolicyCondition(int iMaxRows, int iRow, XMLNode table)
        {
            if (AssistPolicyCondArr == null)
            {
                AssistPolicyCondArr = new AssistPolicyCondition[iMaxRows];
            }
            AssistPolicyCondArr[iRow] = new AssistPolicyCondition(table);
        }
        public void OnEditorExporAssistPLevelToOLevel(int iMaxRows, int iRow, XMLNode table)
        {
            if (AssistPLevelToOLevelArr == null)
            {
                AssistPLevelToOLevelArr = new AssistPLevelToOLevel[iMaxRows];
            }
            AssistPLevelToOLevelArr[iRow] = new AssistPLevelToOLevel(table);
        }

        public int GetNeedCityLevel(int officerId)
        {
            if (AssistJobCondArr == null)
                return 0;
            // Returns NeedCityLevel from the first row whose OfficerID matches, whatever its
            // AssistJob. Returns 0 when no row matches or the table is not loaded.
            for (int i = 0; i < AssistJobCondArr.Length; i++)
            {
                if (AssistJobCondArr[i].OfficerID == officerId)
                {
                    return AssistJobCondArr[i].NeedCityLevel;
                }
            }
            return 0;
        }

        public string GetFirstChat(int job, int officerId)
        {
            if (AssistJobCondArr == null)
                return string.Empty;
            // Both AssistJob and OfficerID must match. The first such row's FirstChat is returned;
            // otherwise the result is an empty string.
            for (int i = 0; i < AssistJobCondArr.Length; i++)
            {
                if (AssistJobCondArr[i].AssistJob== job && AssistJobCondArr[i].OfficerID == officerId)
                {
                    return AssistJobCondArr[i].FirstChat;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// 是否已经达到了最高
        /// </summary>
        /// <returns></returns>
        public bool IsOfficeLvLimit(int officeLv)
        {
            if (AssistPLevelToOLevelArr == null)
                return false;
            // Only the last row is checked, taken as the highest officer level. With a last
            // OfficerLevel of 20, a level of 20 or more returns true and 19 returns false.
            AssistPLevelToOLevel moInfo = AssistPLevelToOLevelArr[AssistPLevelToOLevelArr.Length - 1];
            return moInfo.OfficerLevel <= officeLv;
        }

        /// <summary>
        /// 通过玩家等级获取最大允许的武将等级
        /// </summary>
        /// <param name="playerLv"></param>
        /// <returns></returns>
        public int GetOfficeLvMaxByPlayerLv(int playerLv)
        {
            if (AssistPLevelToOLevelArr == null)
                return 0;
            // At or above the last row's PlayerLevel there is no cap, signalled by int.MaxValue.
            // With rows (5,10) and (8,20), a player level of 8 or 9 returns int.MaxValue.
            if(playerLv >= AssistPLevelToOLevelArr[AssistPLevelToOLevelArr.Length-1].PlayerLevel)
            {
                return int.MaxValue;
            }

            // The loop looks at every row, the last one included. For example, with rows (5,10) and
            // (8,20) and a player level of 6, the loop reaches PlayerLevel 8, which is above 6,
            // and returns 20-1=19.
            for (int i = 0; i < AssistPLevelToOLevelArr.Length; i++)
            {
                // An exact PlayerLevel match returns that row's OfficerLevel, so level 5 gives 10.
                // A level below the first row hits the next branch at i=0, so level 3 gives
                // 10-1=9.
                if (AssistPLevelToOLevelArr[i].PlayerLevel == playerLv)
                {
                    //等级和武将等级一样
                    return AssistPLevelToOLevelArr[i].OfficerLevel;
                }
                else if(AssistPLevelToOLevelArr[i].PlayerLevel > playerLv)
                { //这个武将等级比此时玩家等级大，则说明武将等级应该为上一个等级
                    return AssistPLevelToOLevelArr[i].OfficerLevel -1;
                }
              
            }
            return 0;
        }

        /// <summary>
        /// 解锁下一级武将等级需要的玩家等级
        /// </summary>
        /// <param name="officeLv"></param>
        /// <returns></returns>
        public int UnlockOfficeLvNeedPlayerLv(int officeLv)
        {
            // Fewer than two rows gives 0, because the range test below compares each row with the
            // next one.
            if (AssistPLevelToOLevelArr == null || AssistPLevelToOLevelArr.Length <2)
                return 0;
            // Below the first OfficerLevel, the answer is the first row's PlayerLevel. With rows
            // (5,10) and (8,20), officer level 3 needs player level 5.
            if(officeLv < AssistPLevelToOLevelArr[0].OfficerLevel)
            {
                return AssistPLevelToOLevelArr[0].PlayerLevel;
            }
            for (int i = 0; i < AssistPLevelToOLevelArr.Length-1; i++)
            {
               
                // The loop stops before the last row so that i+1 stays in range. Officer level 10
                // matches row 0 and returns 5; level 15 lies between 10 and 20 and returns 5+1=6.
                if (officeLv == AssistPLevelToOLevelArr[i].OfficerLevel)
                {
                    return AssistPLevelToOLevelArr[i].PlayerLevel;
                }
                else if(officeLv > AssistPLevelToOLevelArr[i].OfficerLevel && officeLv < AssistPLevelToOLevelArr[i+1].OfficerLevel)
                {
                    return AssistPLevelToOLevelArr[i].PlayerLevel + 1; //解锁需要提升下一级玩家等级的
                }
            }
            // Reached when officeLv is at or above the last OfficerLevel. With the rows above,
            // both 20 and 25 return 8.
            return AssistPLevelToOLevelArr[AssistPLevelToOLevelArr.Length - 1].PlayerLevel;
        }

        public AssistPolicyCondition GetAssistCond(int assistJob)
        {
            if (AssistPolicyCondArr != null)
            {
                // Returns the first policy condition whose AssistJob matches. Returns null when
                // none matches or the table is not loaded, so callers have to check for null.
                for (int i = 0; i < AssistPolicyCondArr.Length; i++)
                {
                    if (AssistPolicyCondArr[i].AssistJob == assistJob)
                        return AssistPolicyCondArr[i];
                }
            }
            return null;
        }
    }
}
