/*
 * Tracks the player's city-war, ruins-battle, treasure-hunt and island-survival state and
 * rebroadcasts a combined status once per second. Create registers two server message handlers and
 * a one-second repeat timer. Start sends four city-war queries and one island query, and their
 * replies are parsed into fields by OnDataHandler and OnIslandSCHandler. On every tick,
 * GetBattleModelStatus checks island state first, then the configured ruins time windows, then
 * treasure-hunt days, and the result is packed with the opponent fields into a
 * RuinsBattleOpenEvent. Other helpers decide whether a region, area or map point is hidden while
 * the island mode is open, and reveal the fog for the current era.
 */
using System;
using System.Collections.Generic;
using Civilization.Core.Helpers;
using Civilization.Core.Timer;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Scene.World;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.Launch.Event;
using UnityEngine;
using static Civilization.GameLogic.Define.ServerMsgDefine;

namespace Civilization.GameLogic.Service {
  #region // class RuinsBattleDataService
  public class RuinsBattleDataService : BaseService {
    #region // enum CS_SUB_MSG_RUINS

    /// <summary>
    /// Sub-message ids for the ruins channel; RequestCancelRedPoint sends the literal 2, which
    /// equals CS_SUB_MSG_CANCEL_REDPOINT.
    /// </summary>
    public enum CS_SUB_MSG_RUINS {
      CS_SUB_MSG_RUINS_QUERY = 1,               // 查询遗迹战功打开界面 收到消息397打开界面
      CS_SUB_MSG_CANCEL_REDPOINT = 2,           // 取消战功唯独红点
      CS_SUB_MSG_OBTAIN_TODAY_TASK_REWARD = 5,  // 获取每日任务奖励
      CS_SUB_MSG_OBTAIN_EXPLOIT_TASK_REWARD = 6 // 获取遗迹战功累计任务奖励
    }

    #endregion

    #region // SC_SUB_MSG_RUINS

    public enum SC_SUB_MSG_RUINS {
      SC_SUB_MSG_RUINS_QUERY = 1, // 查询遗迹战功打开界面
    }

    #endregion

    /// <summary>
    /// Each id is the only int in one outgoing city-war query, and the same id at index 2 of a
    /// reply selects the branch in OnDataHandler.
    /// </summary>
    public enum S2CSW_QUERY {
      S2CSW_QUERY = 0,                // 查询
      S2CSW_QUERY_PLAYER_POINT = 1,   // 查询玩家战功
      S2CSW_QUERY_PLAYER_POINT_2 = 2, // 查询玩家官职
      S2CSW_QUERY_DECL = 3,           // 查询讨伐战功
    }

    #region // enum 遗迹战功战斗界面显示状态

    /// <summary>
    /// Listeners receive only the int value of this enum as the first field of
    /// RuinsBattleOpenEvent, so reordering the members changes what they read.
    /// </summary>
    public enum BATTLE_MODEL_STATUS {
      RUINS_NONE,     // 不显示
      BATTLE,         // 常规攻防
      RUINS_PREPARE,  // 阁楼鏖战（遗迹准备阶段）
      RUINS_BEGIN,    // 阁楼鏖战（遗迹开始）
      RUINS_END,      // 阁楼鏖战（遗迹结束）
      AMERICA_BEGIN,  // 寻宝之途，美洲到访（遗迹开始）
      OCEANIA_BEGIN,  // 寻宝之途，大洋到访（遗迹开始）
      ISLAND_PREPARE, // 空岛准备时间
      ISLAND_ENTER,   // 可以进入空岛
      ISLAND_ENTERED, // 已进空岛
      ISLAND_BEGIN,   // 空岛开始
      ISLAND_EXPIRED, // 空岛过期
      ISLAND_GIVEUP,  // 放弃空岛
      ISLAND_END,     // 空岛结束
    }

    #endregion

    #region // enum CityWar

    /// <summary>
    /// Set by OnDataHandler: query 0 replies switch it to Fight and query 3 replies to
    /// CountryFight; its int value is the second field of each timer event.
    /// </summary>
    public enum CityWar {
      None = 0,   // 正常
      Fight = 1,  // 战斗
      CountryFight = 2, // 国都战
    }

    #endregion

    #region // member

    public CityWar mCityWar;
    public BATTLE_MODEL_STATUS mRuinStatus;

