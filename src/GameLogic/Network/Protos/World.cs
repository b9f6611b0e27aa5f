using Civilization.GameLogic.Scene.World;

namespace Civilization.GameLogic.Network.Protos
{
    public static class World
    {
        /// <summary>
        /// Bounds of the city kinds that can always be attacked, from CT_YANJUN up to, but not
        /// including, CT_ALLIANCE_PROTOSCENIUM.
        /// </summary>
        public static class CITY_TYPE
        {
            public const CityType CT_YANJUN = (CityType)0;
            public const CityType CT_ALLIANCE_PROTOSCENIUM = (CityType)1;
        }
    }
}
