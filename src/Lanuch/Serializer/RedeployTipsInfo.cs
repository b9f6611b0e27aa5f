using System;
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
	/// <summary>
	/// 调兵tips表现配置表类
	/// </summary>
	[Serializable]
	public class RedeployTipsInfo
	{
        [SerializeField]
        private int id;//	兵种编号
        [SerializeField]
        private string name;//	兵种名
        [SerializeField]
        private int firstSize;//	兵力字符大小
        /// <summary>
        /// These Vector3 fields hold colours as three components, not as a Color.
        /// </summary>
        [SerializeField]
        private Vector3 firstColor;//	兵力字符颜色
        [SerializeField]
        private int secondSize;//	满编兵力信息字符大小
        [SerializeField]
        private Vector3 secondColor;//	满编兵力信息字符颜色
        [SerializeField]
        private int longSize;//	critial（critical源码就是这么写的 。。。）字符大小
        [SerializeField]
        private Vector3 longColor;//	critial（critical源码就是这么写的 。。。）字符颜色
        [SerializeField]
        private string icon;//	底图路径
        /// <summary>
        /// The property exposes this field under the name AllowAutoFeed.
        /// </summary>
        [SerializeField]
        private bool autoRecruit;//	自动补员

		/// <summary>
		/// Unity needs this constructor to deserialize the row.
		/// </summary>
		public RedeployTipsInfo() { }
		/// <summary>
		///  兵种编号
		/// </summary>
		public int ID
		{ 
			get { return id; }
		}

		/// <summary>
		///  兵种名
		/// </summary>
		public string Name
		{ 
			get { return name; }
		}

		/// <summary>
		///  兵力字符大小
		/// </summary>
		public int FirstSize
		{ 
			get { return firstSize; }
		}

		/// <summary>
		///  兵力字符颜色
		/// </summary>
		public Vector3 FirstColor
		{ 
			get { return firstColor; }
		}

		/// <summary>
		///  满编兵力信息字符大小
		/// </summary>
		public int SecondSize
		{ 
			get { return secondSize; }
		}

		/// <summary>
		///  满编兵力信息字符颜色
		/// </summary>
		public Vector3 SecondColor
		{ 
			get { return secondColor; }
		}

		/// <summary>
		///  critial（critical源码就是这么写的 。。。）字符大小
		/// </summary>
		public int LongSize
		{ 
			get { return longSize; }
		}

		/// <summary>
		///  critial（critical源码就是这么写的 。。。）字符颜色
		/// </summary>
		public Vector3 LongColor
		{ 
			get { return longColor; }
		}

		/// <summary>
		///  底图路径
		/// </summary>
		public string Icon
		{ 
			get { return icon; }
		}

		/// <summary>
		///  自动补员
		/// </summary>
		public bool AllowAutoFeed
		{ 
			get { return autoRecruit; }
		}
	}
}
