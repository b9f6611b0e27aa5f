/*
 * Buffers the native skill and buff callbacks that arrive during preparation and plays them back
 * one per timer tick. The handlers only queue: skills go to useSkills, buff visuals become Effects
 * in effects, and remove-buff drops a matching queued effect. Play starts a repeating timer. Its
 * handler first advances the effect queue, then the skill queue, and dispatches COMPLETE once both
 * are empty. Destroy removes that timer. When talent lists are supplied, playing a queued skill
 * also plays a free talent for that skill's team.
 */
using System.Collections.Generic;
using Civilization.Launch.Event;
using Civilization.Core.Var;
using Civilization.Core.Helpers;

namespace Civilization.GameLogic.Scene.Fight.Phase
{
    public class PreparationPhase : PhaseBase
    {
        /// <summary>
        /// Event id dispatched through the base dispatcher when no effect or skill is left to play.
        /// </summary>
        public const int COMPLETE = 10010;

        private const float Duration = 0f;

        /// <summary>
        /// Play and Destroy use the same key, which is how Destroy finds the timer to remove it.
        /// </summary>
        private const string PreparationTimeKey = "PREPARATION_TIME_KEY";

        private List<Effect> effects;
        /// <summary>
        /// The effect loaded on the previous tick. It is destroyed at the start of the next tick,
        /// before the queue advances.
        /// </summary>
        private Effect curEffect;

        /// <summary>
        /// FIFO queue: each tick executes the head entry and then removes it.
        /// </summary>
        private List<Skill> useSkills;

        public List<FreeTalentData> mattackFreeTalentList;
        public List<FreeTalentData> mdefenceFreeTalentList;

        /// <summary>
        /// Leaves both talent lists null, so playback plays skills without talents.
        /// </summary>
        public PreparationPhase(Battle battle) : base(battle)
        {
            effects = new List<Effect>();
            useSkills = new List<Skill>();
        }

        public PreparationPhase(Battle battle, List<FreeTalentData> l, List<FreeTalentData> r) : base(battle)
        {
            effects = new List<Effect>();
            useSkills = new List<Skill>();

            mattackFreeTalentList = l;
            mdefenceFreeTalentList = r;
        }


        public void Play()
        {
            Helper.Timer.CreateRepeatTimer(PreparationTimeKey, Duration, OnPreparationTimerHandler);
        }

        public override void Destroy()
        {
            base.Destroy();
            Helper.Timer.DestroyTimer(PreparationTimeKey);
        }

        private void OnPreparationTimerHandler(VarStore varStore)
        {
            // && short-circuits, so a tick plays one effect or, once effects are drained, one
            // skill. Example with two effects and one skill: tick 1 loads effect 1, tick 2 loads
            // effect 2, tick 3 destroys effect 2 and plays the skill, and tick 4 dispatches
            // COMPLETE.
            if (!PlayNextEffect() && !PlayNextSkill())
            {
                // The timer is not stopped here, so later ticks dispatch this again until Destroy
                // removes it.
                DispatchEvent(new BubbleEvent(COMPLETE, null));
            }
        }

        private bool PlayNextSkill()
        {
            if (useSkills.Count > 0)
            {
                useSkills[0].Execute();

                // Each side's talent list is read only when it is non-null.
                if (mattackFreeTalentList != null && mattackFreeTalentList.Count > 0)
                {
                    for (int i = 0; i < mattackFreeTalentList.Count; i++)
                    {
                        // From each list, only the first entry whose teamID matches the skill's
                        // team is played, so a skill triggers at most one talent per list.
                        if (mattackFreeTalentList[i].teamID == useSkills[0].Team.TeamId)
                        {
                            if (useSkills[0].Team != null)
                            {
                                useSkills[0].Team.PlayFreeTalent(mattackFreeTalentList[i].talentConfigID);
                            }
                            break;
                        }
                    }
                }

                if (mdefenceFreeTalentList != null)
                {
                    for (int i = 0; i < mdefenceFreeTalentList.Count; i++)
                    {
                        if (mdefenceFreeTalentList[i].teamID == useSkills[0].Team.TeamId)
                        {
                            if (useSkills[0].Team != null)
                            {
                                useSkills[0].Team.PlayFreeTalent(mdefenceFreeTalentList[i].talentConfigID);
                            }
                            break;
                        }
                    }
                }
                    
                // The head is removed only after the talent loops, because they read this entry's
                // team.
                useSkills.RemoveAt(0);
                return true;
            }
            return false;
        }

