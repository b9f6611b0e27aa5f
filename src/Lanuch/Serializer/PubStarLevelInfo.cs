using System;
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
	/// <summary>
	/// 酒馆星级配置表类
	/// </summary>
	[Serializable]
	public class PubStarLevelInfo
	{
        /// <summary>
        /// One row per tavern star level.
        /// </summary>
        [SerializeField]
        private int mID;//	序号
        [SerializeField]
        private int mStar;//	星级
        [SerializeField]
        private int mSendCost;//	派遣名将消耗人口
        [SerializeField]
        private int mBuyCost;//	购买领地消耗威望
		/// <summary>
		/// Unity needs this constructor to deserialize the row.
		/// </summary>
		public PubStarLevelInfo() { }
		/// <summary>
		///  序号
		/// </summary>
		public int ID
		{ 
			get { return mID; }
		}

		/// <summary>
		///  星级
		/// </summary>
		public int Star
		{ 
			get { return mStar; }
		}

		/// <summary>
		///  派遣名将消耗人口
		/// </summary>
		public int SendCost
		{ 
			get { return mSendCost; }
		}

		/// <summary>
		///  购买领地消耗威望
		/// </summary>
		public int BuyCost
		{ 
			get { return mBuyCost; }
		}
	}
}
