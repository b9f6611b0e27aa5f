/*
 * Keeps per-battle display records: for each Actor a BattleActorData with effect and buff id
 * strings plus parsed initial properties, and for each team id a BattleTeamData with the casting
 * skill id and property lines. Callers fill it through the Set methods as the fight runs. GetData
 * compares an actor's live property string against the stored initial one and builds color-tagged
 * display lines. One lazily created instance is reached through Ins, and Clear empties both maps.
 * Property strings are split on ';', and actor entries are further split into 'key:value' pairs.
 */
using UnityEngine;
using System.Collections.Generic;
using Civilization.Launch.Event;
using Civilization.GameLogic;
using Civilization.GameLogic.Scene.Fight;


namespace Civilization.GameLogic.Scene.Fight
{
    /// <summary>
    /// Per-actor record owned by BattleData; the setters check Contains before adding, so the three
    /// id lists hold no duplicates.
    /// </summary>
    public class BattleActorData
    {
        /// <summary>
        /// Passive skill ids recorded by SetActorEffect.
        /// </summary>
        public List<string> Effect = new List<string>();
        /// <summary>
        /// Ongoing buff ids from SetActorAddBuff; RemoveActorBuff deletes from this list and from
        /// ExeBuff.
        /// </summary>
        public List<string> AddBuff = new List<string>();
        /// <summary>
        /// Instant buff ids from SetActorExeBuff.
        /// </summary>
        public List<string> ExeBuff = new List<string>();

        //初始化Actor属性
        public Dictionary<string, string> initActorProp = new Dictionary<string, string>();
        //Actor属性列表
        public List<string> actorPropContentList = new List<string>();
    }

    /// <summary>
    /// Per-team record keyed by team id; its property lists hold raw ';'-separated entries, not
    /// key/value pairs.
    /// </summary>
    public class BattleTeamData
    {
        /// <summary>
        /// Set to 0 when a Team is constructed and to the skill id each time that team plays a
        /// skill.
        /// </summary>
        public int castingSkillId;

        //初始化Team属性
        public List<string> initTeamProp = new List<string>();
        //当前Team属性
        public List<string> currentTeamProp = new List<string>();
    }


    /// <summary>
    /// The actor map is keyed by the Actor object, while lookups from outside (GetData) go by
    /// ActorId.
    /// </summary>
    public class BattleData : EventDispatcher
    {
        /// <summary>
        /// Created on the first read of Ins; Clear empties its contents rather than replacing it.
        /// </summary>
        private static BattleData _ins;

        //Actor数据
        private Dictionary<Actor, BattleActorData> actorDataDic;
        /// <summary>
        /// Keyed by the native team id that Team reads in its constructor.
        /// </summary>
        private Dictionary<int, BattleTeamData> teamDataDic;

        public BattleData()
        {
            actorDataDic = new Dictionary<Actor, BattleActorData>();
            teamDataDic = new Dictionary<int, BattleTeamData>();
        }

        /// <summary>
        /// Lazily creates the shared instance on first access and returns that same instance
        /// afterwards.
        /// </summary>
        public static BattleData Ins
        {
            get
            {
                if (_ins == null)
                {
                    _ins = new BattleData();
                }
                return _ins;
            }
        }

        /// <summary>
        /// The finalizer releases the actor map through Destroy.
        /// </summary>
        ~BattleData()
        {
            Destroy();
        }

        /// <summary>
        /// Empties and drops only the actor map; the team map is left as it is.
        /// </summary>
        private void Destroy()
        {
            if (actorDataDic != null)
            {
                actorDataDic.Clear();
                actorDataDic = null;
            }
        }

        /// <summary>
        /// Empties both maps but keeps them allocated, so later Set calls keep working on the same
        /// instance.
        /// </summary>
        public void Clear()
        {
            if (actorDataDic != null) { actorDataDic.Clear(); }
            if (teamDataDic != null) { teamDataDic.Clear(); }
        }

        /// <summary>
        /// Actor添加被动技能信息
        /// </summary>
        public void SetActorEffect(Actor actor, string effect)
        {
            // Creates the actor's record on first use; later calls reuse it.
            if (actor == null || !actorDataDic.ContainsKey(actor))
            {
                actorDataDic.Add(actor, new BattleActorData());
            }

            // A repeated id is ignored, so adding the same effect twice leaves one entry.
            if (!actorDataDic[actor].Effect.Contains(effect))
            {
                actorDataDic[actor].Effect.Add(effect);
            }
        }

