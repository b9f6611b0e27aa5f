using System;
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
	/// <summary>
	/// 天赋加点配置表类
	/// </summary>
	[Serializable]
	public class PointPropInfo
	{
		[SerializeField]
		private int mID;//	ID
		[SerializeField]
		private int mPointID;//	加点ID
		[SerializeField]
		private int mHeroLvLimit;//	英雄等级限制
		[SerializeField]
		private int mConsumePoint;//	升级消耗加点
		[SerializeField]
		private int mConsumeCapital;//	升级消耗君王令
		/// <summary>
		/// This is an item and count pair, unlike ConsumeCapital, which is a plain int.
		/// </summary>
		[SerializeField]
		private II_ItemInfo mResetCapital;//	重置未加点君王令
		/// <summary>
		/// CurLevel is meant to run up to this cap.
		/// </summary>
		[SerializeField]
		private int mMaxLevel;//	最大等级
		/// <summary>
		/// EffectType decides how Effect is applied.
		/// </summary>
		[SerializeField]
		private int mEffectType;//	生效类型
		[SerializeField]
		private int mCurLevel;//	当前等级
		[SerializeField]
		private int mEffect;//	生效效果
		[SerializeField]
		private string mPointIcon;//	加点图标

		/// <summary>
		/// Unity needs this constructor to deserialize the row.
		/// </summary>
		public PointPropInfo() { }

		/// <summary>
		/// ID
		/// </summary>
		public int ID { get { return mID; } }

		/// <summary>
		/// 加点ID
		/// </summary>
		public int PointID { get { return mPointID; } }

		/// <summary>
		/// 英雄等级限制
		/// </summary>
		public int HeroLvLimit { get { return mHeroLvLimit; } }

		/// <summary>
		/// 升级消耗加点
		/// </summary>
		public int ConsumePoint { get { return mConsumePoint; } }

		/// <summary>
		/// 升级消耗君王令
		/// </summary>
		public int ConsumeCapital { get { return mConsumeCapital; } }

		/// <summary>
		/// 重置未加点君王令
		/// </summary>
		public II_ItemInfo ResetCapital { get { return mResetCapital; } }

		/// <summary>
		/// 最大等级
		/// </summary>
		public int MaxLevel { get { return mMaxLevel; } }

		/// <summary>
		/// 生效类型
		/// </summary>
		public int EffectType { get { return mEffectType; } }

		/// <summary>
		/// 当前等级
		/// </summary>
		public int CurLevel { get { return mCurLevel; } }

		/// <summary>
		/// 生效效果
		/// </summary>
		public int Effect { get { return mEffect; } }

		/// <summary>
		/// 加点图标
		/// </summary>
		public string PointIcon { get { return mPointIcon; } }
	}
}
