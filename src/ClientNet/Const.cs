/*
 * Shared numeric limits for client networking: message suffix bytes, message and socket buffer
 * sizes, and an object name length.
 */
namespace ClientNet
{
	public class Const
	{
		public const byte MESSAGE_END_SUFFIX = 238;
		public const byte MESSAGE_MID_SUFFIX = 0;

        public const int MAX_MESSAGE_LENGTH = 1024;
		public const int DEFAULT_SOCKET_BUFFER_SIZE = 1024;

        public const int VALIDATE_LEN_LENGTH = 1024;

        public const int OUTER_OBJNAME_LENGTH = 32;
	}
}
