// Stand-in for the game's server: the shop and welfare messages (see Program.cs).
using System;
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Model;

namespace GameServerStandIn
{
    public partial class ServerWorld
    {
        // The first top-up gift (WelfareType.FirstCharge) and its reward row in LoginReward.
        public const int FIRST_CHARGE_TYPE = 6;
        public const int FIRST_CHARGE_REWARD = 1;

        partial void ServeShop()
        {
            // 128's welfare sub-commands (CS_CUSTOM_FUN); the seven-day ones are Tasks.cs's.
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_LOGIN_REWARD] = OnWelfare;
        }

        /// <summary>
        /// True once one of the role's orders is paid. Orders stay unpaid: no billing service
        /// confirms them here.
        /// </summary>
        public static bool HasPaid(ServerRole role)
        {
            return role.Orders.Exists(o => o.Paid);
        }

        /// <summary>
        /// 128, welfare: the gifts' data (first top-up, growth fund and the two investment
        /// plans), a gift's claim, and the week, month and growth pack lists. Answered on 223
        /// with the sub-command first.
        /// </summary>
        private void OnWelfare(GameSession session, VarStore args)
        {
            ServerRole role = session.Role;
            int sub = args.GetInt(0);
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt(sub);
            switch ((CS_CUSTOM_FUN)sub)
            {
                case CS_CUSTOM_FUN.CS_CUSTOM_FIRSTCHARGE_REWARD_DATA:
                    answer.AddInt(HasPaid(role) ? 1 : 0);
                    answer.AddInt(0);
                    answer.AddInt(0);
                    answer.AddInt(0);
                    answer.AddInt(FIRST_CHARGE_REWARD);
                    answer.AddInt((int)FirstChargeState(role));
                    answer.AddInt(0);
                    answer.AddInt(0);
                    break;
                case CS_CUSTOM_FUN.CS_CUSTOM_FIRSTCHARGE_GET_AWARD:
                    int id = args.GetInt(1);
                    bool given = id == FIRST_CHARGE_REWARD && FirstChargeState(role) == GetAwardState.ACT_AWARD_STATE_CAN;
                    if (given)
                        role.FirstChargeClaimed = true;
                    answer.AddInt(FIRST_CHARGE_TYPE);
                    answer.AddInt(id);
                    answer.AddInt(given ? 1 : 0);
                    answer.AddInt((int)FirstChargeState(role));
                    break;
                case CS_CUSTOM_FUN.CS_CUSTOM_WEEK_AWARD_:
                case CS_CUSTOM_FUN.CS_CUSTOM_MONTH_AWARD_:
                case CS_CUSTOM_FUN.CS_CUSTOM_SUPER_WELFARE_DATA:
                    // No pack is on sale: an empty list.
                    answer.AddInt(0);
                    break;
                default:
                    Console.WriteLine("GameServer: login reward " + sub + " not served");
                    return;
            }
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_LOGIN_REWARD, answer);
        }

        private static GetAwardState FirstChargeState(ServerRole role)
        {
            if (role.FirstChargeClaimed)
                return GetAwardState.ACT_AWARD_STATE_GOT;
            return HasPaid(role) ? GetAwardState.ACT_AWARD_STATE_CAN : GetAwardState.ACT_AWARD_STATE_CANNOT;
        }
    }

    public partial class ServerRole
    {
        // The first top-up gift has been claimed.
        public bool FirstChargeClaimed;
    }
}
