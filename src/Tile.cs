/*
 * Models one map cell and owns the UI widgets that draw it: stacked terrain textures, a resource
 * sprite with an optional effect, border-corner sprites and anchor objects for labels and cities.
 * Tiles are pooled. Allocate takes a Tile from freeTiles and registers it in allocateTiles under a
 * key built from its flipped coordinates, Free returns it, and Get looks it up by that key.
 * SetVisible builds the widgets from combinNumbers and res, then calls UpdateLine to place border
 * corners, and SetInvisible releases them again. The sprites, textures, label objects and effect
 * objects come from shared static pools, which Clear empties.
 */
using System.Collections.Generic;
using UnityEngine;
using Civilization.Launch.Utils;
using Civilization.Launch.Helpers;

public class Tile
{
    /// <summary>
    /// Lookup key into allocateTiles, computed in Allocate from tileCoordY and tileCoordX; it also
    /// keys s_VisibleMap and area.visiblePoints.
    /// </summary>
    public int key;

    public string name = string.Empty;
    public Regin regin;

    /// <summary>
    /// Position within the regin layers; SetVisible copies these into localPostion, which the
    /// widgets this tile places use as their anchor.
    /// </summary>
    public int tileWorldX;
    public int tileWorldY;

    /// <summary>
    /// Row and column in map data, used for neighbour lookups against TileMapData; tileCoordX/Y
    /// describe the same cell with Y counted from the opposite edge (see Allocate).
    /// </summary>
    public int dataX;
    public int dataY;
    public int tileCoordX;
    public int tileCoordY;


    /// <summary>
    /// Packed resource value unpacked in SetVisible and ResetRes: bits 8 and up give resId, the low
    /// five bits give resLevel, and bits 5 to 7 give resClimate minus one.
    /// </summary>
    public ushort res;
    /// <summary>
    /// areaID comes from GetAreaAt and drives PushVisibleArea and area; filterAreaID comes from the
    /// AreaType.J filter layer and is the value that every border comparison in this class tests
    /// against.
    /// </summary>
    public ushort areaID;
    public ushort filterAreaID;
    /// <summary>
    /// Set only by SetVisible and SetInvisible, each of which returns early when the flag already
    /// has its target value, so repeated calls do nothing.
    /// </summary>
    bool mVisible = false;
    public bool Visible
    {
        get
        {
            return mVisible;
        }
    }

    public TileMap map;
    public int resId;
    public int resLevel;
    public int resStyle;
    public ushort resSubType;
    /// <summary>
    /// Defaults to shown; SetVisible overrides it from s_VisibleMap whenever that map has an entry
    /// for this key.
    /// </summary>
    private bool resVisible = true;
    public int resClimate;
    public uint commbinResID;//资源ID 高两位为资源ID 中间一位为资源等级 第四位为资源气候
    public Vector3 localPostion;

    public Area area;

    /// <summary>
    /// Holds one 4-bit code per terrain layer, with layer n in bits 4n to 4n+3; a code of zero
    /// means the layer is empty. SetVisible and GetTerrainType read it.
    /// </summary>
    public ulong combinNumbers;
    public List<UITexture> layerDisplays = new List<UITexture>();
    public UIWidget areaLineDisplay;
    public UISprite resDisplay;
    public GameObject resEffect;
    public UISprite resBg;
    public UISprite lineDisplay;
    public UITexture resWarFog;

    /// <summary>
    /// Shared pools of released widgets. The Allocate methods take from the front and the Free
    /// methods append, so a handed-out object can carry settings such as atlas or size from its
    /// last use, and the caller must overwrite them.
    /// </summary>
    private static List<UITexture> freeLayerDisplays = new List<UITexture>();
    private static List<UISprite> freeSpritDisplays = new List<UISprite>();
    /// <summary>
    /// Free label and effect objects grouped by prefab path. instanceID2Path records the prefab
    /// path of every object the Allocate methods instantiate, and the Free methods need that entry
    /// to know which list an object goes back to.
    /// </summary>
    private static Dictionary<string, List<GameObject>> freeLabelGos = new Dictionary<string, List<GameObject>>();
    private static Dictionary<int, string> instanceID2Path = new Dictionary<int, string>();
    /// <summary>
    /// Maps a parent object's instance ID to the pooled label and effect objects currently attached
    /// under it; GetLabelGo reads it and the Free methods remove from it.
    /// </summary>
    private static Dictionary<int, List<GameObject>> parentInstanceID2Gos = new Dictionary<int, List<GameObject>>();
    private static Dictionary<string, List<GameObject>> freeEffectGos = new Dictionary<string, List<GameObject>>();
    /// <summary>
    /// freeTiles holds released Tile objects for reuse; allocateTiles holds every tile between
    /// Allocate and Free, keyed by Tile.key.
    /// </summary>
    public static List<Tile> freeTiles = new List<Tile>();
    public static Dictionary<int, Tile> allocateTiles = new Dictionary<int, Tile>();

    /// <summary>
    /// Row stride for tile keys (key = y * 9999 + x), so two cells get distinct keys only while x
    /// stays within 0..9998.
    /// </summary>
    private static int tileCoordHash = 9999;

    /// <summary>
    /// Only drops the references held by the static pools and maps. Pooled GameObjects and widgets
    /// are not destroyed here, and tiles still in use keep their own widget lists.
    /// </summary>
    public static void Clear()
    {
        if (null != freeLayerDisplays)
            freeLayerDisplays.Clear();
        if (null != freeSpritDisplays)
            freeSpritDisplays.Clear();
        if (null != freeLabelGos)
            freeLabelGos.Clear();
        if (null != instanceID2Path)
            instanceID2Path.Clear();
        if (null != parentInstanceID2Gos)
            parentInstanceID2Gos.Clear();
        if (null != freeEffectGos)
            freeEffectGos.Clear();
        if (null != freeTiles)
            freeTiles.Clear();
        if (null != allocateTiles)
            allocateTiles.Clear();
        if (null != s_VisibleMap)
            s_VisibleMap.Clear();
    }

    /// <summary>
    /// Reuses the first pooled sprite by re-parenting it under go and resetting its transform;
    /// otherwise adds a new sprite with a UISpriteAnimation. Every sprite created here gets that
    /// component, which is why the pooled branch can fetch and disable it without a null check.
    /// Animation always starts disabled, and NewRes turns it on when needed.
    /// </summary>
    public static UISprite AllocateSprit(GameObject go)
    {
        UISprite sprite = null;
        if (freeSpritDisplays.Count > 0)
        {
            sprite = freeSpritDisplays[0];
            sprite.transform.parent = go.transform;
            sprite.transform.localPosition = Vector3.zero;
            sprite.transform.localScale = Vector3.one;
            sprite.transform.localRotation = Quaternion.identity;
            UISpriteAnimation anim = sprite.gameObject.GetComponent<UISpriteAnimation>();
            anim.enabled = false;
            freeSpritDisplays.RemoveAt(0);
        }
        else
        {
            sprite = NGUITools.AddWidget<UISprite>(go);
            UISpriteAnimation anim = sprite.gameObject.AddComponent<UISpriteAnimation>();
            anim.enabled = false;
        }

        return sprite;
    }

    /// <summary>
    /// Clears the sprite name and detaches the sprite from its panel and parent before pooling, so
    /// a pooled sprite draws nothing until a caller sets a new spriteName. The sprite must carry a
    /// UISpriteAnimation, as every sprite from AllocateSprit does.
    /// </summary>
    public static void FreeSprit(UISprite sprite)
    {
        sprite.GetComponent<UISpriteAnimation>().enabled = false;
        sprite.spriteName = string.Empty;
        sprite.RemoveFromPanel();
        sprite.gameObject.transform.parent = null;
        freeSpritDisplays.Add(sprite);
    }

