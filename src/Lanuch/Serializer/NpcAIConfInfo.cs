using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;

namespace Civilization.Lanuch.Serializer
{
    /// <summary>
    /// NPC事件数据行类
    /// </summary>
    [Serializable]
    public class NpcAIConfInfo
    {
        /// <summary>
        /// 此事件的ID
        /// </summary>
        [SerializeField]
        private int id;

        /// <summary>
        /// 此事件所含谓词ID列表
        /// </summary>
        [SerializeField]
        private List<int> conditions;

        /// <summary>
        /// 此事件所含动作ID列表
        /// </summary>
        [SerializeField]
        private List<int> actions;


        /// <summary>
        /// One AI event pairs condition IDs with action IDs. Both lists hold IDs, not rows, and
        /// must be resolved against their own tables.
        /// </summary>
        public NpcAIConfInfo() { }

        /// <summary>
        /// ID
        /// </summary>
        public int ID { get { return id; } }

        /// <summary>
        /// 谓词列表
        /// </summary>
        public List<int> Conditions { get { return conditions; } }

        /// <summary>
        /// 动作列表
        /// </summary>
        public List<int> Actions { get { return actions; } }
    }
}
