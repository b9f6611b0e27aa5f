/*
 * Collects GameObjects released during a fight, grouped by the PrefabPools they came from, and
 * returns them to those pools in one pass. Team.RelaseModel adds objects through AddTrash. Clear
 * pushes each stored object back with PushItem, then clears and nulls the map.
 */
using System.Collections.Generic;
using Civilization.Core.Pools;
using UnityEngine;

namespace Civilization.GameLogic.Scene.Fight
{
    public class ModelTrash
    {
        private Dictionary<PrefabPools, List<GameObject>> mTrashDic = new Dictionary<PrefabPools, List<GameObject>>();

        /// <summary>
        /// A null pool or object is ignored; a pool's list is created on first use.
        /// </summary>
        public void AddTrash(PrefabPools pools, GameObject go)
        {
            if (pools == null || go == null)
            {
                return;
            }

            if (!mTrashDic.ContainsKey(pools))
            {
                mTrashDic.Add(pools, new List<GameObject>());
            }
            List<GameObject> goList = mTrashDic[pools];
            goList.Add(go);
        }

        public void Clear()
        {
            if (mTrashDic != null)
            {
                foreach (KeyValuePair<PrefabPools, List<GameObject>> item in mTrashDic)
                {
                    if (item.Key != null && item.Value != null)
                    {
                        for (int i = 0; i < item.Value.Count; i++)
                        {
                            item.Key.PushItem(item.Value[i]);
                        }
                        item.Value.Clear();
                    }
                }
                mTrashDic.Clear();
                // With the map null, a second Clear does nothing.
                mTrashDic = null;
            }
        }
    }
}
