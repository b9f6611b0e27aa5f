/*
 * Holds the famous cities not yet occupied as a list of region IDs. The record fills one
 * UnoccupyFamousCityData per row through ReadItemData, and its checks answer whether a region, or
 * the region that owns a given map area, is in that list.
 */
using Civilization.Core.Net;
using Civilization.Core.Var;
using Civilization.GameLogic.Scene.World;
using ClientNet;

namespace Civilization.GameLogic.ServerData
{
    /// <summary>
    /// 未占领名城
    /// </summary>
    public class UnoccupyFamousCityData
    {
        public UnoccupyFamousCityData()
        {
        }
        
        /// <summary>
        /// 数据更新
        /// </summary>
        /// <param name="varStore">数据v</param>
        public void SetDate(VarStore varStore)
        {
            int idx = 0;

            RegionID = varStore.GetInt(idx++);
        }

        public int RegionID { get; private set; }
    }

    public class UnoccupyFamousCityRecord : Record<UnoccupyFamousCityData>
    {
        public UnoccupyFamousCityRecord() : base(Civilization.GameLogic.Define.RecordNameDefine.UNOCCUPY_FAMOUSCITY)
        {
        }

        protected override void ReadItemData(int row, UnoccupyFamousCityData item, VarStore varStore)
        {
            item.SetDate(varStore);
        }

        /// <summary>
        /// Linear scan over Data; false when Data is null or no row has this RegionID.
        /// </summary>
        public bool Contains(int regionID)
        {
            if (Data != null)
            {
                for (int i = 0; i < Data.Count; i++)
                {
                    if(Data[i].RegionID == regionID)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Maps the area to its parent region through the world map's RegionClass, then checks that
        /// region; returns false when the tile map has no region class.
        /// </summary>
        public bool ContainsByAreaID(int areaID)
        {
            RegionClass regionObj = WorldMapManager.Instance.TileMap.GetRegionClass();
            if(regionObj == null)
            {
                return false;
            }
            int parentRegionID = regionObj.GetAreaParent((ushort)areaID);
            return Contains(parentRegionID);
        }
    }
}
