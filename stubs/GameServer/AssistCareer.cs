// Stand-in for the game's server: a hero's assistant career, learnt (705) or switched (710) for
// copper by a hero with the policy it needs.
using Civilization.Core.Var;
using Civilization.GameLogic.Define;

namespace GameServerStandIn
{
    public partial class ServerWorld
    {
        public const int ERROR_CAREER = 7007;

        // The careers (Config/ExtendsXml/OfficerExp.xml, LearnCond): job, copper, policy.
        public static readonly int[,] Careers =
        {
            { (int)HeroAssistDef.AssistJobType.AJT_OFFICER, 500, 0 },
            { (int)HeroAssistDef.AssistJobType.AJT_MERCHANT, 1000, 100 },
            { (int)HeroAssistDef.AssistJobType.AJT_EXPLORER, 2000, 120 },
        };

        /// <summary>
        /// 705 and 710: the hero's view index, the career. A hero in no office takes the career,
        /// one it has none of (705) or another than its own (710), when its policy reaches the
        /// career's and the role pays its copper.
        /// </summary>
        private void OnCareer(GameSession session, VarStore args, bool change)
        {
            ServerViewObj hero = HeroesOf(session.Role).Heroes.Find(h => h.Index == args.GetInt(0));
            int job = args.GetInt(1);
            int row = -1;
            for (int i = 0; i < Careers.GetLength(0); i++)
            {
                if (Careers[i, 0] == job)
                    row = i;
            }
            int held = hero == null ? 0 : hero.GetInt("AssistJob");
            if (row < 0 || hero == null || hero.GetInt("SumState") != (int)HeroAssistDef.SumState.SS_NONE || (change ? held == 0 || held == job : held != 0)
                || hero.Props["Policy"].GetFloat() < Careers[row, 2])
            {
                SendError(session, ERROR_CAREER);
                return;
            }
            if (!PayCapital(session.Role, 1, Careers[row, 1]))
            {
                SendError(session, ERROR_RESOURCE_LACK);
                return;
            }
            ChangeViewProp(session, DataViewNameDefine.VIEWPORT_HERO, hero, "AssistJob", VAR_TYPE.VAR_TYPE_INT, job);
        }
    }
}
