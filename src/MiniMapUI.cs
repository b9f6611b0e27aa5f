/*
 * Draws a minimap made of numbered texture fragments around an origin center, and moves a marker
 * and the fragment container as the viewed position changes. OnStart must run first to bind the
 * rect transforms and fragment parents; Open then reads the origin from the store and builds the
 * fragments for it. UpdatePosition creates only fragments missing from the last set and destroys
 * those that left it, while ForcedUpdatePosition destroys the whole previous set before
 * rebuilding. mFragmentsDic owns the RawImages created per fragment number, and
 * mFragmentNumbersOld records the numbers currently shown. Region states are also turned into
 * per-fragment colour points collected in mColorpoints.
 */
using System.Collections.Generic;
using Civilization.Core.Var;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Utils;
using UnityEngine;
using UnityEngine.UI;
using API = Civilization.GameLogic.API;


/// <summary>
/// 小地图UI
/// </summary>
public class MiniMapUI:ISubUI
{
    /// <summary>
    /// 小地图地图碎片父物体
    /// </summary>
    private GameObject mMapFragmentsParent; 
    /// <summary>
    /// 小地图区域碎片父物体
    /// </summary>
    private GameObject mAreaFragmentsParent; 
    /// <summary>
    /// 小地图雾气碎片父物体
    /// </summary>
    private GameObject mFogFragmentsParent;  
    /// <summary>
    /// Fragment numbers shown last; null until Open runs, and while it is null the diff helpers
    /// return empty lists.
    /// </summary>
    private List<int> mFragmentNumbersOld;
    private List<ColorPointInFragment> mColorpoints = new List<ColorPointInFragment>();
    /// <summary>
    /// Images created for each fragment number; RemoveFragment destroys them and drops the key.
    /// </summary>
    private Dictionary<int, List<RawImage>> mFragmentsDic = new Dictionary<int, List<RawImage>>();
        

    /// <summary>
    /// 原点中心点
    /// </summary>
    private IntVector2 mOriginCenter;  
    private IntVector2  limitVec= new IntVector2(256,128);
    /// <summary>
    /// 小地图碎片父物体
    /// </summary>
    private RectTransform mMainRect;  
    /// <summary>
    /// 太空电梯小红点
    /// </summary>
    private RectTransform mPointRect;  
    /// <summary>
    /// 上一次中心点位置
    /// </summary>
    private IntVector2 mPreviousPos;  
        
    public MiniMapUI(GameObject go) : base(go)
    {

    }

    public override void OnStart()
    {
        base.OnStart();
        mFragmentsDic.Clear();
        mMainRect = API.UITools.GetChild<RectTransform>("Rect", mGo);
        mMapFragmentsParent = API.UITools.GetChild("Rect/MapFragments", mGo);
        mAreaFragmentsParent = API.UITools.GetChild("Rect/AreaFragments", mGo);
        mFogFragmentsParent = API.UITools.GetChild("Rect/FogFragments", mGo);
        // Fog fragments stay hidden; CreateFragments only places area fragments under
        // mAreaFragmentsParent.
        mFogFragmentsParent.SetActive(false);
        mPointRect = API.UITools.GetChild<RectTransform>("Rect/Point", mGo);
        if (API.DataService.StateRunning<WorldRegionService>())
        {
            SortRegions(API.DataService.Get<WorldRegionService>().mRegionStates);
        }
    }

    public override void Open(VarStore store)
    {
        base.Open(store);
        // 加载地图小地图
        mOriginCenter.x = store.GetInt(0);
        mOriginCenter.y = store.GetInt(1);
        // 碎片
        RemoveFragments(mFragmentNumbersOld);
        // Fragments from an earlier Open are destroyed before the set for the new origin is built,
        // and that set becomes the baseline for later diffs.
        mFragmentNumbersOld = API.MapTools.MiniMapFragmentNumbers(mOriginCenter);
        CreateFragments(mFragmentNumbersOld);
        
        // 设置小红点位置
        if (mOriginCenter.x != 0 && mOriginCenter.y != 0)
        {
            UpdatePosition(mOriginCenter.x, mOriginCenter.y);
        }
        else
        {
            // When either origin coordinate is 0, the marker goes to the last position, or to the
            // main city if the last position is still (0,0).
            if (mPreviousPos.x == 0 && mPreviousPos.y == 0)
            {
                // 设置为城池坐标
                UpdatePosition(API.Role.MainCityPos.x,API.Role.MainCityPos.y);
            }
            else
            {
                UpdatePosition(mPreviousPos.x,mPreviousPos.y);
            }
        }
    }

