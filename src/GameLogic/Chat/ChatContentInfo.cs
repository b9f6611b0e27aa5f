/*
 * Snapshots the local role's name, uid, levels, main city position, guild details, head icon,
 * nobility and guild state from API.Role, and joins them into the comma-separated ExtraData
 * string. The constructor takes the first snapshot and UpdateInfo refreshes it. Because the
 * setters are private, only these two change the stored values.
 */
using Civilization.GameLogic.Service;

namespace Civilization.GameLogic.Chat
{

	public class ChatContentInfo
	{
		public ChatContentInfo()
        {
            name = API.Role.Name;
            uid = API.Role.UniqueId;
            level = API.Role.Level;
            mMainCityLevel = API.Role.MainCityLevel;
            mMainCityPosX = API.Role.MainCityPos.x;
            mMainCityPosY = API.Role.MainCityPos.y;
            mGuildName = API.Role.GuildName;
            GuildShort = API.Role.GuildShort;
            mGuildPosition = API.Role.GuildPositionStr;
            HeadIcon = API.Role.RoleIconID;
            Nobility = API.Role.Nobility;
            GuildState = API.Role.GuildState;
        }

        /// <summary>
        /// Copies the same twelve values as the constructor. ExtraData keeps the older values until
        /// this runs.
        /// </summary>
        public void UpdateInfo()
        {
            name = API.Role.Name;
            uid = API.Role.UniqueId;
            level = API.Role.Level;
            mMainCityLevel = API.Role.MainCityLevel;
            mMainCityPosX = API.Role.MainCityPos.x;
            mMainCityPosY = API.Role.MainCityPos.y;
            mGuildName = API.Role.GuildName;
            GuildShort = API.Role.GuildShort;
            mGuildPosition = API.Role.GuildPositionStr;
            HeadIcon = API.Role.RoleIconID;
            Nobility = API.Role.Nobility;
            GuildState = API.Role.GuildState;
        }

        public string name { get; private set; }

        public string uid { get; private set; }

        public int level { get; private set; }

        public int maxFigthVaule { get; private set; }

        public string mGuildName { get; private set; }

        public string GuildShort { get; private set; }

        public string mGuildPosition { get; private set; }

        public int mMainCityPosX { get; private set; }

        public int mMainCityPosY { get; private set; }

        public int mMainCityLevel { get; private set; }
        public int HeadIcon { get; private set; }

        public int Nobility { get; private set; }
        public int GuildState { get; private set; }

        /// <summary>
        /// Values appear in this order: uid, level, mMainCityLevel, mMainCityPosX, mMainCityPosY,
        /// mGuildName, GuildShort, mGuildPosition, HeadIcon, Nobility, GuildState, the last login
        /// server name and API.Role.HeadFrame, with "," between each pair. name is not included.
        /// The last two values are read at each get rather than taken from the snapshot.
        /// </summary>
        public string ExtraData
        {
            get
            {
                return API.StringHelper.StringBuilder(uid, ",", level, ",", mMainCityLevel, ",", mMainCityPosX, ",", mMainCityPosY,
                    ",", mGuildName, ",", GuildShort, ",", mGuildPosition, ",", HeadIcon, ",", Nobility, ",", 
                    GuildState, ",", LoginDataManager.Instance.strLastLoginSvrName, ",", API.Role.HeadFrame);
            }
        }
    }
}
