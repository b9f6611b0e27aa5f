/*
 * Runs a six-step account deactivation wizard inside one panel. OnStart builds the step sub-UIs
 * from the children "Step1" to "Step6" in order, and UIIndex picks the one that is open. Each step
 * reports back through bubble events: most advance through NextUI, step 4 also hands over a name
 * and a number that StepUI5 later reads from the public fields, and step 5 can cancel. Finishing
 * the last step, or closing while on it, closes the panel and returns to login.
 */
namespace Civilization.GameLogic.UI
{
    using Civilization.Core.Helpers;
    using Civilization.Core.Interface;
    using Civilization.Core.Var;
    using Civilization.Launch.Event;
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI.Extends;

    public class DeactivateAccountPanel : IPanel
    {
        /// <summary>
        /// Index in subUIArr of the open step. It starts at 0, so Step1 shows first, and only
        /// NextUI changes it.
        /// </summary>
        private int UIIndex;
        public List<ISubUI> subUIArr = new List<ISubUI>();
        /// <summary>
        /// num and name are set by StepBack4 from the step 4 event data (name from index 0, num
        /// from index 1). StepUI5 reads them when it asks for the role to be removed.
        /// </summary>
        public string num;
        public string name;
        private CButton mCloseBtn;

        public DeactivateAccountPanel() : base("DeactivateAccountPanel", true)
        {
        }

        /// <summary>
        /// Closing on the last step (index 5 of six) also returns to login. From any earlier step
        /// only the close event is sent.
        /// </summary>
        private void CloseClick()
        {
            if (this.UIIndex == (this.subUIArr.Count - 1))
            {
                API.Setting.BackToLogin();
            }
            Civilization.Launch.Event.BubbleEvent bEvent = new Civilization.Launch.Event.BubbleEvent(DispatchEventDefine.UIEVENT_CLOSE, null);
            base.DispatchEvent(bEvent);
        }

        /// <summary>
        /// Opens the step at UIIndex and closes every other non-null step, so only one step is
        /// shown after each call.
        /// </summary>
        private void FreshUI()
        {
            if (this.subUIArr != null)
            {
                for (int i = 0; i < this.subUIArr.Count; i++)
                {
                    ISubUI kui = this.subUIArr[i];
                    if (kui != null)
                    {
                        if (i != this.UIIndex)
                        {
                            kui.Close();
                        }
                        else
                        {
                            kui.Open(null);
                        }
                    }
                }
            }
        }

        private void NextUI()
        {
            // With six steps, Count - 1 is 5. From index 4 this moves to 5 and refreshes; from
            // index 5 it closes the panel and returns to login instead.
            if (this.UIIndex < (this.subUIArr.Count - 1))
            {
                this.UIIndex++;
                this.FreshUI();
            }
            else
            {
                Civilization.Launch.Event.BubbleEvent bEvent = new Civilization.Launch.Event.BubbleEvent(DispatchEventDefine.UIEVENT_CLOSE, null);
                base.DispatchEvent(bEvent);
                API.Setting.BackToLogin();
            }
        }

        public override void OnDestroy()
        {
            if (this.mCloseBtn != null)
            {
                // A new UnityAction over the same method and target compares equal to the one
                // added in OnStart, so this removes that listener.
                this.mCloseBtn.onClick.RemoveListener(new UnityAction(this.CloseClick));
                this.mCloseBtn = null;
            }
            if (this.subUIArr != null)
            {
                // Each step runs its own OnDestroy before the list is cleared, for example StepUI5
                // unregistering its server callback.
                for (int i = 0; i < this.subUIArr.Count; i++)
                {
                    ISubUI kui = this.subUIArr[i];
                    if (kui != null)
                    {
                        kui.OnDestroy();
                    }
                }
                this.subUIArr.Clear();
            }
            base.OnDestroy();
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow(null);
        }

        public override void OnStart()
        {
            // Steps are added in display order, and each one's list index becomes its UIIndex, so
            // the order here sets the wizard order.
            GameObject go = base.GetChild("Step1");
            ISubUI item = new StepUI1(go);
            item.AddEventListener(StepUI1.StepUI1Event1, new Civilization.Launch.Delegate.OnBubbleEventHandler(this.StepBack1));
            this.subUIArr.Add(item);
            go = base.GetChild("Step2");
            item = new StepUI2(go);
            item.AddEventListener(StepUI2.StepUI2Event1, new Civilization.Launch.Delegate.OnBubbleEventHandler(this.StepBack1));
            this.subUIArr.Add(item);
            go = base.GetChild("Step3");
            item = new StepUI3(go);
            item.AddEventListener(StepUI3.StepUI3Event1, new Civilization.Launch.Delegate.OnBubbleEventHandler(this.StepBack1));
            this.subUIArr.Add(item);
            go = base.GetChild("Step4");
            item = new StepUI4(go);
            // Only step 4 is routed to StepBack4, so that its name and number data are kept. Step
            // 5 also has a second event for cancel.
            item.AddEventListener(StepUI4.StepUI4Event1, new Civilization.Launch.Delegate.OnBubbleEventHandler(this.StepBack4));
            this.subUIArr.Add(item);
            go = base.GetChild("Step5");
            item = new StepUI5(go);
            item.AddEventListener(StepUI5.StepUI5Event1, new Civilization.Launch.Delegate.OnBubbleEventHandler(this.StepBack1));
            item.AddEventListener(StepUI5.StepUI5Event2, new Civilization.Launch.Delegate.OnBubbleEventHandler(this.StepCancel));
            this.subUIArr.Add(item);
            go = base.GetChild("Step6");
            item = new StepUI6(go);
            item.AddEventListener(StepUI6.StepUI6Event1, new Civilization.Launch.Delegate.OnBubbleEventHandler(this.StepBack1));
            this.subUIArr.Add(item);
            this.mCloseBtn = base.GetChild<CButton>("btnClose");
            if (this.mCloseBtn != null)
            {
                this.mCloseBtn.onClick.AddListener(new UnityAction(this.CloseClick));
            }
            // Runs after all steps are added, so Step1 is opened and the rest are hidden.
            this.FreshUI();
        }

        private void StepBack1(Civilization.Launch.Event.BubbleEventBase bEvent)
        {
            this.NextUI();
        }

        private void StepBack4(Civilization.Launch.Event.BubbleEventBase bEvent)
        {
            // If the event carries no data, name and num keep their earlier values and the wizard
            // still advances.
            Civilization.Launch.Event.BubbleEvent bubbleEvent = bEvent as Civilization.Launch.Event.BubbleEvent;
            if ((bubbleEvent != null) && (bubbleEvent.data != null))
            {
                this.name = bubbleEvent.data.GetString(0);
                this.num = bubbleEvent.data.GetString(1);
            }
            this.NextUI();
        }

        private void StepCancel(Civilization.Launch.Event.BubbleEventBase bEvent)
        {
            // Cancel closes the panel without returning to login, unlike finishing or closing on
            // the last step.
            Civilization.Launch.Event.BubbleEvent cancelEvent = new Civilization.Launch.Event.BubbleEvent(DispatchEventDefine.UIEVENT_CLOSE, null);
            base.DispatchEvent(cancelEvent);
        }
    }
}