    /// <summary>
    /// Returns null when nothing was ever attached under parent. Otherwise it returns a list,
    /// possibly empty, of the attached objects whose recorded prefab path equals prefabPath. A
    /// missing instanceID2Path entry throws inside the try; the error is logged and the objects
    /// gathered so far are returned.
    /// </summary>
    public static List<GameObject> GetLabelGo(GameObject parent, string prefabPath)
    {
        List<GameObject> result = new List<GameObject>();
        try
        {
            int parentID = parent.GetInstanceID();
            if (!parentInstanceID2Gos.ContainsKey(parentID))
                return null;
            List<GameObject> goList = parentInstanceID2Gos[parentID];
            for (int i = 0; i < goList.Count; i++)
            {
                int goInstanceID = goList[i].GetInstanceID();
                string goAssetPath = instanceID2Path[goInstanceID];
                if (!string.IsNullOrEmpty(goAssetPath))
                {
                    if (string.Equals(goAssetPath, prefabPath))
                    {
                        result.Add(goList[i]);
                    }
                }
            }
        }
        catch (System.Exception ex)
        {
            Debug.Log(string.Format("Invoke GetLabelGo error, error info : {0}", ex.ToString()));
        }

        return result;
    }

    /// <summary>
    /// Takes the first pooled object for prefabPath, or instantiates the loaded asset and records
    /// its path. It then attaches the object under parent at localPos and registers it in
    /// parentInstanceID2Gos. On any exception it logs and returns whatever labelGo holds, which may
    /// be null.
    /// </summary>
    public static GameObject AllocateLabelGo(GameObject parent, string prefabPath, Vector3 localPos)
    {
        GameObject labelGo = null;
        try
        {
            if (freeLabelGos.ContainsKey(prefabPath))
            {
                List<GameObject> labelList = freeLabelGos[prefabPath];
                if (labelList.Count > 0)
                {
                    labelGo = labelList[0];
                    labelList.RemoveAt(0);
                }
            }
            if (labelGo == null)
            {
                // OnLoadAsset is called with a null second argument, and the returned asset is
                // cloned; only clones made here enter instanceID2Path.
                Object obj = DelegateProxy.Instance.OnLoadAsset(prefabPath, null);
                labelGo = GameObject.Instantiate(obj) as GameObject;
                instanceID2Path.Add(labelGo.GetInstanceID(), prefabPath);
            }

            int parentID = parent.GetInstanceID();
            if (!parentInstanceID2Gos.ContainsKey(parentID))
            {
                parentInstanceID2Gos[parentID] = new List<GameObject>();
            }
            parentInstanceID2Gos[parentID].Add(labelGo);
            labelGo.transform.parent = parent.transform;
            labelGo.transform.localPosition = localPos;
            labelGo.transform.localScale = Vector3.one;
            labelGo.transform.localRotation = Quaternion.identity;

            // Runs after re-parenting, so each child label and sprite is detached from its
            // previous panel and then refreshed under its new parent.
            UILabel[] labs = labelGo.GetComponentsInChildren<UILabel>();
            for (int i = 0; i < labs.Length; i++)
            {
                labs[i].RemoveFromPanel();
                labs[i].FourceUpdate();
            }
            UISprite[] sprits = labelGo.GetComponentsInChildren<UISprite>();
            for (int i = 0; i < sprits.Length; i++)
            {
                sprits[i].RemoveFromPanel();
                sprits[i].FourceUpdate();
            }
        }
        catch (System.Exception ex)
        {
            Debug.Log(string.Format("Invoke AllocateLabelGo error, error info : {0}", ex.ToString()));
        }

        return labelGo;
    }

    /// <summary>
    /// Returns an object from AllocateLabelGo or AllocateEffectGo to the label pool for its prefab
    /// path. The object must still have a parent, because the parent's ID is read to unregister it.
    /// If it has no parent, or was not created by the Allocate methods, the exception is logged and
    /// the object is not pooled.
    /// </summary>
    public static void FreeLabelGo(GameObject go)
    {
        try
        {
            if (go != null)
            {
                string prefabPath = instanceID2Path[go.GetInstanceID()];
                if (!freeLabelGos.ContainsKey(prefabPath))
                {
                    freeLabelGos[prefabPath] = new List<GameObject>();
                }
                List<GameObject> pList = freeLabelGos[prefabPath];

                UILabel[] labels = go.GetComponentsInChildren<UILabel>();
                for (int i = 0; i < labels.Length; i++)
                {
                    labels[i].RemoveFromPanel();
                }
                UISprite[] sprits = go.GetComponentsInChildren<UISprite>();
                for (int i = 0; i < sprits.Length; i++)
                {
                    sprits[i].RemoveFromPanel();
                }
                int parentID = go.transform.parent.gameObject.GetInstanceID();
                if (parentInstanceID2Gos.ContainsKey(parentID))
                {
                    parentInstanceID2Gos[parentID].Remove(go);
                }
                go.transform.parent = null;
                // Unlike FreeEffectGo, this also resets the world position.
                go.transform.position = Vector3.zero;
                pList.Add(go);
            }
        }
        catch (System.Exception ex)
        {

            LogHelper.LogWarning("Invoke FreeLabelGo error, error info : ", ex.ToString());
        }
    }

    /// <summary>
    /// Follows the same pooling path as AllocateLabelGo but draws from freeEffectGos. After
    /// attaching the object, it moves every MeshRenderer to the effect sorting layer from
    /// LayerSetting and every SkinnedMeshRenderer to the "Highest" sorting layer.
    /// </summary>
    public static GameObject AllocateEffectGo(GameObject parent, string prefabPath, Vector3 localPos)
    {
        GameObject effectGo = null;
        try
        {
            if (freeEffectGos.ContainsKey(prefabPath))
            {
                List<GameObject> goList = freeEffectGos[prefabPath];
                if (goList.Count > 0)
                {
                    effectGo = goList[0];
                    goList.RemoveAt(0);
                }
            }
            if (effectGo == null)
            {
                Object eObj = DelegateProxy.Instance.OnLoadAsset(prefabPath, null);
                effectGo = GameObject.Instantiate(eObj) as GameObject;
                instanceID2Path.Add(effectGo.GetInstanceID(), prefabPath);
            }

            int parentID = parent.GetInstanceID();
            if (!parentInstanceID2Gos.ContainsKey(parentID))
            {
                parentInstanceID2Gos[parentID] = new List<GameObject>();
            }
            parentInstanceID2Gos[parentID].Add(effectGo);
            effectGo.transform.parent = parent.transform;
            effectGo.transform.localPosition = localPos;
            effectGo.transform.localScale = Vector3.one;
            effectGo.transform.localRotation = Quaternion.identity;

            MeshRenderer[] meshRenders = effectGo.GetComponentsInChildren<MeshRenderer>();
            for (int i = 0; i < meshRenders.Length; i++)
            {
                meshRenders[i].sortingLayerName = LayerSetting.GetEffectRenderLayerName();
            }

            SkinnedMeshRenderer[] meshRenders2 = effectGo.GetComponentsInChildren<SkinnedMeshRenderer>();
            for (int i = 0; i < meshRenders2.Length; i++)
            {
                meshRenders2[i].sortingLayerName = "Highest";
            }
        }
        catch (System.Exception ex)
        {
            Debug.Log(string.Format("Invoke AllocateLabelGo error, error info : {0}", ex.ToString()));
        }

        return effectGo;
    }

