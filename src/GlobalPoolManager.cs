/*
 * Builds and owns the game's shared object pools and caches of textures, and hands out pooled
 * prefabs by name once setup has finished. Init runs once: it loads the two background textures,
 * creates fixed-size prefab, cloud, bird and effect pools from resource paths, adds one pool per
 * boat and march style read from the style config, and preloads the inner-city assets that match
 * the player's city style. Pop methods return null until Init has completed, because CreateState
 * is set only at its end. Runtime textures are cached by name through SetImg, and DestroyImg
 * unloads one only when no live RawImage still shows it. Destroy empties every cache and resets
 * both flags so that Init can run again.
 */
using System;
using System.Collections.Generic;
using Civilization.Core.Helpers;
using Civilization.Core.Interface;
using Civilization.Core.Pools;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Delegate;
using Civilization.Launch.Define;
using Civilization.Launch.Event;
using Civilization.Lanuch.Serializer;
using Civilization.Logic.InnerCity;
using UnityEngine;
using UnityEngine.UI;
using API = Civilization.GameLogic.API;

public class GlobalPoolManager : IDestroy, IEventDispatcher
{
	public const int ONCREATCOMPLETE = 10001;

	public const string PropItemPrefabName = "PropItem";

	public const string HeroItemPrefabName = "HeroItem";

	public const string March_A1_01 = "March_A1_01";

	public const string March_A2_01 = "March_A2_01";

	public const string Euro_FootMan_Blue_Name = "Euro_FootMan_Blue";

	public const string Euro_Archer_Blue_Name = "Euro_Archer_Blue";

	public const string Euro_Rider_Blue_Name = "Euro_Rider_Blue";

	public const string Asia_FootMan_Blue_Name = "Asia_FootMan_Blue";

	public const string Asia_Archer_Blue_Name = "Asia_Map_Archer_Blue";

	public const string Asia_Rider_Blue_Name = "Asia_Rider_Blue";

	public const string Asia_Lancer_Blue_Name = "Asia_Lancer_Blue";

	public const string Euro_FootMan_Red_Name = "Euro_FootMan_Red";

	public const string Euro_Archer_Red_Name = "Euro_Archer_Red";

	public const string Euro_Rider_Red_Name = "Euro_Rider_Red";

	public const string Asia_FootMan_Red_Name = "Asia_FootMan_Red";

	public const string Asia_Archer_Red_Name = "Asia_Map_Archer_Red";

	public const string Asia_Rider_Red_Name = "Asia_Rider_Red";

	public const string Asia_Lancer_Red_Name = "Asia_Lancer_Red";

	public const string Boat = "Boat";

	public const string CloudSingle = "CloudSingle";

	public const string CloudMutli = "CloudMutli";

	public const string BlackBird = "BlackBird";

	public const string WhiteBird = "WhiteBird";

	public const string BuildHeadItem = "BuildHeadItem";

	public const string CharacterItem = "CharacterItem";

	public const string ChooseArmySureItem = "ChooseArmySureItem";

	public const string BuildLevelUpEffect = "Effect_UI_BuildUpgrade";

	public const string TaskFinish_WorldMap = "Effect_UI_TaskFinush_1";

	public const string TaskFinish_MainCity = "Effect_UI_TaskFinush_2";

	/// <summary>
	/// Keyed by full resource path, not by short name; only the login and common backgrounds are
	/// ever put in it.
	/// </summary>
	private Dictionary<string, UnityEngine.Texture> BackGroudPools = new Dictionary<string, UnityEngine.Texture>();

	private Dictionary<string, UnityEngine.Texture> ImgPools = new Dictionary<string, UnityEngine.Texture>();

	/// <summary>
	/// For each texture name, the RawImages registered as showing it; DestroyImg reads this to
	/// decide whether the texture may be unloaded.
	/// </summary>
	private Dictionary<string, List<RawImage>> RawImgPools = new Dictionary<string, List<RawImage>>();

	private EventDispatcher eventDispatcher;

	/// <summary>
	/// The city style that the inner-city preload was last filtered for; ReloadEntryCity compares
	/// it with the role's current style to skip work when nothing changed.
	/// </summary>
	private BuildStyle curInnerCityStyle;

	/// <summary>
	/// Maps each pool name passed to AddPool to the path it was first loaded from; a later AddPool
	/// with the same name keeps the first path.
	/// </summary>
	public Dictionary<string, string> StaticPoolRelationPathDic { get; private set; }

