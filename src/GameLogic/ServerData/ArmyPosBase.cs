using System;
using Civilization.Core.Var;
using Civilization.GameLogic.Scene.World;
using Civilization.Launch.Tools;

namespace Civilization.GameLogic.ServerData
{
    /// <summary>
    /// An army standing on a world tile: the army, its owner, the tile, what it does there and
    /// since when, and how it is drawn. The rows of "army_pos_rec" and "other_army_pos_rec" start
    /// with these columns; a march that arrives makes one from its MarchInfo.
    /// </summary>
    public class ArmyPosBase
    {
        public string strArmyUID { get; protected set; }
        public string playerId { get; protected set; }
        public string playerName { get; protected set; }
        public string allianceName { get; protected set; }
        public int nPosX { get; protected set; }
        public int nPosY { get; protected set; }
        public ArmyStateOnGrid State { get; protected set; }
        public long lFromTime { get; set; }
        public int iconID { get; protected set; }
        public int frameID { get; protected set; }
        public int marchStyleID { get; protected set; }
        public int boatStyle { get; protected set; }

        public ArmyPosBase()
        {
        }

        /// <summary>
        /// The army of a march that has reached its end tile, standing there from the march's end
        /// time; bBattle marks it as fighting there.
        /// </summary>
        public ArmyPosBase(MarchInfo marchInfo, bool bBattle)
        {
            strArmyUID = marchInfo.uniqueId;
            playerId = marchInfo.playerId;
            playerName = marchInfo.playerName;
            allianceName = marchInfo.allianceName;
            nPosX = (int)marchInfo.endDataPos.x;
            nPosY = (int)marchInfo.endDataPos.y;
            State = bBattle ? ArmyStateOnGrid.GRID_STATUS_BATTLE : marchInfo.armyStateOnGrid;
            lFromTime = marchInfo.endTime;
            marchStyleID = marchInfo.marchStyleID;
            boatStyle = marchInfo.boatStyle;
        }

        /// <summary>
        /// The tile packed as one coordinate, the key of the armies-per-tile table.
        /// </summary>
        public UInt32 Coord
        {
            get { return MathTools.SpellInt((UInt16)nPosX, (UInt16)nPosY); }
        }

        /// <summary>
        /// Columns: army uid, player uid, player name, alliance name, tile x, tile y, state, since
        /// when, portrait, portrait frame, march style, boat style.
        /// </summary>
        protected void ReadBase(VarStore varStore)
        {
            varStore.Position = 0;
            strArmyUID = varStore.GetString();
            playerId = varStore.GetString();
            playerName = varStore.GetWideStr();
            allianceName = varStore.GetWideStr();
            nPosX = varStore.GetInt();
            nPosY = varStore.GetInt();
            State = (ArmyStateOnGrid)varStore.GetInt();
            lFromTime = varStore.GetInt64();
            iconID = varStore.GetInt();
            frameID = varStore.GetInt();
            marchStyleID = varStore.GetInt();
            boatStyle = varStore.GetInt();
        }
    }
}