    /// <summary>
    /// Mirror of FreeLabelGo for effects, with the same preconditions (a recorded prefab path and a
    /// parent still attached) and the same logging on failure. It returns the object to
    /// freeEffectGos and leaves its position unchanged.
    /// </summary>
    public static void FreeEffectGo(GameObject go)
    {
        try
        {
            if (go != null)
            {
                string prefabPath = instanceID2Path[go.GetInstanceID()];
                if (!freeEffectGos.ContainsKey(prefabPath))
                {
                    freeEffectGos[prefabPath] = new List<GameObject>();
                }
                List<GameObject> pList = freeEffectGos[prefabPath];

                UILabel[] labels = go.GetComponentsInChildren<UILabel>();
                for (int i = 0; i < labels.Length; i++)
                {
                    labels[i].RemoveFromPanel();
                }
                UISprite[] sprits = go.GetComponentsInChildren<UISprite>();
                for (int i = 0; i < sprits.Length; i++)
                {
                    sprits[i].RemoveFromPanel();
                }
                int parentID = go.transform.parent.gameObject.GetInstanceID();
                if (parentInstanceID2Gos.ContainsKey(parentID))
                {
                    parentInstanceID2Gos[parentID].Remove(go);
                }
                go.transform.parent = null;
                pList.Add(go);
            }
        }
        catch (System.Exception ex)
        {

            LogHelper.LogWarning("Invoke FreeLabelGo error, error info : ", ex.ToString());
        }
    }

    /// <summary>
    /// This recomputes border corners for every allocated tile that is visible.
    /// </summary>
    public static void RepaintLine()
    {
        // Visible is false between Free or SetInvisible and the next SetVisible, so hidden tiles
        // are skipped.
        foreach (var pair in allocateTiles)
        {
            if (pair.Value.Visible)
                pair.Value.UpdateLine();
        }
    }


    /// <summary>
    /// Reuses the first free Tile or creates a new one, then sets its data and tile coordinates.
    /// With mapHeight 1200, dataY 10 and dataX 5, tileCoordY is 1189 and the key is 1189 * 9999 + 5
    /// = 11888816. Dictionary.Add throws if that key is already allocated, so a cell can be
    /// allocated only once until it is freed. Fields such as res, tileWorldX and map are not set
    /// here, and the caller must set them.
    /// </summary>
    public static Tile Allocate(int dataX, int dataY)
    {
        Tile tile = null;
        if (freeTiles.Count > 0)
        {
            tile = freeTiles[0];
            freeTiles.RemoveAt(0);
        }
        if (tile == null)
        {
            tile = new Tile();
        }

        tile.dataX = dataX;
        tile.dataY = dataY;
        tile.tileCoordX = dataX;
        // The map height always comes from TileMap.list[0], so that list must be non-empty before
        // any tile is allocated.
        tile.tileCoordY = TileMap.list[0].mapData.mapHeight - dataY - 1;
        tile.key = tile.tileCoordY * tileCoordHash + tile.tileCoordX;
        allocateTiles.Add(tile.key, tile);
        return tile;
    }

    /// <summary>
    /// SetInvisible runs first, while area is still set, because it removes this key from
    /// area.visiblePoints and returns widgets to the pools. Only afterwards are the resource and
    /// area fields cleared and the tile moved from allocateTiles to freeTiles. s_VisibleMap keeps
    /// its entry for this key, so a tile later allocated at the same cell picks up the remembered
    /// resource visibility.
    /// </summary>
    public static void Free(Tile tile)
    {
        tile.SetInvisible();
        tile.resId = 0;
        tile.resLevel = 0;
        tile.resClimate = 0;
        tile.regin = null;
        tile.area = null;
        tile.combinNumbers = 0;
        tile.resVisible = true;
        allocateTiles.Remove(tile.key);
        freeTiles.Add(tile);

    }
    /// <summary>
    /// Returns null for cells that are not currently allocated; the arguments are tile coordinates
    /// (Y flipped), not data coordinates.
    /// </summary>
    public static Tile Get(int tileCoordX, int tileCoordY)
    {
        int key = tileCoordY * tileCoordHash + tileCoordX;
        if (allocateTiles.ContainsKey(key))
            return allocateTiles[key];
        return null;
    }
    //***********************************************//
    public static Dictionary<int, Rect> TileOffset = new Dictionary<int, Rect>(){
        {0,new Rect(0f,.75f,.125f,.25f)},{1,new Rect(0f,.5f,.125f,.25f)},{	2,new Rect(0f,.25f,.125f,.25f)},{3,new Rect(0f,0f,.125f,.25f)},
        {4,new Rect(.125f,.75f,.125f,.25f)},{5,new Rect(.125f,.5f,.125f,.25f)},{6,new Rect(.125f,.25f,.125f,.25f)},{7,new Rect(.125f,0f,.125f,.25f)},
        {8,new Rect(.25f,.75f,.125f,.25f)},{9,new Rect(.25f,.5f,.125f,.25f)},{10,new Rect(.25f,.25f,.125f,.25f)},{	11,new Rect(.25f,0f,.125f,.25f)},
        {12,new Rect(.375f,.75f,.125f,.25f)},{13,new Rect(.375f,.5f,.125f,.25f)},{14,new Rect(.375f,.25f,.125f,.25f)},{	15,new Rect(.375f,0f,.125f,.25f)},
        {16,new Rect(.5f,.75f,.125f,.25f)},{17,new Rect(.5f,.5f,.125f,.25f)},{18,new Rect(.5f,.25f,.125f,.25f)},{19,new Rect(.5f,0f,.125f,.25f)},
        {20,new Rect(.625f,.75f,.125f,.25f)},{21,new Rect(.625f,.5f,.125f,.25f)},{22,new Rect(.625f,.25f,.125f,.25f)},{	23,new Rect(.625f,0f,.125f,.25f)},
        {24,new Rect(.75f,.75f,.125f,.25f)},{25,new Rect(.75f,.5f,.125f,.25f)},{26,new Rect(.75f,.25f,.125f,.25f)},{	27,new Rect(.75f,0f,.125f,.25f)},
        {28,new Rect(.875f,.75f,.125f,.25f)},{29,new Rect(.875f,.5f,.125f,.25f)},{30,new Rect(.875f,.25f,.125f,.25f)},{31,new Rect(.875f,0f,.125f,.25f)}
};

