using System;
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
	/// <summary>
	/// 资产类型ICON配置表类
	/// </summary>
	[Serializable]
	public class ResourcesIconInfo
	{
        [SerializeField]
        private int mID;//	唯一ID
        [SerializeField]
        private string mRemark;//	备注
        [SerializeField]
        private string mName;//	资源名称
        [SerializeField]
        private string mIcon;//	资源ICON
		/// <summary>
		/// Unity needs this constructor to deserialize the row.
		/// </summary>
		public ResourcesIconInfo() { }
		/// <summary>
		///  唯一ID
		/// </summary>
		public int ID
		{ 
			get { return mID; }
		}

		/// <summary>
		///  备注
		/// </summary>
		public string Remark
		{ 
			get { return mRemark; }
		}

		/// <summary>
		///  资源名称
		/// </summary>
		public string Name
		{ 
			get { return mName; }
		}

		/// <summary>
		///  资源ICON
		/// </summary>
		public string Icon
		{ 
			get { return mIcon; }
		}
	}
}
