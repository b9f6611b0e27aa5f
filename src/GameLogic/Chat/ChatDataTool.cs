/*
 * ChatDataTool holds chat and mail helpers. It decides whether mail may be sent, based on a
 * configured level and friendship, and it wraps share data in marker strings and later expands
 * that data into localized text. It turns coordinate text into colored links, parses mail
 * attachment JSON into award cells, and decides which chat entries are dropped. Share text flows
 * ParseShareChatContent → ProcessMailContent → CheckContent → GetPosContent, and PositionName
 * resolves id;name;flag arguments through a lazily fetched PositionConfSerializer. That cached
 * serializer is the only instance state: Clear drops it and the next access fetches it again.
 */
using UnityEngine;
using System.Text.RegularExpressions;
using Civilization.Lanuch.Serializer;
using Civilization.Lanuch.SystemText;
using System.Text;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.Xml.Serializer;
using Civilization.GameLogic.UI;
using Civilization.Core.UI;
using UnityEngine.SceneManagement;
using Civilization.Launch;
using System.Collections.Generic;
using LitJson;
using Civilization.Launch.Helpers;

namespace Civilization.GameLogic.Chat
{
    public class ChatDataTool
    {
        //服务器为简写，所以要跟服务器上发送端的解析字符一样，如果想改这里和服务器的解析命中率代码里也要改
        public const string PARSE_HEAD = "┫○ミ";
        /// <summary>
        /// Closes a share segment that PARSE_HEAD opens. ParseShareChatContent splits on this
        /// marker first and then on PARSE_HEAD, so both markers must match what the sending side
        /// writes.
        /// </summary>
        public const string PARSE_END = "Ψж┢";
        /// <summary>
        /// An argument equal to this flag in ProcessMailContent means the next argument holds text
        /// keys to localize instead of text shown as is.
        /// </summary>
        public const string PARSE_CONVERT_ARGU_FLAG = "@";
        /// <summary>
        /// Separates several text keys inside one converted argument; each key is localized and the
        /// results are rejoined with commas.
        /// </summary>
        public const char PARSE_SPLIT_ARGU_FLAG = '|';
        /// <summary>
        /// Joins name parts. CombinedBuildName puts it between parts and ProcessBuildName splits on
        /// it. In ProcessMailContent it takes priority over PARSE_SPLIT_ARGU_FLAG, and the
        /// localized parts are concatenated with no separator.
        /// </summary>
        public const char PARSE_COMBINE_ARGU_FLAG = '∥';



        #region Private Members
        /// <summary>
        /// Cache for mPositionConfSerial; it is null until the first access and again after Clear.
        /// </summary>
        PositionConfSerializer _mPositionConfSerial;

        #region  Serialzier
        PositionConfSerializer mPositionConfSerial
        {
            get
            {
                // A null result is not cached, so the serializer is requested again on each access
                // until one is returned.
                if (_mPositionConfSerial == null)
                {
                    _mPositionConfSerial = API.Serial.GetSerializer<PositionConfSerializer>();
                }
                return _mPositionConfSerial;
            }
        }
        #endregion

        #endregion

        #region 析构函数
        /// <summary>
        /// Runs when the object is collected and only drops the cached serializer reference.
        /// </summary>
        ~ChatDataTool()
        {
            Clear();
        }

        /// <summary>
        /// After this, the next mPositionConfSerial access fetches the serializer anew.
        /// </summary>
        public void Clear()
        {
            _mPositionConfSerial = null;
        }
        #endregion

