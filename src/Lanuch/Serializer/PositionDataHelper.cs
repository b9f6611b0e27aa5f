using System;
using System.Collections.Generic;
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
	/// <summary>
	/// 职务配置表类
	/// </summary>
	[Serializable]
	public class PositionConfInfo
	{
		[SerializeField]
		private int mID;//	ID
		[SerializeField]
		private int mPositionID;//	职务ID
		[SerializeField]
		private int mColorLv;//	颜色等级
		/// <summary>
		/// These are public fields with no wrapping property, so callers can modify the loaded
		/// lists. Additional and AdditionVal are paired by index.
		/// </summary>
		[SerializeField]
		public List<int> Additional;//	附加属性ID
		/// <summary>
		/// Entry i holds the gain for attribute Additional[i], so both lists should be the same
		/// length.
		/// </summary>
		[SerializeField]
		public List<int> AdditionVal;//	属性附加增益值
		[SerializeField]
		private int mIdentityDemand;//	头衔需求
		/// <summary>
		/// The rights that the post can not change: locked ones stay off, chaos ones stay on.
		/// </summary>
		[SerializeField]
		public List<int> PlivLocked;
		[SerializeField]
		public List<int> PlivChaos;
		[SerializeField]
		private string mDesc;//	描叙
		[SerializeField]
		private bool mShow;//	是否显示
		[SerializeField]
		private string mPic;//	图片
		/// <summary>
		/// These are UI offsets for the post picture and its name label.
		/// </summary>
		[SerializeField]
		private Vector2 mPicPos;//	图片位置
		[SerializeField]
		private Vector2 mNamePos;//	名字位置

		public PositionConfInfo() { }

		/// <summary>
		/// ID
		/// </summary>
		public int ID { get { return mID; } }

		/// <summary>
		/// 职务ID
		/// </summary>
		public int PositionID { get { return mPositionID; } }

		/// <summary>
		/// 颜色等级
		/// </summary>
		public int ColorLv { get { return mColorLv; } }

		/// <summary>
		/// 头衔需求
		/// </summary>
		public int IdentityDemand { get { return mIdentityDemand; } }

		/// <summary>
		/// 描叙
		/// </summary>
		public string Desc { get { return mDesc; } }

		/// <summary>
		/// 是否显示
		/// </summary>
		public bool Show { get { return mShow; } }

		/// <summary>
		/// 图片
		/// </summary>
		public string Pic { get { return mPic; } }

		/// <summary>
		/// 图片位置
		/// </summary>
		public Vector2 PicPos { get { return mPicPos; } }

		/// <summary>
		/// 名字位置
		/// </summary>
		public Vector2 NamePos { get { return mNamePos; } }
	}


	/// <summary>
	/// 职务图片配置表类
	/// </summary>
	[Serializable]
	public class PosPicInfo
	{
		[SerializeField]
		private int mID;//	ID
		[SerializeField]
		private string mPic;//	图片
		[SerializeField]
		private Vector2 mPicPos;//	图片位置
		[SerializeField]
		private Vector2 mNamePos;//	名字位置
		/// <summary>
		/// This field has no inline comment. The property exposes it as the picture size.
		/// </summary>
		[SerializeField]
		private Vector2 mPicSize;

		public PosPicInfo() { }

		/// <summary>
		/// ID
		/// </summary>
		public int ID { get { return mID; } }

		/// <summary>
		/// 图片
		/// </summary>
		public string Pic { get { return mPic; } }

		/// <summary>
		/// 图片位置
		/// </summary>
		public Vector2 PicPos { get { return mPicPos; } }

		/// <summary>
		/// 名字位置
		/// </summary>
		public Vector2 NamePos { get { return mNamePos; } }

		/// <summary>
		/// 图片大小
		/// </summary>
		public Vector2 PicSize { get { return mPicSize; } }
	}
}
