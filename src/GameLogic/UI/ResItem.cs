namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// One tile found by the resource search: its coordinates, and the owner and alliance names
    /// filled in when the name reply for the tile arrives.
    /// </summary>
    public class ResItem
    {
        public int x;

        public int y;

        public string playerName = string.Empty;

        public string allianceName = string.Empty;

        public ResItem(int x, int y)
        {
            this.x = x;
            this.y = y;
        }
    }
}
