/*
 * Loads the main task table and finds tasks by TaskID through a dictionary built on first use.
 * OnLogicExportXml fills mArrays row by row. The first GetTaskMainInfo call runs Init, which
 * copies the rows into the dictionary and sets bInit. Destroy empties the dictionary and drops the
 * array.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml;
using System.Xml.Serialization;
using Civilization.Lanuch.Utils;
using Civilization.Lanuch.XML;
using static Civilization.GameLogic.API;

namespace Civilization.GameLogic.Xml.Serializer
{
    /// <summary>
    /// 主线任务配置
    /// </summary>
    public class TaskMainSerializer : XmlSerializer
    {
        public const string FileName = "TaskMain";
        [SerializeField]
        private TaskMainInfo[] mArrays;
        private Dictionary<int, TaskMainInfo> dictionary;

        private bool bInit = false;

        public TaskMainSerializer() : base()
        {

        }

        public override void OnLogicExportXml(int iMaxRows, int iRow, XMLNode table)
        {
            if (null == mArrays)
            {
                mArrays = new TaskMainInfo[iMaxRows];
            }
            mArrays[iRow] = new TaskMainInfo(table);
        }

        /// <summary>
        /// Keeps the first row for each TaskID and skips later duplicates and null slots. It reads
        /// mArrays.Length, so the table must be loaded before the first lookup.
        /// </summary>
        private void Init()
        {
            if (bInit == false)
            {
                if (null == dictionary)
                {
                    dictionary = new Dictionary<int, TaskMainInfo>();
                }
                dictionary.Clear();
                TaskMainInfo info = null;
                for (int i = 0; i < mArrays.Length; i++)
                {
                    info = mArrays[i];
                    if (null != info && !dictionary.ContainsKey(info.TaskID))
                    {
                        dictionary.Add(info.TaskID, info);
                    }
                }
                bInit = true;
            }
        }


        public TaskMainInfo GetTaskMainInfo(int TaskID)
        {
            if (bInit == false)
            {
                Init();
            }
            TaskMainInfo info = null;
            // A TaskID missing from the dictionary returns null.
            if (dictionary.TryGetValue(TaskID,out info))
            {
                return info;
            }
            return null;
        }

        public override void Destroy()
        {
            if(null != dictionary)
            {
                dictionary.Clear();
            }
            mArrays = null;
            base.Destroy();
        }
    }
}
