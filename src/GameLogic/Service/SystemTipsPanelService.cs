/*
 * Queues scrolling system texts and feeds them one by one to the tips panel. Three paths pull from
 * the head of the queue: a repeating 0.3 s timer, the panel-opened event and the panel-done event.
 * An item leaves the queue only when the panel's Play accepts it. Non-server texts are not queued
 * again while the same type and text are queued or already on the panel. Once the queue is empty
 * and nothing is playing, the panel hides and the idle delay starts. DelayDestroy stops the
 * service, and Stop keeps the queue for the next Start.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Interface;
using Civilization.Core.Timer;
using Civilization.Core.Var;
using Civilization.GameLogic.UI;
using Civilization.Launch;
using Civilization.Launch.Event;
using Civilization.Lanuch.SystemText;
using System.Collections.Generic;
using UnityEngine;

namespace Civilization.GameLogic.Service
{
    public class SystemTipsPanelService : BaseService, IDelayDestroy
    {
        public bool Destroied { get; set; }

        private SystemTipsPanel mPanel;

        /// <summary>
        /// FIFO of texts waiting to play; index 0 is always the next candidate.
        /// </summary>
        private List<TypeConntext> mCacheList;

        private Utils.ServiceDelayAction serviceDelayAction;

        public SystemTipsPanelService()
        {

        }


        public override bool Create()
        {
            if (base.Create())
            {
                mCacheList = new List<TypeConntext>();
                // Started when the panel goes idle and reset whenever a text plays.
                serviceDelayAction = new Utils.ServiceDelayAction(this, 60);

                return true;
            }
            return false;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                mPanel = Helper.GUI.ShowPanelHighest<SystemTipsPanel>(varStore, true);
                mPanel.AddEventListener((int)EventID.SYSTEMTIPS_OPENED, OnPanelShowHandler);
                mPanel.AddEventListener((int)EventID.SYSTEMTIPS_DONE, PlayNextHandler);
                // Depth is raised by one before OrderLayer runs, so the layer order is recomputed
                // with the new depth.
                mPanel.Deep += 1;
                mPanel.OrderLayer();
                // The timer name must match the one passed to DestroyTimer in Stop, or the timer
                // keeps firing after the panel is gone.
                Helper.Timer.CreateRepeatTimer("SYSTEMTEXT_TRYTO_PLAY", 0.3f, TryToPlay);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Unlike the event handlers, this does not check CanPlay and relies on Play's result. A
        /// text that Play rejects stays at the head and is retried on the next 0.3 s tick, and the
        /// texts behind it wait.
        /// </summary>
        private void TryToPlay(VarStore varStore)
        {
            if (mCacheList != null && mCacheList.Count > 0)
            {
                TypeConntext tc = mCacheList[0];
                if (mPanel.Play(tc.type, tc.Conntext))
                {
                    if (!mPanel.IsShow())
                    {
                        mPanel.OnShow();
                    }
                    mCacheList.RemoveAt(0);
                    serviceDelayAction.Reset();
                }
            }
        }

        /// <summary>
        /// 播放下一条滚动公告
        /// </summary>
        private void PlayNextHandler(BubbleEventBase bEvent)
        {
            if (mPanel != null && mPanel.CanPlay)
            {
                if (mCacheList != null && mCacheList.Count > 0)
                {
                    TypeConntext tc = mCacheList[0];
                    if (mPanel.Play(tc.type, tc.Conntext))
                    {
                        if (!mPanel.IsShow())
                        {
                            mPanel.OnShow();
                        }
                        mCacheList.RemoveAt(0);
                        serviceDelayAction.Reset();
                    }
                }
                else
                {
                    if (mPanel.PlayingCount == 0)
                    {
                        mPanel.OnHide();
                        serviceDelayAction.Start();
                    }
                }
            }

        }

        /// <summary>
        /// 播放当前一条缓存的滚动公告
        /// </summary>
        private void OnPanelShowHandler(BubbleEventBase bEvent)
        {
            // Plays the queued head as soon as the panel reports it is open, without waiting for
            // the next timer tick.
            if (mPanel != null && mPanel.CanPlay && mCacheList != null && mCacheList.Count > 0)
            {
                TypeConntext tc = mCacheList[0];
                if (mPanel.Play(tc.type, tc.Conntext))
                {
                    if (!mPanel.IsShow())
                    {
                        mPanel.OnShow();
                    }
                    mCacheList.RemoveAt(0);
                    serviceDelayAction.Reset();
                }
            }
        }

        /// <summary>
        /// 播放滚动公告，无法立即播放时放入缓存队列
        /// </summary>
        /// <param name="content"></param>
        /// <param name="type"></param>
        public void ShowSystemText(string content, SystemType type = SystemType.Text, bool ServerMsg = false)
        {
            if (mPanel != null)
            {
                if (!mPanel.IsShow())
                {
                    mPanel.OnShow();
                }
                if (mPanel.CanPlay)
                {
                    if (mPanel.Play(type, content))
                    {
                        serviceDelayAction.Reset();
                    }
                    else
                    {
                        CacheSystemText(content, type, ServerMsg);
                    }
                }
                else
                {
                    CacheSystemText(content, type, ServerMsg);
                }

            }
            else
            {
                CacheSystemText(content, type, ServerMsg);
            }
        }

        /// <summary>
        /// 滚动信息缓存，将其放入播放队列
        /// </summary>
        /// <param name="content"></param>
        /// <param name="type"></param>
        private void CacheSystemText(string content, SystemType type, bool ServerMsg)
        {
            if (mCacheList != null)
            {
                if (ServerMsg)
                {
                    if (mPanel != null)
                    {
                        TypeConntext tc = new TypeConntext(type, content);
                        mCacheList.Add(tc);
                    }
                }
                else
                {
                    if (!Exist(content, type))
                    {
                        if (mPanel != null)
                        {
                            if (!mPanel.Exist(content, type))
                            {
                                TypeConntext tc = new TypeConntext(type, content);
                                mCacheList.Add(tc);
                            }
                        }
                        else
                        {
                            TypeConntext tc = new TypeConntext(type, content);
                            mCacheList.Add(tc);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 检测相同类型的滚动公告是否存在，如果存在返回True
        /// </summary>
        /// <param name="content"></param>
        /// <param name="type"></param>
        private bool Exist(string content, SystemType type)
        {
            if (mCacheList != null)
            {
                TypeConntext tc = null;
                for (int i = 0; i < mCacheList.Count; i++)
                {
                    tc = mCacheList[i];
                    if (tc != null)
                    {
                        if (tc.type == type && tc.Conntext == content)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Removes the listeners and the named timer, then destroys the panel. mCacheList is kept,
        /// so queued texts play after the next Start.
        /// </summary>
        public override bool Stop()
        {
            if (base.Stop())
            {
                mPanel.RemoveEventListener((int)EventID.SYSTEMTIPS_OPENED, OnPanelShowHandler);
                mPanel.RemoveEventListener((int)EventID.SYSTEMTIPS_DONE, PlayNextHandler);
                Helper.Timer.DestroyTimer("SYSTEMTEXT_TRYTO_PLAY");
                Helper.GUI.DestroyPanel<SystemTipsPanel>();
                mPanel = null;
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                // Destroied is set first, then the delay action is destroyed and the queue is
                // emptied.
                Destroied = true;
                serviceDelayAction.Destroy();
                mCacheList.Clear();
                Helper.GUI.DestroyPanel<SystemTipsPanel>();
                return true;
            }
            return false;
        }

        public override bool Reset()
        {
            return base.Reset() ? true : false;
        }

        public void DelayDestroy()
        {
            Stop();
        }

        /// <summary>
        /// An immutable pair of text type and content; the private setters allow assignment only in
        /// the constructor.
        /// </summary>
        class TypeConntext
        {
            public TypeConntext(SystemType systemType, string strConnext)
            {
                type = systemType;
                Conntext = strConnext;
            }

            public SystemType type
            {
                get;
                private set;
            }

            public string Conntext
            {
                get;
                private set;
            }
        }
    }
}
