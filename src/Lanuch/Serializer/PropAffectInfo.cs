using System;
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
	/// <summary>
	/// 加成影响配置表类
	/// </summary>
	[Serializable]
	public class PropAffectInfo
	{
		/// <summary>
		/// Type picks the script named in Script, which reads the raw PropAffect text.
		/// </summary>
		[SerializeField]
		private int mID;//	主键
		[SerializeField]
		private int mType;//	类型
		[SerializeField]
		private string mScript;//	实例化脚本
		[SerializeField]
		private string mPropAffect;//	基础加成
		[SerializeField]
		private int mAffectValue;//	影响对应主产出
		/// <summary>
		/// OutputAffectType decides how Output changes the actual production.
		/// </summary>
		[SerializeField]
		private int mOutputAffectType;//	实际输出加成类型
		[SerializeField]
		private int mOutput;//	作用于实际生产输出


		/// <summary>
		/// Unity needs this constructor to deserialize the row.
		/// </summary>
		public PropAffectInfo() { }


		/// <summary>
		/// 主键
		/// </summary>
		public int ID { get { return mID; } }

		/// <summary>
		/// 类型
		/// </summary>
		public int Type { get { return mType; } }

		/// <summary>
		/// 实例化脚本
		/// </summary>
		public string Script { get { return mScript; } }

		/// <summary>
		/// 基础加成
		/// </summary>
		public string PropAffect { get { return mPropAffect; } }

		/// <summary>
		/// 影响对应主产出
		/// </summary>
		public int AffectValue { get { return mAffectValue; } }

		/// <summary>
		/// 实际输出加成类型
		/// </summary>
		public int OutputAffectType { get { return mOutputAffectType; } }

		/// <summary>
		/// 作用于实际生产输出
		/// </summary>
		public int Output { get { return mOutput; } }
	}
}
