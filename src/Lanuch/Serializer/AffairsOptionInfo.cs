/*
 * Holds one affairs option row as Unity serializes it: an ID, a context text, the soliloquy texts
 * for the start and the end, and a list of option ints. All of them are read-only through getters.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
    [System.Serializable]
    public class AffairsOptionInfo
    {
        [SerializeField]
        private int mID;
        [SerializeField]
        private string mContext;
        [SerializeField]
        private string mEndSoliloquy;
        [SerializeField]
        private string mSatrtSoliloquy;
        /// <summary>
        /// Option returns the serialized list object itself, so a caller that changes it changes
        /// the loaded data.
        /// </summary>
        [SerializeField]
        private List<int> mOption;

        public int ID { get { return mID; } }
        public string Context { get { return mContext; } }
        public string EndSoliloquy { get { return mEndSoliloquy; } }
        public string SatrtSoliloquy { get { return mSatrtSoliloquy; } }
        public List<int> Option { get { return mOption; } }
    }
}
