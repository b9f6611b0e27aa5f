/*
 * Assigns a packed resource code to each tile of an area. Start registers the first instance as
 * Ins and builds cumulative weight thresholds from resConfig. Product, which needs Start to have
 * run, gives tiles near the area centre the centre code and otherwise draws resources at random by
 * those thresholds.
 */
using Civilization.Launch.Define;
using Civilization.Launch.Utils;
using UnityEngine;
using System;
using System.Collections.Generic;

public class ResGenerator : MonoBehaviour {

    [Serializable]
    public struct ResInfo
    {
        public short Id;
        public short level;
        public float Weight;
    }

    public ResInfo[] resConfig;

    public static ResGenerator Ins;

    /// <summary>
    /// genRange[i] is the sum of the weights before entry i, so weights 0.5, 0.3, 0.2 give 0, 0.5,
    /// 0.8. An error is logged only when a cumulative start goes above 1.
    /// </summary>
    private float[] genRange;

    public float ResRatioInArea = 0.6f;

    void Start()
    {
        if (Ins == null)
        {
            Ins = this;
        }
        if (resConfig.Length < 1)
        {
            Debug.LogError("Res config can't be Null!");
        }

        genRange = new float[resConfig.Length];
        for (int i = 0; i < resConfig.Length; i++)
        {
            if (i > 0)
            {
                genRange[i] = genRange[i - 1] + resConfig[i-1].Weight;
            }
            else
            {
                genRange[i] = 0f;
            }

            if (genRange[i] > 1f)
            {
                Debug.LogError("Res weight must be 1f.");
            }
        }
    }

    public  short[] Product(List<IntVector2> pTilesData, IntVector2 areaCenter)
    {
        short [] re = new short[pTilesData.Count];

        for (int i = 0; i < pTilesData.Count; i++)
        {
            if (InCenterRange(pTilesData[i], areaCenter))
            {
                re[i] = GetAreaCenterResID();
                continue;
            }
            
            // A tile outside the centre keeps 0 unless this roll is at most ResRatioInArea, so by
            // default about 60% of such tiles get a resource.
            float leftR = UnityEngine.Random.Range(0f, 1f);
            if (leftR > ResRatioInArea)
                continue;

            float r = UnityEngine.Random.Range(0f, 1f);
            // Scans down to the first threshold below r: with 0, 0.5, 0.8 a roll of 0.6 picks
            // index 1. A roll of exactly 0 leaves index at -1, which ends in the catch and leaves
            // the tile 0.
            int index = genRange.Length-1;
            for (; index >= 0; index--)
            {
                if (r > genRange[index])
                {
                    break;
                }
            }
            try
            {
                int id = resConfig[index].Id;  // 资源类型
                int level = resConfig[index].level;
                // Packs id into the high byte and level into the low byte, so id 3 with level 2
                // gives 0x0302 = 770.
                re[i] = (short)((id << 8) | level);
            }
            catch(Exception)
            {
                Debug.LogError("Fuck!");
            }
        }

        return re;
    }

    /// <summary>
    /// True within a 5x5 square around center, that is, within 2 tiles on both axes.
    /// </summary>
    public bool InCenterRange(IntVector2 coord, IntVector2 center)
    {
        if(Mathf.Abs(coord.x - center.x) < 3 && Mathf.Abs(coord.y - center.y) < 3)
        {
            return true;
        }

        return false;
    }

    public byte GetAreaCenterResID()
    {
        return 0;
    }
}
