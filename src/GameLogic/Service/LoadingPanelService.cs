/*
 * Keeps a loading screen whose visibility and progress can be set before its panel has finished
 * showing. ActiveLoading and UnActiveLoading record the wanted state, reset progress to 0 of 100,
 * and show or hide the panel. Progress caches the latest values and forwards them only while the
 * panel is shown. On the panel's show-end event, a screen that is no longer wanted is hidden;
 * otherwise the cached progress is pushed to it.
 */
using Civilization.Core;
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Net;
using Civilization.Core.Timer;
using Civilization.Core.Var;
using Civilization.GameLogic.Net;
using Civilization.GameLogic.ServerData;
using Civilization.GameLogic.UI;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Civilization.Launch.Event;
using Civilization.Launch.Delegate;

namespace Civilization.GameLogic.Service
{
    public class LoadingPanelService : BaseService
    {
        private LoadingPanel panel = null;
        /// <summary>
        /// Last values given to Progress, replayed in OnPanelShowHandler once the panel reports it
        /// has shown.
        /// </summary>
        private float mCaheCur = 0;
        private float mCaheTotal = 0;
        // Whether the screen is asked to show; a hide asked for while its prefab still loads
        // takes effect once the GUI system shows it.
        private bool mActive = false;

        public LoadingPanelService() : base() { }

        public override bool Create()
        {
            if (base.Create())
            {
                return true;
            }
            return false;
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                panel = Helper.GUI.ShowPanelHighest<LoadingPanel>(varStore, false);
                panel.AddEventListener(UIEventType.CE_ShowEnd, OnPanelShowHandler);
                return true;
            }
            return false;
        }

        public void ActiveLoading(VarStore varStore = null)
        {
            // Does nothing before Start has set the panel.
            if (panel != null)
            {
                mActive = true;
                // Progress is reset before OnShow, so a new loading screen starts at 0 of 100
                // rather than at the previous run's values.
                Progress(0, 100);
                panel.OnShow(varStore);
            }
        }

        public void UnActiveLoading(VarStore varStore = null)
        {
            if (panel != null)
            {
                mActive = false;
                Progress(0, 100);
                panel.OnHide();
            }
        }

        private void OnPanelShowHandler(BubbleEventBase bEvent)
        {
            if (panel != null && !mActive)
            {
                panel.OnHide();
            }
            else if (panel != null && panel.IsShow())
            {
                // Pushes progress cached while the panel was still loading; for example,
                // Progress(40, 100) called early is displayed now.
                panel.Progress(mCaheCur,mCaheTotal);
            }
        }

        public void Progress(float cur, float total)
        {
            mCaheCur = cur;
            mCaheTotal = total;
            if (panel != null && panel.IsShow())
            {
                panel.Progress(mCaheCur, mCaheTotal);
            }
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                panel.RemoveEventListener(UIEventType.CE_ShowEnd, OnPanelShowHandler);
                mCaheCur = 0;
                mCaheTotal = 0;
                // Runs after the cache is zeroed; it sets progress to 0 of 100 again and hides the
                // panel.
                UnActiveLoading(null);
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                Helper.GUI.DestroyPanel<LoadingPanel>();
                return true;
            }
            return false;
        }

        public override bool Reset()
        {
            if (base.Reset())
            {
                return true;
            }
            return false;
        }
    }
}
