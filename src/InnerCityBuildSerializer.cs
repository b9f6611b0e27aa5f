/*
 * Holds building-type rows and serves lookups by BuildType through a DictionaryEx built lazily on
 * the first call to GetDic or GetBuildInfo. InitDic skips null rows and keeps the first row for a
 * repeated BuildType. Destroy clears the map, drops the array and resets Init, so a later lookup
 * rebuilds from a null array and yields an empty map.
 */
using Civilization.Lanuch.Serializer;
using Civilization.Lanuch.Utils;
using UnityEngine;

public class InnerCityBuildSerializer : Civilization.Lanuch.Serializer.Serializer
{
	public const string FileName = "InnerCityBuild";

	[SerializeField]
	private  Civilization.Lanuch.Serializer.InnerCityBuildInfo[] mArrays = null;

	private DictionaryEx<int, Civilization.Lanuch.Serializer.InnerCityBuildInfo> mCityBuildTypeDic;

	private bool Init;

	/// <summary>
	/// 初始化
	/// </summary>
	private void InitDic()
	{
		if (mCityBuildTypeDic == null)
		{
			mCityBuildTypeDic = new DictionaryEx<int, Civilization.Lanuch.Serializer.InnerCityBuildInfo>();
		}
		mCityBuildTypeDic.Clear();
		InnerCityBuildInfo info = null;
		if (mArrays != null)
		{
			for (int i = 0; i < mArrays.Length; i++)
			{
				info = mArrays[i];
				if (info != null && !mCityBuildTypeDic.ContainsKey(info.BuildType))
				{
					mCityBuildTypeDic.Add(info.BuildType, info);
				}
			}
		}
		Init = true;
	}

	public DictionaryEx<int, Civilization.Lanuch.Serializer.InnerCityBuildInfo> GetDic()
	{
		if (!Init)
		{
			InitDic();
		}
		return mCityBuildTypeDic;
	}

	public Civilization.Lanuch.Serializer.InnerCityBuildInfo GetBuildInfo(int mBuildType)
	{
		if (!Init)
		{
			InitDic();
		}
		InnerCityBuildInfo info = null;
		// Returns null when no row has that BuildType.
		if (mCityBuildTypeDic.TryGetValue(mBuildType, out info))
		{
			return info;
		}
		return null;
	}

	public override void Destroy()
	{
		if (mCityBuildTypeDic != null)
		{
			mCityBuildTypeDic.Clear();
		}
		mArrays = null;
		Init = false;
		base.Destroy();
	}
}