        /// <summary>
        /// Actor添加持续被动技能信息
        /// </summary>
        public void SetActorAddBuff(Actor actor, string addBuff)
        {
            // Same create-on-demand step as SetActorEffect.
            if (actor == null || !actorDataDic.ContainsKey(actor))
            {
                actorDataDic.Add(actor, new BattleActorData());
            }

            if (!actorDataDic[actor].AddBuff.Contains(addBuff))
            {
                actorDataDic[actor].AddBuff.Add(addBuff);
            }
        }

        /// <summary>
        /// Actor添加瞬时buff信息
        /// </summary>
        public void SetActorExeBuff(Actor actor, string exeBuff)
        {
            // Same create-on-demand step as SetActorEffect.
            if (actor == null || !actorDataDic.ContainsKey(actor))
            {
                actorDataDic.Add(actor, new BattleActorData());
            }

            if (!actorDataDic[actor].ExeBuff.Contains(exeBuff))
            {
                actorDataDic[actor].ExeBuff.Add(exeBuff);
            }
        }

        /// <summary>
        /// Actor销毁buff信息
        /// </summary>
        public void RemoveActorBuff(Actor actor, string removeBuff)
        {
            // Does nothing for an unknown actor. Otherwise the id is removed from both buff lists,
            // so the caller need not know which list holds it. List.Remove drops only the first
            // match, which is the only one because the setters block duplicates.
            if (actor != null && actorDataDic.ContainsKey(actor) && actorDataDic[actor] != null)
            {
                if (actorDataDic[actor].AddBuff.Contains(removeBuff))
                {
                    actorDataDic[actor].AddBuff.Remove(removeBuff);
                }
                if (actorDataDic[actor].ExeBuff.Contains(removeBuff))
                {
                    actorDataDic[actor].ExeBuff.Remove(removeBuff);
                }
            }
        }

        /// <summary>
        /// Actor添加初始属性信息
        /// </summary>
        public void SetInitActorProp(Actor actor, string state)
        {
            // Empty state or a null actor returns early and leaves any stored data untouched.
            if (string.IsNullOrEmpty(state) || actor == null)
            {
                return;
            }

            if (!actorDataDic.ContainsKey(actor))
            {
                actorDataDic.Add(actor, new BattleActorData());
            }

            BattleActorData actorData = actorDataDic[actor];
            // Previous initial properties are discarded, so each call replaces the whole set
            // instead of merging.
            actorData.initActorProp.Clear();

            string[] stateArray = null;
            // For example 'atk:10;def:5' stores atk→10 and def→5. Entries such as 'hp' or 'a:b:c'
            // do not split into exactly two parts and are skipped, as is the empty piece after a
            // trailing ';'.
            string[] stateContent = state.Split(new char[] { ';' });
            for (int i = 0; i < stateContent.Length; i++)
            {
                stateArray = stateContent[i].Split(new char[] { ':' });
                if (stateArray != null && stateArray.Length == 2)
                {
                    // A key repeated in the same string keeps its last value.
                    if (actorData.initActorProp.ContainsKey(stateArray[0]))
                    {
                        actorData.initActorProp[stateArray[0]] = stateArray[1];
                    }
                    else
                    {
                        actorData.initActorProp.Add(stateArray[0], stateArray[1]);
                    }
                }
            }
        }

        /// <summary>
        /// Actor添加当前属性信息
        /// </summary>
        private void SetcurrentActorProp(BattleActorData actorData, string state)
        {
            // Called by GetData with the actor's live property string. Empty input returns before
            // the list is cleared, so the previous display lines stay.
            if (string.IsNullOrEmpty(state) || actorData == null || actorData.actorPropContentList == null)
            {
                return;
            }

            // Clearing first means the list reflects only the latest call.
            actorData.actorPropContentList.Clear();

            string[] stateContent = state.Split(new char[] { ';' });
            string[] stateArray;
            string stateString;
            List<string> errorContent = new List<string>();
            List<string> correctContent = new List<string>();
            for (int i = 0; i < stateContent.Length; i++)
            {
                stateArray = stateContent[i].Split(new char[] { ':' });
                // Entries that are not exactly 'key:value' produce no line at all.
                if (stateArray == null || stateArray.Length != 2)
                {
                    continue;
                }

                stateString = API.StringHelper.StringBuilder(stateArray[0], ": ");
                // Pads the label with one four-space block for every two characters the key is
                // shorter than 20. A 3-character key runs j = 3, 5, …, 19, giving 9 blocks; a key
                // of 20 or more characters gets none.
                for (int j = stateArray[0].Length; j < 20; j += 2)
                {
                    stateString = API.StringHelper.StringBuilder(stateString, "    ");
                }
                // Keys known from the initial set are compared by value; keys missing from it
                // produce a line colored through StaticsFontColorRed.
                if (actorData.initActorProp.ContainsKey(stateArray[0]))
                {
                    // A changed value shows the initial value, an arrow and the new value colored
                    // through StaticsFontColorYellow.
                    if (actorData.initActorProp[stateArray[0]] != stateArray[1])
                    {
                        correctContent.Add(API.StringHelper.StringBuilder("<color=#85C4F2>", stateString, "</color>", actorData.initActorProp[stateArray[0]],
                            "\t\t→\t\t", API.Text.GetUIString("StaticsFontColorYellow", stateArray[1])));
                    }
                    else
                    {
                        // An unchanged value gets a plain label-and-value line.
                        actorData.actorPropContentList.Add(API.StringHelper.StringBuilder("<color=#85C4F2>", stateString, "</color>", stateArray[1]));
                    }
                }
                else
                {
                    errorContent.Add(API.Text.GetUIString("StaticsFontColorRed", state));
                }
            }

            // Inserting changed lines at 0 and then red lines at 0 gives the order red, changed,
            // unchanged, each group keeping input order.
            actorData.actorPropContentList.InsertRange(0, correctContent);
            actorData.actorPropContentList.InsertRange(0, errorContent);
        }

