using System;
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
	/// <summary>
	/// 修正样式配置表类
	/// </summary>
	[Serializable]
	public class RegionStyleInfo
	{
		[SerializeField]
		private int mID;//	ID
		[SerializeField]
		private int mRegionID;//	域内修正类型
		[SerializeField]
		private int mStyle;//	修正样式

		/// <summary>
		/// Links a region modifier type to its display style.
		/// </summary>
		public RegionStyleInfo() { }

		/// <summary>
		/// ID
		/// </summary>
		public int ID { get { return mID; } }

		/// <summary>
		/// 域内修正类型
		/// </summary>
		public int RegionID { get { return mRegionID; } }

		/// <summary>
		/// 修正样式
		/// </summary>
		public int Style { get { return mStyle; } }
	}
}
