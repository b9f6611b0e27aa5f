// Stand-in for the game's server: the lord's own profile, the city's look and name (see Program.cs).
using System;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;

namespace GameServerStandIn
{
    public partial class ServerWorld
    {
        // 557/1006's one sub-command: set the role's portrait.
        private const int SET_PHOTO = 1;
        // The system portraits a role may take (RoleHeadInfo rows of type 0).
        private static readonly int[] SystemPortraits = { 1, 2, 3, 4 };

        partial void ServeProfile()
        {
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_SET_PHOTO] = OnSetPhoto;
        }

        /// <summary>
        /// 557: 1, the portrait's id. A system portrait becomes the role's PhotoID; the answer
        /// (1006: 1, result) says 1 when it did, 0 when the id is none of them.
        /// </summary>
        private void OnSetPhoto(GameSession session, VarStore args)
        {
            if (args.GetInt(0) != SET_PHOTO)
            {
                Console.WriteLine("GameServer: set photo " + args.GetInt(0) + " not served");
                return;
            }
            int head = args.GetInt(1);
            bool known = Array.IndexOf(SystemPortraits, head) >= 0;
            if (known)
                ChangeProp(session, "PhotoID", VAR_TYPE.VAR_TYPE_INT, head);
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt(SET_PHOTO);
            answer.AddInt(known ? 1 : 0);
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_SET_PHOTO, answer);
        }
    }
}
