using System;
using System.Collections.Generic;
using UnityEngine;

public class MapCity
{
    protected static float m_SpriteWidth = 200f;
    protected static float m_SpriteHeight = 100f;

    protected int range = 0;
    protected byte m_Width = 1;
    protected byte m_Height = 1;
    private int m_MaxLevel = 10;

    protected UIAtlas m_Atlas;

    protected byte[] builds;
    protected UISprite[] mBuildDisplays;
    public MapBuildType buildType;
    public int cityType;
    public int subType;
    public int customSubRegionID = -1;
    public int customStyleID = -1;
    private ushort m_SubType;
    private ushort m_Index;
    private int m_Level;
    public IntVector2 center;
    public bool needGenWall;
    public bool free;
    public OnReleased onReleased = null;
    private static Dictionary<uint, MapCity> m_CityMap = new System.Collections.Generic.Dictionary<uint, MapCity>();
    private static List<MapCity> freeMapCity = new List<MapCity>();
    private static List<UISprite> FreeUISpritesList = new List<UISprite>();
    public UnityEngine.GameObject root { get; protected set; }
    public ResIDMaperPair mResPair { get; private set; }
    public uint key;
    public GameObject effectGo;

    public MapCity()
    {
        m_Width = m_Height = 1;
        range = 0;
    }

    public static MapCity New(ushort p_Index, int cityType, ushort subType = 0, MapBuildType type = MapBuildType.MapCity, ushort dataX = 0, ushort dataY = 0, int subRegionID = -1, int styleID = -1)
    {
        TileMap tileMap = TileMap.list[0];
        Area area = tileMap.mapData.GetAreaByIndex(p_Index);
        uint cityKey = 0;
        if (type == MapBuildType.MapCity || type == MapBuildType.IslandCity)
        {
            if (area == null)
                return null;
            cityKey = (uint)(area.center.y * 99999 + area.center.x);
        }
        else
        {
            cityKey = dataY * 99999u + dataX;
        }
        
        if (m_CityMap.ContainsKey(cityKey))
        {
            return m_CityMap[cityKey];
        }

        MapCity city = null;
        if (freeMapCity.Count > 0)
        {
            city = freeMapCity[0];
            freeMapCity.RemoveAt(0);
        }
        else
        {
            city = new MapCity();
        }
        city.key = cityKey;
        city.ClearData();
        city.free = false;
        city.m_Index = p_Index;
        city.customSubRegionID = subRegionID;
        city.customStyleID = styleID;
        city.needGenWall = false;
        city.buildType = type;
        city.cityType = cityType;
        city.m_SubType = subType;
        city.mResPair = null;
        if (type == MapBuildType.MapCity || type == MapBuildType.IslandCity)
        {
            city.center = area.center;
        }
        else
        {
            city.center = new IntVector2(dataX, dataY);
        }
        city.m_Atlas = tileMap.GetCityAtlas();
        city._init = false;

        m_CityMap.Add(city.key, city);

        return city;
    }

    public static MapCity New(ushort dataX, ushort dataY, int cityType, ushort subType, MapBuildType mapBuildType = MapBuildType.MapCity, int subRegionID = -1, int styleID = -1)
    {
        TileMap tileMap = TileMap.list[0];
        ushort p_Index = tileMap.mapData.GetAreaAt(dataX, dataY, true);
        return New(p_Index, cityType, subType, mapBuildType, dataX, dataY, subRegionID, styleID);
    }

    public static MapCity Get(ushort p_Index)
    {
        TileMap tileMap = TileMap.list[0];
        Area area = tileMap.mapData.GetAreaByIndex(p_Index);
        if (area == null)
            return null;
        uint cityKey = (uint)(area.center.y * 99999 + area.center.x);
        if (m_CityMap.ContainsKey(cityKey))
        {
            return m_CityMap[cityKey];
        }
        return null;
    }