    /// <summary>
    /// Used for square textures. Entries 0..15 form a 4-by-4 grid of quarter-size cells in
    /// column-major order from the top, while entries 16..31 are identical to the matching
    /// TileOffset entries.
    /// </summary>
    public static Dictionary<int, Rect> TileOffset2 = new Dictionary<int, Rect>(){
        {0,new Rect(0f,.75f,.25f,.25f)},{1,new Rect(0f,.5f,.25f,.25f)},{	2,new Rect(0f,.25f,.25f,.25f)},{3,new Rect(0f,0f,.25f,.25f)},
        {4,new Rect(.25f,.75f,.25f,.25f)},{5,new Rect(.25f,.5f,.25f,.25f)},{6,new Rect(.25f,.25f,.25f,.25f)},{7,new Rect(.25f,0f,.25f,.25f)},
        {8,new Rect(.5f,.75f,.25f,.25f)},{9,new Rect(.5f,.5f,.25f,.25f)},{10,new Rect(.5f,.25f,.25f,.25f)},{	11,new Rect(.5f,0f,.25f,.25f)},
        {12,new Rect(.75f,.75f,.25f,.25f)},{13,new Rect(.75f,.5f,.25f,.25f)},{14,new Rect(.75f,.25f,.25f,.25f)},{	15,new Rect(.75f,0f,.25f,.25f)},
        {16,new Rect(.5f,.75f,.125f,.25f)},{17,new Rect(.5f,.5f,.125f,.25f)},{18,new Rect(.5f,.25f,.125f,.25f)},{19,new Rect(.5f,0f,.125f,.25f)},
        {20,new Rect(.625f,.75f,.125f,.25f)},{21,new Rect(.625f,.5f,.125f,.25f)},{22,new Rect(.625f,.25f,.125f,.25f)},{	23,new Rect(.625f,0f,.125f,.25f)},
        {24,new Rect(.75f,.75f,.125f,.25f)},{25,new Rect(.75f,.5f,.125f,.25f)},{26,new Rect(.75f,.25f,.125f,.25f)},{	27,new Rect(.75f,0f,.125f,.25f)},
        {28,new Rect(.875f,.75f,.125f,.25f)},{29,new Rect(.875f,.5f,.125f,.25f)},{30,new Rect(.875f,.25f,.125f,.25f)},{31,new Rect(.875f,0f,.125f,.25f)}
};

    static byte OutCornerMask_top_left = 2;//00010
    static byte OutCornerMask_top_right = 3;//00011
    static byte OutCornerMask_bot_left = 3;//00011
    static byte OutCornerMask_bot_right = 3;//00011

    static byte InnerCornerMask_top_left = 2;
    static byte InnerCornerMask_top_right = 2;
    static byte InnerCornerMask_bot_left = 2;
    static byte InnerCornerMask_right = 2;
    /// <summary>
    /// Remembers, per tile key, the last value passed to SetResVisible; the map outlives Free and
    /// is emptied only by Clear.
    /// </summary>
    static Dictionary<int, bool> s_VisibleMap = new Dictionary<int, bool>();

    /// <summary>
    /// Bit values matching those set by GetNeightborsMask: Top for the dy = +1 neighbour, Bot for
    /// dy = -1, Left for dx = -1 and Right for dx = +1. UpdateLine tests them to decide which
    /// corner blocks to add.
    /// </summary>
    static byte CornerMask_Left = 2; //0010
    static byte CornerMask_Right = 1;//0001
    static byte CornerMask_Top = 8;//1000
    static byte CornerMask_Bot = 4;//0100

    /// <summary>
    /// TileOffset lays out 8 columns of width 0.125 and 4 rows of height 0.25, with entry i in
    /// column i / 4 and row i % 4 counted from the top; entry 9, for example, starts at x 0.25, y
    /// 0.5. Any sum outside the defined keys 0..31 throws KeyNotFoundException.
    /// </summary>
    private Rect GetTileUVRect(byte sum, bool square = false)
    {
        if (square)
            return TileOffset2[sum];
        return TileOffset[sum];
    }

    /// <summary>
    /// Chooses the layer that decides terrain type by priority. It takes the topmost layer whose
    /// code is 4, 13, 7 or 14, then the topmost with 5, 12 or 9, then the topmost with 15, and
    /// otherwise returns DepthSea. With layer 0 holding code 5 and layer 1 holding 15
    /// (combinNumbers 0xF5), the first pass finds nothing and the second returns layer 0 cast to
    /// TypeEnum.
    /// </summary>
    public LayerSetting.TypeEnum GetTerrainType()
    {
        for (int index = TileMapData.MaxTerrainLayer - 1; index > -1; index--)
        {
            byte layerIndex = (byte)((combinNumbers >> (index * 4)) & 0xf);
            if (layerIndex == 0)
                continue;
            if (layerIndex == 4 || layerIndex == 13 || layerIndex == 7 || layerIndex == 14)
                return (LayerSetting.TypeEnum)index;
        }
        for (int index = TileMapData.MaxTerrainLayer - 1; index > -1; index--)
        {
            byte layerIndex = (byte)((combinNumbers >> (index * 4)) & 0xf);
            if (layerIndex == 0)
                continue;
            if (layerIndex == 5 || layerIndex == 12 || layerIndex == 9)
                return (LayerSetting.TypeEnum)index;
        }
        for (int index = TileMapData.MaxTerrainLayer - 1; index > -1; index--)
        {
            byte layerIndex = (byte)((combinNumbers >> (index * 4)) & 0xf);
            if (layerIndex == 0)
                continue;
            if (layerIndex == 15)
                return (LayerSetting.TypeEnum)index;
        }
        return LayerSetting.TypeEnum.DepthSea;
    }

    /// <summary>
    /// Sets one bit for each edge neighbour that lies outside the map or belongs to a different
    /// filter area than this tile. A tile in column 0 always gets the value 2, because its left
    /// neighbour at x = -1 is off the map. The two checks at the top of the loop skip the diagonals
    /// and the centre.
    /// </summary>
    public byte GetNeightborsMask(int centerX, int centerY)
    {
        TileMapData data = TileMap.list[0].mapData;
        int dx = 0;
        int dy = 0;
        int tx = 0;
        int ty = 0;

        byte result = 0;

        for (dx = -1; dx <= 1; dx++)
        {
            for (dy = -1; dy <= 1; dy++)
            {
                if (dx != 0 && dy != 0)
                    continue;
                if (dx == 0 && dy == 0)
                    continue;
                tx = centerX + dx;
                ty = centerY + dy;
                if (OutOfData(tx, ty, 0, data.mapWidth) || filterAreaID != data.GetFilterAreaAt(tx, ty, AreaType.J))
                {
                    //bit 4 : is neightbor top
                    //bit 3 : is neightbor bot
                    //bit 2 : is neightbor left
                    //bit 1 : is neightbor right
                    if (dx == 0 && dy == -1)
                        result |= 4;
                    if (dx == 0 && dy == 1)
                        result |= 8;
                    if (dx == -1 && dy == 0)
                        result |= 2;
                    if (dx == 1 && dy == 0)
                        result |= 1;
                }

            }
        }

        return result;
    }
    /// <summary>
    /// Both coordinates are tested against the same half-open range [min, max); callers in this
    /// class pass mapWidth as max.
    /// </summary>
    public bool OutOfData(int dx, int dy, int min, int max)
    {
        if (dx < min || dy < min)
            return true;
        if (dx >= max || dy >= max)
            return true;
        return false;
    }
    /// <summary>
    /// Returns ushort.MaxValue for off-map cells, so they compare unequal to any filter area ID
    /// other than that value.
    /// </summary>
    public ushort GetAreaIndex(int cx, int cy)
    {
        TileMapData data = TileMap.list[0].mapData;
        if (OutOfData(cx, cy, 0, data.mapWidth))
            return ushort.MaxValue;

        return data.GetFilterAreaAt(cx, cy, AreaType.J);
    }
    /// <summary>
    /// Gathers the filter areas of the eight neighbours, leaving off-map ones at ushort.MaxValue.
    /// It then classifies the requested corner from two edge neighbours and the diagonal between
    /// them. Round means all three share one area that differs from this tile; Right means both
    /// edge neighbours differ without all three matching; anything else gives NONE. The variables
    /// hold these offsets: topLeft (0,-1), topMid (0,+1), left (-1,0), right (+1,0), topRight
    /// (-1,-1), botLeft (+1,-1), botMid (-1,+1), botRight (+1,+1).
    /// </summary>
    public TileCornerShape GetCornerShape(TileCornerDir dir)
    {
        ushort topLeft = ushort.MaxValue;
        ushort topMid = ushort.MaxValue;
        ushort left = ushort.MaxValue;
        ushort right = ushort.MaxValue;
        ushort topRight = ushort.MaxValue;
        ushort botLeft = ushort.MaxValue;
        ushort botMid = ushort.MaxValue;
        ushort botRight = ushort.MaxValue;

        TileMapData data = TileMap.list[0].mapData;
        int dx = 0;
        int dy = 0;
        byte mask = 0;

        ushort tempAreaId = 0;

        int tx = 0;
        int ty = 0;

        for (dx = -1; dx <= 1; dx++)
        {
            for (dy = -1; dy <= 1; dy++)
            {
                if (dx == 0 && dy == 0)
                    continue;

                tx = dataX + dx;
                ty = dataY + dy;

                if (OutOfData(tx, ty, 0, data.mapWidth))
                    continue;
                tempAreaId = GetAreaIndex(dataX + dx, dataY + dy);

                if (dx == 0 && dy == -1)
                    topLeft = tempAreaId;
                if (dx == 0 && dy == 1)
                    topMid = tempAreaId;
                if (dx == -1 && dy == 0)
                    left = tempAreaId;
                if (dx == 1 && dy == 0)
                    right = tempAreaId;

                if (dx == -1 && dy == -1)
                    topRight = tempAreaId;
                if (dx == 1 && dy == -1)
                    botLeft = tempAreaId;
                if (dx == -1 && dy == 1)
                    botMid = tempAreaId;
                if (dx == 1 && dy == 1)
                    botRight = tempAreaId;

            }
        }

        // For example, with this tile in area 3 and topLeft, left and topRight all in area 7, the
        // result is Round; if topRight were 5 instead, Same fails and the two edge checks give
        // Right.
        if (dir == TileCornerDir.Top_Left)
        {
            if (Same(topLeft, left, topRight) && (topLeft != filterAreaID))
            {
                return TileCornerShape.Round;
            }
            else if ((topLeft != filterAreaID && left != filterAreaID))
                return TileCornerShape.Right;
        }
        else if (dir == TileCornerDir.Top_Right)
        {
            if (Same(topLeft, right, botLeft) && (topLeft != filterAreaID))
            {
                return TileCornerShape.Round;
            }
            else if ((topLeft != filterAreaID && right != filterAreaID))
                return TileCornerShape.Right;

        }
        else if (dir == TileCornerDir.Bot_Left)
        {
            if (Same(topMid, left, botMid) && (topMid != filterAreaID))
            {
                return TileCornerShape.Round;
            }
            else if ((topMid != filterAreaID && left != filterAreaID))
                return TileCornerShape.Right;

        }
        else if (dir == TileCornerDir.Bot_Right)
        {
            if (Same(topMid, right, botRight) && (topMid != filterAreaID))
            {
                return TileCornerShape.Round;
            }
            else if ((topMid != filterAreaID && right != filterAreaID))
                return TileCornerShape.Right;

        }
        return TileCornerShape.NONE;
    }

