/*
 * Turns server-pushed system messages into on-screen text, chat lines and broadcasts, and reacts
 * to shutdown, disconnect and background notices. Start registers four network callbacks and Stop
 * removes the same four; Reset runs Stop and then Start. OnRecivedSystemInfo reads a tip type at
 * index 2 and parses the rest of the store in a layout chosen by that type. Trailing parameters
 * are turned into text through GetVarList and then formatted with a resource string. Broadcast
 * styles come from a lazily fetched SystemBroadCastSerializer, which falls back to the
 * "DefaultBroadCast" entry when an ID has no style of its own.
 */
using Civilization.Core.Helpers;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using Civilization.Lanuch.Serializer;
using Civilization.Lanuch.SystemText;
using Civilization.Launch.Event;
using Civilization.GameLogic;
using Civilization.GameLogic.Model;
using Civilization.GameLogic.UI;
using Civilization.Core;
using Civilization.Core.Var;
using Civilization.GameLogic.Net;

namespace Civilization.GameLogic.Service
{
    public class CommonMessageService : BaseService
    {
        SystemBroadCastSerializer _serializer;

        /// <summary>
        /// Fetches the serializer on first use and caches it. If the fetch returns null, it is
        /// tried again on the next access.
        /// </summary>
        SystemBroadCastSerializer serializer
        {
            get
            {
                if (_serializer == null)
                {
                    _serializer = API.Serial.GetSerializer<SystemBroadCastSerializer>();
                }
                return _serializer;
            }
        }

        public int MessagePanelService { get; private set; }

        /// <summary>
        /// 创建方法
        /// </summary>
        /// <returns></returns>
        public override bool Create()
        {
            if (base.Create())
            {
                

                return true;
            }

            return false;
        }

        /// <summary>
        /// 开始
        /// </summary>
        /// <param name="varStore"></param>
        /// <returns></returns>
        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                API.Recived.RegistCustomCallback((int)NetCommand.SC_EVENT_MSG_SYSTEM_INFO, OnRecivedSystemInfo);
                API.Recived.RegistCustomCallback((int)NetCommand.SC_EVENT_MSG_APP_TO_BACKGROUND, OnRecivedBackground);
                API.Recived.RegistCustomCallback((int)NetCommand.SC_SEND_MSG_NOTIFY_CLOSE_DOWN, OnRecivedServerCloseDown);
                API.Recived.RegistCustomCallback((int)NetCommand.SC_EVENT_MSG_DISCONNECT_CLIENT_RESON, OnReciveQuit);

                return true;
            }

