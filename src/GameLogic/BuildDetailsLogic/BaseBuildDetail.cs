/*
 * Shared base for building detail panels. It keeps the building's tile definitions, a table of
 * rows keyed by level and the current level's summary items, and signals completion through the
 * EventDispatcher. Subclasses call SetTile before starting their async table load, because their
 * load handlers index mTile by position. A tile's style decides where it appears: GetTileList
 * returns the table columns, while subclasses add current-level items to mCurrentDetailList.
 */
using System.Collections.Generic;
using UnityEngine;
using Civilization.Logic.InnerCity;
using Civilization.Launch.Event;
using Civilization.Core.Var;
using Civilization.Lanuch.Serializer;
using Civilization.GameLogic.Service;


namespace Civilization.GameLogic.BuildDetailsLogic
{
    public abstract class BaseBuildDetail : EventDispatcher
    {
        /// <summary>
        /// Event id that subclasses dispatch once their table load has filled Data and the current
        /// list.
        /// </summary>
        public const int OnFinishInit = 10001;

        public abstract void Init(int type, int level);

        public BuildType buildType { get; protected set; }

        /// <summary>
        /// Maps each level to a row of display strings; subclasses put the level first, then their
        /// own values.
        /// </summary>
        protected Dictionary<int, VarStore> Data;
        protected List<TileInfo> mTile = new List<TileInfo>();

        public List<BuildCurrentDetailsItemCellData> mCurrentDetailList { get; protected set; }

        public int CurrentLevel { get; protected set; }

        protected MainCityDataService MainData
        { get {
                // Evaluated on every access, so each use checks again that MainCityDataService is
                // running and yields null when it is not.
                if (API.DataService.StateRunning
                    <MainCityDataService>())
                { 
                    return API.DataService.Get
                        <MainCityDataService>();
                }

                return null; 
        } }


        protected BaseBuildDetail()
        {
            Data = new Dictionary<int, VarStore>();
            mCurrentDetailList = new List<BuildCurrentDetailsItemCellData>();
        }

        /// <summary>
        /// 为Detail类中TILE相关数据的赋值及预处理
        /// </summary>
        protected void SetTile()
        {
            // Tiles are rebuilt in config order. Null entries are skipped, which moves later tiles
            // down one position and changes what subclasses find at mTile[1] and mTile[2]. Without
            // MainData or tile config the list stays empty.
            mTile.Clear();
            if (MainData != null)
            {
                BuildDetailTileInfo d = MainData.GetBuildDetailTileInfo((int)buildType);

                if (d != null && d.Arrays != null && d.Arrays.Length > 0)
                {
                    BuildtileInfo tile = null;
                    for (int i = 0; i < d.Arrays.Length; i++)
                    {
                        tile = d.Arrays[i];
                        if (tile != null)
                        {
                            RegisterTileInfo(tile);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 向外提供Current列表数据
        /// </summary>
        public virtual List<BuildCurrentDetailsItemCellData> GetCurrent()
        {
            return mCurrentDetailList;
        }

        /// <summary>
        /// 向外提供Tile列表数据
        /// </summary>
        public List<TileInfo> GetTileList()
        {
            // A new list is built on each call; mTile itself is not exposed.
            List<TileInfo> temp = new List<TileInfo>();
            TileInfo t = null;
            for (int i = 0; i < mTile.Count; i++)
            {
                t = mTile[i];

                // All-style tiles go to both lists, Single only to the current list, and More
                // only to this table list.
                if (t.Style == DetailStyleType.All || t.Style == DetailStyleType.More)
                {
                    temp.Add(t);
                }
            }
            return temp;
        }

        /// <summary>
        /// 使用VarStore传出tile数据名
        /// </summary>
        public VarStore GetTileVar()
        {
            // Unlike GetTileList, this includes every tile name regardless of style, in mTile
            // order.
            VarStore vs = VarStore.CreateVarStore();
            for (int i = 0; i < mTile.Count; i++)
            {
                vs.AddString(mTile[i].TileName);
            }
            return vs;
        }

        /// <summary>
        /// 统一的Tile数据注册
        /// </summary>
        protected void RegisterTileInfo(BuildtileInfo buildtile)
        {
            if (mTile != null && buildtile != null)
            {
                // The config TileName is used as a UI text key, and the localized text is what
                // gets stored.
                TileInfo info = new TileInfo(API.Text.GetUIString(buildtile.TileName), buildtile.Width, buildtile.Position, buildtile.Style, buildtile.Icon);
                mTile.Add(info);
            }
        }

        /// <summary>
        /// 向外提供Data
        /// </summary>
        /// <returns></returns>
        public Dictionary<int, VarStore> GetData()
        {
            // Returns the live dictionary, so callers see it change when a later load clears and
            // refills it.
            return Data;
        }

        /// <summary>
        /// 统一的Destroy函数
        /// </summary>
        public void Destry()
        {
            // Clears the three collections, then runs the dispatcher's Destroy.
            if (Data != null)
            {
                Data.Clear();
            }
            if (mTile != null)
            {
                mTile.Clear();
            }
            if (mCurrentDetailList != null)
            {
                mCurrentDetailList.Clear();
            }
            base.Destroy();
        }

    }

    public class TileInfo
    {
        public TileInfo(string tile, float width, Vector3 position, int style, string icon)
        {
            TileName = tile;
            Width = width;
            Position = position;
            // The int style is cast without a range check. A value outside DetailStyleType matches
            // none of the style tests, so the tile appears neither in GetTileList nor as a current
            // item.
            Style = (DetailStyleType)style;
            Icon = icon;
        }

        public string TileName { get; private set; }
        public float Width { get; private set; }
        public Vector3 Position { get; private set; }
        public DetailStyleType Style { get; private set; }
        public string Icon { get; private set; }
    }

    /// <summary>
    /// 对应Current类型Item的基础数据
    /// </summary>
    public class BuildCurrentDetailsItemCellData
    {
        /// <summary>
        /// One summary item for the current level: icon, caption and the value text already
        /// formatted.
        /// </summary>
        public BuildCurrentDetailsItemCellData(string _icon, string _name, string _vaule)
        {
            Icon = _icon;
            Name = _name;
            CurrentVaule = _vaule;
        }

        public string Icon { get; private set; }

        public string Name { get; private set; }

        public string CurrentVaule { get; private set; }
    }
}
