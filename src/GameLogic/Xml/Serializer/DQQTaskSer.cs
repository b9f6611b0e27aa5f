/*
 * Holds the rows of the QQTask table in an array that OnLogicExportXml fills one row at a time,
 * and answers lookups over it. Each GetBy method scans the array in row order and returns the
 * first row whose field equals the argument. It returns null if nothing has been loaded or nothing
 * matches. GetCurrentTask filters rows by ShowCondition against the role's monthly login count and
 * level, so the game config and role data must be ready when it is called. Destroy drops the
 * array, after which DataIsEmpty reports true and every lookup returns null.
 */
using UnityEngine;
using Civilization.GameLogic.Define;

namespace Civilization.GameLogic.Xml.Serializer
{
    public class DQQTaskSer : XmlSerializer
    {
        /// <summary>
        /// Rows indexed by their position in the source table; the field stays null until the first
        /// row arrives, which is what DataIsEmpty tests.
        /// </summary>
        [SerializeField]
        DQQTaskInfo[] mArrays;

        public string FileName
        {
            get 
            { 
                // The table name goes through the base class's GetXMLName, so the name returned is
                // whatever that method builds from this key.
                return GetXMLName("QQTask"); 
            }
        }

        /// <summary>
        /// Called once per table row; the array is sized from iMaxRows only on the first call, so
        /// iRow must stay within that first size.
        /// </summary>
        public override void OnLogicExportXml( int iMaxRows, int iRow, Lanuch.XML.XMLNode table )
        {
        	if( mArrays == null )
        	{
                mArrays = new DQQTaskInfo[iMaxRows];
        	}
        	// The DQQTaskInfo constructor parses the row; a repeated iRow replaces the earlier
        	// entry in that slot.
        	mArrays[iRow] = new DQQTaskInfo(table);
        }

        public override bool DataIsEmpty()
        {
           return mArrays == null;
        }

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }

        /// <summary>
        /// Linear search in row order; with duplicate IDs the lowest row index wins.
        /// </summary>
        public DQQTaskInfo GetByID(int id)
        {
            if(mArrays == null)
            {
                return null;
            }

            for( int i = 0; i < mArrays.Length; ++i )
            {
                if( mArrays[i].ID == id )
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Returns only the first row with this ShowCondition even when several share it;
        /// GetCurrentTask is the method that collects all of them.
        /// </summary>
        public DQQTaskInfo GetByShowCondition(int showcondition)
        {
            if(mArrays == null)
            {
                return null;
            }

            for( int i = 0; i < mArrays.Length; ++i )
            {
                if( mArrays[i].ShowCondition == showcondition )
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        public DQQTaskInfo GetByValue(string value)
        {
            if(mArrays == null)
            {
                return null;
            }

            for( int i = 0; i < mArrays.Length; ++i )
            {
                if( mArrays[i].Value == value )
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        public DQQTaskInfo GetByTaskName(string taskname)
        {
            if(mArrays == null)
            {
                return null;
            }

            for( int i = 0; i < mArrays.Length; ++i )
            {
                if( mArrays[i].TaskName == taskname )
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        public DQQTaskInfo GetByTaskDes(string taskdes)
        {
            if(mArrays == null)
            {
                return null;
            }

            for( int i = 0; i < mArrays.Length; ++i )
            {
                if( mArrays[i].TaskDes == taskdes )
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        public DQQTaskInfo GetByLocal(int local)
        {
            if(mArrays == null)
            {
                return null;
            }

            for( int i = 0; i < mArrays.Length; ++i )
            {
                if( mArrays[i].Local == local )
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        public DQQTaskInfo GetByTargetPos(string targetpos)
        {
            if(mArrays == null)
            {
                return null;
            }

            for( int i = 0; i < mArrays.Length; ++i )
            {
                if( mArrays[i].TargetPos == targetpos )
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        #region customize
        /// <summary>
        /// Builds the list of tasks to show now. Returns null when no table is loaded, but an empty
        /// list when rows exist and none qualify, so callers must handle both.
        /// </summary>
        public System.Collections.Generic.List<DQQTaskInfo> GetCurrentTask()
        {
            System.Collections.Generic.List<DQQTaskInfo> arr = new System.Collections.Generic.List<DQQTaskInfo>();
            if (mArrays == null)
            {
                return null;
            }

            // The day threshold comes from the SevenDayTime config entry. A result of 0, whether
            // from the fallback argument or a configured 0, is replaced by 7 below.
            int time = API.StringHelper.IntParse(API.Text.GetGameConfigString(GameConfigDefine.SevenDayTime), 0);
            if (time == 0)
                time = 7;

            for (int i = 0; i < mArrays.Length; ++i)
            {
                DQQTaskInfo task = mArrays[i];
                // Skips slots that no call to OnLogicExportXml filled.
                if (task == null)
                    continue;

                // Example with time 7: a role with 5 monthly logins gets the condition 1 tasks,
                // and a role with 8 gets the condition 2 tasks. Condition 0 tasks are always
                // added, and any ShowCondition other than 0 to 3 is never added.
                switch (task.ShowCondition)
                {
                    case 0:
                        arr.Add(task);
                        break;
                    case 1:
                        if (API.Role.MonthlyLoginCount <= time)
                        {
                            arr.Add(task);
                        }
                        break;
                    case 2:
                        if (API.Role.MonthlyLoginCount > time)
                        {
                            arr.Add(task);
                        }
                        break;
                    case 3:
                        // For condition 3 the task's Value holds a level, and the task stays
                        // listed while the role is below it; with Value "10" it shows at level 9
                        // but not at level 10.
                        int level = API.StringHelper.IntParse(task.Value,0);
                        if (API.Role.Level < level)
                        {
                            arr.Add(task);
                        }
                        break;
                }
            }
            return arr;
        }

        #endregion
    }
}
