using System;
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
	/// <summary>
	/// 资源域内百分比建筑配置表类
	/// </summary>
	[Serializable]
	public class ResPercentBuildInfo
	{
		[SerializeField]
		private int mResType;//	资源类型
		[SerializeField]
		private int mBuildID;//	百分比建筑增益ID

		/// <summary>
		/// Links a resource type to a PercentBuildInfo ID.
		/// </summary>
		public ResPercentBuildInfo() { }

		/// <summary>
		/// 资源类型
		/// </summary>
		public int ResType { get { return mResType; } }

		/// <summary>
		/// 百分比建筑增益ID
		/// </summary>
		public int BuildID { get { return mBuildID; } }
	}
}
