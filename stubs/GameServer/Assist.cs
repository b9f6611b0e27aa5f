// Stand-in for the game's server: the offices of the role's city and the heroes appointed to them
// (messages 706 and 707).
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using SysUtils;

namespace GameServerStandIn
{
    public partial class ServerWorld
    {
        public const int ERROR_OFFICE_NOT_OPEN = 7001;
        public const int ERROR_OFFICE_TAKEN = 7002;
        public const int ERROR_HERO_IN_OFFICE = 7003;
        public const int ERROR_HERO_NOT_OFFICER = 7004;
        public const int ERROR_NOT_IN_OFFICE = 7005;

        public const string OFFICER_REC = RecordNameDefine.RECORDNAME_HERO_OFFICER_REC;

        // The city's offices (OfficerRec: type, open 1 / closed 0, the hero's view index or 0).
        private static readonly int[,] Offices =
        {
            { (int)HeroAssistDef.OfficerType.OT_TALLAGE, 1 },
            { (int)HeroAssistDef.OfficerType.OT_FARMING, 1 },
            { (int)HeroAssistDef.OfficerType.OT_WARCRAFT, 0 },
        };

        partial void ServeAssist()
        {
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_OM_ASK_TAKEOFFICE] = OnTakeOffice;
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_OM_ASK_RELIEVE] = OnRelieve;
        }

        /// <summary>
        /// The role's offices, made on its first entry; its heroes serve as officers, free, with no
        /// assistant skills or events yet.
        /// </summary>
        partial void AssistEntering(ServerRole role)
        {
            if (!role.Tables.ContainsKey(OFFICER_REC))
            {
                ServerTable offices = new ServerTable { Cols = 3 };
                for (int i = 0; i < Offices.GetLength(0); i++)
                {
                    VarStore row = VarStore.CreateVarStore();
                    row.AddInt(Offices[i, 0]);
                    row.AddInt(Offices[i, 1]);
                    row.AddInt(0);
                    offices.Rows.Add(row);
                }
                role.Tables[OFFICER_REC] = offices;
            }
            foreach (ServerViewObj hero in HeroesOf(role).Heroes)
            {
                if (hero.Props.ContainsKey("AssistJob"))
                    continue;
                hero.SetProp("AssistJob", VAR_TYPE.VAR_TYPE_INT, (int)HeroAssistDef.AssistJobType.AJT_OFFICER);
                hero.SetProp("AssistLevel", VAR_TYPE.VAR_TYPE_INT, 1);
                hero.SetProp("CurOfficer", VAR_TYPE.VAR_TYPE_INT, 0);
                hero.SetProp("SumState", VAR_TYPE.VAR_TYPE_INT, (int)HeroAssistDef.SumState.SS_NONE);
                hero.Tables["AssistSkillRec"] = new ServerTable { Cols = 2 };
                hero.Tables["EventRec"] = new ServerTable { Cols = 1 };
            }
        }

        /// <summary>The row of the role's office of a type, or -1.</summary>
        public static int OfficeRow(ServerRole role, int officerType)
        {
            ServerTable offices;
            if (!role.Tables.TryGetValue(OFFICER_REC, out offices))
                return -1;
            return offices.Rows.FindIndex(r => r.GetInt(0) == officerType);
        }

        /// <summary>
        /// 706: the hero's view index, the office type, the hero's assistant job. An open, empty
        /// office takes a free officer hero: the office holds the hero, the hero the office.
        /// </summary>
        private void OnTakeOffice(GameSession session, VarStore args)
        {
            ServerRole role = session.Role;
            ServerViewObj hero = HeroesOf(role).Heroes.Find(h => h.Index == args.GetInt(0));
            int type = args.GetInt(1);
            int row = OfficeRow(role, type);
            if (hero == null)
            {
                SendError(session, ERROR_HERO_NOT_FOUND);
                return;
            }
            if (row < 0 || role.Tables[OFFICER_REC].Rows[row].GetInt(1) != 1)
            {
                SendError(session, ERROR_OFFICE_NOT_OPEN);
                return;
            }
            if (role.Tables[OFFICER_REC].Rows[row].GetInt(2) != 0)
            {
                SendError(session, ERROR_OFFICE_TAKEN);
                return;
            }
            if (hero.GetInt("CurOfficer") != 0)
            {
                SendError(session, ERROR_HERO_IN_OFFICE);
                return;
            }
            if (hero.GetInt("AssistJob") != (int)HeroAssistDef.AssistJobType.AJT_OFFICER)
            {
                SendError(session, ERROR_HERO_NOT_OFFICER);
                return;
            }
            SetCell(role, OFFICER_REC, row, 2, VAR_TYPE.VAR_TYPE_INT, hero.Index);
            ChangeViewProp(session, DataViewNameDefine.VIEWPORT_HERO, hero, "CurOfficer", VAR_TYPE.VAR_TYPE_INT, type);
            ChangeViewProp(session, DataViewNameDefine.VIEWPORT_HERO, hero, "SumState", VAR_TYPE.VAR_TYPE_INT, (int)HeroAssistDef.SumState.SS_TAKEOFFICE);
        }

        /// <summary>
        /// 707: the hero's view index, the office it holds. The office is emptied and the hero free.
        /// </summary>
        private void OnRelieve(GameSession session, VarStore args)
        {
            ServerRole role = session.Role;
            ServerViewObj hero = HeroesOf(role).Heroes.Find(h => h.Index == args.GetInt(0));
            int row = OfficeRow(role, args.GetInt(1));
            if (hero == null || row < 0 || role.Tables[OFFICER_REC].Rows[row].GetInt(2) != hero.Index)
            {
                SendError(session, ERROR_NOT_IN_OFFICE);
                return;
            }
            SetCell(role, OFFICER_REC, row, 2, VAR_TYPE.VAR_TYPE_INT, 0);
            ChangeViewProp(session, DataViewNameDefine.VIEWPORT_HERO, hero, "CurOfficer", VAR_TYPE.VAR_TYPE_INT, 0);
            ChangeViewProp(session, DataViewNameDefine.VIEWPORT_HERO, hero, "SumState", VAR_TYPE.VAR_TYPE_INT, (int)HeroAssistDef.SumState.SS_NONE);
        }
    }
}
