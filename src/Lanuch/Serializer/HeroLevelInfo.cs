/*
 * Serializable record giving a level ID its experience value and a maximum soldier count, exposed
 * read-only.
 */
using UnityEngine;
namespace Civilization.Lanuch.Serializer
{
	[System.Serializable]
	public class HeroLevelInfo
	{
		[SerializeField]
		private int mID;
		[SerializeField]
		private int mExp;
		[SerializeField]
		private int mSoliderCountMax;

		public int ID { get { return mID; } }
		public int Exp { get { return mExp; } }
		public int SoliderCountMax { get { return mSoliderCountMax; } }
	}
}
