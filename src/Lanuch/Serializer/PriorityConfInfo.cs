using System;
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    /// <summary>
    /// 优先级配置
    /// </summary>
    [Serializable]
    public class PriorityConfInfo
    {   
        /// <summary>
        ///主键
        /// </summary>
        [SerializeField]
        private int uid;
        /// <summary>
        /// 优先级ID
        /// </summary>
        [SerializeField]
        private int Priorityid;
        /// <summary>
        /// 优先级等级限制
        /// </summary>
        [SerializeField]
        private int lvlimit;
        /// <summary>
        /// 优先级类型，0为建造，1为善后
        /// </summary>
        [SerializeField]
        private int priorityType;
        /// <summary>
        /// 优先级描叙
        /// </summary>
        [SerializeField]
        private string desc;

        /// <summary>
        /// There is no parameterless constructor. Rows are copied field by field from an existing
        /// instance. Any new field must be added here, or copies will keep its default value.
        /// </summary>
        public PriorityConfInfo(PriorityConfInfo clone)
        {
            uid = clone.uid;
            Priorityid = clone.Priorityid;
            lvlimit = clone.lvlimit;
            priorityType = clone.priorityType;
            desc = clone.desc;
        }

        /// <summary>
        /// 主键
        /// </summary>
        public int ID { get { return uid; } }

        /// <summary>
        /// 优先级ID
        /// </summary>
        public int PriorityID { get { return Priorityid; } }
        
        /// <summary>
        /// 优先级等级限制
        /// </summary>
        public int LvLimit { get { return lvlimit; } }
        /// <summary>
        /// 优先级类型，0为建造，1为善后
        /// </summary>
        public int PriorityType { get { return priorityType; } }
        /// <summary>
        /// 优先级描叙
        /// </summary>
        public string Desc { get { return desc; } }

    }
}
