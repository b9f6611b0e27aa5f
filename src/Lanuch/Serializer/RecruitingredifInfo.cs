/*
 * Holds per-level recruiting figures: the level, a correction type, recruits per minute, the
 * linked training-ground count and the maximum soldiers. Property names differ from field names;
 * for example, RecruitPerMin reads publersMinute and TrainingNum reads trains. Search by either
 * name when changing the data.
 */
using System;
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [Serializable]
    public class RecruitingredifInfo
    {
        [SerializeField]
        private int ranklv;//	等级Lv
        [SerializeField]
        private int redifesType;//	修正类型
        [SerializeField]
        private int publersMinute;//	每分钟招募速度
        [SerializeField]
        private int trains;//	链接训练所
        [SerializeField]
        private int max;//	最大招募士兵数量

        /// <summary>
        /// Fields are set only by deserialization.
        /// </summary>
        public RecruitingredifInfo() { }
        /// <summary>
        ///  等级Lv
        /// </summary>
        public int Level
        {
            get { return ranklv; }
        }
		/// <summary>
		///  修正类型
		/// </summary>
        public int RedifType
        {
            get { return redifesType; }
        }
		/// <summary>
		///  每分钟招募速度
		/// </summary>
        public int RecruitPerMin
        {
            get { return publersMinute; }
        }
		/// <summary>
		///  链接训练所
		/// </summary>
        public int TrainingNum
        {
            get { return trains; }
        }
		/// <summary>
		///  最大招募士兵数量
		/// </summary>
        public int MaxCount
        {
            get { return max; }
        }
    }
}
