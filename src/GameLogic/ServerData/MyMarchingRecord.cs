using System;
using System.Collections.Generic;
using Civilization.Core.Net;
using Civilization.Core.Var;
using Civilization.GameLogic.Scene.World;
using Civilization.Launch.Define;
using Civilization.Launch.Tools;
using UnityEngine;

namespace Civilization.GameLogic.ServerData
{
    /// <summary>
    /// One march, as a row of "march_rec" or "other_march_rec". The route (points and times) is not
    /// in the row: MarchingRecordService fills it from the route reply.
    /// </summary>
    public class MarchInfo
    {
        /// <summary>
        /// How the march's owner stands to the player.
        /// </summary>
        public enum Relation
        {
            REL_TYPE_SELF = 0,          //自己
            REL_TYPE_GUILD = 1,         //同盟
            REL_TYPE_ALLIANCE = 2,      //友盟
            REL_TYPE_STRANGER = 3,      //陌生人
            REL_TYPE_ENEMY = 4,         //敌人
            REL_TYPE_ALERT_ENEMY = 5,   //来袭的敌人
            REL_TYPE_MINE = 6,          //自己的部队（其他玩家视角）
        }

        public string uniqueId;
        public string playerId;
        public string playerName;
        public string allianceName;
        public Relation relation;
        public MarchType eventType;
        public SubMarchState subMarchState;
        public Vector2 startDataPos;
        public Vector2 endDataPos;
        public long startTime;
        public long endTime;
        public int moveSpeed;
        public string strGeneralConfigID;
        public string strCityUID;
        public long nSoldierNum;
        public GameDefine.SoldierType[] soldierTypes;
        public short marchStyleID;
        public int marchStyleLv;
        public short boatStyle;
        public int boatLv;
        public int pathUniqueId;
        public ArmyStateOnGrid armyStateOnGrid;

        // 路径与经过每个点的时间（由行军查询回包填充）
        public Vector2[] points;
        public List<long> times;

        public int requeryCount;
        public long destroyTimeStamp;
        public FightResultType fightResult;

        /// <summary>
        /// Name of the march's scene object: the march uid.
        /// </summary>
        public string key
        {
            get { return uniqueId; }
        }

        /// <summary>
        /// The end tile packed as one coordinate, the key of the armies-per-tile table.
        /// </summary>
        public UInt32 EndCoord
        {
            get { return MathTools.SpellInt((UInt16)endDataPos.x, (UInt16)endDataPos.y); }
        }

        public string LogData
        {
            get
            {
                return API.StringHelper.StringBuilder("uid:", uniqueId, " player:", playerId, " relation:", relation,
                    " type:", eventType, " sub:", subMarchState, " from:", startDataPos, " to:", endDataPos,
                    " start:", startTime, " end:", endTime);
            }
        }

        /// <summary>
        /// Reads the troop types from a comma-separated list of type numbers, such as "1,0,2".
        /// </summary>
        public void SetSoldierType(string strTypes)
        {
            if (string.IsNullOrEmpty(strTypes))
            {
                soldierTypes = null;
                return;
            }
            string[] arr = strTypes.Split(',');
            List<GameDefine.SoldierType> list = new List<GameDefine.SoldierType>();
            for (int i = 0; i < arr.Length; i++)
            {
                int type;
                if (int.TryParse(arr[i], out type))
                {
                    list.Add((GameDefine.SoldierType)type);
                }
            }
            soldierTypes = list.ToArray();
        }

        /// <summary>
        /// Column order of a march row: uid, player uid, player name, alliance name, relation,
        /// purpose, sub-state, start x, start y, end x, end y, start time, end time, speed, main
        /// general config id, city uid, soldier count, troop types, march style and level, boat
        /// style and level, path id, state on the tile.
        /// </summary>
        public void SetData(VarStore varStore)
        {
            varStore.Position = 0;
            uniqueId = varStore.GetString();
            playerId = varStore.GetString();
            playerName = varStore.GetWideStr();
            allianceName = varStore.GetWideStr();
            relation = (Relation)varStore.GetInt();
            eventType = (MarchType)varStore.GetInt();
            subMarchState = (SubMarchState)varStore.GetInt();
            int startX = varStore.GetInt();
            int startY = varStore.GetInt();
            startDataPos = new Vector2(startX, startY);
            int endX = varStore.GetInt();
            int endY = varStore.GetInt();
            endDataPos = new Vector2(endX, endY);
            startTime = varStore.GetInt64();
            endTime = varStore.GetInt64();
            moveSpeed = varStore.GetInt();
            strGeneralConfigID = varStore.GetString();
            strCityUID = varStore.GetString();
            nSoldierNum = varStore.GetInt64();
            SetSoldierType(varStore.GetString());
            marchStyleID = varStore.GetShort();
            marchStyleLv = varStore.GetInt();
            boatStyle = varStore.GetShort();
            boatLv = varStore.GetInt();
            pathUniqueId = varStore.GetInt();
            armyStateOnGrid = (ArmyStateOnGrid)varStore.GetInt();
        }
    }

    /// <summary>
    /// The player's own marches.
    /// </summary>
    public class MyMarchingRecord : Record<MarchInfo>
    {
        public MyMarchingRecord() : base(Civilization.GameLogic.Define.RecordNameDefine.RECORDNAME_MARCH)
        {
        }

        protected override void ReadItemData(int row, MarchInfo item, VarStore varStore)
        {
            item.SetData(varStore);
        }
    }
}
