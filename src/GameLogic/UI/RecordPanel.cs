/*
 * Lets the player start and stop a screen recording through the SDK's ReplayKit helper while
 * showing the elapsed time. The start button calls StartRecording, and on success the buttons swap
 * and a repeat timer keyed by RecordTime increments a counter and writes it as formatted time.
 * Stopping, from the stop button or by hiding the panel, calls StopRecording only while recording
 * is active. On success it restores the buttons, resets the text to zero and destroys the timer.
 * Either SDK call that fails shows its message in an OK box and leaves the buttons unchanged.
 */
using Civilization.Core.Helpers;
using Civilization.Core.Interface;
using Civilization.Core.Timer;
using Civilization.Core.Var;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class RecordPanel : IPanel
    {
        private Button mRecStartButton;
        private Button mRecStopButton;
        private CText mRecTime;
        /// <summary>
        /// Key naming the elapsed-time timer; the same key is used to create it and to destroy it.
        /// </summary>
        private const string RecordTime = "RecordTimeKey";
        private int RecordTimeCount = 0;
        public RecordPanel() : base("RecordPanel", true)
        {
        }

        public override void OnStart()
        {
            mRecStartButton = this.GetChild<Button>("RecStartButton");
            mRecStartButton.onClick.AddListener(OnClickRecStartButtonHandler);
            mRecStopButton = this.GetChild<Button>("RecStopButton");
            mRecStopButton.onClick.AddListener(OnClickRecStopButtonHandler);
            mRecTime = this.GetChild<CText>("RecTime");

            // Initial state: only the start button is usable until a recording has actually begun.
            if (mRecStartButton != null)
            {
                mRecStartButton.interactable = true;
            }

            if (mRecStopButton)
            {
                mRecStopButton.interactable = false;
            }

        }


        public override void OnShow(VarStore varStore = null)
        {
            // Resets the counter on each show, but the text keeps its last value until a timer
            // tick or a successful stop rewrites it.
            RecordTimeCount = 0;
            base.OnShow();
        }

        public override void OnHide()
        {
            // Hiding the panel also stops a recording in progress, so a recording never continues
            // with its controls gone.
            OnCloseRec();
            base.OnHide();
        }

        public override void OnDestroy()
        {

            if (mRecStartButton != null)
            {
                mRecStartButton.onClick.RemoveListener(OnClickRecStartButtonHandler);
                mRecStartButton = null;
            }

            if (mRecStopButton != null)
            {
                mRecStopButton.onClick.RemoveListener(OnClickRecStopButtonHandler);
                mRecStopButton = null;
            }
            // The timer is destroyed by key here too, in case the panel is destroyed while a
            // recording is running.
            Helper.Timer.DestroyTimer(RecordTime);
            base.OnDestroy();
        }

        /// <summary>
        /// 录屏按钮
        /// </summary>
        private void OnClickRecStartButtonHandler()
        {
            Helper.Sdk.ReplayKit.StartRecording(OnStartRecHandler);
        }

        private void OnStartRecHandler(bool result, string msg)
        {
            if (result)
            {
                if (mRecStartButton != null)
                {
                    mRecStartButton.interactable = false;
                }

                if (mRecStopButton)
                {
                    mRecStopButton.interactable = true;
                }

                // Starting at 1 makes the first tick show 1 and then advance the counter, so
                // successive ticks show 1, 2, 3.
                RecordTimeCount = 1;
                Helper.Timer.CreateRepeatTimer(RecordTime, 1, OnTimerCountHandler, null);

            }
            else
            {
                API.CommonUI.ShowMsgBox(msg, MessageBoxType.OK,null);
            }
        }

        private void OnTimerCountHandler(VarStore varStore)
        {
            SetTimerText(RecordTimeCount++);
        }

        private void OnClickRecStopButtonHandler()
        {
            OnCloseRec();

        }

        /// <summary>
        /// Called by the SDK when stopping finishes; only a successful stop swaps the buttons back
        /// and kills the timer.
        /// </summary>
        private void OnStopRecHandler(bool result, string msg)
        {
            if (result)
            {
                if (mRecStartButton != null)
                {
                    mRecStartButton.interactable = true;
                }

                if (mRecStopButton)
                {
                    mRecStopButton.interactable = false;
                }

                RecordTimeCount = 0;
                SetTimerText(RecordTimeCount);
                Helper.Timer.DestroyTimer(RecordTime);

            }
            else
            {
                API.CommonUI.ShowMsgBox(msg, MessageBoxType.OK,null);
            }
        }

        private void SetTimerText(int time)
        {
            if (mRecTime != null)
            {
                // The counter is treated as seconds and formatted by ConvertSecsToHours.
                mRecTime.text = ClientNet.Tools.ConvertSecsToHours(time);
            }

        }

        private void OnCloseRec()
        {
            // The isRecording check makes this a no-op when nothing is being recorded, such as
            // hiding an idle panel.
            if (Helper.Sdk.ReplayKit.isRecording)
            {
                Helper.Sdk.ReplayKit.StopRecording(OnStopRecHandler);
            }

        }
    }
}