	public string LoginBackground_Path => API.StringHelper.StringBuilder("Local/Textures/", "LoginBackground");

	public string CommonBackground_Path => API.StringHelper.StringBuilder(ResourceDefine.BackgroundPath, "CommonBackground");

	public string LoadingBackground_Path => API.StringHelper.StringBuilder(ResourceDefine.BackgroundPath, "LoadingBackground");

	private string PropItemPrefabName_Path => ResourceDefine.PropItemPath;

	private string HeroItemPrefabName_Path => API.StringHelper.StringBuilder(ResourceDefine.HeroItemPath, "HeroItem");

	private string March_A1_01_Path => API.StringHelper.StringBuilder(ResourceDefine.ArmyModel, "March_A1_01");

	private string March_A2_01_Path => API.StringHelper.StringBuilder(ResourceDefine.ArmyModel, "March_A2_01");

	private string Euro_FootMan_Blue_Path => API.StringHelper.StringBuilder(ResourceDefine.SoldierModel, "Euro_FootMan_Blue");

	private string Euro_Archer_Blue_Path => API.StringHelper.StringBuilder(ResourceDefine.SoldierModel, "Archer3001_Blue");

	private string Euro_Rider_Blue_Path => API.StringHelper.StringBuilder(ResourceDefine.SoldierModel, "Cavalry2001_Blue");

	private string Asia_FootMan_Blue_Path => API.StringHelper.StringBuilder(ResourceDefine.ArmyModel, "Asia_FootMan_Blue");

	private string Asia_Archer_Blue_Path => API.StringHelper.StringBuilder(ResourceDefine.ArmyModel, "Asia_Map_Archer_Blue");

	private string Asia_Rider_Blue_Path => API.StringHelper.StringBuilder(ResourceDefine.ArmyModel, "Asia_Rider_Blue");

	private string Asia_Lancer_Blue_Path => API.StringHelper.StringBuilder(ResourceDefine.ArmyModel, "Asia_Lancer_Blue");

	private string Euro_FootMan_Red_Path => API.StringHelper.StringBuilder(ResourceDefine.ArmyModel, "Euro_FootMan_Red");

	private string Euro_Archer_Red_Path => API.StringHelper.StringBuilder(ResourceDefine.ArmyModel, "Archer_Red");

	private string Euro_Rider_Red_Path => API.StringHelper.StringBuilder(ResourceDefine.SoldierModel, "Cavalry2001_Red");

	private string Asia_FootMan_Red_Path => API.StringHelper.StringBuilder(ResourceDefine.ArmyModel, "Asia_FootMan_Red");

	private string Asia_Archer_Red_Path => API.StringHelper.StringBuilder(ResourceDefine.ArmyModel, "Asia_Map_Archer_Red");

	private string Asia_Rider_Red_Path => API.StringHelper.StringBuilder(ResourceDefine.ArmyModel, "Asia_Rider_Red");

	private string Asia_Lancer_Red_Path => API.StringHelper.StringBuilder(ResourceDefine.ArmyModel, "Asia_Lancer_Red");

	/// <summary>
	/// Resolves a boat model name from the ship-flag style entry, using BlueImgArray[level] and
	/// falling back to index 0 when level is out of range. With no usable config, 200 and 0 give
	/// "Boat", and other types build a name from a letter: 201 gives char 65, 'A', so
	/// "Seaboat_A1_01".
	/// </summary>
	public static string GetBoatName(int boatType, int level = 0)
	{
		StyleConfSerializer xmlSerializer = API.Serial.GetXmlSerializer<StyleConfSerializer>(string.Empty);
		if (xmlSerializer != null)
		{
			StyleConfInfo dataByID = xmlSerializer.GetDataByID(boatType, STYLE_TYPE.STYLE_TYPE_SHIPFLAG);
			if (dataByID != null && dataByID.BlueImgArray != null && dataByID.BlueImgArray.Length > 0)
			{
				int imageIndex = level;
				if (imageIndex < 0 || imageIndex >= dataByID.BlueImgArray.Length)
				{
					imageIndex = 0;
				}
				return dataByID.BlueImgArray[imageIndex];
			}
		}
		if (boatType == 200 || boatType == 0)
		{
			return "Boat";
		}
		return $"Seaboat_{(char)(64 + boatType - 200)}1_01";
	}

