/*
 * Plain data holder for a gift's sGiftUid, GiftType and TotalCount.
 */
namespace Civilization.GameLogic.Chat
{
	public class GiftChatData
	{
        public string sGiftUid;

		public int GiftType;

		public int TotalCount;

	}
}
