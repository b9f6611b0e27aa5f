/*
 * Holds one chat message for the chat UI, built from a sender name, raw message text, a timestamp
 * and a comma-separated sender description. Construction runs InitData. InitData first stores the
 * text through the Context setter, which applies marker replacement plus city-name and emoji
 * translation into _context. It then scans the resulting display text for shareable map
 * coordinates and finally unpacks the sender description into profile and guild fields.
 * Display-time properties such as Context, Key, CanTranslate and the translation properties
 * recompute from _context, Channel and strTimer on each read, and Key links the message to its
 * entry in TranslationDataManager.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using Civilization.Lanuch.Serializer;
using Civilization.Launch;
using Civilization.GameLogic.Service;
using Civilization.Launch.Helpers;

namespace Civilization.GameLogic.UI
{
    public class ChatData
    {
        /// <summary>
        /// Exclusive upper bound for shared coordinates in GetSharePoint; a pair is accepted only
        /// when both values are above 0 and below 8192, so 8192,10 and 0,10 are both rejected.
        /// </summary>
        private const int MapSize = 8192;

        /// <summary>
        /// Processed message text: the raw input after marker replacement and city-name and emoji
        /// translation, but before the channel-specific step the Context getter adds. Key and
        /// IsShareTransContent read this field directly rather than the getter.
        /// </summary>
        private string _context;
        /// <summary>
        /// Matched by index with replaceTo, so both arrays must keep the same length and order; the
        /// last four entries are removed from the text entirely.
        /// </summary>
        private static string[] replaceFrom = new string[]
        {
            "\n̿̿",
            "\n̿",
            "\r",
            "\u00A0",
            "\u00A0",
            "EmojiBigAtlas1",
            "EmojiBigAtlas2",
            "AtalsName:",
            "SharePosition_"
        };
        static string[] replaceTo = new string[]
        {
            "\n",
            "\n",
            string.Empty,
            "  ",
            "  ",
            string.Empty,
            string.Empty,
            string.Empty,
            string.Empty
        };

        public static readonly string no_breaking_space = "\u00A0";
        public static readonly string no_breaking_space1 = "\u00A0";

        public int Channel { get; private set; }
        public string Name { get; private set; }
        public string Nobility { get; private set; }
        public int GuildState { get; private set; }
        public string ServerID { get; private set; }
        public string GuildName { get; private set; }
        public string GuildShort { get; private set; }
        public string GuildPosition { get; private set; }
        public string RealGuildPositioName { get; private set; }
        public bool Self { get; private set; }
        public string Context
        {
            get
            {
                // The getter transforms _context again on every read: talent-channel messages get
                // their number,number pairs translated, and every other channel goes through
                // share-content parsing.
                if (Channel == (int)EnumChatChannel.EnumChatSubChannel_Talent)
                {
                    return API.Tools.TranslateCityName(_context, @"(\d+),(\d+)");
                }
                else
                {
                    return API.ChatDataTool.ParseShareChatContent(_context);
                }
            }
            private set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    // Checked on the raw value because the replacement below strips the
                    // SharePosition_ marker, after which it could no longer be detected. RealShare
                    // is only ever set to true here, never cleared.
                    if (value.Contains("SharePosition_"))
                    {
                        RealShare = true;
                    }
                    string contextText = API.StringHelper.Replace(value, replaceFrom, replaceTo);
                    // 翻译城市名
                    contextText = API.UITools.GetCityName(contextText);
                    // 翻译颜文字
                    contextText = API.UITools.GetEmojiText(contextText);

                    _context = contextText;
                }
                else
                    _context = value;
            }
        }

        public string FixedContext { get { return Context; } }

        public bool IsShareTransContent
        {
            get
            {
                return API.ChatDataTool.IsShareTransContent(_context);
            }
        }

        public bool IsBattleReport
        {
            get
            {
                // The battle-report prefix is (char)3 followed by BattleHead_, and the check runs
                // against the processed Context rather than _context.
                var battleKey = API.StringHelper.StringBuilder((char)3, "BattleHead_");
                return Context != null && Context.StartsWith(battleKey);
            }
        }

        public bool CanTranslate
        {
            get
            {
                // Translation is offered only for messages from other players that are neither
                // share content nor battle reports, outside the talent channel, when the launch
                // flags allow internet or GM mode and the middle-east flag is off.
                return (!IsShareTransContent && !IsBattleReport && !Self && 
					Channel != (int)EnumChatChannel.EnumChatSubChannel_Talent 
					&& (LaunchInfo.bInternet || LaunchInfo.bGM)
                    && !LaunchInfo.bMiddleEast);
            }
        }

        public long Timer { get; private set; }
        public string strTimer { get; set; }
        
        public string UID { get; private set; }
        public int Level { get; private set; }
        public int MainCityLevel { get; private set; }
        public int MainCityPosX { get; private set; }
        public int MainCityPosY { get; private set; }
        public int HeadIcon { get; private set; }
        public int HeadFrame { get; private set; }

        public int SharePosX { get; private set; }
        public int SharePosY { get; private set; }
        public bool SharePosition { get; private set; }
        public bool RealShare { get; private set; }

        public string BigAtlsName { get; private set; }

        public bool System { get; private set; }

        public string TranslationContent
        {
            get
            {
                return TranslationDataManager.GetTranslateContent(Key);
            }
        }

        //与本地纠正为一致
        public TranslationDataManager.TranslationState ShowTranslationContent
        {
            get
            {
                var state = TranslationDataManager.GetTranslateState(Key);
                // A success state whose stored content is empty is reported as NotTranslated,
                // matching what can actually be shown.
                if (state == TranslationDataManager.TranslationState.TranslatedSuccess)
                {
                    if (string.IsNullOrEmpty(TranslationContent))
                        return TranslationDataManager.TranslationState.NotTranslated;
                    else
                        return state;
                }
                else
                    return state;
            }
        }

        public string Key
        {
            get
            {
                //将文字等分六份取相同位置的字符串组装起来作为key的一部分
                string segKey = string.Empty;
                if (!string.IsNullOrEmpty(_context))
                {
                    if (_context.Length < 6)
                    {
                        segKey = _context;
                    }
                    else
                    {
                        // Example: a 14-character text gives seg = 2, taking the characters at
                        // indexes 0, 2, 4, 6, 8 and 10; texts shorter than 6 are used whole.
                        var seg = _context.Length / 6;
                        for (var i = 0; i < 6; ++i)
                        {
                            segKey = API.StringHelper.StringBuilder(segKey, _context.Substring(i * seg, 1));
                        }
                    }
                }
                // strTimer is appended but is not set by either constructor, so the key changes if
                // strTimer is assigned after a translation was stored under the earlier key.
                return API.StringHelper.StringBuilder(segKey, strTimer);
            }
        }

        public ChatData(int channel, string name, string context, long time, bool self, string senderdecs)
        {
            LogHelper.Log("ChatItemCell.ChatData Content Val1=", context);
            // Channel is assigned before InitData because GetSharePoint reads the Context getter,
            // which branches on Channel; the other constructor leaves Channel at its default 0.
            Channel = channel;
            InitData(name, context, time, self, senderdecs);
        }

        public ChatData(string name, string context, long time, bool self, string senderdecs)
        {
            InitData(name, context, time, self, senderdecs);
        }

        private void InitData(string name,string context, long time, bool self, string senderdecs)
        {
            Name = name;
			// name must be non-null, since Equals is called on it; System marks messages whose
			// sender equals the localized UIChatSys name.
			this.System = Name.Equals(API.Text.GetUIString("UIChatSys"));
            Timer = time;
            // Context must be set before GetSharePoint, which scans the processed text.
            Context = context;
            Self = self;
            SharePosition = GetSharePoint();
            ResolveSenderDesc(senderdecs);
        }
        public static readonly string Englishpattern = @"\d+,\d+";
        public static readonly string Chinapattern = @"\d+，\d+";
        public static readonly string SpecialPosPattern = @"\d+&\d+";

        /// <summary>
        /// Finds the first coordinate pair in the display text that lies inside the map, trying
        /// ASCII-comma pairs before full-width-comma pairs. Example: in "meet at 0,5 then 120,4500"
        /// the first pair fails the range check, and 120,4500 sets SharePosX 120 and SharePosY 4500
        /// and returns true. SharePosX and SharePosY keep the last parsed values even when false is
        /// returned.
        /// </summary>
        private bool GetSharePoint()
        {
            if (!string.IsNullOrEmpty(Context))
            {
                var shareContext = API.ChatDataTool.ParseShareChatContent(Context);
                var englishMatchCollection = Regex.Matches(shareContext, Englishpattern);
                var chineseMatchCollection = Regex.Matches(shareContext, Chinapattern);
                if (englishMatchCollection != null && englishMatchCollection.Count > 0)
                {
                    foreach (Match item in englishMatchCollection)
                    {
                        if (item != null)
                        {
                            string temp = item.Value;
                            if (!string.IsNullOrEmpty(temp))
                            {
                                temp = temp.Replace("(", string.Empty);
                                temp = temp.Replace(")", string.Empty);
                                string[] positions = API.StringHelper.Split(temp, ',', StringSplitOptions.RemoveEmptyEntries);
                                if (positions.Length == 2)
                                {
                                    SharePosX = API.StringHelper.IntParse(positions[0],0);
                                    SharePosY = API.StringHelper.IntParse(positions[1],0);
                                    if (SharePosX > 0 && SharePosX < MapSize && SharePosY > 0 && SharePosY < MapSize)
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }

                // Full-width comma pairs are considered only after no ASCII pair produced a valid
                // position.
                if (chineseMatchCollection != null && chineseMatchCollection.Count > 0)
                {
                    foreach (Match item in chineseMatchCollection)
                    {
                        if (item != null)
                        {
                            string temp = item.Value;
                            if (!string.IsNullOrEmpty(temp))
                            {
                                temp = temp.Replace("(", string.Empty);
                                temp = temp.Replace(")", string.Empty);
                                string[] positions = API.StringHelper.Split(temp, '，', StringSplitOptions.RemoveEmptyEntries);
                                if (positions.Length == 2)
                                {
                                    SharePosX = API.StringHelper.IntParse(positions[0],0);
                                    SharePosY = API.StringHelper.IntParse(positions[1],0);
                                    if (SharePosX > 0 && SharePosX < MapSize
                                        && SharePosY > 0 && SharePosY < MapSize)
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Unpacks the comma-separated sender description by position: UID, level, main city level,
        /// main city X and Y, guild name, guild short name, guild position, head icon, nobility id,
        /// guild state, server id, head frame. Fields past the end of the list keep their defaults,
        /// and numeric fields use 0 as the parse fallback.
        /// </summary>
        private void ResolveSenderDesc(string senderDesc)
        {
            if (string.IsNullOrEmpty(senderDesc))
                return;

            // StringSplitOptions.None keeps empty fields so later values stay at their fixed
            // indexes; removing empties would shift them.
            var contents = API.StringHelper.Split(senderDesc, ',', StringSplitOptions.None);
            if (contents == null)
                return;

            if (contents.Length > 0)
                UID = contents[0];
            if (contents.Length > 1)
                Level = API.StringHelper.IntParse(contents[1], 0);
            if (contents.Length > 2)
                MainCityLevel = API.StringHelper.IntParse(contents[2], 0);
            if (contents.Length > 3)
                MainCityPosX = API.StringHelper.IntParse(contents[3], 0);
            if (contents.Length > 4)
                MainCityPosY = API.StringHelper.IntParse(contents[4], 0);
            if (contents.Length > 5)
                GuildName = contents[5];
            if (contents.Length > 6)
                GuildShort = contents[6];

            if (contents.Length > 7)
                GuildPosition = contents[7];

            if (contents.Length > 8)
                HeadIcon = API.StringHelper.IntParse(contents[8], 0);

            if (contents.Length > 9)
            {
                // The nobility number is turned into localized text through the NobilityName_ key,
                // so 3 looks up NobilityName_3.
                Nobility = API.Text.GetUIString(API.StringHelper.StringBuilder("NobilityName_", API.StringHelper.IntParse(contents[9], 0)));
            }

            if (contents.Length > 10)
            {
                GuildState = API.StringHelper.IntParse(contents[10], 0);
            }

            if (contents.Length > 11)
            {
                ServerID = contents[11];
            }

            if (contents.Length > 12)
            {
                HeadFrame = API.StringHelper.IntParse(contents[12], 0);
            }

            // Runs after all fields are read because the leader branch depends on GuildState from
            // index 10. GuildPosition is read as id;name;flag and is ignored unless it has exactly
            // three parts.
            if (!string.IsNullOrEmpty(GuildPosition))
            {
                var positions = GuildPosition.Split(new char[] { ';' });
                if (positions.Length == 3)
                {
                    var positionId = API.Tools.IntParse(positions[0], 0);
                    if (positionId == AllianceService.LeaderID)
                    {
                        // For the leader id, a GuildState above 1 selects the PositionID1_Desc_
                        // text for that state, so state 2 reads PositionID1_Desc_2; otherwise the
                        // second part is used as a localization key.
                        if (GuildState > 1)
                        {
                            RealGuildPositioName = API.Text.GetUIString(API.StringHelper.StringBuilder("PositionID1_Desc_", GuildState));
                        }
                        else
                        {
                            RealGuildPositioName = API.Text.GetUIString(positions[1]);
                        }
                    }
                    else
                    {
                        // Other positions show the second part as given, unless the third part
                        // parses to 0. In that case the configured description for the position id
                        // replaces it when the serializer and entry exist, so 5;Envoy;0 shows the
                        // localized description of config id 5.
                        RealGuildPositioName = positions[1];
                        var raw = API.Tools.IntParse(positions[2], 0);
                        if (raw == 0)
                        {
                            var serializer = API.Serial.GetSerializer<PositionConfSerializer>();
                            if (serializer != null)
                            {
                                var conf = serializer.GetPositionConfInfoByID(positionId);
                                if (conf != null)
                                {
                                    RealGuildPositioName = API.Text.GetUIString(conf.Desc);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