    /// <summary>
    /// Returns true only when a, b and c are equal, since 3a, 3b and 3c must each equal a + b + c;
    /// ushort inputs cannot overflow an int here.
    /// </summary>
    private bool Same(ushort a, ushort b, ushort c)
    {
        int x = a * 3;
        int y = b * 3;
        int z = c * 3;
        int ojpk = a + b + c;
        if (x != ojpk)
            return false;
        if (y != ojpk)
            return false;
        if (z != ojpk)
            return false;
        return true;
    }
    /// <summary>
    /// Does nothing for NONE and leaves any sprite already placed for that direction as it is.
    /// Otherwise it reuses or allocates the inner corner sprite for dir, takes this tile's area
    /// line atlas or the map default, and names the sprite Corner{shape}_{dir}. For Right it also
    /// places an Outer corner sprite at 1.5 times the tile size (a 128-pixel tile gives 192), using
    /// the atlas of the area outAreaId refers to. No outer sprite is placed when that area is not
    /// found.
    /// </summary>
    public void GenCornerSprit(TileCornerDir dir, TileCornerShape shape, ushort outAreaId)
    {
        if (shape == TileCornerShape.NONE)
            return;

        // Corner and block sprites share the regin layer at MaxTerrainLayer plus Order_TileLine.
        GameObject container = regin.GetReginLayer(TileMapData.MaxTerrainLayer + LayerSetting.Order_TileLine).gameObject;

        UISprite sprit = null;

        if (innerCorners.ContainsKey(dir))
        {
            sprit = innerCorners[dir];
        }
        else
        {
            sprit = AllocateSprit(container);
            innerCorners.Add(dir, sprit);
        }

        if (area != null && area.lineAtlas != null)
        {
            sprit.atlas = area.lineAtlas;
        }
        else
        {
            sprit.atlas = map.GetLineAtlas();
        }
        sprit.spriteName = string.Format("Corner{0}_{1}", (int)shape, (int)dir);
        sprit.enabled = true;
        sprit.width = TileMap.tileWidth;
        sprit.height = TileMap.tileHeight;
        sprit.transform.localPosition = localPostion;
        sprit.FourceUpdate();

        if (shape == TileCornerShape.Right)
        {
            Area outArea = map.mapData.GetAreaByIndex(outAreaId);
            if (outArea != null)
            {
                UISprite outSprit = null;

                if (outCorners.ContainsKey(dir))
                {
                    outSprit = outCorners[dir];
                }
                else
                {
                    outSprit = AllocateSprit(container);
                    outCorners.Add(dir, outSprit);
                }

                if (outArea.lineAtlas != null)
                {
                    outSprit.atlas = outArea.lineAtlas;
                }
                else
                {
                    outSprit.atlas = map.GetLineAtlas();
                }
                outSprit.spriteName = string.Format("Corner{0}_{1}", (int)TileCornerShape.Outer, (int)dir);
                outSprit.enabled = true;
                outSprit.width = (int)(TileMap.tileWidth * 1.5f);
                outSprit.height = (int)(TileMap.tileHeight * 1.5f);
                outSprit.transform.localPosition = localPostion;
                outSprit.FourceUpdate();
            }
        }
    }

    /// <summary>
    /// Uses the same reuse scheme as GenCornerSprit but is keyed by block name, and it looks up the
    /// container only when a new sprite is needed.
    /// </summary>
    public void GenCornerBlockSprit(string name)
    {
        UISprite sprit = null;

        if (cornerBlocks.ContainsKey(name))
        {
            sprit = cornerBlocks[name];
        }
        else
        {
            GameObject container = regin.GetReginLayer(TileMapData.MaxTerrainLayer + LayerSetting.Order_TileLine).gameObject;
            sprit = AllocateSprit(container);
            cornerBlocks.Add(name, sprit);
        }

        if (area != null && area.lineAtlas != null)
        {
            sprit.atlas = area.lineAtlas;
        }
        else
        {
            sprit.atlas = map.GetLineAtlas();
        }
        sprit.spriteName = string.Format("CornerBlock{0}", name);
        sprit.enabled = true;
        sprit.width = TileMap.tileWidth;
        sprit.height = TileMap.tileHeight;
        sprit.transform.localPosition = localPostion;
        sprit.FourceUpdate();
    }

    /// <summary>
    /// Records the value first, so a later SetVisible for this key can restore it. Showing does
    /// nothing if resDisplay already exists. Hiding releases only resDisplay, while resEffect stays
    /// until ReplaceRes, DeleteRes or SetInvisible frees it.
    /// </summary>
    public void SetResVisible(bool value)
    {
        if (!s_VisibleMap.ContainsKey(key))
        {
            s_VisibleMap.Add(key, false);
        }
        s_VisibleMap[key] = value;

        if (value == true)
        {
            if (resDisplay != null)
                return;
            NewRes();
        }

        else
        {
            if (resDisplay != null)
            {
                FreeSprit(resDisplay);
                resDisplay = null;
            }
        }
    }

