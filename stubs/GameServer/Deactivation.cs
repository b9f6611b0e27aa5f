// Stand-in for the game's server: the deactivation of an account's role (600/30), see ServerWorld.cs.
using Civilization.Core.Var;
using Civilization.GameLogic.Define;

namespace GameServerStandIn
{
    public partial class ServerWorld
    {
        /// <summary>
        /// 600/30: the account id, the account, the role's name, the Apple sign-in's login string
        /// and token, 1. When they name the session's account and role and bring a token, the role
        /// is taken off its account and its province (its cities leave the map), so the account's
        /// next login makes a new role. The answer (500/30): the account id, the role's name, the
        /// server, the account and 1 when done, else 0.
        /// </summary>
        private void OnDeactivate(GameSession session, VarStore args)
        {
            ServerAccount account = session.Account;
            ServerRole role = session.Role;
            bool done = args.GetInt(1) == account.AccountId && args.GetString(2) == account.Name
                && args.GetWideStr(3) == role.Name && !string.IsNullOrEmpty(args.GetString(5))
                && account.Roles.Remove(role);
            if (done && role.Province != null)
                role.Province.Cities.Remove(role);
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt((int)PayShopCallBack.SC_DELETE_ACCOUNT);
            answer.AddInt(account.AccountId);
            answer.AddUTF8Str(role.Name);
            answer.AddInt(SERVER_ID);
            answer.AddString(account.Name);
            answer.AddInt(done ? 1 : 0);
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_PAY, answer);
        }
    }
}
