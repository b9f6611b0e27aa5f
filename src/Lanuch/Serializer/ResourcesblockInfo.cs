using System;
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
	/// <summary>
	/// 资源地块类型配置表类
	/// </summary>
	[Serializable]
	public class ResourcesblockInfo
	{
        [SerializeField]
        private int mID;//	唯一ID
        [SerializeField]
        private int mResType;//	资源类型
        [SerializeField]
        private int mResLevel;//	资源等级
        [SerializeField]
        private int mOutput;//	产出
        [SerializeField]
        private string mRemark;//	添加描述
        [SerializeField]
        private string mOccupyDesc;//	占领描述
        [SerializeField]
        private int mOccupyType;//	占领类型
        [SerializeField]
        private int mOutputType;//	资源类型
        /// <summary>
        /// This field backs the property bShowTag.
        /// </summary>
        [SerializeField]
        private bool mbShowTag;//	是否显示标记
		/// <summary>
		/// These are raw strings, so their users parse them.
		/// </summary>
		[SerializeField]
		private string _occupyBuff;//	城池占领加成
		[SerializeField]
		private string _occupyCard;//	 占领获取卡包
        /// <summary>
        /// The property for this field is named dropID, in lower case.
        /// </summary>
        [SerializeField]
        private int mDropID;//	大世界掉落ID
        [SerializeField]
        private string mIcon;//	资源ICON
		/// <summary>
		/// Unity needs this constructor to deserialize the row.
		/// </summary>
		public ResourcesblockInfo() { }
		/// <summary>
		///  唯一ID
		/// </summary>
		public int ID
		{ 
			get { return mID; }
		}

		/// <summary>
		///  资源类型
		/// </summary>
		public int ResType
		{ 
			get { return mResType; }
		}

		/// <summary>
		///  资源等级
		/// </summary>
		public int ResLevel
		{ 
			get { return mResLevel; }
		}

		/// <summary>
		///  产出
		/// </summary>
		public int Output
		{ 
			get { return mOutput; }
		}

		/// <summary>
		///  添加描述
		/// </summary>
		public string Remark
		{ 
			get { return mRemark; }
		}

		/// <summary>
		///  占领描述
		/// </summary>
		public string OccupyDesc
		{ 
			get { return mOccupyDesc; }
		}

		/// <summary>
		///  占领类型
		/// </summary>
		public int OccupyType
		{ 
			get { return mOccupyType; }
		}

		/// <summary>
		///  资源类型
		/// </summary>
		public int OutputType
		{ 
			get { return mOutputType; }
		}

		/// <summary>
		///  是否显示标记
		/// </summary>
		public bool bShowTag
		{ 
			get { return mbShowTag; }
		}

		/// <summary>
		///  城池占领加成
		/// </summary>
		public string OccupyBuff
		{ 
			get { return _occupyBuff; }
		}

		/// <summary>
		///  占领获取卡包
		/// </summary>
		public string OccupyCard
		{ 
			get { return _occupyCard; }
		}

		/// <summary>
		///   大世界掉落ID
		/// </summary>
		public int dropID
		{ 
			get { return mDropID; }
		}

		/// <summary>
		///   资源ICON
		/// </summary>
		public string Icon
		{ 
			get { return mIcon; }
		}
	}
}
