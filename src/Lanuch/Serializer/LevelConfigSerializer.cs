/*
 * Holds level config rows and finds the first row whose Level equals the requested level,
 * returning null for a null array or no match.
 */
using Civilization.Lanuch.Serializer;
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
	public class LevelConfigSerializer : Serializer
	{
		public const string FileName = "LevelConfig";

		[SerializeField]
		private  LevelConfigInfo[] mArrays = null;

		public override void Destroy()
		{
			mArrays = null;
			base.Destroy();
		}

		public LevelConfigInfo GetLevelConfig(int level)
		{
			if (mArrays == null)
			{
				return null;
			}
			for (int i = 0; i < mArrays.Length; i++)
			{
				if (mArrays[i].Level == level)
				{
					return mArrays[i];
				}
			}
			return null;
		}
	}
}