    /// <summary>
    /// Returns early when neither value changes. Otherwise it releases the old sprite and effect,
    /// packs the new values with the current resClimate, and lets NewRes build the replacement
    /// whatever the remembered visibility. For resId 3, level 2 and climate 1, commbinResID becomes
    /// 0x00030201 (197121).
    /// </summary>
    public void ReplaceRes(int resId, int resLevel)
    {
        if (this.resId == resId && this.resLevel == resLevel)
            return;

        if (this.resId != resId || this.resLevel != resLevel)
        {
            if (resDisplay != null)
            {
                FreeSprit(resDisplay);
                resDisplay = null;
            }
            if (resEffect != null)
            {
                FreeEffectGo(resEffect);
                resEffect = null;
            }
        }
        this.resId = resId;
        this.resLevel = resLevel;
        commbinResID = (uint)(((resId << 16) & 0xffff0000) | ((resLevel << 8) & 0xff00) | (resClimate & 0xff));
        NewRes();
    }

    /// <summary>
    /// Releases the effect and sprite and sets resId to 0 and resLevel to 1. commbinResID is parsed
    /// from the string that LaunchUtils.StringBuilder builds from the three values, and uint.Parse
    /// throws if that string is not a plain unsigned number.
    /// </summary>
    public void DeleteRes()
    {
        if (resEffect != null)
        {
            FreeEffectGo(resEffect);
            resEffect = null;
        }

        if (resDisplay != null)
        {
            FreeSprit(resDisplay);
            resDisplay = null;
        }
        resId = 0;
        resLevel = 1;

        string data = Civilization.Lanuch.Utils.LaunchUtils.StringBuilder(resId, resLevel, resClimate);
        commbinResID = uint.Parse(data);
    }

    /// <summary>
    /// Restores the resource encoded in res. For res 0x0325 the id is 3 and the level is 5. Bits 5
    /// to 7 are not read here, so resClimate keeps its current value.
    /// </summary>
    public void ResetRes()
    {
        int id = res >> 8;
        int level = res & 0x1f;
        ReplaceRes(id, level);
    }

    /// <summary>
    /// Callers must release any existing resDisplay first, since this assigns a new sprite without
    /// freeing the old one. When ResIDMaper has no pair for commbinResID, resStyle and resSubType,
    /// nothing is drawn, but resVisibleCallback is still invoked, and its exceptions are logged and
    /// swallowed.
    /// </summary>
    private void NewRes()
    {
        ResIDMaperPair pair = ResIDMaper.Get().GetResoucePairWithStyleID(commbinResID, resStyle, resSubType);

        if (pair != null)
        {
            GameObject container = regin.GetReginLayer(TileMapData.MaxTerrainLayer + LayerSetting.Order_Res).gameObject;
            soundPath = pair.soundPath;
            effectPrefabPath = pair.effectPrefabPath;
            resDisplay = AllocateSprit(container);
            resDisplay.name = string.Format("res_{0}_{1}_{2}", resId, resClimate, resLevel);
            // Depth grows by 9999 per data row, so sprites in higher dataY rows draw above lower
            // ones, and within a row a higher dataX draws above.
            resDisplay.depth = dataY * 9999 + dataX;
            UIAtlas uiAtlas = map.GetCustomResAtlas(pair.PrefabPath);
            if (uiAtlas != null)
            {
                resDisplay.atlas = uiAtlas;
            }
            // Offsets are given in 1/400ths of the tile size, with x negated; a tile 200 wide with
            // Offset.x 100 gives x = -50.
            Vector3 offset = new Vector3(-TileMap.tileWidth * (pair.Offset.x / 400.0f), TileMap.tileHeight * (pair.Offset.y / 400.0f), 0.0f);
            resDisplay.spriteName = string.Format("res_{0}", pair.ResourceID);
            resDisplay.transform.rotation = Quaternion.Euler(new Vector3(0, 0f, 0));
            resDisplay.transform.localPosition = localPostion + offset;
            resDisplay.width = (int)(pair.ImageSize.x);
            resDisplay.height = (int)(pair.ImageSize.y) ;
            // The final height is twice ImageSize.y.
            resDisplay.height = resDisplay.height * 2;
            if (pair.ISAnimation)
            {
                UISpriteAnimation sp = resDisplay.gameObject.GetComponent<UISpriteAnimation>();
                sp.framesPerSecond = pair.FrameRate;
                sp.enabled = true;
                sp.RebuildSpriteList();
            }

            CreateResEffect(effectPrefabPath);

            resDisplay.FourceUpdate();
        }
        if (resVisibleCallback != null)
        {
            try
            {
                resVisibleCallback(resId, resLevel, this);
            }
            catch (System.Exception ex)
            {
                Debug.LogError(string.Format("Invoke resVisibleCallback  error! error info : {0}", ex.ToString()));
            }
        }
    }
    //添加子特效
    public void CreateResEffect(string path)
    {
        // Skips only the empty string. The effect is parented under GetTopContainer at zero
        // offset, so it sits at localPostion in the label layer.
        if (path != string.Empty)
        {
            resEffect = AllocateEffectGo(GetTopContainer(), path, Vector3.zero);
        }
    }

