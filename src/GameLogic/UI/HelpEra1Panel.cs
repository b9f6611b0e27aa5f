/*
 * Help window with up to seven pages, the children Scroll1 to Scroll7, switched by a tab group.
 * OnStart calls the base first, then collects the pages in name order and hooks up the tabs.
 * OnToggleChoosed shows the page at the chosen tab's index and hides the others. Closing sends a
 * ClosePanel bubble event and leaves the actual closing to the owner.
 */
using Civilization.Core;
using Civilization.Core.Interface;
using Civilization.Core.Var;
using Civilization.Launch.Event;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class HelpEra1Panel : IPanel
    {

        private Button mCloseBtn;

        private CToggleGroup mToggleGrop;

        /// <summary>
        /// A tab index selects a position in this list, so a missing ScrollN shifts every later
        /// page one place down.
        /// </summary>
        private List<GameObject> mToggles = new List<GameObject>();
        public HelpEra1Panel() : base("HelpEra1Panel")
        {

        }

        public override void OnStart()
        {
            base.OnStart();

            mCloseBtn = GetChild<Button>("UIFrame/btnClose");
            if (mCloseBtn != null)
            {
                mCloseBtn.onClick.AddListener(CloseBtnClick);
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
            if (mToggleGrop != null)
            {
                // Listening starts before SelectedIndex(0), so any notification from that first
                // selection can switch to page 0.
                mToggleGrop.OnNotifyToggleOnEvent.AddListener(OnToggleChoosed);
                mToggleGrop.SelectedIndex(0);
            }
        }

        public override void OnShow(VarStore varStore = null)
        {
            // varStore is not passed on, so the base receives its default.
            base.OnShow();
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        /// <summary>
        /// Unhooks both listeners before base cleanup, so no click or tab change reaches this panel
        /// afterward.
        /// </summary>
        public override void OnDestroy()
        {
            if (mCloseBtn != null)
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
            this.DispatchEvent(new BubbleEvent((int)Civilization.Core.Event.UIEvent.EventType.ClosePanel));
        }

        private void OnToggleChoosed(CToggle tog)
        {
            if (tog != null)
            {
                // Null entries are skipped. An index with no matching position leaves all pages
                // hidden.
                for (int i=0;i<mToggles.Count;i++)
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