        #region 发送聊天验证
        /// <summary>
        /// Returns true unless one check fails, and each failure shows a system message first. The
        /// checks are: the friend service or game config serializer is missing, the SendMailLevel
        /// entry is empty, or the role's own level is below that entry while the target UID is not
        /// a friend. Example: SendMailLevel "10", own level 8, target not a friend →
        /// SEND_MAIL_LEVEL is shown and false is returned; the same case with the target as a
        /// friend returns true.
        /// </summary>
        public bool CanSendMail2PersonByUID(string playerUID)
        {
            FriendsDataService service = API.DataService.Get<FriendsDataService>();
            GameConfigSerializer ser = API.Serial.GetSerializer<GameConfigSerializer>();
            if (ser == null || service == null)
            {
                API.CommonUI.ShowSystemText(API.Text.GetSysString("SEND_MAIL_NULL"), SystemType.Text);
                LogHelper.Log("gameCfgSer/fds is null");
                return false;
            }
            string temp = ser.GetGameConfigById("SendMailLevel");//等级限制发送
            if (string.IsNullOrEmpty(temp))
            {
                API.CommonUI.ShowSystemText(API.Text.GetSysString("SEND_MAIL_NULL"), SystemType.Text);
                LogHelper.Log("SendMailLevel from GameConfig is null");
                return false;
            }
            else
            {
                // Being a friend lifts the level limit; a refusal needs both a low level and no
                // friendship.
                int level = API.Tools.IntParse(temp, 0);
                //如果指定玩家的等级＜配置的等级并且不是自己的好友
                if (API.Role.Level < level && !service.ContainsFriendByUID(playerUID))
                {
                    API.CommonUI.ShowSystemText(API.Text.GetUIString("SEND_MAIL_LEVEL"), SystemType.Text);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Same checks as CanSendMail2PersonByUID, but the friend lookup is by player name through
        /// ContainsFriend; keep both methods on the same rule when changing it.
        /// </summary>
        public bool CanSendMail2PersonByName(string playerName)
        {
            FriendsDataService service = API.DataService.Get<FriendsDataService>();
            GameConfigSerializer ser = API.Serial.GetSerializer<GameConfigSerializer>();
            if (ser == null || service == null)
            {
                API.CommonUI.ShowSystemText(API.Text.GetSysString("SEND_MAIL_NULL"), SystemType.Text);
                LogHelper.Log("gameCfgSer/fds is null");
                return false;
            }
            string temp = ser.GetGameConfigById("SendMailLevel");//等级限制发送
            if (string.IsNullOrEmpty(temp))
            {
                API.CommonUI.ShowSystemText(API.Text.GetSysString("SEND_MAIL_NULL"), SystemType.Text);
                LogHelper.Log("SendMailLevel from GameConfig is null");
                return false;
            }
            else
            {
                int level = API.Tools.IntParse(temp, 0);
                //如果指定玩家的等级＜配置的等级并且不是自己的好友
                if (API.Role.Level < level && !service.ContainsFriend(playerName))
                {
                    API.CommonUI.ShowSystemText(API.Text.GetUIString("SEND_MAIL_LEVEL"), SystemType.Text);
                    return false;
                }
            }
            return true;
        }
        #endregion
        #region 分享
        /// <summary>
        /// Joins the arguments with PARSE_COMBINE_ARGU_FLAG between them and none after the last
        /// one. Example: ("A","B","C") gives A∥B∥C. A null or empty array yields an empty string.
        /// </summary>
        public string CombinedBuildName(params string[] strArgu)
        {
            if (strArgu == null)
            {
                return string.Empty;
            }
            string strCombine = string.Empty;
            for (int i = 0; i < strArgu.Length; i++)
            {
                if (i < strArgu.Length - 1)
                {
                    strCombine = API.StringHelper.StringBuilder(strCombine, strArgu[i], PARSE_COMBINE_ARGU_FLAG);
                }
                else
                {
                    strCombine = API.StringHelper.StringBuilder(strCombine, strArgu[i]);
                }
            }
            return strCombine;
        }

        /// <summary>
        /// Turns a combined name into display text. It splits on PARSE_COMBINE_ARGU_FLAG, converts
        /// each part, and joins the results with single spaces.
        /// </summary>
        public string ProcessBuildName(string strBuildName)
        {
            if (string.IsNullOrEmpty(strBuildName))
            {
                return string.Empty;
            }
            string strProcessBuildName = string.Empty;
            string[] strName = strBuildName.Split(PARSE_COMBINE_ARGU_FLAG);
            string strCityName = string.Empty;
            for (int i = 0; i < strName.Length; i++)
            {
                // First tries the part as a city name. If that returns the part unchanged, it
                // tries it as a text key, then as a text key with spaces removed; only when all
                // three attempts return the input does the raw part appear.
                strCityName = API.UITools.GetCityName(strName[i]);
                if (strCityName == strName[i])
                {
                    strCityName = API.Text.GetStringPlus(strName[i]);
                }
                if (strCityName == strName[i])
                {
                    strCityName = API.Text.GetStringPlus(strName[i].Replace(" ", string.Empty));
                }
                strProcessBuildName = API.StringHelper.StringBuilder(strProcessBuildName, strCityName);
                if (i < (strName.Length - 1))
                {
                    strProcessBuildName = API.StringHelper.StringBuilder(strProcessBuildName, " ");
                }
            }
            return strProcessBuildName;
        }

        /// <summary>
        /// 判断该条聊天内容是否是分享转换后的数据
        /// </summary>
        public bool IsShareTransContent(string strContent)
        {
            // True when both markers occur anywhere in the text, in any order, or when the first
            // character has code 3. Null or empty content is false.
            if (!string.IsNullOrEmpty(strContent))
            {
                if ((strContent.Contains(PARSE_HEAD) && strContent.Contains(PARSE_END)) || strContent[0] == '\x03')
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Wraps content in PARSE_HEAD and PARSE_END so IsShareTransContent and
        /// ParseShareChatContent recognize it.
        /// </summary>
        public string CombineShareChatContent(string strContent)
        {
            return API.StringHelper.StringBuilder(PARSE_HEAD, strContent, PARSE_END);
        }

        /// <summary>
        /// Expands every marked segment and keeps the plain text around it; content without both
        /// markers is returned unchanged. Example: "hi HEAD key#a END bye" gives "hi " +
        /// ProcessMailContent("key#a") + " bye".
        /// </summary>
        public string ParseShareChatContent(string strContent)
        {
            if (string.IsNullOrEmpty(strContent))
            {
                return string.Empty;
            }

            string strShareInfo = string.Empty;
            string strTotal = string.Empty;

            if (strContent.Contains(PARSE_HEAD) && strContent.Contains(PARSE_END))
            {
                // Every piece but the last ends where an end marker stood; the last piece is
                // whatever follows the final marker and is appended unchanged after the loop.
                string[] strSubContent = Regex.Split(strContent, PARSE_END);
                string strTemp = string.Empty;
                for (int i = 0; i < strSubContent.Length - 1; ++i)
                {
                    strTemp = strSubContent[i];
                    if (string.IsNullOrEmpty(strTemp))
                    {
                        continue;
                    }
                    strShareInfo = string.Empty;
                    string[] strSubMailContent = Regex.Split(strTemp, PARSE_HEAD);
                    // A piece with no head marker, or with more than one, does not split into
                    // exactly two parts and contributes nothing, not even its plain text.
                    if (strSubMailContent.Length == 2)
                    {
                        if (!string.IsNullOrEmpty(strSubMailContent[0]))
                        {
                            strShareInfo = API.StringHelper.StringBuilder(strShareInfo, strSubMailContent[0]);
                        }
                        // Only the text after the head marker is processed; the plain text before
                        // it is kept as is.
                        strShareInfo = API.StringHelper.StringBuilder(strShareInfo, ProcessMailContent(strSubMailContent[strSubMailContent.Length - 1]));
                    }
                    strTotal = API.StringHelper.StringBuilder(strTotal, strShareInfo);
                }
                //最后一个
                strTotal = API.StringHelper.StringBuilder(strTotal, strSubContent[strSubContent.Length - 1]);
            }
            else
            {
                return strContent;
            }
            return strTotal;
        }

        /// <summary>
        /// 把分享过来的数据进行处理，把建筑的key值换成建筑的名称，把#D#X#P##号.得到的数据是：结绳之地#5#6
        /// </summary>
        public string ProcessMailContent(string strContent, char splitParam = '#')
        {
            // The input is a run of entries separated by '￣'. Each entry is a key, then
            // splitParam, then comma-separated arguments. Each entry becomes the localized text
            // for its key filled with its processed arguments, and the results are concatenated
            // and passed through CheckContent.
            if (string.IsNullOrEmpty(strContent))
            {
                return string.Empty;
            }

            string strProcessContent = string.Empty;
            //￣分割后得到每一个translatedata，每个translatedata来区分#分割后获得key，%分割后获得value
            string[] strContentArray = API.StringHelper.Split(strContent, '￣', System.StringSplitOptions.RemoveEmptyEntries);
            // Content made only of separators gives no entries, so an empty string returns without
            // coordinate linking.
            if (strContentArray == null || strContentArray.Length <= 0)
            {
                return strProcessContent;
            }
            string strCombineData = string.Empty;
            //把建筑的key值换成建筑的名称，把#D#X#P##号.得到的数据是：结绳之地#5#6
            for (int i = 0; i < strContentArray.Length; i++)
            {
                // Removing empty entries lets "key##args" still yield the key and the arguments;
                // anything after a second splitParam is ignored.
                string[] strIdAndArgu = API.StringHelper.Split(strContentArray[i], splitParam, System.StringSplitOptions.RemoveEmptyEntries);
                //得到id和argu
                if (strIdAndArgu.Length > 1 && !string.IsNullOrEmpty(strIdAndArgu[1]))
                {
                    //结绳之地@传送点|卢瓦尔高原@传送点
                    //传送点@卢瓦尔高原然后传送点在乘飞艇前往
                    string[] strArgus = API.StringHelper.Split(strIdAndArgu[1], ',', System.StringSplitOptions.None);
                    //把@后面所跟随的id对应的的多语言字符串进行显示，根据｜参数进行分割，然后对每个字符串进行多语言转化
                    List<string> strArrayResult = new List<string>();
                    // Walks the arguments and consumes two at once at an '@' flag. Other arguments
                    // pass through unchanged, or become a position name when they have three ';'
                    // parts. Example: arguments "@", "k1|k2", "5" give [text(k1) + "," + text(k2),
                    // "5"].
                    for (int j = 0; j < strArgus.Length; j++)
                    {
                        // An '@' that is the last argument has nothing after it, so it falls to
                        // the else branch and is kept as a literal "@".
                        if (strArgus[j] == PARSE_CONVERT_ARGU_FLAG && strArgus.Length > (j + 1))
                        {
                            string[] strConvert = strArgus[j + 1].Split(PARSE_SPLIT_ARGU_FLAG);
                            string[] strCity = strArgus[j + 1].Split(PARSE_COMBINE_ARGU_FLAG);
                            // Parts joined by PARSE_COMBINE_ARGU_FLAG are each localized and
                            // concatenated into one name with no separator.
                            if (strCity != null && strCity.Length > 1)
                            {
                                string strCityName = string.Empty;
                                for (int k = 0; k < strCity.Length; k++)
                                {
                                    if (k > 0)
                                    {
                                        strCityName = API.StringHelper.StringBuilder(strCityName, API.Text.GetStringPlus(strCity[k]));
                                    }
                                    else
                                    {
                                        strCityName = API.Text.GetStringPlus(strCity[k]);
                                    }
                                }
                                strArrayResult.Add(strCityName);
                            }
                            else
                            if (strConvert != null && strConvert.Length > 0)
                            {
                                // Keys separated by PARSE_SPLIT_ARGU_FLAG are localized one by one
                                // and rejoined with commas; a single key is just localized.
                                string strTemp = string.Empty;
                                for (int k = 0; k < strConvert.Length; ++k)
                                {
                                    if (k > 0)
                                    {
                                        strTemp = API.StringHelper.StringBuilder(strTemp, ",", API.Text.GetStringPlus(strConvert[k]));
                                    }
                                    else
                                    {
                                        strTemp = API.Text.GetStringPlus(strConvert[k]);
                                    }
                                }
                                strArrayResult.Add(strTemp);
                            }
                            else
                            {
                                strArrayResult.Add(API.Text.GetStringPlus(strArgus[j + 1]));
                            }
                            // Skips the argument just converted so it is not handled again as a
                            // plain argument.
                            j++;
                        }
                        else
                        {
                            // Three ';'-separated parts mark a position written as id;name;flag,
                            // which PositionName resolves.
                            string[] strPosition = strArgus[j].Split(';');
                            //如果参数数量是3，说明是座标
                            if (strPosition.Length == 3)
                            {
                                strArrayResult.Add(PositionName(strArgus[j]));
                            }
                            else
                            {
                                strArrayResult.Add(strArgus[j]);
                            }
                        }
                    }
                    // The list is copied into an array because GetStringPlus takes the arguments
                    // as an array together with the key.
                    strArgus = new string[strArrayResult.Count];
                    for (int j = 0; j < strArrayResult.Count; ++j)
                    {
                        strArgus[j] = strArrayResult[j];
                    }
                    strCombineData = API.Text.GetStringPlus(strIdAndArgu[0], strArgus);
                }
                else
                {
                    // An entry with no argument part shows only its key's localized text.
                    strCombineData = API.Text.GetStringPlus(strIdAndArgu[0]);
                }
                strProcessContent = API.StringHelper.StringBuilder(strProcessContent, strCombineData);
            }

            // Coordinate linking runs on the fully joined text, so it sees coordinates from the
            // localized text and from the arguments alike.
            strProcessContent = CheckContent(strProcessContent);
            //伤亡表情是#BQ64，带入数值替换的时候会把#B解析成文本，把Q解析成物品查找报错所以换成bq64，然后再进行特殊表情解析
            return strProcessContent.Replace("bqrep", "bq64");
        }

        /// <summary>
        /// 解析邮件的附件信息，转换成附件数据，需要和ItemDate中ItemText方法中SortArea保持一致
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        public List<AwardItemCellData> ParseMailAttachInfo(string json)
        {
            // Builds award cells from an attachment JSON object in two passes. First it adds one
            // cell for each item picture entry whose ID is a key of the object, in the
            // serializer's data order, using the value as the amount. Then it adds one cell for
            // each element of an optional ItemList array, using its Config and Amount fields. Null
            // or empty input, or an object with no members, returns null instead of an empty list.
            DItemPicSer mSer = API.Serial.GetXmlSerializer<DItemPicSer>(string.Empty);
            if (!string.IsNullOrEmpty(json))
            {
                JsonData mAttach = JsonMapper.ToObject(json);
                if (mAttach.Count > 0)
                {
                    List<AwardItemCellData> mDataResult = new List<AwardItemCellData>();
                    DItemPicInfo[] mItemPics = mSer.GetData();
                    for (int i = 0; i < mItemPics.Length; i++)
                    {
                        if (mAttach.ContainsKey(mItemPics[i].ID))
                        {
                            // Amounts are read from the JSON value's text, so numbers and numeric
                            // strings are handled the same way.
                            AwardItemCellData mData = new AwardItemCellData(mItemPics[i].ID, API.StringHelper.IntParse(mAttach[mItemPics[i].ID].ToString(), 0));
                            mDataResult.Add(mData);
                        }
                    }
                    if (mAttach.ContainsKey("ItemList"))
                    {
                        // Re-parsing the serialized ItemList yields a standalone JsonData that is
                        // read as an array of {Config, Amount} objects.
                        JsonData mItemList = JsonMapper.ToObject(mAttach["ItemList"].ToJson());
                        if (mItemList.Count > 0)
                        {
                            for (int i = 0; i < mItemList.Count; i++)
                            {
                                AwardItemCellData mData = new AwardItemCellData(mItemList[i]["Config"].ToString(), API.StringHelper.IntParse(mItemList[i]["Amount"].ToString(), 0));
                                mDataResult.Add(mData);
                            }
                        }
                    }
                    return mDataResult;
                }
            }
            return null;
        }

        /// <summary>
        /// 检测聊天的内容是否包含座标，然后替换坐标
        /// </summary>
        private string CheckContent(string strMailContent)
        {
            // Collects coordinate pairs matched by ChatData's three patterns. The patterns differ
            // in the separator used to split a match: ',' for the first, the full-width '，' for
            // the second and '&' for the third. Round brackets are removed before splitting.
            if (string.IsNullOrEmpty(strMailContent))
            {
                return strMailContent;
            }

            int x = 0;
            int z = 0;
            MatchCollection Englishmatches = Regex.Matches(strMailContent, ChatData.Englishpattern);
            MatchCollection Chinamatches = Regex.Matches(strMailContent, ChatData.Chinapattern);
            MatchCollection SpecialPosMatches = Regex.Matches(strMailContent, ChatData.SpecialPosPattern);
            // Each position is kept once, in first-seen order across the three patterns, so
            // GetPosContent handles it a single time.
            List<Vector2> mListMathes = new List<Vector2>();
            if (Englishmatches != null && Englishmatches.Count > 0)
            {
                foreach (Match m in Englishmatches)
                {
                    if (m != null)
                    {
                        string str = m.Value;
                        if (!string.IsNullOrEmpty(str))
                        {
                            str = str.Replace("(", string.Empty);
                            str = str.Replace(")", string.Empty);
                            string[] strPos = API.StringHelper.Split(str, ',', System.StringSplitOptions.RemoveEmptyEntries);
                            // A match that does not give exactly two numbers after splitting is
                            // skipped.
                            if (strPos.Length == 2)
                            {
                                x = API.StringHelper.IntParse(strPos[0], 0);
                                z = API.StringHelper.IntParse(strPos[1], 0);
                                // Both values must lie strictly between 0 and 8192. Example:
                                // (984,155) passes, while (0,155) and (8192,10) are skipped.
                                if (x > 0 && x < 8192 && z > 0 && z < 8192)
                                {
                                    Vector2 mVector2 = new Vector2(x, z);
                                    if (!mListMathes.Contains(mVector2))
                                    {
                                        mListMathes.Add(mVector2);
                                    }
                                }
                            }
                        }
                    }
                }
            }


            if (Chinamatches != null && Chinamatches.Count > 0)
            {
                foreach (Match m in Chinamatches)
                {
                    if (m != null)
                    {
                        string str = m.Value;
                        if (!string.IsNullOrEmpty(str))
                        {
                            str = str.Replace("(", string.Empty);
                            str = str.Replace(")", string.Empty);
                            // Matches of the second pattern are split on the full-width comma.
                            string[] strPos = API.StringHelper.Split(str, '，', System.StringSplitOptions.RemoveEmptyEntries);
                            if (strPos.Length == 2)
                            {
                                x = API.StringHelper.IntParse(strPos[0], 0);
                                z = API.StringHelper.IntParse(strPos[1], 0);
                                // Same range rule as for the first pattern.
                                if (x > 0 && x < 8192 && z > 0 && z < 8192)
                                {
                                    Vector2 mVector2 = new Vector2(x, z);
                                    if (!mListMathes.Contains(mVector2))
                                    {
                                        mListMathes.Add(mVector2);
                                    }
                                }
                            }
                        }

                    }
                }
            }

            if (SpecialPosMatches != null && SpecialPosMatches.Count > 0)
            {
                foreach (Match m in SpecialPosMatches)
                {
                    if (m != null)
                    {
                        string str = m.Value;
                        if (!string.IsNullOrEmpty(str))
                        {
                            str = str.Replace("(", string.Empty);
                            str = str.Replace(")", string.Empty);
                            // Matches of the third pattern are split on '&'.
                            string[] strPos = API.StringHelper.Split(str, '&', System.StringSplitOptions.RemoveEmptyEntries);
                            if (strPos.Length == 2)
                            {
                                x = API.StringHelper.IntParse(strPos[0], 0);
                                z = API.StringHelper.IntParse(strPos[1], 0);
                                if (x > 0 && x < 8192 && z > 0 && z < 8192)
                                {
                                    Vector2 mVector2 = new Vector2(x, z);
                                    if (!mListMathes.Contains(mVector2))
                                    {
                                        mListMathes.Add(mVector2);
                                    }
                                }
                            }

                        }
                    }
                }
            }

            // With no qualifying position, the array is empty and the text comes back unchanged.
            return GetPosContent(strMailContent, mListMathes.ToArray());
        }

        /// <summary>
        /// 邮件解析中坐标处理 用的是邮件内容中的(984,155)
        /// </summary>
        /// <param name="strMailContent">邮件或聊天内容</param>
        /// <param name="sharePos">邮件或聊天解析出来的数字对</param>
        private string GetPosContent(string strMailContent, Vector2[] sharePos)
        {
            //找内容里面是否有包含原样的(984,155)
            for (int i = 0; i < sharePos.Length; ++i)
            {
                // Builds every textual form a position may take. The first form found, in the
                // order of the if chain below, is replaced at every occurrence, and the remaining
                // forms are not tried for that position.
                string pos = API.StringHelper.StringBuilder("(", sharePos[i].x, ",", sharePos[i].y, ")");
                string posZH = API.StringHelper.StringBuilder("(", sharePos[i].x, "，", sharePos[i].y, ")");
                string posNoBrackets = API.StringHelper.StringBuilder(sharePos[i].x, ",", sharePos[i].y);
                string posNoBracketsZH = API.StringHelper.StringBuilder(sharePos[i].x, "，", sharePos[i].y);
                string posSpecial = API.StringHelper.StringBuilder(sharePos[i].x, "&", sharePos[i].y);
                string posSpecial2 = API.StringHelper.StringBuilder("(", sharePos[i].x, "&", sharePos[i].y, ")");
                string posSpecial3 = API.StringHelper.StringBuilder("(", sharePos[i].x, "&", sharePos[i].y, ")");
                // The forms with a trailing '&' are tried before the plain '&' forms, so the
                // trailing '&' is consumed with the coordinates.
                string posSpecialHuan = API.StringHelper.StringBuilder(sharePos[i].x, "&", sharePos[i].y, "&");
                string posSpecial2Huan = API.StringHelper.StringBuilder("(", sharePos[i].x, "&", sharePos[i].y, ")", "&");
                string posSpecial3Huan = API.StringHelper.StringBuilder("(", sharePos[i].x, "&", sharePos[i].y, ")", "&");
  
                //用URL方法返回文本要替换的内容
                string newContent = API.UITools.Url(posNoBrackets
                    , API.StringHelper.StringBuilder("<color=#72BD6AFF>", pos, "</color>"));
                // Both replacements link to the bare "x,y" text and show the bracketed form in
                // color. This one also puts a comma after the colored text in place of the
                // trailing '&'.
                string newContentHuan = API.UITools.Url(posNoBrackets
                    , API.StringHelper.StringBuilder("<color=#72BD6AFF>", pos, "</color>,"));
                // Bracketed forms are tried before bare ones, so "(984,155)" is replaced as a
                // whole and no brackets are left around a linked 984,155.
                if (strMailContent.Contains(pos))
                {
                    strMailContent = strMailContent.Replace(pos, newContent);
                }
                else if (strMailContent.Contains(posZH))
                {
                    //如果是(984，155)带逗号
                    strMailContent = strMailContent.Replace(posZH, newContent);
                }
                else if (strMailContent.Contains(posNoBrackets))
                {
                    //如果是984,155
                    strMailContent = strMailContent.Replace(posNoBrackets, newContent);
                }
                else if (strMailContent.Contains(posNoBracketsZH))
                {
                    //如果是984，155
                    strMailContent = strMailContent.Replace(posNoBracketsZH, newContent);
                }
                else if (strMailContent.Contains(posSpecialHuan))
                {
                    //如果是984&155&
                    strMailContent = strMailContent.Replace(posSpecialHuan, newContentHuan);
                }
                else if (strMailContent.Contains(posSpecial2Huan))
                {
                    //如果是(984&155)&
                    strMailContent = strMailContent.Replace(posSpecial2Huan, newContentHuan);
                }
                else if (strMailContent.Contains(posSpecial3Huan))
                {
                    //如果是(984&155)&
                    strMailContent = strMailContent.Replace(posSpecial3Huan, newContentHuan);
                }
                else if (strMailContent.Contains(posSpecial))
                {
                    //如果是984&155
                    strMailContent = strMailContent.Replace(posSpecial, newContent);
                }
                else if (strMailContent.Contains(posSpecial2))
                {
                    //如果是(984&155)
                    strMailContent = strMailContent.Replace(posSpecial2, newContent);
                }
                else if (strMailContent.Contains(posSpecial3))
                {
                    //如果是(984&155)
                    strMailContent = strMailContent.Replace(posSpecial3, newContent);
                }
            }
            // Positions are processed in sequence, so a later position searches text that already
            // contains the links for earlier ones.
            return strMailContent;
        }


        /// <summary>
        /// Single-position variant that covers only the comma and full-width comma forms, with and
        /// without brackets, in the same priority order.
        /// </summary>
        private string GetPosContent(string strMailContent, int SharePosX, int SharePosY)
        {
            string pos = API.StringHelper.StringBuilder("(", SharePosX, ",", SharePosY, ")");
            string posZH = API.StringHelper.StringBuilder("(", SharePosX, "，", SharePosY, ")");
            string posNoBrackets = API.StringHelper.StringBuilder(SharePosX, ",", SharePosY);
            string posNoBracketsZH = API.StringHelper.StringBuilder(SharePosX, "，", SharePosY);
            string newContent = API.UITools.Url(posNoBrackets, API.StringHelper.StringBuilder("<color=#72BD6AFF>", pos, "</color>"));
            if (strMailContent.Contains(pos))
            {
                strMailContent = strMailContent.Replace(pos, newContent);
            }
            else if (strMailContent.Contains(posZH))
            { //如果是(984，155)带逗号
                strMailContent = strMailContent.Replace(posZH, newContent);
            }
            else if (strMailContent.Contains(posNoBrackets))
            {  //如果是984,155
                strMailContent = strMailContent.Replace(posNoBrackets, newContent);
            }
            else if (strMailContent.Contains(posNoBracketsZH))
            {  //如果是984，155
                strMailContent = strMailContent.Replace(posNoBracketsZH, newContent);
            }
            return strMailContent;
        }

        /// <summary>
        /// Reads id;name;flag. With flag 0 the name is the UI text of the Desc of the position
        /// config entry for id, and the given name is kept when no entry exists. Any other flag
        /// keeps the given name. Fewer than three parts gives an empty string. Example:
        /// "12;Harbor;1" → "Harbor".
        /// </summary>
        private string PositionName(string strPosition)
        {
            string strName = string.Empty;
            string[] strProPert = strPosition.Split(';');
            if (strProPert.Length > 2)
            {
                int id = API.Tools.IntParse(strProPert[0], 0);
                strName = strProPert[1];
                int sysSend = API.Tools.IntParse(strProPert[2], 0);
                if (sysSend == 0)
                {
                    PositionConfInfo info = mPositionConfSerial.GetPositionConfInfoByID(id);
                    if (info != null)
                    {
                        strName = API.Text.GetUIString(info.Desc);
                    }
                }
            }

            return strName;
        }

        #endregion

        #region 普通聊天

        /// <summary>
        /// 过滤聊天娱乐的数据
        /// </summary>
        /// <param name="array"></param>
        public void FilterChanelChatDataArray(List<ChatData> array)
        {
            // Removes, in place, every entry that FilterChanelChat rejects; walking backwards
            // keeps the indices of unvisited entries valid after RemoveAt.
            if (array == null)
            {
                return;
            }
            for (int i = array.Count - 1; i >= 0; --i)
            {
                if (FilterChanelChat(array[i]))
                {
                    array.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// 过滤娱乐频道
        /// </summary>
        /// <param name="chatData"></param>
        /// <returns></returns>
        public bool FilterChanelChat(ChatData chatData)
        {
            // Returns true to drop the entry, and nothing is dropped while the friend service is
            // not running. With the level limit on, a message is dropped in channels 1, 4 and 5
            // when its sender is someone else below the limit and not a friend, and the sender's
            // guild differs from the role's or both have no guild. Separately, old messages are
            // dropped by the age check below.
            if (chatData == null)
            {
                return false;
            }

            if (!API.DataService.StateRunning<FriendsDataService>())
            {
                return false;
            }
            if (API.Setting.ChatLevelLimitOn)
            {//开关开着
                if (chatData.Name != API.Role.Name)
                {//排除自己
                    if (chatData.Level < API.Setting.ChatLevelLimit)
                    {//限制在设置的等级
                        if (!API.DataService.Get<FriendsDataService>().ContainsFriend(chatData.Name))
                        {//排除好友
                            if (chatData.Channel == 1 || chatData.Channel == 4 || chatData.Channel == 5)
                            {//世界娱乐频道基本类似都过滤
                                if (chatData.GuildName != API.Role.GuildName)
                                {
                                    return true;
                                }
                                else
                                {
                                    // Reached only with equal guild names, so this drops the
                                    // message when both sender and role have no guild; members of
                                    // a shared guild are kept.
                                    if (chatData.GuildName == API.Role.GuildName && string.IsNullOrEmpty(chatData.GuildName))
                                    {  //过滤掉存戳戳但是自己娱乐频道说话的时候也砍掉...
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // When LaunchInfo.bGM is set, the age check is skipped and old messages stay.
            if (!LaunchInfo.bGM)
            {
                // Timer is in milliseconds and becomes seconds for the conversion. Example: a
                // message from day 100 seen on day 104 gives 4 > 3 and is dropped, while one from
                // day 101 is kept.
                System.DateTime mOldTime = API.GameTime.ConvertSecsToServerDataTime(chatData.Timer / 1000);
                if ((API.GameTime.ConvertSecsToServerDataTime(API.GameTime.GetServerTimestamp).DayOfYear - mOldTime.DayOfYear) > 3)
                {
                    return true;
                }
            }


            return false;
        }

        /// <summary>
        /// 过滤邮件聊天
        /// </summary>
        /// <param name="chat"></param>
        /// <returns></returns>
        public bool FilterMailChat(ChatData chat)
        {
            // Applies the same sender rule as FilterChanelChat but to every channel and without
            // the age check. It returns true when the limit is on and the sender is not the role,
            // is below the limit, is not a friend, and does not share a non-empty guild with the
            // role.
            if (chat == null)
            {
                return false;
            }
            if (!API.DataService.StateRunning<FriendsDataService>())
            {
                return false;
            }
            if (chat.Name != API.Role.Name)
            {//排除自己
                if (chat.Level < API.Setting.ChatLevelLimit && API.Setting.ChatLevelLimitOn)
                {
                    if (!API.DataService.Get<FriendsDataService>().ContainsFriend(chat.Name))
                    {//排除好友
                        if (chat.GuildName != API.Role.GuildName)
                        {
                            return true;
                        }
                        else
                        {
                            if (chat.GuildName == API.Role.GuildName && string.IsNullOrEmpty(chat.GuildName))
                            {  //过滤掉存戳戳但是自己娱乐频道说话的时候也砍掉...
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }

        #endregion
    }
}
