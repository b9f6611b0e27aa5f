/*
 * Holds the loaded Npc table and answers two kinds of query. One finds a single NPC by NpcID. The
 * other groups NPCs by city type and by the Script name that spawns them. Each public group getter
 * passes a fixed Script string to one shared filter. The filter scans every row on each call and
 * returns a new dictionary, so callers own the result and may change it. Formation and transfer
 * NPCs come back as DictionaryEx; the other groups are copied into a plain Dictionary.
 */
using Civilization.Lanuch.Utils;
using System.Collections.Generic;
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    public class NpcSerializer : Serializer
    {
        public const string FileName = "Npc";

        [SerializeField]
        private NpcInfo[] mArrays = null;

        public override void Destroy()
        {
            mArrays = null;
            base.Destroy();
        }


        /// <summary>
        /// Matches on NpcID, not on a generic ID, and returns the first such row or null.
        /// </summary>
        public NpcInfo GetNpcInfo(int npcID)
        {
            if (mArrays == null)
            {
                return null;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                if (mArrays[i] != null && mArrays[i].NpcID == npcID)
                {
                    return mArrays[i];
                }
            }
            return null;
        }

        /// <summary>
        /// The NPCs of the city type (0 main city, 1 sub-city) made by the named script, in table
        /// order; the first row of an NPC ID wins.
        /// </summary>
        private DictionaryEx<int, NpcInfo> GetNpcsByScript(int cityType, string script)
        {
            DictionaryEx<int, NpcInfo> dic = new DictionaryEx<int, NpcInfo>();
            if (mArrays == null)
            {
                // An empty result, never null, so callers can enumerate it without a check.
                return dic;
            }
            for (int i = 0; i < mArrays.Length; i++)
            {
                NpcInfo info = mArrays[i];
                // The C# string == is an ordinal, case-sensitive comparison, so a Script of
                // "tasknpc" does not match "TaskNpc". The ContainsKey test keeps the first row for
                // each NpcID; for example, two TaskNpc rows with NpcID 5 yield only the earlier
                // one.
                if (info != null && info.CityType == cityType && info.Script == script && !dic.ContainsKey(info.NpcID))
                {
                    dic.Add(info.NpcID, info);
                }
            }
            return dic;
        }

        private Dictionary<int, NpcInfo> GetNpcDicByScript(int cityType, string script)
        {
            Dictionary<int, NpcInfo> dic = new Dictionary<int, NpcInfo>();
            // GetNpcsByScript adds each NpcID at most once, so the Add calls here never meet a
            // duplicate key.
            foreach (KeyValuePair<int, NpcInfo> pair in GetNpcsByScript(cityType, script))
            {
                dic.Add(pair.Key, pair.Value);
            }
            return dic;
        }

        public Dictionary<int, NpcInfo> GetUnLockNpcs(int cityType)
        {
            // Each getter below differs only in the Script literal it passes. Changing a literal
            // changes which rows match, and nothing reports a misspelling; the call simply returns
            // an empty result.
            return GetNpcDicByScript(cityType, "UNLockAreaNpc");
        }

        public Dictionary<int, NpcInfo> GetTaskNpcs(int cityType)
        {
            return GetNpcDicByScript(cityType, "TaskNpc");
        }

        public Dictionary<int, NpcInfo> GetCommonNpcs(int cityType)
        {
            return GetNpcDicByScript(cityType, "CommonNpc");
        }

        public DictionaryEx<int, NpcInfo> GetFormationNpcs(int cityType)
        {
            // Returns the DictionaryEx directly, with no copy into a plain Dictionary.
            return GetNpcsByScript(cityType, "FormationNpc");
        }

        /// <summary>
        /// The Script literal is spelled "TranferNpc", and it must match the table data exactly.
        /// </summary>
        public DictionaryEx<int, NpcInfo> GetTranferNpcs(int cityType)
        {
            return GetNpcsByScript(cityType, "TranferNpc");
        }

        public Dictionary<int, NpcInfo> GetBattleNpc(int cityType)
        {
            return GetNpcDicByScript(cityType, "BattleArenaNpc");
        }
    }
}
