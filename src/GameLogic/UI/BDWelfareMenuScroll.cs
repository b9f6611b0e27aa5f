/*
 * Menu cell for the welfare menu list. SetData applies a BDWelfareMenuScrollData to the toggle,
 * label and red-point marker and reads the current red-point result once. After that, the global
 * OnRedPointChange event keeps the marker in step. Init subscribes to that event, Destroy
 * unsubscribes, and OnCellClick bubbles the cell's data under AVTIVITYMENUCLICK.
 */
using Civilization.Core.Var;
using Civilization.GameLogic.RedPoint;
using Civilization.Launch.Event;
using Civilization.Lanuch.Serializer;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;

namespace Civilization.GameLogic.UI
{
    public class BDWelfareMenuScroll : ScrollCellBase
    {
        private CText mName;
        private CToggle mToggle;
        private GameObject mRedPoint;
        private BDWelfareMenuScrollData mCellData;

        public const int AVTIVITYMENUCLICK = 2001;

        public override void Init()
        {
            mToggle = GetComponent<CToggle>();
            mName = GetChild<CText>("Label");
            mRedPoint = GetChild("RedPoint");

            // The marker stays hidden until SetData or a red-point event shows it.
            mRedPoint.SetActive(false);

            // 注册红点变化事件
            API.Event.Add(Launch.Event.EventDefine.OnRedPointChange, OnRedPointChange);

        }

        private void OnRedPointChange(Civilization.GameLogic.Event.ObjectEvent oEvent)
        {
            if (mRedPoint == null)
            {
                return;
            }

            // The event data holds the red-point type as an int at index 0 and the visibility flag
            // as a bool at index 1. Only a cell whose data has the same type reacts, and a cell
            // that has no data yet ignores every event.
            if( mCellData != null && oEvent != null && oEvent.data.GetCount() > 0)
            {
                var redPoinType = (RedPointType)oEvent.data.GetInt(0);
                if(mCellData.redPointType == redPoinType)
                {
                    mRedPoint.SetActive(oEvent.data.GetBool(1));
                }
            }
           
        }

        public override void SetData(object value)
        {
            base.SetData(value);

            mCellData = value as BDWelfareMenuScrollData;

            if (mCellData != null)
            {
                if (mToggle != null)
                {
                    // The toggle index and on state come from the data, so whoever builds the list
                    // decides which entry starts selected.
                    mToggle.SetToogleIndex(mCellData.Index);
                    mToggle.isOn = mCellData.IsOn;
                }

                if(mRedPoint != null)
                {
                    bool result = false;
                    // Reads the current result directly so the marker is correct before any change
                    // event arrives.
                    API.RedPoint.GetRedResult(mCellData.redPointType, ref result);
                    mRedPoint.SetActive(result);
                }

                if (mName != null)
                {
                    mName.text = mCellData.ActivityName;
                }
            }
        }


        public override void Destroy()
        {
            //移除红点事件
            API.Event.Remove(Launch.Event.EventDefine.OnRedPointChange, OnRedPointChange);

            mName = null;
            base.Destroy();
        }        

        /// <summary>
        /// 点击单元格的活动菜单
        /// </summary>
        private void OnCellClick()
        {
            VarStore vs = VarStore.CreateVarStore();
            // Sends m_data from the base cell as the only object in the store.
            vs.AddObject(m_data);
            BubbleEvent bEvent = new BubbleEvent(AVTIVITYMENUCLICK, vs);
            DispatchEvent(bEvent);
        }
    }

    // 活动菜单单元格数据
    public class BDWelfareMenuScrollData
    {
        /// <summary>
        /// Index passed to the toggle through SetToogleIndex.
        /// </summary>
        public int Index;
        public string ActivityName;
        public RedPointType redPointType;
        public bool IsOn;

        public BDWelfareMenuScrollData(int i, string name, RedPointType redP, bool on)
        {
            Index = i;
            ActivityName = name;
            redPointType = redP;
            IsOn = on;
        }
    }
}
