/*
 * Collects every CToggle under the panel into soldier-type, star and state groups by name, and
 * turns their checked state into a GeneralInfoService.HeroFilterClass. Each accepted toggle change
 * and each press of the All button dispatches ON_CLICK_FILTER with that filter as object slot 0.
 * An All mode, active from the start, makes every group count as fully selected whatever the
 * toggles show.
 */
using System.Collections.Generic;
using Civilization.Core.Event;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Service;
using Civilization.GameLogic.ServerData;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{

    public class HeroFilterSubPanel : ISubUI
    {
        public const int ON_CLICK_FILTER = 17462;
        private CButton mSelAllBtn;
        private CImage mSelAllCheckmarkImg;
        /// <summary>
        /// True means every value of every group is included; the All button sets it and any
        /// accepted toggle change clears it.
        /// </summary>
        private bool mSelAll = true;
        /// <summary>
        /// Set while OnClickSelAll unchecks the toggles, so any change callbacks raised during that
        /// are ignored.
        /// </summary>
        private bool mbisClickingAll = false;
        private List<CToggle> mSoldierTypeToggleList;
        private List<CToggle> mStarToggleList;
        private List<CToggle> mStateToggleList;
        /// <summary>
        /// Time.time of the last accepted toggle change, used for a 0.1 s debounce.
        /// </summary>
        private float mPrevToggleValueChangeTime = 0;

        public HeroFilterSubPanel(GameObject go, int deep)
            : base(go, deep, true, false)
        {
        }

        public override void OnStart()
        {
            base.OnStart();
            mSoldierTypeToggleList = new List<CToggle>();
            mStarToggleList = new List<CToggle>();
            mStateToggleList = new List<CToggle>();
            // Every toggle gets the change listener, including ones whose name matches no group.
            // Names are tested for SoldierType, then StarColor, then State, so the first match
            // decides the group.
            CToggle[] toggles = gameObject.GetComponentsInChildren<CToggle>();
            if (toggles != null)
            {
                for (int i = 0; i < toggles.Length; i++)
                {
                    toggles[i].onValueChanged.AddListener(OnToggleValueChange);
                    if (toggles[i].name.Contains("SoldierType"))
                    {
                        mSoldierTypeToggleList.Add(toggles[i]);
                    }
                    else if (toggles[i].name.Contains("StarColor"))
                    {
                        mStarToggleList.Add(toggles[i]);
                    }
                    else if (toggles[i].name.Contains("State"))
                    {
                        mStateToggleList.Add(toggles[i]);
                    }
                }
            }
            mSelAllBtn = GetChild<CButton>("All");
            mSelAllBtn.onClick.AddListener(OnClickSelAll);
            mSelAllCheckmarkImg = GetChild<CImage>("All/Background/Checkmark");
        }

        public override void Open(VarStore store)
        {
            base.Open(store);
            UpdateUI(store);
        }

        public void UpdateUI(VarStore store)
        {
            if (store == null) return;
        }

        public override void Close()
        {
        }

        public override void OnDestroy()
        {
            if (mSelAllBtn != null)
            {
                mSelAllBtn.onClick.RemoveListener(OnClickSelAll);
                mSelAllBtn = null;
            }
            base.OnDestroy();
        }

        /// <summary>
        /// When enableSelAll is true and All mode is on, every state toggle's index is added;
        /// otherwise only checked ones are. The index is cast straight to General_State_Filter, so
        /// toggle indices must match that enum.
        /// </summary>
        public List<GeneralInfoService.General_State_Filter> GetFilterType(bool enableSelAll)
        {
            List<GeneralInfoService.General_State_Filter> list = new List<GeneralInfoService.General_State_Filter>();
            if (mStateToggleList != null)
            {
                for (int i = 0; i < mStateToggleList.Count; i++)
                {
                    if (enableSelAll && mSelAll)
                    {
                        list.Add((GeneralInfoService.General_State_Filter)mStateToggleList[i].ToggleIndex);
                    }
                    else
                    {
                        if (mStateToggleList[i].isOn)
                        {
                            list.Add((GeneralInfoService.General_State_Filter)mStateToggleList[i].ToggleIndex);
                        }
                    }
                }
            }
            return list;
        }

        public GeneralInfoService.HeroFilterClass GetFilter()
        {
            List<General.SoldierType> list = new List<General.SoldierType>();
            List<int> star = new List<int>();
            List<GeneralInfoService.General_State_Filter> filterState = GetFilterType(true);
            if (mSoldierTypeToggleList != null)
            {
                for (int i = 0; i < mSoldierTypeToggleList.Count; i++)
                {
                    // Same rule as the state group, with All mode always honoured here.
                    if (mSelAll || mSoldierTypeToggleList[i].isOn)
                    {
                        list.Add((General.SoldierType)mSoldierTypeToggleList[i].ToggleIndex);
                    }
                }
            }
            if (mStarToggleList != null)
            {
                for (int i = 0; i < mStarToggleList.Count; i++)
                {
                    if (mSelAll || mStarToggleList[i].isOn)
                    {
                        // Star toggle index 2 adds two values, 3 and 4, and any other index is
                        // added as is. Example: in All mode, star toggles indexed 1 then 2 give
                        // [1, 3, 4].
                        if (mStarToggleList[i].ToggleIndex == 2)
                        {
                            star.Add(3);
                            star.Add(4);
                        }
                        else
                            star.Add(mStarToggleList[i].ToggleIndex);
                    }
                }
            }
            GeneralInfoService.HeroFilterClass filter = new GeneralInfoService.HeroFilterClass(list.ToArray(), star.ToArray(), filterState.ToArray(), null);
            return filter;
        }

        /// <summary>
        /// Unchecks every toggle and turns All mode on, so the dispatched filter includes every
        /// soldier type, star and state.
        /// </summary>
        private void OnClickSelAll()
        {
            mbisClickingAll = true;
            if (mSoldierTypeToggleList != null)
            {
                for (int i = 0; i < mSoldierTypeToggleList.Count; i++)
                {
                    mSoldierTypeToggleList[i].isOn = false;
                }
            }
            if (mStarToggleList != null)
            {
                for (int i = 0; i < mStarToggleList.Count; i++)
                {
                    mStarToggleList[i].isOn = false;
                }
            }
            if (mStateToggleList != null)
            {
                for (int i = 0; i < mStateToggleList.Count; i++)
                {
                    mStateToggleList[i].isOn = false;
                }
            }
            mSelAll = true;
            if (mSelAllCheckmarkImg != null)
            {
                mSelAllCheckmarkImg.gameObject.SetActive(true);
            }
            VarStore store = VarStore.CreateVarStore();
            store.AddObject(GetFilter());
            DispatchEvent(new UIEvent(ON_CLICK_FILTER, store));
            mbisClickingAll = false;
        }

        private void OnToggleValueChange(CToggle toggle)
        {
            if (mbisClickingAll)
                return;
            // A change less than 0.1 s after the last accepted one is dropped without dispatching.
            // Example: a change accepted at 5.00 makes one at 5.05 ignored and one at 5.12
            // accepted.
            if (Time.time - mPrevToggleValueChangeTime < 0.1f)
                return;
            mPrevToggleValueChangeTime = Time.time;
            // Any accepted change leaves All mode, so only checked toggles count. Unchecking the
            // last one yields empty soldier, star and state arrays.
            mSelAll = false;
            if (mSelAllCheckmarkImg != null)
            {
                mSelAllCheckmarkImg.gameObject.SetActive(false);
            }
            VarStore store = VarStore.CreateVarStore();
            store.AddObject(GetFilter());
            DispatchEvent(new UIEvent(ON_CLICK_FILTER, store));
        }
    }
}
