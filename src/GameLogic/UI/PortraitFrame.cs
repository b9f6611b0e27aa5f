/*
 * Plain data for one general's portrait display: id, levels, troop count, soldier icon, role and
 * alliance names, and a same-role flag.
 */
namespace Civilization.GameLogic.UI
{
    public class PortraitFrame
    {
        public string GeneralId;

        public int Level;

        public int RankLevel;

        public int redRankLevel;

        public int TeamNum;

        public string soilderTypeIcon;
        public string mRoleName;
        public string mAlianceName;
        public bool mIsSameMainRole;
    }
}
