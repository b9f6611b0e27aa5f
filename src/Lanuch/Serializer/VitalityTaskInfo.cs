/*
 * Serializable Unity record for one vitality task: ID, max count, value, sort type, name and
 * description text, a LocalType, a TargetPos string, an int CloseActivityPanel and a list of
 * SS_ItemInfo parameters. Everything is exposed through getters only, so instances are filled from
 * serialized data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace Civilization.Lanuch.Serializer
{
    [Serializable]
    public class VitalityTaskInfo
    {
        [SerializeField]
        private int mID;

        [SerializeField]
        private int mMaxCount;

        [SerializeField]
        private int mValue;

        [SerializeField]
        private int mSortType;

        [SerializeField]
        private string mVitalityName;

        [SerializeField]
        private string mVitalityDes;

        [SerializeField]
        private LocalType mLocal;

        [SerializeField]
        private string mTargetPos;

        [SerializeField]
        private int mCloseActivityPanel;

        [SerializeField]
        private List<SS_ItemInfo> mParams;

        public int ID
        {
            get { return mID; }
        }

        public int MaxCount
        {
            get { return mMaxCount; }
        }

        public int Value
        {
            get { return mValue; }
        }

        public int SortType
        {
            get { return mSortType; }
        }

        public string VitalityName
        {
            get { return mVitalityName; }
        }

        public string VitalityDes
        {
            get { return mVitalityDes; }
        }

        public LocalType Local
        {
            get { return mLocal; }
        }

        public string TargetPos
        {
            get { return mTargetPos; }
        }

        public int CloseActivityPanel
        {
            get { return mCloseActivityPanel; }
        }

        /// <summary>
        /// Returns the stored list itself, not a copy, so adding or removing items through it
        /// changes this record's data.
        /// </summary>
        public List<SS_ItemInfo> Params
        {
            get { return mParams; }
        }
    }
}
