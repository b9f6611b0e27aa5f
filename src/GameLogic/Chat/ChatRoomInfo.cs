/*
 * Holds one chat room's channel, room id, membership flag and login string.
 */
using UnityEngine;

namespace Civilization.GameLogic.Chat
{
	public class ChatRoomInfo
	{
		public int channel;
		public long roomId;
		public bool isInRoom;
		public string LoginStr = string.Empty;
		public ChatRoomInfo()
		{
		}
	}
}
