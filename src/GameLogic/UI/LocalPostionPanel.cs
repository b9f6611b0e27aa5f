/*
 * Holds the data for local-position rows and the panel that lists them under two tabs.
 * LocalItemCellData stores a location, an army position and a count, and marks itself as the main
 * city when its UID equals the role's main-city UID. LocalPostionPanel keeps the two lists passed
 * to FreshPanle. The Table setter refills the scroll rect from the list for the chosen tab, so
 * assigning Table to itself redraws the current tab. Tab toggles set Table, row jump events are
 * re-dispatched upward, and the close button dispatches a close event.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI.Extends;
using Civilization.Core.Event;
using Civilization.Core.Var;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Core.Helpers;
using Civilization.GameLogic.ServerData;

namespace Civilization.GameLogic.UI
{
    /// <summary>
    /// 项数据
    /// </summary>
    public class LocalItemCellData
    {
        public LocalItemCellData(string cityuid, string name, int posx, int posy,ARMY_POS _POS ,int num,int level,bool isCity)
        {
            CityUID = cityuid;
            Name = name;
            PosX = posx;
            PosY = posy;
            // cityuid must not be null, since Equals is called on it. bMainCity is fixed here and
            // does not follow later main-city changes.
            bMainCity = cityuid.Equals(API.Role.MainCityUID);
            armyPos = _POS;
            ArmyNum = num;
            Level = level;
            bIsCity = isCity;
        }
        string _Name;
        public string CityUID { get; private set; }

        /// <summary>
        /// The getter runs ProcessBuildName on every read, while the setter stores the raw name.
        /// </summary>
        public string Name
        {
            get
            {
                return API.ChatDataTool.ProcessBuildName(_Name);
            }
            private set
            {
                _Name = value;
            }
        }

        public int PosX { get; private set; }

        public int PosY { get; private set; }

        public bool bMainCity { get; private set; }

        public bool bIsCity { get; private set; }

        public ARMY_POS armyPos { get; private set; }

        public int ArmyNum { get; private set; }

        public int Level { get; private set; }

        /// <summary>
        /// Adds a signed delta to the count; nothing here redraws a cell, so a row shows the new
        /// value only after it is set again.
        /// </summary>
        public void UpdateArmyNum(int add)
        {
            ArmyNum += add;
        }
    }

    public class LocalPostionPanel:Core.Interface.IPanel
    {
        private LoopVerticalScrollRect mScroll;
        private CButton mClose;

        private CToggleGroup mBtnToggles;

        private List<LocalItemCellData> mCityLocalList;
        private List<LocalItemCellData> mOtherLocalList;

        /// <summary>
        /// Starts at 1, so the city list is the first tab shown.
        /// </summary>
        private int _table = 1;
        public int Table
        {
            get
            {
                return _table;
            }
            private set
            {
                _table = value;
                if (mScroll != null)
                {
                    mScroll.ClearCells(false);
                    // Index 0 fills from the other list and 1 from the city list. Any other index,
                    // or a null list, leaves the scroll empty after the clear.
                    switch (_table)
                    {
                        case 0:
                            if (mOtherLocalList != null)
                            {
                                mScroll.SetObjectsToFill(new ArrayList(mOtherLocalList));
                            }
                            break;
                        case 1:
                            if (mCityLocalList != null)
                            {
                                mScroll.SetObjectsToFill(new  ArrayList(mCityLocalList));
                            }
                            break;
                    }
                    mScroll.RefillCells(0);
                }
            }
        }



        public LocalPostionPanel() : base("LocalPostionPanel", true)
        {

        }

        public override void OnStart()
        {
            mClose = GetChild<CButton>("CloseBtn");
            mClose.onClick.AddListener(OnCloseHandler);
            mScroll = GetChild<LoopVerticalScrollRect>("CityList/Scroll");
            mScroll.AddEventListener(LocalItemCell.JumpTo, OnJumpToHanlder);
            mScroll.SetCellClass<LocalItemCell>();
            mBtnToggles = GetChild<CToggleGroup>("Frame/TabGroup");
            mBtnToggles.OnNotifyToggleOnEvent.AddListener(OnToggleGroupChanged);
        }

        void OnJumpToHanlder(BubbleEventBase bEvent)
        {
            DispatchEvent(bEvent);
        }

        void OnCloseHandler()
        {
            DispatchEvent(new UIEvent(DispatchEventDefine.UIEVENT_CLOSE, null));
        }

        public override void OnShow(VarStore varStore = null)
        {
            base.OnShow(null);
        }

        /// <summary>
        /// 更新数据
        /// </summary>
        /// <param name="cityLocalList"></param>
        /// <param name="otherLocalList"></param>
        public void FreshPanle(List<LocalItemCellData> cityLocalList,List<LocalItemCellData> otherLocalList)
        {
            // Both lists must be non-null; otherwise the call is ignored and the previous lists
            // stay in place.
            if (cityLocalList != null && otherLocalList != null)
            {
                mCityLocalList = cityLocalList;
                mOtherLocalList = otherLocalList;
                // The self-assignment runs the setter, which redraws the current tab with the new
                // lists.
                Table = Table;
            }
        }

        private void OnToggleGroupChanged(CToggle toggle)
        {
            // The toggle index maps directly onto the tab numbers the setter switches on.
            Table = toggle.ToggleIndex;
        }

        public override void OnHide()
        {
            base.OnHide();
        }

        public override void OnDestroy()
        {
            if (mClose != null)
            {
                mClose.onClick.RemoveListener(OnCloseHandler);
                mClose = null;
            }
            if (mScroll != null)
            {
                mScroll.RemoveEventListener(LocalItemCell.JumpTo, OnJumpToHanlder);
                // Cells are cleared after the listener is removed, so teardown raises no further
                // jump events.
                mScroll.ClearCells(false);
            }
            if (mBtnToggles != null)
            {
                mBtnToggles.OnNotifyToggleOnEvent.RemoveListener(OnToggleGroupChanged);
                mBtnToggles = null;
            }
            base.OnDestroy();
        }
    }
}
