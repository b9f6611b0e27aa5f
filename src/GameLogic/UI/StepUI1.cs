/*
 * Shows a text from the UI strings in a scroll view and lets the player continue only when a
 * toggle is checked. NextClick bubbles StepUI1Event1 if the toggle is on and otherwise shows a
 * system message. OnStart finds the widgets and must run before NextClick, which reads the toggle
 * directly; Open refills the text each time.
 */
using Civilization.Core.Var;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class StepUI1 : ISubUI
    {
        /// <summary>
        /// Same value as StepUI2Event1 and StepUI3Event1, and bubbled with no data.
        /// </summary>
        public const int StepUI1Event1 = 20001;

        private CButton mNextBtn = null;

        private CToggle mCToggle = null;

        private CText mContent = null;

        public StepUI1(GameObject go) : base(go)
        {

        }

        public override void OnStart()
        {
            mNextBtn = this.GetChild<CButton>("NextBtn");
            if(mNextBtn != null)
            {
                mNextBtn.onClick.AddListener(NextClick);
            }

            mCToggle = this.GetChild<CToggle>("Privacy/Toggle");
            if (mCToggle != null)
            {
                mCToggle.onValueChanged.AddListener(OnToggleChange);
            }

            mContent = this.GetChild<CText>("ScrollView/Viewport/Content");

            
        }

        public override void Open(VarStore store)
        {
            base.Open(store);
            if(mContent != null)
            {
                // The text is set again from the UI strings on every Open, not once in OnStart.
                mContent.text = API.Text.GetUIString("DeactivateAccountPanel006");
            }
        }

        public override void OnDestroy()
        {
            if (mNextBtn != null)
            {
                // RemoveAllListeners drops every runtime listener on the button and on the toggle,
                // not only the ones added in OnStart.
                mNextBtn.onClick.RemoveAllListeners();
                mNextBtn = null;
            }

            if (mCToggle != null)
            {
                mCToggle.onValueChanged.RemoveAllListeners();
                mCToggle = null;
            }

            base.OnDestroy();
        }

        private void OnToggleChange(CToggle toggle)
        {

        }

        private void NextClick()
        {
            if(mCToggle.isOn)
            {
                BubbleEvent evLvlChange = new BubbleEvent(StepUI1Event1);
                DispatchEvent(evLvlChange);
            }
            else
            {
                API.CommonUI.ShowSystemText(API.Text.GetUIString("DeactivateAccountPanel025"));
            }
        }
    }
}