	private static string GetBoatPath(int boatType)
	{
		return API.StringHelper.StringBuilder(ResourceDefine.ArmyModel, GetBoatName(boatType));
	}

	/// <summary>
	/// Same lookup as GetBoatName but on march-flag entries and ImgArray, with no built-in
	/// fallback: when the config or entry is missing or empty the result is an empty string.
	/// </summary>
	public static string GetMarchName(int marchType, int level = 0)
	{
		StyleConfSerializer xmlSerializer = API.Serial.GetXmlSerializer<StyleConfSerializer>(string.Empty);
		if (xmlSerializer != null)
		{
			StyleConfInfo dataByID = xmlSerializer.GetDataByID(marchType, STYLE_TYPE.STYLE_TYPE_MARCHFLAG);
			if (dataByID != null && dataByID.ImgArray != null && dataByID.ImgArray.Length > 0)
			{
				int imageIndex = level;
				if (imageIndex < 0 || imageIndex >= dataByID.ImgArray.Length)
				{
					imageIndex = 0;
				}
				return dataByID.ImgArray[imageIndex];
			}
		}
		return string.Empty;
	}

	/// <summary>
	/// Always uses level 0, so the path points at the first image name of the march type.
	/// </summary>
	private static string GetMarchPath(int marchType)
	{
		return API.StringHelper.StringBuilder(ResourceDefine.ArmyModel, GetMarchName(marchType));
	}

	private string CloudSinglePath => API.StringHelper.StringBuilder(ResourceDefine.WorldMap_Effect_Path, "CloudSingle");

	private string CloudMutliPath => API.StringHelper.StringBuilder(ResourceDefine.WorldMap_Effect_Path, "CloudMutli");

	private string BlackBirdPath => API.StringHelper.StringBuilder(ResourceDefine.WorldMap_Effect_Path, "BlackBird");

	private string WhiteBirdPath => API.StringHelper.StringBuilder(ResourceDefine.WorldMap_Effect_Path, "WhiteBird");

	private string BuildHeadItem_Path => ResourceDefine.BuildHeadItem_Path;

	private string CharacterItem_Path => ResourceDefine.CharacterItem_Path;

	private string ChooseArmySureItem_Path => API.StringHelper.StringBuilder(ResourceDefine.HeroItemPath, "ChooseArmySureItem");

	private string BuildLevelUpEffect_Path => API.StringHelper.StringBuilder(ResourceDefine.EffectsUIPath, "Effect_UI_BuildUpgrade");

	private string TaskFinish_WorldMap_Path => API.StringHelper.StringBuilder(ResourceDefine.EffectsUIPath, "Effect_UI_TaskFinush_1");

	private string TaskFinish_MainCity_Path => API.StringHelper.StringBuilder(ResourceDefine.EffectsUIPath, "Effect_UI_TaskFinush_2");

	/// <summary>
	/// Set true only as the last step of Init; PopPool and PopEffectPool return null while it is
	/// false.
	/// </summary>
	public bool CreateState { get; private set; }

	/// <summary>
	/// Guards Init so that a second call does nothing until Destroy resets it.
	/// </summary>
	public bool HasInit { get; private set; }

	public GlobalPoolManager()
	{
		CreateState = false;
		HasInit = false;
		eventDispatcher = new EventDispatcher();
		StaticPoolRelationPathDic = new Dictionary<string, string>();
	}

