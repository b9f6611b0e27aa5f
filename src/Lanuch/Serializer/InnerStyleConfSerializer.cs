/*
 * Holds inner style rows and exposes them either as the raw array or as one row found by ID.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
	public class InnerStyleConfSerializer : Serializer
	{
		public const string FileName = "InnerStyleConf";

		[SerializeField]
		private  InnerstyleconfInfo[] mArrays = null;

		public override void Destroy()
		{
			mArrays = null;
			base.Destroy();
		}

		public InnerstyleconfInfo[] GetInfos()
		{
			// Returns the stored array reference, which is null after Destroy.
			return mArrays;
		}

		public InnerstyleconfInfo GetInfo(int id)
		{
			if (mArrays == null)
			{
				return null;
			}
			// First row with a matching ID, or null.
			for (int i = 0; i < mArrays.Length; i++)
			{
				if (mArrays[i].ID == id)
				{
					return mArrays[i];
				}
			}
			return null;
		}
	}
}