    #region 设置区域颜色
    /// <summary>
    /// 排序
    /// </summary>
    /// <param name="regions"></param>
    private void SortRegions(Dictionary<int, RegionState> regions)
    {
        // 根据区域状态和分片
        foreach (var regionInfo in regions.Values)
        {
            // Regions skipped by GetColorPointInFragment add nothing; entries are appended, so a
            // rebuild must clear mColorpoints first, as OnRegionStatesChange does.
            var info = GetColorPointInFragment(regionInfo);
            if (info==null)
            {
                continue;
            }
            
            mColorpoints.Add(info);
        }
    }
    /// <summary>
    /// 区域状态变化
    /// </summary>
    public void OnRegionStatesChange()
    {
        mColorpoints.Clear();
        if (API.DataService.StateRunning<WorldRegionService>())
        {
            SortRegions(API.DataService.Get<WorldRegionService>().mRegionStates);
        }
    }
    
    /// <summary>
    /// 生区域状态生成
    /// </summary>
    public void OnRegionStateChange(RegionState regionInfo)
    {
        var info = GetColorPointInFragment(regionInfo);
        if (info==null) return;
    }

    private ColorPointInFragment GetColorPointInFragment(RegionState info)
    {
        // Returns null for a missing state or AreaID 0, and, while FogWarService runs, for a
        // region it does not report as cleared; without that service every region gets a colour
        // point.
        if (info == null || info.AreaID == 0) 
            return null;
        //迷雾是否开启
        if (API.DataService.StateRunning<FogWarService>())
        {
            if (!API.DataService.Get<FogWarService>().bMapClearRegion(info.AreaID))
            {
                return null;
            }
        }

        var color = API.MapRelationTools.GetMinimapColorByRegionState(info);
        var center = WorldMapManager.Instance.GetAreaCenter(info.AreaID);
        center = WorldMapManager.Instance.DataCoordToMiniMap(center.x, center.y);
        // Splits the minimap center into a fragment grid cell and an offset inside it; numbers run
        // row by row from 1. E.g. with a fragment size of 64x64 and MaxXNumber 4, center (130,70)
        // gives cell (2,1), offset (2,6) and number 2 + 1*4 + 1 = 7.
        int xNumber = center.x / API.MapTools.FragmentVec.x;
        center.x = center.x % API.MapTools.FragmentVec.x;
        int yNumber = center.y / API.MapTools.FragmentVec.y;
        center.y = center.y % API.MapTools.FragmentVec.y;
        int fragmentNumber = xNumber + yNumber * API.MapTools.MaxXNumber + 1;

        return new ColorPointInFragment(fragmentNumber,color,center);
    }
    
    public class ColorPointInFragment
    {
        public  int fragmentNumber;
        public  Color color;
        public  IntVector2 center;

        public  ColorPointInFragment(int fragmentNumber, Color color, IntVector2 center)
        {
            this.fragmentNumber = fragmentNumber;
            this.color = color;
            this.center = center;
        }
    }
    
    #endregion

   
    