	public void Init()
	{
		if (!HasInit)
		{
			HasInit = true;
			// The city pool is initialised first because PreLoadEntryCity and AddInnerCityPool
			// below push instances into it.
			API.CityPool.Init();
			CreatBackGoud();
			// Each AddPool creates a pool of the given type under the short name and fills it from
			// a template instantiated from the path; the last number is the size passed to
			// CreatePrefab, e.g. 40 for prop items.
			AddPool<PrefabPools>("PropItem", PropItemPrefabName_Path, 40);
			AddPool<PrefabPools>("HeroItem", HeroItemPrefabName_Path, 20);
			AddPool<PrefabPools>("Euro_FootMan_Blue", Euro_FootMan_Blue_Path, 5);
			AddPool<PrefabPools>("Euro_Archer_Blue", Euro_Archer_Blue_Path, 5);
			AddPool<PrefabPools>("Euro_Rider_Blue", Euro_Rider_Blue_Path, 5);
			AddPool<PrefabPools>("Asia_FootMan_Blue", Asia_FootMan_Blue_Path, 5);
			AddPool<PrefabPools>("Asia_Map_Archer_Blue", Asia_Archer_Blue_Path, 5);
			AddPool<PrefabPools>("Asia_Rider_Blue", Asia_Rider_Blue_Path, 5);
			AddPool<PrefabPools>("Asia_Lancer_Blue", Asia_Lancer_Blue_Path, 5);
			AddPool<PrefabPools>("Euro_Rider_Red", Euro_Rider_Red_Path, 5);
			AddPool<PrefabPools>("Asia_Rider_Red", Asia_Rider_Red_Path, 5);
			AddPool<CloudPools>("CloudSingle", CloudSinglePath, 5);
			AddPool<CloudPools>("CloudMutli", CloudMutliPath, 5);
			AddPool<BirdsPools>("BlackBird", BlackBirdPath, 5);
			AddPool<BirdsPools>("WhiteBird", WhiteBirdPath, 5);
			// Pool for the default boat; GetBoatName(0) yields the config name when a ship-flag
			// entry with ID 0 has images, otherwise "Boat".
			AddPool<PrefabPools>(GetBoatName(0), GetBoatPath(0), 3);
			StyleConfSerializer xmlSerializer = API.Serial.GetXmlSerializer<StyleConfSerializer>(string.Empty);
			if (xmlSerializer != null)
			{
				List<StyleConfInfo> data = xmlSerializer.GetData(STYLE_TYPE.STYLE_TYPE_SHIPFLAG);
				if (data != null)
				{
					for (int i = 0; i < data.Count; i++)
					{
						// One pool of size 3 per ship-flag entry, named and loaded by that entry's
						// level-0 image name.
						AddPool<PrefabPools>(GetBoatName(data[i].ID), GetBoatPath(data[i].ID), 3);
					}
				}
				data = xmlSerializer.GetData(STYLE_TYPE.STYLE_TYPE_MARCHFLAG);
				if (data != null)
				{
					for (int j = 0; j < data.Count; j++)
					{
						// Only the level-0 image name of each march type gets a pool here, which
						// is the name PopSoldierPool(bool, int, int) returns for out-of-range
						// levels.
						AddPool<PrefabPools>(GetMarchName(data[j].ID), GetMarchPath(data[j].ID), 3);
					}
				}
			}
			AddPool<PrefabPools>("ChooseArmySureItem", ChooseArmySureItem_Path, 5);
			AddPool<PrefabPools>("BuildHeadItem", BuildHeadItem_Path, 10);
			AddPool<PrefabPools>("CharacterItem", CharacterItem_Path, 10);
			// The effect pool is not recorded in StaticPoolRelationPathDic, since AddEffectPool
			// skips that step.
			AddEffectPool<EffectObjectPool>("Effect_UI_BuildUpgrade", BuildLevelUpEffect_Path, 1);
			PreLoadEntryCity();
			AddInnerCityPool("Effect_UI_TaskFinush_1", TaskFinish_WorldMap_Path);
			AddInnerCityPool("Effect_UI_TaskFinush_2", TaskFinish_MainCity_Path);
			// Marks the pools ready only after every pool and preload above has been created.
			CreateState = true;
		}
	}

	/// <summary>
	/// Clears first so that Add does not throw on duplicate keys if this runs again after Destroy.
	/// </summary>
	private void CreatBackGoud()
	{
		BackGroudPools.Clear();
		BackGroudPools.Add(LoginBackground_Path, Helper.Asset.LoadAsset(LoginBackground_Path) as UnityEngine.Texture);
		BackGroudPools.Add(CommonBackground_Path, Helper.Asset.LoadAsset(CommonBackground_Path) as UnityEngine.Texture);
	}

	/// <summary>
	/// Expects the full path, e.g. CommonBackground_Path; any other path, including
	/// LoadingBackground_Path, returns null because it is never cached.
	/// </summary>
	public UnityEngine.Texture GetBackGroud(string Path)
	{
		if (!string.IsNullOrEmpty(Path) && BackGroudPools.ContainsKey(Path))
		{
			return BackGroudPools[Path];
		}
		return null;
	}

	public bool ContainsImg(string imgName)
	{
		if (ImgPools != null && !string.IsNullOrEmpty(imgName) && ImgPools.ContainsKey(imgName))
		{
			return true;
		}
		return false;
	}

