/*
 * Holds one army's display data for the repatriate list. Most fields are public and set by the
 * long constructor, while the status flags, move status and the hurt and tired end times stay
 * private behind read-only accessors. Status combines the packed flag int with those end times,
 * measured against the server clock, into one static status.
 */
using System;
using Civilization.GameLogic.ServerData;
using Civilization.Core.Helpers;
using Civilization.Core.Var;

namespace Civilization.GameLogic.UI
{
    public class RepatriateArmyData
    {
        public string strPlayerName;
        public string strArmyUID;
        public string strGeneralID;
        public int nGeneralLevel;
        public int nStar;
        public int nStage;
        public int nSoldierType;
        public int nSoldier;
        public int nSoldierMax;
        public string strCityUID;
        public string strGroup;
        public int nCharacterSuitID;
        // 静态状态
        private int _Status;
        // 疲劳时间（秒）
        private long _nArmyTiredToTime;
        // 受伤时间（秒）
        private long _nArmyHurtTime;
        // 动态状态
        private int _MoveStatus;

        public RepatriateArmyData()
        {

        }
        /// <summary>
        /// The suit ID is taken before the city UID and group, unlike the field order, and the four
        /// trailing status and time arguments default to -1.
        /// </summary>
        public RepatriateArmyData(string playername, string armyUID, string generalID, int level, int star, int stage, int soldierType, int soldier, int soldierMax, int charactersuitID, string cityUID, string group, int staticStatus = -1, int moveStatus = -1, long armyHurtTime = -1, long armyTiredToTime = -1)
        {
            this.strPlayerName = playername;
            this.strArmyUID = armyUID;
            this.strGeneralID = generalID;
            this.nGeneralLevel = level;
            this.nStar = star;
            this.nStage = stage;
            this.nSoldierType = soldierType;
            this.nCharacterSuitID = charactersuitID;
            this.nSoldier = soldier;
            this.nSoldierMax = soldierMax;
            this.strCityUID = cityUID;
            this.strGroup = group;
            this._Status = staticStatus;
            this._MoveStatus = moveStatus;
            this._nArmyTiredToTime = armyTiredToTime;
            this._nArmyHurtTime = armyHurtTime;
        }

        public long ArmyTiredToTime
        {
            get { return _nArmyTiredToTime; }
        }

        public long ArmyHurtTime
        {
            get { return _nArmyHurtTime; }
        }

        public ARMY_DYNAMIC_STATUS GetMoveStatus()
        {
            // Returns the constructor's move-status int cast to the enum.
            return (ARMY_DYNAMIC_STATUS)_MoveStatus;
        }

        public ARMY_STATIC_STATUS Status
        {
            get
            {
                bool statusPunded = Convert.ToBoolean((_Status >> 0) & 1);
                // Bit 1 marks tired and bit 2 hurt, and each counts only while its end time is
                // after the server timestamp.
                bool statusTired = Convert.ToBoolean((_Status >> 1) & 1) && (_nArmyTiredToTime > API.GameTime.GetServerTimestamp);
                bool statusHurt = Convert.ToBoolean((_Status >> 2) & 1) && (_nArmyHurtTime > API.GameTime.GetServerTimestamp);
                // When both apply, the later end time wins: flags 6, tired ending at 500, hurt at
                // 400 and the server at 300 give TIRED; equal end times give HURT.
                if (statusTired && statusHurt)
                {
                    if (_nArmyTiredToTime > _nArmyHurtTime)
                    {
                        return ARMY_STATIC_STATUS.ARMY_STATIC_STATUS_TIRED;
                    }
                    else
                    {
                        return ARMY_STATIC_STATUS.ARMY_STATIC_STATUS_HURT;
                    }
                }
                else if (statusTired)
                {
                    return ARMY_STATIC_STATUS.ARMY_STATIC_STATUS_TIRED;
                }
                else if (statusHurt)
                {
                    return ARMY_STATIC_STATUS.ARMY_STATIC_STATUS_HURT;
                }
                return ARMY_STATIC_STATUS.ARMY_STATIC_STATUS_NULL;
            }
        }
    }
}
