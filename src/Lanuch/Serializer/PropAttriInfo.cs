using System;
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
	/// <summary>
	/// 属性类别配置表类
	/// </summary>
	[Serializable]
	public class PropAttriInfo
	{
		/// <summary>
		/// Maps an attribute ID to its name and type.
		/// </summary>
		[SerializeField]
		private int mID;//	主键
		[SerializeField]
		private string mPropName;//	属性名
		[SerializeField]
		private int mTalentType;//	属性类型

		public PropAttriInfo() { }

		/// <summary>
		/// 主键
		/// </summary>
		public int ID { get { return mID; } }

		/// <summary>
		/// 属性名
		/// </summary>
		public string PropName { get { return mPropName; } }

		/// <summary>
		/// 属性类型
		/// </summary>
		public int TalentType { get { return mTalentType; } }
	}
}
