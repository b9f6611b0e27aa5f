/*
 * Links the fight scene and its on-screen panel in both directions. The scene pushes values
 * through the public methods, and each one forwards to the panel only while it is shown, so a call
 * made before Start or after Stop does nothing. The panel's five buttons come back as fight events
 * with no payload, sent through API.Event for the scene to handle. Start wires the buttons, Stop
 * unwires them and hides the panel, and Destroy removes it.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.UI;
using Civilization.Launch.Event;

namespace Civilization.GameLogic.Service
{
    /// <summary>
    /// The battle screen's panel: passes the fight scene's counts, time, speed and result to the
    /// panel and turns the panel's buttons into the fight events the scene listens to.
    /// </summary>
    public class FightMainPanelService : BaseService
    {
        /// <summary>
        /// Set in Start and cleared in Stop; every forwarding method checks it.
        /// </summary>
        private FightMainPanel mPanel;

        public FightMainPanelService()
        {
        }

        public override bool Start(VarStore varStore = null)
        {
            if (base.Start(varStore))
            {
                // The five button events added here are the same five removed in Stop, so adding a
                // button means updating both lists.
                mPanel = Helper.GUI.ShowPanel<FightMainPanel>(varStore);
                mPanel.AddEventListener(FightMainPanel.FightScene_StopWar, OnStopWar);
                mPanel.AddEventListener(FightMainPanel.FightScene_ShowTeamName, OnShowTeamName);
                mPanel.AddEventListener(FightMainPanel.FightScene_AddSpeed, OnAddSpeed);
                mPanel.AddEventListener(FightMainPanel.FightScene_SlowSpeed, OnSlowSpeed);
                mPanel.AddEventListener(FightMainPanel.FightScene_PauseWar, OnPauseWar);
                return true;
            }
            return false;
        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                // Stop can run after a failed or skipped Start, so the null check keeps it from
                // touching a missing panel.
                if (mPanel != null)
                {
                    mPanel.RemoveEventListener(FightMainPanel.FightScene_StopWar, OnStopWar);
                    mPanel.RemoveEventListener(FightMainPanel.FightScene_ShowTeamName, OnShowTeamName);
                    mPanel.RemoveEventListener(FightMainPanel.FightScene_AddSpeed, OnAddSpeed);
                    mPanel.RemoveEventListener(FightMainPanel.FightScene_SlowSpeed, OnSlowSpeed);
                    mPanel.RemoveEventListener(FightMainPanel.FightScene_PauseWar, OnPauseWar);
                    Helper.GUI.HidePanel<FightMainPanel>();
                    mPanel = null;
                }
                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                // The panel is destroyed even if Stop already hid it.
                Helper.GUI.DestroyPanel<FightMainPanel>();
                return true;
            }
            return false;
        }

        /// <summary>
        /// A replay shows the battle again with the unit and dialog data in varStore.
        /// </summary>
        public void Replay(VarStore varStore)
        {
            // The replay data goes to the panel's Reset unchanged; nothing is read from it here.
            if (mPanel != null)
            {
                mPanel.Reset(varStore);
            }
        }

        /// <summary>
        /// Like every forwarding method here, this one is dropped without error when the panel is
        /// not shown.
        /// </summary>
        public void BeginFight()
        {
            if (mPanel != null)
            {
                mPanel.BeginFight();
            }
        }

        /// <summary>
        /// The left and right counts are passed through unchanged, with no check on their range.
        /// </summary>
        public void ChangeTeamCount(int left, int right)
        {
            if (mPanel != null)
            {
                mPanel.ChangeTeamCount(left, right);
            }
        }

        /// <summary>
        /// The time value is passed through as given; any formatting is left to the panel.
        /// </summary>
        public void SetTimeCount(int time)
        {
            if (mPanel != null)
            {
                mPanel.SetTimeCount(time);
            }
        }

        /// <summary>
        /// The speed value is only displayed here; the speed itself changes through the
        /// Fight_Add_Speed and Fight_Slow_Speed events.
        /// </summary>
        public void SetSpeed(float speed)
        {
            if (mPanel != null)
            {
                mPanel.SetSpeed(speed);
            }
        }

        /// <summary>
        /// The result panel draws from the panel's own state, since no result data is passed.
        /// </summary>
        public void ShowResult()
        {
            if (mPanel != null)
            {
                mPanel.ShowResult();
            }
        }

        private void OnStopWar(BubbleEventBase bEvent)
        {
            // Each button handler sends a null payload, so listeners learn the action only from
            // the event id.
            API.Event.Send(EventDefine.Fight_Stop, null);
        }

        private void OnShowTeamName(BubbleEventBase bEvent)
        {
            // This handler sends the name-toggle event with no payload; the show-or-hide state is
            // not tracked here.
            API.Event.Send(EventDefine.Fight_Change_ShowName, null);
        }

        private void OnAddSpeed(BubbleEventBase bEvent)
        {
            // This handler sends no speed value; the scene works out the new speed and reports it
            // back through SetSpeed.
            API.Event.Send(EventDefine.Fight_Add_Speed, null);
        }

        private void OnSlowSpeed(BubbleEventBase bEvent)
        {
            // The slow-down event works like Fight_Add_Speed: the scene applies it and reports
            // back through SetSpeed.
            API.Event.Send(EventDefine.Fight_Slow_Speed, null);
        }

        private void OnPauseWar(BubbleEventBase bEvent)
        {
            // This handler sends the pause event with no payload and does not track whether the
            // fight is already paused.
            API.Event.Send(EventDefine.Fight_Pause, null);
        }
    }
}
