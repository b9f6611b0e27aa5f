/*
 * Lights the battle arena badge from the arena's time phase and today's battle state. Three arena
 * events store the latest today state, tomorrow state, and time phase with its remaining times,
 * and each event re-evaluates the badge. A one-second repeating timer counts the remaining times
 * down and re-evaluates too. Init seeds both battle states from the role but does not evaluate, so
 * the first value comes from the first event or timer tick. Destroy removes the three handlers and
 * the timer.
 */
using System.Collections.Generic;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.Model;
using Civilization.GameLogic.Service;
using Civilization.Launch.Event;
using Civilization.Core.Var;
using Civilization.Core.Helpers;

namespace Civilization.GameLogic.RedPoint
{
    public class BattleArenaRedPoint : BaseRedPoint
    {
        private BattleState mTodayBattleState;
        private BattleState mTommorrowBattleState;
        private long mLeftStateTime;
        private long mTommorwStateLeftTime;
        private BattleTimeState mBattleTimeState;

        public BattleArenaRedPoint() : base(RedPointType.RED_TYPE_BATTLEARENA)
        {

        }

        private BattleArenaDataService mBattleArenaDataService
        {
            get
            {
                return API.DataService.Get<BattleArenaDataService>();
            }
        }

        public override bool Init()
        {
            API.Event.Add(EventDefine.ArenaBattleTodayStatus, ArenaBattleTodayStatus);
            API.Event.Add(EventDefine.ArenaBattleTommorrowStatus, ArenaBattleTommorrowStatus);
            API.Event.Add(EventDefine.ArenaBattleTimeState, ArenaBattleTimeState);
            mTodayBattleState = (BattleState)API.Role.ArenaTodayState;
            mTommorrowBattleState = (BattleState)API.Role.ArenaTomorrowState;
            // The name given here is the key DestroyTimer uses in Destroy, so both must match.
            Helper.Timer.CreateRepeatTimer("BattleArenaRedPoint", 1.0f, OnUpdateTimerEvent, null);
            return true;
        }

        void UpdateVaule()
        {
            // The badge starts off on each evaluation and is turned on only in the cases below.
            Value = false;
            switch (mBattleTimeState)
            {
                // Only time phases State1 and State2 can light the badge. In those phases, today's
                // state None or State1 lights it, and State2 lights it only when
                // ArenaTodayChallengeCount is zero or less. Today's state State3 leaves it off, as
                // do phases State3, State4 and any other phase.
                case BattleTimeState.State1:
                case BattleTimeState.State2:
                    switch (mTodayBattleState)
                    {
                        case BattleState.None:
                        case BattleState.State1:
                            Value = true;
                            break;
                        case BattleState.State2:
                            if (API.Role.ArenaTodayChallengeCount > 0)
                            {
                                Value = false;
                            }
                            else
                            {
                                Value = true;
                            }
                            break;
                        case BattleState.State3:
                            break;
                        default:
                            break;
                    }
                    break;
                case BattleTimeState.State3:
                    Value = false;
                    break;
                case BattleTimeState.State4:
                    Value = false;
                    break;
                default:
                    break;
            }
        }

        public override void Destroy()
        {
            API.Event.Remove(EventDefine.ArenaBattleTodayStatus, ArenaBattleTodayStatus);
            API.Event.Remove(EventDefine.ArenaBattleTommorrowStatus, ArenaBattleTommorrowStatus);
            API.Event.Remove(EventDefine.ArenaBattleTimeState, ArenaBattleTimeState);
            Helper.Timer.DestroyTimer("BattleArenaRedPoint");
            base.Destroy();
        }

        private void ArenaBattleTodayStatus(ObjectEvent bEvent)
        {
            if (bEvent != null && bEvent.data != null)
            {
                // Events whose first object is not a BattleArenaStatus are ignored, leaving the
                // stored state unchanged.
                BattleArenaStatus battleStatus = bEvent.data.GetObject(0) as BattleArenaStatus;
                if (battleStatus != null)
                {
                    mTodayBattleState = battleStatus.State;
                    UpdateVaule();
                }
            }
        }

        private void ArenaBattleTommorrowStatus(ObjectEvent bEvent)
        {
            if (bEvent != null && bEvent.data != null)
            {
                BattleArenaStatus battleStatus = bEvent.data.GetObject(0) as BattleArenaStatus;
                if (battleStatus != null)
                {
                    mTommorrowBattleState = battleStatus.State;
                    UpdateVaule();
                }
            }
        }

        private void ArenaBattleTimeState(ObjectEvent bEvent)
        {
            if (bEvent != null && bEvent.data != null)
            {
                // The phase and both remaining times are replaced together from one
                // BattleArenaTime object.
                BattleArenaTime arenaTime = bEvent.data.GetObject(0) as BattleArenaTime;
                if (arenaTime != null)
                {
                    mBattleTimeState = arenaTime.TimeState;
                    mLeftStateTime = arenaTime.LeftStateTime;
                    mTommorwStateLeftTime = arenaTime.TommorwStateLeftTime;
                    UpdateVaule();
                }
            }
        }

        private void OnUpdateTimerEvent(VarStore varStore)
        {
            // Counts down once per tick and stops at zero. For example, 3 becomes 2, 1 and 0 over
            // three ticks and then stays 0.
            if (mLeftStateTime > 0)
                mLeftStateTime--;
            if (mTommorwStateLeftTime > 0)
                mTommorwStateLeftTime--;
            UpdateVaule();
        }
    }
}