    public static MapCity Get(ushort dataX, ushort dataY, MapBuildType buildType = MapBuildType.MapCity)
    {
        int x = dataX;
        int y = dataY;

        uint cityKey = (uint)(y * 99999 + x);

        if (m_CityMap.ContainsKey(cityKey))
        {
            return m_CityMap[cityKey];
        }

        return null;
    }

    public void ClearData()
    {
        builds = new byte[m_Width * m_Height];
    }

    public int level
    {
        get { return m_Level; }
    }

    private bool _init;
    public void Init(byte[] data)
    {
    }

    public void Init(int level = 1)
    {
        if (_init)
        { }
        _init = true;

        if (free)
            return;

        if (level > m_MaxLevel)
        {
            return;
        }

        if (level != m_Level)
        {
            m_Level = level;

            for (int i = 0; i < builds.Length; i++)
                builds[i] = 0;
#if !TEST_MAP_GEN_NO_CITY
            TileMap tileMap = TileMap.list[0];
            CityConfig config = tileMap.GetCityConfig();
            CityConfig.DataItem data = CityConfig.DataItem.NONE;
            if (data.builds != null)
            {
                int cx = m_Width / 2;
                int cy = m_Height / 2;
                int index = 0;
                for (int i = 0; i < data.builds.Length; i++)
                {
                    int x = data.builds[i].x;
                    int y = data.builds[i].y;
                    index = (cy + y) * m_Width + cx + x;
                    if (data.builds[i].id > 0)
                        builds[index] = data.builds[i].id;
                    else
                        builds[index] = (byte)((index + m_Index) % 8 + 1);
                }
            }
            ///==call location City when screen fresh
            int mapType = 0;
            if (buildType == MapBuildType.MapCity || buildType == MapBuildType.IslandCity)
            {
                mapType = (int)tileMap.mapData.GetAreaByIndex(m_Index).type;
            }
            else
            {
                mapType = (int)buildType;
            }
            uint strId = uint.Parse(string.Format("{0}", 10000 + mapType));
            uint subId = 0 ;
            int lv = level & 0x001F;
            uint m_Id = ((strId << 16) & 0xFFFF0000) + (uint)((lv << 8) & 0xFF00) + (subId & 0xFF);
            bool isHasMaper = ResIDMaper.Get().HasMaperPair(m_Id);
            if (!isHasMaper && level != 1)
            {
                //default lv1 
                m_Id = ((strId << 16) & 0xFFFF0000) + (uint)(0x100 & 0xFF00) + (subId & 0xFF);
                isHasMaper = ResIDMaper.Get().HasMaperPair(m_Id);
            }
            if (isHasMaper)
            {
                //center noly onece bind CityEff
                builds[0] = 6;
            }
#endif
        }
        UpdateDisplayer(center.x, center.y);
    }



    public UnityEngine.GameObject GetCityInfoRoot()
    {
        TileMap tileMap = TileMap.list[0];
        int tileX = 0;
        int tileY = 0;
        tileMap.GetTileCoordByData(center.x, center.y, ref tileX, ref tileY);
        Tile tile = Tile.Get(tileX, tileY);
        if (tile == null)
        {
            return null;
        }

        return tile.GetCityInfoRoot();
    }

    public UnityEngine.GameObject GetCityRoot()
    {
        return this.root;
    }

    public void Hide()
    {
        if (mBuildDisplays == null)
        {
            return;
        }

        for (int i = 0; i < mBuildDisplays.Length; i++)
        {
            UISprite display = mBuildDisplays[i];
            if (display != null)
            {
                display.enabled = false;
            }
        }
    }

    public bool IsDisplaying()
    {
        if (this.mBuildDisplays != null && this.mBuildDisplays.Length > 0 && this.mResPair != null &&
             this.mBuildDisplays[0] != null && this.mBuildDisplays[0].atlas != null && !string.IsNullOrEmpty(this.mBuildDisplays[0].spriteName) && this.mBuildDisplays[0].mainTexture != null)
        {
            return true;
        }

        return false;
    }

