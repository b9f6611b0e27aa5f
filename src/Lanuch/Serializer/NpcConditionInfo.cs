using System;
using UnityEngine;
using System.Xml.Serialization;

namespace Civilization.Lanuch.Serializer
{
    /// <summary>
    /// NPC谓词数据行类
    /// </summary>
    [Serializable]
    public class NpcConditionInfo
    {
        /// <summary>
        /// 此谓词的ID
        /// </summary>
        [SerializeField]
        private int id;

        /// <summary>
        /// 此谓词的类型
        /// </summary>
        [SerializeField]
        private int type;

        /// <summary>
        /// 谓词所需参数
        /// </summary>
        [SerializeField]
        private string param;


        /// <summary>
        /// Each condition row is looked up by ID from the Conditions list of an NpcAIConfInfo.
        /// Params is raw text that the handler for Type parses.
        /// </summary>
        public NpcConditionInfo() { }

        /// <summary>
        /// ID
        /// </summary>
        public int ID { get { return id; } }

        /// <summary>
        /// 谓词类型
        /// </summary>
        public int Type { get { return type; } }

        /// <summary>
        /// 谓词参数
        /// </summary>
        public string Params { get { return param; } }
    }
}
