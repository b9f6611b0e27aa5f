/*
 * Plain data holder for another player's personal building. PersonalBuildDataService fills it
 * field by field from a server message and stores it keyed by coord.
 */
namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// 其他玩家个人建筑数据
    /// </summary>
    public class OtherPersonalBuildData
    {
        public int coord;
        public int type;
        public ushort subType;
        public string buildName;
        public string allianceName;
        public string allianceshortName;
        public string ownerUID;
        public string ownerName;
        public int buildLv;
        public int showFireEffect;
        public int buildStyle;
        public BuildState buildState;
        public long lBuildFinishTime;
        public long lUpgradeTime;
        public int nBuildCurArmyCount;
        public long lAbandonTime;
        public long lOccupyBeginTime;
        public long lOccupyEndTime;

        public OtherPersonalBuildData()
        {
        }

        /// <summary>
        /// Building state read from the server as an int: 0 is under construction, 1 is finished.
        /// </summary>
        public enum BuildState
        {
            building = 0,
            finished = 1,
        }
    }
}
