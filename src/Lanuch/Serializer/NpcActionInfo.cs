using System;
using UnityEngine;
using System.Xml.Serialization;

namespace Civilization.Lanuch.Serializer
{
    /// <summary>
    /// NPC动作数据行类
    /// </summary>
    [Serializable]
    public class NpcActionInfo
    {
        /// <summary>
        /// 此动作的ID
        /// </summary>
        [SerializeField]
        private int id;

        /// <summary>
        /// 此动作的类型
        /// </summary>
        [SerializeField]
        private int type;

        /// <summary>
        /// 动作所需参数
        /// </summary>
        [SerializeField]
        private string param;


        /// <summary>
        /// Each action row is looked up by ID from the Actions list of an NpcAIConfInfo.
        /// </summary>
        public NpcActionInfo() { }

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
