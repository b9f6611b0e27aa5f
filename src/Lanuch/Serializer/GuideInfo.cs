/*
 * Describes a guide made of steps. GuideInfo holds an ID, an array of GuidestepInfo steps, and two
 * integers named Important and Execute; each GuidestepInfo gives its index, mask and
 * hide-main-panel flags, a guide type and value, a panel name and button path, a direction,
 * position, size and skip position as Vector2, a description and a delay time.
 */
using UnityEngine;

namespace Civilization.Lanuch.Serializer
{
	[System.Serializable]
	public class GuideInfo
	{
		[SerializeField]
		private int mID;
		[SerializeField]
		private GuidestepInfo[] mArrays;
		[SerializeField]
		private int mImportant;
		[SerializeField]
		private int mExecute;

		public int ID { get { return mID; } }
		public GuidestepInfo[] Arrays { get { return mArrays; } }
		public int Important { get { return mImportant; } }
		public int Execute { get { return mExecute; } }
	}

	[System.Serializable]
    public class GuidestepInfo
    {
        /// <summary>
        /// mIndex is stored per step; nothing here requires it to match the step's position in the
        /// array.
        /// </summary>
        [SerializeField]
        private int mIndex;
        [SerializeField]
        private bool mMask;
        [SerializeField]
        private bool mHideMainPanel;
        [SerializeField]
        private int mGuideType;
        [SerializeField]
        private string mGuideValue;
        [SerializeField]
        private string mPanelName;
        [SerializeField]
        private string mButtonPath;
        [SerializeField]
        private int mGuideDirection;
        /// <summary>
        /// Pos, Size and SkipPos are Vector2 structs, so their getters return copies.
        /// </summary>
        [SerializeField]
        private Vector2 mPos;
        [SerializeField]
        private Vector2 mSize;
        [SerializeField]
        private string mDesc;
        [SerializeField]
        private Vector2 mSkipPos;
        [SerializeField]
        private float mDelayedTime;

        public int Index { get { return mIndex; } }
        public bool Mask { get { return mMask; } }
        public bool HideMainPanel { get { return mHideMainPanel; } }
        public int GuideType { get { return mGuideType; } }
        public string GuideValue { get { return mGuideValue; } }
        public string PanelName { get { return mPanelName; } }
        public string ButtonPath { get { return mButtonPath; } }
        public int GuideDirection { get { return mGuideDirection; } }
        public Vector2 Pos { get { return mPos; } }    
        public Vector2 Size { get { return mSize; } }
        public string Desc { get { return mDesc; } }
        public Vector2 SkipPos { get { return mSkipPos; } }
        public float DelayedTime { get { return mDelayedTime; } }
    }
}
