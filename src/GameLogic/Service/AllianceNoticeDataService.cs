/*
 * Keeps the latest alliance notice about a city from server messages and broadcasts it as a
 * Reserved_Message_Define_17 event. Start registers two custom callbacks. S2C_FRIEND messages
 * whose sub-id is NOTICE_COM_GUILD_NOTCE replace the stored GuildNoticeData. S2C_MAP messages with
 * the same sub-id parse a TileDetailInfo, and when it is for the stored tile and shows lower
 * durability or guard, they update the stored counts and send the event again. Stop removes both
 * callbacks, and nothing in this class clears the stored notice, so it survives a Reset.
 */
using UnityEngine;
using UnityEngine.UI;
using Civilization.Core.Var;
using Civilization.Core.Net;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.UI;
using Civilization.GameLogic.Scene.World;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// 联盟公告服务
    /// </summary>
    public class AllianceNoticeDataService : BaseService
    {

        //协议消息号 -------------------------------------------
        /// <summary>
        /// 服务器至客户端
        /// </summary>
        public enum SCMsg
        {
            /// <summary>
            /// Both handlers compare the int read at position 2 of the message with this value and
            /// ignore any other value.
            /// </summary>
            NOTICE_COM_GUILD_NOTCE = 3,//通知玩家获得联盟公会变迁
        }


        /// <summary>
        /// Notice snapshot built from a VarStore. Its fields are read in a fixed order starting at
        /// a given index, so that order must match the layout of the message.
        /// </summary>
        public class GuildNoticeData
        {
            public int nPosX;
            public int nPosY;

            public CityType cityType;
            public float fdurPercent;
            public float fguardPercent;
            public int nsubCityType;
            public string strNickName;
            public int nCurDur;
            public int nMaxDur;
            public int nCurGuard;
            public int nMaxGuard;

            public long lLastUpdateTime;

            /// <summary>
            /// With a null store every field keeps its default and strNickName stays null.
            /// </summary>
            public GuildNoticeData(VarStore args, int p)
            {
                if (args == null)
                {
                    return;
                }
                nPosX = args.GetInt(p++);
                nPosY = args.GetInt(p++);

                cityType = (CityType)args.GetInt(p++);
                // Percentages arrive as ints scaled by 100, for example 4550 becomes 45.5f.
                fdurPercent = args.GetInt(p++) / 100.0f;
                fguardPercent = args.GetInt(p++) / 100.0f;
                nCurDur = args.GetInt(p++);
                nMaxDur = args.GetInt(p++);
                nCurGuard = args.GetInt(p++);
                nMaxGuard = args.GetInt(p++);

                nsubCityType = args.GetInt(p++);
                string name = args.GetWideStr(p++);
                // Stamped with the local copy of server time when the notice is parsed, not with a
                // time sent in the message.
                lLastUpdateTime = API.GameTime.GetServerTimestamp;
                // For cities other than the big treasure type, a nickname is set only when the
                // name splits on '_' into exactly two parts and the serializer exists. The second
                // part is parsed as a region id, so "a_12" looks up id 12; otherwise strNickName
                // stays null.
                string[] strSplitName = name.Split('_');
                if (cityType==CityType.CONF_CITY_TYPE_BIG_TREASURE)
                {
                    // The treasure name key is "BigTreasure_" plus the sub type, so sub type 2
                    // gives "BigTreasure_2".
                    strNickName = API.Text.GetUIString(API.StringHelper.StringBuilder("BigTreasure_" ,nsubCityType.ToString()));
                }
                else
                {
                    var waserializer = API.Serial.GetSerializer<Civilization.Lanuch.Serializer.WorldAreaSerializer>();
                    if (waserializer!=null&& strSplitName.Length==2)
                    {
                        strNickName = API.Text.GetRegionString(waserializer.GeTrueNameById(API.Tools.IntParse(strSplitName[1])));
                    }
                }
            }
        }

        //-------------------------------
        public GuildNoticeData mGuildNoticeData { get; private set; }

        //-------------------------------
        public AllianceNoticeDataService()
        { }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                API.Recived.RegistCustomCallback(S2CGateMsg.S2C_FRIEND, OnNoticeServerHandler);
                API.Recived.RegistCustomCallback(S2CMapActionMsg.S2C_MAP,OnSceneHandler);
                return true;
            }
            return false;
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                API.Recived.UnRegistCustomCallback(S2CMapActionMsg.S2C_MAP, OnSceneHandler);
                API.Recived.UnRegistCustomCallback(S2CGateMsg.S2C_FRIEND, OnNoticeServerHandler);
                return true;
            }
            return false;
        }

        public override bool Create()
        {
            if (base.Create())
            {
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                return true;
            }
            return false;
        }

        public override bool Reset()
        {
            if (base.Reset())
            {
                Stop();
                Start();
                return true;
            }
            return false;
        }
        //-----------------------------
        /// <summary>
        /// 收到协议回调
        /// </summary>
        /// <param name="args"></param>
        private void OnNoticeServerHandler(VarStore args)
        {
            // Positions 0 and 1 hold the protocol header, the sub-id is at 2, and the notice
            // fields start at 3.
            int p = 2; //协议头
            int nResult = args.GetInt(p++);
            SCMsg eResult = (SCMsg)nResult;
            if (eResult != SCMsg.NOTICE_COM_GUILD_NOTCE)
            {
                return;
            }
            // Each notice replaces the previous one outright, and the event is sent with the new
            // object.
            mGuildNoticeData = new GuildNoticeData(args, p);
            SendNoticeChangeEvent();
        }
        private void SendNoticeChangeEvent()
        {
            VarStore varStore = VarStore.CreateVarStore();
            // The stored object itself is added to the event, so its later field updates go to the
            // same object.
            varStore.AddObject(mGuildNoticeData);
            API.Event.Send(EventDefine.Reserved_Message_Define_17, varStore);
        }

        private void OnSceneHandler(VarStore args)
        {
            int p = 2;
            int nResult = args.GetInt(p++);//结果
            SCMsg eResult = (SCMsg)nResult;

            if (eResult != SCMsg.NOTICE_COM_GUILD_NOTCE)
            {

                return;
            }
            // The index is passed by reference so TileDetailInfo reads on from just after the
            // sub-id.
            OnRecivedTileInfo(ref p, args);
        }
        private void OnRecivedTileInfo(ref int p, VarStore args)
        {
            TileDetailInfo info = new TileDetailInfo(ref args, ref p);
            if (mGuildNoticeData != null && info != null)
            {
                // Only a tile at the stored notice's server coordinates can update it; other tiles
                // are ignored.
                if (mGuildNoticeData.nPosX == info.ServerX &&
                mGuildNoticeData.nPosY == info.ServerY)
                {
                    // Counts are refreshed only when durability or guard has dropped below the
                    // stored value. For example, stored durability 800 with tile value 600 updates
                    // and resends; stored 600 with tile 800 and unchanged guard does nothing.
                    if (mGuildNoticeData.nCurDur > info.nBuildCurValue || mGuildNoticeData.nCurGuard > info.nGuardLeaveCount)
                    {
                        mGuildNoticeData.nCurDur = info.nBuildCurValue;
                        mGuildNoticeData.nMaxDur = info.nBuildTotalValue;
                        mGuildNoticeData.nCurGuard = info.nGuardLeaveCount;
                        mGuildNoticeData.nMaxGuard = info.nDefendersCount;
                        mGuildNoticeData.lLastUpdateTime = API.GameTime.GetServerTimestamp;
                        SendNoticeChangeEvent();
                    }
                }
            }
        }
    }
}
