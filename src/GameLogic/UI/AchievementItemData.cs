using Civilization.GameLogic.ServerData;
using Civilization.Lanuch.Serializer;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// One row of the achievement list: the player's achievement record with its config row, and
    /// its place in the configured display order.
    /// </summary>
    public class AchievementItemData
    {
        public AchievementInfo Item;

        public AchievementData Data;

        /// <summary>
        /// Display order; achievements missing from the configured order come after the others.
        /// </summary>
        public int Index = int.MaxValue;

        public AchievementItemData(AchievementInfo item, AchievementData data)
        {
            Item = item;
            Data = data;
        }
    }
}
