/*
 * Plays a configured list of timed UI tweens on CText objects registered with StartPlay. Awake
 * checks the entries in Mlist and finds the time the last tween ends. Update then runs a clock for
 * each registered text and starts each entry once its startTime is reached. The tweening itself is
 * handed to the static UiAniCall delegate. When a text's clock passes the last end time, its
 * overCall gets the text and its type, and the text is dropped.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.Lanuch.Utils
{
    public class UIAnimationMono : MonoBehaviour
    {

        public enum AnimationType
        {
            MOVE,
            ROTATE,
            SCALE,
            ALPHA,
        }

        public enum TweenMethod
        {
            Linear,
            EaseIn,
            EaseOut,
            EaseInOut,
            BounceIn,
            BounceOut
        }

        public class AnimationObj
        {
            public CText txt;
            public float count;
            public Vector3 startPos = Vector3.zero;
            public Vector3 startScale = Vector3.one;
            public Vector3 startRot = Vector3.zero;
            public float startAlpha = 1;
            public Vector3 endPos = Vector3.zero;
            public Vector3 endScale = Vector3.one;
            public Vector3 endRot = Vector3.zero;
            public float endAlpha;
            /// <summary>
            /// Receives the same type value that was passed to StartPlay. This lets one handler
            /// tell the different registrations apart.
            /// </summary>
            public delegate void AnimationOverCall(CText txt, int type);
            public AnimationOverCall overCall;
            public int type;
            /// <summary>
            /// Holds the indexes of Mlist entries already handed to UiAniCall for this text, so
            /// each entry starts at most once.
            /// </summary>
            public List<int> HasDoneList = Launch.Helpers.AllocHelper.CreateList<int>(0);
        }

        [System.Serializable]
        public class AnimationData
        {
            public AnimationType type;          //类型
            /// <summary>
            /// The meaning depends on type. For MOVE it is added to the current position. For
            /// ROTATE and SCALE it is the end value itself. For ALPHA, x is the target alpha.
            /// </summary>
            public Vector3 offsetVec3 = Vector3.zero;           //初始到终了的偏移量transform.pos transform.rotate transform.scale
            public float startTime;
            public float costTime;
            public TweenMethod method;
        }

        public delegate void UIAnimationCall(GameObject obj, AnimationType type, Vector3 start, Vector3 end, float cost, TweenMethod method);
        /// <summary>
        /// Static, so every instance shares one tween runner. Until it is set, no entry ever
        /// starts.
        /// </summary>
        public static UIAnimationCall UiAniCall = null;

        public List<AnimationData> Mlist = Launch.Helpers.AllocHelper.CreateList<AnimationData>(0);
        private float MaxTime = -1;
        private List<AnimationObj> mTextList = Launch.Helpers.AllocHelper.CreateList<AnimationObj>(0);
        private Vector4 tmpVec4 = Vector4.zero;
        private Vector3 tmpVec3 = Vector3.zero;
        private Vector3 endVec3 = Vector3.zero;

        private bool bDataChecked = false;
        public bool CheckData = false;
        /// <summary>
        /// Stops at the first bad entry and leaves bDataChecked false, which makes Update do
        /// nothing. An entry is bad if costTime ≤ 0, startTime &lt; 0, or an ALPHA target is
        /// outside 0–1.
        /// </summary>
        void Awake()
        {
            MaxTime = -1;
            bDataChecked = false;
            for (int i = 0; i < Mlist.Count; i++)
            {
                if (Mlist[i].costTime <= 0 || Mlist[i].startTime < 0)
                    return;
                if (Mlist[i].type == AnimationType.ALPHA)
                {
                    float tmpNum = Mlist[i].offsetVec3.x;
                    if ((tmpNum > 1) || (tmpNum < 0))
                        return;
                }

                // MaxTime is the latest startTime + costTime. For example, entries (0, 0.5) and
                // (0.3, 1) give 1.3. With an empty Mlist it stays −1, so every text finishes on
                // its first frame.
                float nowEndTime = Mlist[i].startTime + Mlist[i].costTime;
                if (MaxTime < nowEndTime)
                {
                    MaxTime = nowEndTime;
                }
            }
            bDataChecked = true;
        }

        // Use this for initialization
        void Start()
        {
 
        }

        /// <summary>
        /// 启动动画
        /// </summary>
        /// <param name="txt"></param>
        /// <param name="type"></param>
        /// <param name="call"></param>
        public void StartPlay(CText txt, int type, AnimationObj.AnimationOverCall call)
        {
            // A text that is already animating is ignored, so a second call cannot restart it or
            // replace its callback.
            for (int i = 0; i < mTextList.Count; i++)
            {
                if (mTextList[i].txt == txt)
                    return;
            }
            AnimationObj tmpAniObj = new AnimationObj();
            tmpAniObj.txt = txt;
            tmpAniObj.type = type;
            tmpAniObj.count = 0;
            tmpAniObj.startPos = txt.transform.localPosition;
            tmpAniObj.startRot = txt.transform.localEulerAngles;
            tmpAniObj.startScale = txt.transform.localScale;
            tmpAniObj.startAlpha = 1;
            tmpAniObj.overCall = call;
            tmpAniObj.HasDoneList.Clear();
            MaskableGraphic tmpMaskGraphic = txt.GetComponent<MaskableGraphic>();
            if (tmpMaskGraphic != null)
            {
                // A Color converts to Vector4, so w is the alpha.
                tmpVec4 = tmpMaskGraphic.color;
                tmpAniObj.startAlpha = tmpVec4.w;
            }
            mTextList.Add(tmpAniObj);
        }


        // Update is called once per frame
        void Update()
        {
            // Setting CheckData, for example from the inspector, checks Mlist again and recomputes
            // MaxTime after edits.
            if (CheckData)
            {
                CheckData = false;
                Awake();
            }
            if (!bDataChecked)
                return;
            // The loop runs backwards so RemoveAt does not skip the next entry.
            for (int i = mTextList.Count - 1; i >= 0; i--)
            {
                if (mTextList[i].txt == null)
                {
                    mTextList.RemoveAt(i);
                    continue;
                }

                for (int k = 0; k < Mlist.Count; k++)
                {
                    if (mTextList[i].HasDoneList.Contains(k))
                    {
                        continue;
                    }
                    // count starts at 0 and only grows after this check, so entries with startTime
                    // 0 fire on the first frame.
                    if (mTextList[i].count >= Mlist[k].startTime)
                    {
                        PlayAnimation(k, mTextList[i]);
                    }
                }

                // The callback runs before removal. The clock must pass MaxTime by at least one
                // frame, so the last tween has been handed off before the finish is reported.
                if (mTextList[i].count > MaxTime)
                {
                    if (mTextList[i].overCall != null)
                        mTextList[i].overCall(mTextList[i].txt, mTextList[i].type);
                    mTextList.RemoveAt(i);
                }
                else
                    mTextList[i].count += Time.deltaTime;
            }
        }

        private void PlayAnimation(int i, AnimationObj data)
        {
            if (i < 0 || i > Mlist.Count - 1 || data == null)
                return;
            if (UiAniCall != null)
            {
                // The start value is read from the text at the moment the entry fires, not from
                // the values saved in StartPlay. Earlier tweens therefore carry into later ones.
                tmpVec3 = GetStartVec3(i, data);
                endVec3 = Mlist[i].offsetVec3;
                // Only MOVE is relative. For example, at (0,10,0) with offset (50,0,0), it ends at
                // (50,10,0).
                if (Mlist[i].type == AnimationType.MOVE)
                {
                    endVec3 += tmpVec3;
                }

                // The entry is marked done only when UiAniCall exists, so without a runner the
                // same entry is tried again every frame.
                data.HasDoneList.Add(i);
                UiAniCall(data.txt.gameObject, Mlist[i].type, tmpVec3, endVec3, Mlist[i].costTime, Mlist[i].method);
            }
        }

        private Vector3 GetStartVec3(int index, AnimationObj data)
        {
            if (data == null || data.txt == null)
                return Vector3.zero;
            AnimationType tmpType = Mlist[index].type;
            if (tmpType == AnimationType.MOVE)
            {
                return data.txt.transform.localPosition;
            }
            else if (tmpType == AnimationType.ROTATE)
            {
                return data.txt.transform.localEulerAngles;
            }
            else if (tmpType == AnimationType.SCALE)
            {
                return data.txt.transform.localScale;
            }
            else if (tmpType == AnimationType.ALPHA)
            {
                tmpVec3 = Vector3.zero;
                MaskableGraphic tmpMaskGraphic = data.txt.GetComponent<MaskableGraphic>();
                if (tmpMaskGraphic != null)
                {
                    // For ALPHA, only x carries a value: the current alpha.
                    tmpVec3.x = tmpMaskGraphic.color.a;
                }
                return tmpVec3;
            }
            return Vector3.zero;
        }
    }
}
