namespace Civilization.Launch.Define
{
    /// <summary>
    /// Resource paths of the world map's data, textures and prefabs, all under the TileMap folder.
    /// They are empty until InitPath runs, which the start does once the settings are loaded.
    /// </summary>
    public class TileMapResDefine
    {
        public const string Root = "TileMap/";

        /// <summary>
        /// Folder of the map's resource textures; a texture name is appended to it.
        /// </summary>
        public static string TileMapRes = string.Empty;
        public static string TileMapDataPath = string.Empty;
        public static string RegionClassPath = string.Empty;
        public static string RegionClassRegion = string.Empty;
        public static string ResIDMapper = string.Empty;
        public static string SplatsMap = string.Empty;
        public static string HeightMap = string.Empty;
        public static string layer_Fog = string.Empty;
        public static string warfog_mask = string.Empty;
        public static string CityBuilds = string.Empty;
        public static string Fortress = string.Empty;
        public static string CityConfig = string.Empty;
        public static string FortressConfig = string.Empty;

        public static void InitPath()
        {
            TileMapRes = Root + "TileMapRes/";
            TileMapDataPath = Root + "TileMapData";
            RegionClassPath = Root + "RegionClass";
            RegionClassRegion = Root + "RegionClassRegion";
            ResIDMapper = Root + "ResIDMapper";
            SplatsMap = Root + "SplatsMap";
            HeightMap = Root + "HeightMap";
            layer_Fog = Root + "layer_Fog";
            warfog_mask = Root + "warfog_mask";
            CityBuilds = Root + "CityBuilds";
            Fortress = Root + "Fortress";
            CityConfig = Root + "CityConfig";
            FortressConfig = Root + "FortressConfig";
        }
    }
}
