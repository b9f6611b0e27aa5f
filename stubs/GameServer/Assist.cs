// Stand-in for the game's server: the offices of the role's city and the heroes appointed to them
// (messages 706 and 707), and the events an officer handles for copper and the gift it brings
// back (708 and 709).
using System;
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

        public const int ERROR_EVENT = 7006;

        // The events an officer may handle, as AJEvent lists them: id, seconds it takes, the copper
        // it costs, and the crop it brings back.
        public static readonly int[,] AssistEvents =
        {
            { 1, 2, 100, 200 },
            { 2, 2, 50, 100 },
        };
        private const string EVENT_REC = ItemRecordNameDef.AssistEventRec;
        private const int AJ_NONE = 0;
        private const int AJ_ACCEPT = 1;
        private const int AJ_OVER_WAITGIFT = 2;

        partial void ServeAssist()
        {
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_PROC_EVENT] = OnProcEvent;
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_DRAW_AJEVENT_GIFT] = OnDrawEventGift;
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_OM_ASK_TAKEOFFICE] = OnTakeOffice;
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_OM_ASK_RELIEVE] = OnRelieve;
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_SELECT_ASSIST] = (session, args) => OnCareer(session, args, false);
            mCustoms[ClientMsgDefine.CLIENT_CUSTOMMSG_CHANGE_JOB] = (session, args) => OnCareer(session, args, true);
        }

        /// <summary>
        /// The role's offices, made on its first entry; its heroes serve as officers, free, with the
        /// officer's skills and no events yet.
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
                hero.Tables[ASSIST_SKILL_REC] = new ServerTable { Cols = 2 };
                hero.Tables[ASSIST_SKILL_REC].Rows.AddRange(SkillsOfCareer((int)HeroAssistDef.AssistJobType.AJT_OFFICER));
                ServerTable events = new ServerTable { Cols = 1 };
                for (int i = 0; i < AssistEvents.GetLength(0); i++)
                {
                    VarStore row = VarStore.CreateVarStore();
                    row.AddInt(AssistEvents[i, 0]);
                    events.Rows.Add(row);
                }
                hero.Tables[EVENT_REC] = events;
                hero.SetProp("AJState", VAR_TYPE.VAR_TYPE_INT, AJ_NONE);
                hero.SetProp("CurEventID", VAR_TYPE.VAR_TYPE_INT, 0);
                hero.SetProp("EndEventTime", VAR_TYPE.VAR_TYPE_INT64, 0L);
                hero.SetProp("AJGiftInfo", VAR_TYPE.VAR_TYPE_STRING, string.Empty);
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

        private static int EventRow(int id)
        {
            for (int i = 0; i < AssistEvents.GetLength(0); i++)
            {
                if (AssistEvents[i, 0] == id)
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// 708: the hero's view index, the row of its EventRec. A hero in office with no event
        /// running takes the event for its copper: AJState 1 with the event and its end; when it
        /// ends, AJState 2 and the gift it brings (AJGiftInfo).
        /// </summary>
        private void OnProcEvent(GameSession session, VarStore args)
        {
            ServerRole role = session.Role;
            ServerViewObj hero = HeroesOf(role).Heroes.Find(h => h.Index == args.GetInt(0));
            int row = args.GetInt(1);
            ServerTable events;
            if (hero == null || hero.GetInt("CurOfficer") == 0 || hero.GetInt("AJState") != AJ_NONE
                || !hero.Tables.TryGetValue(EVENT_REC, out events) || row < 0 || row >= events.Rows.Count)
            {
                SendError(session, ERROR_EVENT);
                return;
            }
            int kind = EventRow(events.Rows[row].GetInt(0));
            if (kind < 0 || !PayCapital(role, 1, AssistEvents[kind, 2]))
            {
                SendError(session, ERROR_RESOURCE_LACK);
                return;
            }
            int view = DataViewNameDefine.VIEWPORT_HERO;
            long end = Now() + AssistEvents[kind, 1];
            ChangeViewProp(session, view, hero, "CurEventID", VAR_TYPE.VAR_TYPE_INT, AssistEvents[kind, 0]);
            ChangeViewProp(session, view, hero, "EndEventTime", VAR_TYPE.VAR_TYPE_INT64, end);
            ChangeViewProp(session, view, hero, "AJState", VAR_TYPE.VAR_TYPE_INT, AJ_ACCEPT);
            System.Threading.Timer timer = null;
            timer = new System.Threading.Timer(state =>
            {
                lock (mLock)
                {
                    try
                    {
                        ChangeViewProp(session, view, hero, "AJGiftInfo", VAR_TYPE.VAR_TYPE_STRING, "ResCrop:" + AssistEvents[kind, 3]);
                        ChangeViewProp(session, view, hero, "AJState", VAR_TYPE.VAR_TYPE_INT, AJ_OVER_WAITGIFT);
                    }
                    catch (Exception e) when (e is System.IO.IOException || e is ObjectDisposedException || e is InvalidOperationException)
                    {
                        // The client has gone; the hero shows its gift when it comes back.
                    }
                }
                timer.Dispose();
            });
            timer.Change(AssistEvents[kind, 1] * 1000 + 50, System.Threading.Timeout.Infinite);
        }

        /// <summary>
        /// 709: the hero's view index. A hero back from its event gives the role the crop it
        /// brought, and is free for the next event.
        /// </summary>
        private void OnDrawEventGift(GameSession session, VarStore args)
        {
            ServerViewObj hero = HeroesOf(session.Role).Heroes.Find(h => h.Index == args.GetInt(0));
            if (hero == null || hero.GetInt("AJState") != AJ_OVER_WAITGIFT)
            {
                SendError(session, ERROR_EVENT);
                return;
            }
            int kind = EventRow(hero.GetInt("CurEventID"));
            if (kind >= 0)
                SetResource(session, 1, ResourceOf(session.Role, 1) + AssistEvents[kind, 3]);
            int view = DataViewNameDefine.VIEWPORT_HERO;
            ChangeViewProp(session, view, hero, "AJGiftInfo", VAR_TYPE.VAR_TYPE_STRING, string.Empty);
            ChangeViewProp(session, view, hero, "CurEventID", VAR_TYPE.VAR_TYPE_INT, 0);
            ChangeViewProp(session, view, hero, "AJState", VAR_TYPE.VAR_TYPE_INT, AJ_NONE);
        }
    }
}
