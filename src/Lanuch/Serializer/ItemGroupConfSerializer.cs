/*
 * Holds gift pack rows and finds one by ItemGroupID with a linear scan.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
	/// <summary>
	/// 解析礼包数据类
	/// </summary>
	public class ItemGroupConfSerializer : Serializer
	{
		public const string FileName = "ItemGroupConf";

		[SerializeField]
		private  ItemGroupConfInfo[] mArrays = null;

		public ItemGroupConfSerializer()
		{
			 
		}

		public ItemGroupConfInfo GetByItemGroupID(int itemGroupID)
		{
			if (mArrays == null)
			{
				return null;
			}
			// Returns the first non-null row with a matching ItemGroupID; null rows are skipped,
			// and a null array or no match gives null.
			for (int i = 0; i < mArrays.Length; i++)
			{
				if (mArrays[i] != null)
				{
					if (mArrays[i].ItemGroupID == itemGroupID)
					{
						return mArrays[i];
					}
				}
			}
			return null;
		}

		public override void Destroy()
		{
			mArrays = null;
			base.Destroy();
		}
	}
}