    /// <summary>
    /// Last status int from a query 0 or query 3 reply, where 1 means a war is running;
    /// GetCityWarStatus reads only this field.
    /// </summary>
    private int status;
    /// <summary>
    /// The name, uid and num fields are overwritten only by a reply with status 1; otherwise they
    /// keep their last values and are still sent in every timer event.
    /// </summary>
    private int myUID;
    private int myNum;
    private int otherUID;
    private int otherNum;

    public int PlayerPoint;  //战功积分
    public int ExploitPoint; //个人战功

    private string myName = string.Empty;
    private string otherName = string.Empty;

    /// <summary>
    /// Created in Create, queried in Start, cleared in Stop and destroyed in Destroy; the three
    /// exploit properties read from it.
    /// </summary>
    private ExploitRecord mExploitRecord;

    #endregion

    #region // public method

    /// <summary>
    /// Returns the declared-war exploit value, or 0 when the record does not exist yet (before
    /// Create) or has no entry of that type.
    /// </summary>
    public int DeclWarExploit {
      get {
        if (mExploitRecord != null) {
          ExploitData exploitData = mExploitRecord
            .GetExploitDataByType(ExploitData.ExploitDataType.EXPLOIT_TYPE_DECL_WAR);
          if (exploitData != null) {
            return exploitData.ExploitVal;
          }
        }
        return 0;
      }
    }

    /// <summary>
    /// Same lookup for the ruins exploit type, with 0 as the fallback.
    /// </summary>
    public int RuinsBattleExploit {
      get {
        if (mExploitRecord != null) {
          ExploitData exploitData = mExploitRecord
            .GetExploitDataByType(ExploitData.ExploitDataType.EXPLOIT_TYPE_RUINS);
          if (exploitData != null) {
            return exploitData.ExploitVal;
          }
        }
        return 0;
      }
    }

    /// <summary>
    /// Same lookup for the city-war exploit type, with 0 as the fallback.
    /// </summary>
    public int SCityWarExploit {
      get {
        if (mExploitRecord != null) {
          ExploitData exploitData = mExploitRecord
            .GetExploitDataByType(ExploitData.ExploitDataType.EXPLOIT_TYPE_SCITY_WAR);
          if (exploitData != null) {
            return exploitData.ExploitVal;
          }
        }

        return 0;
      }
    }

    #region // create release start stop method

    public override bool Create() {
      if (base.Create()) {
        // Both handlers must be unregistered with the same delegates in Destroy.
        API.Recived.RegistCustomCallback(ServerMsgDefine.SERVER_CUSTOMMSG_SCITY_WAR, OnDataHandler);
        API.Recived.RegistCustomCallback(ServerMsgDefine.ISLAND_MSG.SERVER_CUSTOMMSG_ISLAND_SERVIVE, OnIslandSCHandler);

        // The timer name is the key that Destroy passes to DestroyTimer, so the two strings must
        // match; the timer calls OnUpdateTimerEvent every 1.0 seconds.
        Helper.Timer.CreateRepeatTimer("RuinsBattleDataService", 1.0f
          , OnUpdateTimerEvent, null);

        mExploitRecord = new ExploitRecord();
        return true;
      }
      return base.Create();
    }

    public override bool Start(VarStore varStore = null) {
      if (base.Start(varStore)) {
        // Each query goes out in its own fresh VarStore holding only the sub-message id; the
        // replies arrive later and are handled in OnDataHandler.
        VarStore vs = VarStore.CreateVarStore();
        vs.AddInt((int)S2CSW_QUERY.S2CSW_QUERY);
        Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_SCITY_WAR, vs);

        vs = VarStore.CreateVarStore();
        vs.AddInt((int)S2CSW_QUERY.S2CSW_QUERY_PLAYER_POINT);
        Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_SCITY_WAR, vs);

        vs = VarStore.CreateVarStore();
        vs.AddInt((int)S2CSW_QUERY.S2CSW_QUERY_PLAYER_POINT_2);
        Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_SCITY_WAR, vs);

