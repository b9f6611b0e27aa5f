/*
 * Base for network results, carrying one arena error code; BattleResult extends it.
 */
using Civilization.GameLogic.ServerData;

namespace Civilization.GameLogic.Model
{
    public class NetData
    {
        public ARENA_ERROR Error_Code;
    }
}
