using System;
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
	/// <summary>
	/// 玩家头像配置表类
	/// </summary>
	[Serializable]
	public class RoleHeadInfo
	{
        [SerializeField]
        private int type;//	头像类型
        [SerializeField]
        private string icon;//	头像Icon
        [SerializeField]
        private int headID;//	头像ID
		[SerializeField]
		private int clr;//	颜色标识
		[SerializeField]
		private int nameArea;//	头衔表示区域
		/// <summary>
		/// These two reserved text fields are exposed as they are.
		/// </summary>
		[SerializeField]
		private string redun1;//	预留字段1
		[SerializeField]
		private string redun2;//	预留字段2
        /// <summary>
        /// Unity needs this constructor to deserialize the row.
        /// </summary>
        public RoleHeadInfo() { }
        /// <summary>
        ///  头像类型
        /// </summary>
        public int HeadType
        {
            get { return type; }
        }
		/// <summary>
		///  头像Icon
		/// </summary>
        public string IconName
        {
            get { return icon; }
        }
		/// <summary>
		///  头像ID
		/// </summary>
        public int HeadID
        {
            get { return headID; }
        }
		/// <summary>
		///  颜色标识
		/// </summary>
		public int Color
		{ 
			get { return clr; }
		}

		/// <summary>
		///  头衔表示区域
		/// </summary>
		public int NameArea
		{ 
			get { return nameArea; }
		}

		/// <summary>
		///  预留字段1
		/// </summary>
		public string Redun1
		{ 
			get { return redun1; }
		}

		/// <summary>
		///  预留字段2
		/// </summary>
		public string Redun2
		{ 
			get { return redun2; }
		}
	}
}
