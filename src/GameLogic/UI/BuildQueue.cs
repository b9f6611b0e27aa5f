/*
 * Shows one slot of a building queue: whether it is idle or busy, and how long its current build
 * has left. After construction, OnStart must run first to look up the child objects, because
 * OnShow, ClearData and the timer callback all use them. OnShow clears the slot, then starts a
 * countdown whose key is built from the slot index. Each tick updates the time label and swaps the
 * timer background for a free button once the time left is within the configured FreeTime. Clicks
 * bubble FreeSpeedUp or LocalPosition events carrying the build type and chunk id, and OnDestroy
 * stops the timer and removes the listeners.
 */
using UnityEngine;
using UnityEngine.UI;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.Service;
using UnityEngine.UI.Extends;
using Civilization.GameLogic.Define;
using Civilization.Launch.Event;
using Civilization.Core.Var;
using Civilization.Core.Timer;
namespace Civilization.GameLogic.UI
{
    public class BuildQueue : Civilization.Launch.Event.EventDispatcher
    {
        /// <summary>
        /// Event ids bubbled to listeners; both payloads hold two ints in order: build type, then
        /// chunk id.
        /// </summary>
        public const int FreeSpeedUp = 1001;
        public const int LocalPosition = 1002;
        private UnityEngine.GameObject mRoot;    
        private UnityEngine.GameObject mTimerRoot;
        private UnityEngine.GameObject mTimerBg;
        private UnityEngine.UI.Extends.CText mTimer;
        private UnityEngine.UI.Button mFreeBtn;
        private UnityEngine.UI.CRawImage mFreeBtnImg;
        private UnityEngine.GameObject mItemIcon;
        private UnityEngine.UI.Extends.CButton mLoaclPosition;
        private AutoRotateMono autoRotate;
        private GameObject mFreeObj;
        private long mFreeTime;
        private bool _buseing;
        public int mBuildType { get; private set; }
        public int mBlanKID { get; private set; }
        public int mBuildLevel { get; private set; }
        public int mIndex { get; private set; }
        /// <summary>
        /// The setter only acts when the value changes, and it shows the "State/Sleep" object while
        /// the slot is idle.
        /// </summary>
        public bool bUseing
        {
            get
            {
                return _buseing;
            }
            set
            {
                if (_buseing != value)
                {
                    _buseing = value;
                    mFreeObj.SetActive(!_buseing);
                }
            }
        }
        /// <summary>
        /// Only stores the root and index; children are resolved later in OnStart.
        /// </summary>
        public BuildQueue(GameObject go, int index)
        {
            mRoot = go;
            mIndex = index;
        }

