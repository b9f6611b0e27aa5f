/*
 * General help window with up to seven pages, the children Scroll1 to Scroll7, one shown at a time
 * by a tab group. OnStart runs the base, gathers the pages in name order, and hooks up the close
 * button and the tabs. OnToggleChoosed shows the page at the chosen tab index. Closing dispatches
 * this panel's own HelpPanelCloseEvent instead of ClosePanel, so whatever opened the panel must
 * listen for that id.
 */
using Civilization.Core.Event;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.Launch.Event;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{

    public class HelpPanel : IPanel
    {
        /// <summary>
        /// Bubble event id sent when the close button is clicked.
        /// </summary>
        public const int HelpPanelCloseEvent = 10001;
        private Button mCloseBtn;

        private CToggleGroup mToggleGrop;

        /// <summary>
        /// A tab index picks a position in this list, so pages must be found in tab order. A
        /// missing child moves later pages down one place.
        /// </summary>
        private List<GameObject> mToggles = new List<GameObject>();
        public HelpPanel() : base("HelpPanel")
        {
            
        }
        

        public override void OnStart()
        {
            base.OnStart();
            mCloseBtn = GetChild<Button>("UIFrame/btnClose");
            if(mCloseBtn!=null)
            {
                mCloseBtn.onClick.AddListener(CloseBtnClick);
            }
            GameObject go = GetChild("Scroll1");
            if(go!=null)
                mToggles.Add(go);

            go = GetChild("Scroll2");
            if (go != null)
                mToggles.Add(go);

            go = GetChild("Scroll3");
            if (go != null)
                mToggles.Add(go);

            go = GetChild("Scroll4");
            if (go != null)
                mToggles.Add(go);

            go = GetChild("Scroll5");
            if (go != null)
                mToggles.Add(go);

            go = GetChild("Scroll6");
            if (go != null)
                mToggles.Add(go);

            go = GetChild("Scroll7");
            if (go != null)
                mToggles.Add(go);

            mToggleGrop = GetChild<CToggleGroup>("UIFrame/TabGroup");
            if(mToggleGrop!=null)
            {
                // Attached before selecting tab 0, so that first selection can reach
                // OnToggleChoosed.
                mToggleGrop.OnNotifyToggleOnEvent.AddListener(OnToggleChoosed);
                mToggleGrop.SelectedIndex(0);
            }
        }
        public override void OnShow(VarStore varStore = null)
        {
            // Unlike the era help windows, this passes varStore on to the base.
            base.OnShow(varStore);
        }
        public override void OnHide()
        {
            base.OnHide();
        }

        public override void OnDestroy()
        {
            // Removes the listeners and clears the references before base cleanup.
            if (mCloseBtn!=null)
            {
                mCloseBtn.onClick.RemoveListener(CloseBtnClick);
                mCloseBtn = null;
            }
            if (mToggleGrop != null)
            {
                mToggleGrop.OnNotifyToggleOnEvent.RemoveListener(OnToggleChoosed);
                mToggleGrop = null;
            }
            base.OnDestroy();
        }
        private void CloseBtnClick()
        {
            // The panel does not close itself; the listener for HelpPanelCloseEvent decides what
            // happens.
            BubbleEvent be = new BubbleEvent(HelpPanelCloseEvent);
            this.DispatchEvent(be);
        }

        private void OnToggleChoosed(CToggle tog)
        {
            if (tog != null)
            {
                // For example, tab 2 activates mToggles[2], normally Scroll3, and deactivates all
                // the others. An index outside the list hides every page.
                for (int i = 0; i < mToggles.Count; i++)
                {
                    GameObject go = mToggles[i];
                    if (go != null)
                    {
                        if (i == tog.ToggleIndex)
                        {
                            go.SetActive(true);
                        }
                        else
                        {
                            go.SetActive(false);
                        }
                    }
                }
            }
        }
    }
}
