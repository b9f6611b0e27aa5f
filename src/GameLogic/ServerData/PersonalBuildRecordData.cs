using Civilization.Core.Var;

namespace Civilization.GameLogic.ServerData
{
    /// <summary>
    /// One personal building of "PersonalBuildingRec": its table type, packed tile and world tile
    /// type, name, level, state and style, the times of its stages, its garrison and the road point
    /// at its centre.
    /// </summary>
    public class PersonalBuildRecordData
    {
        public int Type { get; private set; }
        public long Coord { get; private set; }
        public int ResType { get; private set; }
        public string BuildName { get; private set; }
        public int BuildLevel { get; private set; }
        public int BuildState { get; private set; }
        public int BuildingStyle { get; private set; }
        public long lAbandonTime { get; private set; }
        public long lOccupyBeginTime { get; private set; }
        public long lOccupyEndTime { get; private set; }
        public long lBuildFinishTime { get; private set; }
        public long lUpgradeTime { get; private set; }
        public int nBuildCurArmyCount { get; private set; }
        public int nBuildMaxArmyCount { get; private set; }
        public ushort CenterRoadPoints { get; private set; }

        public int Level
        {
            get { return BuildLevel; }
        }

        /// <summary>
        /// The tile's x, the high half of Coord.
        /// </summary>
        public ushort BuildPosX
        {
            get { return (ushort)((Coord >> 16) & 0xFFFF); }
        }

        /// <summary>
        /// The tile's y, the low half of Coord.
        /// </summary>
        public ushort BuildPosY
        {
            get { return (ushort)(Coord & 0xFFFF); }
        }

        public void SetDate(VarStore varStore)
        {
            varStore.Position = 0;
            Type = varStore.GetInt();
            Coord = varStore.GetInt64();
            ResType = varStore.GetInt();
            BuildName = varStore.GetWideStr();
            BuildLevel = varStore.GetInt();
            BuildState = varStore.GetInt();
            BuildingStyle = varStore.GetInt();
            lAbandonTime = varStore.GetInt64();
            lOccupyBeginTime = varStore.GetInt64();
            lOccupyEndTime = varStore.GetInt64();
            lBuildFinishTime = varStore.GetInt64();
            lUpgradeTime = varStore.GetInt64();
            nBuildCurArmyCount = varStore.GetInt();
            nBuildMaxArmyCount = varStore.GetInt();
            CenterRoadPoints = (ushort)varStore.GetShort();
        }
    }
}
