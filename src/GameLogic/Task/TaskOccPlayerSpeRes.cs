/*
 * Describes the task of occupying a resource block of a given type and level.
 * ResolveCriteriaSingle parses CriteriaInfo as "type:level", turns the type into a display name,
 * and formats level, name and progress into the "TaskOccPlayerSpeRes" text. The name comes from a
 * ResourcesBlockSerializer that is looked up once and cached in a field. A type of -1 takes a
 * generic "Arbitrary" text instead of a block name.
 */
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Lanuch.Serializer;
using UnityEngine;

namespace Civilization.GameLogic.Task
{
    public class TaskOccPlayerSpeRes : TaskTypeBase
    {
        private string Fromat = "TaskOccPlayerSpeRes";
        private ResourcesBlockSerializer _iconSerializer;
        public TaskOccPlayerSpeRes()
        {
            TaskCriteriaType = TaskCriteriaTypes.TASK_CRITERIA_TYPE_OCC_PLAYER_SPE_RES;
        }

        /// <summary>
        /// Fetches the serializer on first use and keeps it; if the lookup returns null, it is
        /// tried again on the next access.
        /// </summary>
        private ResourcesBlockSerializer iconSerializer
        {
            get
            {
                if (_iconSerializer == null)
                {
                    _iconSerializer = API.Serial.GetSerializer<ResourcesBlockSerializer>();
                }
                return _iconSerializer;
            }
        }

        public override void Init() { }

        public override string ResolveCriteriaSingle(TaskData taskData, TaskMainInfo mainInfo)
        {
            if (taskData != null && mainInfo != null)
            {
                int iResLevel = 0;
                int iResType = 0;
                string[] Values = API.StringHelper.Split(mainInfo.CriteriaInfo, ':', System.StringSplitOptions.RemoveEmptyEntries);
                string strDes = string.Empty;
                // Anything other than exactly two non-empty pieces falls through to an empty
                // result. For example, "2:5" yields type 2 and level 5, while "2" alone yields
                // nothing.
                if (Values.Length == 2)
                {
                    iResType = API.StringHelper.IntParse(Values[0], 0);
                    iResLevel = API.StringHelper.IntParse(Values[1], 0);
                    if (iResType == -1)
                    {
                        strDes = API.Text.GetTaskString("Arbitrary");
                    }
                    else
                    {
                        strDes = GetResTypeName(iResType, iResLevel);
                    }
                    return API.Text.GetTaskString(Fromat, iResLevel, strDes,taskData.CurrentProgress,taskData.TotalProgress);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// 得到资源名称
        /// </summary>
        private string GetResTypeName(int ResType, int ResLevel)
        {
            // Without a serializer the name stays empty, but the level and progress are still
            // formatted.
            if (iconSerializer != null)
            {
               return iconSerializer.GetBlockName(ResType, ResLevel);
            }

            return string.Empty;
        }
    }
}