    public void UpdateDisplayer(int dataX, int dataY)
    {
        TileMap tileMap = TileMap.list[0];

        int tileX = 0;
        int tileY = 0;
        tileMap.GetTileCoordByData(dataX, dataY, ref tileX, ref tileY);

        UpdateDisplayer(new IntVector2(tileX, tileY));
    }

    public delegate void OnReleased(MapCity mapCity);

    public void Destroy()
    {
        if (onReleased != null)
        {
            try
            {
                onReleased(this);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.Log("Invoke map city release failed. error info :" + e.ToString());
            }
        }

        if (this.root != null)
        {
            this.root.name = "Destroy city";
        }
        freeMapCity.Add(this);
        m_CityMap.Remove(this.key);

        FreeAllUISprites();

        if (effectGo != null)
        {
            effectGo.transform.position = new UnityEngine.Vector3(9999999.0f, 9999999.0f, 9999999.0f);
            Tile.FreeEffectGo(effectGo);
        }
        effectGo = null;
        free = true;
        this.root = null;
        cityType = -1;
        m_Level = 0;
        m_Index = 0;
        customSubRegionID = -1;
        customStyleID = -1;
        needGenWall = false;
        buildType = MapBuildType.None;
        mResPair = null;
        if (invisibleCallback && invisibleTile != null)
        {
            invisibleTile.onInvisibleHandler -= OnTileInvisible;
        }
        invisibleCallback = false;
        invisibleTile = null;
    }

    private void FreeAllUISprites()
    {
        if (mBuildDisplays != null)
        {
            for (int i = 0, length = mBuildDisplays.Length; i < length; i++)
            {
                UISprite sprite = mBuildDisplays[i];
                if (sprite != null)
                {
                    FreeUISprites(sprite);
                    mBuildDisplays[i] = null;
                }
            }
        }
    }

    private void FreeUISprites(UISprite display)
    {
        if (display != null)
        {
            display.spriteName = string.Empty;
            display.atlas = null;
            display.FourceUpdate();
            display.RemoveFromPanel();
            display.gameObject.transform.parent = null;
            if (!FreeUISpritesList.Contains(display))
                FreeUISpritesList.Add(display);
        }
    }
    private bool invisibleCallback = false;
    private Tile invisibleTile = null;
    private void OnTileInvisible(Tile tile)
    {
        if (onReleased != null)
        {
            try
            {
                onReleased(this);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.Log("Invoke map city release failed. error info :" + e.ToString());
            }
        }

        FreeAllUISprites();

        if (effectGo != null)
        {
            effectGo.transform.position = new UnityEngine.Vector3(9999999.0f, 9999999.0f, 9999999.0f);
            Tile.FreeEffectGo(effectGo);
        }
        effectGo = null;
        free = true;
        this.root = null;
        cityType = -1;
        m_Level = 0;
        m_Index = 0;
        customSubRegionID = -1;
        customStyleID = -1;
        needGenWall = false;
        buildType = MapBuildType.None;
        mResPair = null;
        tile.onInvisibleHandler -= OnTileInvisible;
        invisibleCallback = false;
    }

