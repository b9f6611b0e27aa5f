/*
 * Loads three map assets and records a version number from each: the region class and the area
 * text data load asynchronously, and the first map page loads synchronously. Each loader stores
 * its result in this shared instance and then runs the caller's callback, so CheckThreeVerion is
 * only meaningful after all three callbacks have fired. Until a load succeeds, its version stays
 * at -1.
 */
using Civilization.Lanuch.Utils;
using UnityEngine;
using Civilization.Launch.Define;
using Civilization.Launch.Delegate;
using Civilization.Launch.Utils;
using Civilization.Launch.Helpers;
using Civilization.Core.Var;

public class MapResInitManager
{
    /// <summary>
    /// Created on first read of INSTANCE and reused after that.
    /// </summary>
    private static MapResInitManager mInstance = null;

    private RegionClass mRegionClass;
    /// <summary>
    /// Stays -1 until RegionClassCompleteCall receives an asset that casts to RegionClass.
    /// </summary>
    private int regionClassVersion = -1;

    private TileMapData mTileMapData;
    private int areasDataVersion = -1;

    private int mapDataVersion = -1;

    public static MapResInitManager INSTANCE
    {
        get
        {
            if (mInstance != null)
                return mInstance;
            mInstance = new MapResInitManager();
            return mInstance;
        }
    }

    public MapResInitManager()
    {
    
    }

    public RegionClass GetRegionClass()
    {
        return mRegionClass;
    }

    public TileMapData GetTileMapData()
    {
        return mTileMapData;
    }

    public int RegionclassVersion
    {
        get
        {
            return regionClassVersion;
        }
    }

    public int AreadataVersion
    {
        get
        {
            return areasDataVersion;
        }
    }

    public int MapdataVersion
    {
        get
        {
            return mapDataVersion;
        }
    }

    /// <summary>
    /// Logs each pair of versions that differ and returns -1; if all three match, it returns the
    /// shared version. Example: region 3, area 3, map 4 logs two mismatches and returns -1. If
    /// nothing has loaded, all three are -1 and it returns -1 as well.
    /// </summary>
    public int CheckThreeVerion()
    {
        int err = 0;
        if (RegionclassVersion != AreadataVersion)
        {
            LogHelper.LogError("client different! CheckThreeVerion() RegionclassVersion:" + RegionclassVersion + " " +
                "|AreadataVersion:" + AreadataVersion);
            err = -1;
        }
        if (RegionclassVersion != MapdataVersion)
        {
            LogHelper.LogError("client different! CheckThreeVerion() RegionclassVersion:" + RegionclassVersion + " " +
                "|MapdataVersion:" + MapdataVersion);
            err = -1;
        }
        if (MapdataVersion != AreadataVersion)
        {
            LogHelper.LogError("client different! CheckThreeVerion() MapdataVersion:" + MapdataVersion + " " +
                "|AreadataVersion:" + AreadataVersion);
            err = -1;
        }
        if (err == 0)
        {
            //version is same
            err = MapdataVersion;
        }
        return err;
    }

    public void RegionClassCall(OnActionCallback call)
    {
        VarStore store = VarStore.CreateVarStore();
        // The callback goes into slot 0 of the VarStore, and the completion handler reads it back
        // with GetDelegate(0).
        store.AddDelegate(call);
        DelegateProxy.Instance.OnAsyncLoadAsset(TileMapResDefine.RegionClassPath, RegionClassCompleteCall, store);
    }

    private void RegionClassCompleteCall(UnityEngine.Object oAsset, string strFileName, VarStore varStore)
    {
        // Any asset that is not a RegionClass gives null here; the version keeps its old value,
        // but the callback still runs.
        mRegionClass = oAsset as RegionClass;

        if(mRegionClass != null)
        {
            regionClassVersion = mRegionClass.Version;
        }
        else
        {
            LogHelper.LogError("RegionClassCompleteCall mRegionClass is Null!!!");
        }

        OnActionCallback action = varStore.GetDelegate(0) as OnActionCallback;
        if (action != null)
        {
            action();
        }
    }

    public void TileMapDataCall(OnActionCallback call)
    {
        VarStore store = VarStore.CreateVarStore();
        store.AddDelegate(call);
        DelegateProxy.Instance.OnAsyncLoadAsset(TileMapResDefine.TileMapDataPath, TileMapDataCallCompleteCall, store);
    }

    private void TileMapDataCallCompleteCall(UnityEngine.Object oAsset, string strFileName, VarStore varStore)
    {
        TextAsset textAsset = oAsset as TextAsset;

        // A new TileMapData replaces any earlier one and is sized 8192 by 8192 before the areas
        // are parsed into it.
        mTileMapData = new TileMapData();
        mTileMapData.SetSize(8192, 8192);

        TileMapManager.LoadAreasData(textAsset, mTileMapData);
        // Read only after LoadAreasData has filled the data, because the version comes from the
        // parsed content.
        areasDataVersion = mTileMapData.AreaDataVersion;

        // The text asset is no longer needed once its contents are parsed into mTileMapData.
        Resources.UnloadAsset(textAsset);

        OnActionCallback action = varStore.GetDelegate(0) as OnActionCallback;
        if (action != null)
        {
            action();
        }
    }

    public void MapDataABCall(OnActionCallback call)
    {
        string prefabPath = LaunchUtils.StringBuilder(new object[] { "Assets/Resources/MapData/", string.Format("{0}_{1}", 0, 0), ".asset" });
        // Replaces the path built on the line above, so the asset actually loaded is MapData/0_0.
        prefabPath = LaunchUtils.StringBuilder(new object[] { "MapData/", string.Format("{0}_{1}", 0, 0) });
        // A synchronous load, unlike the other two loaders, so the callback below runs in the same
        // call even when pageData is null.
        RegionPageData pageData = DelegateProxy.Instance.OnLoadAsset(prefabPath, null) as RegionPageData;
        if (pageData != null)
        {
            mapDataVersion = pageData.Version;
        }
        else
        {
            LogHelper.LogError("MapDataABCall pageData is Null!!!");
        }
        

        if (call != null)
        {
            call();
        }
    }
}