            return true;
        }

        /// <summary>
        /// 停止
        /// </summary>
        /// <returns></returns>
        public override bool Stop()
        {
            if (base.Stop())
            {
                API.Recived.UnRegistCustomCallback((int)NetCommand.SC_EVENT_MSG_SYSTEM_INFO, OnRecivedSystemInfo);
                API.Recived.UnRegistCustomCallback((int)NetCommand.SC_EVENT_MSG_APP_TO_BACKGROUND, OnRecivedBackground);
                API.Recived.UnRegistCustomCallback((int)NetCommand.SC_SEND_MSG_NOTIFY_CLOSE_DOWN, OnRecivedServerCloseDown);
                API.Recived.UnRegistCustomCallback((int)NetCommand.SC_EVENT_MSG_DISCONNECT_CLIENT_RESON, OnReciveQuit);

                return true;
            }

            return false;
        }

        /// <summary>
        /// 销毁
        /// </summary>
        /// <returns></returns>
        public override bool Destroy()
        {
            if (base.Destroy())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 重置
        /// </summary>
        /// <returns></returns>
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

        private void OnRecivedServerCloseDown(VarStore args)
        {
            // Closes the game connection first, then tells the player with a single OK box that
            // has no callback.
            API.Connect.ConnectGame.Close();

            API.CommonUI.ShowMsgBox(
              API.Text.GetSysString("ServerCloseDown"), //服务器关闭
              MessageBoxType.OK);
        }

        private void OnReciveQuit(VarStore args)
        {
            // The connection is closed before the reason is read. Both message boxes send the
            // player back to login when OK is pressed.
            API.Connect.ConnectGame.Close();

            int position = 2;

            // A reason of 1 selects one text, and every other value selects the other.
            int reson = args.GetInt(position++);
            if (reson == 1)
            {
                API.CommonUI.ShowMsgBox(
                    API.Text.GetSysString("ErrorCode55011"),
                    MessageBoxType.OK,
                    (var) =>
                    {
                        API.Setting.BackToLogin();
                    });
            }
            else
            {
                API.CommonUI.ShowMsgBox(
                  API.Text.GetSysString("ErrorCode55012"),
                  MessageBoxType.OK,
                  (var) =>
                  {
                      API.Setting.BackToLogin();
                  });
            }
        }

        void OnRecivedBackground(VarStore args)
        {
            // Only the connection's check timer is stopped. The connection itself is not closed
            // here.
            API.Connect.ConnectGame.StopCheckTimer();
        }

        private void OnRecivedSystemInfo(VarStore args)
        {
            int position = 2;

            // Every layout starts with the tip type at index 2, after which position points at
            // index 3.
            TIPSTYPE tipType = (TIPSTYPE)args.GetInt(position++);

            string resID = string.Empty;
            switch (tipType)
            {
                case TIPSTYPE.TIPSTYPE_GMINFO_MESSAGE:
                    {
                        // This case reads its text from the fixed index 4 and does not use
                        // position.
                        string infos = args.GetWideStr(4);
                        VarStore store = VarStore.CreateVarStore();
                        store.AddString(infos);
                        API.Event.Send(EventDefine.GM_Command, store);
                    }
                    break;
                case TIPSTYPE.TIPSTYPE_SYSFUNCTION_PROMPT_MESSAGE_MAIL_FORMAT:
                    {
                        // Layout: a timestamp at 3, then the mail-format text at 4, which is
                        // processed with '#' as its separator.
                        long time = args.GetInt64(position++);
                        //邮件格式
                        string mailcontent = API.ChatDataTool.ProcessMailContent(args.GetWideStr(position++), '#');
                   
                        API.CommonUI.ShowSystemText(mailcontent, SystemType.Text, true);
                    }
                    break;
                case TIPSTYPE.TIPSTYPE_SYSFUNCTION_PROMPT_MESSAGE:
                    {
                        // Layout: the resource ID at 3, then every remaining entry is a format
                        // argument.
                        resID = args.GetString(position++);

                        // The shared datas list is cleared first, so arguments from an earlier
                        // message do not carry over.
                        datas.Clear();
                        // Each remaining entry goes through GetVarList and then ProcessBuildName.
                        // For example, a store of 6 entries gives arguments from indexes 4 and 5
                        // for the resource string's two slots.
                        while (position < args.GetCount())
                        {
                            datas.Add(API.ChatDataTool.ProcessBuildName(GetVarList(args, position)));
                            position++;
                        }

                        string result = API.Text.GetStringPlus(resID, datas.ToArray());
                        API.CommonUI.ShowSystemText(result, SystemType.Text, true);
                    }
                    break;
                case TIPSTYPE.TIPSTYPE_SYSFUNCTION_SYS_CHAT_MESSAGE:
                    {
                        resID = args.GetString(position++);
                        // The chat variant has a timestamp at 4, so its arguments start at 5. The
                        // timestamp is passed along with the system chat line.
                        long time = args.GetInt64(position++);

                        datas.Clear();
                        while (position < args.GetCount())
                        {
                            datas.Add(API.ChatDataTool.ProcessBuildName(GetVarList(args, position)));
                            position++;
                        }

                        string result = API.Text.GetStringPlus(resID, datas.ToArray());
                        API.Chat.AddSystemChat(result, time);
                    }
                    break;
                case TIPSTYPE.TIPSTYPE_SYSFUNCTION_SYS_CHAT_MESSAGE_MAIL_FORMAT:
                    {
                        long time = args.GetInt64(position++);
                        //邮件格式
                        string mailcontent = API.ChatDataTool.ProcessMailContent(args.GetWideStr(position++), '#');

                        API.Chat.AddSystemChat(mailcontent, time);
                    }
                    break;
                case TIPSTYPE.TIPSTYPE_NORMAL_CHAT_MESSAGE:
                    {
                        resID = args.GetString(position++);
                    }
                    break;
                case TIPSTYPE.TIPSTYPE_TRUMPET_CHAT_MESSAGE:
                    {
                        resID = args.GetString(position++);
                    }
                    break;
                case TIPSTYPE.TIPSTYPE_EVENT_BROAD_MESSAGE_MAIL_FORMAT:
                    {
                        long time = args.GetInt64(position++);
                        //sys string id
                        string sysString = args.GetWideStr(position++);
                        // The first '#'-separated token of the wide string selects the broadcast
                        // style. If there are no tokens, resID stays empty.
                        string[] tokens = API.StringHelper.Split(sysString, '#', System.StringSplitOptions.RemoveEmptyEntries);
                        resID = string.Empty;
                        if (tokens != null && tokens.Length > 0)
                        {
                            resID = tokens[0];
                        }
                        //邮件格式
                        string mailcontent = API.ChatDataTool.ProcessMailContent(args.GetWideStr(position++), '#');
                        // Uses the "DefaultBroadCast" style when this ID has none of its own.
                        SystemBroadCastInfo broadCastInfo = serializer.GetSystemBroadCastInfo(resID);
                        if (broadCastInfo == null)
                        {
                            broadCastInfo = serializer.GetSystemBroadCastInfo("DefaultBroadCast");
                        }

                        API.CommonUI.PlayBroadCast(mailcontent, broadCastInfo);
                    }
                    break;
                case TIPSTYPE.TIPSTYPE_EVENT_BROAD_MESSAGE:
                    {
                        resID = args.GetString(position++);
                        // This case fills a local list instead of the shared field, and its
                        // arguments start at index 4.
                        List<object> datas = new List<object>();
                       
                        datas.Clear();
                        while (position < args.GetCount())
                        {
                            datas.Add(API.ChatDataTool.ProcessBuildName(GetVarList(args, position)));
                            position++;
                        }

                        string resString = API.Text.GetStringPlus(resID, datas.ToArray());
                        GameConfigSerializer gameConfigSerializer = API.Serial.GetSerializer<GameConfigSerializer>();
                        if (gameConfigSerializer != null)
                        {
                            // FilterBroadCast is a comma-separated list of ID fragments. A resID
                            // that contains any of these fragments is limited by its formatted
                            // text.
                            string filterConfig = gameConfigSerializer.GetGameConfigById("FilterBroadCast");
                            if (!string.IsNullOrEmpty(filterConfig))
                            {
                                string[] tokens = filterConfig.Split(',');
                                for (int i = 0; i < tokens.Length; i++)
                                {
                                    if (resID.Contains(tokens[i]))
                                    {
                                        // If the same formatted text is still held in
                                        // repeatStatement, the broadcast is dropped and the method
                                        // returns.
                                        if (Helper.repeatStatement.Contains(resString))
                                        {
                                            return;
                                        }

                                        // Otherwise, the text is recorded for
                                        // FilterBroadCastDuration seconds, or 0 if the value
                                        // cannot be parsed. Because of the break, only the first
                                        // matching fragment applies.
                                        float duration = API.Tools.FloatParse(gameConfigSerializer.GetGameConfigById("FilterBroadCastDuration"), 0f);

                                        Helper.repeatStatement.InsertStatement(resString, duration);
                                        break;
                                    }
                                }
                            }

                        }

                        //此处要加入坐标解析转 城市

                        Regex regex = new Regex(@"\((\d+),(\d+)\)");
                        // Finds the first "(x,y)" pair of decimal numbers in the text. For
                        // example, "(120,45)" gives x 120 and y 45.
                        System.Text.RegularExpressions.Match match = regex.Match(resString);
                        if (match.Success == true)
                        {
                            if (match.Groups.Count > 2)
                            {
                                int x = API.StringHelper.IntParse(match.Groups[1].Value, 0);//后面的数值
                                int y = API.StringHelper.IntParse(match.Groups[2].Value, 0);//后面的数值

                                //tileMapView xy
                                if (TileMap.list != null && TileMap.list.Count > 0)
                                {
                                    // The pair is mapped to an area through the first tile map's
                                    // data. Without a tile map, the text is left as it is.
                                    ushort rid = TileMap.list[0].mapData.GetAreaAt(x, y, true);
                                    //计算是那座城市
                                    Area area = TileMap.list[0].mapData.GetAreaByIndex(rid);
                                    string result = string.Empty;
                                    if (area != null)
                                    {
                                        int key = area.parent;
                                        // Area parent keys from 1001 to 10029 are read as
                                        // city*1000+region. Any other key leaves the text
                                        // unchanged.
                                        if (key >= 1001 && key < 10030)
                                        {
                                            // For example, key 3012 gives cityId 3 and regionId
                                            // 12, so the lookup token is "City-S3-R12".
                                            int cityId = key / 1000;//城市
                                            int regionId = key % 1000;//区域

                                            string tokens = API.StringHelper.StringBuilder("City-S", cityId
                                                , "-R", regionId);//UI_MAP_REGION_01 - R X 区域id   UI_MAP_CITY_01 - S X 区域id
                                            result = API.Text.GetRegionString(tokens);

                                            string tokenResult = API.StringHelper.StringBuilder("(", result, ":", x, ",", y, ")");
                                            // Replace changes every identical occurrence of the
                                            // matched pair into a form like "(name:120,45)". Pairs
                                            // with other numbers keep their raw form.
                                            resString = resString.Replace(match.Value, tokenResult);
                                        }
                                    }

                                }

                            }
                        }

                        SystemBroadCastInfo broadCastInfo = serializer.GetSystemBroadCastInfo(resID);
                        if (broadCastInfo == null)
                        {
                            broadCastInfo = serializer.GetSystemBroadCastInfo("DefaultBroadCast");
                        }
                  
                        API.CommonUI.PlayBroadCast(resString, broadCastInfo);
                    }
                    break;
                case TIPSTYPE.TIPSTYPE_GMCC_MESSAGE:
                    {
                        string pPostData = args.GetString(position++);
                        // Empty post data shows nothing. Otherwise, the text is resolved in place
                        // for the current language version and then played.
                        if (!string.IsNullOrEmpty(pPostData))
                        {
                            API.StringHelper.ResolveMoreLanguage(Civilization.Launch.Language.Language.LanguageVersion, ref pPostData);
                            string CMCCBroadCast = API.Text.GetGameConfigString(Define.GameConfigDefine.CMCCBroadCast);
                            // The style comes from the CMCCBroadCast game config value rather than
                            // from the resource ID used by the other broadcasts.
                            SystemBroadCastInfo broadCastInfo = serializer.GetGMCCBroadCastInfo("CMCCBroadCast", CMCCBroadCast);
                            API.CommonUI.PlayBroadCast(pPostData, broadCastInfo);
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Converts one store entry to text according to its stored type, so numbers, strings, IDs
        /// and objects can all serve as format arguments. A bool gives "true" or "false", and an
        /// unlisted type gives an empty string.
        /// </summary>
        private string GetVarList(VarStore store, int index)
        {
            IVar var = store.GetVar(index);

            switch (var.GetVarType())
            {
                case VAR_TYPE.VAR_TYPE_BOOL:
                    return store.GetBool(index) ? "true" : "false";
                case VAR_TYPE.VAR_TYPE_INT:
                    return store.GetInt(index).ToString();
                case VAR_TYPE.VAR_TYPE_INT64:
                    return store.GetInt64(index).ToString();
                case VAR_TYPE.VAR_TYPE_FLOAT:
                    // The parameterless ToString uses the current culture, so the decimal
                    // separator follows the device's settings.
                    return store.GetFloat(index).ToString();
                case VAR_TYPE.VAR_TYPE_DOUBLE:
                    return store.GetDouble(index).ToString();
                case VAR_TYPE.VAR_TYPE_STRING:
                    return store.GetString(index).ToString();
                case VAR_TYPE.VAR_TYPE_WIDESTR:
                    return store.GetWideStr(index).ToString();
                case VAR_TYPE.VAR_TYPE_UNITYID:
                    return store.GetUniqueID(index).ToString();
                case VAR_TYPE.VAR_TYPE_OBJECT:
                    return store.GetObject(index).ToString();
                case VAR_TYPE.VAR_TYPE_BYTES:
                    return store.GetBytes(index).ToString();
                case VAR_TYPE.VAR_TYPE_BYTE:
                    return store.GetByte(index).ToString();
                case VAR_TYPE.VAR_TYPE_SHORT:
                    return store.GetShort(index).ToString();
                case VAR_TYPE.VAR_TYPE_UOBJ:
                    return store.GetUObject(index).ToString();
                case VAR_TYPE.VAR_TYPE_VECTOR3:
                    return store.GetVector3(index).ToString();
                case VAR_TYPE.VAR_TYPE_DELEGATE:
                    return store.GetDelegate(index).ToString();
                default:
                    return string.Empty;
            }
        }


        /// <summary>
        /// Tip types read at index 2. Each mail-format variant is its plain type plus 100: 1
        /// becomes 101, 3 becomes 103 and 8 becomes 108. Types 2 and 4 have no case in the switch
        /// and are ignored.
        /// </summary>
        private enum TIPSTYPE
        {
            TIPSTYPE_GMINFO_MESSAGE=0,
            TIPSTYPE_SYSFUNCTION_PROMPT_MESSAGE=1,
            TIPSTYPE_SYSFUNCTION_CACHE_MESSAGE = 2,
            TIPSTYPE_EVENT_BROAD_MESSAGE = 3,
            TIPSTYPE_SHOW_WINDOW_MESSAGE = 4,
            TIPSTYPE_NORMAL_CHAT_MESSAGE=5,
            TIPSTYPE_TRUMPET_CHAT_MESSAGE=6,
            TIPSTYPE_GMCC_MESSAGE=7,
            TIPSTYPE_SYSFUNCTION_SYS_CHAT_MESSAGE = 8,
            TIPSTYPE_SYSFUNCTION_PROMPT_MESSAGE_MAIL_FORMAT = 101,
            TIPSTYPE_EVENT_BROAD_MESSAGE_MAIL_FORMAT = 103,
            TIPSTYPE_SYSFUNCTION_SYS_CHAT_MESSAGE_MAIL_FORMAT = 108,
        }

        /// <summary>
        /// Scratch list for format arguments. The prompt and system-chat cases share it and clear
        /// it before each use, so nothing is kept from one message to the next.
        /// </summary>
        List<object> datas = new List<object>();
    }
}