    public void UpdateDisplayer(IntVector2 tilePos)
    {
        if (free)
        {
            Debug.LogError("Map city released but still referenced!");
        }

        TileMap tileMap = TileMap.list[0];

        Tile tile = Tile.Get(tilePos.x, tilePos.y);
        if (tile == null)
        {
            Debug.LogError("Tile is nil when updateDisplayer" + tilePos.x + " , " + (8192 - tilePos.y));
            return;
        }

        Area area = tileMap.mapData.GetAreaByIndex(m_Index);
        if (area == null)
            return;

        root = tile.GetCityRoot();
        if (root == null)
            return;

        int MapType = 0;
        if(buildType == MapBuildType.MapCity||
            buildType == MapBuildType.IslandCity)
        {
            MapType = (int)tileMap.mapData.GetAreaByIndex(m_Index).type;
        }
        else
        {
            MapType = (int)buildType;
        }
        int subRegionID = tileMap.GetRegionClass().GetAreaParent(area.index);
        if (customSubRegionID > 0)
        {
            subRegionID = customSubRegionID;
        }

        uint strId = uint.Parse(string.Format("{0}", 10000 + MapType));
        uint subId = 0;
        int lv = level & 0x001F;

        if (tile != null)
        {
            subId = (uint)tile.resClimate;
        }

        uint m_Id = 0;
        m_Id = ((strId << 16) & 0xFFFF0000) + (uint)((lv << 8) & 0xFF00) + (subId & 0xFF);

        ResIDMaperPair tmpPair = null;
        if (customStyleID < 0)
        {
            tmpPair = ResIDMaper.Get().GetResoucePairWithSubReginID(m_Id, subRegionID, m_SubType);
        }
        else
        {
            tmpPair = ResIDMaper.Get().GetResoucePairWithStyleID(m_Id, customStyleID, m_SubType);
        }

        if (tmpPair == null)
        {
            subId = 0;
            m_Id = ((strId << 16) & 0xFFFF0000) + (uint)((0x100) & 0xFF00) + (subId & 0xFF);
            if (customStyleID < 0)
            {
                tmpPair = ResIDMaper.Get().GetResoucePairWithSubReginID(m_Id, subRegionID, m_SubType);
            }
            else
            {
                tmpPair = ResIDMaper.Get().GetResoucePairWithStyleID(m_Id, customStyleID, m_SubType);
            }
        }

        if (mResPair != null && tmpPair != null && object.ReferenceEquals(mResPair, tmpPair)
            && mResPair.ResID == tmpPair.ResID && mResPair.styleID == tmpPair.styleID)
        {
            return;
        }

        mResPair = tmpPair;


        //register event
        if (!invisibleCallback)
        {
            tile.onInvisibleHandler += OnTileInvisible;
            invisibleCallback = true;
            invisibleTile = tile;
        }

        byte tmp = 0;
        float x = 0;
        float y = 0;
        int i;
        int j;
        int index = 0;
        int cx = m_Width / 2;
        int cy = m_Height / 2;
        float harfSpriteWidth = m_SpriteWidth / 2.0f;
        float harfSpriteHeight = m_SpriteHeight / 2.0f;
        float spriteWidth = harfSpriteWidth;
        float spriteHeight = harfSpriteHeight;
        Vector2 vecX = new UnityEngine.Vector2(harfSpriteWidth, harfSpriteHeight);
        Vector2 vecY = new UnityEngine.Vector2(-harfSpriteWidth, harfSpriteHeight);

        UIAtlas retAtlas = null;
        if (mResPair != null)
        {
            retAtlas = tileMap.GetCustomResAtlas(mResPair.PrefabPath);
        }

        if (root.transform.childCount > 0)
        {
            try
            {
                UISprite[] sprites = root.GetComponentsInChildren<UISprite>();
                foreach (UISprite sprite in sprites)
                {
                    if (sprite != null && sprite.atlas != retAtlas)
                    {

                        FreeUISprites(sprite);
                        if (mBuildDisplays != null)
                        {
                            int freedIndex = Array.IndexOf(mBuildDisplays, sprite);
                            if (freedIndex >= 0)
                                mBuildDisplays[freedIndex] = null;
                        }
                    }
                }
            }
            catch (Exception)
            {
                UnityEngine.Debug.Log("Destroy uisprit faild.");
            }
        }
        if (mBuildDisplays == null)
        {
            mBuildDisplays = new UISprite[builds.Length];
        }

        for (i = range; i >= -range; i--)
        {
            for (j = range; j >= -range; j--)
            {
                index = (cy + j) * m_Width + cx + i;

                if (mBuildDisplays[index] == null)
                {

                    UISprite display = null;
                    if (FreeUISpritesList.Count > 0)
                    {
                        display = FreeUISpritesList[0];
                        FreeUISpritesList.RemoveAt(0);
                    }
                    if (display == null)
                    {

                        mBuildDisplays[index] = NGUITools.AddWidget<UISprite>(root, int.MaxValue);
                    }
                    else
                    {

                        mBuildDisplays[index] = NGUITools.AddWidgetToParent<UISprite>(root, display, int.MaxValue);
                    }
                }
                else
                {
                    if (mBuildDisplays[index].atlas == retAtlas)
                        mBuildDisplays[index].atlas = null;
                    mBuildDisplays[index].transform.parent = root.transform;

                    mBuildDisplays[index].spriteName = string.Empty;
                }

            }
        }

        for (i = range; i >= -range; i--)
        {
            for (j = range; j >= -range; j--)
            {
                index = (cy + j) * m_Width + cx + i;
                tmp = builds[index];
                if (tmp > 0)
                {
                    UISprite display = mBuildDisplays[index];

                    Vector2 dir = (float)i * vecX + (float)j * vecY;
                    x = dir.x;
                    y = dir.y;

                    if (mResPair != null)
                    {
                        retAtlas = tileMap.GetCustomResAtlas(mResPair.PrefabPath);

                        if (retAtlas != null)
                        {
                            if (display.atlas != null && display.atlas.name == retAtlas.name)
                            {
                                continue;
                            }
                            else
                            {
                                display.atlas = retAtlas;

                                string spriteName = string.Format("res_{0}", mResPair.ResourceID);
                                if (retAtlas.GetSprite(spriteName) != null)
                                {
                                    display.spriteName = spriteName;
                                }
                            }

                        }
                        Vector3 offSetPos = new Vector3(-TileMap.tileWidth * (mResPair.Offset.x / 400.0f), TileMap.tileHeight * (mResPair.Offset.y / 400.0f), 0);

                        display.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
                        display.transform.localPosition = new Vector3(x, y, 0) + offSetPos;

                        display.width = (int)mResPair.ImageSize.x;
                        display.height = (int)mResPair.ImageSize.y;
                        display.gameObject.name = string.Format("City_type_{0}-index_{1}-dx_{2}-dy_{3}", buildType, m_Index, center.x, center.y);

                        if (!string.IsNullOrEmpty(mResPair.effectPrefabPath))
                        {
                            if (effectGo != null)
                            {
                                Tile.FreeEffectGo(effectGo);
                                effectGo.transform.position = new UnityEngine.Vector3(9999999.0f, 9999999.0f, 9999999.0f);
                            }
                            tile.CreateResEffect(mResPair.effectPrefabPath);
                            effectGo = tile.resEffect;
                        }

                        if (mResPair.ISAnimation && retAtlas != null && retAtlas.spriteList != null && retAtlas.spriteList.Count > 2)
                        {
                             UISpriteAnimation animation = display.gameObject.GetComponent<UISpriteAnimation>();
                             if (animation == null)
                             {
                                 animation = display.gameObject.AddComponent<UISpriteAnimation>();
                             }
                             animation.framesPerSecond = mResPair.FrameRate;
                             animation.RebuildSpriteList();
                             animation.enabled = true;
                        }
                        else
                        {
                            UISpriteAnimation animation = display.gameObject.GetComponent<UISpriteAnimation>();
                            if (animation != null)
                            {
                                animation.enabled = false;
                            }
                        }
                    }
                    else
                    {
                        display.atlas = m_Atlas;
                        display.spriteName = string.Empty;
                        display.transform.localScale = UnityEngine.Vector3.one;
                        display.transform.localPosition = new Vector3(x, y, 0);
                        display.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
                        display.MakePixelPerfect();


                    }
                    display.transform.parent = root.transform;
                    display.depth = center.y * 9999 + center.x;

                    display.enabled = true;
                    display.FourceUpdate();
                }
            }
        }
    }

    public GameObject GetDisplayer()
    {
        return root;
    }
}
