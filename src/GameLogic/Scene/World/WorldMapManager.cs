namespace Civilization.GameLogic.Scene.World
{
    public class WorldMapManager
    {
        public static WorldMapManager Instance { get; private set; }
    }
}
