// Stand-in for the game's server: what its operators send to the players in the game (system
// notice 1, the disconnect notice 28), see ServerWorld.cs.
using Civilization.Core.Var;
using Civilization.GameLogic.Define;

namespace GameServerStandIn
{
    public partial class ServerWorld
    {
        // The kind of system notice an operator's broadcast is (the client's GMCC message).
        private const int NOTICE_OPERATOR_BROADCAST = 7;

        /// <summary>
        /// An operator's broadcast: system notice 1 of kind 7 with the text, to every session that
        /// has a role in the game. Returns how many sessions it went to.
        /// </summary>
        public int Broadcast(string text)
        {
            lock (mLock)
            {
                int sent = 0;
                foreach (GameSession session in mSessions)
                {
                    if (session.Role == null)
                        continue;
                    VarStore notice = VarStore.CreateVarStore();
                    notice.AddInt(NOTICE_OPERATOR_BROADCAST);
                    notice.AddString(text);
                    SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_SYSINFO, notice);
                    sent++;
                }
                return sent;
            }
        }

        /// <summary>
        /// An operator takes a role out of the game: the disconnect notice (28) with its reason (the
        /// client words reason 1 and every other apart) goes to the session that plays the role,
        /// which no longer plays it. False when no session plays it.
        /// </summary>
        public bool Kick(string roleName, int reason)
        {
            lock (mLock)
            {
                GameSession session = mSessions.Find(s => s.Role != null && s.Role.Name == roleName);
                if (session == null)
                    return false;
                VarStore notice = VarStore.CreateVarStore();
                notice.AddInt(reason);
                SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_CONNECT_CLOSE, notice);
                session.Role = null;
                return true;
            }
        }
    }
}
