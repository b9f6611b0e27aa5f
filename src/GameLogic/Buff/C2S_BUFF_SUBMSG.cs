/*
 * Client-to-server buff sub-message ids; the buffer query, numbered 1, is the only one.
 */
using Civilization.GameLogic.Net;

namespace Civilization.GameLogic.Buff
{
    enum C2S_BUFF_SUBMSG
    {
        /// <summary>
        /// CSSubMsgQueryBuffer
        /// </summary>
        CS_SUB_QUERY_BUFFER = 1,
    }
}