	public UnityEngine.Texture GetImg(string imgName)
	{
		if (ImgPools != null && !string.IsNullOrEmpty(imgName) && ImgPools.ContainsKey(imgName))
		{
			return ImgPools[imgName];
		}
		return null;
	}

	/// <summary>
	/// The first texture stored under a name is kept and later ones are ignored. A RawImage is
	/// added to that name's user list once, so repeated calls with the same image do not grow the
	/// list.
	/// </summary>
	public void SetImg(string imgName, UnityEngine.Texture tex, RawImage rawImg = null)
	{
		if (ImgPools != null && !ImgPools.ContainsKey(imgName))
		{
			ImgPools.Add(imgName, tex);
		}
		if (rawImg != null && RawImgPools != null)
		{
			List<RawImage> list = null;
			if (!RawImgPools.ContainsKey(imgName))
			{
				list = new List<RawImage>();
				RawImgPools.Add(imgName, list);
			}
			else
			{
				list = RawImgPools[imgName];
			}
			if (!list.Contains(rawImg))
			{
				list.Add(rawImg);
			}
		}
	}

	public void DestroyImgs()
	{
		if (ImgPools != null)
		{
			ImgPools.Clear();
		}
	}

	/// <summary>
	/// Unloads the texture cached under name only if no registered RawImage still displays it.
	/// RawImages that compare equal to null (destroyed Unity objects) are pruned first, going
	/// backwards so that RemoveAt does not skip entries. A live image blocks unloading when its
	/// texture's name is a substring of the key, e.g. key "icons/hero_1" and texture name "hero_1".
	/// </summary>
	public void DestroyImg(string name)
	{
		if (ImgPools == null || !ImgPools.ContainsKey(name))
		{
			return;
		}
		bool canUnload = true;
		if (RawImgPools != null && RawImgPools.ContainsKey(name))
		{
			List<RawImage> list = RawImgPools[name];
			if (list != null)
			{
				for (int index = list.Count - 1; index >= 0; index--)
				{
					if (list[index] == null)
					{
						list.RemoveAt(index);
					}
					else if (list[index] != null && list[index].texture != null && name.Contains(list[index].texture.name))
					{
						canUnload = false;
					}
				}
			}
		}
		if (canUnload)
		{
			Helper.Asset.UnLoadAsset(ImgPools[name]);
			ImgPools.Remove(name);
		}
	}

	/// <summary>
	/// Reads the PreEnTryCity list and keeps only entries whose path suits the current city style,
	/// as decided by CheckLanguage. LoadType 0 entries become prefab pools of size 5 named by
	/// AssetName, and any other LoadType is instantiated once into the city pool keyed by its path.
	/// </summary>
	private void PreLoadEntryCity()
	{
		if (Helper.Asset.LoadSerializer(API.StringHelper.StringBuilder(ResourceDefine.XMLPath, "PreEnTryCity"), null) is PreEnTryCitySerializer preEnTryCitySerializer)
		{
			curInnerCityStyle = (BuildStyle)API.Role.InnerCityStyle;
			// The list holds every style name except the current one, so CheckLanguage can reject
			// paths that belong to other styles.
			List<string> list = new List<string>(Enum.GetNames(typeof(BuildStyle)));
			string item = curInnerCityStyle.ToString();
			if (list.Contains(item))
			{
				list.Remove(item);
			}
			PreEnTryCityInfo[] arrays = preEnTryCitySerializer.Arrays;
			foreach (PreEnTryCityInfo preEnTryCityInfo in arrays)
			{
				if (preEnTryCityInfo == null)
				{
					continue;
				}
				string assetPath = preEnTryCityInfo.AssetPath;
				if (CheckLanguage(ref list, ref item, assetPath))
				{
					if (preEnTryCityInfo.LoadType == 0)
					{
						AddPool<PrefabPools>(preEnTryCityInfo.AssetName, preEnTryCityInfo.AssetPath, 5);
					}
					else
					{
						AddInnerCityPool(preEnTryCityInfo.AssetPath, preEnTryCityInfo.AssetPath);
					}
				}
			}
		}
	}

