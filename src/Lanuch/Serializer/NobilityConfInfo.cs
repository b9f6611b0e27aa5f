using System;
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
	/// <summary>
	/// 玩家等级信息配置表类
	/// </summary>
	[Serializable]
	public class NobilityConfInfo
	{
		/// <summary>
		/// Unity fills every [SerializeField] private field from the table asset. The public
		/// properties only read, so a record cannot be changed after it is loaded.
		/// </summary>
		[SerializeField]
		private int mID;//	主键
		[SerializeField]
		private int mNobilityID;//	爵位ID
		[SerializeField]
		private int mNobilityBuff;//	爵位提升功勋速度
		[SerializeField]
		private int mAtkCityValue;//	征服类战斗城市系数
		[SerializeField]
		private int mHonourNobilityBuff;//	提升功勋速度
		/// <summary>
		/// The two caps below are per rank. Any code that clamps contribution or exploit reads them
		/// from the matching rank row.
		/// </summary>
		[SerializeField]
		private int mContribMaxLimit;//	贡献值上限
		[SerializeField]
		private int mExploitMaxLimit;//	功勋上限
		[SerializeField]
		private int mCityAmountLimit;//	可攻占城市数量
		[SerializeField]
		private int mCityLevelLimit;//	城市等级限制
		[SerializeField]
		private int mGuildLimit;//	可加入公会数量
		[SerializeField]
		private int mGuildState;//	公会状态
		[SerializeField]
		private string mName;//	爵位名称
		[SerializeField]
		private string mHonourName;//	爵位称号
		[SerializeField]
		private string mIconSprite;//	爵位小图标
		[SerializeField]
		private string mIconTexture;//	爵位大图标
		/// <summary>
		/// This is kept as a string, not an int, so the linked ID is compared as text.
		/// </summary>
		[SerializeField]
		private string mGoogleId;//	关联ID


		/// <summary>
		/// Unity's serializer needs the empty constructor to build each row before it fills the
		/// fields.
		/// </summary>
		public NobilityConfInfo() { }


		/// <summary>
		/// 主键
		/// </summary>
		public int ID { get { return mID; } }

		/// <summary>
		/// 爵位ID
		/// </summary>
		public int NobilityID { get { return mNobilityID; } }

		/// <summary>
		/// 爵位提升功勋速度
		/// </summary>
		public int NobilityBuff { get { return mNobilityBuff; } }

		/// <summary>
		/// 征服类战斗城市系数
		/// </summary>
		public int AtkCityValue { get { return mAtkCityValue; } }

		/// <summary>
		/// 提升功勋速度
		/// </summary>
		public int HonourNobilityBuff { get { return mHonourNobilityBuff; } }

		/// <summary>
		/// 贡献值上限
		/// </summary>
		public int ContribMaxLimit { get { return mContribMaxLimit; } }

		/// <summary>
		/// 功勋上限
		/// </summary>
		public int ExploitMaxLimit { get { return mExploitMaxLimit; } }

		/// <summary>
		/// 可攻占城市数量
		/// </summary>
		public int CityAmountLimit { get { return mCityAmountLimit; } }

		/// <summary>
		/// 城市等级限制
		/// </summary>
		public int CityLevelLimit { get { return mCityLevelLimit; } }

		/// <summary>
		/// 可加入公会数量
		/// </summary>
		public int GuildLimit { get { return mGuildLimit; } }

		/// <summary>
		/// 公会状态
		/// </summary>
		public int GuildState { get { return mGuildState; } }

		/// <summary>
		/// 爵位名称
		/// </summary>
		public string Name { get { return mName; } }

		/// <summary>
		/// 爵位称号
		/// </summary>
		public string HonourName { get { return mHonourName; } }

		/// <summary>
		/// 爵位小图标
		/// </summary>
		public string IconSprite { get { return mIconSprite; } }

		/// <summary>
		/// 爵位大图标
		/// </summary>
		public string IconTexture { get { return mIconTexture; } }

		/// <summary>
		/// 关联ID
		/// </summary>
		public string GoogleId { get { return mGoogleId; } }
	}
}
