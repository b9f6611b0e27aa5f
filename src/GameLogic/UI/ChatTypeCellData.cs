using Civilization.GameLogic.Chat;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// One channel of the chat panel's channel list: its toggle index, chat room type, name and,
    /// for area channels, the area's name.
    /// </summary>
    public class ChatTypeCellData
    {
        public int index;
        public ChatTypeData chatTypeData;
        public string strTypeName;
        public string strAreaName;
    }
}
