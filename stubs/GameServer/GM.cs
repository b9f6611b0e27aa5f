// Stand-in for the game's server: the GM commands of the client's GM tools (custom message 1, its
// text), applied to the role that sends them and answered in system notice 1 of kind 0, see
// ServerWorld.cs.
using System;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;

namespace GameServerStandIn
{
    public partial class ServerWorld
    {
        // The kind of system notice a GM command's answer is (TIPSTYPE_GMINFO_MESSAGE).
        private const int NOTICE_GM_INFO = 0;

        partial void ServeGM()
        {
            mCustoms[NetHelper.CLIENT_CUSTOMMSG_GM] = OnGMCommand;
        }

        /// <summary>
        /// "level N" sets the role's level (1 and up); "additem CONFIG N" puts N of an item into the
        /// role's bag; "era next" moves the world on to its next era. Every command is answered with
        /// what it did, or why it did nothing.
        /// </summary>
        private void OnGMCommand(GameSession session, VarStore args)
        {
            string command = args.GetWideStr(0) ?? string.Empty;
            string[] words = command.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            string answer;
            int amount;
            if (words.Length == 2 && words[0] == "level" && int.TryParse(words[1], out amount) && amount >= 1)
            {
                ChangeProp(session, "Level", VAR_TYPE.VAR_TYPE_INT, amount);
                answer = "Level is now " + amount;
            }
            else if (words.Length == 3 && words[0] == "additem" && int.TryParse(words[2], out amount) && amount >= 1)
            {
                GiveItem(session, words[1], amount);
                answer = words[1] + " +" + amount + " in the bag";
            }
            else if (words.Length == 2 && words[0] == "era" && words[1] == "next")
            {
                AdvanceEra();
                answer = "The world is in era " + TrendEra;
            }
            else
            {
                answer = "unknown command: " + command;
            }
            VarStore notice = VarStore.CreateVarStore();
            notice.AddInt(NOTICE_GM_INFO);
            notice.AddString(string.Empty);
            notice.AddWideStr(answer);
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_SYSINFO, notice);
        }
    }
}
