/*
 * Queues broadcast messages by priority and plays them one at a time on the broadcast panel. The
 * lowest priority key plays first, and messages with equal keys play in arrival order. Nothing
 * plays until the panel raises its start event. After that, each panel-open or finish event, and
 * each new message, tries the next one. A message popped while the current scene is not the main,
 * main-city or fight scene is destroyed instead of shown. When the queue runs dry the panel is
 * hidden and the delay action is started; playing a message resets it. DelayDestroy stops the
 * service.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Interface;
using Civilization.Core.Timer;
using Civilization.Core.Var;
using Civilization.GameLogic.Utils;
using Civilization.Launch.Utils;
using System.Collections.Generic;
using Civilization.GameLogic.UI;
using Civilization.Lanuch.Utils;
using Civilization.Launch.Event;
using Civilization.Core.UI;
using Civilization.Lanuch.SystemText;
using Civilization.GameLogic.Manager;

namespace Civilization.GameLogic.Service
{
    public class SystemBroadCastPanelService : BaseService, IDelayDestroy
    {
        public bool Destroied { get; set; }
        /// <summary>
        /// Priority key mapped to a FIFO list of messages. PopBroadCastInfo drops a key once its
        /// list empties, and PlayBroadCast never stores an empty list.
        /// </summary>
        private DictionaryEx<int, List<BroadCastInfo>> dictionary;
        private SystemBroadCastPanel mPanel;

        /// <summary>
        /// Gate for TryPlay. It is set by the panel's start event and cleared in Stop, so each new
        /// panel waits for its own start event.
        /// </summary>
        private bool OnStarted;

        private ServiceDelayAction serviceDelayAction;

        public SystemBroadCastPanelService()
        {

        }

        public override bool Create()
        {
            if (base.Create())
            {
                dictionary = new DictionaryEx<int, List<BroadCastInfo>>();
                // Created with this service and 60; Start() is called when the service goes idle
                // and Reset() when a message plays.
                serviceDelayAction = new ServiceDelayAction(this, 60);
                return true;
            }
            return false;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                mPanel = Helper.GUI.ShowPanelHigher<SystemBroadCastPanel>(varStore);
                mPanel.AddEventListener((int)EventID.SYSYBROADCAST_STRAT, OnStartHandler);
                mPanel.AddEventListener((int)EventID.SYSTEMBROADCAST_OPENED, OnPanelShowHandler);
                mPanel.AddEventListener((int)EventID.FINISH_PANEL_UI, OnFinishHandler);
                return true;
            }
            return false;
        }

        private void OnStartHandler(BubbleEventBase bEvent)
        {
            OnStarted = true;
        }

        private void OnPanelShowHandler(BubbleEventBase bEvent)
        {
            TryPlay();
        }

        private void OnFinishHandler(BubbleEventBase bEvent)
        {
            TryPlay();
        }

        /// <summary>
        /// Appends to the list for the message's priority, creating the list on first use. Before
        /// Create the dictionary is null, so the message is dropped, though TryPlay still runs.
        /// </summary>
        public void PlayBroadCast(BroadCastInfo broadCast)
        {
            if (dictionary != null)
            {
                List<BroadCastInfo> _list = null;
                if (dictionary.ContainsKey(broadCast.Priority))
                {
                    _list = dictionary[broadCast.Priority];
                    _list.Add(broadCast);
                }
                else
                {
                    _list = new List<BroadCastInfo>();
                    _list.Add(broadCast);
                    dictionary.Add(broadCast.Priority, _list);
                }
            }

            TryPlay();
        }

        /// <summary>
        /// Hides the panel and starts the idle delay. Queued messages stay in the dictionary.
        /// </summary>
        public void OnSceneLoading()
        {
            if (serviceDelayAction != null)
            {
                serviceDelayAction.Start();
            }

            if (mPanel != null)
            {
                mPanel.OnHide();
            }
        }

        /// <summary>
        /// Does nothing while the panel is still playing (bRunning). Otherwise it pops at most one
        /// message. Each message rejected for the scene is destroyed and TryPlay recurses. The
        /// recursion depth is bounded by the queue length and ends in the empty branch, which hides
        /// the panel.
        /// </summary>
        private void TryPlay()
        {
            if (!OnStarted)
            {
                return;
            }

            if (mPanel != null && !mPanel.bRunning)
            {
                if (dictionary != null && dictionary.Count > 0)
                {
                    BroadCastInfo broadCast = PopBroadCastInfo();
                    if (broadCast != null)
                    {
                        if (API.Scene.CurSceneType == SceneManager.SceneType.MainScene
                            || API.Scene.CurSceneType == SceneManager.SceneType.MainCityScene
                            || API.Scene.CurSceneType == SceneManager.SceneType.FightScene)
                        {
                            // Resetting before playing keeps the idle delay from running while a
                            // message is on screen.
                            serviceDelayAction.Reset();
                            mPanel.PlayBroadCast(broadCast);
                            if (!mPanel.IsShow())
                            {
                                mPanel.OnShow();
                            }
                        }
                        else
                        {
                            broadCast.Destroy();
                            TryPlay();
                        }
                    }
                }
                else
                {
                    serviceDelayAction.Start();
                    mPanel.OnHide();
                }
            }
        }

        /// <summary>
        /// Starts from the entry at index 0 of the DictionaryEx, then scans for any smaller key
        /// with a non-empty list. For example, with keys 3, 1, 2 it starts at 3, switches to 1, and
        /// returns the first message queued under key 1. The chosen message is removed, and its key
        /// is removed if that empties the list.
        /// </summary>
        private BroadCastInfo PopBroadCastInfo()
        {
            if (dictionary == null || dictionary.Count == 0) { return null; }
            int key = dictionary.GetKey(0);
            BroadCastInfo broadCast = null;
            if (dictionary.GetValue(0).Count > 0)
            {
                broadCast = dictionary.GetValue(0)[0];
            }

            foreach (var item in dictionary)
            {
                if (item.Key < key)
                {
                    if (item.Value.Count > 0)
                    {
                        key = item.Key;
                        broadCast = item.Value[0];
                    }
                }
            }

            if (broadCast != null)
            {
                dictionary[key].Remove(broadCast);
                if (dictionary[key].Count == 0)
                {
                    dictionary.Remove(key);
                }
            }

            return broadCast;
        }

        /// <summary>
        /// Destroys the panel rather than hiding it. The queue is kept, so a later Start resumes
        /// from it once the new panel raises its start event.
        /// </summary>
        public override bool Stop()
        {
            if (base.Stop())
            {
                mPanel.RemoveEventListener((int)EventID.SYSYBROADCAST_STRAT, OnStartHandler);
                mPanel.RemoveEventListener((int)EventID.SYSTEMBROADCAST_OPENED, OnPanelShowHandler);
                mPanel.RemoveEventListener((int)EventID.FINISH_PANEL_UI, OnFinishHandler);
                Helper.GUI.DestroyPanel<SystemBroadCastPanel>();
                mPanel = null;
                OnStarted = false;
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                // Queued messages are discarded only here, not in Stop.
                dictionary.Clear();
                Helper.GUI.DestroyPanel<SystemBroadCastPanel>();
                return true;
            }
            return false;
        }

        public override bool Reset()
        {
            return base.Reset() ? true : false;
        }

        /// <summary>
        /// Only stops the service, which destroys the panel; the queued messages are kept.
        /// </summary>
        public void DelayDestroy()
        {
            Stop();
        }
    }
}
