using System;
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
	/// <summary>
	/// 酒馆卡包配置表类
	/// </summary>
	[Serializable]
	public class PubCardPackConfInfo
	{
        /// <summary>
        /// DailyFreeCount draws come out of DailyMaxCount. MoneyConsume is charged once the free
        /// draws are used up.
        /// </summary>
        [SerializeField]
        private int mCardPackID;//	 卡包ID
        [SerializeField]
        private int mDailyFreeCount;//	 每日免费抽卡次数
        [SerializeField]
        private int mDailyMaxCount;//	 每日最大抽卡次数
        /// <summary>
        /// This is an int used as a flag.
        /// </summary>
        [SerializeField]
        private int mCanMoneyRefresh;//	 是否可以货币刷新
        [SerializeField]
        private II_ItemInfo mMoneyConsume;//	 货币消耗
        [SerializeField]
        private int mFreeCountCoolTime;//	 免费冷却时间
		/// <summary>
		/// Unity needs this constructor to deserialize the row.
		/// </summary>
		public PubCardPackConfInfo() { }
		/// <summary>
		///  卡包ID
		/// </summary>
		public int CardPackID
		{ 
			get { return mCardPackID; }
		}

		/// <summary>
		///  每日免费抽卡次数
		/// </summary>
		public int DailyFreeCount
		{ 
			get { return mDailyFreeCount; }
		}

		/// <summary>
		///  每日最大抽卡次数
		/// </summary>
		public int DailyMaxCount
		{ 
			get { return mDailyMaxCount; }
		}

		/// <summary>
		///  是否可以货币刷新
		/// </summary>
		public int CanMoneyRefresh
		{ 
			get { return mCanMoneyRefresh; }
		}

		/// <summary>
		///  货币消耗
		/// </summary>
		public II_ItemInfo MoneyConsume
		{ 
			get { return mMoneyConsume; }
		}

		/// <summary>
		///  免费冷却时间
		/// </summary>
		public int FreeCountCoolTime
		{ 
			get { return mFreeCountCoolTime; }
		}
	}
}
