/*
 * Toggles named effect objects among the direct children of this UI object. Init rebuilds
 * effectsList from the current children. The play and deactivate methods compare each entry's
 * GameObject name with the given name and act on every match.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Civilization.GameLogic.UI
{
    public class TalentEffectGroup : UIBehaviour
    {
        public List<GameObject> effectsList = new List<GameObject>();

        public void PlayLineEffect(string name)
        {
            if (effectsList == null)
                return;
            for (int i = 0; i < effectsList.Count; i++)
            {
                // Activates every matching child that is inactive and leaves active ones alone.
                if (effectsList[i].name == name)
                    if (!effectsList[i].activeSelf)
                        effectsList[i].SetActive(true);
            }
        }

        public void DisactiveLineEffect(string name)
        {
            if (effectsList == null)
                return;
            for (int i = 0; i < effectsList.Count; i++)
            {
                if (effectsList[i].name == name)
                    effectsList[i].SetActive(false);
            }
        }

        public void DisactiveAll()
        {
            if (effectsList == null)
                return;
            for (int i = 0; i < effectsList.Count; i++)
            {
                effectsList[i].SetActive(false);
            }
        }

        public void Init()
        {
            // Clears the list and adds each direct child in hierarchy order; children added later
            // are not tracked until Init runs again.
            base.Start();
            if (effectsList != null)
            {
                effectsList.Clear();
                for (int i = 0; i < transform.childCount; i++)
                {
                    effectsList.Add(transform.GetChild(i).gameObject);
                }
            }
        }

        public void Destroy()
        {
            // Only empties the list; the effect objects themselves are not destroyed.
            if (effectsList != null)
            {
                effectsList.Clear();
            }
        }
    }
}