    /// <summary>
    /// Does nothing if the tile is already visible. It resolves areaID and filterAreaID and
    /// registers the tile with the map and its area. It then builds one texture per non-empty
    /// terrain layer, the resource sprite when res is non-zero, the background sprite and the
    /// border corners. tileWorldX/Y, combinNumbers, res, map and regin must be set beforehand.
    /// </summary>
    public void SetVisible()
    {
        if (mVisible)
            return;

        areaID = map.mapData.GetAreaAt(dataX, dataY, true);
        // The value 63000 from GetAreaAt is replaced by area 0 before any use.
        if (areaID == 63000)
        {
            areaID = 0;
        }
        filterAreaID = GetAreaIndex(dataX, dataY);
        map.PushVisibleArea(areaID);
        area = map.mapData.GetAreaByIndex(areaID);
        if (area != null)
        {
            area.ShowNeightborConnect();
            if (!area.visiblePoints.ContainsKey(key))
                area.visiblePoints.Add(key, new IntVector2(tileCoordX, tileCoordY));
        }
        mVisible = true;
        localPostion = new Vector3(tileWorldX, tileWorldY, 0);
        for (int index = 0; index < TileMapData.MaxTerrainLayer; index++)
        {
            byte layerIndex = (byte)((combinNumbers >> (index * 4)) & 0xf);
            // Layer 0 is forced to code 15 whenever layer 2 (bits 8 to 11) holds a non-zero code.
            if (index == 0)
            {
                byte mask = (byte)(combinNumbers >> 8 & 0xf);
                if (mask > 0)
                {
                    layerIndex = 15;
                }
            }
            if (layerIndex == 0)
                continue;
            GameObject container = regin.GetReginLayer(index).gameObject;
            UITexture displayTexture = null;
            // Reuses a pooled texture if one exists; otherwise a new widget is created under the
            // layer container.
            if (freeLayerDisplays.Count > 0)
            {
                displayTexture = freeLayerDisplays[0];
                displayTexture.enabled = true;
                displayTexture.transform.parent = container.transform;
                freeLayerDisplays.RemoveAt(0);
                layerDisplays.Add(displayTexture);
            }

            if (displayTexture == null)
            {
                displayTexture = NGUITools.AddWidget<UITexture>(container);
                layerDisplays.Add(displayTexture);
                displayTexture.gameObject.hideFlags = HideFlags.None;
            }

            LayerMaterailSettingItem item = LayerMaterailSetting.Get().GetItem(index);

            if (layerIndex >= 15)
                layerIndex = 15;

            if (item != null && item.material != null)
            {
                displayTexture.material = item.material;
                if (displayTexture.material.HasProperty("_HeightmapBlend"))
                {
                    displayTexture.material.SetFloat("_HeightmapBlend", item.heightmapBlend);
                }
            }
            else
            {
                // Without a layer material, code 15 is spread over variants 15..29 by cell
                // position: dataX 4 and dataY 0 give 4 % 15 + 15 = 19.
                if (layerIndex >= 15)
                {
                    int randX = (dataY * 9999 + dataX) % 15 + 15;
                    layerIndex = (byte)randX;
                }
                displayTexture.mainTexture = map.GetLayerTexture(index);
            }
            // Square textures use the 4-by-4 TileOffset2 table, and any other shape uses the
            // 8-by-4 TileOffset table.
            if (displayTexture.mainTexture.width == displayTexture.mainTexture.height)
            {
                displayTexture.uvRect = GetTileUVRect(layerIndex, true);
            }
            else
            {
                displayTexture.uvRect = GetTileUVRect(layerIndex);
            }
            displayTexture.width = TileMap.tileWidth;
            displayTexture.height = TileMap.tileHeight;
            // Uses the same depth rule as the resource sprite. The position is moved half a tile
            // left and up from localPostion, and the 1.0015 scale enlarges each texture slightly
            // so neighbours overlap by a small fraction.
            displayTexture.depth = dataY * 9999 + dataX;
            displayTexture.transform.localPosition = new Vector3(localPostion.x - TileMap.tileWidth * 0.5f, localPostion.y + TileMap.tileHeight * 0.5f, localPostion.z);
            displayTexture.transform.localScale = Vector3.one * 1.0015f;
            displayTexture.FourceUpdate();
        }
        if (res > 0)
        {
            // Same unpacking as ResetRes, plus the climate: res 0x0325 gives resId 3, resLevel 5
            // and resClimate ((0x25 >> 5) & 7) + 1 = 2.
            resId = (res) >> 8;
            resClimate = ((res >> 5) & 0x7) + 1;
            resLevel = (res) & 0x1f;
            commbinResID = (uint)(((resId << 16) & 0xffff0000) | ((resLevel << 8) & 0xff00) | (resClimate & 0xff));
            // A value stored by an earlier SetResVisible for this key overrides the resVisible
            // field.
            if (s_VisibleMap.ContainsKey(key))
                resVisible = s_VisibleMap[key];
            SetResVisible(resVisible);
        }

        GameObject resBgContainer = regin.GetReginLayer(TileMapData.MaxTerrainLayer + LayerSetting.Order_ResBackgroud).gameObject;
        // The background sprite is created once per Tile and kept across SetInvisible; each
        // SetVisible only clears its atlas and moves it.
        if (resBg == null)
        {
            resBg = NGUITools.AddWidget<UISprite>(resBgContainer.gameObject);

        }
        resBg.atlas = null;
        resBg.transform.parent = resBgContainer.transform;
        resBg.transform.localPosition = localPostion;

        // UpdateLine runs last because it reads filterAreaID and localPostion, both set earlier in
        // this method.
        UpdateLine();
        UpdateWarFog();
    }

    public void UpdateWarFog()
    {
    }

    /// <summary>
    /// Skips all work when no edge neighbour differs. Otherwise it places the four corner sprites,
    /// passing each one the diagonal neighbour's area as outAreaId. It then adds corner blocks for
    /// each differing edge: a block goes on a side where the adjacent edge neighbour shares this
    /// tile's area but the cell beyond it, on the differing side, does not. For example, with the
    /// top bit set, top_left is added when (x-1, y) matches and (x-1, y+1) differs.
    /// </summary>
    private void UpdateLine()
    {
        byte cornerMask = GetNeightborsMask(dataX, dataY);
        if (cornerMask > 0)
        {
            TileCornerShape LTconnetShape = GetCornerShape(TileCornerDir.Top_Left);

            TileCornerShape RTconnetShape = GetCornerShape(TileCornerDir.Top_Right);
            TileCornerShape LBconnetShape = GetCornerShape(TileCornerDir.Bot_Left);
            TileCornerShape RBconnetShape = GetCornerShape(TileCornerDir.Bot_Right);

            GenCornerSprit(TileCornerDir.Top_Left, LTconnetShape, GetAreaIndex(dataX - 1, dataY - 1));
            GenCornerSprit(TileCornerDir.Top_Right, RTconnetShape, GetAreaIndex(dataX + 1, dataY - 1));
            GenCornerSprit(TileCornerDir.Bot_Left, LBconnetShape, GetAreaIndex(dataX - 1, dataY + 1));
            GenCornerSprit(TileCornerDir.Bot_Right, RBconnetShape, GetAreaIndex(dataX + 1, dataY + 1));

            int offx = 0;
            int offy = 0;
            if ((cornerMask & CornerMask_Top) == CornerMask_Top)
            {
                offx = dataX - 1;
                offy = dataY;
                if (GetAreaIndex(offx, offy) == filterAreaID && GetAreaIndex(offx, offy + 1) != filterAreaID)
                    GenCornerBlockSprit("top_left");
                offx = dataX + 1;
                offy = dataY;
                if (GetAreaIndex(offx, offy) == filterAreaID && GetAreaIndex(offx, offy + 1) != filterAreaID)
                    GenCornerBlockSprit("top_right");
            }
            if ((cornerMask & CornerMask_Bot) == CornerMask_Bot)
            {
                offx = dataX - 1;
                offy = dataY;
                if (GetAreaIndex(offx, offy) == filterAreaID && GetAreaIndex(offx, offy - 1) != filterAreaID)
                    GenCornerBlockSprit("bot_left");
                offx = dataX + 1;
                offy = dataY;
                if (GetAreaIndex(offx, offy) == filterAreaID && GetAreaIndex(offx, offy - 1) != filterAreaID)
                    GenCornerBlockSprit("bot_right");
            }
            if ((cornerMask & CornerMask_Left) == CornerMask_Left)
            {
                offx = dataX;
                offy = dataY + 1;
                if (GetAreaIndex(offx, offy) == filterAreaID && GetAreaIndex(offx - 1, offy) != filterAreaID)
                    GenCornerBlockSprit("left_top");
                offx = dataX;
                offy = dataY - 1;
                if (GetAreaIndex(offx, offy) == filterAreaID && GetAreaIndex(offx - 1, offy) != filterAreaID)
                    GenCornerBlockSprit("left_bot");
            }
            if ((cornerMask & CornerMask_Right) == CornerMask_Right)
            {
                offx = dataX;
                offy = dataY + 1;
                if (GetAreaIndex(offx, offy) == filterAreaID && GetAreaIndex(offx + 1, offy) != filterAreaID)
                    GenCornerBlockSprit("right_top");
                offx = dataX;
                offy = dataY - 1;
                if (GetAreaIndex(offx, offy) == filterAreaID && GetAreaIndex(offx + 1, offy) != filterAreaID)
                    GenCornerBlockSprit("right_bot");
            }
        }
    }