    /// <summary>
    /// 强制更新小地图和坐标系
    /// </summary>
    public void ForcedUpdateMiniMap()
    {
        ForcedUpdatePosition(mPreviousPos.x, mPreviousPos.y);
    }
    /// <summary>
    /// 强制更新小地图和坐标系
    /// </summary>
    /// <param name="dataX"></param>
    /// <param name="dataY"></param>
    public void ForcedUpdateMiniMap(int dataX,int dataY)
    {
        ForcedUpdatePosition(dataX, dataY);
    }
    /// <summary>
    /// 强制更新小地图和坐标系
    /// </summary>
    /// <param name="dataX"></param>
    /// <param name="dataY"></param>
    public void ForcedUpdatePosition(int dataX, int dataY)
    {
        IntVector2 pos = new IntVector2(dataX, dataY);
        
        mPreviousPos = pos;
        //地图
        //坐标转换
        Vector2 mapV2;
        // E.g. origin (100,100) and position (110,95) give mapV2 (-10,-5), which would put the
        // marker at (10,5); LimitDeltaVectMinMap may then adjust mapV2, and it fills limitV2 as
        // the container offset.
        mapV2.x = -pos.x + mOriginCenter.x;
        mapV2.y = pos.y - mOriginCenter.y;
        
        Vector2 limitV2 = new Vector2(0f, 0f);
        API.MapTools.LimitDeltaVectMinMap(ref mapV2, ref limitV2, API.MapTools.LimitVec, mOriginCenter);
        mPointRect.anchoredPosition = -mapV2;
        mMainRect.anchoredPosition = limitV2;
        
        List<int> fragmentNumbers = API.MapTools.MiniMapFragmentNumbers(pos);
        // Destroys every fragment of the previous set, so the whole new set is recreated below
        // even where numbers overlap.
        RemoveFragments(mFragmentNumbersOld);
        
        // 添加新的碎片
        List<int> newFragments = fragmentNumbers;
        bool hasUpdate = false;
        if (newFragments.Count > 0)
        {
            hasUpdate = true;
            CreateFragments(newFragments);
        }
        // Compares against the previous set, whose fragments were already removed above;
        // RemoveFragment skips numbers no longer in mFragmentsDic.
        var bbb = GetOutMapFragments(fragmentNumbers);
        if (bbb.Count > 0)
        {
            hasUpdate = true;
            RemoveFragments(bbb);
        }
        if (hasUpdate)
        {
            // mFragmentNumbersOld advances only when something was created or removed.
            mFragmentNumbersOld = fragmentNumbers;
        }
    }
    
    /// <summary>
    /// 更新小红点坐标和碎片
    /// </summary>
    /// <param name="dataX"></param>
    /// <param name="dataY"></param>
    public void UpdatePosition(int dataX, int dataY)
    { 
        // Needs the baseline set by Open in mFragmentNumbersOld; without it GetNewMapFragments
        // returns nothing and no fragments are created.
        IntVector2 pos = new IntVector2(dataX, dataY);
        mPreviousPos = pos;
        //地图
        //坐标转换
        Vector2 mapV2;
        // Same conversion and limiting as in ForcedUpdatePosition.
        mapV2.x = -pos.x + mOriginCenter.x;
        mapV2.y = pos.y - mOriginCenter.y;
        
        Vector2 limitV2 = new Vector2(0f, 0f);
        API.MapTools.LimitDeltaVectMinMap(ref mapV2, ref limitV2, API.MapTools.LimitVec, mOriginCenter);
        mPointRect.anchoredPosition = -mapV2;
        mMainRect.anchoredPosition = limitV2;
        
        // 当前中心点碎片
        List<int> fragmentNumbers = API.MapTools.MiniMapFragmentNumbers(pos);
        
        // 添加新的碎片
        List<int> newFragments = GetNewMapFragments(fragmentNumbers);
        bool hasUpdate = false;
        if (newFragments.Count > 0)
        {
            hasUpdate = true;
            CreateFragments(newFragments);
        }

        // 删除旧的碎片
        List<int> oldFragments = GetOutMapFragments(fragmentNumbers);
        if (oldFragments.Count > 0)
        {
            hasUpdate = true;
            RemoveFragments(oldFragments);
        }
        if (hasUpdate)
        {
            // E.g. an old set [1,2,5] and a new set [2,5,6] create 6, destroy 1 and store [2,5,6].
            mFragmentNumbersOld = fragmentNumbers;
        }
    }

