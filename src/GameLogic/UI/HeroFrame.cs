/*
 * Holds one hero slot's display data (id, slot index and position, levels, ranks, troop counts,
 * experience, soldier type). Swap exchanges all of it with another slot in place.
 */
namespace Civilization.GameLogic.UI
{
    public class HeroFrame
    {
        public string HeroId;
        public int mIndex;
        public int position;

        public int Level;

        public int RankLevel;

        public int redRankLevel;

        public int TeamNumCurrent;

        public int TeamNumMax;

        public string stationName;

        public int Exp;

        public int NewLevel;

        public int mSoldierType;

        /// <summary>
        /// Exchanges all twelve fields between the two objects, so each keeps its identity while
        /// taking the other's contents. Passing the same instance leaves it unchanged. The ref is
        /// never reassigned; both objects are changed through their fields.
        /// </summary>
        public void Swap(ref HeroFrame other)
        {
            var temp = other.HeroId;
            other.HeroId = HeroId;
            HeroId = temp;

            temp = other.stationName;
            other.stationName = stationName;
            stationName = temp;

            // A second temporary is needed because the remaining fields are ints, not strings.
            var temp2 = other.mIndex;
            other.mIndex = mIndex;
            mIndex = temp2;

            temp2 = other.position;
            other.position = position;
            position = temp2;

            temp2 = other.Level;
            other.Level = Level;
            Level = temp2;

            temp2 = other.RankLevel;
            other.RankLevel = RankLevel;
            RankLevel = temp2;

            temp2 = other.redRankLevel;
            other.redRankLevel = redRankLevel;
            redRankLevel = temp2;

            temp2 = other.TeamNumCurrent;
            other.TeamNumCurrent = TeamNumCurrent;
            TeamNumCurrent = temp2;

            temp2 = other.TeamNumMax;
            other.TeamNumMax = TeamNumMax;
            TeamNumMax = temp2;

            temp2 = other.Exp;
            other.Exp = Exp;
            Exp = temp2;

            temp2 = other.NewLevel;
            other.NewLevel = NewLevel;
            NewLevel = temp2;

            temp2 = other.mSoldierType;
            other.mSoldierType = mSoldierType;
            mSoldierType = temp2;
        }

    }
}
