using System;
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
	/// <summary>
	/// 影响属性配置表类
	/// </summary>
	[Serializable]
	public class PropRecordListInfo
	{
		/// <summary>
		/// PropOrRecord and PropOrRecordName are raw strings naming which target and field are
		/// changed.
		/// </summary>
		[SerializeField]
		private int mID;//	主键
		[SerializeField]
		private string mPropOrRecord;//	生效对象
		[SerializeField]
		private string mPropOrRecordName;//	属性名
		/// <summary>
		/// A single int holds both cases. Whether it is a flat value or a percent comes from the
		/// other fields.
		/// </summary>
		[SerializeField]
		private int mValueOrPercent;//	数值/百分比


		public PropRecordListInfo() { }


		/// <summary>
		/// 主键
		/// </summary>
		public int ID { get { return mID; } }

		/// <summary>
		/// 生效对象
		/// </summary>
		public string PropOrRecord { get { return mPropOrRecord; } }

		/// <summary>
		/// 属性名
		/// </summary>
		public string PropOrRecordName { get { return mPropOrRecordName; } }

		/// <summary>
		/// 数值/百分比
		/// </summary>
		public int ValueOrPercent { get { return mValueOrPercent; } }
	}
}