    /// <summary>
    /// 创建碎片
    /// </summary>
    /// <param name="fragmentNumbers"></param>
    private void CreateFragments(List<int> fragmentNumbers)
    {
        for (int i = 0; i < fragmentNumbers.Count; i++)
        {
            int fragmentNumber = fragmentNumbers[i];
            var list =  API.MapTools.CreateMiniAreaFragmentTexture(
                mOriginCenter, fragmentNumber, mAreaFragmentsParent.transform);
            // A number that is already present has its stored list replaced by the newly created
            // images.
            if (mFragmentsDic.ContainsKey(fragmentNumber))
            {
                mFragmentsDic[fragmentNumber] = list;
            }
            else
            {
                mFragmentsDic.Add(fragmentNumber,list);
            }
        }
    }

    /// <summary>
    /// 删除碎片
    /// </summary>
    /// <param name="fragmentNumbers"></param>
    private void RemoveFragments(List<int> fragmentNumbers)
    {
        // A null list, as before the first Open, is ignored.
        if (fragmentNumbers == null) return;
        for (int i = 0; i < fragmentNumbers.Count; i++)
        {
            int fragmentNumber = fragmentNumbers[i];
            RemoveFragment(fragmentNumber);
        }
    }

    /// <summary>
    /// 删除碎片
    /// </summary>
    /// <param name="number"></param>
    private void RemoveFragment(int number)
    {
        List<RawImage> fragment;
        if (mFragmentsDic.TryGetValue(number, out fragment))
        {
            for (int i = 0; i < fragment.Count; i++)
            {
                // Entries already destroyed elsewhere compare equal to null under Unity and are
                // skipped.
                if (fragment[i]==null) continue;

                GameObject.Destroy(fragment[i].gameObject);
            }
            fragment.Clear();
            mFragmentsDic.Remove(number);
        }
    }
    

    public List<int> GetNewMapFragments(List<int> mapFragments)
    {
        List<int> freshMapFragments = new List<int>();
        // Collects the numbers in mapFragments that are absent from the previous set, using a
        // linear search for each one.
        if (mFragmentNumbersOld == null) return freshMapFragments;
        //对比出游峡碎片
        for (int i = 0; i < mapFragments.Count; i++)
        {
            var fragmentNumber = mapFragments[i];
            bool isHave = false;
            for (int j = 0; j < mFragmentNumbersOld.Count; j++)
            {
                if (mFragmentNumbersOld[j] == fragmentNumber)
                {
                    isHave = true;
                    break;
                }
            }

            if (!isHave)
            {
                freshMapFragments.Add(fragmentNumber);
            }
        }

        return freshMapFragments;
    }

    /// <summary>
    /// 获取失效碎片列表
    /// </summary>
    /// <param name="mapFragments"></param>
    /// <returns></returns>
    public List<int> GetOutMapFragments(List<int> mapFragments)
    {
        List<int> outMapFragments = new List<int>();
        // Mirror of GetNewMapFragments: collects the numbers in the previous set that are absent
        // from mapFragments.
        if (mFragmentNumbersOld == null) return outMapFragments;
        //对比出游峡碎片
        for (int i = 0; i < mFragmentNumbersOld.Count; i++)
        {
            var fragmentNumber = mFragmentNumbersOld[i];
            bool isHave = false;
            for (int j = 0; j < mapFragments.Count; j++)
            {
                if (mapFragments[j] == fragmentNumber)
                {
                    isHave = true;
                    break;
                }
            }

            if (!isHave)
            {
                outMapFragments.Add(fragmentNumber);
            }
        }

        return outMapFragments;
    }
    
    public override void Close()
    {
        base.Close();
    }

    public void OnHide()
    {
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        mMainRect = null;
        mMapFragmentsParent = null;
        mAreaFragmentsParent = null;
        mFogFragmentsParent = null;
        mPointRect = null;
        // References are cleared first, but the images owned by mFragmentsDic are still destroyed
        // through RemoveFragments.
        RemoveFragments(mFragmentNumbersOld);
    }
}
