/*
 * Tracks the player's own personal buildings through a server record, and other players' buildings
 * through a dictionary keyed by packed coordinate. Start creates the record if needed, starts a
 * new dictionary and queries the record. It also subscribes to the personal-building server
 * message and to the world map's range query event. Range queries are forwarded to the server
 * unchanged, and replies with sub-message 5 are parsed, merged into the dictionary and
 * rebroadcast. Stop unsubscribes and clears both stores, and Destroy releases them.
 */
using Civilization.Core.Var;
using System.Collections.Generic;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Scene.World;
using Civilization.Launch.Tools;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.Delegate;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.Service
{
    public class PersonalBuildDataService : BaseService
    {
        /// <summary>
        /// Client sub-message codes for personal-building requests; only CS_PSBUILDING_QUERY_SEED
        /// is sent from here.
        /// </summary>
        public const int CS_PSBUILDING_BUILD = 0;         //建造建筑
        public const int CS_PSBUILDING_LEVEL_UP = 1;          //升级
        public const int CS_PSBUILDING_CANCEL_LEVELUP = 2;            //取消升级
        public const int CS_PSBUILDING_DISTORY = 3;          //拆除
        public const int CS_QUERY_OTHER_BUILD_INFO = 5; //查询其他玩家个人建筑信息
        public const int CS_PSBUILDING_CANCEL_DESTORY = 6; //取消拆除
        public const int CS_PSBUILDING_QUERY_SEED = 7;//查询世界奇点信息

        /// <summary>
        /// Server sub-message codes; OnReceivePersonalBuild handles only SC_QUERY_OTHER_BUILD_INFO.
        /// </summary>
        public const int SC_QUERY_OTHER_BUILD_INFO = 5;//查询其他玩家个人建筑列表
        public const int SC_QUERY_SINGU_SEED_INFO = 7;//发送世界奇点信息

        /// <summary>
        /// 个人建筑数据
        /// </summary>
        public PersonalBuildRecord perBuildRecord { get; private set; }

        /// <summary>
        /// 以其它玩家建筑数据的坐标为Key;
        /// </summary>
        public Dictionary<int, OtherPersonalBuildData> otherPerBuildDataDic { get; private set; }

        public PersonalBuildDataService() : base() { }

        public override bool Create()
        {
            if (base.Create())
            {

                return true;
            }
            return false;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                // The record survives Stop and is reused; only Destroy drops it.
                if (perBuildRecord == null)
                {
                    perBuildRecord = new PersonalBuildRecord();
                }
                // Replaced on every Start, so entries from an earlier cycle are not kept.
                otherPerBuildDataDic = new Dictionary<int, OtherPersonalBuildData>();

                if (perBuildRecord != null)
                {
                    perBuildRecord.QueryData();
                }
                API.Recived.RegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_PERSONAL_BUILDING, OnReceivePersonalBuild);
                WorldMapManager.Instance.AddEventListener(WorldMapManager.EVENT_QUERY_RANGE_PERSONAL_BUILD, OnQueryRangOtherPersonalBuildInfo);
                
                return true;
            }
            return false;
        }

        /// <summary>
        /// 查询个人建筑数据
        /// </summary>
        public void QuerySelfPesonalData()
        {
            if (perBuildRecord != null)
            {
                perBuildRecord.QueryData();
            }

        }

        /// <summary>
        /// 查询已有的相应类型建筑数量
        /// </summary>
        /// <param name="type">建筑类型</param>
        /// <returns></returns>
        public int GetBuildCountByPersonalBuildType(DPersonalBuildInfo.PersonalBuildingType type)
        {
            // Counts owned buildings whose config entry has the given building type. Returns 0
            // when the config or the record data is missing.
            int buildCount = 0;
            var cfg = API.Serial.GetXmlSerializer<DPersonalBuildInfoSer>(string.Empty);
            if (cfg != null && perBuildRecord != null && perBuildRecord.Data != null)
            {
                var tmpBuildList = perBuildRecord.Data;
                for (int i = 0; i < tmpBuildList.Count; i++)
                {
                    // Config is looked up per building by its Type id.
                    var tmpbuildinfo = cfg.GetBuildConfig(tmpBuildList[i].Type);
                    if (tmpbuildinfo.BuildingType == type)
                    {
                        buildCount += 1;
                    }
                }
            }
            return buildCount;
        }

        /// <summary>
        /// The player's own personal buildings; empty before the record exists.
        /// </summary>
        public List<PersonalBuildRecordData> GetBuildingsData()
        {
            if (perBuildRecord == null || perBuildRecord.Data == null)
                return new List<PersonalBuildRecordData>();
            return perBuildRecord.Data;
        }

        // 通过坐标查询个人建筑数据
        public PersonalBuildRecordData GetPersonalData(int x, int y)
        {
            if (perBuildRecord == null)
                return null;
            ushort xx = 0;
            ushort yy = 0;
            for (int i = 0; i < perBuildRecord.Data.Count; i++)
            {
                // Coord is stored as one packed value, which SplitShort unpacks into two 16-bit
                // parts compared against x and y. The scan is linear and returns the first match.
                MathTools.SplitShort((uint)perBuildRecord.Data[i].Coord, out xx, out yy);
                if (xx == x && yy == y)
                {
                    return perBuildRecord.Data[i];
                }
            }
            return null;
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                WorldMapManager.Instance.RemoveEventListener(WorldMapManager.EVENT_QUERY_RANGE_PERSONAL_BUILD, OnQueryRangOtherPersonalBuildInfo);
                API.Recived.UnRegistCustomCallback(Define.ServerMsgDefine.SERVER_CUSTOMMSG_PERSONAL_BUILDING, OnReceivePersonalBuild);
                if (perBuildRecord != null)
                {
                    perBuildRecord.Clear();
                }

                if (otherPerBuildDataDic != null)
                    otherPerBuildDataDic.Clear();
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                if (perBuildRecord != null)
                {
                    perBuildRecord.Destory();
                    perBuildRecord = null;
                }

                if (otherPerBuildDataDic != null)
                {
                    otherPerBuildDataDic.Clear();
                    otherPerBuildDataDic = null;
                }
                return true;
            }
            return false;
        }

        public override bool Reset()
        {
            if (base.Reset())
            {
                // Stop then Start subscribes again, queries again and begins with an empty map of
                // other players' buildings.
                Stop();
                Start();
                return true;
            }
            return false;
        }

        #region 查世界奇点信息
        public void QueryWorldSingularitySeed()
        {
            VarStore vars = VarStore.CreateVarStore();
            // The request body is only the sub-message code.
            vars.AddInt(CS_PSBUILDING_QUERY_SEED);
            API.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_PERSONAL_BUILDING, vars);
        }
        #endregion


        #region 查询其他玩家个人建筑信息

        /// <summary>
        /// 接收个人建筑返回的信息
        /// </summary>
        /// <param name="args"></param>
        private void OnReceivePersonalBuild(VarStore args)
        {
            // The first two slots of the message are skipped. The sub-message code sits at index
            // 2, and the payload starts right after it.
            int index = 2;
            //子消息码
            int submsgId = args.GetInt(index++);
            switch (submsgId)
            {
                case SC_QUERY_OTHER_BUILD_INFO:
                    // 接收到其他玩家个人建筑信息
                    OnReceiveOtherBuildInfo(args, index);
                    break;
            }
        }

        private void OnReceiveOtherBuildInfo(VarStore args, int p)
        {
            Dictionary<int, OtherPersonalBuildData> inDic = new Dictionary<int, OtherPersonalBuildData>();

            // Layout: a count, then 18 values per building in the fixed order read below. p
            // advances one slot per field, so the read order must match the server's order.
            int listCount = args.GetInt(p++);
            for (int i = 0; i < listCount; ++i)
            {
                OtherPersonalBuildData otherPersonalBuildData = new OtherPersonalBuildData();
                otherPersonalBuildData.coord = args.GetInt(p++);
                otherPersonalBuildData.type = args.GetInt(p++);
                otherPersonalBuildData.buildName = API.Text.GetUIString(args.GetWideStr(p++));
                otherPersonalBuildData.allianceName = args.GetWideStr(p++);
                otherPersonalBuildData.allianceshortName = args.GetWideStr(p++);
                otherPersonalBuildData.ownerUID = args.GetString(p++);
                otherPersonalBuildData.ownerName = args.GetWideStr(p++);
                otherPersonalBuildData.buildLv = args.GetInt(p++);
                otherPersonalBuildData.showFireEffect = args.GetInt(p++);
                otherPersonalBuildData.buildStyle = args.GetInt(p++);
                otherPersonalBuildData.buildState = (OtherPersonalBuildData.BuildState)args.GetInt(p++);
                otherPersonalBuildData.lBuildFinishTime = args.GetInt64(p++);
                otherPersonalBuildData.lUpgradeTime = args.GetInt64(p++);
                otherPersonalBuildData.nBuildCurArmyCount = args.GetInt(p++);
                otherPersonalBuildData.lAbandonTime = args.GetInt64(p++);
                otherPersonalBuildData.lOccupyBeginTime = args.GetInt64(p++);
                otherPersonalBuildData.lOccupyEndTime = args.GetInt64(p++);
                // subType is read last, even though it is declared third in the class.
                otherPersonalBuildData.subType = (ushort)args.GetInt(p++);

                // Later data for the same coordinate overwrites earlier data, both across messages
                // and within one message.
                if (otherPerBuildDataDic.ContainsKey(otherPersonalBuildData.coord))
                {
                    otherPerBuildDataDic[otherPersonalBuildData.coord] = otherPersonalBuildData;
                }
                else
                {
                    otherPerBuildDataDic.Add(otherPersonalBuildData.coord, otherPersonalBuildData);
                }

                // 发送事件
                // 使用新key容器, 不通知重复的数据
                if (inDic.ContainsKey(otherPersonalBuildData.coord))
                {
                    inDic[otherPersonalBuildData.coord] = otherPersonalBuildData;
                }
                else
                {
                    inDic.Add(otherPersonalBuildData.coord, otherPersonalBuildData);
                }
            }

            // The event carries only this message's buildings, one per coordinate: first the
            // count, then each building as an object.
            VarStore varStore = VarStore.CreateVarStore();
            varStore.AddInt(inDic.Count);
            foreach (var item in inDic)
            {
                varStore.AddObject(item.Value);
            }
            API.Event.Send(EventDefine.Reserved_Message_Define_2, varStore);
        }

        private void OnQueryRangOtherPersonalBuildInfo(BubbleEventBase bEvent)
        {
            // Arguments that are not a BubbleEvent are ignored. The event's data, including
            // whatever sub-message code the world map put in it, is sent as the request body
            // unchanged.
            BubbleEvent be = bEvent as BubbleEvent;
            if (be != null)
            {
                API.Net.SendCustom(Define.ClientMsgDefine.CLIENT_CUSTOMMSG_PERSONAL_BUILDING, be.data);
            }
        }
        #endregion
    }
}
