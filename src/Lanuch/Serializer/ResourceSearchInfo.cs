using System;
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
	/// <summary>
	/// 资源查找配置表类
	/// </summary>
	[Serializable]
	public class ResourceSearchInfo
	{
		[SerializeField]
		private int mID;//	ID
		[SerializeField]
		private int mShowType;//	显示类型
		[SerializeField]
		private int mResType;//	资源类型
		[SerializeField]
		private string mIcon;//	图标
		/// <summary>
		/// This is raw text. Levels holds the individual level values as strings.
		/// </summary>
		[SerializeField]
		private string mLevelRange;//	范围
		[SerializeField]
		private string[] mLevels;//	字段[数组：window.Server.get("ResourceBlock", ["ResType"], [this.AreaA.Props['OutputType']]).getAllValue("ResLevel", false)]

		/// <summary>
		/// Unity needs this constructor to deserialize the row.
		/// </summary>
		public ResourceSearchInfo() { }

		/// <summary>
		/// ID
		/// </summary>
		public int ID { get { return mID; } }

		/// <summary>
		/// 显示类型
		/// </summary>
		public int ShowType { get { return mShowType; } }

		/// <summary>
		/// 资源类型
		/// </summary>
		public int ResType { get { return mResType; } }

		/// <summary>
		/// 图标
		/// </summary>
		public string Icon { get { return mIcon; } }

		/// <summary>
		/// 范围
		/// </summary>
		public string LevelRange { get { return mLevelRange; } }

		/// <summary>
		/// 字段[数组：window.Server.get("ResourceBlock", ["ResType"], [this.AreaA.Props['OutputType']]).getAllValue("ResLevel", false)]
		/// </summary>
		public string[] Levels { get { return mLevels; } }
	}
}