        public void OnStart()
        {       
            // With no root, every child field stays null, so later calls that touch them would
            // fail.
            if (mRoot == null)
            {
                return;
            }
            mLoaclPosition = API.UITools.GetChild<UnityEngine.UI.Extends.CButton>("BG", mRoot);
            mLoaclPosition.onClick.AddListener(OnLocalHanlder);
            mTimerRoot = API.UITools.GetChild("TimeRoot", mRoot);
            mTimerBg = API.UITools.GetChild("TimeRoot/imgTxtBg", mRoot);
            mTimer = API.UITools.GetChild<UnityEngine.UI.Extends.CText>("TimeRoot/imgTxtBg/CText", mRoot);
            mFreeBtn = API.UITools.GetChild<UnityEngine.UI.Button>("TimeRoot/FreeButton", mRoot);
            mItemIcon = API.UITools.GetChild("State", mRoot);
            autoRotate = API.UITools.GetChild<AutoRotateMono>("State", mRoot);
            mFreeObj = API.UITools.GetChild("State/Sleep", mRoot);
            autoRotate.enabled = false;
            mFreeBtn.onClick.AddListener(OnClickFreeHandler);
            mFreeBtn.gameObject.SetActive(false);
            mFreeBtnImg = API.UITools.GetChild<UnityEngine.UI.CRawImage>("TimeRoot/FreeButton", mRoot);
            API.UITools.SetRawImage(mFreeBtnImg, ResourceDefine.LanguageTexPath, "UI_BuildFunc_FreeSpeed");
            // FreeTime is a seconds threshold read from game config with 0 as the parse fallback;
            // remaining times at or below it count as free.
            mFreeTime = API.StringHelper.LongParse(API.Text.GetGameConfigString("FreeTime"),0);
            bUseing = false;
            // Needed because _buseing already defaults to false, so the setter call above sees no
            // change and would not toggle the Sleep object.
            mFreeObj.SetActive(!bUseing);
        }
        private void OnLocalHanlder()
        {
            // Clicking the background only bubbles a position event while a build is running in
            // this slot.
            if (bUseing)
            {
                VarStore var = VarStore.CreateVarStore();
                var.AddInt(mBuildType);
                var.AddInt(mBlanKID);
                DispatchEvent(new BubbleEvent(LocalPosition, var));
            }
        }
        private void OnClickFreeHandler()
        {
            VarStore var = VarStore.CreateVarStore();
            var.AddInt(mBuildType);
            var.AddInt(mBlanKID);
            DispatchEvent(new BubbleEvent(FreeSpeedUp, var));
        }
        /// <summary>
        /// A null info leaves the slot cleared and marked idle.
        /// </summary>
        public void OnShow(SBuildingInfo mBuildInfo)
        {
            ClearData();
            if (mBuildInfo != null)
            {
                mBuildType = mBuildInfo.mBuildType;
                mBlanKID = mBuildInfo.mChunkID;
                mBuildLevel = mBuildInfo.mBuildLevel;
                SetTimer(mBuildInfo);
            }
            else
            {
                bUseing = false;
            }
            
        }
        private void ClearData()
        {
            PlayBuild(false);
            mItemIcon.SetActive(true);
            mTimerRoot.SetActive(false);
            mBuildType = 0;
            mBlanKID = 0;
            mBuildLevel = 0;
        }
        /// <summary>
        /// Stopping also resets the rotation to zero so the state icon comes to rest upright
        /// instead of at its last angle.
        /// </summary>
        private void PlayBuild(bool play)
        {
            if (autoRotate!= null)
            {
                autoRotate.enabled = play;
                if (!play)
                {
                    autoRotate.transform.eulerAngles = Vector3.zero;
                }
            }
        }
        private void SetTimer(SBuildingInfo Item)
        {
            // Each slot index gets its own timer key, and an existing timer is destroyed first so
            // one slot never runs two countdowns.
            string mKEY = API.StringHelper.StringBuilder("TIME_ITME_", mIndex);
            if (Civilization.Core.Helpers.Helper.Timer.IsHaveTimer(mKEY))
            {
                Civilization.Core.Helpers.Helper.Timer.DestroyTimer(mKEY);
            }
            long mTime = Item.Timer;
            // A zero or negative time means the build is finished, so the slot goes back to idle
            // with the timer hidden.
            if (mTime <= 0)
            {
                mTime = 0;            
                bUseing = false;
                ClearData();
                mItemIcon.SetActive(true);
                mTimerRoot.SetActive(false);
            }
            else
            {
                mFreeBtn.gameObject.SetActive(false);
                mTimerRoot.SetActive(true);
                mTimerBg.gameObject.SetActive(true);
                PlayBuild(true);
                mTimer.text = API.Tools.ConvertSecondToDate(mTime);
                // For example, with FreeTime 300 and 280 seconds left, the free button replaces
                // the timer background and the state icon right away.
                if (Free(mTime))
                {
                    mFreeBtn.gameObject.SetActive(true);
                    mTimerBg.gameObject.SetActive(false);
                    mItemIcon.SetActive(false);
                }
                bUseing = true;
                Civilization.Core.Helpers.Helper.Timer.CreateCountTimer(mKEY, mTime, new OnTimerCountEvent(OnTimerCount));
            }
        }
        /// <summary>
        /// Called each tick with the remaining seconds; at zero the slot becomes idle and is
        /// cleared.
        /// </summary>
        private void OnTimerCount(int iCount, VarStore varStore)
        {
            if (iCount > 0)
            {
                mTimer.text = API.Tools.ConvertSecondToDate(iCount);
                if (Free(iCount))
                {
                    mFreeBtn.gameObject.SetActive(true);
                    mTimerBg.gameObject.SetActive(false);
                    mItemIcon.SetActive(false);
                }
                else
                {
                    mTimerBg.gameObject.SetActive(true);
                    mItemIcon.SetActive(true);
                }
            }
            else
            {
                mTimerRoot.SetActive(false);
                mFreeBtn.gameObject.SetActive(false);
                bUseing = false;
                ClearData();
            }
        }
        private bool Free(long mTimer)
        {
            return mTimer <= mFreeTime;
        }
        /// <summary>
        /// Stops this slot's countdown before clearing so no later tick reaches the nulled fields;
        /// mIndex -1 marks the slot as torn down.
        /// </summary>
        public void OnDestroy()
        {
            string mKEY = API.StringHelper.StringBuilder("TIME_ITME_", mIndex);
            if (Civilization.Core.Helpers.Helper.Timer.IsHaveTimer(mKEY))
            {
                Civilization.Core.Helpers.Helper.Timer.DestroyTimer(mKEY);
            }
            bUseing = false;
            mIndex = -1;
            ClearData();
            if (mTimer != null)
            {
                mTimer = null;
            }
            if (mFreeBtn != null)
            {
                mFreeBtn.onClick.RemoveListener(OnClickFreeHandler);
                mFreeBtn = null;
            }
           
            if (mLoaclPosition != null)
            {
                mLoaclPosition.onClick.RemoveListener(OnLocalHanlder);
                mLoaclPosition = null;
            }
            if (mTimerRoot != null)
            {
                mTimerRoot = null;
            }
        }
    }
}
