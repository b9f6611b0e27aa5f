using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The material each terrain layer of the world map draws with (TileMap/LayerMaterailSetting). A
/// layer without an item draws from the tile atlas.
/// </summary>
public class LayerMaterailSetting : ScriptableObject
{
    private static LayerMaterailSetting s_Instance;

    public List<LayerMaterailSettingItem> items = new List<LayerMaterailSettingItem>();

    public static LayerMaterailSetting Get()
    {
        if (s_Instance == null)
        {
            s_Instance = Resources.Load<LayerMaterailSetting>(Civilization.Launch.Define.TileMapResDefine.Root + "LayerMaterailSetting");
            if (s_Instance == null)
            {
                s_Instance = CreateInstance<LayerMaterailSetting>();
            }
        }
        return s_Instance;
    }

    /// <summary>
    /// The item of a terrain layer, null when the layer has none.
    /// </summary>
    public LayerMaterailSettingItem GetItem(int layer)
    {
        for (int i = 0; i < items.Count; i++)
        {
            if (items[i] != null && items[i].layer == layer)
            {
                return items[i];
            }
        }
        return null;
    }
}

[Serializable]
public class LayerMaterailSettingItem
{
    public int layer;
    public Material material;
    public float heightmapBlend;
}
