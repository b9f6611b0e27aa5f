/*
 * Plain data holders for the fort log list. AllianceLogData is one day's entry, with its label in
 * strLogTime and its lines in LoginfoList, and AllianceLogInfoData is one line with a type, a time
 * and a text.
 */
using System.Collections.Generic;
using Civilization.GameLogic.Service;
using Civilization.Launch;
namespace Civilization.GameLogic.UI
{
    public class AllianceLogData
    {
        public string strLogTime;

        public List<AllianceLogInfoData> LoginfoList = new List<AllianceLogInfoData>();

        public AllianceLogData()
        {

        }
        /// <summary>
        /// Keeps the passed list itself in place of the default empty one, so a null argument
        /// leaves LoginfoList null.
        /// </summary>
        public AllianceLogData(string name, List<AllianceLogInfoData> list)
        {
            strLogTime = name;
            LoginfoList = list;

        }
    }
    public class AllianceLogInfoData
    {
        public Fort_Log_TYPE eType;

        public string strTime;

        public string strDesc;

        public AllianceLogInfoData()
        {
        }
        public AllianceLogInfoData(Fort_Log_TYPE type, string time,string desc)
        {
            eType = type;
            strTime = time;
            strDesc = desc;
        }
    }
}