        vs = VarStore.CreateVarStore();
        vs.AddInt((int)S2CSW_QUERY.S2CSW_QUERY_DECL);
        Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_SCITY_WAR, vs);

        // Runs after the four city-war queries, so the record is filled again after Stop has
        // cleared it.
        if (mExploitRecord != null) {
          mExploitRecord.QueryData();
        }

        OnQueryIslandState();

        return true;
      }
      return base.Start(varStore);
    }

    public override bool Stop() {
      if (base.Stop()) {
        if (mExploitRecord != null) {
          mExploitRecord.Clear();
        }
        return true;
      }
      return base.Stop();
    }

    public override bool Reset() {
      if (base.Reset()) {
        // Restarting through Stop then Start clears the exploit record and sends every query
        // again.
        Stop();
        Start(null);
        return true;
      }
      return base.Reset();
    }

    public override bool Destroy() {
      if (base.Destroy()) {
        // Removes what Create registered and stops the one-second timer.
        API.Recived.UnRegistCustomCallback(ServerMsgDefine.SERVER_CUSTOMMSG_SCITY_WAR, OnDataHandler);
        API.Recived.UnRegistCustomCallback(ServerMsgDefine.ISLAND_MSG.SERVER_CUSTOMMSG_ISLAND_SERVIVE, OnIslandSCHandler);
        Helper.Timer.DestroyTimer("RuinsBattleDataService");
        if (mExploitRecord != null) {
          mExploitRecord.Destory();
        }
        return true;
      }
      return base.Destroy();
    }

    #endregion

    #endregion

    #region // private method

    #region // land war

    /// <summary>
    /// Changes only when an island query reply arrives; until then it keeps the enum's default
    /// value.
    /// </summary>
    public ISLAND_MSG.IsLandSurviveState mIslandSurviveState { get; private set; }
    public ISLAND_MSG.IsLandSurvivePlayerState mIslandPlayerState { get; private set; }

    private int mIsLandDestroyCity = 0;
    private long mIslandSurviveBeginTime = 0;
    private long mIslandGiveUpTime = 0;

    private void OnQueryIslandState() {
      VarStore vs = VarStore.CreateVarStore();
      vs.AddInt(ClientMsgDefine.ISLAND_MSG.CS_IS_SUB_MSG_QUERY);
      Helper.Net.SendCustom(ClientMsgDefine.ISLAND_MSG.CLIENT_CUSTOMMSG_ISLAND_SURVIVE, vs);
    }

    // SC空岛相关消息
    private void OnIslandSCHandler(VarStore args) {
      // Index 2 holds the sub-message id, and the query reply's fields follow in a fixed order:
      // survive state, player state, an int for mIsLandDestroyCity, then two int64 times.
      int index = 2;
      int subMsg = args.GetInt(index++);
      if (subMsg == ISLAND_MSG.SC_IS_SUB_MSG_QUERY) {    // 查询空岛状态
        mIslandSurviveState = (ISLAND_MSG.IsLandSurviveState)args.GetInt(index++);
        mIslandPlayerState = (ISLAND_MSG.IsLandSurvivePlayerState)args.GetInt(index++);
        mIsLandDestroyCity = args.GetInt(index++);
        mIslandSurviveBeginTime = args.GetInt64(index++);
        mIslandGiveUpTime = args.GetInt64(index++);
      }
    }

    #endregion

    /// <summary>
    /// Reads the sub-message id at index 2. Queries 0 and 3 share one layout: a status, then six
    /// fields only when the status is 1.
    /// </summary>
    private void OnDataHandler(VarStore args) {
      int index = 2;
      int subMsg = args.GetInt(index++);

      if (subMsg == (int)S2CSW_QUERY.S2CSW_QUERY) {
        string myGuildName = string.Empty;
        string otherGuildName = string.Empty;

        status = args.GetInt(index++);
        if (status == 1) {
          myName = args.GetWideStr(index++);
          myUID = args.GetInt(index++);
          myNum = args.GetInt(index++);
          otherName = args.GetWideStr(index++);
          otherUID = args.GetInt(index++);
          otherNum = args.GetInt(index++);

          // A non-1 status on query 0 resets the state only if it is still Fight. For example, an
          // ended query 0 reply does not clear a CountryFight set by query 3.
          mCityWar = CityWar.Fight;
        } else {
          if (mCityWar == CityWar.Fight) {
            mCityWar = CityWar.None;
          }
        }
      } else if (subMsg == (int)S2CSW_QUERY.S2CSW_QUERY_PLAYER_POINT) {
        // Query 1 reply carries a single int.
        PlayerPoint = args.GetInt(index++);
      } else if (subMsg == (int)S2CSW_QUERY.S2CSW_QUERY_PLAYER_POINT_2) {
        // Query 2 reply carries a single int.
        ExploitPoint = args.GetInt(index++);
      } else if (subMsg == (int)S2CSW_QUERY.S2CSW_QUERY_DECL) {
        string myGuildName = string.Empty;
        string otherGuildName = string.Empty;

        status = args.GetInt(index++);
        if (status == 1) {
          myName = args.GetWideStr(index++);
          myUID = args.GetInt(index++);
          myNum = args.GetInt(index++);
          otherName = args.GetWideStr(index++);
          otherUID = args.GetInt(index++);
          otherNum = args.GetInt(index++);

          // Mirrors the query 0 branch; query 3 owns CountryFight and clears it only when that is
          // the current state.
          mCityWar = CityWar.CountryFight;
        } else {
          if (mCityWar == CityWar.CountryFight) {
            mCityWar = CityWar.None;
          }
        }
      }
    }

    private void OnUpdateTimerEvent(VarStore varStore) {
      // stateLeftTime stays 0 when the chosen branch sets no countdown, such as RUINS_END or the
      // treasure-hunt states.
      long stateLeftTime = 0;
      BATTLE_MODEL_STATUS battleStatus =
        (mRuinStatus = GetBattleModelStatus(ref stateLeftTime));
      
      VarStore vs = VarStore.CreateVarStore();
      // Payload order: status, city war, seconds left, my name, uid and num, then the other side's
      // name, uid and num. Listeners must read the fields in this order.
      vs.AddInt((int)mRuinStatus);
      vs.AddInt((int)mCityWar);
      vs.AddInt64(stateLeftTime);
      vs.AddWideStr(myName);
      vs.AddInt(myUID);
      vs.AddInt(myNum);
      vs.AddWideStr(otherName);
      vs.AddInt(otherUID);
      vs.AddInt(otherNum);
      API.Event.Send(EventDefine.RuinsBattleOpenEvent, vs);
    }

    public void RequestCancelRedPoint() {
      VarStore vs = VarStore.CreateVarStore();
      // The literal 2 is the cancel-red-point sub-message.
      vs.AddInt(2);
      Helper.Net.SendCustom(ClientMsgDefine.CLIENT_CUSTOMMSG_RUINS, vs);
    }

    /// <summary>
    /// 城战状态
    /// </summary>
    public CityWar GetCityWarStatus() {
      // Derived only from status, so it returns Fight when the last reply of either query 0 or
      // query 3 had status 1, and never returns CountryFight.
      CityWar cityWarStatus = CityWar.None;

      if (status == 1) {
        cityWarStatus = CityWar.Fight;
      }

      return cityWarStatus;
    }

    /// <summary>
    /// 0：空，1：常规攻防，2：阁楼鏖战遗迹准备阶段，3：阁楼鏖战遗迹开始，4：阁楼鏖战遗迹结束
    /// </summary>
    public BATTLE_MODEL_STATUS GetBattleModelStatus(ref long stateLeftTime) {
      // 空岛状态
      if (API.Role.IslandSurviveState == ISLAND_MSG.IsLandSurvivePlayerState.ISP_DROP) {
        // A dropped player state beats every other state. The time left is the give-up time minus
        // the server time, which goes negative once that moment has passed.
        stateLeftTime = API.Role.IslandSurviveGiveUpTime - API.GameTime.GetServerTimestamp;
        return BATTLE_MODEL_STATUS.ISLAND_GIVEUP;
      }

      // The range test relies on the declared order of IsLandSurviveState. All four cases count
      // down to the island begin time, and a value in the range that matches no case falls through
      // to the ruins checks.
      if (mIslandSurviveState >= ISLAND_MSG.IsLandSurviveState.IS_PREPARE
        && mIslandSurviveState <= ISLAND_MSG.IsLandSurviveState.IS_END) {
        stateLeftTime = mIslandSurviveBeginTime - API.GameTime.GetServerTimestamp;
        switch (mIslandSurviveState) {
        case ISLAND_MSG.IsLandSurviveState.IS_PREPARE: return BATTLE_MODEL_STATUS.ISLAND_PREPARE;
        // When the island is open for entry, the state splits on whether this player has already
        // entered.
        case ISLAND_MSG.IsLandSurviveState.IS_ENTER:
          if (API.Role.IslandSurviveState
            == ISLAND_MSG.IsLandSurvivePlayerState.ISP_ENTER) {
            return BATTLE_MODEL_STATUS.ISLAND_ENTERED;
          }
          return BATTLE_MODEL_STATUS.ISLAND_ENTER;
        case ISLAND_MSG.IsLandSurviveState.IS_BEGIN:
          // Once the island has begun, a player who did not enter sees ISLAND_EXPIRED instead of
          // ISLAND_BEGIN.
          if (API.Role.IslandSurviveState
            != ISLAND_MSG.IsLandSurvivePlayerState.ISP_ENTER) {
            return BATTLE_MODEL_STATUS.ISLAND_EXPIRED;
          }
          return BATTLE_MODEL_STATUS.ISLAND_BEGIN;
        case ISLAND_MSG.IsLandSurviveState.IS_END: return BATTLE_MODEL_STATUS.ISLAND_END;
        }
      }

      // The ruins time window takes priority over treasure-hunt days, and the first result other
      // than RUINS_NONE wins.
      BATTLE_MODEL_STATUS battleStatus = GetRuinsStatus(ref stateLeftTime);
      if (battleStatus != BATTLE_MODEL_STATUS.RUINS_NONE) {
        return battleStatus;
      }

      battleStatus = GetTreasureHuntMode();
      if (battleStatus != BATTLE_MODEL_STATUS.RUINS_NONE) {
        return battleStatus;
      }

      return BATTLE_MODEL_STATUS.RUINS_NONE;
    }

    /// <summary>
    /// 获取阁楼寻宝状态
    /// </summary>
    public BATTLE_MODEL_STATUS GetTreasureHuntMode() {
      // Both config strings are ';'-separated lists of weekday numbers.
      List<int> OceaniaDays = new List<int>(
        API.Tools.ParseIntArray(API.Text.GetGameConfigString("OceaniaBattleTime"), ';'));
      List<int> AmericaDays = new List<int>(
        API.Tools.ParseIntArray(API.Text.GetGameConfigString("AmericaBattleTime"), ';'));

      DateTime time = API.GameTime.GetLocalDataTime;
      // DayOfWeek counts from Sunday as 0, so adding 1 gives Sunday = 1 through Saturday = 7 to
      // match the config numbers.
      int day = (int)time.DayOfWeek + 1;

      // Oceania is checked first, and each mode also needs its remaining count above zero.
      if (OceaniaDays.Contains(day) && API.Role.TTP_Count > 0) {
        return BATTLE_MODEL_STATUS.OCEANIA_BEGIN;
      } else if (AmericaDays.Contains(day) && API.Role.TWW_Count > 0) {
        return BATTLE_MODEL_STATUS.AMERICA_BEGIN;
      }

      return BATTLE_MODEL_STATUS.RUINS_NONE;
    }

    /// <summary>
    /// 获取当前遗迹时间状态
    /// </summary>
    public BATTLE_MODEL_STATUS GetRuinsStatus(ref long stateLeftTime) {
      // An age id of 2 or more uses the daily ruins windows, age 0 uses the end-of-age countdown,
      // and any other age id yields RUINS_NONE.
      BATTLE_MODEL_STATUS battleStatus = BATTLE_MODEL_STATUS.RUINS_NONE;

      WorldTrendDataService worldTrendDataService = API.DataService.Get<WorldTrendDataService>();
      if (worldTrendDataService != null) {
        int curAgeId = (int)worldTrendDataService.CurAgeId;

        if (curAgeId >= 2) {
          DateTime time = API.GameTime.GetLocalDataTime;

          // Seconds since local midnight, compared with the config times converted the same way.
          long localTimeSeconds = time.Hour * 3600 + time.Minute * 60 + time.Second;

          string time4 = API.Text.GetGameConfigString("RuinsBattleTime");
          string[] times = time4.Split(';');

          // The config must hold exactly four HH:mm:ss entries: first start, first end, second
          // start, second end. Any other count returns RUINS_NONE.
          if (times == null || times.Length != 4) {
            return battleStatus;
          }

          long leftTime1Start = this.GetDateTimeStrSeconds(times[0]);
          long leftTime1End = this.GetDateTimeStrSeconds(times[1]);

          // Preparation opens 600 seconds before each start. For example, with a start of 20:00:00
          // (72000), 71500 gives RUINS_PREPARE with 500 left, while 71300 gives RUINS_NONE.
          if (localTimeSeconds < leftTime1Start - 600) {
            battleStatus = BATTLE_MODEL_STATUS.RUINS_NONE;
          } else if (localTimeSeconds < leftTime1Start) {
            battleStatus = BATTLE_MODEL_STATUS.RUINS_PREPARE;
            stateLeftTime = leftTime1Start - localTimeSeconds;
          } else if (localTimeSeconds < leftTime1End) {
            battleStatus = BATTLE_MODEL_STATUS.RUINS_BEGIN;
            stateLeftTime = leftTime1End - localTimeSeconds;
          } else {
            // The second window is checked only after the first has ended, and RUINS_END holds
            // from the second end until midnight.
            long leftTime2Start = this.GetDateTimeStrSeconds(times[2]);
            long leftTime2End = this.GetDateTimeStrSeconds(times[3]);
            if (localTimeSeconds < leftTime2Start - 600) {
              battleStatus = BATTLE_MODEL_STATUS.RUINS_NONE;
            } else if (localTimeSeconds < leftTime2Start) {
              battleStatus = BATTLE_MODEL_STATUS.RUINS_PREPARE;
              stateLeftTime = leftTime2Start - localTimeSeconds;
            } else if (localTimeSeconds < leftTime2End) {
              battleStatus = BATTLE_MODEL_STATUS.RUINS_BEGIN;
              stateLeftTime = leftTime2End - localTimeSeconds;
            } else {
              battleStatus = BATTLE_MODEL_STATUS.RUINS_END;
            }
          }
        } else if (curAgeId == 0) {
          WorldTrendSer worldTrendSer = API.Serial.GetXmlSerializer<WorldTrendSer>(string.Empty);
          // Elapsed seconds since the current age began, measured on server time.
          long diffSeconds = API.GameTime.GetServerTimestamp - worldTrendDataService.CurAgeBeginTime;
          if (worldTrendSer != null) {
            WorldTrendInfoExt worldTrendInfo = worldTrendSer.GetWorldTrendInfo(curAgeId);

            if (worldTrendInfo != null) {
              long leftTime = worldTrendInfo.MaxTime - diffSeconds;
              
              // BATTLE shows only in the last 86400 seconds of the age, while time remains, and
              // for role level 10 or above. For example, MaxTime 604800 with 540000 elapsed leaves
              // 64800, which gives BATTLE.
              if ((leftTime < 86400) && (leftTime > 0) && API.Role.Level >= 10) {
                battleStatus = BATTLE_MODEL_STATUS.BATTLE;
                stateLeftTime = leftTime;
              }
            }
          }
        }
      }

      return battleStatus;
    }

    private long GetDateTimeStrSeconds(string timeStr) {
      long leftTime = 0;

      // ParseExact with the invariant culture accepts only 24-hour HH:mm:ss and throws
      // FormatException for any other text.
      DateTime d1 = DateTime.ParseExact(timeStr, "HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
      leftTime = d1.Hour * 3600 + d1.Minute * 60 + d1.Second;

      return leftTime;
    }

    /// <summary>
    /// 开启当前时代的整块迷雾区域
    /// </summary>
    public void OpenFogWar() {
      // Region ids come from the current era's comma-separated Region string, skipping empty
      // entries. If a service or record is missing, an empty list is still passed to SetRegionFog.
      List<ushort> regionList = new List<ushort>();
      WorldTrendDataService worldTrendDataService = API.DataService.Get<WorldTrendDataService>();
      if (worldTrendDataService != null) {
        int curAgeId = (int)worldTrendDataService.CurAgeId;

        DEraRegionSer eraRegionSer = API.Serial.GetXmlSerializer<DEraRegionSer>(string.Empty);
        if (eraRegionSer != null) {
          DEraRegionInfo eraRegionInfo = eraRegionSer.GetEraRegionInfoByEra(curAgeId);
          if (eraRegionInfo != null) {
            string[] levelArr = eraRegionInfo.Region.Split(new char[] { ',' }, 
              StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < levelArr.Length; ++i) {
              ushort value = (ushort)API.StringHelper.IntParse(levelArr[i], 0);
              regionList.Add(value);
            }
          }
        }
      }

      FogWarService fogWarService = API.DataService.Get<FogWarService>();
      if (fogWarService != null) {
        fogWarService.SetRegionFog(regionList, true);
      }
    }

    #region // 遗迹战功，遗迹地图

    /// <summary>
    /// 判断是否为遗迹世界
    /// </summary>
    /// <param name="regionid">地区id</param>
    /// <returns></returns>
    public bool bRuinsBattle(int regionid) {
      // Returns true if the id appears in the Region list of any era, not only the current one.
      DEraRegionSer eraRegionSer = API.Serial.GetXmlSerializer<DEraRegionSer>(string.Empty);
      if (eraRegionSer != null) {
        List<DEraRegionInfo> eraRegionInfoList = eraRegionSer.GetEraRegionInfo();
        if (eraRegionInfoList != null) {
          for (int i = 0; i < eraRegionInfoList.Count; ++i) {
            string[] levelArr = eraRegionInfoList[i].Region.Split(new char[] { ',' },
              StringSplitOptions.RemoveEmptyEntries);
            for (int j = 0; j < levelArr.Length; ++j) {
              if (API.StringHelper.IntParse(levelArr[j], 0) == regionid) {
                return true;
              }
            }
          }
        }
      }

      return false;
    }

    /// <summary>
    /// 是否需要屏蔽地区信息
    /// </summary>
    public bool InvisibleRegionInfo(int regionID) {
      // Island hiding applies whenever the player's island state is anything other than ISP_CLOSED.
      if (API.Role.IslandSurviveState != ISLAND_MSG.IsLandSurvivePlayerState.ISP_CLOSED) {
        // Only region 5022 is hidden; every other region stays visible.
        return regionID == 5022;
      }

      return false;
    }

    /// <summary>
    /// 屏蔽地图上显示的遗迹交易所等
    /// </summary>
    public bool InvisiblePosInfo(int areaID) {
      // Looks up the area in the first tile map, after guarding against a missing or empty list,
      // and hides it when its parent is region 5022.
      if (API.Role.IslandSurviveState != ISLAND_MSG.IsLandSurvivePlayerState.ISP_CLOSED
          && TileMap.list != null && TileMap.list.Count > 0 && TileMap.list[0] != null) {
        Area parentArea = TileMap.list[0].mapData.GetAreaByIndex((ushort)areaID);
        if (parentArea != null && parentArea.parent == 5022) {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Same parent test for an Area the caller has already resolved; a null area is never hidden.
    /// </summary>
    public bool InvisiblePosInfo(Area area) {
      if (API.Role.IslandSurviveState != ISLAND_MSG.IsLandSurvivePlayerState.ISP_CLOSED
          && area != null && area.parent == 5022) {
        return true;
      }

      return false;
    }

    public bool InvisiblePosInfo(int x, int y) {
      if (API.Role.IslandSurviveState != ISLAND_MSG.IsLandSurvivePlayerState.ISP_CLOSED) {
        // A point is hidden if it lies in the named city or inside the sea quadrilateral.
        return WorldMapManager.Instance.GetRegionCityName2(x, y) == "City-S5-R22" || InvisibleSeaArea(x, y);
      }

      return false;
    }

    public bool InvisibleSeaArea(int x, int y) {
      if (API.Role.IslandSurviveState != ISLAND_MSG.IsLandSurvivePlayerState.ISP_CLOSED) {
        // The four corners are given in order around the quadrilateral, which the cross-product
        // test in IsPointInRectangle requires.
        return IsPointInRectangle(new Vector2(x, y), new Vector2(5216, 3842),
          new Vector2(5432, 4128), new Vector2(5622, 4021), new Vector2(5374, 3686));
      }

      return false;
    }

    /// <summary>
    /// Z component of the 2D cross product; its sign tells which side of a line the second vector
    /// points to.
    /// </summary>
    private float Cross(Vector2 a, Vector2 b) {
      return a.x * b.y - b.x * a.y;
    }

    /// <summary>
    /// The point is inside when it lies strictly between the lines through AB and CD, and between
    /// the lines through DA and BC. A point exactly on an edge makes a product 0 and counts as
    /// outside. For the unit square A(0,0), B(1,0), C(1,1), D(0,1), b1 reduces to py*(1-py) &gt; 0.
    /// </summary>
    private bool IsPointInRectangle(Vector2 p, Vector2 A, Vector2 B, Vector2 C, Vector2 D) {
      Vector2 AB = A - B;
      Vector2 AM = A - p;
      Vector2 CD = C - D;
      Vector2 CM = C - p;
      Vector2 DA = D - A;
      Vector2 DM = D - p;
      Vector2 BC = B - C;
      Vector2 BM = B - p;
      bool b1 = Cross(AB, AM) * Cross(CD, CM) > 0;
      bool b2 = Cross(DA, DM) * Cross(BC, BM) > 0;
      return b1 && b2;
    }

    #endregion

    #endregion
  }
  #endregion
}