	/// <summary>
	/// Runs only when the role's city style has changed since the last preload or reload. Matching
	/// entries with a non-zero LoadType are added to the city pool (AddInnerCityPool skips paths
	/// already present), and entries whose path names another style are cleared from it. LoadType 0
	/// prefab pools are left as they are.
	/// </summary>
	public void ReloadEntryCity()
	{
		if ((int)curInnerCityStyle == API.Role.InnerCityStyle)
		{
			return;
		}
		curInnerCityStyle = (BuildStyle)API.Role.InnerCityStyle;
		if (Helper.Asset.LoadSerializer(API.StringHelper.StringBuilder(ResourceDefine.XMLPath, "PreEnTryCity"), null) is PreEnTryCitySerializer preEnTryCitySerializer)
		{
			BuildStyle buildStyle = (BuildStyle)API.Role.InnerCityStyle;
			List<string> list = new List<string>(Enum.GetNames(typeof(BuildStyle)));
			string item = buildStyle.ToString();
			if (list.Contains(item))
			{
				list.Remove(item);
			}
			PreEnTryCityInfo[] arrays = preEnTryCitySerializer.Arrays;
			foreach (PreEnTryCityInfo preEnTryCityInfo in arrays)
			{
				if (preEnTryCityInfo == null)
				{
					continue;
				}
				string assetPath = preEnTryCityInfo.AssetPath;
				if (CheckLanguage(ref list, ref item, assetPath))
				{
					if (preEnTryCityInfo.LoadType != 0)
					{
						AddInnerCityPool(assetPath, assetPath);
					}
				}
				else
				{
					API.CityPool.Clear(assetPath);
				}
			}
		}
	}

