/*
 * Builds the criteria text for a task about occupying resource blocks of a given type and level,
 * read from CriteriaInfo as "blockType:level". A block type of -1 means any type. Other types are
 * named through a ResourcesBlockSerializer that is fetched on first use and kept in a field. The
 * level, type name and progress values fill the "TaskSpecalResOcc" format.
 */
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Lanuch.Serializer;
using System;
using Civilization.Logic.InnerCity;
namespace Civilization.GameLogic.Task {
   public class TaskSpecalResOcc :TaskTypeBase {
        private  ResourcesBlockSerializer _iconSerializer;
        private string Fromat = "TaskSpecalResOcc";
        public TaskSpecalResOcc() {
            this.TaskCriteriaType = TaskCriteriaTypes.TASK_CRITERIA_TYPE_SPECAIL_RES_OCC;
        }  private ResourcesBlockSerializer iconSerializer
        {
            get
            {
                // Cached after the first non-null result; while the serializer lookup returns
                // null, it is retried on every access.
                if (_iconSerializer == null)
                    _iconSerializer = API.Serial.GetSerializer<ResourcesBlockSerializer>();
                return _iconSerializer;
            }
        }

        public override void Init() {

        }
        public override string ResolveCriteriaSingle(TaskData taskData, TaskMainInfo mainInfo)
        {
            if (taskData != null && mainInfo != null)
            {
                int Lv = 0;
                int BlockType = 0;
                string[] strarr = API.StringHelper.Split(mainInfo.CriteriaInfo, ':', StringSplitOptions.RemoveEmptyEntries);
                string ResTypeName = string.Empty;
                if (strarr.Length == 2)
                {
                   BlockType = API.StringHelper.IntParse(strarr[0]);
                  Lv = API.StringHelper.IntParse(strarr[1]);
                   // "-1:3" shows the "Arbitrary" text for level 3, while "4:3" asks the
                   // serializer for the name of block type 4 at level 3.
                   if(BlockType ==-1)
                   {
                       ResTypeName = API.Text.GetTaskString("Arbitrary");
                   }
                   else
                   {
                       ResTypeName = GetResTypeName(BlockType, Lv);
                   }
                    // Format arguments: level, type name, current progress, total progress.
                    return API.Text.GetTaskString(this.Fromat,Lv, ResTypeName, taskData.CurrentProgress, taskData.TotalProgress);
                }
            }
            return string.Empty;
        }
       private  string GetResTypeName(int ResType ,int ResLevel)
        {
            if(iconSerializer!=null)
            {
                return iconSerializer.GetBlockName(ResType, ResLevel);
            }
            // Without a serializer the type name is empty, yet the text is still built.
            return string.Empty;
        }
    }
}
