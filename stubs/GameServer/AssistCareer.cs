// Stand-in for the game's server: a hero's assistant career, learnt (705) or switched (710) for
// copper by a hero with the policy it needs, and the career's skills the hero holds.
using System.Collections.Generic;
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
            { (int)HeroAssistDef.AssistJobType.AJT_EXPLORER, 2000, 50 },
        };

        // A hero's assistant skills: a row per skill, its id and level.
        public const string ASSIST_SKILL_REC = ItemRecordNameDef.AssistSkillRec;
        // The skills of each career (Config/ExtendsXml/AJSkill.xml): job, skill; a hero taking the
        // career holds them at level 1.
        public static readonly int[,] CareerSkills =
        {
            { (int)HeroAssistDef.AssistJobType.AJT_OFFICER, 1 },
            { (int)HeroAssistDef.AssistJobType.AJT_MERCHANT, 2 },
            { (int)HeroAssistDef.AssistJobType.AJT_EXPLORER, 101 },
        };

        /// <summary>
        /// The rows of a career's skills, each at level 1.
        /// </summary>
        private static List<VarStore> SkillsOfCareer(int job)
        {
            List<VarStore> rows = new List<VarStore>();
            for (int i = 0; i < CareerSkills.GetLength(0); i++)
            {
                if (CareerSkills[i, 0] != job)
                    continue;
                VarStore row = VarStore.CreateVarStore();
                row.AddInt(CareerSkills[i, 1]);
                row.AddInt(1);
                rows.Add(row);
            }
            return rows;
        }

        /// <summary>
        /// 705 and 710: the hero's view index, the career. A hero in no office takes the career,
        /// one it has none of (705) or another than its own (710), when its policy reaches the
        /// career's and the role pays its copper; the hero's skills become the career's.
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
            // The skills of the career left go, those of the career taken come.
            while (hero.Tables[ASSIST_SKILL_REC].Rows.Count > 0)
                RemoveHeroRow(session, hero, ASSIST_SKILL_REC, hero.Tables[ASSIST_SKILL_REC].Rows.Count - 1);
            foreach (VarStore skill in SkillsOfCareer(job))
                AddHeroRow(session, hero, ASSIST_SKILL_REC, skill);
        }
    }
}
