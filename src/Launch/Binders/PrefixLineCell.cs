/*
 * Draws a link line between talent nodes, identified by ConditionID and PointID. The Active setter
 * switches every CStateImage in lines to state 1 or state 0. Start forces the inactive state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI.Extends;

namespace Civilization.Launch.Binders
{
    public class PrefixLineCell : MonoBehaviour
    {
        [SerializeField]
        private int m_conditionID;
        public int ConditionID
        {
            get { return m_conditionID; }
        }

        [SerializeField]
        private int m_pointID;
        public int PointID
        {
            get { return m_pointID; }
        }

        //激活状态为1，未激活状态为0
        private const int INACTIVESTATE = 0;
        private const int ACTIVESTATE = 1;

        private bool active;
        /// <summary>
        /// Write-only. The state is applied to the lines as soon as it is set.
        /// </summary>
        public bool Active { set { active = value; if (active)Activate(); else InActivate(); } }

        public List<CStateImage> lines;

        // Use this for initialization
        void Start()
        {
            // Start runs after the cell is set up, so if Active was set to true before Start, this
            // call turns the lines back to inactive.
            InActivate();
        }

        // Update is called once per frame
        void Update()
        {
        }

        private void Activate()
        {
            // Null or empty lists and null entries are skipped, so partly wired prefabs don't
            // throw.
            if (lines != null && lines.Count > 0)
            {
                for (int i = 0; i < lines.Count; i++)
                {
                    if (lines[i] != null)
                    {
                        lines[i].SetState(ACTIVESTATE, false);
                    }
                }
            }
        }

        private void InActivate()
        {
            if (lines != null && lines.Count > 0)
            {
                for (int i = 0; i < lines.Count; i++)
                {
                    if (lines[i] != null)
                    {
                        lines[i].SetState(INACTIVESTATE, false);
                    }
                }
            }
        }
    }
}
