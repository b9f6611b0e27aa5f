/*
 * Read-only record mapping a level band, StartLevel to EndLevel, to an integer ExpRatio under an
 * ID. The class neither orders the bounds nor defines how ExpRatio scales experience.
 */
using System;
using UnityEngine;
namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class ExpLevelDiffInfo
    {
        [SerializeField]
        private int mID;
        [SerializeField]
        private int mStartLevel;
        [SerializeField]
        private int mEndLevel;
        [SerializeField]
        private int mExpRatio;

        public int ID { get { return mID; } }
        public int StartLevel { get { return mStartLevel; } }
        public int EndLevel { get { return mEndLevel; } }
        public int ExpRatio { get { return mExpRatio; } }
    }
}