        /// <summary>
        /// Team添加技能 ID
        /// </summary>
        public void SetCastingSkillId(int teamID, int id)
        {
            // Creates the team record on demand, so this call also registers a team; Team's
            // constructor calls it with 0.
            if (!teamDataDic.ContainsKey(teamID))
            {
                teamDataDic.Add(teamID, new BattleTeamData());
            }

            teamDataDic[teamID].castingSkillId = id;
        }

        /// <summary>
        /// Team添加初始属性信息
        /// </summary>
        public void SetInitTeamProp(Team team, string state)
        {
            // Keyed by team.TeamId; empty state or a null team returns without changes.
            if (string.IsNullOrEmpty(state) || team == null)
            {
                return;
            }

            if (!teamDataDic.ContainsKey(team.TeamId))
            {
                teamDataDic.Add(team.TeamId, new BattleTeamData());
            }

            BattleTeamData teamData = teamDataDic[team.TeamId];
            teamData.initTeamProp.Clear();

            // Each piece is stored verbatim, empty ones included, so a trailing ';' adds an empty
            // string.
            string[] teamState = state.Split(new char[] { ';' });
            for (int i = 0; i < teamState.Length; i++)
            {
                teamData.initTeamProp.Add(teamState[i]);
            }
        }

        /// <summary>
        /// Team添加当前属性信息
        /// </summary>
        private void SetcurrentTeamProp(BattleTeamData teamData, string state)
        {
            // Rebuilds currentTeamProp. A piece exactly equal to some stored initial piece is kept
            // as is; any other piece becomes a line colored through StaticsFontColorRed.
            if (string.IsNullOrEmpty(state) || teamData == null)
            {
                return;
            }

            teamData.currentTeamProp.Clear();

            string[] teamState = state.Split(new char[] { ';' });
            List<string> errorContent = new List<string>();
            for (int i = 0; i < teamState.Length; i++)
            {
                // Set to true when a matching initial piece is found; matching pieces are kept,
                // the rest go to errorContent.
                bool showError = false;
                for (int j = 0; j < teamData.initTeamProp.Count; j++)
                {
                    if (teamData.initTeamProp[j] == teamState[i])
                    {
                        showError = true;
                        break;
                    }
                }

                if (showError)
                {
                    teamData.currentTeamProp.Add(teamState[i]);
                }
                else
                {
                    errorContent.Add(API.Text.GetUIString("StaticsFontColorRed", teamState[i]));
                }
            }

            // Red lines end up ahead of the matched ones.
            teamData.currentTeamProp.InsertRange(0, errorContent);
        }

        /// <summary>
        /// Scans linearly by ActorId, since the map is keyed by Actor. It refreshes the display
        /// list from the actor's current property string before returning, and returns null when no
        /// actor with that id has a record.
        /// </summary>
        public BattleActorData GetData(int actorID)
        {
            foreach (var item in actorDataDic)
            {
                if (item.Key.ActorId == actorID)
                {
                    SetcurrentActorProp(item.Value, item.Key.GetActorProp());
                    return item.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns null for an unknown team id; unlike GetData, it does not refresh any property
        /// list.
        /// </summary>
        public BattleTeamData GetTeamData(int teamID)
        {
            if (!teamDataDic.ContainsKey(teamID))
            {
                return null;
            }
            return teamDataDic[teamID];
        }
    }
}
