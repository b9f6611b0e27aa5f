/*
 * QMenuScrollData describes one welfare menu entry: its index, its label, the red-point type it
 * tracks and whether its toggle starts on. QQWelfareMenuScroll is the loop-scroll cell that shows
 * an entry as a toggle with a label and a red dot. SetData sets the dot from
 * API.RedPoint.GetRedResult. After that, the global OnRedPointChange event subscribed in Init
 * keeps the dot current. ClearData and Destroy both drop that subscription.
 */
using Civilization.Core.Event;
using Civilization.Core.Var;
using Civilization.GameLogic.Define;
using Civilization.GameLogic.Event;
using Civilization.GameLogic.RedPoint;
using Civilization.Launch;
using Civilization.Launch.Event;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extends;
using Civilization.Launch.Delegate;
namespace Civilization.GameLogic.UI
{
    public class QMenuScrollData
    {
        public int Index;
        public string ActivityName;
        public RedPointType redPointType;
        public bool IsOn;

        /// <summary>
        /// The entry's Index becomes the toggle index, and IsOn is applied each time the cell is
        /// bound.
        /// </summary>
        public QMenuScrollData(int i, string name, RedPointType redP, bool on)
        {
            Index = i;
            ActivityName = name;
            redPointType = redP;
            IsOn = on;
        }
    }
   
    public class QQWelfareMenuScroll : ScrollCellBase
    {
        private CText mName;
        private CToggle mToggle;
        private GameObject mRedPoint;
        private QMenuScrollData mCellData;
        RedPointType mRedPointType;
		public const int AVTIVITYMENUCLICK = 2001;
		/// <summary>
		/// The red dot starts hidden until SetData queries its real state. The event subscription
		/// made here lasts for as long as the cell keeps its data.
		/// </summary>
		public override void Init()
        {
            mToggle = base.GetComponent<CToggle>();
            mName = GetChild<CText>("Label");
            mRedPoint = GetChild("RedPoint");
            mRedPoint.SetActive(false);

            API.Event.Add(EventDefine.OnRedPointChange, OnRedPointChange);
        }
        /// <summary>
        /// Does nothing until SetData has run. Slot 0 holds the red-point type as an int and slot 1
        /// the new visibility. For example, an event carrying (T, true) shows the dot only on cells
        /// whose cached type is T.
        /// </summary>
        void OnRedPointChange(ObjectEvent oEvent)
        {
            if (mRedPoint == null)
            {
                return;
            }
            if (mCellData != null && oEvent != null && oEvent.data.GetCount() > 0)
            {
                var type = (RedPointType)oEvent.data.GetInt(0);
                if (mRedPointType == type)
                {
                    mRedPoint.SetActive(oEvent.data.GetBool(1));
                }
            }
        }
        public override void SetData(object value)
        {
            base.SetData(value);
            mCellData = value as QMenuScrollData;
            if (mCellData != null)
            {
                // The type is cached so that the event handler can compare against it directly.
                mRedPointType = mCellData.redPointType;
                if (mToggle != null)
                {
                    mToggle.SetToogleIndex(mCellData.Index);
                    mToggle.isOn = mCellData.IsOn;
                }
                if (mRedPoint != null)
                {
                    bool result = false;
                    API.RedPoint.GetRedResult(mCellData.redPointType, ref result);
                    mRedPoint.SetActive(result);
                }
                if (mName != null)
                {
                    mName.text = mCellData.ActivityName;
                }
            }
        }
        /// <summary>
        /// Besides unsubscribing, this nulls mName, so a later SetData on this cell leaves the
        /// label as it was.
        /// </summary>
        public override void ClearData()
        {
            base.ClearData();
            API.Event.Remove(EventDefine.OnRedPointChange, OnRedPointChange);
            mName = null;
        }

        public override void Destroy()
        {
            API.Event.Remove(EventDefine.OnRedPointChange, OnRedPointChange);
            mName = null;
            base.Destroy();

        }
        /// <summary>
        /// Bubbles AVTIVITYMENUCLICK with the base cell's m_data in slot 0 of the VarStore.
        /// </summary>
        void OnCellClick()
        {
            var varStore = VarStore.CreateVarStore();
            varStore.AddObject(m_data);
            BubbleEvent evt = new BubbleEvent(AVTIVITYMENUCLICK, varStore);
            DispatchEvent(evt);
        }
    }
}
