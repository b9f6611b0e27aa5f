// Stand-in for the game's server: the shop, welfare, daily sign-in and activity hall messages (see Program.cs).
using System;
using Civilization.Core.Var;
using Civilization.GameLogic;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Model;
using Civilization.GameLogic.Service;

namespace GameServerStandIn
{
    public partial class ServerWorld
    {
        // The first top-up gift (WelfareType.FirstCharge) and its reward row in LoginReward.
        public const int FIRST_CHARGE_TYPE = 6;
        public const int FIRST_CHARGE_REWARD = 1;

        partial void ServeShop()
        {
            // 128's sign-in and welfare sub-commands; the seven-day ones are Tasks.cs's.
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_LOGIN_REWARD] = OnWelfare;
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_DYNAMIC_ACTIVITY] = OnActivity;
        }

        // The daily sign-in: one day a calendar day, in order. Ids and rewards are those of
        // Config/ExtendsXml/LoginReward.xml and Reward.xml (SignNNN: the n-th day gives n of
        // SIGN_IN_ITEM).
        public static readonly int[] SignInDays = { 101, 102, 103 };
        public const string SIGN_IN_ITEM = "Exp1001";

        /// <summary>
        /// 118, the activity hall's messages (answered on 215): 0 with the hall's cycle asks for
        /// the hall's activities, of which none runs on this server; 1 (activity) is a look at an
        /// alliance activity (AllianceActivity.cs).
        /// </summary>
        private void OnActivity(GameSession session, VarStore args)
        {
            int sub = args.GetInt(0);
            if (sub == ACTIVITY_LOOK)
            {
                LookAtActivity(session, args.GetInt(1));
                return;
            }
            if (sub != 0)
            {
                Console.WriteLine("GameServer: activity sub-command " + sub + " not served");
                return;
            }
            VarStore answer = VarStore.CreateVarStore();
            answer.AddInt(sub);
            answer.AddInt(args.GetInt(1));
            answer.AddInt(0);
            SendCustom(session, ServerMsgDefine.SERVER_CUSTOMMSG_DYNAMIC_ACTIVITY, answer);
        }

        /// <summary>
        /// 128 sub-commands 0 and 1, the daily sign-in: the days' list (the days claimed, then
        /// each day's id, state and items), and a day's claim (the day, 1 when given, its state).
        /// </summary>
        private void SignIn(GameSession session, VarStore args, VarStore answer)
        {
            ServerRole role = session.Role;
            if (args.GetInt(0) == 0)
            {
                answer.AddInt(role.SignedIn.Count);
                answer.AddInt(SignInDays.Length);
                foreach (int day in SignInDays)
                {
                    answer.AddInt(day);
                    answer.AddInt((int)SignInState(role, day));
                    answer.AddString(string.Empty);
                }
                return;
            }
            int id = args.GetInt(1);
            bool given = SignInState(role, id) == GetAwardState.ACT_AWARD_STATE_CAN;
            if (given)
            {
                role.SignedIn.Add(id);
                role.LastSignIn = DateTime.UtcNow.Date;
                GiveItem(session, SIGN_IN_ITEM, Array.IndexOf(SignInDays, id) + 1);
            }
            answer.AddInt(id);
            answer.AddInt(given ? 1 : 0);
            answer.AddInt((int)SignInState(role, id));
        }

        /// <summary>
        /// Puts amount of an item into the role's bag (the material view), adding to a stack the
        /// bag holds already.
        /// </summary>
        private void GiveItem(GameSession session, string config, int amount)
        {
            ServerHeroes heroes = HeroesOf(session.Role);
            ServerViewObj item = heroes.Items.Find(i => i.GetString("Config") == config);
            if (item != null)
                ChangeViewProp(session, DataViewNameDefine.VIEWPORT_MATERIAL, item, "Amount", VAR_TYPE.VAR_TYPE_INT, item.GetInt("Amount") + amount);
            else
                SendViewAdd(session, DataViewNameDefine.VIEWPORT_MATERIAL, NewItem(heroes, config, amount));
        }

        /// <summary>
        /// Claimed days are got; the first unclaimed day can be claimed unless the role signed in
        /// today already; the rest cannot.
        /// </summary>
        public static GetAwardState SignInState(ServerRole role, int day)
        {
            int n = Array.IndexOf(SignInDays, day);
            if (n < 0)
                return GetAwardState.ACT_AWARD_STATE_UNKOWN;
            if (role.SignedIn.Contains(day))
                return GetAwardState.ACT_AWARD_STATE_GOT;
            if (n == role.SignedIn.Count && role.LastSignIn != DateTime.UtcNow.Date)
                return GetAwardState.ACT_AWARD_STATE_CAN;
            return GetAwardState.ACT_AWARD_STATE_CANNOT;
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
        /// 128, the daily sign-in (see SignIn) and welfare: the gifts' data (first top-up, growth fund and the two investment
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
                case (CS_CUSTOM_FUN)LoginActivityPanelService.CS_LOGIN_REWARD.CS_LOGIN_REWARD_LIST:
                case (CS_CUSTOM_FUN)LoginActivityPanelService.CS_LOGIN_REWARD.CS_LOGIN_REWARD_GET:
                    SignIn(session, args, answer);
                    break;
                case CS_CUSTOM_FUN.CS_CUSTOM_FIRSTCHARGE_REWARD_DATA:
                    answer.AddInt(HasPaid(role) ? 1 : 0);
                    answer.AddInt(HasPaidFor(role, WelfarePanelService.FoundationOrderIndex) ? 1 : 0);
                    answer.AddInt(HasPaidFor(role, WelfarePanelService.InvestOneOrderIndex) ? 1 : 0);
                    answer.AddInt(HasPaidFor(role, WelfarePanelService.InvestTwoOrderIndex) ? 1 : 0);
                    answer.AddInt(FIRST_CHARGE_REWARD);
                    answer.AddInt((int)FirstChargeState(role));
                    ServerFund[] foundation = Array.FindAll(Funds, f => f.Type == WelfareType.Foundation);
                    answer.AddInt(foundation.Length);
                    foreach (ServerFund fund in foundation)
                    {
                        answer.AddInt(fund.Id);
                        answer.AddInt((int)FundState(role, fund));
                    }
                    ServerFund[] invest = Array.FindAll(Funds, f => f.Type != WelfareType.Foundation);
                    answer.AddInt(invest.Length);
                    foreach (ServerFund fund in invest)
                    {
                        answer.AddInt(fund.Id);
                        answer.AddInt((int)FundState(role, fund));
                    }
                    break;
                case CS_CUSTOM_FUN.CS_CUSTOM_FIRSTCHARGE_GET_AWARD:
                    int id = args.GetInt(1);
                    ServerFund claimed = Array.Find(Funds, f => f.Id == id);
                    bool given;
                    if (claimed != null)
                    {
                        given = FundState(role, claimed) == GetAwardState.ACT_AWARD_STATE_CAN;
                        if (given)
                        {
                            role.FundsClaimed.Add(id);
                            GiveItem(session, claimed.Item, claimed.Count);
                        }
                        answer.AddInt((int)claimed.Type);
                        answer.AddInt(id);
                        answer.AddInt(given ? 1 : 0);
                        answer.AddInt((int)FundState(role, claimed));
                        break;
                    }
                    given = id == FIRST_CHARGE_REWARD && FirstChargeState(role) == GetAwardState.ACT_AWARD_STATE_CAN;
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

        /// <summary>
        /// The growth fund's and the two investment plans' rewards (Config/ExtendsXml/LoginReward.xml
        /// types 5, 3 and 4, and Reward.xml): each opens at the role level of its day once the
        /// fund or plan is bought, and is claimed once.
        /// </summary>
        public static readonly ServerFund[] Funds =
        {
            new ServerFund { Id = 501, Type = WelfareType.Foundation, Level = 1, Item = "Exp1001", Count = 5 },
            new ServerFund { Id = 502, Type = WelfareType.Foundation, Level = 5, Item = "Exp1001", Count = 10 },
            new ServerFund { Id = 301, Type = WelfareType.Invest1, Level = 1, Item = "Exp1002", Count = 1 },
            new ServerFund { Id = 401, Type = WelfareType.Invest2, Level = 1, Item = "Exp1002", Count = 2 },
        };

        /// <summary>True once an order of the product is paid.</summary>
        public static bool HasPaidFor(ServerRole role, string product)
        {
            return role.Orders.Exists(o => o.Paid && o.ProductId == product);
        }

        public static GetAwardState FundState(ServerRole role, ServerFund fund)
        {
            if (role.FundsClaimed.Contains(fund.Id))
                return GetAwardState.ACT_AWARD_STATE_GOT;
            string product = fund.Type == WelfareType.Foundation ? WelfarePanelService.FoundationOrderIndex
                : fund.Type == WelfareType.Invest1 ? WelfarePanelService.InvestOneOrderIndex : WelfarePanelService.InvestTwoOrderIndex;
            return HasPaidFor(role, product) && PropInt(role, "Level") >= fund.Level ? GetAwardState.ACT_AWARD_STATE_CAN : GetAwardState.ACT_AWARD_STATE_CANNOT;
        }

        private static GetAwardState FirstChargeState(ServerRole role)
        {
            if (role.FirstChargeClaimed)
                return GetAwardState.ACT_AWARD_STATE_GOT;
            return HasPaid(role) ? GetAwardState.ACT_AWARD_STATE_CAN : GetAwardState.ACT_AWARD_STATE_CANNOT;
        }
    }

    /// <summary>A reward of the growth fund or an investment plan.</summary>
    public class ServerFund
    {
        public int Id;
        public WelfareType Type;
        public int Level;
        public string Item;
        public int Count;
    }

    public partial class ServerRole
    {
        // The fund and plan rewards claimed.
        public readonly System.Collections.Generic.HashSet<int> FundsClaimed = new System.Collections.Generic.HashSet<int>();
        // The first top-up gift has been claimed.
        public bool FirstChargeClaimed;
        // The sign-in days claimed, in order, and the date of the last claim.
        public readonly System.Collections.Generic.List<int> SignedIn = new System.Collections.Generic.List<int>();
        public DateTime LastSignIn;
    }
}
