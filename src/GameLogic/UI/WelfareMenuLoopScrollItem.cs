/*
 * Draws one entry of the welfare menu: its name, a selected marker and a red point. A click
 * reports the cell's index and data. The red point has three sources. SetData reads it when data
 * is bound; OnRedPointChange updates it from a global event, but only for the hero welfare entry;
 * OnRedDispatchEveH updates it from the red point data service for the entry whose RedNoteType
 * matches. Init subscribes to both event sources and Destroy unsubscribes from both, so each cell
 * filters incoming events by whatever data it currently holds.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

using Civilization.GameLogic.Service;
using Civilization.GameLogic.RedPoint;
using Civilization.Core.Var;
using Civilization.Launch.Event;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.UI;

using System.Collections.Generic;

namespace Civilization.GameLogic.UI
{
    public class WelfareMenuLoopScrollItem : ScrollCellBase
    {

        CText mName;
        Button mCellBtn;
        CImage mSelected;
        GameObject mRedPoint;
        /// <summary>
        /// Id of the click event. Its payload holds the cell index as an int, followed by the bound
        /// data as an object.
        /// </summary>
        public const int WELFAREMENUCLICK = 2001;

        public override void Init()
        {
            mCellBtn = this.GetChild<Button>("BtnActivity");
            if (mCellBtn != null)
            {
                mCellBtn.onClick.AddListener(OnCellClick);
            }
            mName = this.GetChild<CText>("BtnActivity/Text");
            mSelected = this.GetChild<CImage>("BtnActivity/imgSelected");

            mRedPoint = this.GetChild("BtnActivity/RedPoint");
            // The red point stays hidden until SetData or an event sets its state.
            mRedPoint.SetActive(false);

            RedPointDataService rDataService = API.DataService.Get<RedPointDataService>();
            if (rDataService != null)
            {
                rDataService.AddEventListener(RedPointDataService.RedDispatcherE, OnRedDispatchEveH);
            }

            // This global subscription is separate from the service listener above and only
            // affects the hero welfare entry.
            API.Event.Add(EventDefine.OnRedPointChange, OnRedPointChange);
        }
 
        public override void SetData(object value)
        {
            base.SetData(value);

            if (mSelected != null)
            {
                // Selected is read when data is bound, so the marker shows the selection as it was
                // at the last SetData call.
                mSelected.gameObject.SetActive(Selected);
            }

            WelfareIndex wIndex = value as WelfareIndex;
            if (wIndex != null)
            {
                if (mName != null)
                {
                    mName.text = wIndex.WelfareName;
                }

                // The hero welfare entry takes its red state from the RED_TYPE_WELFARE_ACTIVITY
                // result. Every other entry reads the flag stored for its RedNoteType in the
                // service's record.
                if (wIndex.WelfareType == WelfarePanel.SubPanel.HeroWelfare)
                {
                    bool pointRed = false;
                    API.RedPoint.GetRedResult(RedPointType.RED_TYPE_WELFARE_ACTIVITY, ref pointRed);
                    if (mRedPoint != null)
                    {
                        mRedPoint.SetActive(pointRed);
                    }
                }
                else
                {
                    RedPointDataService rDataService = API.DataService.Get<RedPointDataService>();
                    if (rDataService.mRedPointRecord != null && mRedPoint != null)
                    {
                        mRedPoint.SetActive(rDataService.mRedPointRecord.GetRedFlag((int)wIndex.RedNoteType));
                    }
                }
            }
        }

        public override void Destroy()
        {
            if (mCellBtn != null)
            {
                mCellBtn.onClick.RemoveListener(OnCellClick);
                mCellBtn = null;
            }

            RedPointDataService rDataService = API.DataService.Get<RedPointDataService>();
            if (rDataService != null)
            {
                rDataService.RemoveEventListener(RedPointDataService.RedDispatcherE, OnRedDispatchEveH);
            }


            // Removed without a null test, matching the add in Init.
            API.Event.Remove(EventDefine.OnRedPointChange, OnRedPointChange);
            mName = null;
            mSelected = null;

            base.Destroy();
        }

        void OnRedPointChange(ObjectEvent oEvent)
        {
            if (mRedPoint == null)
            {
                return;
            }

            WelfareIndex wIndex = GetData() as WelfareIndex;
            if (wIndex != null && wIndex.WelfareType == WelfarePanel.SubPanel.HeroWelfare)
            {
                // The int at index 0 is the red point type and the bool read with index 1 is its
                // result. Only RED_TYPE_WELFARE_ACTIVITY changes this cell; other types are
                // ignored.
                if (oEvent != null && oEvent.data.GetCount() > 0)
                {
                    RedPointType _type = (RedPointType)oEvent.data.GetInt(0);
                    bool _result = oEvent.data.GetBool(1);

                    switch (_type)
                    {
                        case RedPointType.RED_TYPE_WELFARE_ACTIVITY:
                            {
                                mRedPoint.SetActive(_result);
                            }
                            break;
                    }
                }
            }
        }

        void OnRedDispatchEveH(BubbleEventBase bEvent)
        {
            if (bEvent == null)
            {
                return;
            }

            RedDispatcherEvent redEvent = bEvent as RedDispatcherEvent;
            if (redEvent == null)
            {
                return;
            }

            WelfareIndex wIndex = GetData() as WelfareIndex;

            if (wIndex != null)
            {
                // Stops at the first key equal to this entry's RedNoteType. When no key matches,
                // the red point keeps its current state.
                foreach (KeyValuePair<int, bool> kpv in redEvent.showDic)
                {
                    if (mRedPoint != null && (int)wIndex.RedNoteType == kpv.Key)
                    {
                        mRedPoint.SetActive(kpv.Value);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// index and m_data come from the base cell, so the receiver gets the row position together
        /// with the data object the base holds.
        /// </summary>
        void OnCellClick()
        {
            VarStore var = VarStore.CreateVarStore();
            var.AddInt(index);
            var.AddObject(m_data);
            BubbleEvent menuClickEvent = new BubbleEvent(WELFAREMENUCLICK, var);
            DispatchEvent(menuClickEvent);
        }
    }
}