    /// <summary>
    /// Created once and reused. Each call re-parents it to the label layer, moves it to
    /// localPostion and renames it for the current cell, so it follows a reused Tile to its new
    /// position.
    /// </summary>
    GameObject m_TopContainer = null;
    public GameObject GetTopContainer()
    {
        if (m_TopContainer == null)
        {
            m_TopContainer = new GameObject();
        }
        m_TopContainer.name = string.Format("TopContainer_{0}_{1}", dataX, dataY);
        Transform parent = regin.GetReginLayer(TileMapData.MaxTerrainLayer + LayerSetting.Order_Label);
        m_TopContainer.transform.parent = parent;
        m_TopContainer.transform.localPosition = localPostion;
        // Children of this container are stretched to twice their height.
        m_TopContainer.transform.localScale = new Vector3(1, 2, 1);
        return m_TopContainer;
    }

    public void ResetResBg()
    {
        if (resBg == null)
        {
            return;
        }
        resBg.atlas = null;
        resBg.spriteName = string.Empty;
    }

    GameObject cityDisplay = null;
    GameObject cityInfoDisplay = null;
    /// <summary>
    /// Returns null when the label layer is missing; otherwise it returns the lazily created city
    /// root, re-parented and repositioned on every call as GetTopContainer is.
    /// </summary>
    public GameObject GetCityRoot()
    {
        Transform parentTransform = regin.GetReginLayer(TileMapData.MaxTerrainLayer + LayerSetting.Order_Label);
        if (parentTransform != null)
        {
            GameObject parent = parentTransform.gameObject;
            if (parent != null)
            {
                if (cityDisplay == null)
                {
                    cityDisplay = new GameObject();
                }
                cityDisplay.transform.parent = parent.gameObject.transform;
                cityDisplay.transform.localPosition = localPostion;
                cityDisplay.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
                cityDisplay.transform.localScale = new Vector3(1, 2, 1);
                cityDisplay.gameObject.name = string.Format("CityRoot_{0}_{1}", dataX.ToString(), dataY.ToString());
                return cityDisplay;
            }
        }

        return null;
    }

    /// <summary>
    /// Unlike GetCityRoot, this assumes the label layer exists, and it gives every instance the
    /// same name.
    /// </summary>
    public GameObject GetCityInfoRoot()
    {
        GameObject parent = regin.GetReginLayer(TileMapData.MaxTerrainLayer + LayerSetting.Order_Label).gameObject;
        if (cityInfoDisplay == null)
        {
            cityInfoDisplay = new GameObject();
        }
        cityInfoDisplay.transform.parent = parent.gameObject.transform;
        cityInfoDisplay.transform.localPosition = localPostion;
        cityInfoDisplay.transform.rotation = Quaternion.Euler(new Vector3(0, 0, 0));
        cityInfoDisplay.transform.localScale = new Vector3(1, 2, 1);

        cityInfoDisplay.gameObject.name = string.Format("CityRootInfo");
        return cityInfoDisplay;
    }


    /// <summary>
    /// TileBgColor.None also tints blue. Any other value leaves the colour as it is.
    /// </summary>
    public void Tint(TileBgColor col)
    {
        // resBg must already exist, which SetVisible ensures.
        if (col == TileBgColor.None)
        {
            resBg.color = Color.blue;
        }
        else if (col == TileBgColor.Blue)
        {
            resBg.color = Color.blue;
        }
        else if (col == TileBgColor.Red)
        {
            resBg.color = Color.red;
        }
    }

    /// <summary>
    /// Invoked by SetInvisible after the tile is marked hidden and removed from its area, but
    /// before any widget is released; exceptions from it are logged and swallowed.
    /// </summary>
    public delegate void OnInvisibleHandler(Tile tile);
    public OnInvisibleHandler onInvisibleHandler;
    public void SetInvisible()
    {
        // The flag is cleared before anything else, so code run from the handler sees Visible as
        // false.
        if (!mVisible) return;
        mVisible = false;
        map.RemoveInVisibleArea(areaID);
        if (area != null)
            area.visiblePoints.Remove(key);
        int count = 0;

        if (onInvisibleHandler != null)
        {
            try
            {
                onInvisibleHandler(this);
            }
            catch (System.Exception ex)
            {
                Debug.LogError(string.Format("Invoke tile invisible callback error! error info : {0}", ex.ToString()));
            }
        }

        count = 0;
        // Each layer texture is emptied, disabled and detached before pooling, so whoever reuses
        // it must set the texture or material again.
        while (count < layerDisplays.Count)
        {
            UITexture display = layerDisplays[count];
            display.FourceUpdate();
            display.mainTexture = null;
            display.material = null;
            display.enabled = false;
            display.transform.parent = null;

            freeLayerDisplays.Add(display);
            count++;
        }
        layerDisplays.Clear();

        if (resEffect != null)
        {
            FreeEffectGo(resEffect);
            resEffect = null;
        }

        if (resDisplay != null)
        {
            FreeSprit(resDisplay);
            resDisplay = null;
        }





        if (lineDisplay != null)
        {
            FreeSprit(lineDisplay);
            lineDisplay = null;
        }
        // The war-fog texture is only disabled and detached, not returned to a pool, and resBg is
        // left in place.
        if (resWarFog != null && resWarFog.panel != null)
        {
            resWarFog.FourceUpdate();
            resWarFog.material = null;
            resWarFog.enabled = false;
            resWarFog.transform.parent = null;
        }

        // Corner and block sprites go back to the shared sprite pool and the per-tile caches are
        // emptied, so the next UpdateLine allocates new sprites.
        foreach (var item in innerCorners)
        {
            FreeSprit(item.Value);
        }
        innerCorners.Clear();
        foreach (var item in outCorners)
        {
            FreeSprit(item.Value);
        }
        outCorners.Clear();

        foreach (var item in cornerBlocks)
        {
            FreeSprit(item.Value);
        }
        cornerBlocks.Clear();
    }

    /// <summary>
    /// Static, so one handler is shared by every tile; NewRes calls it with resId, resLevel and the
    /// tile after each build attempt.
    /// </summary>
    public static ResVisibleCallback resVisibleCallback;
    public delegate void ResVisibleCallback(int resType, int resLevel, Tile tile);
    #region Atlan
    public enum AdsSpriteColorType
    {
        None = -2,
        white = -1,
        green = 0,
        red = 1,
        blue = 2,
        lightBlue = 3,
        orange = 4,
        yellow = 5,
        yellow3X3 = 6,
        BIGYELLOW = 7,
        gray = 8,
    }
    public string mAdsSpriteName = string.Empty;
    public Color mAdsColor = new Color(0f, 0f, 0f, 0f);
    public AdsSpriteColorType mCurrentAdsColorType = AdsSpriteColorType.None;
    public bool mbEnableAds = true;

    /// <summary>
    /// Per-tile sprite caches filled by GenCornerSprit and GenCornerBlockSprit and emptied in
    /// SetInvisible; they let repeated UpdateLine calls reuse the same sprites.
    /// </summary>
    private Dictionary<TileCornerDir, UISprite> innerCorners = new System.Collections.Generic.Dictionary<TileCornerDir, UISprite>();
    private Dictionary<TileCornerDir, UISprite> outCorners = new System.Collections.Generic.Dictionary<TileCornerDir, UISprite>();
    private Dictionary<string, UISprite> cornerBlocks = new System.Collections.Generic.Dictionary<string, UISprite>();

    /// <summary>
    /// Filled from the resource pair in NewRes, and empty until a pair is found.
    /// </summary>
    public string soundPath = string.Empty;
    public string effectPrefabPath = string.Empty;


    #endregion
}