	/// <summary>
	/// Decides whether an asset path belongs to the current style. A path containing the current
	/// style name passes, a path containing any other style name fails, a path naming no style
	/// passes as shared, and a null or empty path fails. The current style is checked first, so a
	/// path containing both names passes. Neither ref argument is modified.
	/// </summary>
	private bool CheckLanguage(ref List<string> styles, ref string curStyle, string path)
	{
		if (!string.IsNullOrEmpty(path))
		{
			if (path.Contains(curStyle))
			{
				return true;
			}
			foreach (string style in styles)
			{
				if (path.Contains(style))
				{
					return false;
				}
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Skips the load when the city pool already contains poolpath; otherwise it loads the asset,
	/// instantiates one copy and pushes it under poolname. Callers may pass a name that differs
	/// from the path, as Init does for the task-finish effects.
	/// </summary>
	private void AddInnerCityPool(string poolname, string poolpath)
	{
		if (!API.CityPool.Contains(poolpath))
		{
			UnityEngine.Object @object = Helper.Asset.LoadAsset(poolpath);
			if (@object != null)
			{
				GameObject go = UnityEngine.Object.Instantiate(@object) as GameObject;
				API.CityPool.PushItem(poolname, go);
			}
		}
	}

	/// <summary>
	/// Records the name-to-path mapping before creating the pool, so the dictionary lists every
	/// name requested even if the asset fails to load.
	/// </summary>
	private void AddPool<T>(string poolname, string poolpath, int size) where T : PrefabPools
	{
		if (StaticPoolRelationPathDic != null && !StaticPoolRelationPathDic.ContainsKey(poolname))
		{
			StaticPoolRelationPathDic.Add(poolname, poolpath);
		}
		Helper.Pool.Create<T>(poolname).CreatePrefab(InstantiateLoader(poolpath), size);
	}

	private void AddEffectPool<T>(string poolname, string poolpath, int size) where T : EffectObjectPool
	{
		Helper.Pool.Create<T>(poolname).CreatePrefab(InstantiateLoader(poolpath), size);
	}

	/// <summary>
	/// Returns a fresh instance of the loaded prefab to serve as the pool template, or null when
	/// the asset is missing or is not a GameObject; that null is what CreatePrefab then receives.
	/// </summary>
	private GameObject InstantiateLoader(string path)
	{
		GameObject gameObject = Helper.Asset.LoadAsset(path) as GameObject;
		if (gameObject != null)
		{
			return Helper.Asset.Instantiate(gameObject) as GameObject;
		}
		return null;
	}

	public PrefabPools PopPool(string strPoolName)
	{
		if (CreateState)
		{
			return Helper.Pool.PopPool<PrefabPools>(strPoolName);
		}
		return null;
	}

	public EffectObjectPool PopEffectPool(string strPoolName)
	{
		if (CreateState)
		{
			return Helper.Pool.PopPool<EffectObjectPool>(strPoolName);
		}
		return null;
	}

	/// <summary>
	/// Picks a pool name from soldier type, side and style: self chooses the Blue variant and
	/// euroStyle chooses the Euro prefix. Lancers use the Asia names for both styles, and an
	/// unmatched type leaves the name empty and returns null.
	/// </summary>
	public PrefabPools PopSoldierPool(bool self, GameDefine.SoldierType type, bool euroStyle = true)
	{
		string strPoolName = string.Empty;
		switch (type)
		{
		case GameDefine.SoldierType.SOLDIER_TYPE_FOOTMAN:
			strPoolName = ((!euroStyle) ? (self ? "Asia_FootMan_Blue" : "Asia_FootMan_Red") : (self ? "Euro_FootMan_Blue" : "Euro_FootMan_Red"));
			break;
		case GameDefine.SoldierType.SOLDIER_TYPE_ARCHER:
			strPoolName = ((!euroStyle) ? (self ? "Asia_Map_Archer_Blue" : "Asia_Map_Archer_Red") : (self ? "Euro_Archer_Blue" : "Euro_Archer_Red"));
			break;
		case GameDefine.SoldierType.SOLDIER_TYPE_RIDER:
			strPoolName = ((!euroStyle) ? (self ? "Asia_Rider_Blue" : "Asia_Rider_Red") : (self ? "Euro_Rider_Blue" : "Euro_Rider_Red"));
			break;
		case GameDefine.SoldierType.SOLDIER_TYPE_LANCER:
			strPoolName = ((!euroStyle) ? (self ? "Asia_Lancer_Blue" : "Asia_Lancer_Red") : (self ? "Asia_Lancer_Blue" : "Asia_Lancer_Red"));
			break;
		}
		if (!string.IsNullOrEmpty(strPoolName))
		{
			return PopPool(strPoolName);
		}
		return null;
	}

	/// <summary>
	/// Looks up the march-flag entry for type and returns the pool named by ImgArray[level]. A
	/// level that is negative or past the end falls back to 0: with three images, level 5 reads
	/// index 0. It returns null when the config, entry or array is missing, or when the chosen name
	/// is empty.
	/// </summary>
	public PrefabPools PopSoldierPool(bool self, int type, int level)
	{
		StyleConfSerializer xmlSerializer = API.Serial.GetXmlSerializer<StyleConfSerializer>(string.Empty);
		if (xmlSerializer == null)
		{
			return null;
		}
		StyleConfInfo dataByID = xmlSerializer.GetDataByID(type, STYLE_TYPE.STYLE_TYPE_MARCHFLAG);
		if (dataByID == null || dataByID.ImgArray == null)
		{
			return null;
		}
		if (level < 0 || dataByID.ImgArray.Length <= level)
		{
			level = 0;
		}
		string strPoolName = dataByID.ImgArray[level];
		if (!string.IsNullOrEmpty(strPoolName))
		{
			return PopPool(strPoolName);
		}
		return null;
	}

	/// <summary>
	/// Tears down the dispatcher and empties the user lists of the RawImages, the name-to-path map,
	/// the image cache and the backgrounds. It then resets both flags so that a later Init rebuilds
	/// everything.
	/// </summary>
	public void Destroy()
	{
		if (eventDispatcher != null)
		{
			eventDispatcher.Destroy();
		}
		if (RawImgPools != null)
		{
			foreach (KeyValuePair<string, List<RawImage>> rawImgPool in RawImgPools)
			{
				// Each list is emptied before the dictionary is cleared, so any other holder of a
				// list reference sees it empty too.
				rawImgPool.Value.Clear();
			}
			RawImgPools.Clear();
		}
		if (StaticPoolRelationPathDic != null)
		{
			StaticPoolRelationPathDic.Clear();
		}
		DestroyImgs();
		BackGroudPools.Clear();
		CreateState = false;
		HasInit = false;
	}

	/// <summary>
	/// The event methods below only forward to the dispatcher created in the constructor; after
	/// Destroy they act on a destroyed dispatcher, since it is not recreated.
	/// </summary>
	public void AddEventListener(int type, OnBubbleEventHandler function)
	{
		eventDispatcher.AddEventListener(type, function);
	}

	public bool DispatchEvent(BubbleEventBase eve)
	{
		return eventDispatcher.DispatchEvent(eve);
	}

	public bool HasEventListener(int type)
	{
		return eventDispatcher.HasEventListener(type);
	}

	public void RemoveEventListener(int type, OnBubbleEventHandler function)
	{
		eventDispatcher.RemoveEventListener(type, function);
	}

	public void RemoveEventListeners()
	{
		eventDispatcher.RemoveEventListeners();
	}
}
