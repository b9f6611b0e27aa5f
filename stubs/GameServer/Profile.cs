// Stand-in for the game's server: the lord's own profile, its portrait and frame (see Program.cs).
using System;
using System.Collections.Generic;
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
        // 316's sub-command that puts a frame on the portrait.
        private const int FRAME_USE = 2;
        // The frames of Config/ExtendsXml/HeadFrame.xml and whether each is free to all
        // (ObtainType 0); the others only once the role's head_frame_rec holds them.
        private static readonly Dictionary<int, bool> HeadFrames = new Dictionary<int, bool> { { 1, true }, { 2, false } };

        partial void ServeProfile()
        {
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_SET_PHOTO] = OnSetPhoto;
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_HEAD_FRAME] = OnHeadFrame;
        }

        /// <summary>
        /// The frames the role holds (head_frame_rec: the frame's id), none at first.
        /// </summary>
        partial void ProfileEntering(ServerRole role)
        {
            if (!role.Tables.ContainsKey(RecordNameDefine.RECORDNAME_HEADFRAME))
                role.Tables[RecordNameDefine.RECORDNAME_HEADFRAME] = new ServerTable { Cols = 1 };
        }

        /// <summary>
        /// 316: 2, a frame's id: a frame free to all or one the role holds becomes its
        /// HeadFrameID; others change nothing.
        /// </summary>
        private void OnHeadFrame(GameSession session, VarStore args)
        {
            if (args.GetInt(0) != FRAME_USE)
            {
                Console.WriteLine("GameServer: head frame " + args.GetInt(0) + " not served");
                return;
            }
            int frame = args.GetInt(1);
            bool free;
            if (!HeadFrames.TryGetValue(frame, out free))
                return;
            bool held = session.Role.Tables[RecordNameDefine.RECORDNAME_HEADFRAME].Rows.Exists(r => r.GetInt(0) == frame);
            if (free || held)
                ChangeProp(session, "HeadFrameID", VAR_TYPE.VAR_TYPE_INT, frame);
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
