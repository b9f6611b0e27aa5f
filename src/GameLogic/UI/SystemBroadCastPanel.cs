/*
 * Scrolls a broadcast message leftward across one of two banners: text with Priority 0 goes to the
 * BG2 banner, any other to BG. PlayBroadCast subscribes to the broadcast's finish and replay
 * events and calls Moving, which fills the text, places it at the start point and resets the
 * elapsed time t. OnUpdate, registered per fixed frame in OnStart, lerps the text from start to
 * end over the broadcast's Timer, then counts Step up until it equals Count and destroys the
 * broadcast. The finish handler hides both banners and re-dispatches OnFinish from the panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.Launch.Event;
using Civilization.GameLogic.Define;

namespace Civilization.GameLogic.UI
{
    public class SystemBroadCastPanel : IPanel
    {
        /// <summary>
        /// Set true by Moving and false only by the finish handler; OnUpdate destroying the
        /// broadcast does not clear it.
        /// </summary>
        public bool bRunning { get; private set; }
        /// <summary>
        /// Event id used both when listening on the broadcast and when the panel re-dispatches
        /// completion.
        /// </summary>
        public const int OnFinish = 10001;

        public SystemBroadCastPanel() : base("SystemBroadCastPanel", true) {}

        private UnityEngine.UI.Extends.CText mText;
        private UnityEngine.RectTransform rectTransform;
        /// <summary>
        /// Seconds elapsed in the current pass; divided by Timer to give the lerp fraction.
        /// </summary>
        private float t = 0f;
        private UnityEngine.GameObject mBg;
        private UnityEngine.UI.Extends.CText mText2;
        private UnityEngine.GameObject mBg2;
        private UnityEngine.UI.CRawImage mBg3;
        /// <summary>
        /// Horizontal endpoints of the scroll, recomputed by Moving for whichever text is active.
        /// </summary>
        private UnityEngine.Vector3 start;
        private UnityEngine.Vector3 end;
        private BroadCastInfo mBroadCast;

        public override void OnStart()
        {
            mText = GetChild<UnityEngine.UI.Extends.CText>("BG/Mask/Text");
            if (mText != null)
            {
                mText.font = UnityEngine.UI.Extends.AtlasManager.Instance.GetFont("DefaultFont").font;
            }
            rectTransform = GetChild<UnityEngine.RectTransform>("BG/Mask/Text");
            mBg = GetChild("BG");
            if (mBg != null)
            {
                // Both banners start hidden; Moving shows the one matching the priority.
                mBg.gameObject.SetActive(false);
            }

            mText2 = GetChild<UnityEngine.UI.Extends.CText>("BG2/Mask/Text");
            mBg2 = GetChild("BG2");
            if (mBg2 != null)
            {
                mBg2.gameObject.SetActive(false);
            }
            mBg3 = GetChild<CRawImage>("BG2/Mask/Bg");
            API.UITools.SetRawImage(mBg3, ResourceDefine.ChinaActivityTexPath, "BroadCastBg");

            // Drives OnUpdate every fixed frame until OnDestroy removes it.
            API.FixedUpdateFrame.Add(this, OnUpdate);
            base.OnStart();
        }

        public override void OnShow(VarStore varStore = null)
        {

            base.OnShow(varStore);
        }

        public void PlayBroadCast(BroadCastInfo broadCast)
        {
            if(broadCast == null)
            {
                return;
            }
            // Subscribes to the broadcast's completion and replay events before starting the first
            // pass.
            broadCast.AddEventListener(OnFinish, OnFinishHandler);
            broadCast.AddEventListener(BroadCastInfo.OnPlayAgain, OnPlayAgainHandler);

            Moving(broadCast);
        }

        private void OnPlayAgainHandler(BubbleEventBase bEvent)
        {
            if (bEvent != null)
            {
                // Replay data must carry the BroadCastInfo to restart as its first object;
                // anything else is ignored.
                BubbleEvent be = bEvent as BubbleEvent;
                if (be != null && be.data != null && be.data.GetCount() > 0)
                {
                    BroadCastInfo info = be.data.GetObject(0) as BroadCastInfo;
                    if(info != null)
                    {
                        Moving(info);
                    }
                }
            }
        }

        private void OnFinishHandler(BubbleEventBase bEvent)
        {
            if (bEvent != null)
            {
                bRunning = false;
                t = 0f;

                // Hides both banners regardless of which one was used.
                mBg.gameObject.SetActive(false);
                mBg2.gameObject.SetActive(false);
                
                BubbleEvent be = bEvent as BubbleEvent;
                if (be != null)
                {
                    // Forwards completion to the panel's own listeners with no data.
                    DispatchEvent(new BubbleEvent(OnFinish, null));
                }
            }
        }

        private void Moving(BroadCastInfo broadCast)
        {
            if (broadCast == null)
            {
                return;
            }
            bRunning = true;
            mBroadCast = broadCast;
            VarStore vs = VarStore.CreateVarStore();
            t = 0f;
            
            //策划要求：有gm命令用发光特效字体，其他用普通字体同样向左移动，只是滚动时间不同
            if (broadCast.Priority == 0)
            {
                mText2.text = broadCast.Content;
                mBg2.gameObject.SetActive(true);
            }
            else
            {
                mText.text = broadCast.Content;
                mBg.gameObject.SetActive(true);
            }
            UnityEngine.UI.Extends.CText moveText = broadCast.Priority == 0 ? mText2 : mText;
            // Start and end sit half of (1024 + text width) right and left of centre, so the whole
            // text begins right of and ends left of a 1024-unit span; width 476 gives start x 750
            // and end x -750.
            start = new UnityEngine.Vector3((1024 + moveText.preferredWidth) / 2, 0, 0);
            end = new UnityEngine.Vector3(-(1024 + moveText.preferredWidth) / 2, 0, 0);

            moveText.transform.localPosition = start;
            if (broadCast.Priority != 0)
            {
                // Non-zero priority scrolls at about 100 units per second: width 476 gives
                // ceil(1500 / 100) = 15 seconds. Priority 0 keeps the Timer the broadcast already
                // has.
                broadCast.Timer = UnityEngine.Mathf.CeilToInt((1024 + mText.preferredWidth)*1.0f / 100);
            }
        }

        private void OnUpdate(BubbleEventBase bEvent)
        {
            if(mBroadCast != null)
            {
                // A Timer of zero or less skips movement and goes straight to step counting.
                if(mBroadCast.Timer > 0 && t < mBroadCast.Timer)
                {
                    t += UnityEngine.Time.deltaTime;
                    if (mBroadCast.Priority == 0)
                    {
                        mText2.transform.localPosition = UnityEngine.Vector3.Lerp(start, end, t / mBroadCast.Timer);
                    }
                    else
                    {
                        mText.transform.localPosition = UnityEngine.Vector3.Lerp(start, end, t / mBroadCast.Timer);
                    }
                }
                else
                {
                    // After a pass ends, Step rises once per update; when it equals Count the
                    // broadcast is destroyed and further updates do nothing.
                    mBroadCast.Step++;
                    if(mBroadCast.Step == mBroadCast.Count)
                    {
                        mBroadCast.Destroy();
                        mBroadCast = null;
                    }
                }
            }
        }

        public override void OnHide()
        {
            if(mText != null)
            {
                // Only the normal text is cleared; the Priority 0 text keeps its content.
                mText.text = string.Empty;
            }
            base.OnHide();
        }

        public override void OnDestroy()
        {
            // Unregistering stops OnUpdate from running after the panel is destroyed.
            API.FixedUpdateFrame.Remove(this);
            mText = null;
            mText2 = null;
            base.OnDestroy();
        }
    }
}
