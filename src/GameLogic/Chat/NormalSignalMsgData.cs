/*
 * Carries one chat message's room, channel, sender name and description, text and time string,
 * each string starting out empty rather than null.
 */
namespace Civilization.GameLogic.Chat
{
	public class NormalSignalMsgData
	{
		public long roomId;
		public int channelId;
		public string senderName = string.Empty;
		public string senderDesc = string.Empty;
		public string sendContent = string.Empty;
		public string timeStr = string.Empty;

    public NormalSignalMsgData()
		{
		}
	}
}
