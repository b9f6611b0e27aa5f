/*
 * Reads one task row from an XML node and exposes it read-only. ID, ShowCondition and Local are
 * parsed to integers through API.StringHelper.IntParse. Value, TaskName, TaskDes and TargetPos are
 * kept as raw attribute strings.
 */
using static Civilization.GameLogic.API;
using Civilization.Lanuch.XML;
using UnityEngine;

namespace Civilization.GameLogic.Xml.Serializer 
{
	public class DQQTaskInfo : DInfoBase 
	{
        int mID;
        int mShowCondition;
        string mValue;
        string mTaskName;
        string mTaskDes;
        int mLocal;
        string mTargetPos;

		/// <summary>
		/// Every attribute is read once here, and the backing fields are never reassigned, so each
		/// instance is fixed after construction.
		/// </summary>
		public DQQTaskInfo(XMLNode table) 
		{
            mID = API.StringHelper.IntParse(table.GetValue("@ID"));
            mShowCondition = API.StringHelper.IntParse(table.GetValue("@ShowCondition"));
            mValue = table.GetValue("@Value");
            mTaskName = table.GetValue("@TaskName");
            mTaskDes = table.GetValue("@TaskDes");
            mLocal = API.StringHelper.IntParse(table.GetValue("@Local"));
            mTargetPos = table.GetValue("@TargetPos");
		}

        public int ID
        {
            get { return mID; }
        }

        public int ShowCondition
        {
            get { return mShowCondition; }
        }

        public string Value
        {
            get { return mValue; }
        }

        public string TaskName
        {
            get { return mTaskName; }
        }

        public string TaskDes
        {
            get { return mTaskDes; }
        }

        public int Local
        {
            get { return mLocal; }
        }

        public string TargetPos
        {
            get { return mTargetPos; }
        }
	}
}
