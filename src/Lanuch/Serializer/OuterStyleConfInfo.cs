using System;
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
	/// <summary>
	/// 城市外观信息配置表类
	/// </summary>
	[Serializable]
	public class OuterStyleConfInfo
	{
		[SerializeField]
		private int mID;//	主键
		[SerializeField]
		private string mDesc;//	城市外观名称
		[SerializeField]
		private string mImg;//	图片
		/// <summary>
		/// MoneyType picks the currency, and Price is counted in that currency.
		/// </summary>
		[SerializeField]
		private int mMoneyType;//	货币类型
		[SerializeField]
		private int mPrice;//	价格
		/// <summary>
		/// Kept as an int, not a bool, so the flag is a number read from the table.
		/// </summary>
		[SerializeField]
		private int mIsInit;//	是否初始外观
		/// <summary>
		/// This is raw text for the special buff and is parsed by whatever applies it.
		/// </summary>
		[SerializeField]
		private string mBuff;//	特殊BUFF


		public OuterStyleConfInfo() { }


		/// <summary>
		/// 主键
		/// </summary>
		public int ID { get { return mID; } }

		/// <summary>
		/// 城市外观名称
		/// </summary>
		public string Desc { get { return mDesc; } }

		/// <summary>
		/// 图片
		/// </summary>
		public string Img { get { return mImg; } }

		/// <summary>
		/// 货币类型
		/// </summary>
		public int MoneyType { get { return mMoneyType; } }

		/// <summary>
		/// 价格
		/// </summary>
		public int Price { get { return mPrice; } }

		/// <summary>
		/// 是否初始外观
		/// </summary>
		public int IsInit { get { return mIsInit; } }

		/// <summary>
		/// 特殊BUFF
		/// </summary>
		public string Buff { get { return mBuff; } }
	}
}
