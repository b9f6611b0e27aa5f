/*
 * Server-to-client buff sub-message ids: the query reply is 1 and buff update pushes are 2.
 */
using Civilization.GameLogic.Net;

namespace Civilization.GameLogic.Buff
{
    enum S2C_BUFF_SUBMSG
    {
        /// <summary>
        /// SCSubMsgQueryBuffer
        /// </summary>
        SC_SUB_QUERY_BUFFER = 1,
        ON_UPDATE_BUFF = 2, //更新buff
    }
}
