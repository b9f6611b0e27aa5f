/*
 * Help window with up to four content pages, the children Scroll1 to Scroll4, switched by a tab
 * group. OnStart collects the pages in name order and listens for tab changes. OnToggleChoosed
 * then shows the page whose list position equals the chosen tab's index and hides the rest. The
 * close button sends a ClosePanel bubble event for the owner to act on.
 */
using Civilization.Core;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class HelpEra0Panel : IPanel
    {
        private Button mCloseBtn;
        private CToggleGroup mToggleGrop;

        /// <summary>
        /// Pages are stored in the order found, so a missing child shifts later pages down. For
        /// example, without Scroll2, Scroll3 sits at position 1 and answers tab 1.
        /// </summary>
        private List<GameObject> mToggles = new List<GameObject>();
        public HelpEra0Panel() : base("HelpEra0Panel")
        {
           
        }
        public override void OnStart()
        {
            mCloseBtn = GetChild<Button>("UIFrame/btnClose");
            if (mCloseBtn != null)
            {
                mCloseBtn.onClick.AddListener(OnClickBtnCloseHandler);
            }

            GameObject go = GetChild("Scroll1");
            if (go != null)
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

            mToggleGrop = GetChild<CToggleGroup>("UIFrame/TabGroup");
            if (mToggleGrop != null)
            {
                // The listener is attached before SelectedIndex(0), so if that selection notifies,
                // page 0 is shown at start.
                mToggleGrop.OnNotifyToggleOnEvent.AddListener(OnToggleChoosed);
                mToggleGrop.SelectedIndex(0);
            }

            // The base start runs last here, after all children are found.
            base.OnStart();
        }
        private void OnToggleChoosed(CToggle tog)
        {
            if (tog != null)
            {
                // A tab index past the end of the list hides every page.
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
        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow();
        }
        public override void OnHide()
        {
            base.OnHide();
        }

        /// <summary>
        /// Removes both listeners and drops their references; the page list is left as it is.
        /// </summary>
        public override void OnDestroy()
        {
            if (mCloseBtn != null)
            {
                mCloseBtn.onClick.RemoveListener(OnClickBtnCloseHandler);
                mCloseBtn = null;
            }
            if (mToggleGrop != null)
            {
                mToggleGrop.OnNotifyToggleOnEvent.RemoveListener(OnToggleChoosed);
                mToggleGrop = null;
            }
            base.OnDestroy();
        }

        private void OnClickBtnCloseHandler()
        {
            this.DispatchEvent(new Civilization.Launch.Event.BubbleEvent((int)Civilization.Core.Event.UIEvent.EventType.ClosePanel));
        }
    }
}
