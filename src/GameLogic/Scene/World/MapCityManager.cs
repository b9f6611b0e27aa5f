using System.Collections.Generic;
using UnityEngine;

namespace Civilization.GameLogic.Scene.World
{
    /// <summary>
    /// The cities and buildings drawn on the world map, one MapCity each, made, shown and
    /// destroyed by their server tile and map building type.
    /// </summary>
    public class MapCityManager
    {
        private TileMap mTileMap;
        private List<MapCity> mCities = new List<MapCity>();

        public MapCityManager(TileMap tileMap)
        {
            mTileMap = tileMap;
        }

        /// <summary>
        /// Draws the building at its level; a building already drawn there is drawn again.
        /// </summary>
        public void CreatCity(ushort x, ushort y, int cityType, ushort subType, MapBuildType buildType, int level, int subRegionID, int styleID)
        {
            MapCity city = MapCity.New(x, y, cityType, subType, buildType, subRegionID, styleID);
            if (city == null)
            {
                return;
            }
            city.onReleased = OnCityReleased;
            city.Init(level);
            city.UpdateDisplayer(x, y);
            if (!mCities.Contains(city))
            {
                mCities.Add(city);
            }
        }

        /// <summary>
        /// A city whose tile has left the view goes back to the free cities, so that the next map
        /// answer draws it anew; a city destroyed here is already off the list.
        /// </summary>
        private void OnCityReleased(MapCity city)
        {
            city.onReleased = null;
            if (mCities.Remove(city))
            {
                city.Destroy();
            }
        }

        public void DeleteBuild(ushort x, ushort y, MapBuildType buildType)
        {
            MapCity city = MapCity.Get(x, y, buildType);
            if (city != null)
            {
                mCities.Remove(city);
                city.Destroy();
            }
        }

        public GameObject GetCityInfoRootObj(ushort x, ushort y, MapBuildType buildType)
        {
            MapCity city = MapCity.Get(x, y, buildType);
            return city != null ? city.GetCityInfoRoot() : null;
        }

        public void Clear()
        {
            List<MapCity> cities = new List<MapCity>(mCities);
            mCities.Clear();
            for (int i = 0; i < cities.Count; i++)
            {
                if (cities[i] != null)
                {
                    cities[i].Destroy();
                }
            }
        }
    }
}