        private bool PlayNextEffect()
        {
            // Runs even when the queue is empty, so the last loaded effect is cleaned up on the
            // tick that moves on to skills.
            if (curEffect != null) { curEffect.Destroy(); }
            if (effects.Count > 0)
            {
                curEffect = effects[0];
                if (curEffect != null)
                {
                    // Taken off the queue before Load, so each effect is loaded once.
                    effects.Remove(curEffect);
                    curEffect.Load();
                }
                return true;
            }
            return false;
        }

        public override void OnBattleTeamUseSkillHandler(System.IntPtr pTeam, string pParams)
        {
            if (pTeam != System.IntPtr.Zero)
            {
                Team team = null;
                int teamId = NativeToolsEx.GetTeamID(pTeam);
                if (battle.GetTeam(teamId, out team) && !string.IsNullOrEmpty(pParams))
                {
                    string[] param = BattleUtils.ResolveBattleParam(pParams);
                    if (param.Length > 0)
                    {
                        int skillId = API.StringHelper.IntParse(param[0]);
                        // Queued rather than played. The team reference is kept so the skill plays
                        // on that team on a later tick.
                        useSkills.Add(new Skill(team, skillId));
                    }
                }
            }
        }

        public override void OnBattleTeamExecuteBuffHandler(System.IntPtr pTeam, string pParams)
        {
            if (pTeam != System.IntPtr.Zero)
            {
                Team team = null;
                int teamId = NativeToolsEx.GetTeamID(pTeam);
                if (battle.GetTeam(teamId, out team) && !string.IsNullOrEmpty(pParams))
                {
                    string[] param = BattleUtils.ResolveBattleParam(pParams);
                    if (param.Length > 0)
                    {
                        int buffId = API.StringHelper.IntParse(param[0]);
                        if (effects != null)
                        {
                            Effect buff = new Effect();
                            // Queued only if ExecuteBuff reports success; otherwise the effect is
                            // dropped.
                            if (buff.ExecuteBuff(buffId.ToString(), team.gameObject.transform))
                            {
                                effects.Add(buff);
                            }
                        }
                    }
                }
            }
        }

        public override void OnBattleTeamAddBuffHandler(System.IntPtr pTeam, string pParams)
        {
            if (pTeam != System.IntPtr.Zero)
            {
                Team team = null;
                int teamId = NativeToolsEx.GetTeamID(pTeam);
                if (battle.GetTeam(teamId, out team) && !string.IsNullOrEmpty(pParams))
                {
                    string[] param = BattleUtils.ResolveBattleParam(pParams);
                    if (param.Length > 0)
                    {
                        int buffId = API.StringHelper.IntParse(param[0]);
                        if (effects != null)
                        {
                            Effect buff = new Effect();
                            if (buff.AddBuff(buffId.ToString(), team.gameObject.transform))
                            {
                                effects.Add(buff);
                            }
                        }
                    }
                }
            }
        }

        public override void OnBattleTeamRemoveBuffHandler(System.IntPtr pTeam, string pParams)
        {
            if (pTeam != System.IntPtr.Zero)
            {
                Team team = null;
                int teamId = NativeToolsEx.GetTeamID(pTeam);

                if (battle.GetTeam(teamId, out team) && !string.IsNullOrEmpty(pParams))
                {
                    string[] param = BattleUtils.ResolveBattleParam(pParams);
                    if (param.Length > 0)
                    {
                        int buffId = API.StringHelper.IntParse(param[0]);
                        if (effects != null)
                        {
                            Effect buff = null;
                            // The id is converted to its add-buff form, so this cancels only an
                            // add-buff effect still waiting in the queue. An effect already loaded
                            // as curEffect is left alone.
                            if (EffectContains(Effect.GetAddSuffix(buffId.ToString()), ref buff))
                            {
                                effects.Remove(buff);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Linear scan that returns the first effect whose effectId equals buffId. On a miss,
        /// effect keeps the value passed in.
        /// </summary>
        private bool EffectContains(string buffId, ref Effect effect)
        {
            for (int i = 0; i < effects.Count; i++)
            {
                if (effects[i].effectId == buffId)
                {
                    effect = effects[i];
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Pairs a team with a skill id so the skill can be played on a later tick.
        /// </summary>
        private class Skill
        {
            public Team Team;

            public int SkillId;

            public Skill(Team team, int skillId)
            {
                Team = team;
                SkillId = skillId;
            }

            /// <summary>
            /// A null team makes this a no-op.
            /// </summary>
            public void Execute()
            {
                if (Team != null)
                {
                    Team.PlaySkill(SkillId);
                }
            }
        }
    }
}
