namespace Civilization.GameLogic.Scene.World
{
    /// <summary>
    /// A tile of the world map as the view reads it.
    /// </summary>
    public class TileObject
    {
        /// <summary>
        /// Bounds of the tile states (TileState) the view compares against.
        /// </summary>
        public static class TileState
        {
            /// <summary>
            /// The first state of a known tile: every state from here on is a tile the server has
            /// sent; GRID_STATUS_UKNOWN stays below it.
            /// </summary>
            public const global::Civilization.GameLogic.Scene.World.TileState NOT_BREAK_ALTAR = global::Civilization.GameLogic.Scene.World.TileState.GRID_STATUS_NULL;
        }
    }
}
