/*
 * Shows the billboard panel with a combined list of announcement and activity entries taken from
 * Config, and tracks which entry is current by a type and an index. Start takes that pair from its
 * arguments. The panel's show event and its item-click event both call FreshPanel. FreshPanel
 * marks the current pair as read, rebuilds the list, sets the Select flag on each entry and gives
 * the panel both the current entry and the list. Stop removes the three listeners that Start
 * added.
 */
using System;
using System.Collections.Generic;
using Civilization.Core.Event;
using Civilization.Core.Helpers;
using Civilization.Core.Var;
using Civilization.GameLogic.UI;
using Civilization.Launch.Define;
using Civilization.Launch.Delegate;
using Civilization.Launch.Event;
using Civilization.Launch.Utils;

namespace Civilization.GameLogic.Service
{
    public class BillboardPanelService : BaseService
    {
        //UI
        private BillboardPanel mPanel;
        /// <summary>
        /// FreshPanel looks this up in AnnouncementDic when it is 1 and in ActivityDic when it is
        /// 0. Any other value matches nothing, so the first list entry becomes current.
        /// </summary>
        private int ActivityType;
        private int ActivityIndex;

        public BillboardPanelService()
        {

        }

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
                // Both values are read only when the store holds at least two entries. Otherwise
                // the pair falls back to type 0 and index 0.
                if (varStore != null && varStore.GetCount() > 1)
                {
                    ActivityType = varStore.GetInt(0);
                    ActivityIndex = varStore.GetInt(1);
                }
                else
                {
                    ActivityType = 0;
                    ActivityIndex = 0;
                }

                mPanel = Helper.GUI.ShowPanelHigh<BillboardPanel>(varStore,true);
                mPanel.AddEventListener(DispatchEventDefine.PANELEVENT_SHOW,PanleOnShow);
                mPanel.AddEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                // Event 10001 is the item click. Its data must carry a Config.ActivityInfo as its
                // first object, or OnClickItem ignores it.
                mPanel.AddEventListener(10001, OnClickItem);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Makes the clicked entry current by copying its Type and Index, then rebuilds the panel.
        /// A null event, empty data or a non-ActivityInfo object leaves the state unchanged.
        /// </summary>
        private void OnClickItem(BubbleEventBase bEvent)
        {
            if (bEvent != null)
            {
                var UIevent = bEvent as UIEvent;
                if (UIevent != null && UIevent.data != null && UIevent.data.GetCount() > 0)
                {
                    var info = UIevent.data.GetObject(0) as Config.ActivityInfo;
                    if (info != null)
                    {
                        ActivityType = info.Type;
                        ActivityIndex = info.Index;
                        FreshPanel();
                    }
                }
            }
        }

        private void PanleOnShow(BubbleEventBase bEvent)
        {
            FreshPanel();
        }

        public void FreshPanel()
        {
            // The pair is marked read before any lookup, even when no entry matches it.
            Config.SetActivityRead(ActivityType, ActivityIndex);
            Config.ActivityInfo Info = null;
            // The list is rebuilt on every call: announcements first, then activities, so
            // ListInfo[0] is the first announcement whenever any exist.
            List<Config.ActivityInfo> ListInfo = new List<Config.ActivityInfo>();
            if (Config.AnnouncementDic != null && Config.AnnouncementDic.Count > 0)
            {
                foreach (KeyValuePair<int, Config.ActivityInfo> keyValuePair in Config.AnnouncementDic)
                {
                    keyValuePair.Value.Select = false;
                    // Matches on the entry's Index field, not on the dictionary key. If several
                    // entries share that index, each one gets Select true, but Info ends up as the
                    // last one iterated.
                    if (ActivityType == 1&& keyValuePair.Value.Index == ActivityIndex)
                    {
                        Info = keyValuePair.Value;
                        keyValuePair.Value.Select = true;
                    }
                    ListInfo.Add(keyValuePair.Value);
                }
            }

            if (Config.ActivityDic != null && Config.ActivityDic.Count > 0)
            {
                foreach (KeyValuePair<int, Config.ActivityInfo> keyValuePair in Config.ActivityDic)
                {
                    // Each entry's Select flag is cleared before it is checked, so a selection
                    // left from an earlier refresh does not linger.
                    keyValuePair.Value.Select = false;
                    if (ActivityType == 0&&keyValuePair.Value.Index == ActivityIndex)
                    {
                        Info = keyValuePair.Value;
                        keyValuePair.Value.Select = true;
                    }
                    ListInfo.Add(keyValuePair.Value);
                }
            }

            if (mPanel != null)
            {
                // Fallback example: with type 0 and index 5 and no activity whose Index is 5, Info
                // stays null, so the first list entry is selected and shown as current. With both
                // dictionaries empty, SetCurrent receives null and SetList receives an empty list.
                if (Info == null&&ListInfo.Count>0)
                {
                    ListInfo[0].Select = true;
                    Info = ListInfo[0];
                }
                mPanel.SetCurrent(Info);
                mPanel.SetList(ListInfo);
            }

        }

        public override bool Stop()
        {
            if (base.Stop())
            {
                // All three listeners added in Start are removed, so a hidden panel can no longer
                // call back into this service.
                mPanel.RemoveEventListener(DispatchEventDefine.UIEVENT_CLOSE, OnCloseHandler);
                mPanel.RemoveEventListener(DispatchEventDefine.PANELEVENT_SHOW, PanleOnShow);
                mPanel.RemoveEventListener(10001, OnClickItem);
                Helper.GUI.HidePanel<BillboardPanel>();
                mPanel = null;

                return true;
            }
            return false;
        }

        public override bool Destroy()
        {
            if (base.Destroy())
            {
                Helper.GUI.DestroyPanel<BillboardPanel>();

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

        private void OnCloseHandler(BubbleEventBase bEvent)
        {
            API.UIService.Close<BillboardPanelService>();
        }
    }
}
